/*
 * Per-update behaviour for the title screen, the home screen and the shop owner, each a small
 * state machine keyed on values[0] of this actor. Other slots of values hold counters, menu
 * choices and a waiter id, and each branch moves values[0] to the next state once its work is
 * done. The title routines reset game data, open a chain of menus and finally set the game mode
 * and request the "Map" level. Home sets trophy actors from lifetime statistics once, then opens
 * the home menu. The shop owner opens the shop menu, then cycles between chatter lines, idle
 * blinking and a thank-you reaction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Pizzarian.util;
using Pizzarian.disp;

namespace Pizzarian.disp
{
    partial class Actor : Displayable
    {
        #region "Update"
        private void TitleMenu()
        {
            // State 0 waits until the overlay is neither transitioning nor transitioned out, so
            // setup and intro actors start only once the screen is visible. Starting popularity
            // and currency in demo mode are four times and twice the normal values.
            if (values[0] == 0 && !(Overlay.IsTransitioning || Overlay.TransitionedOut))
            {
                DialogHandler.TutorialClear();
                DataStore.LoadGameData();
                DataStore.ResetGameData();
                if (TheGame.DEMOMODE)
                {
                    DataStore.SetPopularity(TheGame.GAMESTARTPOPULARITY * 4);
                    DataStore.SetPlayerCurrency(TheGame.GAMESTARTCURRENCY * 2);
                }
                else
                {
                    DataStore.SetPopularity(TheGame.GAMESTARTPOPULARITY);
                    DataStore.SetPlayerCurrency(TheGame.GAMESTARTCURRENCY);
                }
                DataStore.Stardate = TheGame.GAMESTARTDATE;

                MediaHandler.SoundPlay("PIZZARIAN");

                // Intro actors use id -1 and are loaded before being handed to the parent. The
                // title name starts at x = -176, left of the screen's origin.
                Actor ts = new Actor(-1, "TitleShip", new Point(320, 112), false);
                ts.Load();
                parent.AddActor(ts);
                Actor tn = new Actor(-1, "TitleName", new Point(-176, 32), false);
                tn.Load();
                parent.AddActor(tn);

                // The waiter id is kept in the VAL_FINALDELIVERY slot so the state 99 branch can
                // poll it. values[0] then moves to 99, which skips every branch until that waiter
                // reports time up.
                values[VAL_FINALDELIVERY] = WaitHandler.AddWaiter(128);
                values[0] = 99;
            }
            else if (values[0] == 98)
            {
                // values[0] is set to 1 before the menu opens; no branch matches 1, so the actor
                // idles until something else writes values[0]. Each response string ends with this
                // actor's UID.
                values[0] = 1;
                string[] choices; string[] responses;
                if (TheGame.DEMOMODE)
                {
                    choices = new string[] { LocalizationHandler.GetPhrase("playdemo"), LocalizationHandler.GetPhrase("options"), LocalizationHandler.GetPhrase("quit") };
                    responses = new string[] { "a:0`3`" + UID, "a:0`2`" + UID, "q:0" };
                }
                else
                {
                    // Without demo mode, a "continue" entry is offered only when save files exist.
                    // It is placed first, shifting the other entries down by one.
                    if (FileHandler.SaveFilesExist())
                    {
                        choices = new string[] { LocalizationHandler.GetPhrase("continue"), LocalizationHandler.GetPhrase("newgame"), LocalizationHandler.GetPhrase("options"), LocalizationHandler.GetPhrase("quit") };
                        responses = new string[] { "y:0", "a:0`3`" + UID, "a:0`2`" + UID, "q:0" };
                    }
                    else
                    {
                        choices = new string[] { LocalizationHandler.GetPhrase("newgame"), LocalizationHandler.GetPhrase("options"), LocalizationHandler.GetPhrase("quit") };
                        responses = new string[] { "a:0`3`" + UID, "a:0`2`" + UID, "q:0" };
                    }
                }
                // The box is 128 wide, so x = SCREENWIDTH / 2 - 64 centres it. The y value divides
                // before multiplying, for example a height of 240 gives 240 / 3 * 2 = 160.
                DialogHandler.OpenMenu(choices, responses, new Point(TheGame.SCREENWIDTH / 2 - 64, TheGame.SCREENHEIGHT / 3 * 2), new Point(128, 72), true);
            }
            else if (values[0] == 2)
            {
                // States 2, 3 and 4 each open one menu, mark it skippable and return values[0] to
                // 1. The menu then stays open while the actor waits.
                DialogHandler.OpenMenu(new OptionsMenu("Title2", TheGame.SCREENWIDTH / 2 - 56, 76));
                DialogHandler.CurrentDialog.IsSkippable = true;
                values[0] = 1;
            }
            else if (values[0] == 3)
            {
                string[] choices = { LocalizationHandler.GetPhrase("fun1"), LocalizationHandler.GetPhrase("fun2"), LocalizationHandler.GetPhrase("fun3") };
                string[] responses = { "a:0`4`" + UID + "|a:1`0`" + UID, "a:0`4`" + UID + "|a:1`1`" + UID, "a:0`4`" + UID + "|a:1`2`" + UID };
                DialogHandler.OpenMenu(choices, responses, Menu.Layout.Horizontal, new Point(TheGame.SCREENWIDTH / 2 - 64, 96), new Point(128, 24), true);
                DialogHandler.CurrentDialog.IsSkippable = true;
                values[0] = 1;
            }
            else if (values[0] == 4)
            {
                string[] choices = { LocalizationHandler.GetPhrase("tuton"), LocalizationHandler.GetPhrase("tutoff") };
                string[] responses = { "a:0`5`" + UID + "|a:2`0`" + UID, "a:0`5`" + UID + "|a:2`1`" + UID };
                DialogHandler.OpenMenu(choices, responses, Menu.Layout.Horizontal, new Point(TheGame.SCREENWIDTH / 2 - 64, 128), new Point(128, 24), true);
                DialogHandler.CurrentDialog.IsSkippable = true;
                values[0] = 1;
            }
            else if (values[0] == 5)
            {
                // values[1] maps 0 to MindlessFun, 1 to Fun and any other value to ChallengingFun.
                // MindlessFun also adds 100 to the player's currency.
                TheGame.Mode = (values[1] == 0 ? TheGame.GameMode.MindlessFun : values[1] == 1 ? TheGame.GameMode.Fun : TheGame.GameMode.ChallengingFun);
                if (TheGame.Mode == TheGame.GameMode.MindlessFun) { DataStore.ChangePlayerCurrency(100); }
                if (values[2] == 0) { DialogHandler.TutorialStart(); }
                // Dialogs are closed before the level load is requested. The demo vehicle swap
                // then buys vehicle 3 and sells vehicle 0, in that order.
                DialogHandler.CloseAll();
                TheGame.RequestLevelLoad("Map");
                if (TheGame.DEMOMODE)
                {
                    Vehicle v = DataStore.GetVehicleByID(3); v.Buy();
                    v = DataStore.GetVehicleByID(0); v.Sell();
                }
                // State 6 matches no branch, so the title actor does nothing further after the
                // level load request.
                values[0] = 6;
            }
            else if (values[0] == 99 && WaitHandler.TimeUp(values[VAL_FINALDELIVERY]))
            {
                MediaHandler.SongPlay("SaveSpaceForPizz");
                values[0] = 98;
            }
        }

        /// <summary>
        /// Same flow as TitleMenu without the intro actors, wait and song. State 0 resets data and
        /// opens the main menu in the same update once the overlay is settled.
        /// </summary>
        private void TitleMenu2()
        {
            // Unlike TitleMenu, this method has no branch for 98 or 99. Everything after the reset
            // goes straight to the menu.
            if (values[0] == 0 && !(Overlay.IsTransitioning || Overlay.TransitionedOut))
            {
                DialogHandler.TutorialClear();
                DataStore.LoadGameData();
                DataStore.ResetGameData();
                if (TheGame.DEMOMODE)
                {
                    DataStore.SetPopularity(TheGame.GAMESTARTPOPULARITY * 4);
                    DataStore.SetPlayerCurrency(TheGame.GAMESTARTCURRENCY * 2);
                }
                else
                {
                    DataStore.SetPopularity(TheGame.GAMESTARTPOPULARITY);
                    DataStore.SetPlayerCurrency(TheGame.GAMESTARTCURRENCY);
                }
                DataStore.Stardate = TheGame.GAMESTARTDATE;

                values[0] = 1;
                string[] choices; string[] responses;
                if (TheGame.DEMOMODE)
                {
                    choices = new string[] { LocalizationHandler.GetPhrase("playdemo"), LocalizationHandler.GetPhrase("options"), LocalizationHandler.GetPhrase("quit") };
                    responses = new string[] { "a:0`3`" + UID, "a:0`2`" + UID, "q:0" };
                }
                else
                {
                    if (FileHandler.SaveFilesExist())
                    {
                        choices = new string[] { LocalizationHandler.GetPhrase("continue"), LocalizationHandler.GetPhrase("newgame"), LocalizationHandler.GetPhrase("options"), LocalizationHandler.GetPhrase("quit") };
                        responses = new string[] { "y:0", "a:0`3`" + UID, "a:0`2`" + UID, "q:0" };
                    }
                    else
                    {
                        choices = new string[] { LocalizationHandler.GetPhrase("newgame"), LocalizationHandler.GetPhrase("options"), LocalizationHandler.GetPhrase("quit") };
                        responses = new string[] { "a:0`3`" + UID, "a:0`2`" + UID, "q:0" };
                    }
                }
                DialogHandler.OpenMenu(choices, responses, new Point(TheGame.SCREENWIDTH / 2 - 64, TheGame.SCREENHEIGHT / 3 * 2), new Point(128, 72), true);
            }
            else if (values[0] == 2)
            {
                DialogHandler.OpenMenu(new OptionsMenu("Title2", TheGame.SCREENWIDTH / 2 - 56, 76));
                DialogHandler.CurrentDialog.IsSkippable = true;
                values[0] = 1;
            }
            else if (values[0] == 3)
            {
                string[] choices = { LocalizationHandler.GetPhrase("fun1"), LocalizationHandler.GetPhrase("fun2"), LocalizationHandler.GetPhrase("fun3") };
                string[] responses = { "a:0`4`" + UID + "|a:1`0`" + UID, "a:0`4`" + UID + "|a:1`1`" + UID, "a:0`4`" + UID + "|a:1`2`" + UID };
                DialogHandler.OpenMenu(choices, responses, Menu.Layout.Horizontal, new Point(TheGame.SCREENWIDTH / 2 - 64, 96), new Point(128, 24), true);
                DialogHandler.CurrentDialog.IsSkippable = true;
                values[0] = 1;
            }
            else if (values[0] == 4)
            {
                string[] choices = { LocalizationHandler.GetPhrase("tuton"), LocalizationHandler.GetPhrase("tutoff") };
                string[] responses = { "a:0`5`" + UID + "|a:2`0`" + UID, "a:0`5`" + UID + "|a:2`1`" + UID };
                DialogHandler.OpenMenu(choices, responses, Menu.Layout.Horizontal, new Point(TheGame.SCREENWIDTH / 2 - 64, 128), new Point(128, 24), true);
                DialogHandler.CurrentDialog.IsSkippable = true;
                values[0] = 1;
            }
            else if (values[0] == 5)
            {
                TheGame.Mode = (values[1] == 0 ? TheGame.GameMode.MindlessFun : values[1] == 1 ? TheGame.GameMode.Fun : TheGame.GameMode.ChallengingFun);
                if (TheGame.Mode == TheGame.GameMode.MindlessFun) { DataStore.ChangePlayerCurrency(100); }
                if (values[2] == 0) { DialogHandler.TutorialStart(); }
                DialogHandler.CloseAll();
                TheGame.RequestLevelLoad("Map");
                if (TheGame.DEMOMODE)
                {
                    Vehicle v = DataStore.GetVehicleByID(3); v.Buy();
                    v = DataStore.GetVehicleByID(0); v.Sell();
                }
                // As in TitleMenu, state 6 leaves the actor idle after the level load request.
                values[0] = 6;
            }
        }

        private void Home()
        {
            if (values[0] == 0)
            {
                // values[1] guards the trophy setup so it runs once, even while the menu is still
                // waiting for the overlay below.
                if (values[1] == 0)
                {
                    Actor a;
                    a = DataStore.GetActor(20);
                    // Each trophy actor is removed below its first threshold, otherwise one of
                    // five 64-pixel-wide source columns is chosen. For example, TotalMoneyEarned
                    // of 30000 fails < 10000 but passes < 50000, so the source x is 64.
                    if (DataStore.TotalMoneyEarned < 2500) { a.Kill(); }
                    else if (DataStore.TotalMoneyEarned < 10000) { a.SetBaseSource(0, 0); }
                    else if (DataStore.TotalMoneyEarned < 50000) { a.SetBaseSource(64, 0); }
                    else if (DataStore.TotalMoneyEarned < 250000) { a.SetBaseSource(128, 0); }
                    else if (DataStore.TotalMoneyEarned < 1000000) { a.SetBaseSource(192, 0); }
                    else { a.SetBaseSource(256, 0); }
                    a = DataStore.GetActor(21);
                    if (DataStore.TotalDistance < 5000) { a.Kill(); }
                    else if (DataStore.TotalDistance < 25000) { a.SetBaseSource(0, 0); }
                    else if (DataStore.TotalDistance < 100000) { a.SetBaseSource(64, 0); }
                    else if (DataStore.TotalDistance < 500000) { a.SetBaseSource(128, 0); }
                    else if (DataStore.TotalDistance < 2500000) { a.SetBaseSource(192, 0); }
                    else { a.SetBaseSource(256, 0); }
                    a = DataStore.GetActor(22);
                    if (DataStore.TotalDeliveries < 50) { a.Kill(); }
                    else if (DataStore.TotalDeliveries < 250) { a.SetBaseSource(0, 0); }
                    else if (DataStore.TotalDeliveries < 1000) { a.SetBaseSource(64, 0); }
                    else if (DataStore.TotalDeliveries < 5000) { a.SetBaseSource(128, 0); }
                    else if (DataStore.TotalDeliveries < 25000) { a.SetBaseSource(192, 0); }
                    else { a.SetBaseSource(256, 0); }
                    a = DataStore.GetActor(23);
                    // EnemiesDestroyed and Wrecks below share the same thresholds of 5, 10, 25, 75
                    // and 200.
                    if (DataStore.EnemiesDestroyed < 5) { a.Kill(); }
                    else if (DataStore.EnemiesDestroyed < 10) { a.SetBaseSource(0, 0); }
                    else if (DataStore.EnemiesDestroyed < 25) { a.SetBaseSource(64, 0); }
                    else if (DataStore.EnemiesDestroyed < 75) { a.SetBaseSource(128, 0); }
                    else if (DataStore.EnemiesDestroyed < 200) { a.SetBaseSource(192, 0); }
                    else { a.SetBaseSource(256, 0); }
                    a = DataStore.GetActor(24);
                    if (DataStore.Wrecks < 5) { a.Kill(); }
                    else if (DataStore.Wrecks < 10) { a.SetBaseSource(0, 0); }
                    else if (DataStore.Wrecks < 25) { a.SetBaseSource(64, 0); }
                    else if (DataStore.Wrecks < 75) { a.SetBaseSource(128, 0); }
                    else if (DataStore.Wrecks < 200) { a.SetBaseSource(192, 0); }
                    else { a.SetBaseSource(256, 0); }
                    a = DataStore.GetActor(25);
                    // WrecksCaused uses higher thresholds of 10, 25, 75, 200 and 500, so it needs
                    // more events per tier than Wrecks.
                    if (DataStore.WrecksCaused < 10) { a.Kill(); }
                    else if (DataStore.WrecksCaused < 25) { a.SetBaseSource(0, 0); }
                    else if (DataStore.WrecksCaused < 75) { a.SetBaseSource(64, 0); }
                    else if (DataStore.WrecksCaused < 200) { a.SetBaseSource(128, 0); }
                    else if (DataStore.WrecksCaused < 500) { a.SetBaseSource(192, 0); }
                    else { a.SetBaseSource(256, 0); }
                    a = DataStore.GetActor(26);
                    if (DataStore.TotalLiabilities < 100) { a.Kill(); }
                    else if (DataStore.TotalLiabilities < 500) { a.SetBaseSource(0, 0); }
                    else if (DataStore.TotalLiabilities < 2500) { a.SetBaseSource(64, 0); }
                    else if (DataStore.TotalLiabilities < 10000) { a.SetBaseSource(128, 0); }
                    else if (DataStore.TotalLiabilities < 50000) { a.SetBaseSource(192, 0); }
                    else { a.SetBaseSource(256, 0); }
                    a = DataStore.GetActor(29);
                    if (DataStore.Sharks < 10) { a.Kill(); }
                    else if (DataStore.Sharks < 50) { a.SetBaseSource(0, 0); }
                    else if (DataStore.Sharks < 250) { a.SetBaseSource(64, 0); }
                    else if (DataStore.Sharks < 1000) { a.SetBaseSource(128, 0); }
                    else if (DataStore.Sharks < 5000) { a.SetBaseSource(192, 0); }
                    else { a.SetBaseSource(256, 0); }

                    // Ownership is counted over vehicle ids 0 to 11. Vehicle 4 is put on the
                    // market only when it is not yet available, at least four vehicles are owned
                    // and fewer than 20 items have been used.
                    int ownedvehicles = 0;
                    for (int i = 0; i < 12; ++i) { if (DataStore.GetVehicleByID(i).Owned) { ++ownedvehicles; } }
                    Vehicle v = DataStore.GetVehicleByID(4);
                    if (!v.Available && ownedvehicles >= 4 && DataStore.ItemsUsed < 20) { v.OnTheMarket(); }
                    values[1] = 1;
                }

                // The home menu opens once the overlay has settled. Setting values[0] to 1 stops
                // it being reopened on later updates.
                if (!(Overlay.IsTransitioning || Overlay.TransitionedOut))
                {
                    HomeMenu hm = new HomeMenu();
                    DialogHandler.OpenMenu(hm);
                    values[0] = 1;
                }
            }
        }

        private void ShopOwner()
        {
            if (values[0] == 0)
            {
                if (!(Overlay.IsTransitioning || Overlay.TransitionedOut))
                {
                    // vehicles available to buy, options available to buy, items available to buy
                    ShopMenu sm = new ShopMenu(DataStore.GetNewVehicles(), DataStore.GetNewOptions(), DataStore.GetItems());
                    DialogHandler.OpenMenu(sm);
                    values[0] = 1;
                }
            }
            else if (values[0] == 1)
            {
                // In state 1, values[1] is a counter that climbs to 0 before the next decision. A
                // value of -128 set by state 2 gives 128 quiet updates.
                if (values[1] == 0)
                {
                    if (DialogHandler.TutorialMode || values[2] == 1) { values[0] = 3; values[1] = Randomize.GetInt(24, 64); }
                    else
                    {
                        values[0] = 2;
                        values[1] = 0; values[2] = 1;
                        // values[3] remembers the last line index. A roll equal to it is bumped to
                        // the next index modulo 15, so the same line never plays twice in a row;
                        // for example, a repeat of 14 becomes 0.
                        int i = Randomize.GetInt(0, 15 - 1);
                        i = (i == values[3] ? (i + 1) % 15 : i);
                        values[3] = i;
                        // Index i opens the phrase "shopowner" followed by i + 1 as two digits.
                        switch (i)
                        {
                            case 0: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner01")); } break;
                            case 1: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner02")); } break;
                            case 2: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner03")); } break;
                            case 3: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner04")); } break;
                            case 4: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner05")); } break;
                            case 5: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner06")); } break;
                            case 6: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner07")); } break;
                            case 7: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner08")); } break;
                            case 8: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner09")); } break;
                            case 9: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner10")); } break;
                            case 10: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner11")); } break;
                            case 11: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner12")); } break;
                            case 12: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner13")); } break;
                            case 13: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner14")); } break;
                            case 14: { DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("shopowner15")); } break;
                            default: break;
                        }
                    }
                }
                else { ++values[1]; }
            }
            else if (values[0] == 2)
            {
                // A chatter that is no longer open sends the actor back to state 1 with values[1]
                // at -128, delaying the next decision.
                if (DialogHandler.Chatter == null) { values[1] = -128; values[0] = 1; }
                else
                {
                    // While text prints, the face toggles between Talk and Base every 6 ticks.
                    // After printing, values[1] counts up and the face blinks whenever values[1] %
                    // 216 is 0 to 6.
                    if (DialogHandler.Chatter.IsPrinting && tick % 6 == 0) { face = (face == Face.Talk ? Face.Base : Face.Talk); }
                    else if (!DialogHandler.Chatter.IsPrinting)
                    {
                        if (values[1] % 216 <= 6) { face = Face.Blink; }
                        else { face = Face.Base; }
                        ++values[1];
                    }
                    // The limit is evaluated left to right. With TextSpeed 2 and 50 characters, 64
                    // / 2 = 32, then 32 * 50 * 8 = 12800 counts after printing ends before the
                    // chatter is closed.
                    if (values[1] > 64 / DialogHandler.TextSpeed * DialogHandler.Chatter.CurrentPage.FullText.Length * 8)
                    {
                        DialogHandler.Chatter.Close();
                        // With values[1] reset to 0 and values[2] already 1, the next state 1
                        // update goes straight to the idle countdown.
                        values[1] = 0; values[0] = 1;
                    }
                }
            }
            else if (values[0] == 3)
            {
                // The countdown drops once every 6 ticks, so a value of 40 lasts about 240 ticks.
                // The face blinks whenever the count is a multiple of 36.
                if (tick % 6 == 0)
                {
                    --values[1];
                    if (values[1] == 0) { values[0] = 1; }
                    else
                    {
                        if (values[1] % 36 == 0) { face = Face.Blink; }
                        else { face = Face.Base; }
                    }
                }
            }
            else if (values[0] == 4)
            {
                // State 99 matches no branch, so the shop owner stops acting once all dialogs are
                // closed.
                DialogHandler.CloseAll();
                values[0] = 99;
            }
            else if (values[0] == 5)
            {
                // values[4] is a reaction timer. At 0 it plays "Equip", shows Thank and loads 96,
                // then drops by one per update. On reaching 1, about 95 updates later, it resets
                // to 0 and hands over to the idle countdown in state 3.
                if (values[4] == 0) { MediaHandler.SoundPlay("Equip"); face = Face.Thank; values[4] = 96; }
                else if (values[4] == 1) { values[0] = 3; values[4] = 0; }
                else { --values[4]; }
            }
        }
        #endregion//Update
    }
}
