/*
 * Checks FileHandler's byte decoding and its saving and loading of the config and of a game. A
 * byte is read as an unsigned value, a two's-complement value, and a fixed-point number with three
 * fraction bits (the value divided by 8). Two and three bytes combine big-endian, high byte first.
 * The round-trip tests set distinct values, save, overwrite them, load, and compare, then delete
 * the file and restore the statics they touched.
 */
using System;
using System.IO;
using System.Reflection;
using Pizzarian.disp;
using Pizzarian.util;
using Xunit;

namespace Pizzarian.Tests
{
    public class FileHandlerTests
    {
        [Theory]
        [InlineData(0, 0, 0, 0f)]
        [InlineData(8, 8, 8, 1f)]
        [InlineData(127, 127, 127, 15.875f)]
        [InlineData(128, 128, -128, 16f)]
        [InlineData(255, 255, -1, 31.875f)]
        public void OneByte(int b, int unsigned, int signed, float fixedpoint)
        {
            Assert.Equal(unsigned, FileHandler.ByteToInt((byte)b));
            Assert.Equal(signed, FileHandler.ByteToSignedInt((byte)b));
            Assert.Equal(fixedpoint, FileHandler.ByteToFloat((byte)b));
        }

        [Theory]
        [InlineData(0x00, 0x00, 0, 0, 0f)]
        [InlineData(0x00, 0xFF, 255, 255, 31.875f)]
        [InlineData(0x01, 0x00, 256, 256, 32f)]
        [InlineData(0x12, 0x34, 0x1234, 0x1234, 582.5f)]
        [InlineData(0x7F, 0xFF, 32767, 32767, 4095.875f)]
        [InlineData(0x80, 0x00, 32768, -32768, 4096f)]
        [InlineData(0xFF, 0xFE, 65534, -2, 8191.75f)]
        public void TwoBytesAreBigEndian(int a, int b, int unsigned, int signed, float fixedpoint)
        {
            Assert.Equal(unsigned, FileHandler.ByteToInt((byte)a, (byte)b));
            Assert.Equal(signed, FileHandler.ByteToSignedInt((byte)a, (byte)b));
            Assert.Equal(fixedpoint, FileHandler.ByteToFloat((byte)a, (byte)b));
        }

        [Theory]
        [InlineData(0x00, 0x00, 0x00, 0)]
        [InlineData(0x00, 0x01, 0x00, 256)]
        [InlineData(0x01, 0x00, 0x00, 65536)]
        [InlineData(0x01, 0x86, 0xA0, 100000)]
        [InlineData(0xFF, 0xFF, 0xFF, 16777215)]
        public void ThreeBytesAreBigEndian(int a, int b, int c, int value)
        {
            Assert.Equal(value, FileHandler.ByteToInt((byte)a, (byte)b, (byte)c));
        }

        [Fact]
        public void ConfigRoundTrip()
        {
            // The statics this test changes are saved first and put back in finally.
            int color = TheGame.SCREENCOLOR, mult = TheGame.SCREENMULTIPLIER;
            bool full = TheGame.FULLSCREEN, numpad = TheGame.USENUMPAD;
            float music = MediaHandler.MusicVolume, sound = MediaHandler.SoundVolume;
            try
            {
                TheGame.SCREENCOLOR = 3; TheGame.SCREENMULTIPLIER = 3; TheGame.FULLSCREEN = true; TheGame.USENUMPAD = true;
                MediaHandler.MusicVolume = 0.7f; MediaHandler.SoundVolume = 0.2f;
                InputHandler.SetDefaultButtons();
                // A non-default accept button makes the loaded config report that it no longer
                // uses the gamepad defaults.
                InputHandler.SetButton(InputHandler.F_ACCEPT, InputHandler.B_X);
                FileHandler.SaveConfig();

                // Every setting is changed again before loading, so each assert below can only
                // pass if LoadConfig restored the saved value.
                TheGame.SCREENCOLOR = 0; TheGame.SCREENMULTIPLIER = 2; TheGame.FULLSCREEN = false; TheGame.USENUMPAD = false;
                MediaHandler.MusicVolume = 0.4f; MediaHandler.SoundVolume = 0.3f;
                InputHandler.SetDefaultButtons();
                FileHandler.LoadConfig(true);

                Assert.Equal(3, TheGame.SCREENCOLOR);
                Assert.Equal(3, TheGame.SCREENMULTIPLIER);
                Assert.True(TheGame.FULLSCREEN);
                Assert.True(TheGame.USENUMPAD);
                Assert.Equal(0.7f, MediaHandler.MusicVolume);
                Assert.Equal(0.2f, MediaHandler.SoundVolume);
                Assert.Equal(InputHandler.B_X, InputHandler.GetButton(InputHandler.F_ACCEPT));
                Assert.False(InputHandler.UsingGamepadDefaults);
            }
            finally
            {
                // leave no config behind for the game the other tests start
                File.Delete(Path.Combine(AppContext.BaseDirectory, "config.txt"));
                TheGame.SCREENCOLOR = color; TheGame.SCREENMULTIPLIER = mult; TheGame.FULLSCREEN = full; TheGame.USENUMPAD = numpad;
                MediaHandler.MusicVolume = music; MediaHandler.SoundVolume = sound;
                // Both keys and buttons go back to their defaults, whatever they were before the
                // test.
                InputHandler.SetDefaultKeys();
                InputHandler.SetDefaultButtons();
            }
        }
    }

    [Collection("Game")]
    public class FileHandlerSaveTests
    {
        readonly GameFixture fixture;
        public FileHandlerSaveTests(GameFixture f) { fixture = f; }

        [Fact]
        public void SaveAndLoadRestoreAChangedGame()
        {
            // A save name of its own, deleted in finally.
            const string name = "save9.test";
            try
            {
                fixture.Do(() =>
                {
                    DataStore.LoadGameData();
                    DataStore.ResetGameData();
                    TheGame.Mode = TheGame.GameMode.ChallengingFun;
                    TheGame.PLAYTIME = 123456;
                    DataStore.Stardate = 1100000;
                    DataStore.SetPlayerCurrency(1234);
                    DataStore.SetPopularity(777);
                    DataStore.GetUpgradeByID(4).Buy(); // popularity + 100
                    DataStore.TotalDistance = 4321;
                    DataStore.SetValue(5, 42);
                    DataStore.AddItemToInventory("Star Bomba", 2);
                    Vehicle v = DataStore.GetVehicleByID(1);
                    v.Buy();
                    v.Miles = 250.5f;
                    DataStore.GetOptionByID(23).Buy();
                    v.SetWeapon(DataStore.GetOptionByID(23));
                    // Durability is read after the damage, so the load must bring back the damaged
                    // value.
                    v.Damage(1);
                    int durability = v.CurrentDurability;
                    Assert.True(FileHandler.SaveState(name));
                    Assert.True(FileHandler.SaveFilesExist());

                    // Game data is reloaded and reset, and the saved values are overwritten, so
                    // the asserts below only pass through LoadState.
                    DataStore.LoadGameData();
                    DataStore.ResetGameData();
                    DataStore.SetPlayerCurrency(0);
                    DataStore.SetPopularity(0);
                    DataStore.SetValue(5, 0);
                    TheGame.Mode = TheGame.GameMode.MindlessFun;
                    TheGame.PLAYTIME = 0;

                    Assert.True(FileHandler.LoadState(name));
                    Assert.True(TheGame.LoadingFile);
                    Assert.Equal(TheGame.GameMode.ChallengingFun, TheGame.Mode);
                    Assert.Equal(123456, TheGame.PLAYTIME);
                    Assert.Equal(1100000, DataStore.Stardate);
                    Assert.Equal(1234, DataStore.GetPlayerCurrency());
                    // 877 is the 777 set above plus the 100 the upgrade adds.
                    Assert.Equal(877, DataStore.GetPopularity());
                    Assert.True(DataStore.HaveUpgrade(4));
                    Assert.Equal(4321, DataStore.TotalDistance);
                    Assert.Equal(42, DataStore.GetValue(5));
                    Assert.Equal(2, DataStore.GetInventoryItemCount("Star Bomba"));
                    v = DataStore.GetVehicleByID(1);
                    Assert.True(v.Owned);
                    Assert.Equal(250.5f, v.Miles);
                    Assert.Equal(23, v.Weapon.OptionID);
                    Assert.True(v.Weapon.Owned && v.Weapon.Equipped);
                    Assert.Equal(durability, v.CurrentDurability);
                    Assert.Equal(0, v.CalculateFuelCosts());
                    // Loading a save requests the Map level, seen through a private static field.
                    Assert.Equal("Map", typeof(TheGame).GetField("requestedlevelname", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
                });
            }
            finally
            {
                // drop the level request: Step doesn't draw, and a transition out ends only in Transition.draw
                typeof(TheGame).GetField("levelrequested", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                // LoadingFile is cleared by hand, since no frame runs here to use it.
                TheGame.LoadingFile = false;
                File.Delete(Path.Combine(AppContext.BaseDirectory, "savedata", name));
            }
        }
    }
}
