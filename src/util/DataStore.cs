/*
 * Holds the game's shared state in static fields: pilot level, experience and skill points,
 * lifetime statistics, numbered actor and integer slots, an item inventory, and catalogs of
 * options, vehicles, items, upgrades and particle presets. LoadGameData must run before any
 * catalog or inventory member is used, because those arrays and the inventory dictionary stay null
 * until it builds them from the DATA\obj files. Within it, options are read first because vehicles
 * resolve their part ids through GetOptionByID. Several statistic setters compare the old and new
 * value and push the new value to SteamHandler. Unless TheGame.LoadingFile is set, they also show
 * an overlay message with a sound when a milestone is crossed. ResetGameData zeroes progress
 * through those same setters, and CheckLeveledUp turns experience into levels and skill points
 * using the cumulative table requiredexp.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Pizzarian.util;
using disp = Pizzarian.disp;
#endregion

namespace Pizzarian.util
{
    /// <summary>
    /// Every member is static, so there is one copy of this state per process, and every caller
    /// reads and writes the same fields directly with no locking.
    /// </summary>
    static class DataStore
    {
        /// <summary>
        /// Raw counter behind the two formatting methods below, which treat it as a count of
        /// seconds; the setter stores any int unchanged.
        /// </summary>
        public static int Stardate
        {
            get { return DataStore.stardate; }
            set { DataStore.stardate = value; }
        }

        /// <summary>
        /// Splits the counter into a calendar of 30-day months and 12-month (360-day) years, with
        /// month and day both counted from zero. For example, 90061 gives day 90061/86400 = 1,
        /// month 0 and year 2010, so the result is "2010.0.1".
        /// </summary>
        public static string GetCurrentStardate()
        {
            // 86400 seconds make a day, and the modulo keeps the day in 0..29.
            int d = DataStore.stardate / 86400 % 30;
            // 2592000 is 30 * 86400, one month, and the modulo keeps the month in 0..11.
            int m = DataStore.stardate / 2592000 % 12;
            // 31104000 is 12 * 2592000, one year; a counter of 0 is year 2010.
            int y = DataStore.stardate / 31104000 + 2010;

            // The parts are not zero-padded, so month 3 and day 7 of 2011 print as "2011.3.7".
            return (y + "." + m + "." + d);
        }

        /// <summary>
        /// Formats hour and minute of the same counter on a 24-hour clock; 90061 gives 90061/60 %
        /// 60 = 1 minute and 90061/3600 % 24 = 1 hour, so the result is "01:01".
        /// </summary>
        public static string GetCurrentStartime()
        {
            int mn = DataStore.stardate / 60 % 60;
            int h = DataStore.stardate / 3600 % 24;

            // The "00" format pads each part to two digits, so 9 hours 5 minutes prints as
            // "09:05".
            return (h.ToString("00") + ":" + mn.ToString("00"));
        }

        /// <summary>
        /// Once true, GetMarketShare stops computing a share and reports 100.
        /// </summary>
        public static bool DefeatedBigPizza
        {
            get { return DataStore.defeatedbp; }
            set { DataStore.defeatedbp = value; }
        }

        /// <summary>
        /// Stored without bounds; the experience getters and CheckLeveledUp expect 0..15 and index
        /// requiredexp with it.
        /// </summary>
        public static int PilotLevel
        {
            get { return DataStore.pilotlevel; }
            set { DataStore.pilotlevel = value; }
        }
        /// <summary>
        /// Lifetime experience total, compared against the cumulative thresholds in requiredexp
        /// rather than reset on each level.
        /// </summary>
        public static int TotalEXP
        {
            get { return DataStore.pilotexp; }
            set { DataStore.pilotexp = value; }
        }
        /// <summary>
        /// Experience gained since the current level began: the total minus the threshold that
        /// reached this level. At level 2 with 300 total this is 300 - 192 = 108; at level 0
        /// nothing is subtracted.
        /// </summary>
        public static int EXPRemaining
        {
            get 
            {
                // At the top level both this and EXPRequired return the same constant, so
                // remaining divided by required is 1.
                if (DataStore.pilotlevel == 15) { return 128; }
                return (DataStore.pilotexp - (DataStore.pilotlevel > 0 ? DataStore.requiredexp[DataStore.pilotlevel - 1] : 0));
            }
        }
        /// <summary>
        /// Width of the current level's band: next threshold minus current threshold. At level 2
        /// this is 480 - 192 = 288, so with 108 remaining the pilot is 108 of 288 into the level.
        /// </summary>
        public static int EXPRequired
        {
            get 
            {
                if (DataStore.pilotlevel == 15) { return 128; }
                return (DataStore.requiredexp[DataStore.pilotlevel] - (DataStore.pilotlevel > 0 ? DataStore.requiredexp[DataStore.pilotlevel - 1] : 0));
            }
        }
        public static int RemainingSkillPoints
        {
            get  { return DataStore.skillpoints; }
            set { DataStore.skillpoints = value; }
        }
        /// <summary>
        /// Raises the level as many times as the experience total allows and grants one skill point
        /// per level, returning true if at least one level was gained. With level 0 and 500
        /// experience it passes 64, 192 and 480, stops at 1080, and ends at level 3 with three more
        /// skill points.
        /// </summary>
        public static bool CheckLeveledUp()
        {
            if (DataStore.pilotlevel == 15) { return false; }
            bool ret = false;

            // The level bound is tested before the array read, so requiredexp is never indexed
            // past the current level when the cap is hit mid-loop.
            while (DataStore.pilotlevel < 15 && DataStore.pilotexp >= DataStore.requiredexp[DataStore.pilotlevel])
            {
                DataStore.pilotlevel++;
                DataStore.skillpoints++;
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// The three skill properties share one array indexed by CLOSECALL, TOTHELIMIT and
        /// SICKMOVES. Each setter caps the stored value at MAXSKILLLEVEL (5) but stores lower
        /// values, including negatives, as given.
        /// </summary>
        public static int CloseCallLevel
        {
            get { return DataStore.skilllevels[DataStore.CLOSECALL]; }
            // Assigning 7 stores 5; assigning 3 stores 3.
            set { DataStore.skilllevels[DataStore.CLOSECALL] = (value <= DataStore.MAXSKILLLEVEL ? value : DataStore.MAXSKILLLEVEL); }
        }
        public static int ToTheLimitLevel
        {
            get { return DataStore.skilllevels[DataStore.TOTHELIMIT]; }
            set { DataStore.skilllevels[DataStore.TOTHELIMIT] = (value <= DataStore.MAXSKILLLEVEL ? value : DataStore.MAXSKILLLEVEL); }
        }
        public static int SickMovesLevel
        {
            get { return DataStore.skilllevels[DataStore.SICKMOVES]; }
            set { DataStore.skilllevels[DataStore.SICKMOVES] = (value <= DataStore.MAXSKILLLEVEL ? value : DataStore.MAXSKILLLEVEL); }
        }

        /// <summary>
        /// Plain flag with no side effects; ResetGameData sets it back to false.
        /// </summary>
        public static bool TutorialWrong
        {
            get { return DataStore.tutorialwrong; }
            set { DataStore.tutorialwrong = value; }
        }

        /// <summary>
        /// Lifetime earnings. Assigning it also updates the "s_money" stat and may announce a
        /// milestone at 2500, 10000, 50000, 250000 or 1000000.
        /// </summary>
        public static int TotalMoneyEarned
        {
            get { return DataStore.totalmoneyearned; }
            set 
            {
                // The old value must be read before the assignment so the branches below can tell
                // whether this assignment crossed a threshold.
                int previous = DataStore.totalmoneyearned;
                DataStore.totalmoneyearned = value;

                // The stat is pushed on every assignment, including while a save is loading and
                // during ResetGameData, so the platform value always tracks the field.
                if (SteamHandler.CanWeSteam) { SteamHandler.RequestStatAssignment("s_money", DataStore.totalmoneyearned); }
                // While TheGame.LoadingFile is set, restoring a saved total never produces a
                // popup.
                if (!TheGame.LoadingFile)
                {
                    // Each tier fires only when the old value was below its threshold and the new
                    // value lies inside that tier's window, so one assignment shows at most one
                    // message. Going from 2000 to 12000 skips the 2500 message and shows only the
                    // 10000 one.
                    if (previous < 2500 && DataStore.totalmoneyearned >= 2500 && DataStore.totalmoneyearned < 10000)
                    {
                        // Every milestone popup in this file follows the same steps: build text in
                        // the outlined font, apply the Cool effect, mark it DoNotClear, add it to
                        // the overlay, then play the "Accept" sound.
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Earned over $2500!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 10000 && DataStore.totalmoneyearned >= 10000 && DataStore.totalmoneyearned < 50000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Earned over $10000!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 50000 && DataStore.totalmoneyearned >= 50000 && DataStore.totalmoneyearned < 250000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Earned over $50000!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 250000 && DataStore.totalmoneyearned >= 250000 && DataStore.totalmoneyearned < 1000000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Earned over $250000!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 1000000 && DataStore.totalmoneyearned >= 1000000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Earned over $1000000!!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                }
            }
        }
        /// <summary>
        /// Plain total with no stat push or milestone checks, unlike the neighbouring totals.
        /// </summary>
        public static int TotalCoolness
        {
            get { return DataStore.coolness; }
            set { DataStore.coolness = value; }
        }

        /// <summary>
        /// Lifetime distance, following the same pattern as TotalMoneyEarned. It pushes
        /// "s_distance" and has milestone windows starting at 5000, 25000, 100000, 500000 and
        /// 2500000.
        /// </summary>
        public static int TotalDistance
        {
            get { return DataStore.totaldistance; }
            set
            {
                int previous = DataStore.totaldistance;
                DataStore.totaldistance = value;

                if (SteamHandler.CanWeSteam) { SteamHandler.RequestStatAssignment("s_distance", DataStore.totaldistance); }
                if (!TheGame.LoadingFile)
                {
                    // Going from 4000 to 30000 in one assignment shows only the 25000 message,
                    // because 30000 falls outside the first window.
                    if (previous < 5000 && DataStore.totaldistance >= 5000 && DataStore.totaldistance < 25000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Traveled over 5000sm!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 25000 && DataStore.totaldistance >= 25000 && DataStore.totaldistance < 100000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Traveled over 25000sm!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 100000 && DataStore.totaldistance >= 100000 && DataStore.totaldistance < 500000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Traveled over 100000sm!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 500000 && DataStore.totaldistance >= 500000 && DataStore.totaldistance < 2500000)
                    {
                        // Only this tier touches an achievement. It requests the status of
                        // "a_distance4" and then its assignment, and does both only when
                        // CanWeSteam is true; the popup is shown either way.
                        if (SteamHandler.CanWeSteam)
                        {
                            SteamHandler.RequestAchievementStatus("a_distance4");
                            SteamHandler.RequestAchievementAssignment("a_distance4");
                        }
                        
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Traveled over 500000sm!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 2500000 && DataStore.totaldistance >= 2500000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Traveled over 2500000sm!!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                }
            }
        }

        /// <summary>
        /// Plain counters with no hooks; mission start and completion counts are kept separately.
        /// </summary>
        public static int Missions
        {
            get { return DataStore.missions; }
            set { DataStore.missions = value; }
        }
        public static int MissionsCompleted
        {
            get { return DataStore.missionscompleted; }
            set { DataStore.missionscompleted = value; }
        }

        /// <summary>
        /// Deliveries that succeeded, with the "s_deliveries" stat and milestones at 50, 250, 1000,
        /// 5000 and 25000. TotalDeliveries below is a separate counter with no hooks.
        /// </summary>
        public static int SuccessfulDeliveries
        {
            get { return DataStore.deliverysuccess; }
            set
            {
                int previous = DataStore.deliverysuccess;
                DataStore.deliverysuccess = value;

                if (SteamHandler.CanWeSteam) { SteamHandler.RequestStatAssignment("s_deliveries", DataStore.deliverysuccess); }
                if (!TheGame.LoadingFile)
                {
                    // Reaching exactly 50 from 49 shows "Delivered 50 pizzas!". Reaching 300 from
                    // 49 shows the 250 message instead.
                    if (previous < 50 && DataStore.deliverysuccess >= 50 && DataStore.deliverysuccess < 250)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Delivered 50 pizzas!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 250 && DataStore.deliverysuccess >= 250 && DataStore.deliverysuccess < 1000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Delivered 250 pizzas!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 1000 && DataStore.deliverysuccess >= 1000 && DataStore.deliverysuccess < 5000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Delivered 1000 pizzas!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 5000 && DataStore.deliverysuccess >= 5000 && DataStore.deliverysuccess < 25000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Delivered 5000 pizzas!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 25000 && DataStore.deliverysuccess >= 25000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Delivered 25000 pizzas!!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                }
            }
        }
        /// <summary>
        /// Plain counter kept independent of SuccessfulDeliveries; neither setter updates the
        /// other.
        /// </summary>
        public static int TotalDeliveries
        {
            get { return DataStore.deliverycount; }
            set { DataStore.deliverycount = value; }
        }

        public static int ItemsUsed
        {
            get { return DataStore.itemsused; }
            set { DataStore.itemsused = value; }
        }

        /// <summary>
        /// Plain counters for pull-overs and escapes, with no stat push or popup.
        /// </summary>
        public static int TimesPulledOver
        {
            get { return DataStore.timespulledover; }
            set { DataStore.timespulledover = value; }
        }
        public static int TimesEscaped
        {
            get { return DataStore.timesescaped; }
            set { DataStore.timesescaped = value; }
        }

        /// <summary>
        /// Own wrecks, pushed as "s_wrecks", with milestone windows at 5, 10, 25, 75 and 200.
        /// </summary>
        public static int Wrecks
        {
            get { return DataStore.wrecks; }
            set 
            {
                int previous = DataStore.wrecks;
                DataStore.wrecks = value;

                if (SteamHandler.CanWeSteam) { SteamHandler.RequestStatAssignment("s_wrecks", DataStore.wrecks); }
                if (!TheGame.LoadingFile)
                {
                    // As with the other hooked totals, decreasing the value never shows a message,
                    // because the new value must be at or above a threshold the old value was
                    // below.
                    if (previous < 5 && DataStore.wrecks >= 5 && DataStore.wrecks < 10)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Wrecked 5 times...", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 10 && DataStore.wrecks >= 10 && DataStore.wrecks < 25)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Wrecked 10 times...", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 25 && DataStore.wrecks >= 25 && DataStore.wrecks < 75)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Wrecked 25 times...", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 75 && DataStore.wrecks >= 75 && DataStore.wrecks < 200)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Wrecked 75 times...", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 200 && DataStore.wrecks >= 200)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Wrecked 200 times...", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                }
            }
        }
        /// <summary>
        /// Wrecks caused to others, pushed as "s_caused", with milestone windows at 10, 25, 75, 200
        /// and 500.
        /// </summary>
        public static int WrecksCaused
        {
            get { return DataStore.wreckscaused; }
            set
            {
                int previous = DataStore.wreckscaused;
                DataStore.wreckscaused = value;

                if (SteamHandler.CanWeSteam) { SteamHandler.RequestStatAssignment("s_caused", DataStore.wreckscaused); }
                if (!TheGame.LoadingFile)
                {
                    if (previous < 10 && DataStore.wreckscaused >= 10 && DataStore.wreckscaused < 25)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Caused 10 wrecks!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 25 && DataStore.wreckscaused >= 25 && DataStore.wreckscaused < 75)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Caused 25 wrecks!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 75 && DataStore.wreckscaused >= 75 && DataStore.wreckscaused < 200)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Caused 75 wrecks!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 200 && DataStore.wreckscaused >= 200 && DataStore.wreckscaused < 500)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Caused 200 wrecks!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 500 && DataStore.wreckscaused >= 500)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Caused 500 wrecks!!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                }
            }
        }

        /// <summary>
        /// Accumulated damages, pushed as "s_liabilities", with milestone windows at 100, 500,
        /// 2500, 10000 and 50000.
        /// </summary>
        public static int TotalLiabilities
        {
            get { return DataStore.totalliabilities; }
            set
            {
                int previous = DataStore.totalliabilities;
                DataStore.totalliabilities = value;

                if (SteamHandler.CanWeSteam) { SteamHandler.RequestStatAssignment("s_liabilities", DataStore.totalliabilities); }
                if (!TheGame.LoadingFile)
                {
                    if (previous < 100 && DataStore.totalliabilities >= 100 && DataStore.totalliabilities < 500)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Caused $100 in damages!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 500 && DataStore.totalliabilities >= 500 && DataStore.totalliabilities < 2500)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Caused $500 in damages!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 2500 && DataStore.totalliabilities >= 2500 && DataStore.totalliabilities < 10000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Caused $2500 in damages!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 10000 && DataStore.totalliabilities >= 10000 && DataStore.totalliabilities < 50000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Caused $10000 in damages!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 50000 && DataStore.totalliabilities >= 50000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Caused $50000 in damages!!!", 42, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                }
            }
        }
        /// <summary>
        /// Competitor ships destroyed, pushed as "s_competitors", with milestones at 5, 10, 25, 75
        /// and 200.
        /// </summary>
        public static int EnemiesDestroyed
        {
            get { return DataStore.enemiesdestroyed; }
            set
            {
                int previous = DataStore.enemiesdestroyed;
                DataStore.enemiesdestroyed = value;

                if (SteamHandler.CanWeSteam) { SteamHandler.RequestStatAssignment("s_competitors", DataStore.enemiesdestroyed); }
                // Unlike the other hooked totals, popups here are also suppressed whenever
                // TheGame.STEAMMODE is true, while the stat push above still happens.
                if (!TheGame.LoadingFile && !TheGame.STEAMMODE)
                {
                    if (previous < 5 && DataStore.enemiesdestroyed >= 5 && DataStore.enemiesdestroyed < 10)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Destroyed 5 competitor ships!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 10 && DataStore.enemiesdestroyed >= 10 && DataStore.enemiesdestroyed < 25)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Destroyed 10 competitor ships!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 25 && DataStore.enemiesdestroyed >= 25 && DataStore.enemiesdestroyed < 75)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Destroyed 25 competitor ships!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 75 && DataStore.enemiesdestroyed >= 75 && DataStore.enemiesdestroyed < 200)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Destroyed 75 competitor ships!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 200 && DataStore.enemiesdestroyed >= 200)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, "Destroyed 200 competitor ships!!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                }
            }
        }
        /// <summary>
        /// Pushes "s_sharks" and announces milestones at 10, 50, 250, 1000 and 5000. The message
        /// text comes from LocalizationHandler rather than a literal.
        /// </summary>
        public static int Sharks
        {
            get { return DataStore.sharks; }
            set 
            {
                int previous = DataStore.sharks;
                DataStore.sharks = value;

                if (SteamHandler.CanWeSteam) { SteamHandler.RequestStatAssignment("s_sharks", DataStore.sharks); }
                if (!TheGame.LoadingFile)
                {
                    if (previous < 10 && DataStore.sharks >= 10 && DataStore.sharks < 50)
                    {
                        // The "sharked" phrase receives the threshold as a string argument, so
                        // each tier reuses one localized template.
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, LocalizationHandler.GetPhrase("sharked", "10"), 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 50 && DataStore.sharks >= 50 && DataStore.sharks < 250)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, LocalizationHandler.GetPhrase("sharked", "50"), 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 250 && DataStore.sharks >= 250 && DataStore.sharks < 1000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, LocalizationHandler.GetPhrase("sharked", "250"), 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 1000 && DataStore.sharks >= 1000 && DataStore.sharks < 5000)
                    {
                        // Extra exclamation marks are appended outside the localized phrase, one
                        // for the 1000 tier and two for the 5000 tier.
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, LocalizationHandler.GetPhrase("sharked", "1000") + "!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                    else if (previous < 5000 && DataStore.sharks >= 5000)
                    {
                        disp.Text txt = new disp.Text(DialogHandler.OutlinedFont, LocalizationHandler.GetPhrase("sharked", "5000") + "!!", 40, 4, Color.White);
                        txt.ApplyEffect(disp.Text.TextEffect.Cool);
                        txt.DoNotClear = true;
                        Overlay.AddText(txt, true);
                        MediaHandler.SoundPlay("Accept");
                    }
                }
            }
        }

        /// <summary>
        /// Record values stored as given; the setters do not compare with the old value, so callers
        /// must decide whether a new result beats the record.
        /// </summary>
        public static int BestMissionDeliveries
        {
            get { return DataStore.bestmissiondeliveries; }
            set { DataStore.bestmissiondeliveries = value; }
        }
        public static int BestMissionDistance
        {
            get { return DataStore.bestmissiondistance; }
            set { DataStore.bestmissiondistance = value; }
        }
        public static int BestMissionLength
        {
            get { return DataStore.bestmissionlength; }
            set { DataStore.bestmissionlength = value; }
        }
        public static int BestRateDeliveries
        {
            get { return DataStore.bestratedeliveries; }
            set { DataStore.bestratedeliveries = value; }
        }
        public static int BestRateTime
        {
            get { return DataStore.bestratetime; }
            set { DataStore.bestratetime = value; }
        }

        /// <summary>
        /// Places an actor in an empty slot only. It returns false without changing anything when
        /// the index is outside 0..1023 or the slot is already occupied.
        /// </summary>
        public static bool AddActor(int i, disp.Actor a)
        {
            if (i >= 0 && i < DataStore.MAXDATA)
            {
                if (DataStore.actors[i] == null)
                {
                    DataStore.actors[i] = a;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With force true an occupied slot is overwritten; with force false this behaves like the
        /// two-argument overload. An out-of-range index still returns false.
        /// </summary>
        public static bool AddActor(int i, disp.Actor a, bool force)
        {
            if (i >= 0 && i < DataStore.MAXDATA)
            {
                if (DataStore.actors[i] == null || force)
                {
                    DataStore.actors[i] = a;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null both for an out-of-range index and for an empty slot, so callers cannot
        /// tell the two apart.
        /// </summary>
        public static disp.Actor GetActor(int i)
        {
            if (i < 0 || i >= DataStore.MAXDATA) { return null; }
            return DataStore.actors[i];
        }

        /// <summary>
        /// Out-of-range indexes are ignored silently.
        /// </summary>
        public static void RemoveActor(int i)
        {
            if (i >= 0 && i < DataStore.MAXDATA)
            {
                DataStore.actors[i] = null;
            }
        }

        /// <summary>
        /// Replaces the whole slot array with a new one of MAXDATA empty entries rather than
        /// nulling each slot.
        /// </summary>
        public static void ClearActors()
        {
            DataStore.actors = new disp.Actor[DataStore.MAXDATA];
        }

        /// <summary>
        /// Slot 0 is read as the player, with no bounds check needed since the array always has
        /// MAXDATA entries; it returns null if nothing has been placed there.
        /// </summary>
        public static disp.Actor GetPlayer() { return DataStore.actors[0]; }

        /// <summary>
        /// LoadGameData sets the name to an empty string, so it is never null after a load unless a
        /// caller passes null.
        /// </summary>
        public static string GetPlayerName() { return DataStore.playername; }
        public static void SetPlayerName(string pn) { DataStore.playername = pn; }

        /// <summary>
        /// The change method adds a signed delta with no floor or cap, so spending more than is
        /// held leaves a negative balance.
        /// </summary>
        public static int GetPlayerCurrency() { return DataStore.currency; }
        public static void SetPlayerCurrency(int c) { DataStore.currency = c; }
        public static void ChangePlayerCurrency(int c) { DataStore.currency += c; }

        /// <summary>
        /// Same shape as currency: an absolute setter plus a signed, unbounded delta.
        /// </summary>
        public static int GetPopularity() { return DataStore.popularity; }
        public static void SetPopularity(int p) { DataStore.popularity = p; }
        public static void ChangePopularity(int p) { DataStore.popularity += p; }
        /// <summary>
        /// Share of a three-way market in percent, where popularity competes with fixed totals of
        /// 5000 and 10000. Popularity 5000 gives 5000 / (5000 + 5000 + 10000) * 100 = 25;
        /// popularity 0 gives 0.
        /// </summary>
        public static float GetMarketShare()
        {
            if (!DataStore.defeatedbp)
            {
                float RU = 5000f;
                float BP = 10000f;
                // Because RU and BP are floats, the int popularity is promoted and the division is
                // fractional rather than integer.
                return ((DataStore.popularity / (DataStore.popularity + RU + BP)) * 100);
            }
            return 100;
        }

        /// <summary>
        /// Stored as given, with no relation to the stardate counter in the shown code.
        /// </summary>
        public static int GetMissionTime() { return DataStore.missiontime; }
        public static void SetMissionTime(int mt) { DataStore.missiontime = mt; }

        /// <summary>
        /// A general-purpose table of MAXDATA integers addressed by index; writes outside 0..1023
        /// are dropped without error.
        /// </summary>
        public static void SetValue(int i, int v)
        {
            if (i >= 0 && i < DataStore.MAXDATA)
            {
                DataStore.values[i] = v;
            }
        }

        /// <summary>
        /// Out-of-range reads return 0, the same as a slot that was never written.
        /// </summary>
        public static int GetValue(int i)
        {
            if (i < 0 || i >= DataStore.MAXDATA) { return 0; }
            return DataStore.values[i];
        }

        /// <summary>
        /// Linear scan returning the first option with a matching id, or null if none matches.
        /// Before LoadGameData the array is null and the foreach throws a NullReferenceException.
        /// </summary>
        public static disp.Option GetOptionByID(int id)
        {
            foreach (disp.Option o in DataStore.options)
            {
                if (o.OptionID == id) { return o; }
            }
            return null;
        }
        /// <summary>
        /// Options for sale: neither owned nor equipped, and excluding ids 21 and 8. A new list is
        /// built on each call.
        /// </summary>
        public static List<disp.Option> GetNewOptions()
        {
            List<disp.Option> all = new List<disp.Option>();

            foreach (disp.Option o in DataStore.options)
            {
                // The same two ids are also excluded from GetOwnedOptions, so they never appear in
                // either list.
                if (!o.Owned && !o.Equipped && o.OptionID != 21 && o.OptionID != 8) { all.Add(o); }
            }

            return all;
        }
        /// <summary>
        /// The parameterless form includes paint jobs.
        /// </summary>
        public static List<disp.Option> GetOwnedOptions() { return DataStore.GetOwnedOptions(true); }
        /// <summary>
        /// Owned but unequipped options, again excluding ids 21 and 8. Passing false also drops
        /// options of type PaintJob.
        /// </summary>
        public static List<disp.Option> GetOwnedOptions(bool includepaint)
        {
            List<disp.Option> all = new List<disp.Option>();

            foreach (disp.Option o in DataStore.options)
            {
                if (o.Owned && !o.Equipped && o.OptionID != 21 && o.OptionID != 8)
                {
                    if (includepaint || o.OptionType != disp.Option.Type.PaintJob) { all.Add(o); }
                }
            }

            return all;
        }

        /// <summary>
        /// First vehicle with the given id, or null when none matches.
        /// </summary>
        public static disp.Vehicle GetVehicleByID(int id)
        {
            foreach (disp.Vehicle v in DataStore.vehicles)
            {
                if (v.VehicleID == id) { return v; }
            }
            return null;
        }
        /// <summary>
        /// Vehicles marked Available but not yet Owned; LoadGameData makes some vehicles available
        /// through OnTheMarket.
        /// </summary>
        public static List<disp.Vehicle> GetNewVehicles()
        {
            List<disp.Vehicle> all = new List<disp.Vehicle>();

            foreach (disp.Vehicle v in DataStore.vehicles)
            {
                if (v.Available && !v.Owned) { all.Add(v); }
            }

            return all;
        }
        /// <summary>
        /// Every owned vehicle, including one that is also still Available.
        /// </summary>
        public static List<disp.Vehicle> GetOwnedVehicles()
        {
            List<disp.Vehicle> all = new List<disp.Vehicle>();

            foreach (disp.Vehicle v in DataStore.vehicles)
            {
                if (v.Owned)
                {
                    all.Add(v);
                }
            }

            return all;
        }

        /// <summary>
        /// First upgrade with the given id, or null.
        /// </summary>
        public static disp.Upgrade GetUpgradeByID(int id)
        {
            foreach (disp.Upgrade u in DataStore.upgrades)
            {
                if (u.UpgradeID == id) { return u; }
            }
            return null;
        }
        /// <summary>
        /// All upgrades not yet owned, whatever their prerequisites; UpgradesRequiringID narrows by
        /// prerequisite.
        /// </summary>
        public static List<disp.Upgrade> GetNewUpgrades()
        {
            List<disp.Upgrade> all = new List<disp.Upgrade>();

            foreach (disp.Upgrade u in DataStore.upgrades)
            {
                if (!u.Owned) { all.Add(u); }
            }

            return all;
        }
        /// <summary>
        /// Reports the ownership of the first upgrade with this id; an unknown id counts as not
        /// owned.
        /// </summary>
        public static bool HaveUpgrade(int id)
        {
            foreach (disp.Upgrade u in DataStore.upgrades)
            {
                if (u.UpgradeID == id) { return u.Owned; }
            }
            return false;
        }
        /// <summary>
        /// Unowned upgrades whose Prerequisite equals id, for example those that become relevant
        /// after buying upgrade id.
        /// </summary>
        public static List<disp.Upgrade> UpgradesRequiringID(int id)
        {
            List<disp.Upgrade> all = new List<disp.Upgrade>();

            foreach (disp.Upgrade u in DataStore.upgrades)
            {
                if (!u.Owned && u.Prerequisite == id) { all.Add(u); }
            }

            return all;
        }

        /// <summary>
        /// Returns the store's own dictionary, so changes made through it by the caller alter the
        /// inventory directly.
        /// </summary>
        public static Dictionary<string,int> GetInventory() { return DataStore.inventory; }
        public static bool InventoryHasItems() { return (DataStore.inventory.Count > 0); }
        /// <summary>
        /// Missing names count as 0 instead of throwing.
        /// </summary>
        public static int GetInventoryItemCount(string name)
        {
            if (DataStore.inventory.ContainsKey(name))
            {
                return DataStore.inventory[name];
            }
            return 0;
        }
        /// <summary>
        /// New names start at the given count; existing names add to it.
        /// </summary>
        public static void AddItemToInventory(string name, int count)
        {
            if (DataStore.inventory.ContainsKey(name))
            {
                DataStore.inventory[name] += count;
            }
            else
            {
                DataStore.inventory.Add(name, count);
            }
        }
        /// <summary>
        /// Names not present are ignored. When the count drops to 0 or below the entry is removed,
        /// so having 3 and removing 5 deletes the key rather than leaving -2.
        /// </summary>
        public static void RemoveItemFromInventory(string name, int count)
        {
            if (DataStore.inventory.ContainsKey(name))
            {
                DataStore.inventory[name] -= count;
                if (DataStore.inventory[name] <= 0)
                {
                    DataStore.inventory.Remove(name);
                }
            }
        }
        /// <summary>
        /// Empties the existing dictionary in place, so a reference obtained earlier from
        /// GetInventory sees the cleared state.
        /// </summary>
        public static void ClearInventory()
        {
            DataStore.inventory.Clear();
        }

        /// <summary>
        /// First catalog item with this id, or null.
        /// </summary>
        public static disp.Item GetItemByID(int id)
        {
            foreach (disp.Item i in DataStore.items)
            {
                if (i.ItemID == id) { return i; }
            }

            return null;
        }
        /// <summary>
        /// Exact, case-sensitive match on Name; returns the first hit or null.
        /// </summary>
        public static disp.Item GetItem(string name)
        {
            foreach (disp.Item i in DataStore.items)
            {
                if (i.Name == name) { return i; }
            }

            return null;
        }
        /// <summary>
        /// Copies the catalog into a new list, so adding or removing list entries does not change
        /// the stored array.
        /// </summary>
        public static List<disp.Item> GetItems()
        {
            List<disp.Item> all = new List<disp.Item>();

            foreach (disp.Item i in DataStore.items)
            {
                all.Add(i);
            }

            return all;
        }

        /// <summary>
        /// Returns the result of duplicate() on the stored preset rather than the preset itself;
        /// indexes outside the 25-entry table give null.
        /// </summary>
        public static disp.Pixelwork GetPixelwork(int id)
        {
            if (id >= 0 && id < DataStore.pixelworks.Length)
            {
                return (disp.Pixelwork)DataStore.pixelworks[id].duplicate();
            }
            return null;
        }

        /// <summary>
        /// Defaults are 10 for the printing price and 0 for the adjustment; neither setter bounds
        /// its value.
        /// </summary>
        public static int GetPizzaPrintingPrice() { return DataStore.pizzaprintingprice; }
        public static void SetPizzaPrintingPrice(int p) { DataStore.pizzaprintingprice = p; }
        public static int GetPizzaPriceAdjust() { return DataStore.pizzapriceadjust; }
        public static void SetPizzaPriceAdjust(int p) { DataStore.pizzapriceadjust = p; }

        /// <summary>
        /// Zeroes pilot progress, skills and lifetime statistics. Currency, popularity, stardate,
        /// mission time, player name, actors, values and inventory are left as they are.
        /// </summary>
        public static void ResetGameData()
        {
            // PilotLevel is reset before TotalEXP, and neither setter triggers a level check, so
            // the order does not matter here.
            DataStore.PilotLevel = 0;
            DataStore.TotalEXP = 0;
            DataStore.RemainingSkillPoints = 0;

            DataStore.CloseCallLevel = 0;
            DataStore.ToTheLimitLevel = 0;
            DataStore.SickMovesLevel = 0;

            DataStore.TutorialWrong = false;

            // These assignments go through the hooked setters, so each pushes a zero stat when
            // CanWeSteam is true. No popup fires because 0 can never be at or above a threshold.
            DataStore.TotalMoneyEarned = 0;
            DataStore.TotalCoolness = 0;
            DataStore.TotalDistance = 0;

            DataStore.Missions = 0;
            DataStore.MissionsCompleted = 0;
            DataStore.SuccessfulDeliveries = 0;
            DataStore.TotalDeliveries = 0;
            DataStore.ItemsUsed = 0;
            DataStore.TimesPulledOver = 0;
            DataStore.TimesEscaped = 0;
            DataStore.Wrecks = 0;
            DataStore.WrecksCaused = 0;
            DataStore.TotalLiabilities = 0;
            DataStore.EnemiesDestroyed = 0;
            DataStore.Sharks = 0;

            DataStore.BestMissionDeliveries = 0;
            DataStore.BestMissionDistance = 0;
            DataStore.BestMissionLength = 0;
            DataStore.BestRateDeliveries = 0;
            DataStore.BestRateTime = 0;

            DataStore.DefeatedBigPizza = false;
        }

        /// <summary>
        /// Builds every catalog from binary files in DATA\obj, then the particle presets and an
        /// empty inventory. Options must be built before vehicles, which look up their parts by
        /// option id.
        /// </summary>
        public static bool LoadGameData()
        {
            // Clearing the name here means loading catalogs also discards the current player name.
            DataStore.playername = "";

            // One option per .opt file; the array is sized to the file count, so array order
            // follows the order GetFilesInFolder returns.
            string[] opts = FileHandler.GetFilesInFolder("DATA\\obj\\", "opt");
            DataStore.options = new disp.Option[opts.Length];

            for (int i = 0; i < opts.Length; i++)
            {
                byte[] data = FileHandler.OpenFile(opts[i]);

                // Each record is read with a running cursor p: a leading byte, then the id byte,
                // then fields in fixed order. A file shorter than its fields imply makes data[p]
                // throw IndexOutOfRangeException.
                int p = 0;
                byte stamp = data[p++];
                int id = FileHandler.ByteToInt(data[p++]);

                // Strings are stored as a one-byte length followed by that many bytes, each
                // widened directly to a char, so only single-byte characters survive.
                int len = FileHandler.ByteToInt(data[p++]);
                char[] name = new char[len];
                for (int n = 0; n < len; n++) { name[n] = (char)data[p++]; }
                string nm = new string(name);

                int type = FileHandler.ByteToInt(data[p++]);
                // Price occupies two consecutive bytes combined by ByteToInt, so the cursor
                // advances by 2.
                int price = FileHandler.ByteToInt(data[p], data[p + 1]); p += 2;

                len = FileHandler.ByteToInt(data[p++]);
                char[] desc = new char[len];
                for (int n = 0; n < len; n++) { desc[n] = (char)data[p++]; }
                string ds = new string(desc);

                // Read as signed, so an option can lower the coolness total as well as raise it.
                int coolnessfactor = FileHandler.ByteToSignedInt(data[p]); p++;
                float mass = FileHandler.ByteToFloat(data[p++]);
                float power = FileHandler.ByteToFloat(data[p], data[p + 1]); p += 2;
                // Decoded values above 16 are shifted down by 32, giving negative boosts: 20
                // becomes -12, while 16 stays 16.
                float boost = FileHandler.ByteToFloat(data[p++]); boost = (boost <= 16 ? boost : boost - 32);

                int fueluse = FileHandler.ByteToInt(data[p]); p++;

                len = FileHandler.ByteToInt(data[p++]);
                char[] plns = new char[len];
                for (int n = 0; n < len; n++) { plns[n] = (char)data[p++]; }
                string pl = new string(plns);
                // The last string is a '|'-separated list of integers; each piece must parse with
                // Convert.ToInt32 or the load throws a FormatException.
                string[] pli = pl.Split('|');
                int[] pla = new int[pli.Length];
                for (int n = 0; n < pli.Length; n++) { pla[n] = System.Convert.ToInt32(pli[n]); }

                // Per-id overrides applied after the file is read: some prices are set or reduced,
                // and option 14 loses 10 power. An id not listed keeps the file values.
                switch (id)
                {
                    case 2: price = 500; break;
                    case 6: price = 0; break;
                    case 23: price -= 2000; break;
                    case 26: price -= 1500; break;
                    case 36: price -= 500; break;
                    case 28: price -= 2500; break;
                    case 25: price -= 2800; break;
                    case 24: price -= 500; break;

                    case 14: power -= 10.0f; break;
                }

                // The internal name is the file name without its extension. Substring(9, ...)
                // skips the 9 characters of "DATA\obj\", so a path like DATA\obj\name.opt yields
                // "name", provided the first '.' is the extension dot.
                DataStore.options[i] = new disp.Option(id, opts[i].Substring(9, opts[i].IndexOf('.') - 9), (disp.Option.Type)type, nm, ds, price, coolnessfactor, mass, power, boost, fueluse, pla);
            }

            // Vehicles load after options so the GetOptionByID calls below find their parts.
            string[] vhs = FileHandler.GetFilesInFolder("DATA\\obj\\", "vhc");
            DataStore.vehicles = new disp.Vehicle[vhs.Length];

            for (int i = 0; i < vhs.Length; i++)
            {
                byte[] data = FileHandler.OpenFile(vhs[i]);

                int p = 0;
                byte stamp = data[p++];
                int id = FileHandler.ByteToInt(data[p]); p++;

                int len = FileHandler.ByteToInt(data[p++]);
                char[] name = new char[len];
                for (int n = 0; n < len; n++) { name[n] = (char)data[p++]; }
                string nm = new string(name);

                len = FileHandler.ByteToInt(data[p++]);
                char[] slug = new char[len];
                for (int n = 0; n < len; n++) { slug[n] = (char)data[p++]; }
                string nslug = new string(slug);

                // Year and cost take two bytes each and miles takes three, so the cursor advances
                // by 2, 3 and 2.
                int year = FileHandler.ByteToInt(data[p], data[p + 1]); p += 2;
                int miles = FileHandler.ByteToInt(data[p], data[p + 1], data[p + 2]); p += 3;
                int cost = FileHandler.ByteToInt(data[p], data[p + 1]); p += 2;

                len = FileHandler.ByteToInt(data[p++]);
                char[] desc = new char[len];
                for (int n = 0; n < len; n++) { desc[n] = (char)data[p++]; }
                string ds = new string(desc);

                float mass = FileHandler.ByteToFloat(data[p++]);
                int coolnessfactor = FileHandler.ByteToInt(data[p]); p++;
                // The file holds durability before bay capacity, but the constructor below takes
                // bay capacity first; the values are passed by name, not by position.
                int maxdurability = FileHandler.ByteToInt(data[p]); p++;
                int baycapacity = FileHandler.ByteToInt(data[p]); p++;
                int pt1 = FileHandler.ByteToInt(data[p]); p++;
                int pt2 = FileHandler.ByteToInt(data[p]); p++;
                int pt3 = FileHandler.ByteToInt(data[p]); p++;
                int pt4 = FileHandler.ByteToInt(data[p]); p++;

                // Id-based cost reductions; vehicle 1 also replaces its file description with
                // fixed text.
                switch (id)
                {
                    case 1:
                        cost -= 22000;
                        ds = "Sleek styling, sporty performance. A luxury vehicle for people who can't actually afford a real luxury vehicle.";
                        break;
                    case 2: cost -= 10000; break;
                    case 3: cost -= 10000; break;
                    case 4: cost -= 5000; break;
                    case 5: break;
                }

                DataStore.vehicles[i] = new disp.Vehicle(id, nm, nslug, year, ds, miles, cost, mass, coolnessfactor, baycapacity, maxdurability);
                // Each of the four part ids goes through GetOptionByID, so an id with no matching
                // option sets that part to null.
                DataStore.vehicles[i].SetPaint(DataStore.GetOptionByID(pt1));
                DataStore.vehicles[i].SetEngine(DataStore.GetOptionByID(pt2));
                DataStore.vehicles[i].SetEngineMod(DataStore.GetOptionByID(pt3));
                DataStore.vehicles[i].SetWeapon(DataStore.GetOptionByID(pt4));
                // Vehicles 0 through 3 and 5 go on the market, and vehicle 0 is also bought, so a
                // fresh load always owns vehicle 0.
                if (id <= 3 || id == 5) { DataStore.vehicles[i].OnTheMarket(); }
                if (id == 0) { DataStore.vehicles[i].Buy(); }
            }

            string[] itms = FileHandler.GetFilesInFolder("DATA\\obj\\", "itm");
            // One slot more than the file count, reserved for the item added after the loop.
            DataStore.items = new disp.Item[itms.Length + 1];

            for (int i = 0; i < itms.Length; i++)
            {
                byte[] data = FileHandler.OpenFile(itms[i]);

                int p = 0;
                byte stamp = data[p++];
                int id = FileHandler.ByteToInt(data[p]); p++;

                int len = FileHandler.ByteToInt(data[p++]);
                char[] name = new char[len];
                for (int n = 0; n < len; n++) { name[n] = (char)data[p++]; }
                string nm = new string(name);

                int price = FileHandler.ByteToInt(data[p], data[p + 1]); p += 2;

                len = FileHandler.ByteToInt(data[p++]);
                char[] desc = new char[len];
                for (int n = 0; n < len; n++) { desc[n] = (char)data[p++]; }
                string ds = new string(desc);

                int maxcount = FileHandler.ByteToInt(data[p]); p++;

                // Matched by name rather than id; this item's file description is replaced with
                // fixed text.
                if (nm == "Star Bomba")
                {
                    ds = "Releases a plasma wave that severely damages nearby ships. Has been shown to cause cancer in space mice.";
                }

                // Item overrides: ids 2 and 4 get a lower price and a new maximum count, id 3 only
                // a lower price, and others are unchanged.
                switch (id)
                {
                    case 2:
                        price -= 25; maxcount = 10;
                        break;
                    case 3:
                        price -= 25;
                        break;
                    case 4:
                        price -= 50; maxcount = 5;
                        break;
                    case 5:
                        break;
                }

                // The short label is the first character of the name, so an item file with an
                // empty name makes Substring throw.
                DataStore.items[i] = new disp.Item(id, nm, nm.Substring(0, 1), ds, price, maxcount);
            }

            // Fills the reserved last slot with an item built in code rather than read from a
            // file, with id 6 and a maximum count of 1.
            DataStore.items[itms.Length] = new disp.Item(6, "Repair Drone", "R", "A small robot that can repair your ship while you're on a mission.", 500, 1);

            string[] upds = FileHandler.GetFilesInFolder("DATA\\obj\\", "upg");
            DataStore.upgrades = new disp.Upgrade[upds.Length];

            for (int i = 0; i < upds.Length; i++)
            {
                byte[] data = FileHandler.OpenFile(upds[i]);

                int p = 0;
                byte stamp = data[p++];
                int id = FileHandler.ByteToInt(data[p]); p++;

                int len = FileHandler.ByteToInt(data[p++]);
                char[] name = new char[len];
                for (int n = 0; n < len; n++) { name[n] = (char)data[p++]; }
                string nm = new string(name);

                len = FileHandler.ByteToInt(data[p++]);
                char[] desc = new char[len];
                for (int n = 0; n < len; n++) { desc[n] = (char)data[p++]; }
                string ds = new string(desc);

                // The prerequisite byte is signed, so negative values can be stored;
                // UpgradesRequiringID compares it directly against an upgrade id.
                int prereq = FileHandler.ByteToSignedInt(data[p]); p++;
                int price = FileHandler.ByteToInt(data[p], data[p + 1]); p += 2;

                // Unlike the option and vehicle overrides, this switch keys on the loop index i,
                // not on id. Which upgrade gets which price reduction therefore depends on the
                // order GetFilesInFolder returns the .upg files.
                switch (i)
                {
                    case 1:
                        price -= 5000; break;
                    case 2:
                        price -= 10000; break;
                    case 3:
                        price -= 2000; break;
                    case 4:
                        price -= 10000; break;
                    case 8:
                        price -= 500; break;
                    case 9:
                        price -= 1000; break;
                    case 10:
                        price -= 800; break;
                    case 11:
                        price -= 5000; break;
                    case 12:
                        price -= 2000; break;
                    case 0:
                        break;
                }

                DataStore.upgrades[i] = new disp.Upgrade(id, nm, ds, prereq, price);
            }

            // Fixed table of 25 particle presets addressed by index through GetPixelwork. Each
            // entry is built from a texture loaded by name plus positional constructor arguments,
            // and some entries pass one more argument than others.
            DataStore.pixelworks = new disp.Pixelwork[25];
            DataStore.pixelworks[0] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Random, disp.Pixelwork.Cycle, disp.Particle.CurveMotion, false, 2,
                128, 32, 0, 24, 128, 2.5f, false, false
                );
            DataStore.pixelworks[1] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Broad, disp.Pixelwork.Sparkle, disp.Particle.StraightMotion, false, disp.Pixelwork.Sparkle, 2,
                128, 4, 0, 16, 80, 2.5f, false, false
                );
            DataStore.pixelworks[2] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                4, Point.Zero, disp.Pixelwork.AF_Rotate, disp.Pixelwork.Light, disp.Particle.CircleMotion, false, 0,
                64, 16, 0, 48, 192, 2.5f, false, false
                );
            DataStore.pixelworks[3] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                4, Point.Zero, disp.Pixelwork.AF_Rotate, disp.Pixelwork.Light, disp.Particle.StraightMotion, false, 0,
                128, 96, 0, 512, 256, 2.5f, false, false
                );
            DataStore.pixelworks[4] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Rotate, disp.Pixelwork.Sparkle, disp.Particle.CircleMotion, false, disp.Pixelwork.Sparkle, 0,
                128, -1, 0, 32, 128, 2.5f, false, false
                );
            DataStore.pixelworks[5] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                4, Point.Zero, disp.Pixelwork.AF_Rotate, disp.Pixelwork.Light, disp.Particle.SpiralMotion, false, disp.Pixelwork.Sparkle, 0,
                96, 144, 0, 512, 384, 2.5f, false, false
                );
            DataStore.pixelworks[6] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Rotate, disp.Pixelwork.Light, disp.Particle.SpiralMotion, false, disp.Pixelwork.Sparkle, 0,
                64, 64, 0, 16, 128, 2.5f, false, false
                );
            DataStore.pixelworks[7] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                4, Point.Zero, disp.Pixelwork.AF_Random, disp.Pixelwork.Lighter, disp.Particle.WaveMotion, false, disp.Pixelwork.Darken, 0,
                8, -1, 0, 32, 128, 2.5f, false, false
                );
            DataStore.pixelworks[8] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Broad, disp.Pixelwork.Darken, disp.Particle.StraightMotion, false, disp.Pixelwork.Darken, 0,
                32, -1, 0, 32, 64, 2.5f, false, false
                );
            DataStore.pixelworks[9] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Rotate, disp.Pixelwork.Lighter, disp.Particle.WaveMotion, false, disp.Pixelwork.Cycle, 0,
                48, -1, 0, 32, 128, 2.5f, false, false
                );
            DataStore.pixelworks[10] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                4, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Light, disp.Particle.StraightMotion, false, disp.Pixelwork.Light, 0,
                192, -1, 0, 256, 384, 2.5f, true, false
                );
            DataStore.pixelworks[11] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Around, disp.Pixelwork.Darker, disp.Particle.ZigzagMotion, false, disp.Pixelwork.Lighten, 0,
                256, 96, 0, 24, 192, 2.5f, true, false
                );
            DataStore.pixelworks[12] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                8, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Cycle, disp.Particle.StraightMotion, false, disp.Pixelwork.Cycle, 0,
                64, 1, 0, 256, 256, 2.5f, true, false
                );
            DataStore.pixelworks[13] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Trident, disp.Pixelwork.Light, disp.Particle.StraightMotion, false, 0,
                384, 48, 0, 256, 256, 2.5f, true, false
                );
            DataStore.pixelworks[14] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Light, disp.Particle.StraightMotion, false, disp.Pixelwork.Light, 0,
                96, 8, 0, 256, 256, 2.5f, true, false
                );
            DataStore.pixelworks[15] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                16, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Light, disp.Particle.StraightMotion, false, disp.Pixelwork.Light, 0,
                64, 1, 0, 1024, 64, 2.5f, true, false
                );
            DataStore.pixelworks[16] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                4, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Light, disp.Particle.WavingMotion, true, disp.Pixelwork.Rebound, 0,
                64, 4, 0, 256, 384, 2.5f, true, false
                );
            DataStore.pixelworks[17] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Light, disp.Particle.WavingMotion, false, disp.Pixelwork.Sparkle, 0,
                8, -1, 0, 256, 256, 2.5f, false, false
                );
            DataStore.pixelworks[18] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Light, disp.Particle.InverseWavingMotion, false, disp.Pixelwork.Sparkle, 0,
                8, -1, 0, 256, 256, 2.5f, false, false
                );
            // The only preset built on the "Circle" texture; all the others use "Pixel".
            DataStore.pixelworks[19] = new disp.Pixelwork(
                Loader.LoadTexture("Circle"),
                16, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Lighter, disp.Particle.CloudMotion, false, disp.Pixelwork.Lighter, 0,
                64, 1, -MathHelper.Pi, 512, 64, 2.5f, false, false
                );
            DataStore.pixelworks[20] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Random, disp.Pixelwork.Lighter, disp.Particle.StraightMotion, false, disp.Pixelwork.Lighter, 2,
                128, 8, 0, 16, 80, 2.5f, false, false
                );
            DataStore.pixelworks[21] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                16, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Lighter, disp.Particle.StraightMotion, false, disp.Pixelwork.Lighter, 0,
                64, -1, MathHelper.Pi, 256, 384, 2.5f, true, false
                );
            DataStore.pixelworks[22] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Light, disp.Particle.SpinnyMotion, false, disp.Pixelwork.Cycle, 2,
                16, -1, MathHelper.PiOver2, 128, 384, 2.5f, false, false
                );
            DataStore.pixelworks[23] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Lighter, disp.Particle.StraightMotion, false, 1,
                192, -1, 0, 48, 0, 2.5f, false, false
                );
            DataStore.pixelworks[24] = new disp.Pixelwork(
                Loader.LoadTexture("Pixel"),
                2, Point.Zero, disp.Pixelwork.AF_Static, disp.Pixelwork.Lighter, disp.Particle.WavingMotion, false, disp.Pixelwork.Lighter, 4,
                128, -1, MathHelper.PiOver2, 32, 64, 2.5f, false, false
                );

            // A fresh empty dictionary replaces any existing inventory, so calling LoadGameData
            // again discards held items.
            DataStore.inventory = new Dictionary<string, int>();

            // Success is reported unconditionally once every step has run; any malformed or
            // missing file surfaces as an exception instead of a false result.
            return true;
        }

        /// <summary>
        /// Sizes and indexes used throughout: MAXDATA bounds the actor and value slots, and the
        /// last three constants index skilllevels.
        /// </summary>
        private static int MAXDATA = 1024;
        private static int MAXSKILLLEVEL = 5;
        private static int MAXSKILLS = 3;
        private static int CLOSECALL = 0;
        private static int TOTHELIMIT = 1;
        private static int SICKMOVES = 2;

        /// <summary>
        /// These initializers read MAXDATA, which works because static field initializers run in
        /// textual order and MAXDATA is declared above.
        /// </summary>
        private static disp.Actor[] actors = new disp.Actor[MAXDATA];
        private static int[] values = new int[MAXDATA];

        /// <summary>
        /// Catalog arrays stay null until LoadGameData fills them.
        /// </summary>
        private static disp.Vehicle[] vehicles;
        private static disp.Option[] options;
        private static disp.Item[] items;
        private static disp.Pixelwork[] pixelworks;
        private static disp.Upgrade[] upgrades;

        /// <summary>
        /// Plain scalar state with default values of 0 or null until something sets them; only
        /// playername is assigned by LoadGameData.
        /// </summary>
        private static int currency;
        private static int popularity;
        private static string playername;
        private static int stardate;
        private static int missiontime;

        /// <summary>
        /// One entry per skill, indexed by CLOSECALL, TOTHELIMIT and SICKMOVES.
        /// </summary>
        private static int[] skilllevels = new int[MAXSKILLS];

        private static int skillpoints;
        private static int pilotlevel;
        private static int pilotexp;
        /// <summary>
        /// Cumulative experience thresholds: entry k is the total needed to advance from level k to
        /// k+1, so 64 reaches level 1 and 192 reaches level 2.
        /// </summary>
        private static int[] requiredexp = { 64, 192, 480, 1080, 2160, 4000, 7000, 10500, 15750, 23625, 32000, 40000, 48000, 56000, 64000, 72000 };

        private static bool tutorialwrong;

        private static int deliverycount;
        private static int deliverysuccess;

        private static int missions;
        private static int missionscompleted;

        private static int totalmoneyearned;
        private static int totalliabilities;

        private static int totaldistance;

        private static int timesescaped;
        private static int timespulledover;
        private static int enemiesdestroyed;

        private static int wrecks;
        private static int wreckscaused;
        private static int itemsused;

        private static int sharks;
        private static int coolness;

        private static int bestmissiondeliveries;
        private static int bestmissiondistance;
        private static int bestmissionlength;
        private static int bestratedeliveries;
        private static int bestratetime;

        /// <summary>
        /// Starting values for the pizza pricing accessors; ResetGameData does not restore them.
        /// </summary>
        private static int pizzapriceadjust = 0;
        private static int pizzaprintingprice = 10;

        /// <summary>
        /// Drives GetMarketShare and is cleared by ResetGameData.
        /// </summary>
        private static bool defeatedbp;

        /// <summary>
        /// Null until LoadGameData, so every inventory method throws a NullReferenceException if
        /// called before the catalogs are loaded.
        /// </summary>
        private static Dictionary<string, int> inventory;
    }
}
