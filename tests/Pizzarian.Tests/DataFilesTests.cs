/*
 * Checks that the game's data loads through its own readers. LoadGameData runs first, then seven
 * named levels one after another, then every .act file in the DATA/act folder beside the test
 * binaries, each loaded as an Actor. All of it runs on the game's thread through the fixture.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Pizzarian.disp;
using Pizzarian.util;
using Xunit;

namespace Pizzarian.Tests
{
    [Collection("Game")]
    public class DataFilesTests
    {
        readonly GameFixture fixture;
        public DataFilesTests(GameFixture f) { fixture = f; }

        [Fact]
        public void EveryDataFileLoadsThroughTheGamesReaders()
        {
            fixture.Do(() =>
            {
                Assert.True(DataStore.LoadGameData());
                Level level = null;
                foreach (string name in new string[] { "Title", "Title2", "Map", "Pizzarian", "Shop", "Home", "Horizon" })
                {
                    // Dialogs and actors left from the previous level are cleared before each
                    // load.
                    DialogHandler.CloseAll();
                    DataStore.ClearActors();
                    level = new Level();
                    Assert.True(level.Load(name), name);
                }
                foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "DATA", "act"), "*.act"))
                {
                    Actor actor = new Actor(-1, Path.GetFileNameWithoutExtension(file), Point.Zero, false);
                    // Each actor gets the last level loaded, Horizon, as its parent before it
                    // loads.
                    actor.SetParent(level);
                    Assert.True(actor.Load(), file);
                }
                DataStore.ClearActors();
            });
        }
    }
}
