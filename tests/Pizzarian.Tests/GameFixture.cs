using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Pizzarian.util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pizzarian.Tests
{
    // The real game, started once (Initialize and LoadContent, then the Title level) on a thread of
    // its own, since its window and graphics device belong to the thread that made them.
    // Tests run their code on that thread through Do, and advance the game with Step.
    public class GameFixture : IDisposable
    {
        class SteppedGame : TheGame
        {
            public void Step()
            {
                // Each step gets the same elapsed time, one TargetElapsedTime, whatever the wall
                // clock did, so a given number of steps always means the same game time.
                GameTime time = new GameTime(TimeSpan.Zero, TargetElapsedTime);
                Update(time);
                Draw(time); // a transition advances as it is drawn
            }
        }

        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        SteppedGame game;

        public GameFixture()
        {
            // This thread runs queued actions in order until CompleteAdding. As a background
            // thread it can't keep the test process alive.
            thread = new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.Start();
            Do(() => { game = new SteppedGame(); game.RunOneFrame(); });
        }

        public TheGame Game { get { return game; } }
        internal Level Level { get { return (Level)typeof(TheGame).GetField("level", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game); } }

        // runs a on the game's thread and hands back what it threw
        public void Do(Action a)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // done is set after the catch, so the caller is released even when a throws.
                // Calling Do from inside a Do action would wait on this same thread forever.
                work.Add(() => { try { a(); } catch (Exception e) { error = e; } done.Set(); });
                done.Wait();
            }
            if (error != null) throw new Exception("on the game's thread", error);
        }

        // advances the game by n frames of one 60th of a second each
        public void Step(int n)
        {
            Do(() => { for (int i = 0; i < n; i++) game.Step(); });
        }

        // advances the game until the condition holds; false if it didn't within max updates
        public bool StepUntil(Func<bool> condition, int max)
        {
            bool met = false;
            // The condition is checked before each step, so no step runs if it already holds, and
            // at most max steps run.
            Do(() => { for (int i = 0; i < max && !(met = condition()); i++) game.Step(); });
            return met;
        }

        public void Dispose()
        {
            // The game is disposed on its own thread, where its device was made, before the queue
            // is closed.
            Do(() => game.Dispose());
            work.CompleteAdding();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
