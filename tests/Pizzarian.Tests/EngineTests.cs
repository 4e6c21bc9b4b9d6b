/*
 * Checks input remapping, looping sounds, fullscreen scaling, vehicle value and route planning
 * against the running game. Tests that change static settings or files put them back before
 * asserting, or in finally, so later tests start from the game's defaults. The route test compares
 * Physics.CalculateShortestRoute against every possible order of four moons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Pizzarian.disp;
using Pizzarian.util;
using Xunit;

namespace Pizzarian.Tests
{
    // The parts under the menus: controls, sound, screen scale, vehicle value and the delivery route.
    [Collection("Game")]
    public class EngineTests
    {
        readonly GameFixture fixture;
        public EngineTests(GameFixture f) { fixture = f; }

        [Fact]
        public void RemappedButtonsAreNoLongerTheDefaults()
        {
            fixture.Do(() =>
            {
                InputHandler.SetDefaultButtons();
                InputHandler.StartInputCheck();     // what Options > controls > gamepad does
                // Each round feeds a frame with no buttons and then one with X pressed, for at
                // most 20 rounds or until the check ends.
                for (int i = 0; i < 20 && InputHandler.IsCheckingInput; i++)
                {
                    InputHandler.CheckForInput(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, new Buttons[0]));
                    InputHandler.CheckForInput(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.X));
                }
                // Read before the defaults are restored and saved, so the assert sees the remapped
                // state while the config on disk goes back to the defaults.
                bool defaults = InputHandler.UsingGamepadDefaults;
                InputHandler.SetDefaultButtons();
                FileHandler.SaveConfig();
                Assert.False(defaults);
            });
        }

        [Fact]
        public void StoppingOneLoopingSoundLeavesTheOther()
        {
            fixture.Do(() =>
            {
                MediaHandler.SoundPlay("Beamer", true);
                MediaHandler.SoundPlay("Charging", true);
                // The private list of playing instances is read through reflection; the two sounds
                // just started are its last two entries.
                var playing = (List<SoundEffectInstance>)typeof(MediaHandler).GetField("soundsplaying", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                SoundEffectInstance beamer = playing[playing.Count - 2], charging = playing[playing.Count - 1];
                MediaHandler.SoundStop("Beamer");
                // The looping Charging sound's state is taken before it is stopped, so it shows
                // whether stopping Beamer left it playing.
                SoundState left = charging.State;
                MediaHandler.SoundStop("Charging");
                Assert.Equal(SoundState.Stopped, beamer.State);
                Assert.Equal(SoundState.Playing, left);
            });
        }

        [Fact]
        public void FullscreenIsDrawnAtItsOwnScale()
        {
            int windowed = TheGame.SCREENMULTIPLIER, full = TheGame.FULLSCREENMULTIPLIER;
            fixture.Do(() =>
            {
                TheGame.FULLSCREENMULTIPLIER = 2;
                TheGame.FULLSCREEN = true;
                TheGame.RequestResolutionChange(1);     // windowed scale 1, fullscreen scale 2
                Overlay.TransitionOut();                // the transition covers the whole screen
            });
            // Waits up to 600 frames for the transition out to finish and cover the screen.
            Assert.True(fixture.StepUntil(() => Overlay.TransitionedOut && !Overlay.IsTransitioning, 600));
            Color corner = Color.Black;
            fixture.Do(() =>
            {
                GraphicsDevice device = fixture.Game.GraphicsDevice;
                Color[] pixels = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
                device.GetBackBufferData(pixels);
                // Reads the bottom-right pixel of the screen drawn at twice its size, at row
                // SCREENHEIGHT × 2 - 1 and column SCREENWIDTH × 2 - 1 of the back buffer.
                corner = pixels[(TheGame.SCREENHEIGHT * 2 - 1) * device.PresentationParameters.BackBufferWidth + TheGame.SCREENWIDTH * 2 - 1];
                TheGame.FULLSCREEN = false;
                TheGame.FULLSCREENMULTIPLIER = full;
                TheGame.RequestResolutionChange(windowed);
                Overlay.TransitionIn();
            });
            // Settings are restored and the transition back in gets 120 frames before the assert,
            // so a failure doesn't leave the game fullscreen.
            fixture.Step(120);
            Assert.Equal(TheGame.LIGHTER, corner);
        }

        [Fact]
        public void OlderVehiclesAreWorthLess()
        {
            fixture.Do(() =>
            {
                DataStore.LoadGameData();
                Vehicle model = DataStore.GetVehicleByID(0);
                int[] values = new[] { 2010, 1985 }.Select(year =>
                {
                    // Two copies of the first vehicle that differ only in year, with the same
                    // paint, engine, engine mod and weapon.
                    Vehicle v = new Vehicle(0, model.Make, model.Model, year, "", 0, 10000, 1, 0, 1, 3);
                    v.SetPaint(model.Paint); v.SetEngine(model.Engine); v.SetEngineMod(model.EngineMod); v.SetWeapon(model.Weapon);
                    return v.CurrentValue;
                }).ToArray();
                Assert.InRange(values[0] - values[1], 4999, 5001);  // 25 years take half the price off
            });
        }

        [Fact]
        public void RouteIsTheShortestRoundTrip()
        {
            fixture.Do(() =>
            {
                int saved = DataStore.Stardate;
                int[] moons = { 0, 1, 2, 3 };
                // Length of a round trip that leaves from point 4 and comes back to it, passing
                // the moons in the given order.
                Func<int[], int> length = r => Physics.CalculateDistance(4, r[0]) + Physics.CalculateDistance(r[r.Length - 1], 4)
                    + Enumerable.Range(1, r.Length - 1).Sum(k => Physics.CalculateDistance(r[k - 1], r[k]));
                Func<IEnumerable<int>, IEnumerable<int[]>> orders = null;
                // Builds every order recursively by putting each moon in front of every order of
                // the rest; an empty set gives one empty order, so four moons give 24.
                orders = s => !s.Any() ? new[] { new int[0] } : s.SelectMany(m => orders(s.Where(n => n != m)).Select(o => new[] { m }.Concat(o).ToArray()));
                try
                {
                    for (int day = 0; day < 40; day++)
                    {
                        // Forty stardates 37000 apart, so the moons stand in many different
                        // places.
                        DataStore.Stardate = TheGame.GAMESTARTDATE + day * 37000;
                        int[] route = Physics.CalculateShortestRoute(moons);
                        // The route must hold each moon exactly once.
                        Assert.Equal(moons, route.OrderBy(m => m));
                        Assert.Equal(orders(moons).Min(length), length(route));
                    }
                }
                finally { DataStore.Stardate = saved; }
            });
        }
    }
}
