/*
 * Tracks one pizza-delivery run across a route of moons and draws its status lines and coolness
 * bar. The constructor orders the moons with Physics.CalculateShortestRoute, matches each one to
 * its pizza count, and stores one distance per leg, including the leg out from endpoint 4 and the
 * leg back to it. Gameplay code then moves the mission through GoGoGo/HoldOn, Arrived and
 * NextMoon, which may start a battle before advancing, and ends it with Complete or Abort.
 * Meanwhile update counts seconds and draw renders deliveries, time, remaining distance or moon
 * name, and a tiered bar. Complete writes time, popularity and best-run records into DataStore.
 */
using System;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Pizzarian.util;

namespace Pizzarian.disp
{
    internal class Mission : Displayable
    {
        #region Fixed Values

        /// <summary>
        /// Text positions for the two status lines, 24 and 14 pixels above the bottom of the
        /// screen.
        /// </summary>
        private static Vector2 LINE1POS = new Vector2(8, TheGame.SCREENHEIGHT - 24);
        private static Vector2 LINE2POS = new Vector2(8, TheGame.SCREENHEIGHT - 14);

        /// <summary>
        /// Three nested strips of the 128-pixel coolness bar at x 144, with heights 8, 6 and 4.
        /// Each starts one pixel lower than the one before, so the strips stay vertically centred
        /// on each other.
        /// </summary>
        private static Rectangle COOL1 = new Rectangle(144, TheGame.SCREENHEIGHT - 12, 128, 8);
        private static Rectangle COOL2 = new Rectangle(144, TheGame.SCREENHEIGHT - 11, 128, 6);
        private static Rectangle COOL3 = new Rectangle(144, TheGame.SCREENHEIGHT - 10, 128, 4);

        #endregion

        // Integer data for the mission.
        private int[] destinations;     // array of all destinations of the mission.
        /// <summary>
        /// Pizza count for each entry of destinations, in route order, filled by matching moon ids
        /// in the constructor.
        /// </summary>
        private int[] deliveries;       // array of the pizzas needing delivery in the whole mission.
        /// <summary>
        /// One entry longer than destinations: index i is the leg that ends at destinations[i], and
        /// the last index is the leg back to endpoint 4.
        /// </summary>
        private int[] distances;        // array of all distances of the mission.

        private string moontext;        // name of the current moon in the mission.

        private int currentmoon;        // index of the current moon in the destinations and deliveries arrays.
        /// <summary>
        /// Whole seconds, counted by update, plus the penalty that PoliceRelease adds; TimeTaken
        /// formats this value.
        /// </summary>
        private int timetaken;          // the amount of time that's passed during this mission so far.
        private int delivered;          // the amount of deliveries that have been made.
        /// <summary>
        /// Coolness earned in this mission, already scaled by Cool; draw adds the vehicle's
        /// coolness and the player's GetValue(16) on top of it.
        /// </summary>
        private int coolness;
        private int liabilities;        // the amount of space damage done by the player so far during the mission.
        private int cutoffs;            // the amount of cutoffs the player has gotten during the mission so far.

        /// <summary>
        /// Counts qualifying update calls. Every 64th call adds a second, and draw uses tick % 16
        /// to cycle colours in the upper coolness tiers.
        /// </summary>
        private int tick;

        // Boolean data for the mission.
        private bool waiting;
        /// <summary>
        /// True while a leg is being flown. It is cleared by Arrived, when NextMoon starts a
        /// battle, and when NextMoon steps past the last destination.
        /// </summary>
        private bool intransit;
        /// <summary>
        /// Set by PolicePursuit and cleared by Arrived, which counts an escape if it was still set.
        /// </summary>
        private bool pursuit;
        private bool pulledover;
        private bool battle;
        /// <summary>
        /// Set by DefeatedEnemy and cleared when NextMoon closes the battle.
        /// </summary>
        private bool battlecompleted;
        private bool complete;
        private bool aborted;

        // Stuff needed for scoring.
        private int startcurrency;
        private float milestraveled;
        private int gainedexp;

        /// <summary>
        /// Set by Complete when this run beats the matching best value in DataStore; read back
        /// through the Record properties.
        /// </summary>
        private bool recorddeliveries;
        private bool recorddistance;
        private bool recordlength;
        private bool recordrate;

        /// <summary>
        /// Reused by draw for both status lines and cleared before each one.
        /// </summary>
        private StringBuilder sb;

        /// <summary>
        /// moons and pizzas are parallel arrays, so pizzas[y] belongs to moons[y]. currency is only
        /// kept as the starting amount for scoring.
        /// </summary>
        public Mission(int[] moons, int[] pizzas, int currency)
        {
            destinations = Physics.CalculateShortestRoute(moons);

            deliveries = new int [destinations.Length];
            for (int x = 0; x < destinations.Length; x++)
            {
                // The match is by moon id because the route order differs from the input order. If
                // an id appears twice in moons, the later pizza count wins.
                for (int y = 0; y < moons.Length; y++)
                {
                    if (destinations[x] == moons[y])
                    {
                        deliveries[x] = pizzas[y];
                    }
                }
            }

            distances = new int[destinations.Length + 1];
            for (int x = 0; x < distances.Length; x++)
            {
                // Example: destinations {2, 0} gives distances {d(4,2), d(2,0), d(0,4)}. The first
                // leg starts from endpoint 4 and the last returns to it.
                distances[x] = Physics.CalculateDistance((x == 0 ? 4 : destinations[x - 1]), (x == destinations.Length ? 4 : destinations[x]));
            }

            currentmoon = 0;
            
            // A new mission starts held and in transit toward the first destination; GoGoGo
            // releases the hold.
            waiting = true;
            intransit = true;

            // Cached so draw does not rebuild the moon name on every call; NextMoon refreshes it.
            moontext = GetMoonText();

            startcurrency = currency;
            liabilities = 0;

            sb = new StringBuilder(24);
        }

        #region Variable Getters/Setters

        public int CurrentPosition
        {
            get { return currentmoon; }
        }

        public int CurrentMoon
        {
            get { return destinations[currentmoon]; }
        }

        public int PreviousMoon
        {
            get { return destinations[currentmoon - 1]; }
        }

        public bool IsLastMoon
        {
            get { return currentmoon == destinations.Length - 1; }
        }

        public int TransitDistance
        {
            // Length of the leg now being flown, which ends at CurrentMoon.
            get { return distances[currentmoon]; }
        }

        public int ReturnDistance
        {
            // While destinations remain, this measures straight from the current moon to endpoint
            // 4. Once currentmoon has moved past the last destination, it reads the stored return
            // leg instead.
            get { return currentmoon >= destinations.Length ? distances[currentmoon] : Physics.CalculateDistance(destinations[currentmoon], 4); }
        }

        public float MilesTraveled
        {
            get { return milestraveled; }
            set { milestraveled = value; }
        }

        public int CurrentPizzas
        {
            get { return deliveries[currentmoon]; }
        }

        public int TotalDistance
        {
            get 
            {
                int d = 0;
                // The sum includes the return leg to endpoint 4, so this is the full round trip
                // rather than the moon-to-moon path.
                for (int x = 0; x < distances.Length; x++)
                {
                    d += distances[x];
                }
                return d;
            }
        }

        public int DistanceToDestination
        {
            // Whole miles left on the current leg, truncated toward zero. MilesTraveled is written
            // from outside and reset to 0 by Arrived.
            get { return (int) (distances[currentmoon] - milestraveled); }
        }

        public int TotalDeliveries
        {
            get
            {
                int d = 0;
                for (int x = 0; x < deliveries.Length; x++)
                {
                    d += deliveries[x];
                }
                return d;
            }
        }

        public int PizzasDelivered
        {
            get { return delivered; }
        }

        public int SecondsTaken
        {
            get { return timetaken; }
        }

        /// <summary>
        /// Formats the seconds with zero-padded minutes and seconds, and adds unpadded hours only
        /// when there are any: 125 gives "02:05" and 3725 gives "1:02:05".
        /// </summary>
        public string TimeTaken
        {
            get
            {
                int secs = (timetaken % 60);
                int mins = (timetaken / 60) % 60;
                int hrs = (timetaken / 3600);

                StringBuilder sb = new StringBuilder(hrs > 0 ? 8 : 5);

                if (hrs > 0)
                {
                    sb.Append(hrs);
                    sb.Append(":");
                }

                sb.Append(mins.ToString("00"));
                sb.Append(":");
                sb.Append(secs.ToString("00"));

                return sb.ToString();
            }
        }

        public int AcquiredCoolness
        {
            get { return coolness; }
        }

        public int CutOffs
        {
            get { return cutoffs; }
            set { cutoffs = value; }
        }

        public int StartingCurrency
        {
            get { return startcurrency; }
        }

        public int TotalLiabilities
        {
            get { return liabilities; }
        }

        public int EXPGained
        {
            get { return gainedexp; }
            // Writes are ignored once DataStore.PilotLevel reaches 15, so the value stays where it
            // was.
            set { if (DataStore.PilotLevel < 15) { gainedexp = value; } }
        }

        public bool IsWaiting
        {
            get { return waiting; }
        }

        public bool IsInTransit
        {
            get { return intransit; }
        }

        public bool IsPulledOver
        {
            get { return pulledover; }
        }

        public bool IsInBattle
        {
            get { return battle; }
        }

        public bool BattleCompleted
        {
            get { return battlecompleted; }
        }

        public bool IsComplete
        {
            get { return complete; }
        }

        public bool IsAborted
        {
            get { return aborted; }
        }

        public bool RecordDeliveries
        {
            get { return recorddeliveries; }
        }

        public bool RecordLength
        {
            get { return recordlength; }
        }

        public bool RecordDistance
        {
            get { return recorddistance; }
        }

        public bool RecordRate
        {
            get { return recordrate; }
        }

        #endregion

        #region Whole mission methods

        /// <summary>
        /// Clears the hold; HoldOn and Complete set it again.
        /// </summary>
        public void GoGoGo()
        {
            waiting = false;
        }

        public void HoldOn()
        {
            waiting = true;
        }

        #endregion

        #region Active mission methods

        /// <summary>
        /// Scales the points by the SickMoves level, divided by 10 in ChallengingFun, by 6.666 in
        /// Fun and by 4 otherwise. Example: level 5 in ChallengingFun gives mod 0.5, so c = 10 adds
        /// 15 to this mission, while DataStore.TotalCoolness still receives the unscaled 10.
        /// </summary>
        public void Cool(int c)
        {
            float mod = (TheGame.Mode == TheGame.GameMode.ChallengingFun ) ?
                  DataStore.SickMovesLevel / 10f
                : (TheGame.Mode == TheGame.GameMode.Fun)
                ? DataStore.SickMovesLevel / 6.666f
                : DataStore.SickMovesLevel / 4f;

            coolness += (int)Math.Round(c * (1f + mod));
            DataStore.TotalCoolness += c;
        }

        public void DeliverPizza()
        {
            delivered++;
        }

        public void PolicePursuit()
        {
            pursuit = true;
        }

        public void PullOver()
        {
            pulledover = true;
        }
        
        /// <summary>
        /// Adds 30 seconds plus remaining to the mission time, because update stops counting
        /// seconds while pulled over. It also resets the cutoff count.
        /// </summary>
        public void PoliceRelease(int remaining)
        {
            timetaken += 30 + remaining;
            pulledover = false;
            cutoffs = 0;
        }

        public void AddLiability(int l)
        {
            liabilities += l;
        }

        /// <summary>
        /// Returns false only when the route is finished and Complete has run. It returns true when
        /// a battle has just started, without advancing, or when the next leg has begun.
        /// </summary>
        public bool NextMoon()
        {
            // Closes a finished battle by counting the destroyed enemy, then goes on to advance.
            // The fight therefore sits between the current moon and the next leg.
            if (battle)
            {
                battle = false;
                battlecompleted = false;
                DataStore.EnemiesDestroyed++;
                intransit = true;
            }
            else if (DataStore.DefeatedBigPizza || DataStore.GetPopularity() < 4000 || Randomize.GetInt(0, (TheGame.Mode == TheGame.GameMode.ChallengingFun ) ? 
                (int)MathHelper.Clamp(8 - DataStore.GetPopularity() / 2000f, 1, 4) : 
                (int)MathHelper.Clamp(10 - DataStore.GetPopularity() / 2000f, 2, 5)) > 0)
            {
                intransit = true;
            }
            else
            {
                // A battle starts only when the big pizza is undefeated, popularity is at least
                // 4000 and Randomize.GetInt returns 0. The upper bound shrinks as popularity
                // rises: 8 - popularity/2000 clamped to 1..4 in ChallengingFun, otherwise 10 -
                // popularity/2000 clamped to 2..5. Popularity 12000 gives 2 and 4 respectively.
                battle = true;
                intransit = false;
                return true;
            }

            if (intransit)
            {
                // Moves to the next destination. Stepping past the last one clears transit, runs
                // Complete and returns false to the caller.
                currentmoon++;
                if (currentmoon >= destinations.Length)
                {
                    intransit = false;
                    Complete();
                    return false;
                }
            }
            // A new battle returns early above, so the status line keeps the current moon's name
            // during the fight.
            moontext = GetMoonText();
            return true;
        }

        public void DefeatedEnemy()
        {
            battlecompleted = true;
            // Adds to the field directly, so the PilotLevel limit in the EXPGained setter does not
            // apply here.
            gainedexp += 32;
        }

        /// <summary>
        /// Ends the current leg. A pursuit still active on arrival counts as an escape, and
        /// MilesTraveled restarts at 0 so DistanceToDestination reads the next leg in full.
        /// </summary>
        public void Arrived()
        {
            intransit = false;
            if (pursuit)
            {
                DataStore.TimesEscaped++;
            }
            pursuit = false;
            milestraveled = 0;
        }

        public void Complete()
        {
            // Stardate advances 300 per mission second. Popularity rises by 2 per second with
            // upgrade 5, or by 1 per second with upgrade 4; upgrade 5 takes precedence.
            DataStore.Stardate += timetaken * 300;

            if (DataStore.HaveUpgrade(5))
            {
                DataStore.ChangePopularity(timetaken * 2);
            }
            else if (DataStore.HaveUpgrade(4))
            {
                DataStore.ChangePopularity(timetaken * 1);
            }

            Camera.SetTarget(null);

            // Records are only checked when currentmoon has gone past every destination, which is
            // the state NextMoon leaves before calling Complete.
            if (currentmoon == destinations.Length)
            {
                DataStore.MissionsCompleted++;

                if (delivered > DataStore.BestMissionDeliveries)
                {
                    DataStore.BestMissionDeliveries = delivered;
                    recorddeliveries = true;
                }

                // For length, a greater timetaken counts as the record.
                if (timetaken > DataStore.BestMissionLength)
                {
                    DataStore.BestMissionLength = timetaken;
                    recordlength = true;
                }

                if (TotalDistance > DataStore.BestMissionDistance)
                {
                    DataStore.BestMissionDistance = TotalDistance;
                    recorddistance = true;
                }

                // Compares deliveries per second, and BestRateTime of 0 means no rate has been
                // stored yet. Example: 6 pizzas in 300 s (0.02) replaces 4 in 400 s (0.01).
                if (DataStore.BestRateTime == 0 || ((1d * delivered) / timetaken) > ((1d * DataStore.BestRateDeliveries) / DataStore.BestRateTime))
                {
                    DataStore.BestRateDeliveries = delivered;
                    DataStore.BestRateTime = timetaken;
                    recordrate = true;
                }

            }

            waiting = true;
            complete = true;

            // In tutorial mode, a state that begins with 'w', such as the one Abort jumps to,
            // skips the jump to "e01".
            if (DialogHandler.TutorialMode && DialogHandler.TutorialState.Substring(0, 1) != "w")
            {
                DialogHandler.TutorialJump("e01");
            }
        }

        public void Abort()
        {
            // Only sets the flag and moves the tutorial. Complete is not called, so no time,
            // popularity or records are written.
            aborted = true;
            DialogHandler.TutorialJump("w01");
        }

        /// <summary>
        /// Maps moon ids 0 to 3 to a DialogHandler moon glyph followed by the localized name. Any
        /// other id gives no name.
        /// </summary>
        public string GetMoonText()
        {
            string next = "";
            switch (destinations[currentmoon])
            {
                case 0:
                    next = DialogHandler.MOONIO + LocalizationHandler.GetPhrase("io");
                    break;
                case 1:
                    next = DialogHandler.MOONEUROPA + LocalizationHandler.GetPhrase("europa");
                    break;
                case 2:
                    next = DialogHandler.MOONGANYMEDE + LocalizationHandler.GetPhrase("ganymede");
                    break;
                case 3:
                    next = DialogHandler.MOONCALISTO + LocalizationHandler.GetPhrase("calisto");
                    break;
                default:
                    break;
            }
            return next;
        }

        #endregion

        #region Displayable methods

        /// <summary>
        /// Rebuilds the mission from the ordered destinations and their pizza counts, then replays
        /// NextMoon and DeliverPizza until the position and delivered count match. Time, coolness,
        /// liabilities and the other flags start fresh in the copy.
        /// </summary>
        public override Displayable duplicate()
        {
            Mission m = new Mission(destinations, deliveries, startcurrency);
            while (m.CurrentPosition < currentmoon)
            {
                m.NextMoon();
                // A replayed NextMoon can roll a battle and return without advancing. Clearing
                // battle lets the next pass roll again instead of closing a battle.
                m.battle = false;
            }
            while (m.PizzasDelivered < delivered)
            {
                m.DeliverPizza();
            }

            return m;
        }

        #endregion

        #region Behavioral methods

        public override void update(double time)
        {
            // Only calls with time of at least TheGame.TICK, while neither the game nor the
            // tutorial is paused, count as a tick.
            if (time >= TheGame.TICK && !TheGame.IsPaused && !DialogHandler.TutorialIsPaused)
            {
                // Seconds are added on ticks 0, 64, 128 and so on, so the first tick already
                // records one second. No seconds are added while pulled over, although tick keeps
                // running.
                if (tick % 64 == 0 && !pulledover)
                {
                    timetaken++;
                    DataStore.SetMissionTime(timetaken);
                }
                tick++;
            }
        }

        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            // The first line shows delivered/total and the pizza glyph. The second shows the
            // elapsed time, then either the miles left with the localized unit while in transit or
            // the current moon name.
            sb.Clear();
            sb.Append(delivered);
            sb.Append("/");
            sb.Append(TotalDeliveries);
            sb.Append(DialogHandler.PIZZA);
            batch.DrawString(DialogHandler.OutlinedFont, sb, LINE1POS, Color.White);
            sb.Clear();
            sb.Append(TimeTaken);
            sb.Append(" ");
            sb.Append((intransit) ? (DistanceToDestination + LocalizationHandler.GetPhrase("sm")) : moontext);
            batch.DrawString(DialogHandler.OutlinedFont, sb, LINE2POS, Color.White);
            int totalcool = coolness + DataStore.GetPlayer().Vehicle.Coolness + DataStore.GetPlayer().GetValue(16);
            // At SickMoves level 5, a total strictly between 768 and 1024 gains 256 mission
            // coolness, which is also added to DataStore.TotalCoolness. This always lifts it above
            // 1024, so the top tier is drawn in the same call. Example: 800 becomes 1056.
            if (DataStore.SickMovesLevel == 5 && totalcool > 768 && totalcool < 1024)
            {
                totalcool -= coolness;
                coolness += 256;
                totalcool += coolness;
                DataStore.TotalCoolness += 256;
            }
            // Above 1024, the full bar flashes with two colours that cycle in opposite order every
            // 4 ticks. Lower tiers fill one nested strip at a time.
            if (totalcool > 1024)
            {
                // tick % 16 selects one of four shades, each held for 4 ticks; c2 runs through the
                // same shades in reverse order.
                Color c1 = (tick % 16 < 4) ? TheGame.LIGHTER : ((tick % 16 < 8) ? TheGame.LIGHT : ((tick % 16 < 12) ? TheGame.DARK : TheGame.DARKER));
                Color c2 = (tick % 16 < 4) ? TheGame.DARKER : ((tick % 16 < 8) ? TheGame.DARK : ((tick % 16 < 12) ? TheGame.LIGHT : TheGame.LIGHTER));
                batch.Draw(pixel, COOL1, c2);
                batch.Draw(pixel, COOL3, c1);
            }
            else if (totalcool > 768)
            {
                Color c1 = (tick % 16 < 4) ? TheGame.LIGHTER : ((tick % 16 < 8) ? TheGame.LIGHT : ((tick % 16 < 12) ? TheGame.DARK : TheGame.DARKER));
                Color c2 = (tick % 16 < 4) ? TheGame.DARKER : ((tick % 16 < 8) ? TheGame.DARK : ((tick % 16 < 12) ? TheGame.LIGHT : TheGame.LIGHTER));
                batch.Draw(pixel, COOL1, TheGame.DARK);
                batch.Draw(pixel, COOL2, TheGame.LIGHT);
                // Width (total - 768) / 2 spans 0 to 128 over this 256-point range; 900 gives 66.
                batch.Draw(pixel, new Rectangle(144, TheGame.SCREENHEIGHT - 12, (totalcool - 768) / 2, 8), c2);
                batch.Draw(pixel, COOL3, c1);
            }
            else if (totalcool > 512)
            {
                // Only c2 is used here, so the growing 4-pixel strip flashes over a full dark
                // 2-pixel line. A total of 600 gives a width of 44.
                Color c2 = (tick % 16 < 4) ? TheGame.LIGHTER : ((tick % 16 < 8) ? TheGame.LIGHT : ((tick % 16 < 12) ? TheGame.DARK : TheGame.DARKER));
                batch.Draw(pixel, COOL1, TheGame.DARK);
                batch.Draw(pixel, COOL2, TheGame.LIGHT);
                batch.Draw(pixel, COOL3, TheGame.LIGHTER);
                batch.Draw(pixel, new Rectangle(144, TheGame.SCREENHEIGHT - 9, 128, 2), TheGame.DARKER);
                batch.Draw(pixel, new Rectangle(144, TheGame.SCREENHEIGHT - 10, (totalcool - 512) / 2, 4), c2);
            }
            else if (totalcool > 384)
            {
                batch.Draw(pixel, COOL1, TheGame.DARK);
                batch.Draw(pixel, COOL2, TheGame.LIGHT);
                batch.Draw(pixel, COOL3, TheGame.LIGHTER);
                // From 384 upward, the 2-pixel line inside COOL3 grows one pixel per point and is
                // full at 512; 450 gives 66.
                batch.Draw(pixel, new Rectangle(144, TheGame.SCREENHEIGHT - 9, totalcool - 384, 2), TheGame.DARKER);
            }
            else if (totalcool > 256)
            {
                batch.Draw(pixel, COOL1, TheGame.DARK);
                batch.Draw(pixel, COOL2, TheGame.LIGHT);
                // Below 384, each tier grows its strip one pixel per point over a 128-point range.
                // Here 300 gives a 44-pixel lighter strip inside full dark and light strips.
                batch.Draw(pixel, new Rectangle(144, TheGame.SCREENHEIGHT - 10, totalcool - 256, 4), TheGame.LIGHTER);
            }
            else if (totalcool > 128)
            {
                batch.Draw(pixel, COOL1, TheGame.DARK);
                batch.Draw(pixel, new Rectangle(144, TheGame.SCREENHEIGHT - 11, totalcool - 128, 6), TheGame.LIGHT);
            }
            else
            {
                // Up to 128, only the outer 8-pixel strip grows, and its width equals the total.
                batch.Draw(pixel, new Rectangle(144, TheGame.SCREENHEIGHT - 12, totalcool, 8), TheGame.DARK);
            }
        }

        #endregion
    }
}
