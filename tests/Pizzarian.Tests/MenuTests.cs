/*
 * Drives the game's menus as a player would: a level is loaded, the test waits for its actor to
 * open a menu, then picks items by index on the game's thread. Reach, Pick and EndMission share
 * the fixture's single running game. Each test ends any mission left running and closes the
 * dialogs first, so the tests don't depend on the order they run in. Money, inventory and files
 * are set up just before use, and files are deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Pizzarian.disp;
using Pizzarian.util;
using Xunit;

namespace Pizzarian.Tests
{
    // Each menu opened where the game opens it, and one of its items picked as the player would.
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture fixture;
        public MenuTests(GameFixture f) { fixture = f; }

        // ends a mission a test launched, as the pause menu does, and lets the level tally it
        void EndMission()
        {
            // Only a mission that is still running is ended.
            fixture.Do(() => { if (fixture.Level.CurrentMission != null) fixture.Level.EndMission(); });
            // The level needs up to 3000 frames to tally a mission and clear CurrentMission.
            Assert.True(fixture.StepUntil(() => fixture.Level.CurrentMission == null, 3000), "tally");
        }

        // loads the level and waits for its actor to open the menu
        T Reach<T>(string level) where T : Menu
        {
            EndMission();
            // Dialogs and tutorial state from an earlier test are cleared so the level's actor can
            // open its own menu on top.
            fixture.Do(() => { DialogHandler.CloseAll(); DialogHandler.TutorialClear(); TheGame.RequestLevelLoad(level); });
            // The level gets up to 1200 frames to load and open a menu of type T.
            Assert.True(fixture.StepUntil(() => DialogHandler.CurrentDialog is T, 1200), typeof(T).Name + " did not open in " + level);
            T menu = null;
            // The menu is read on the game's thread and handed back to the test thread.
            fixture.Do(() => menu = (T)DialogHandler.CurrentDialog);
            return menu;
        }

        // picks item i of the menu on top
        void Pick(int i)
        {
            fixture.Do(() =>
            {
                Menu m = (Menu)DialogHandler.CurrentDialog;
                m.SetSelect(i);
                // Selecting an item doesn't run it; its actions run here, as on a confirm press.
                m.SelectedItem.ExecuteActions();
            });
        }

        [Fact]
        public void OptionsFromTheTitleChangeTheColours()
        {
            int before = TheGame.SCREENCOLOR;
            Color lighter = TheGame.LIGHTER;
            // The next of the five schemes, wrapping from 4 to 0, so it always differs from the
            // current one.
            int scheme = (before + 1) % 5;

            fixture.Do(() => { DialogHandler.CloseAll(); TheGame.RequestLevelLoad("Title2"); });
            Assert.True(fixture.StepUntil(() => DialogHandler.CurrentDialog is Menu, 1200));
            fixture.Do(() =>
            {
                Menu title = (Menu)DialogHandler.CurrentDialog;
                for (int i = 0; i < title.ItemCount; i++)
                {
                    title.SetSelect(i);
                    // The Options entry is found by its localized text rather than by position.
                    if (title.SelectedItem.Text == LocalizationHandler.GetPhrase("options")) { title.SelectedItem.ExecuteActions(); break; }
                }
            });
            Assert.True(fixture.StepUntil(() => DialogHandler.CurrentDialog is OptionsMenu, 600));

            Pick(0);                    // Colors
            Pick(scheme);               // a scheme other than the current one
            // A colour change takes frames to apply, so the test waits up to 1200 of them.
            Assert.True(fixture.StepUntil(() => TheGame.SCREENCOLOR == scheme, 1200));
            Assert.NotEqual(lighter, TheGame.LIGHTER);

            // The original scheme is requested back and awaited so later tests see the usual
            // colours.
            fixture.Do(() => TheGame.RequestColorChange(before));
            Assert.True(fixture.StepUntil(() => TheGame.SCREENCOLOR == before, 1200));
        }

        [Fact]
        public void HomeOpensTheOptions()
        {
            HomeMenu home = Reach<HomeMenu>("Home");

            Pick(0);                    // Options

            fixture.Do(() =>
            {
                OptionsMenu options = Assert.IsType<OptionsMenu>(DialogHandler.CurrentDialog);
                // The options menu records the home menu as the one that opened it.
                Assert.Same(home, options.Initiator);
            });
        }

        [Fact]
        public void SaveAndLoadFromHome()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "savedata", "save3.sav");
            // Any earlier slot-3 save is removed, so File.Exists below can only see the file this
            // test writes.
            if (File.Exists(file)) File.Delete(file);
            Reach<HomeMenu>("Home");
            fixture.Do(() => DataStore.SetPlayerCurrency(12345));

            Pick(1);                    // Save
            fixture.Do(() => Assert.IsType<FileMenu>(DialogHandler.CurrentDialog));
            Pick(3);                    // slot 3
            Assert.True(File.Exists(file));

            // The file menu is closed and the money changed to 1, so the load must bring back
            // 12345; one frame passes before the next pick.
            fixture.Do(() => { DialogHandler.CloseDialog(); DataStore.SetPlayerCurrency(1); });
            fixture.Step(1);
            Pick(2);                    // Load
            fixture.Do(() => Assert.IsType<FileMenu>(DialogHandler.CurrentDialog));
            Pick(3);

            fixture.Do(() => Assert.Equal(12345, DataStore.GetPlayerCurrency()));
            File.Delete(file);
        }

        [Fact]
        public void VehicleBoughtInBlackMartIsInTheLaunchList()
        {
            fixture.Do(() => DataStore.SetPlayerCurrency(1000000));
            Reach<ShopMenu>("Shop");
            Vehicle bought = null;
            // The first vehicle on sale is captured before buying, since a bought vehicle need not
            // stay on that list.
            fixture.Do(() => bought = DataStore.GetNewVehicles()[0]);

            Pick(0);                    // Buy
            Pick(0);                    // Vehicles
            Pick(0);                    // the first vehicle on sale
            Pick(0);                    // Yes
            fixture.Do(() => Assert.True(bought.Owned));

            Reach<PizzariaMenu>("Pizzarian");
            Pick(2);                    // Launch!
            fixture.Do(() =>
            {
                Menu launch = (Menu)DialogHandler.CurrentDialog;
                bool listed = false;
                for (int i = 0; i < launch.ItemCount; i++)
                {
                    launch.SetSelect(i);
                    // Every launch entry is visited, and the bought vehicle is found by its
                    // technical specs shown as the entry's description.
                    listed |= launch.SelectedItem.Description == bought.TechnicalSpecs;
                }
                Assert.True(listed);
            });
        }

        // asserts that each entry of the menu on top is greyed out exactly when its price (price of the
        // entry's description) is above the money left
        void AssertGreyedOutByPrice(Func<string, int> price)
        {
            fixture.Do(() =>
            {
                Menu m = (Menu)DialogHandler.CurrentDialog;
                for (int i = 0; i < m.ItemCount; i++)
                {
                    m.SetSelect(i);
                    // An entry priced exactly at the money left must stay enabled; only a higher
                    // price greys it out.
                    Assert.True(m.SelectedItem.Disabled == price(m.SelectedItem.Description) > DataStore.GetPlayerCurrency(), m.SelectedItem.Description);
                }
            });
        }

        [Fact]
        public void BlackMartGreysOutTheShipsDearerThanTheMoneyLeft()
        {
            List<Vehicle> sale = null;
            fixture.Do(() =>
            {
                DataStore.LoadGameData();
                sale = DataStore.GetNewVehicles();
                // After the first ship is bought, exactly the second ship's price is left, so that
                // ship must stay selectable.
                DataStore.SetPlayerCurrency(sale[0].CurrentValue + sale[1].CurrentValue); // the second ship stays affordable
            });
            Reach<ShopMenu>("Shop");

            Pick(0);                    // Buy
            Pick(0);                    // Vehicles
            Pick(0);                    // the first ship on sale
            Pick(0);                    // Yes
            fixture.Step(1);

            // Each entry is matched to its ship by a description that starts with the ship's name
            // and a newline.
            AssertGreyedOutByPrice(d => sale.Single(v => d.StartsWith(v.Name + '\n')).CurrentValue);
        }

        [Fact]
        public void PizzarianGreysOutTheUpgradesDearerThanTheMoneyLeft()
        {
            List<Upgrade> all = null;
            fixture.Do(() =>
            {
                DataStore.LoadGameData();
                all = DataStore.GetNewUpgrades();
                DataStore.SetPlayerCurrency(DataStore.GetUpgradeByID(6).MSRP + 8700); // left: the Jammer ($8000) but not Shark Academy ($9000)
            });
            Reach<PizzariaMenu>("Pizzarian");

            Pick(1);                    // Upgrade
            fixture.Do(() =>
            {
                Menu m = (Menu)DialogHandler.CurrentDialog;
                // Moves the selection along until Shark Buddy is selected or the items run out.
                for (int i = 0; i < m.ItemCount && !m.SelectedItem.Description.StartsWith("Shark Buddy:"); i++) m.SetSelect(i);
                m.SelectedItem.ExecuteActions();
            });
            Pick(0);                    // Yes: Shark Buddy, whose two followers enter the menu in its place
            fixture.Do(() => Assert.True(DataStore.HaveUpgrade(6)));
            fixture.Step(1);

            // Upgrade entries start with the name followed by ": $".
            AssertGreyedOutByPrice(d => all.Single(u => d.StartsWith(u.Name + ": $")).MSRP);
        }

        [Fact]
        public void BombsPlacedInTheBayLeaveTheInventoryOnce()
        {
            int stack = 0;
            fixture.Do(() =>
            {
                DataStore.SetPlayerCurrency(1000000);
                // The bomb count is emptied and refilled to one more than a full stack.
                DataStore.RemoveItemFromInventory("Bomb", DataStore.GetInventoryItemCount("Bomb"));
                stack = DataStore.GetItem("Bomb").MaxCount;
                DataStore.AddItemToInventory("Bomb", stack + 1);
            });
            Reach<PizzariaMenu>("Pizzarian");

            Pick(2);                    // Launch!
            fixture.Do(() =>
            {
                // If Launch! opens another menu before the deliveries, its first item is taken to
                // reach them.
                if (!(DialogHandler.CurrentDialog is NumberMenu)) { Menu m = (Menu)DialogHandler.CurrentDialog; m.SetSelect(0); m.SelectedItem.ExecuteActions(); }
                NumberMenu moons = (NumberMenu)DialogHandler.CurrentDialog;
                // Each moon's deliveries are lowered until ChangePoints refuses, leaving every
                // moon at zero.
                for (int i = 0; i < moons.ItemCount; i++) { moons.SetSelect(i); while (moons.ChangePoints(-1)) ; }
                moons.SetSelect(0);
                moons.ChangePoints(1);      // one pizza, so the bay has empty slots
                DialogHandler.Proceed();
                DialogHandler.Proceed();    // pizzas to print
                Menu bay = (Menu)DialogHandler.CurrentDialog;
                bay.SelectedItem.ExecuteActions();  // the first empty slot
                Menu choice = (Menu)DialogHandler.CurrentDialog;
                for (int i = 0; i < choice.ItemCount && !choice.SelectedItem.Description.StartsWith("Bomb"); i++) choice.SetSelect(i);
                choice.SelectedItem.ExecuteActions();   // a full stack of bombs
                // Placing a full stack leaves only the extra bomb in the inventory.
                Assert.Equal(1, DataStore.GetInventoryItemCount("Bomb"));
            });
            fixture.Step(1);
            // The bay's last item goes on to the confirmation.
            fixture.Do(() => { Menu bay = (Menu)DialogHandler.CurrentDialog; bay.SetSelect(bay.ItemCount - 1); bay.SelectedItem.ExecuteActions(); });
            Pick(0);                    // Yes, begin deliveries

            // Starting the mission must not take the placed bombs from the inventory a second
            // time.
            fixture.Do(() => Assert.Equal(1, DataStore.GetInventoryItemCount("Bomb")));
            Assert.True(fixture.StepUntil(() => fixture.Level.CurrentMission != null, 1200));
            EndMission();
        }

        [Fact]
        public void PointsDistributedInFullCanBeAcceptedAndTakenBack()
        {
            fixture.Do(() =>
            {
                DialogHandler.CloseAll();
                // A two-entry menu whose available count can be handed out in full.
                NumberMenu menu = new NumberMenu(new string[] { "a", "b" }, new int[] { 1, 1 }, new string[] { "", "" }, 2, 0, 9, Point.Zero, new Point(172, 80));
                DialogHandler.OpenMenu(menu);
                Assert.True(menu.ChangePoints(1));
                Assert.True(menu.ChangePoints(1));
                // Two +1 changes use up the whole count.
                Assert.Equal(0, menu.CurrentCount);
                Assert.True(menu.Proceed());
                // Proceed accepts, but the menu stays on top.
                Assert.Same(menu, DialogHandler.CurrentDialog);

                Assert.True(menu.ChangePoints(-1));
                // Taking one back returns one to the count, and the first entry shows one change.
                Assert.Equal(1, menu.CurrentCount);
                Assert.Equal(1, menu.Changes[0]);
                DialogHandler.CloseAll();
            });
        }

        [Fact]
        public void DeliveriesBeyondTheCountStartAtZero()
        {
            fixture.Do(() =>
            {
                string[] names = { "a", "b", "c" }, none = { "", "", "" };
                NumberMenu plain = new NumberMenu(names, new int[] { 5, 5, 5 }, none, false, 0, 6, Point.Zero, new Point(172, 80));
                NumberMenu described = new NumberMenu(names, new int[] { 5, 5, 5 }, none, names, new Rectangle(0, 100, 200, 40), false, 0, 6, Point.Zero, new Point(172, 80));
                // Of a total of 6, the first entry takes 5, the second the remaining 1 and the
                // third 0, for both constructors alike.
                Assert.Equal(new int[] { 5, 1, 0 }, plain.Changes);
                Assert.Equal(new int[] { 5, 1, 0 }, described.Changes);
            });
        }

        [Fact]
        public void ItemsWithDescriptionsAddedFirstAndLastToAMenuWithoutThem()
        {
            fixture.Do(() =>
            {
                DialogHandler.CloseAll();
                Image[] icons = new Image[3];
                // Three 32-pixel icons side by side in the Icons texture, at y 256.
                for (int i = 0; i < 3; i++) { icons[i] = new Image(Loader.LoadTexture("Icons"), 0, 0); icons[i].SetSource(i * 32, 256, 32, 32); }
                Menu menu = new Menu(new Image[] { icons[0] }, new string[] { "" }, Menu.Layout.Horizontal, Point.Zero, new Point(200, 60));
                DialogHandler.OpenMenu(menu);

                menu.AddItem(0, icons[1], "", "first");
                // Inserting at index ItemCount places the item after all the others.
                menu.AddItem(menu.ItemCount, icons[2], "", "last");

                Assert.Equal(3, menu.ItemCount);
                // Adding at index 0 leaves the new first item selected.
                Assert.Equal("first", menu.SelectedItem.Description);
                menu.SetSelect(2);
                Assert.Equal("last", menu.SelectedItem.Description);
            });
            // One frame updates and draws the grown menu before it is closed.
            fixture.Step(1);
            fixture.Do(() => DialogHandler.CloseAll());
        }

        [Fact]
        public void MissionLaunchedFromPizzarianStarts()
        {
            fixture.Do(() => DataStore.SetPlayerCurrency(1000000));
            Reach<PizzariaMenu>("Pizzarian");

            Pick(2);                    // Launch!
            fixture.Do(() =>
            {
                if (!(DialogHandler.CurrentDialog is NumberMenu)) { Menu m = (Menu)DialogHandler.CurrentDialog; m.SetSelect(0); m.SelectedItem.ExecuteActions(); }
                DialogHandler.Proceed();    // deliveries per moon
                DialogHandler.Proceed();    // pizzas to print
                Menu bay = (Menu)DialogHandler.CurrentDialog;
                // When the bay's selected item is an image, the last item is taken to go on to the
                // confirmation.
                if (bay.SelectedItem.Type == MenuItem.MenuItemType.Image) { bay.SetSelect(bay.ItemCount - 1); bay.SelectedItem.ExecuteActions(); }
            });
            Pick(0);                    // Yes, begin deliveries

            // The mission must start within 1200 frames of the confirmation.
            Assert.True(fixture.StepUntil(() => fixture.Level.CurrentMission != null, 1200));
        }
    }
}
