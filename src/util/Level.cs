/*
 * Keeps every map, actor and pixelwork of the current scene in one list and runs a mission as a
 * state machine driven by the player's actor. Load parses a .lvl byte file into maps, actors and a
 * passability grid, while the three Generate methods clear the level and build a procedural scene
 * around the current player and mission. Each update flushes queued spawns, updates every object,
 * resolves actor collisions, advances the mission state, drops dead objects and ticks the traffic
 * timer. Only after all that does it run whatever scene generation the state machine flagged. A
 * player and a mission must be set before any generator runs, since all three read both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pizzarian.disp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pizzarian.util
{
    /// <summary>
    /// Holds every displayable piece of the map. Also handles basic stuff.
    /// </summary>
    internal class Level
    {
        #region Constants

        #endregion

        #region Variables

        /// <summary>
        /// Holds the displayable pieces of the map, such as tiles, actors, etc.
        /// </summary>
        private List<Displayable> gameobjects;

        /// <summary>
        /// Holds a list of objects to remove
        /// </summary>
        private List<Displayable> deadpool;

        /// <summary>
        /// Holds a list of things to spawn
        /// </summary>
        private List<Displayable> spawnpool;

        /// <summary>
        /// The name of the level file.
        /// </summary>
        private String levelname;

        /// <summary>
        /// Name of the song used on the level.
        /// </summary>
        private String songname;

        /// <summary>
        /// Reference to the actor the player controls
        /// </summary>
        private Actor player;

        /// <summary>
        /// The current mission
        /// </summary>
        private Mission mission;

        /// <summary>
        /// The state of the mission cycle
        /// </summary>
        private MissionState missionstate;

        /// <summary>
        /// Counts the time for travelling between moons
        /// </summary>
        private Waiter traffictime;

        /// <summary>
        /// Tells whether or not the player is waiting to be let free
        /// </summary>
        private Boolean waitingforplayer;

        /// <summary>
        /// Tells whether or not the level needs traffic generation
        /// </summary>
        private Boolean generatetraffic;

        /// <summary>
        /// Tells whether or not the level needs delivery generation
        /// </summary>
        private Boolean generatedeliveries;

        /// <summary>
        /// Tells whether or not the level needs battle generation
        /// </summary>
        private Boolean generatebattle;

        /// <summary>
        /// The amount of time to wait before ending the mission
        /// </summary>
        private int tallywait;

        /// <summary>
        /// Tells how long to wait for spawning the competitor
        /// </summary>
        private int competitorspawnwait;

        /// <summary>
        /// The size of the map in number of tiles
        /// </summary>
        private Point mapsize;

        /// <summary>
        /// The physical size of the map
        /// </summary>
        private Point displaysize;
        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public Level()
        {
            // Both waiter handles start at -1, the value update treats as no waiter registered.
            // missionstate keeps its default, the first enum member StartTraffic, until SetMission
            // or Load("Map") changes it.
            songname = "";
            gameobjects = new List<Displayable>();
            // deadpool and spawnpool let update defer removals and additions until it has stopped
            // enumerating gameobjects.
            deadpool = new List<Displayable>();
            spawnpool = new List<Displayable>();
            waitingforplayer = false;
            tallywait = -1;
            competitorspawnwait = -1;
        }

        #endregion

        #region Accessors/Modifiers

        /// <summary>
        /// True only in the Tallying state, the results and experience phase that follows a
        /// completed or wrecked mission.
        /// </summary>
        public Boolean IsTallying { get { return missionstate == MissionState.Tallying; } }

        /// <summary>
        /// Returns the file name last given to Load, even when that load failed. GenerateBattle
        /// changes it to Horizon through its own Load call; the other generators leave it alone.
        /// </summary>
        public String Name { get { return levelname; } }

        /// <summary>
        /// Gets the player's Actor
        /// </summary>
        public Actor Player { get { return player; } }

        /// <summary>
        /// Gets the playing Mission
        /// </summary>
        public Mission CurrentMission { get { return mission; } }

        /// <summary>
        /// Gets the map size
        /// </summary>
        public Point MapSize { get { return mapsize; } }

        /// <summary>
        /// Gets the display area (overall size of the level)
        /// </summary>
        public Point DisplaySize { get { return displaysize; } }
        #endregion

        #region Methods
        /// <summary>
        /// Finds a specific actor based on their UID
        /// </summary>
        /// <param name="uid">The given UID assigned to the actor.</param>
        public Actor GetActor(int uid)
        {
            // Linear scan that returns the first actor with this UID, or null when none matches.
            // Actors still waiting in spawnpool after AddActor are not found until the next update
            // moves them into gameobjects.
            foreach (Displayable d in gameobjects)
            {
                if (d is Actor)
                {
                    Actor a = (Actor)d;
                    if (a.UID == uid)
                    {
                        return a;
                    }
                }
            }
            return null;
        }

        public List<Actor> GetActorsInArea(Rectangle r)
        {
            // Collects every actor in gameobjects whose Worldprint overlaps r. The result is a new
            // list, empty when nothing overlaps, and queued spawns are not included.
            List<Actor> actors = new List<Actor>();
            foreach (Displayable d in gameobjects)
            {
                if (d is Actor)
                {
                    Actor a = (Actor)d;
                    if (a.Worldprint.Intersects(r))
                    {
                        actors.Add(a);
                    }
                }
            }
            return actors;
        }

        /// <summary>
        /// Generates a battle region
        /// </summary>
        public void GenerateBattle(int popularity)
        {
            // Clear empties the lists but keeps the player and mission fields. Load below then
            // sets both fields to null, so they are saved here and restored after it.
            Clear();

            Actor p = player;
            Mission m = mission;

            // Horizon supplies the backdrop maps, display size, passability grid and camera
            // bounds. The return value is not checked, so if the file is missing there are no
            // maps, but the actors below are still added.
            Load("Horizon");
            // player is null after Load, so SetPlayer removes nothing; it re-registers the actor
            // in DataStore and puts it back in gameobjects.
            SetPlayer(p);
            // Assigned directly rather than through SetMission, so missionstate stays at
            // StartBattle, which EndDeliveries set before this generation ran.
            mission = m;

            // UID 5 backdrop actor drawn in camera space. Its value 30 receives the player's
            // acceleration truncated to int, the same setup GenerateTraffic gives its actors.
            Actor stars = new Actor(5, "Stars", Point.Zero, false);
            stars.UseCameraSpace();
            stars.SetParent(this);
            stars.Load();
            stars.SetValue(30, (int)player.Acceleration);
            // AddActor only queues into spawnpool. The actors join gameobjects at the start of the
            // next update, so the sort below orders only the maps and the player.
            AddActor(stars);

            // UID 6 matters elsewhere: the Battle state reads GetActor(6) value 90, and Tallying
            // kills actor 6 when it is named Enemy. The enemy starts 32 pixels in from the right
            // edge and 64 pixels above mid-height.
            Actor enemy = new Actor(6, "Enemy", new Point(TheGame.SCREENWIDTH - 32, TheGame.SCREENHEIGHT / 2 - 64), false);
            enemy.UseCameraSpace();
            enemy.SetParent(this);

            #region Set enemy version
            // Below 32000 popularity the variant is (popularity - 4000) / 4000, clamped to 0..4
            // and then truncated. For example, 14000 gives 2.5 and becomes 2, and 2000 gives -0.5,
            // which is clamped to 0.
            int enemytype = 0;

            if (DataStore.GetPopularity() < 32000)
            {
                enemytype = (int)MathHelper.Clamp((DataStore.GetPopularity() - 4000) / 4000.00f, 0, 4);
            }
            else
            {
                // The addition binds before the comparison and the conditional comes last:
                // popularity / 10000 plus the GetInt(0, 10) roll, if under 10, gives variant 4,
                // otherwise 5. At 40000 popularity that is 4 plus the roll, so rolls below 6 give
                // variant 4.
                enemytype = DataStore.GetPopularity() / 10000 + Randomize.GetInt(0, 10) < 10 ? 4 : 5;
            }

            enemy.SetValue(71, enemytype);
            #endregion

            enemy.Load();
            AddActor(enemy);

            // UID 7 spawner. Tallying kills actor 7 only when its name is Cloudspawner.
            Actor cloudspawn = new Actor(7, "Cloudspawner", Point.Zero, false);
            cloudspawn.UseCameraSpace();
            cloudspawn.SetParent(this);
            cloudspawn.Load();
            AddActor(cloudspawn);
            
            gameobjects.Sort(Displayable.Compare);

            Camera.JumpToDestination();
            Camera.SetMapSize(DisplaySize);
            Camera.SetPosition(0, 0);

            // Starts the player just off the left edge at the bottom of the screen. The
            // StartBattle state then pushes it right and up until its X reaches a quarter of the
            // screen width.
            player.Position = new Point(-32, TheGame.SCREENHEIGHT);

            // Clearing generatebattle stops the next update from rebuilding the scene, because
            // that flag is checked at the end of every update.
            waitingforplayer = true;
            generatebattle = false;

            // Replaces the song that Load just started for Horizon.
            MediaHandler.SongPlay("IdHitIt");

            player.ResetItems();

            // A vehicle at zero durability gets pixelwork 7 attached at its origin as soon as the
            // scene starts; GenerateTraffic and GenerateDeliveries do the same.
            if (player.Vehicle.CurrentDurability == 0)
            {
                player.AddEffect(DataStore.GetPixelwork(7), Point.Zero);
            }
        }

        /// <summary>
        /// Procedurally generates the level displays for a delevery run
        /// </summary>
        /// <param name="distance">The distance of the level</param>
        public void GenerateTraffic(int distance, float speed)
        {
            // Unlike GenerateBattle, this does not call Load, so the passability grid from the
            // last loaded level stays in Physics and the player and mission fields stay set. Clear
            // does take the player out of gameobjects, which is why it is added back at the end.
            Clear();

            // 25 by 15 tiles of 16 pixels gives a 400 by 240 pixel scene, which is the value
            // DisplaySize receives below.
            int width = 25;
            int depth = 15;

            Tile[,] roadtiles = new Tile[width, depth];
            for (int j = 0; j < depth; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    roadtiles[i, j] = new Tile(4, 0);
                }
            }

            // The arguments follow the order loadMap uses: layer 0, name Background, scroll rate
            // -4, scroll direction 1, no motion, no autoscroll or infinite scroll, position at the
            // origin, bounds (16, 16, 0, 0), the PTiles texture, the tile grid, (16, 16) in the
            // leftbond slot, the map size, and a zero size.
            Map map = new Map(this, 0, "Background", -4, 1, Point.Zero, false, false, Point.Zero, new Rectangle(16, 16, 0, 0),
                Loader.LoadTexture("PTiles"), roadtiles, new Point(16, 16), new Point(width, depth), Point.Zero);

            Actor stars = new Actor(5, "Stars", Point.Zero, false);
            stars.UseCameraSpace();
            stars.SetParent(this);
            stars.Load();
            stars.SetValue(30, (int)player.Acceleration);
            AddActor(stars);

            // Also UID 6, like the battle enemy. Tallying checks for the name Enemy before killing
            // actor 6, so this generator is not killed there. Horizontal orientation is set before
            // the generator is queued.
            Actor generator = new Actor(6, "TrafficGenerator", Point.Zero, false);
            generator.UseCameraSpace();
            generator.SetParent(this);
            generator.Load();
            generator.SetValue(30, (int)player.Acceleration);
            generator.OrientHorizontal();
            AddActor(generator);

            // UID 7, which Tallying kills only when it is named Cloudspawner.
            Actor signals = new Actor(7, "Signals", Point.Zero, false);
            signals.UseCameraSpace();
            signals.SetParent(this);
            signals.Load();
            signals.SetValue(30, (int)player.Acceleration);
            AddActor(signals);

            // The map goes straight into gameobjects, while the three actors wait in spawnpool
            // until the next update.
            gameobjects.Add(map);
            gameobjects.Sort(Displayable.Compare);

            Camera.JumpToDestination();
            displaysize = new Point(width * 16, depth * 16);
            Camera.SetMapSize(DisplaySize);
            Camera.SetPosition(0, 0);

            // Number of ticks the traffic phase lasts: transit distance divided by speed, times
            // 2.5 in tutorial mode or 1.5 otherwise, truncated, then multiplied by 64. Distance 30
            // at speed 2 gives 22.5, truncated to 22, which makes 1408 ticks; in tutorial mode it
            // is 37 * 64 = 2368.
            int timedistance = (int)(mission.TransitDistance / speed * (DialogHandler.TutorialMode ? 2.5 : 1.5)) * 64;

            // update ticks this waiter once per frame unless the mission is pulled over, and adds
            // miles while it runs. The Traffic state ends the phase 64 ticks after the waiter is
            // up.
            traffictime = new Waiter(timedistance);

            // Off the left edge at mid-height. StartTraffic pushes the player right with force (2,
            // 0) until its X reaches a quarter of the screen width.
            player.Position = new Point(- 32, TheGame.SCREENHEIGHT / 2 - 4);

            waitingforplayer = true;
            // Cleared so the next update does not rebuild this scene.
            generatetraffic = false;

            MediaHandler.SongPlay("Deliverance");

            player.ResetItems();
            // Added after the sort. update sorts gameobjects again right after running any
            // generator.
            gameobjects.Add(player);

            if (player.Vehicle.CurrentDurability == 0)
            {
                player.AddEffect(DataStore.GetPixelwork(7), Point.Zero);
            }
        }

        /// <summary>
        /// Generates a delivery map to accomodate the remaining pizzas.
        /// </summary>
        /// <param name="count">The number of pizzas to deliver</param>
        public void GenerateDeliveries(int count, int planet)
        {
            // Builds a tall map from four tile layers and places delivery actors on it. Road rows
            // are laid out from the bottom up; details and deliveries are then scanned from the
            // top down. count sets the map size and delivery spacing, and planet picks the house
            // tiles.
            Clear();

            // levelheight is the spacing in rows between deliveries: 25 in tutorial mode,
            // otherwise 30 / count + 8 capped at 18. For 5 pizzas that is 6 + 8 = 14, and for 1
            // pizza 38 is capped to 18. Outside tutorial mode count must be above 0 because of the
            // integer division.
            int levelheight;
            if (DialogHandler.TutorialMode)
            {
                levelheight = 25;
            }
            else
            {
                //acts as depth in tiles for the area
                levelheight = Math.Min((30 / count) + 8, 18);
            }

            // Total rows: a 20-row margin (30 in tutorial mode) plus count + 2 spacings. Five
            // pizzas give 20 + 7 * 14 = 118 rows, which is 1888 pixels.
            int depth = (DialogHandler.TutorialMode ? 30 : 20) + ((count + 2) * levelheight);
            int width = 25;
            
            // One shared blank instance. Writing it into detailtiles marks a cell as handled,
            // because the detail pass only fills cells that are still null.
            Tile blanktile = new Tile(0, 0);

            // Each vertical road has a position and a counter. A counter of 0 or more means the
            // road is drawn in the current row: positive values count down, and 0 draws one last
            // row and then takes a value from GetInt(-5, -15). Values below -1 count up, and at -1
            // the road is absent for that row before it gets a new length and position. Road 1
            // starts with a GetInt(10, 20) length.
            int roadleft1 = Randomize.GetInt(10, 20);
            int roadleft2 = Randomize.GetInt(-5, -15);

            int road1pos = Randomize.GetInt(0, width - 5);
            // Road 2 starts at position -1, with a counter from GetInt(-5, -15).
            int road2pos = -1;

            Randomize.GetInt(10, 30);
            int horizontalTileType = Randomize.GetInt(0, 3);

            List<Tile[,]> mapdetails = new List<Tile[,]>();

            // Takes no tile grid. The four layers built below are handed to DrawTilesToDisplay in
            // one call once they are complete.
            CompiledMap map = new CompiledMap(this, 0, "Full", 0, 1, Point.Zero, false, false, Point.Zero, new Rectangle(16, 16, 0, 0),
                Loader.LoadTexture("PTiles"), new Point(16, 16), new Point(width, depth), Point.Zero);

            Tile[,] roadtiles = new Tile[width, depth];
            Tile[,] intersectiontiles = new Tile[width, depth];

            // Road rows run from bottom to top, starting at the end where the camera begins, so
            // counters and positions carry upward.
            for (int j = depth - 1; j >= 0; j--)
            {
                // Picks the horizontal road type for this row, for GetRoad. Where a vertical road
                // counter is 0 or -1, the type comes from GetInt(0, 3) when both roads are at 0 or
                // -1, or GetInt(0, 2) when only one is. When neither is, a GetInt(0, 20) roll of 0
                // gives type 0, and anything else gives -1, which GetRoad treats as no horizontal
                // road.
                horizontalTileType = roadleft1 == 0 || roadleft1 == -1 ? roadleft2 == 0 || roadleft2 == -1 ? Randomize.GetInt(0, 3) : Randomize.GetInt(0, 2) : roadleft2 == 0 || roadleft2 == -1 ? Randomize.GetInt(0, 2) : Randomize.GetInt(0, 20) == 0 ? 0 : -1;

                for (int i = 0; i < width; i++)
                {
                    // Column i is passed as GetRoad's first parameter, which is named j there.
                    roadtiles[i, j] = GetRoad(i, width, horizontalTileType, roadleft1, road1pos, roadleft2, road2pos);

                    intersectiontiles[i, j] = blanktile;
                    // A cell to the right of a road tile (0, 7) or (0, 8) in the previous column
                    // gets intersection tile (5, 8).
                    if (i > 0)
                    {
                        if (roadtiles[i - 1, j].X == 0)
                        {
                            if (roadtiles[i - 1, j].Y == 7 || roadtiles[i - 1, j].Y == 8)
                            {
                                intersectiontiles[i, j] = new Tile(5, 8);
                            }
                        }
                    }
                    // A cell to the left of such a tile gets (4, 7). This write can replace a (5,
                    // 8) placed in that cell during the previous column.
                    if (i > 0)
                    {
                        if (roadtiles[i, j].X == 0)
                        {
                            if (roadtiles[i, j].Y == 7 || roadtiles[i, j].Y == 8)
                            {
                                intersectiontiles[i - 1, j] = new Tile(4, 7);
                            }
                        }
                    }
                }

                // New positions are computed from the old counters. At -1, road 1 gets a random
                // column from 0 to road2pos - 3; while its counter is positive it moves one column
                // right per row; at 0 or in a gap it stays put. Road 2 is placed between road1pos
                // + 3 and width - 5 only if the new road1pos is below width - 8.
                road1pos = roadleft1 == -1 ? Randomize.GetInt(0, road2pos - 3) : roadleft1 > 0 ? road1pos + 1 : road1pos;
                road2pos = roadleft2 == -1 && road1pos < width - 8 ? Randomize.GetInt(road1pos + 3, width - 5) : roadleft2 > 0 ? road2pos + 1 : road2pos;

                // Counters change after positions: down while positive, up while below -1, a new
                // length at -1 (GetInt(5, 20) for road 1, GetInt(5, 10) for road 2), and a
                // GetInt(-5, -15) value at 0. For example, a road 1 counter of 2 draws this row
                // and the next, shifting right after each, then draws one row at 0 without
                // shifting, and then enters its gap.
                roadleft1 = roadleft1 > 0 ? roadleft1 - 1 : roadleft1 < -1 ? roadleft1 + 1 : roadleft1 == -1 ? Randomize.GetInt(5, 20) : Randomize.GetInt(-5, -15);
                roadleft2 = roadleft2 > 0 ? roadleft2 - 1 : roadleft2 < -1 ? roadleft2 + 1 : roadleft2 == -1 ? Randomize.GetInt(5, 10) : Randomize.GetInt(-5, -15);
            }

            // Delivery spacing counter. It starts at minus half a spacing and rises by one for
            // every row after row 25; a delivery can only be placed once it is 0 or more, and each
            // placement subtracts levelheight. With levelheight 14 it starts at -7 and first
            // reaches 0 after row 32, so row 33 is the earliest delivery row.
            int delivery = -(levelheight / 2);
            int deliveries = 0;

            Tile[,] detailtiles = new Tile[width, depth];

            // The detail pass runs from top to bottom and skips cells that are already filled,
            // such as the lower row of a house placed in the row above. Every cell it visits ends
            // up non-null.
            for (int j = 0; j < depth; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    if (detailtiles[i, j] == null)
                    {
                        // Only cells whose road tile is blank get details; any road tile under a
                        // cell leaves a blank detail.
                        if (roadtiles[i, j].X == 0 && roadtiles[i, j].Y == 0)
                        {
                            // Cells beside a road can hold deliveries, houses and roadside tiles;
                            // all other cells get scattered decoration.
                            if (CheckForRoads(roadtiles, i, j))
                            {
                                // A delivery needs pizzas left to place, the spacing counter at 0
                                // or more, and a column from 3 to width - 3 so the house and its
                                // neighbours fit.
                                if (deliveries < count && delivery >= 0 && i > 2 && i < width - 2)
                                {
                                    // Placement is forced once the counter reaches levelheight.
                                    // Before that, rows below depth - 45 place on a flat chance, a
                                    // GetInt(0, levelheight / 2) roll of 0. Earlier rows need
                                    // GetInt(delivery, levelheight) to return levelheight, which
                                    // gets likelier as the counter climbs and the range narrows.
                                    if ((delivery >= levelheight || (j > depth - 45 ? Randomize.GetInt(0, levelheight / 2) == 0 : Randomize.GetInt(delivery, levelheight) == levelheight)))
                                    {
                                        int offs = 0;
                                        // In the last 25 rows, near where the player enters, a
                                        // house is placed right here and the delivery itself moves
                                        // offs rows up.
                                        if (j > depth - 25)
                                        {
                                            //Place something in the immediate vicinity so you can 'arrive'
                                            PlaceHouse(detailtiles, i, j, planet);

                                            // The search starts 25 to depth / 2 rows up. It keeps
                                            // moving up until it finds a blank road cell beside a
                                            // road with blank detail cells around it, or until the
                                            // target row is 20 or less.
                                            offs = Randomize.GetInt(25, depth / 2);

                                            while (j - offs > 20 && !(CheckForRoads(roadtiles, i, j - offs) && roadtiles[i, j - offs].X == 0 && roadtiles[i, j - offs].Y == 0 && detailtiles[i, j - offs].X == 0 && detailtiles[i, j - offs].Y == 0 && detailtiles[i - 1, j - offs].X == 0 && detailtiles[i - 1, j - offs].Y == 0 && detailtiles[i, j - offs + 1].X == 0 && detailtiles[i, j - offs + 1].Y == 0 && detailtiles[i - 1, j - offs].X == 0 && detailtiles[i - 1, j - offs + 1].Y == 0))
                                            {
                                                offs++;
                                            }
                                        }

                                        // If the left neighbour is already filled, PlaceHouse
                                        // blanks the cell and fails, and the scan moves on to the
                                        // next column with no delivery. The spacing counter is
                                        // unchanged, so a later cell can still take the delivery.
                                        if (!PlaceHouse(detailtiles, i, j - offs, planet))
                                        {
                                            continue;
                                        }

                                        // Delivery type comes from the house tile: Y / 2, plus 8
                                        // when X / 2 is odd. A house tile with X 15 gives 7, which
                                        // is odd, and Y 6 gives 3, so the type is 11. With X 13,
                                        // which gives 6, the same Y gives type 3.
                                        int deliverytype = ((detailtiles[i, j - offs].Y / 2) + ((detailtiles[i, j - offs].X / 2) % 2 == 0 ? 0 : 8));

                                        // Placed at the house tile's pixel position, 16 pixels per
                                        // tile, with UID -1.
                                        Actor delivery1 = new Actor(-1, "Delivery", new Point(i * 16, (j - offs) * 16), false);
                                        delivery1.SetParent(this);
                                        delivery1.SetValue(5, deliverytype);

                                        // Only the first delivery placed gets value 80 set to 1.
                                        if (deliveries == 0)
                                        {
                                            delivery1.SetValue(80, 1);
                                        }
                                        delivery1.Load();
                                        // Added directly rather than through AddActor, so the
                                        // delivery is present as soon as the map is.
                                        gameobjects.Add(delivery1);

                                        delivery -= levelheight;
                                        deliveries++;
                                        // Skips the roadside decoration for this cell and moves on
                                        // to the next column.
                                        continue;
                                    }
                                }

                                #region Place a chance rest stop or construction site
                                // A roadside cell without a delivery gets something when GetInt(0,
                                // width / 2) returns 0. If GetInt(0, 2) is above 0 it gets a
                                // house. Otherwise it gets a 2 by 2 block if the left, upper and
                                // upper-left cells are blank in both the detail and road layers
                                // and GetInt(0, 3) returns 0; failing that, a single (2, 5) tile.
                                if (Randomize.GetInt(0, width / 2) == 0)
                                {
                                    if (Randomize.GetInt(0, 2) > 0)
                                    {
                                        PlaceHouse(detailtiles, i, j, planet);
                                    }
                                    else
                                    {
                                        // These checks reach one column left and one row up, cells
                                        // the scan has already filled; j > 0 and i > 0 keep the
                                        // indexes in range.
                                        if (j > 0 && i > 0 && detailtiles[i - 1, j].X == 0 && detailtiles[i - 1, j].Y == 0 && detailtiles[i, j - 1].X == 0 && detailtiles[i, j - 1].Y == 0 &&
                                            detailtiles[i - 1, j - 1].X == 0 && detailtiles[i - 1, j - 1].Y == 0 && roadtiles[i, j - 1].X == 0 && roadtiles[i, j - 1].Y == 0 && roadtiles[i - 1, j - 1].X == 0 &&
                                            roadtiles[i - 1, j - 1].Y == 0 && Randomize.GetInt(0, 3) == 0)
                                        {
                                            detailtiles[i, j] = new Tile(1, 6);
                                            detailtiles[i - 1, j] = new Tile(0, 6);
                                            detailtiles[i, j - 1] = new Tile(1, 5);
                                            detailtiles[i - 1, j - 1] = new Tile(0, 5);
                                        }
                                        else
                                        {
                                            detailtiles[i, j] = new Tile(2, 5);
                                        }
                                    }
                                }
                                else
                                {
                                    detailtiles[i, j] = blanktile;
                                }
                                #endregion
                            }
                            else
                            {
                                // Away from roads, a GetInt(0, 20) roll of 0 adds decoration. When
                                // GetInt(0, 2) then returns 0, comptype decides: 0 asks for a 2 by
                                // 2 block, 1 or 2 gives a single (3, 3), and higher values give a
                                // single (2, 3). Otherwise the cell gets a GetDetail tile.
                                if (Randomize.GetInt(0, 20) == 0)
                                {
                                    if (Randomize.GetInt(0, 2) == 0)
                                    {
                                        int comptype = Randomize.GetInt(0, 5);
                                        if (comptype == 0)
                                        {
                                            if (j > 0 && i > 0)
                                            {
                                                // The 2 by 2 block needs the left, upper and
                                                // upper-left detail cells to be blank; otherwise a
                                                // single (3, 3) is placed.
                                                if (detailtiles[i - 1, j].X == 0 && detailtiles[i - 1, j].Y == 0 && detailtiles[i, j - 1].X == 0 && detailtiles[i, j - 1].Y == 0 && detailtiles[i - 1, j - 1].X == 0 && detailtiles[i - 1, j - 1].Y == 0)
                                                {
                                                    detailtiles[i, j] = new Tile(1, 4);
                                                    detailtiles[i - 1, j] = new Tile(0, 4);
                                                    detailtiles[i, j - 1] = new Tile(1, 3);
                                                    detailtiles[i - 1, j - 1] = new Tile(0, 3);
                                                }
                                                else
                                                {
                                                    detailtiles[i, j] = new Tile(3, 3);
                                                }
                                            }
                                            else
                                            {
                                                // On row 0 or column 0, only the parts of the block
                                                // that are in range are written.
                                                detailtiles[i, j] = new Tile(1, 4);
                                                if (j > 0)
                                                {
                                                    detailtiles[i, j - 1] = new Tile(1, 3);
                                                }
                                                if (i > 0)
                                                {
                                                    detailtiles[i - 1, j] = new Tile(0, 4);
                                                }
                                            }
                                        }
                                        else if (comptype <= 2)
                                        {
                                            detailtiles[i, j] = new Tile(3, 3);
                                        }
                                        else
                                        {
                                            detailtiles[i, j] = new Tile(2, 3);
                                        }
                                    }
                                    else
                                    {
                                        detailtiles[i, j] = GetDetail();
                                    }
                                }
                                else
                                {
                                    detailtiles[i, j] = blanktile;
                                }
                            }
                        }
                        else
                        {
                            detailtiles[i, j] = blanktile;
                        }
                    }
                }

                // Rows up to 25 do not advance the spacing counter, which keeps deliveries out of
                // the top rows of the map.
                if (j > 25)
                {
                    delivery++;
                }
            }

            Tile[,] whitetiles = new Tile[width, depth];
            for (int j = 0; j < depth; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    // Base layer: every cell is (1, 0), underneath all the other layers.
                    whitetiles[i, j] = new Tile(1, 0);
                }
            }

            // The layers go to DrawTilesToDisplay in this order: base, details, roads,
            // intersections.
            mapdetails.Add(whitetiles);
            mapdetails.Add(detailtiles);
            mapdetails.Add(roadtiles);
            mapdetails.Add(intersectiontiles);

            map.DrawTilesToDisplay(mapdetails);

            // The list is emptied once the map has drawn its tiles from it.
            mapdetails.Clear();

            gameobjects.Add(map);
            gameobjects.Sort(Displayable.Compare);

            Camera.JumpToDestination();
            displaysize = new Point(width * 16, depth * 16);
            Camera.SetMapSize(DisplaySize);
            // The camera starts at the bottom of the map. With 118 rows its Y is 1888 minus the
            // screen height.
            Camera.SetPosition(0, displaysize.Y - TheGame.SCREENHEIGHT);
            Camera.Acceleration = 64.00f;

            // Just below the screen, 16 pixels left of the centre. StartDeliveries pushes the
            // player up with force (0, -2) until its Y is at most two thirds of the screen height.
            player.Position = new Point(TheGame.SCREENWIDTH / 2 - 16, TheGame.SCREENHEIGHT);

            waitingforplayer = true;
            generatedeliveries = false;

            player.ResetItems();
            gameobjects.Add(player);

            if (player.Vehicle.CurrentDurability == 0)
            {
                player.AddEffect(DataStore.GetPixelwork(7), Point.Zero);
            }


        }

        /// <summary>
        /// True when any neighbour that is in range is a road this cell faces: the tile above is
        /// nscross (1, 8), the tile below is nscross or ewcross (0, 8), or the tile to the left or
        /// right is htile (0, 7), using GetRoad's names. Neighbours out of range count as no road,
        /// and x and y themselves must be in range.
        /// </summary>
        private bool CheckForRoads(Tile[,] roadtiles, int x, int y)
        {
            bool up = y > 0 ? ((roadtiles[x, y - 1].X == 1 && roadtiles[x, y - 1].Y == 8)) : false;
            bool down = y + 1 < roadtiles.GetLength(1) ? ((roadtiles[x, y + 1].X == 1 && roadtiles[x, y + 1].Y == 8) || (roadtiles[x, y + 1].X == 0 && roadtiles[x, y + 1].Y == 8)) : false;
            bool left = x > 0 ? ((roadtiles[x - 1, y].X == 0 && roadtiles[x - 1, y].Y == 7)) : false;
            bool right = x + 1 < roadtiles.GetLength(0) ? ((roadtiles[x + 1, y].X == 0 && roadtiles[x + 1, y].Y == 7)) : false;

            return up || down || left || right;
        }

        /// <summary>
        /// Gets the appropriate road tile for the map
        /// </summary>
        private Tile GetRoad(int j, int width, int htype, int road1length, int road1pos, int road2length, int road2pos)
        {
            // Picks the road tile for column j of one row. A vertical road that is present, with a
            // length of 0 or more, at column j gives htile; a horizontal span can then override
            // it.
            Tile blanktile = new Tile(0, 0);
            Tile htile = new Tile(0, 7);
            Tile nscross = new Tile(1, 8);
            Tile ewcross = new Tile(0, 8);

            Tile tem = blanktile;

            if (road1length >= 0)
            {
                if (j == road1pos)
                {
                    tem = htile;
                }
            }

            if (road2length >= 0)
            {
                if (j == road2pos)
                {
                    tem = htile;
                }
            }

            // Horizontal spans by htype. 0 covers the whole row. 1 covers columns up to road2pos,
            // else up to road1pos, else up to width when neither road is present. 2 covers columns
            // from road1pos + 1, else from road2pos + 1, else from 0. 3 covers road1pos (or 0)
            // through road2pos (or width). Any other htype, such as -1, adds no span. For example,
            // with htype 1 and road 2 at column 15, columns 0 to 15 are in the span.
            if (htype == 0 || (htype == 1 && j <= (road2length >= 0 ? road2pos : road1length >= 0 ? road1pos : width)) || (htype == 2 && j >= (road1length >= 0 ? road1pos + 1 : road2length >= 0 ? road2pos + 1 : 0)) || (htype == 3 && j >= (road1length >= 0 ? road1pos : 0) && j <= (road2length >= 0 ? road2pos : width)))
            {
                // Inside a span, a vertical road column becomes ewcross if it is road 1 with htype
                // 0 or 1, or road 2 with any htype other than 2. Every other cell in the span
                // becomes nscross.
                tem = ((road1length >= 0 && j == road1pos && htype <= 1) || (road2length >= 0 && j == road2pos && htype != 2) ? ewcross : nscross);
            }

            return tem;
        }

        private Tile GetDetail()
        {
            // Three tile families chosen by a GetInt(0, 5) roll: 0 picks from around (6, 3), 1 or
            // 2 picks (2, 4) or (3, 4), and higher values pick from around (4, 3). Each is offset
            // by GetInt(0, 1) rolls.
            int compType = Randomize.GetInt(0, 5);
            if (compType == 0)
            {
                return new Tile(6 + Randomize.GetInt(0, 1), 3 + Randomize.GetInt(0, 1));
            }
            else if (compType <= 2)
            {
                return new Tile(2 + Randomize.GetInt(0, 1), 4);
            }
            else
            {
                return new Tile(4 + Randomize.GetInt(0, 1), 3 + Randomize.GetInt(0, 1));
            }
        }

        private bool PlaceHouse(Tile[,] detailtiles, int x, int y, int planet)
        {
            // Writes a 2 by 2 house with (x, y) as its upper-right cell. If the left neighbour is
            // already filled, it blanks (x, y) and returns false, so the caller skips that cell.
            if (x > 0)
            {
                if (detailtiles[x - 1, y].X != 0 || detailtiles[x - 1, y].Y != 0)
                {
                    detailtiles[x, y] = new Tile(0, 0);
                    return false;
                }
            }

            // housetype1 is 13 or 15, and planettype is planet * 4 plus 0 or 2, depending on the
            // GetInt(0, 1) rolls. The left column takes X - 1 and the lower row takes Y + 1. For
            // example, planet 2 with rolls 0 and 1 gives (13, 10), (12, 10), (13, 11) and (12,
            // 11).
            int housetype1 = 13 + (Randomize.GetInt(0, 1) * 2);
            int planettype = (planet * 4) + (Randomize.GetInt(0, 1) * 2);

            detailtiles[x, y] = new Tile(housetype1, planettype);
            if (x > 0)
            {
                detailtiles[x - 1, y] = new Tile(housetype1 - 1, planettype);
            }
            // The lower row is written without checking what is there. In GenerateDeliveries that
            // row has usually not been scanned yet, so the scan later skips those cells.
            if (y + 1 < detailtiles.GetLength(1))
            {
                detailtiles[x, y + 1] = new Tile(housetype1, planettype + 1);
                if (x > 0)
                {
                    detailtiles[x - 1, y + 1] = new Tile(housetype1 - 1, planettype + 1);
                }
            }

            return true;
        }

        /// <summary>
        /// Loads the map from file
        /// </summary>
        /// <param name="filename">The filename of the level to load</param>
        public bool Load(String filename)
        {
            // levelname is set before the file is read, so Name changes even when the load fails.
            levelname = filename;
            byte[] leveldata = FileHandler.OpenFile("DATA/lvl/" + filename + ".lvl");
            // A missing file returns false straight away, leaving gameobjects and every other
            // field as they were.
            if (leveldata == null)
            {
                return false;
            }

            // From here on the level uses a fresh list; spawnpool and deadpool are not touched.
            gameobjects = new List<Displayable>();
            int j = 0;
            // File layout: one flag byte, a 16-character song name padded with
            // FileHandler.Terminator, a one-byte map count, a two-byte actor count, the map
            // records, the actor records, and finally one passability byte per cell of the
            // reference map.
            int flags = leveldata[j++];
            char[] ssong = new char[16];
            for (int o = 0; o < 16; o++)
            {
                ssong[o] = (char)leveldata[j++];
            }

            songname = new String(ssong).Trim(FileHandler.Terminator);

            int mapcount = FileHandler.ByteToInt(leveldata[j++]);
            int actorcount = FileHandler.ByteToInt(leveldata[j], leveldata[j + 1]);
            j += 2;

            Map refmap = null;

            // loadMap works on a copy of j, so Load advances j itself by FileHandler.MapDataSize
            // plus TileDataSize per tile, which must match what loadMap reads. A null map returns
            // false, with the earlier maps already in the list.
            for (int i = 0; i < mapcount; i++)
            {
                Map map = loadMap(leveldata, j);
                if (map == null)
                {
                    return false;
                }
                else
                {
                    // mapsize and displaysize keep the largest extent over all maps; a 40 by 30
                    // tile map with 16 by 16 bounds gives 640 by 480. Load does not reset them, so
                    // an earlier larger value stays unless Clear ran first.
                    mapsize.X = Math.Max(mapsize.X, map.MapSize.X);
                    mapsize.Y = Math.Max(mapsize.Y, map.MapSize.Y);
                    displaysize.X = Math.Max(displaysize.X, map.Bounds.Width * map.MapSize.X);
                    displaysize.Y = Math.Max(displaysize.Y, map.Bounds.Height * map.MapSize.Y);

                    gameobjects.Add(map);
                    j += FileHandler.MapDataSize + (map.MapSize.X * map.MapSize.Y * FileHandler.TileDataSize);
                    // The reference map for the passability grid is the first map, replaced by any
                    // later map on layer 0. At least one map is needed, because the grid below is
                    // sized from it.
                    if (i == 0 || map.Layer == 0)
                    {
                        refmap = map;
                    }
                }
            }

            for (int i = 0; i < actorcount; i++)
            {
                // Each actor record takes FileHandler.ActorDataSize bytes. A null actor, caused by
                // a missing .act file, makes Load return false partway through. Loaded actors go
                // straight into gameobjects and are registered in DataStore by UID.
                Actor actor = loadActor(leveldata, j);
                if (actor == null)
                {
                    return false;
                }
                else
                {
                    actor.SetParent(this);
                    actor.Load();
                    DataStore.AddActor(actor.UID, actor);
                    gameobjects.Add(actor);
                    j += FileHandler.ActorDataSize;
                }
            }

            //Not fetchable as data.
            Physics.Passing[,] passingWays = new Physics.Passing[refmap.MapSize.X, refmap.MapSize.Y];
            // The grid is read row by row, with X varying fastest, one byte cast to
            // Physics.Passing per cell, starting right after the last actor record.
            for (int j1 = 0; j1 < refmap.MapSize.Y; j1++)
            {
                for (int i1 = 0; i1 < refmap.MapSize.X; i1++)
                {
                    passingWays[i1, j1] = (Physics.Passing)leveldata[j++];
                }
            }
            Physics.SetCollisionMap(passingWays);

            // The old player is not in the new list. A caller such as GenerateBattle must call
            // SetPlayer again.
            player = null;

            gameobjects.Sort(Displayable.Compare);

            Camera.SetMapSize(DisplaySize);
            Camera.SetPosition(0, 0);

            MediaHandler.SongPlay(songname);

            // traffictime and mission are cleared as well, which is why GenerateBattle restores
            // the mission after calling Load.
            traffictime = null;
            mission = null;
            // Loading Map parks the state machine in SoDone. If Tallying set the win, lose or
            // tutorial flag, a scrolling phone message is shown and the song just started is
            // paused.
            if (filename == "Map")
            {
                missionstate = MissionState.SoDone;
                if (TheGame.ShowWinMessage || TheGame.ShowLoseMessage || TheGame.ShowTutorialSuggestion)
                {
                    Text winnote = new Text(DialogHandler.OutlinedFont, LocalizationHandler.GetPhrase("phonemessage"), TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT / 2 - 5, Color.White);
                    winnote.ApplyEffect(Text.TextEffect.ScrollAndBlink, 1);
                    Overlay.AddText(winnote);
                    MediaHandler.SongPause();
                }
            }
            return true;
        }

        /// <summary>
        /// Loads a map from a byte array
        /// </summary>
        /// <param name="mapdata">A bytearray contianing the map</param>
        /// <param name="offset">The offset that the map should be loaden from</param> 
        private Map loadMap(Byte[] mapdata, int offset)
        {
            // Reads one map record: a 16-character name, a 16-character texture name, a 2-byte
            // layer, signed 2-byte X and Y positions, a signed scroll rate, a scroll direction,
            // two signed motion bytes, a flag byte, 2-byte leftbond X and Y, four one-byte bound
            // values, a 2-byte map width and height, and two one-byte size values. That header is
            // 57 bytes; the tiles follow at two bytes each, so a 10 by 5 map adds 100 bytes.
            char[] sname = new char[16];
            for (int i = 0; i < 16; i++)
            {
                sname[i] = (char)mapdata[offset++];
            }

            char[] stex = new char[16];
            for (int i = 0; i < 16; i++)
            {
                stex[i] = (char)mapdata[offset++];
            }

            Texture2D tex = Loader.LoadTexture(new string(stex).Trim(FileHandler.Terminator));
            string name = new string(sname).Trim(FileHandler.Terminator);
            int layer = FileHandler.ByteToInt(mapdata[offset], mapdata[offset + 1]);
            offset += 2;

            Point pos = new Point(FileHandler.ByteToSignedInt(mapdata[offset], mapdata[offset + 1]), FileHandler.ByteToSignedInt(mapdata[offset + 2], mapdata[offset + 3]));
            offset += 4;

            int scrollrate = FileHandler.ByteToSignedInt(mapdata[offset++]);
            int scrolldirection = FileHandler.ByteToInt(mapdata[offset++]);

            Point motion = new Point(FileHandler.ByteToSignedInt(mapdata[offset]), FileHandler.ByteToSignedInt(mapdata[offset + 1]));
            offset += 2;

            int flags = FileHandler.ByteToInt(mapdata[offset++]);
            // Bit 0 turns on autoscroll and bit 1 turns on infinite scrolling; other bits are
            // ignored.
            bool autoscroll = (flags & 0x0001) == 0x0001;
            bool scrollinfinitely = (flags & 0x0002) == 0x0002;

            Point leftbond = new Point(FileHandler.ByteToInt(mapdata[offset], mapdata[offset + 1]), FileHandler.ByteToInt(mapdata[offset + 2], mapdata[offset + 3]));
            offset += 4;

            Rectangle bounds = new Rectangle(FileHandler.ByteToInt(mapdata[offset]), FileHandler.ByteToInt(mapdata[offset + 1]), FileHandler.ByteToInt(mapdata[offset + 2]), FileHandler.ByteToInt(mapdata[offset + 3]));
            offset += 4;

            // This local mapsize hides the field of the same name. Load updates the field from the
            // map that is returned.
            Point mapsize = new Point(FileHandler.ByteToInt(mapdata[offset], mapdata[offset + 1]), FileHandler.ByteToInt(mapdata[offset + 2], mapdata[offset + 3]));
            offset += 4;

            Point size = new Point(FileHandler.ByteToInt(mapdata[offset]), FileHandler.ByteToInt(mapdata[offset + 1]));
            offset += 2;

            Tile[,] tiles = new Tile[mapsize.X, mapsize.Y];
            // Tiles are stored row by row, with X varying fastest, each as two one-byte tile
            // coordinates.
            for (int j = 0; j < mapsize.Y; j++)
            {
                for (int i = 0; i < mapsize.X; i++)
                {
                    tiles[i, j] = new Tile(FileHandler.ByteToInt(mapdata[offset]), FileHandler.ByteToInt(mapdata[offset + 1]));
                    offset += 2;
                }
            }

            return new Map(this, layer, name, scrollrate, scrolldirection, motion, autoscroll, scrollinfinitely, pos, bounds, tex, tiles, leftbond, mapsize, size);
        }

        /// <summary>
        /// Loads an actor from a byte array
        /// </summary>
        /// <param name="actordata">A bytearray containing the actor</param>
        /// <param name="offset">The offset that the actor should be loaden from</param>
        private Actor loadActor(Byte[] actordata, int offset)
        {
            //Get the actor's type
            char[] ssct = new char[16];
            // Reads 22 bytes: a 16-character actor type name, a 2-byte UID, and 2-byte X and Y
            // positions. Unlike map positions, these are read unsigned, so they cannot be
            // negative.
            for (int i = 0; i < 16; i++)
            {
                ssct[i] = (char)actordata[offset++];
            }
            String sct = new String(ssct).Trim(FileHandler.Terminator);

            int uid = FileHandler.ByteToInt(actordata[offset], actordata[offset + 1]);
            offset += 2;

            Point pos = new Point(FileHandler.ByteToInt(actordata[offset], actordata[offset + 1]), FileHandler.ByteToInt(actordata[offset + 2], actordata[offset + 3]));
            offset += 4;

            // Returns null when DATA\act\<type>.act does not exist, which makes Load fail. The
            // actor is only constructed here; Load sets its parent and calls its Load.
            if (!FileHandler.FileExists("DATA\\act\\" + sct + ".act"))
            {
                return null;
            }

            Actor actor = new Actor(uid, sct, pos, false);
            return actor;
        }

        public void AddActor(Actor a)
        {
            // Queues rather than adds, because update may call this while it enumerates
            // gameobjects, and a List must not change during a foreach. The next update moves the
            // queue into the list.
            a.SetParent(this);
            spawnpool.Add(a);
        }

        public void SetPlayer(Actor a)
        {
            // Replaces the old player in gameobjects, then registers the new one in DataStore
            // under its UID. Passing the current player removes it and adds it back.
            if (player != null)
            {
                gameobjects.Remove(player);
            }

            player = a;
            DataStore.AddActor(player.UID, player);
            gameobjects.Add(player);
        }

        public void SetMission(Mission m)
        {
            // Resets the state machine to StartTraffic, so update waits for the player to drive
            // in. No scene is generated here.
            mission = m;
            missionstate = MissionState.StartTraffic;
        }

        public void KillAll()
        {
            // Calls Kill on every actor in gameobjects, the player included. Actors still queued
            // in spawnpool are not reached.
            foreach (Displayable d in gameobjects)
            {
                if (d is Actor)
                {
                    Actor a = (Actor)d;
                    a.Kill();
                }
            }
        }
        
        /// <summary>
        /// Removes all actors and displayables from the level, leaving and empty slate
        /// </summary>
        public void Clear()
        {
            // Keeps the player and mission fields, which GenerateTraffic and GenerateDeliveries
            // rely on; the player is only out of the list until they add it back.
            spawnpool.Clear();
            gameobjects.Clear();
            deadpool.Clear();
            // Resets the extents so that a following Load computes them from scratch.
            mapsize = Point.Zero;
            displaysize = Point.Zero;
        }

        /// <summary>
        /// Removes all actors from the level, including the player.
        /// </summary>
        public void Clear(Boolean clearplayer)
        {
            // Clears as above, then also drops the player reference.
            Clear();
            player = null;
        }

        public void EndMission()
        {
            // Marks the mission aborted and completed, then switches to CompletedMission. update
            // then drives the player off screen and shows the results with the aborted label,
            // because that label checks IsAborted.
            mission.Abort();
            mission.Complete();
            missionstate = MissionState.CompletedMission;
        }

        public void RestartMusic()
        {
            // Plays the song named in the last loaded level file again.
            MediaHandler.SongPlay(songname);
        }

        /// <summary>
        /// Checks for a collision for id at position x, y.
        /// </summary>
        /// <param name="id">UID to ignore. -1 acts as a wildcard, however.</param>
        /// <returns>True if a collision occurs</returns>
        public Boolean CheckCollisions(int id, Point p)
        {
            return CheckCollisions(id, p.X, p.Y);
        }

        /// <summary>
        /// Checks for a collision for id at position x, y.
        /// </summary>
        /// <param name="id">UID to ignore. -1 acts as a wildcard, however.</param>
        /// <returns>True if a collision occurs</returns>
        public Boolean CheckCollisions(int id, int x, int y)
        {
            // Matches an actor's Position exactly rather than testing for overlap, so an actor one
            // pixel away does not count.
            foreach (Displayable d in gameobjects)
            {
                if (d is Actor)
                {
                    Actor a = (Actor)d;
                    // Skips actors that are not collidable and the actor whose UID equals id.
                    // spawnpool is not searched.
                    if (a.IsCollidable && a.UID != id)
                    {
                        if (a.Position.X == x && a.Position.Y == y)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public Boolean CheckCollisions(int id, int x, int y, int w, int h)
        {
            return CheckCollisions(id, new Rectangle(x, y, w, h));
        }

        /// <summary>
        /// Checks all level sprites for collision.
        /// </summary>
        /// <param name="id">Id to ignore</param>
        public Boolean CheckCollisions(int id, Rectangle b)
        {
            // Returns true at the first collidable actor, other than id, whose Worldprint overlaps
            // b.
            foreach (Displayable d in gameobjects)
            {
                if (d is Actor)
                {
                    Actor a = (Actor)d;
                    if (a.IsCollidable && a.UID != id)
                    {
                        if (a.Worldprint.Intersects(b))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks for collisions with a bullet. Returns true if there's either wall or a charged bulled.
        /// </summary>
        public Boolean CheckBulletCollisions(int id, int d, int x, int y, int w, int h)
        {
            //How wasteful
            if (CurrentMission.IsWaiting || CurrentMission.BattleCompleted)
            {
                // No hits while the mission is waiting or the battle is over. CurrentMission must
                // not be null.
                return false;
            }

            // The shooter must be in gameobjects, because its UID is read to skip hits on itself.
            Actor source = GetActor(id);

            Rectangle r = new Rectangle(x, y, w, h);
            foreach (Displayable i in gameobjects)
            {
                if (i is Actor)
                {
                    Actor b = (Actor)i;
                    if (b.IsCollidable && b.IsDamageable && b.UID != source.UID)
                    {
                        // A hit needs both the Worldprint overlap and the target's own
                        // CheckCollision on r. Only the first such actor in list order is handled.
                        if (b.Worldprint.Intersects(r) && b.CheckCollision(r))
                        {
                            // charged is the return value. It is true for d of 1 or an EnemyShield
                            // target. Otherwise it is true while the target's vehicle is intact
                            // or, for a target without a vehicle, while its value 90 is above 1.
                            // So d of 2 against a destroyed vehicle returns false.
                            bool charged = d == 1 || b.Name == "EnemyShield" || (b.Vehicle != null ? !b.Vehicle.IsDestroyed : b.GetValue(90) > 1);
                            // Damage is only applied to targets that are not already colliding or
                            // invulnerable, but charged is returned either way. The Collide sound
                            // plays only for an intact vehicle.
                            if (!b.IsColliding && !b.IsInvulnerable)
                            {
                                if (b.Vehicle != null && !b.Vehicle.IsDestroyed)
                                {
                                    MediaHandler.SoundPlay("Collide");
                                }
                                b.Collide(source, d);
                            }
                            return charged;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the player and all cargo to the colony
        /// </summary>
        public void ReturnPlayerToColony()
        {
            #region Send cargo back home
            // Empties every bay slot. Items other than Pizza with a positive count go into the
            // DataStore inventory; pizzas are dropped.
            for (int i = 0; i < player.Vehicle.BayCapacity; i++)
            {
                Item item = player.Vehicle.RemoveItemFromBay(i);
                if (item != null)
                {
                    if (item.Name != "Pizza" && item.Count > 0)
                    {
                        DataStore.AddItemToInventory(item.Name, item.Count);
                    }
                }
            }
            #endregion 
            #region Get mileage
            float rem = player.Vehicle.Miles;
            // Adds mileage for the leg in progress. In transit from the start, it adds the timer's
            // fraction of the transit distance: 704 of 1408 ticks on distance 30 adds 15. Later in
            // transit, Physics.CalculateDistance from the previous moon with 4 is added as well;
            // otherwise it adds the mission's ReturnDistance. traffictime must be set while in
            // transit.
            if (mission.IsInTransit && mission.CurrentPosition == 0)
            {
                player.Vehicle.Miles += traffictime.CurrentTime * mission.TransitDistance / traffictime.TargetTime;
            }
            else if (mission.IsInTransit && mission.CurrentPosition > 0)
            {
                player.Vehicle.Miles += traffictime.CurrentTime * mission.TransitDistance / traffictime.TargetTime + Physics.CalculateDistance(mission.PreviousMoon, 4);
            }
            else
            {
                player.Vehicle.Miles += mission.ReturnDistance;
            }
            #endregion
        }

        public void DamageActorsInArea(Rectangle r, int d)
        {
            foreach (Displayable i in gameobjects)
            {
                if (i is Actor)
                {
                    Actor b = (Actor)i;
                    // Skips the player and any actor that cannot be hit or is already colliding.
                    // The target must still be alive: an intact vehicle or, without a vehicle,
                    // value 90 above 0.
                    if (!b.IsPlayer && b.IsDamageable && b.IsCollidable && !b.IsColliding)
                    {
                        if ((b.Vehicle != null && !b.Vehicle.IsDestroyed) || (b.Vehicle == null && b.GetValue(90) > 0))
                        {
                            if (!b.IsInvulnerable && r.Intersects(b.Worldprint))
                            {
                                // The damage is credited to the player as its source.
                                b.Collide(player, d);
                            }
                        }
                    }
                }
            }
        }

        public void OpenLevelUpMenu()
        {
            // Three 32 by 32 icons cut side by side from the Skills texture, in menu order: close
            // call, to the limit, sick moves.
            Image closecall = new Image(Loader.LoadTexture("Skills"), 0, 0);
            closecall.SetSource(0, 0, 32, 32);
            Image tothelimit = new Image(Loader.LoadTexture("Skills"), 0, 0);
            tothelimit.SetSource(32, 0, 32, 32);
            Image sickmoves = new Image(Loader.LoadTexture("Skills"), 0, 0);
            sickmoves.SetSource(64, 0, 32, 32);

            int close = 0;
            int limit = 0;
            int sick = 0;

            String descclose;
            String desclimit;
            String descsick;

            #region Set Descriptions
            // Each description shows the bonus at the next level, capped at 5. MindlessFun
            // multiplies by 10, 10 and 25; Fun by 6.666 (rounded), 6.666 (rounded) and 15;
            // ChallengingFun by 5, 5 and 10. Close call at level 2 in Fun gives 3 * 6.666 =
            // 19.998, shown as 20. Any other mode leaves all three at 0.
            switch (TheGame.Mode)
            {
                case TheGame.GameMode.MindlessFun:
                    close = (Math.Min(DataStore.CloseCallLevel + 1, 5) * 10);
                    limit = (Math.Min(DataStore.ToTheLimitLevel + 1, 5) * 10);
                    sick = (Math.Min(DataStore.SickMovesLevel + 1, 5) * 25);
                    break;
                case TheGame.GameMode.Fun:
                    close = (int)Math.Round(Math.Min(DataStore.CloseCallLevel + 1, 5) * 6.666);
                    limit = (int)Math.Round(Math.Min(DataStore.ToTheLimitLevel + 1, 5) * 6.666);
                    sick = (Math.Min(DataStore.SickMovesLevel + 1, 5) * 15);
                    break;
                case TheGame.GameMode.ChallengingFun:
                    close = (Math.Min(DataStore.CloseCallLevel + 1, 5) * 5);
                    limit = (Math.Min(DataStore.ToTheLimitLevel + 1, 5) * 5);
                    sick = (Math.Min(DataStore.SickMovesLevel + 1, 5) * 10);
                    break;
            }

            // From level 4 on, the next level is 5, so the desc5 phrase is used instead.
            descclose = LocalizationHandler.GetPhrase("closecall") + "\n\n" + (DataStore.CloseCallLevel + 1 < 5 ? LocalizationHandler.GetPhrase("closecalldesc", "" + close) : LocalizationHandler.GetPhrase("closecalldesc5", "" + close));
            desclimit = LocalizationHandler.GetPhrase("tothelimit") + "\n\n" + (DataStore.ToTheLimitLevel + 1 < 5 ? LocalizationHandler.GetPhrase("tothelimitdesc", "" + limit) : LocalizationHandler.GetPhrase("tothelimitdesc5", "" + limit));
            descsick = LocalizationHandler.GetPhrase("sickmoves") + "\n\n" + (DataStore.SickMovesLevel + 1 < 5 ? LocalizationHandler.GetPhrase("sickmovesdesc", "" + sick) : LocalizationHandler.GetPhrase("sickmovesdesc5", "" + sick));
            #endregion

            // A centred header box opens first, then the menu is opened below it.
            DialogBox message = new DialogBox(LocalizationHandler.GetPhrase("levelup") + '\n' + LocalizationHandler.GetPhrase("choosebonus"), new Point(TheGame.SCREENWIDTH / 3, 4), new Point(TheGame.SCREENWIDTH / 3, 40));
            message.ShowBackground = true;
            message.SetJustification(DialogBox.Justification.Centered);
            DialogHandler.OpenDialog(message);

            Image[] options = new Image[] { closecall, tothelimit, sickmoves };
            // Script strings and descriptions line up with the icons by index.
            String[] scripts = new string[]{
                "8:0", 
                "8:1",
                "8:2"};
            String[] descriptions = new string[]{
                descclose,
                desclimit,
                descsick,
            };

            Menu leveluplist = new Menu(options, scripts, descriptions, new Rectangle(TheGame.SCREENWIDTH / 6 + (TheGame.SCREENWIDTH / 3), 64, TheGame.SCREENWIDTH / 3, 124), Menu.Layout.Vertical, new Point(TheGame.SCREENWIDTH / 6, 64), new Point(TheGame.SCREENWIDTH / 3, 124));
            leveluplist.SetInitiator(this);
            // Draws one medal for each level already gained, in each skill's row. Medals are 12
            // pixels apart starting at SCREENWIDTH / 6 + 52, and the rows are 32 pixels apart
            // starting at y 76. The fifth medal uses the second 16-pixel frame of Medals.
            for (int i = 0; i < 5; i++)
            {
                if (i < DataStore.CloseCallLevel)
                {
                    Image medal = new Image(Loader.LoadTexture("Medals"), TheGame.SCREENWIDTH / 6 + 40 + ((i + 1) * 12), 64 + 12);
                    medal.SetSource(i == 4 ? 16 : 0, 0, 16, 32);
                    leveluplist.AddImage(medal);
                }
                if (i < DataStore.ToTheLimitLevel)
                {
                    Image medal = new Image(Loader.LoadTexture("Medals"), TheGame.SCREENWIDTH / 6 + 40 + ((i + 1) * 12), 64 + 12 + 32);
                    medal.SetSource(i == 4 ? 16 : 0, 0, 16, 32);
                    leveluplist.AddImage(medal);
                }
                if (i < DataStore.SickMovesLevel)
                {
                    Image medal = new Image(Loader.LoadTexture("Medals"), TheGame.SCREENWIDTH / 6 + 40 + ((i + 1) * 12), 64 + 12 + (32 * 2));
                    medal.SetSource(i == 4 ? 16 : 0, 0, 16, 32);
                    leveluplist.AddImage(medal);
                }
            }
            
            //If maxed, disable them
            if (DataStore.CloseCallLevel == 5)
            {
                leveluplist.DisableItem(0);
            }
            if (DataStore.ToTheLimitLevel == 5)
            {
                leveluplist.DisableItem(1);
            }
            if (DataStore.SickMovesLevel == 5)
            {
                leveluplist.DisableItem(2);
            }
            DialogHandler.OpenMenu(leveluplist);
        }

        /// <summary>
        /// Handles the leveling up a skill
        /// </summary>
        public void ProcessLevelUpMenu(int s)
        {
            // Spends one skill point, raises the chosen skill and adds its medal to the menu that
            // is open.
            MediaHandler.SoundPlay("Equip");
            DataStore.RemainingSkillPoints--;

            switch (s)
            {
                case 0:
                    DataStore.CloseCallLevel++;
                    // The new medal goes at level * 12, the same slot OpenLevelUpMenu gives medal
                    // index level - 1, so the row matches a freshly built menu.
                    Image closecall = new Image(Loader.LoadTexture("Medals"), TheGame.SCREENWIDTH / 6 + 40 + ((DataStore.CloseCallLevel) * 12), 64 + 12);
                    closecall.SetSource(DataStore.CloseCallLevel == 5 ? 16 : 0, 0, 16, 32);
                    DialogHandler.CurrentDialog.AddImage(closecall);
                    // Reaching level 5 disables the option, as OpenLevelUpMenu does for maxed
                    // skills.
                    if (DataStore.CloseCallLevel == 5)
                    {
                        ((Menu)DialogHandler.CurrentDialog).DisableItem(0);
                    }
                    break;
                case 1:
                    DataStore.ToTheLimitLevel++;
                    Image tothelimit = new Image(Loader.LoadTexture("Medals"), TheGame.SCREENWIDTH / 6 + 40 + ((DataStore.ToTheLimitLevel) * 12), 64 + 12 + 32);
                    tothelimit.SetSource(DataStore.ToTheLimitLevel == 5 ? 16 : 0, 0, 16, 32);
                    DialogHandler.CurrentDialog.AddImage(tothelimit);
                    if (DataStore.ToTheLimitLevel == 5)
                    {
                        ((Menu)DialogHandler.CurrentDialog).DisableItem(1);
                    }
                    break;
                case 2:
                    DataStore.SickMovesLevel++;
                    Image sickmoves = new Image(Loader.LoadTexture("Medals"), TheGame.SCREENWIDTH / 6 + 40 + ((DataStore.SickMovesLevel) * 12), 64 + 12 + (32 * 2));
                    sickmoves.SetSource(DataStore.SickMovesLevel == 5 ? 16 : 0, 0, 16, 32);
                    DialogHandler.CurrentDialog.AddImage(sickmoves);
                    if (DataStore.SickMovesLevel == 5)
                    {
                        ((Menu)DialogHandler.CurrentDialog).DisableItem(2);
                    }
                    break;
            }
            //Close if no more points are available
            if (DataStore.RemainingSkillPoints == 0)
            {
                // With no points left, a 32-tick waiter is stored in tallywait and all options are
                // disabled. Once mission is null, as Tallying leaves it, the cleanup in update
                // closes all dialogs and loads Map when this waiter is up.
                tallywait = WaitHandler.AddWaiter(32);
                Menu menu = (Menu)DialogHandler.CurrentDialog;
                menu.DisableItem(0);
                menu.DisableItem(1);
                menu.DisableItem(2);
            }
            else
            {
                Menu menu = (Menu)DialogHandler.CurrentDialog;

                // Recomputes only the selected option's description for its new level, using the
                // same per-mode formulas as OpenLevelUpMenu.
                int close = 0;
                int limit = 0;
                int sick = 0;

                #region Set Descriptions
                switch (TheGame.Mode)
                {
                    case TheGame.GameMode.MindlessFun:
                        close = (Math.Min(DataStore.CloseCallLevel + 1, 5) * 10);
                        limit = (Math.Min(DataStore.ToTheLimitLevel + 1, 5) * 10);
                        sick = (Math.Min(DataStore.SickMovesLevel + 1, 5) * 25);
                        break;
                    case TheGame.GameMode.Fun:
                        close = (int)Math.Round(Math.Min(DataStore.CloseCallLevel + 1, 5) * 6.666);
                        limit = (int)Math.Round(Math.Min(DataStore.ToTheLimitLevel + 1, 5) * 6.666);
                        sick = (Math.Min(DataStore.SickMovesLevel + 1, 5) * 15);
                        break;
                    case TheGame.GameMode.ChallengingFun:
                        close = (Math.Min(DataStore.CloseCallLevel + 1, 5) * 5);
                        limit = (Math.Min(DataStore.ToTheLimitLevel + 1, 5) * 5);
                        sick = (Math.Min(DataStore.SickMovesLevel + 1, 5) * 10);
                        break;
                }

                switch (s)
                {
                    case 0:
                        menu.SelectedItem.SetDescription(LocalizationHandler.GetPhrase("closecall") + "\n\n" + (DataStore.CloseCallLevel + 1 < 5 ? LocalizationHandler.GetPhrase("closecalldesc", "" + close) : LocalizationHandler.GetPhrase("closecalldesc5", "" + close)));
                        break;
                    case 1:
                        menu.SelectedItem.SetDescription(LocalizationHandler.GetPhrase("tothelimit") + "\n\n" + (DataStore.ToTheLimitLevel + 1 < 5 ? LocalizationHandler.GetPhrase("tothelimitdesc", "" + limit) : LocalizationHandler.GetPhrase("tothelimitdesc5", "" + limit)));
                        break;
                    case 2:
                        menu.SelectedItem.SetDescription(LocalizationHandler.GetPhrase("sickmoves") + "\n\n" + (DataStore.SickMovesLevel + 1 < 5 ? LocalizationHandler.GetPhrase("sickmovesdesc", "" + sick) : LocalizationHandler.GetPhrase("sickmovesdesc5", "" + sick)));
                        break;
                }
                #endregion
                // Pushes the changed description to the menu display.
                menu.UpdateDescription();
            }


        }

        /// <summary>
        /// Updates all gameobjects
        /// </summary>
        public void update(double time)
        {
            // Actors queued by AddActor during the previous frame join first; anything queued
            // during this frame waits for the next one.
            foreach (Displayable d in spawnpool)
            {
                gameobjects.Add(d);
            }
            spawnpool.Clear();

            #region Handle Motion and States
            // Nothing may add to or remove from gameobjects inside this loop. Removals go to
            // deadpool, additions go to spawnpool, and scene generation, which clears the list, is
            // deferred through the generate flags until after the loop.
            foreach (Displayable d in gameobjects)
            {
                if (d is Actor)
                {
                    Actor a = (Actor)d;

                        // Actors already flagged for removal are neither updated nor tested for
                        // collisions.
                        if (a.Remove)
                        {
                            this.deadpool.Add(a);
                        }
                        else
                        {
                            a.update(time);

                            #region Check Collisions
                            // Collisions are only resolved while a mission is running and not
                            // waiting. Every collidable actor is tested against every other, so a
                            // pair can be seen from both sides, as (a, b) and later as (b, a),
                            // unless IsColliding changes in between.
                            if (mission != null && !mission.IsWaiting && a.IsCollidable && !a.IsColliding)
                            {
                                foreach (Displayable e in gameobjects)
                                {
                                    if (e is Actor)
                                    {
                                        Actor b = (Actor)e;

                                        bool elementscollide = b.Worldprint.Intersects(a.Worldprint);
                                        if (b != a && b.IsCollidable && !b.IsColliding)
                                        {
                                            if (elementscollide)
                                            {
                                                // For actors without vehicles: with upgrade 10
                                                // during a battle, a Pizza acts on any non-Enemy
                                                // target whose value 90 is above 0 and deals it 100.
                                                // Outside transit, a Pizza touching a Delivery makes
                                                // both act on each other. Only a is tested as the
                                                // pizza; the reversed pair covers the other order.
                                                if (a.Vehicle == null && b.Vehicle == null)
                                                {
                                                    //Hungry Mo' use mode active.
                                                    if (DataStore.HaveUpgrade(10) && mission != null && mission.IsInBattle && (b.GetValue(90) > 0) && a.Name == "Pizza" && b.Name != "Enemy")
                                                    {
                                                        a.DoAction(b);
                                                        b.Collide(a, 100);
                                                    }
                                                    else if (mission != null && !mission.IsInTransit)
                                                    {
                                                        bool aispizza = a.Name == "Pizza";
                                                        bool bisdelivery = b.Name == "Delivery";

                                                        if (aispizza)
                                                        {
                                                            if (bisdelivery)
                                                            {
                                                                a.DoAction(b);
                                                                b.DoAction(a);
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (a.Vehicle != null && b.Vehicle != null && !a.Vehicle.IsDestroyed && !b.Vehicle.IsDestroyed && !a.IsInvulnerable && !b.IsInvulnerable && a.CheckCollision(b))
                                                {
                                                    a.Collide(b);
                                                    b.Collide(a);
                                                    MediaHandler.SoundPlay("Collide");
                                                }
                                                else if (mission != null && mission.IsInBattle && a.IsPlayer && a.CheckCollision(b))
                                                {
                                                    if (b.Name == "Missile")
                                                    {
                                                        if (!a.Vehicle.IsDestroyed && !a.IsInvulnerable)
                                                        {
                                                            a.Collide(b);
                                                        }
                                                        b.Collide(a);
                                                    }
                                                    else if (b.Name == "Pizza" && b.GetValue(100) == 1)
                                                    {
                                                        a.Collide(b);
                                                    }
                                                    else if (b.Name != "Pizza")
                                                    {
                                                        // One-pixel strips along the player's left, right,
                                                        // top and bottom edges find which sides touch b.
                                                        bool left = b.CheckCollision(new Rectangle(a.Worldprint.Left, a.Worldprint.Top, 1, a.Worldprint.Height), true);
                                                        bool right = b.CheckCollision(new Rectangle(a.Worldprint.Right, a.Worldprint.Top, 1, a.Worldprint.Height), true);
                                                        bool up = b.CheckCollision(new Rectangle(a.Worldprint.Left, a.Worldprint.Top, a.Worldprint.Width, 1), true);
                                                        bool down = b.CheckCollision(new Rectangle(a.Worldprint.Left, a.Worldprint.Bottom, a.Worldprint.Width, 1), true);

                                                        // When b touches a side and the motion points away
                                                        // from it, one extra step of that motion is applied.
                                                        // For example, with b below and Motion.Y of -2, the
                                                        // player moves up a further 2. Motion toward b gets
                                                        // no correction here.
                                                        if (down && a.Motion.Y < 0 ||
                                                            up && a.Motion.Y > 0)
                                                        {
                                                            a.Position = new Point(a.Position.X, a.Position.Y + a.Motion.Y);
                                                        }
                                                        if (right && a.Motion.X < 0 ||
                                                            left && a.Motion.X > 0)
                                                        {
                                                            a.Position = new Point(a.Position.X + a.Motion.X, a.Position.Y);
                                                        }
                                                    }
                                                }
                                                else if (DataStore.HaveUpgrade(10) && a.Name == "Pizza" && !b.IsPlayer && b.Vehicle != null && !b.Vehicle.IsDestroyed && !b.IsInvulnerable && a.GetValue(102) == 0)
                                                {
                                                    a.DoAction(b);
                                                    b.Collide(a, 100);
                                                    MediaHandler.SoundPlay("Collide");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion 
                            #region Check Map Transitions
                            // The mission state machine advances only through the player's actor,
                            // once per update, after that actor has moved and collided.
                            if (a.IsPlayer)
                            {
                                switch (missionstate)
                                {
                                    case MissionState.StartTraffic:
                                        // The Start states share one pattern: wait while the
                                        // overlay is transitioning, fade in if faded out, then
                                        // drive the player in until a threshold hands control
                                        // back.
                                        if (Overlay.IsTransitioning)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            if (Overlay.TransitionedOut)
                                            {
                                                Overlay.TransitionIn();
                                                break;
                                            }
                                            else
                                            {
                                                // Control is handed back at a quarter of the screen
                                                // width. GoGoGo starts the mission, and certain
                                                // tutorial steps jump ahead.
                                                if (a.Position.X >= TheGame.SCREENWIDTH / 4)
                                                {
                                                    waitingforplayer = false;
                                                    mission.GoGoGo();
                                                    // Tutorial steps t23, t22 and b01 move to m01; any
                                                    // step starting with d moves to M01.
                                                    if (DialogHandler.TutorialState == "t23" || DialogHandler.TutorialState == "t22" || DialogHandler.TutorialState == "b01")
                                                    {
                                                        DialogHandler.TutorialJump("m01");
                                                    }
                                                    else if (DialogHandler.TutorialState.Substring(0, 1) == "d")
                                                    {
                                                        DialogHandler.TutorialJump("M01");
                                                    }
                                                    missionstate = MissionState.Traffic;
                                                    break;
                                                }
                                                else if (!Overlay.TransitionedOut)
                                                {
                                                    // The distance message is added on every frame where
                                                    // the player is not moving.
                                                    if (!a.IsMoving)
                                                    {
                                                        String text = LocalizationHandler.GetPhrase("distanceto", mission.GetMoonText(), "" + mission.TransitDistance);
                                                        Text note = new Text(DialogHandler.OutlinedFont, text, (TheGame.SCREENWIDTH / 2) - (int)(DialogHandler.OutlinedFont.MeasureString(text).X / 2f), TheGame.SCREENHEIGHT / 3, Color.White);
                                                        note.ApplyEffect(Text.TextEffect.MissionIntro, 1);
                                                        Overlay.AddText(note);
                                                    }
                                                    a.Force(2f, 0);
                                                }
                                            }
                                        }
                                        break;
                                    case MissionState.Traffic:
                                        // A pulled-over player drifts down. Once it is below the
                                        // screen, or its vehicle is destroyed, the stop scene
                                        // starts.
                                        if (mission.IsPulledOver)
                                        {
                                            if (a.Worldprint.Y > TheGame.SCREENHEIGHT || a.Vehicle.IsDestroyed)
                                            {
                                                missionstate = MissionState.StartPulledOver;
                                                break;
                                            }
                                        }

                                        // && binds before ||, so traffic ends 64 ticks after the
                                        // timer is up (at tick 1472 for a 1408 target), or at once
                                        // when value 81 is 1.
                                        if (traffictime.TimeUp && traffictime.CurrentTime - traffictime.TargetTime >= 64 || a.GetValue(81) == 1)
                                        {
                                            missionstate = MissionState.EndTraffic;
                                            break;
                                        }
                                        else if (!mission.IsPulledOver && !traffictime.TimeUp && a.GetValue(80) != -1 && !a.Vehicle.IsDestroyed)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            // Otherwise control is taken away once: TriggerUp,
                                            // HoldOn and, when value 80 is -1, a 64-frame
                                            // countdown in value 81 that ends the phase when it
                                            // reaches 1.
                                            if (!mission.IsWaiting)
                                            {
                                                a.TriggerUp();
                                                mission.HoldOn();
                                                if (a.GetValue(80) == -1)
                                                {
                                                    a.SetValue(81, 64);
                                                }
                                            }
                                            // Autopilot force: straight down at 1 when pulled
                                            // over; otherwise 2 to the right and, vertically,
                                            // log10 of the ticks past the target plus 2. That is
                                            // log10(2), about 0.3, at time-up, and 1 at 8 ticks
                                            // over.
                                            float fx = mission.IsPulledOver ? 0 : 2;
                                            float fy = mission.IsPulledOver ? 1 : (float)Math.Log10(traffictime.CurrentTime - traffictime.TargetTime + 2);
                                            a.Force(fx, fy);

                                            if (a.GetValue(80) == -1)
                                            {
                                                a.SetValue(81, a.GetValue(81) - 1);
                                            }
                                        }
                                        break;
                                    // The End states fade out while the autopilot keeps pushing,
                                    // then act once the overlay has fully transitioned out.
                                    case MissionState.EndTraffic:
                                        if (!Overlay.TransitionedOut && !Overlay.IsTransitioning)
                                        {
                                            Overlay.TransitionOut();
                                            break;
                                        }
                                        else if (Overlay.TransitionedOut)
                                        {
                                            a.ClearEffects();
                                            // A destroyed vehicle completes the mission and goes
                                            // to Wrecked instead of continuing to deliveries.
                                            if (a.Vehicle.IsDestroyed)
                                            {
                                                mission.Complete();
                                                missionstate = MissionState.Wrecked;
                                                break;
                                            }
                                            a.SetValue(80, 0);
                                            a.SetValue(81, 0);
                                            a.Stop();
                                            // The timer is cleared before deliveries, so update
                                            // stops adding transit miles.
                                            traffictime = null;
                                            mission.Arrived();
                                            // GenerateDeliveries runs at the end of this same
                                            // update, after the object loop.
                                            generatedeliveries = true;
                                            a.OrientVertical();
                                            missionstate = MissionState.StartDeliveries;

                                            break;
                                        }
                                        else
                                        {
                                            float fx = mission.IsPulledOver ? 0 : 2;
                                            float fy = mission.IsPulledOver ? 1 : (float)Math.Log10(traffictime.CurrentTime - traffictime.TargetTime + 2);
                                            a.Force(fx, fy);
                                        }
                                        break;
                                    case MissionState.StartDeliveries:
                                        // Drives the player up with force (0, -2) and hands
                                        // control back once its Y is at most two thirds of the
                                        // screen height.
                                        if (!Overlay.IsTransitioning && !mission.IsPulledOver)
                                        {
                                            if (Overlay.TransitionedOut)
                                            {
                                                Overlay.TransitionIn();
                                                break;
                                            }
                                            else
                                            {
                                                if (a.Position.Y <= TheGame.SCREENHEIGHT * 2 / 3)
                                                {

                                                    Camera.SetDestination(0, 2);
                                                    waitingforplayer = false;
                                                    mission.GoGoGo();
                                                    // Tutorial steps starting with m move to d01. Steps
                                                    // starting with M move to D01 when the bay holds
                                                    // Sparklers, otherwise to f01.
                                                    if (DialogHandler.TutorialState.Substring(0, 1) == "m")
                                                    {
                                                        DialogHandler.TutorialJump("d01");
                                                    }
                                                    else if (DialogHandler.TutorialState.Substring(0, 1) == "M" && a.Vehicle.HasItemInBay("Sparklers"))
                                                    {
                                                        DialogHandler.TutorialJump("D01");
                                                    }
                                                    else if (DialogHandler.TutorialState.Substring(0, 1) == "M")
                                                    {
                                                        DialogHandler.TutorialJump("f01");
                                                    }

                                                    missionstate = MissionState.Deliveries;
                                                    break;
                                                }
                                                else if (!Overlay.TransitionedOut)
                                                {
                                                    if (!a.IsMoving)
                                                    {
                                                        String text = LocalizationHandler.GetPhrase("deliverpizzas", mission.GetMoonText(), "" + mission.CurrentPizzas);
                                                        Text note = new Text(DialogHandler.OutlinedFont, text, (TheGame.SCREENWIDTH / 2) - (int)(DialogHandler.OutlinedFont.MeasureString(text).X / 2f), TheGame.SCREENHEIGHT / 3, Color.White);
                                                        note.ApplyEffect(Text.TextEffect.MissionIntro, 1);
                                                        Overlay.AddText(note);
                                                    }
                                                    a.Force(0, -2);
                                                }
                                            }
                                        }
                                        else if (!Overlay.IsTransitioning && mission.IsPulledOver && !DialogHandler.DialogOpen)
                                        {
                                            // Arriving from PulledOver, once the dialog has
                                            // closed, the traffic timer's remaining seconds go to
                                            // PoliceRelease and the timer is cleared. The timer
                                            // was frozen while pulled over.
                                            CurrentMission.PoliceRelease(traffictime.SecondsRemaining);
                                            traffictime = null;
                                        }
                                        break;
                                    case MissionState.Deliveries:
                                        // A competitor may spawn outside MindlessFun until the big
                                        // pizza is beaten: at most once per 512-tick waiter, above
                                        // 2000 popularity, and while the player's Worldprint Y is
                                        // beyond four screen heights.
                                        if ((TheGame.Mode != TheGame.GameMode.MindlessFun) && !DataStore.DefeatedBigPizza)
                                        {
                                            //Spawn the competitor
                                            if (competitorspawnwait == -1 || WaitHandler.TimeUp(competitorspawnwait))
                                            {
                                                if (DataStore.GetPopularity() > 2000)
                                                {
                                                    if (a.Worldprint.Y > TheGame.SCREENHEIGHT * 4)
                                                    {
                                                        //change the division factor to change likeliness of spawning
                                                        int randomizer = DataStore.GetPopularity() / 1000;
                                                        // randomizer is popularity / 1000. A roll is made
                                                        // only on frames where PLAYTIME % 256 is 255, and it
                                                        // passes when GetInt(0, 160) is at least 160 -
                                                        // randomizer; at 12000 popularity that means 148 or
                                                        // more.
                                                        if (TheGame.PLAYTIME % 256 == 255 && Randomize.GetInt(0, 160) >= 160 - randomizer)
                                                        {
                                                            Actor enemy = new Actor(-1,
                                                                "Traffic", new Point(Randomize.GetInt(0, 1) == 0 ? TheGame.SCREENWIDTH : -32, TheGame.SCREENHEIGHT - 32), false);
                                                            Vehicle eveh = null;
                                                            // GetInt(0, 20) + randomizer under 30 picks vehicle
                                                            // 7 with value 100 set to 1; otherwise vehicle 12
                                                            // with weapon option 29 and value 100 set to 2. At
                                                            // randomizer 12, rolls under 18 pick vehicle 7. The
                                                            // Duplicate is the copy that gets modified.
                                                            if (Randomize.GetInt(0, 20) + randomizer < 30)
                                                            {
                                                                enemy.SetValue(100, 1);
                                                                eveh = DataStore.GetVehicleByID(7).Duplicate();
                                                            }
                                                            else
                                                            {
                                                                enemy.SetValue(100, 2);
                                                                eveh = DataStore.GetVehicleByID(12).Duplicate();
                                                                eveh.SetWeapon(DataStore.GetOptionByID(29));
                                                            }

                                                            eveh.SetPaint(DataStore.GetOptionByID(43));
                                                            // The competitor carries item 1 in bay slot 0, with
                                                            // a count from GetInt(randomizer, randomizer * 3),
                                                            // also stored as value 10.
                                                            int count = Randomize.GetInt(randomizer, randomizer * 3);
                                                            Item item = DataStore.GetItemByID(1);
                                                            item.Count = count;
                                                            eveh.PlaceItemInBay(item, 0);

                                                            enemy.SetValue(10, count);
                                                            enemy.SetVehicleItem(0);
                                                            enemy.Load();
                                                            enemy.SetVehicle(eveh);
                                                            enemy.SetParent(this);
                                                            enemy.UseCameraSpace();
                                                            enemy.OrientVertical();
                                                            // Queued with AddActor because this code runs inside
                                                            // the object loop.
                                                            AddActor(enemy);

                                                            competitorspawnwait = WaitHandler.AddWaiter(512);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Leaving the top of the map (Worldprint Y below -32), or
                                        // the value 81 countdown reaching 1, ends deliveries.
                                        if (a.Worldprint.Y < -32 || a.GetValue(81) == 1)
                                        {
                                            missionstate = MissionState.EndDeliveries;
                                            a.SetValue(81, 0);
                                            break;
                                        }
                                        else if (a.Worldprint.Y < TheGame.SCREENHEIGHT || a.GetValue(80) == -1)
                                        {
                                            if (!mission.IsWaiting)
                                            {
                                                a.TriggerUp();
                                                mission.HoldOn();
                                                if (a.GetValue(80) == -1)
                                                {
                                                    a.SetValue(81, 64);
                                                }
                                            }
                                            float fx = 0;
                                            float fy = -2;
                                            a.Force(fx, fy);

                                            if (a.GetValue(80) == -1)
                                            {
                                                a.SetValue(81, a.GetValue(81) - 1);
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                        break;
                                    case MissionState.EndDeliveries:
                                        if (!Overlay.TransitionedOut && !Overlay.IsTransitioning)
                                        {
                                            Overlay.TransitionOut();
                                            break;
                                        }
                                        else if (Overlay.TransitionedOut)
                                        {
                                            a.ClearEffects();
                                            // Works like EndTraffic: a destroyed vehicle leads to
                                            // Wrecked; otherwise the values are reset and the
                                            // player stops.
                                            if (a.Vehicle.IsDestroyed)
                                            {
                                                mission.Complete();
                                                missionstate = MissionState.Wrecked;
                                                break;
                                            }

                                            a.SetValue(80, 0);
                                            a.SetValue(81, 0);
                                            a.Stop();

                                            // NextMoon returning true means another leg. A battle
                                            // leg flags generatebattle and shows a warning;
                                            // otherwise generatetraffic is flagged. False
                                            // completes the mission.
                                            if (mission.NextMoon())
                                            {
                                                if (mission.IsInBattle)
                                                {
                                                    //One last battle, boss.
                                                    generatebattle = true;
                                                    // The state is set before the scene is generated at
                                                    // the end of this update. GenerateBattle leaves
                                                    // missionstate alone, so the battle begins in
                                                    // StartBattle.
                                                    missionstate = MissionState.StartBattle;
                                                    Text warning = new Text(DialogHandler.OutlinedFont, LocalizationHandler.GetPhrase("competitorapproaching"), TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT / 2 - 5, Color.White);
                                                    warning.ApplyEffect(Text.TextEffect.ScrollAndBlink, 1);
                                                    Overlay.AddText(warning);
                                                    MediaHandler.SoundPlay("Warning");
                                                }
                                                else
                                                {
                                                    generatetraffic = true;
                                                    missionstate = MissionState.StartTraffic;
                                                }
                                                a.OrientHorizontal();
                                                break;
                                            }
                                            else
                                            {
                                                mission.Complete();
                                                missionstate = MissionState.CompletedMission;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            float fx = 0;
                                            float fy = -2;
                                            a.Force(fx, fy);
                                        }

                                        break;
                                    case MissionState.StartBattle:
                                        if (Overlay.IsTransitioning)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            if (Overlay.TransitionedOut)
                                            {
                                                Overlay.TransitionIn();
                                                break;
                                            }
                                            else
                                            {
                                                // The player starts at (-32, screen height), so
                                                // force (1.5, -1.5) drives it up and to the right
                                                // until X reaches a quarter of the screen width.
                                                if (a.Position.X >= TheGame.SCREENWIDTH / 4)
                                                {
                                                    waitingforplayer = false;
                                                    mission.GoGoGo();
                                                    missionstate = MissionState.Battle;
                                                    break;
                                                }
                                                else if (!Overlay.TransitionedOut)
                                                {
                                                    a.Force(1.5f, -1.5f);
                                                }
                                            }
                                        }
                                        break;
                                    case MissionState.Battle:
                                        // The battle ends when the mission reports it complete, or
                                        // when the wrecked player has fallen below the screen.
                                        if (mission.BattleCompleted || (a.Vehicle.IsDestroyed && a.Position.Y > TheGame.SCREENHEIGHT))
                                        {
                                            missionstate = MissionState.EndBattle;
                                            break;
                                        }
                                        else if (GetActor(6).GetValue(90) == 0 || a.Vehicle.IsDestroyed)
                                        {
                                            if (!mission.IsWaiting)
                                            {
                                                a.TriggerUp();
                                                mission.HoldOn();
                                            }
                                            float fx = 0.5f;
                                            float fy = !a.Vehicle.IsDestroyed ? -1: 1;
                                            a.Force(fx, fy);
                                        }
                                        break;
                                    case MissionState.EndBattle:
                                        if (!Overlay.TransitionedOut && !Overlay.IsTransitioning)
                                        {
                                            Overlay.TransitionOut();
                                            break;
                                        }
                                        else if (Overlay.TransitionedOut)
                                        {
                                            a.ClearEffects();
                                            if (a.Vehicle.IsDestroyed)
                                            {
                                                mission.Complete();
                                                missionstate = MissionState.Wrecked;
                                                break;
                                            }

                                            a.SetValue(80, 0);
                                            a.SetValue(81, 0);
                                            a.Stop();

                                            // Another leg after a battle starts with traffic.
                                            if (mission.NextMoon())
                                            {
                                                generatetraffic = true;
                                                a.OrientHorizontal();
                                                missionstate = MissionState.StartTraffic;
                                                break;
                                            }
                                            else
                                            {
                                                mission.Complete();
                                                missionstate = MissionState.CompletedMission;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            float fx = 0.5f;
                                            float fy = !a.Vehicle.IsDestroyed ? -1 : 1;
                                            a.Force(fx, fy);
                                        }
                                        break;
                                    case MissionState.StartPulledOver:
                                        // Fades out, then opens a dialog with a single choice: the
                                        // wrecked message if the vehicle is destroyed, otherwise a
                                        // fine.
                                        if (!Overlay.TransitionedOut && !Overlay.IsTransitioning)
                                        {
                                            Overlay.TransitionOut();
                                            break;
                                        }
                                        else
                                        {
                                            if (Overlay.TransitionedOut)
                                            {
                                                a.ClearEffects();
                                                if (a.Vehicle.IsDestroyed)
                                                {
                                                    String text = LocalizationHandler.GetPhrase("policewrecked");
                                                    DialogHandler.OpenDialogWithMenu(text, new String[] { LocalizationHandler.GetPhrase("yesofficer") }, new String[] { "c:0" }, Location.BottomMiddle, Menu.Layout.Horizontal);
                                                }
                                                else
                                                {
                                                    // The fine is cut-offs * 2 + 20, so 7 cut-offs cost
                                                    // 34. In Fun mode it is capped at the player's
                                                    // money, so a player holding 25 pays 25.
                                                    int fee = (CurrentMission.CutOffs * 2) + 20;
                                                    if (TheGame.Mode == TheGame.GameMode.Fun && fee > DataStore.GetPlayerCurrency())
                                                    {
                                                        fee = DataStore.GetPlayerCurrency();
                                                    }

                                                    String cause = "";
                                                    // Picks one of six causes; any value outside 0..5
                                                    // leaves cause empty.
                                                    switch (Randomize.GetInt(0, 5))
                                                    {
                                                        case 0:
                                                            cause = LocalizationHandler.GetPhrase("police01");
                                                            break;
                                                        case 1:
                                                            cause = LocalizationHandler.GetPhrase("police02");
                                                            break;
                                                        case 2:
                                                            cause = LocalizationHandler.GetPhrase("police03");
                                                            break;
                                                        case 3:
                                                            cause = LocalizationHandler.GetPhrase("police04");
                                                            break;
                                                        case 4:
                                                            cause = LocalizationHandler.GetPhrase("police05");
                                                            break;
                                                        case 5:
                                                            cause = LocalizationHandler.GetPhrase("police06");
                                                            break;
                                                    }

                                                    String text = LocalizationHandler.GetPhrase("policepulledover", "" + CurrentMission.CutOffs, "" + fee) + " " + cause;
                                                    // The fine is built into the option's script; 34
                                                    // gives h:-34|c:0.
                                                    DialogHandler.OpenDialogWithMenu(text, new String[] { LocalizationHandler.GetPhrase("yesofficer") }, new String[] { "h:-" + fee + "|c:0" }, Location.BottomMiddle, Menu.Layout.Horizontal);
                                                }
                                                missionstate = MissionState.PulledOver;
                                                break;
                                            }
                                            else
                                            {
                                                // traffictime is still set here, since this state is
                                                // entered from Traffic.
                                                float fx = mission.IsPulledOver ? 0 : 2;
                                                float fy = mission.IsPulledOver ? 1 : (float)Math.Log10(traffictime.CurrentTime - traffictime.TargetTime + 2);
                                                a.Force(fx, fy);
                                            }
                                        }
                                        break;
                                    case MissionState.PulledOver:
                                        // Waits for the police dialog to close, then carries on
                                        // like EndTraffic but keeps traffictime for PoliceRelease
                                        // in StartDeliveries.
                                        if (DialogHandler.DialogOpen)
                                        {
                                            break;
                                        }
                                        if (a.Vehicle.IsDestroyed)
                                        {
                                            mission.Complete();
                                            missionstate = MissionState.Wrecked;
                                            break;
                                        }
                                        a.SetValue(80, 0);
                                        a.SetValue(81, 0);
                                        a.Stop();
                                        mission.Arrived();
                                        generatedeliveries = true;
                                        a.OrientVertical();
                                        missionstate = MissionState.StartDeliveries;
                                        break;
                                    case MissionState.Wrecked:
                                        // Ticks the traffic timer up to its target, so
                                        // ReturnPlayerToColony counts the full transit distance
                                        // for a leg that was in progress.
                                        while (traffictime != null && !traffictime.TimeUp) //ff to the next moon
                                        {
                                            traffictime.Tick();
                                        }
                                        // Cargo and mileage are settled before the results are
                                        // built.
                                        this.ReturnPlayerToColony();
                                        Overlay.Clear();
                                        if (!Overlay.TransitionedOut && !Overlay.IsTransitioning)
                                        {
                                            Overlay.TransitionOut();
                                        }
                                        DataStore.TotalDistance += mission.TotalDistance;
                                        String wreckresults = "";
                                        // Earnings are measured before the fuel, liability and
                                        // repair charges below are taken, so those charges appear
                                        // as separate lines rather than reducing this one.
                                        wreckresults += "$" + (DataStore.GetPlayerCurrency() - mission.StartingCurrency) + '\n';
                                        // results and labels are built line for line. They open as
                                        // two boxes in the same area, the labels left-aligned and
                                        // the results right-aligned.
                                        wreckresults += (mission.RecordLength ? DialogHandler.SYMBOLSMILE2 + " " : "") + mission.TimeTaken + '\n';
                                        wreckresults += (mission.RecordDeliveries ? DialogHandler.SYMBOLSMILE + " " : "") + mission.PizzasDelivered + "/" + mission.TotalDeliveries + '\n';
                                        wreckresults += (mission.RecordDistance ? DialogHandler.SYMBOLSMILE + " " : "") + mission.TotalDistance + "sm";

                                        String wrecklabels = "";
                                        wrecklabels += LocalizationHandler.GetPhrase("totalearnings") + '\n';
                                        wrecklabels += LocalizationHandler.GetPhrase("timetaken") + '\n';
                                        wrecklabels += LocalizationHandler.GetPhrase("pizzasdelivered") + '\n';
                                        wrecklabels += LocalizationHandler.GetPhrase("distancetraveled");
                                        // Costs apply in Fun and ChallengingFun; MindlessFun
                                        // charges nothing, but the vehicle is still repaired.
                                        if (TheGame.Mode == TheGame.GameMode.Fun || TheGame.Mode == TheGame.GameMode.ChallengingFun)
                                        {
                                            if (TheGame.Mode == TheGame.GameMode.ChallengingFun) // fuel and liabilities in challenging mode
                                            {
                                                // Only ChallengingFun charges fuel, resets the trip
                                                // meter and charges liabilities, adding them to the
                                                // running total.
                                                int fuelcost = a.Vehicle.CalculateFuelCosts();
                                                wreckresults += '\n';
                                                wreckresults += "$" + fuelcost;

                                                wrecklabels += '\n';
                                                wrecklabels += LocalizationHandler.GetPhrase("fuelcosts");
                                                DataStore.ChangePlayerCurrency(-fuelcost);

                                                a.Vehicle.ResetTripMeter();
                                                if (mission.TotalLiabilities != 0)
                                                {
                                                    wreckresults += '\n';
                                                    wreckresults += "$" + mission.TotalLiabilities;
                                                    wrecklabels += '\n';
                                                    wrecklabels += LocalizationHandler.GetPhrase("liabilities");
                                                    DataStore.ChangePlayerCurrency(-mission.TotalLiabilities);
                                                    DataStore.TotalLiabilities += mission.TotalLiabilities;
                                                }
                                            }

                                            int repaircost = a.Vehicle.CalculateRepairEstimate();
                                            if (repaircost != 0)
                                            {
                                                wreckresults += '\n';
                                                wreckresults += "$" + repaircost;

                                                wrecklabels += '\n';
                                                wrecklabels += LocalizationHandler.GetPhrase("repaircosts");
                                                // In Fun mode, a repair bill larger than the
                                                // player's money sets the money to 0 rather than
                                                // taking the full bill.
                                                if (TheGame.Mode == TheGame.GameMode.Fun && repaircost > DataStore.GetPlayerCurrency())
                                                {
                                                    DataStore.SetPlayerCurrency(0);
                                                }
                                                else
                                                {
                                                    DataStore.ChangePlayerCurrency(-repaircost);
                                                }
                                            }
                                        }
                                        a.Vehicle.Repair();

                                        DialogHandler.OpenDialog(LocalizationHandler.GetPhrase("missionaborted") + '\n' + LocalizationHandler.GetPhrase("vehicleinoperable"), TheGame.SCREENWIDTH / 6, TheGame.SCREENHEIGHT / 4 - 10, TheGame.SCREENWIDTH * 2 / 3, 20, false);
                                        DialogHandler.CurrentDialog.SetJustification(DialogBox.Justification.Centered);
                                        DialogHandler.OpenDialog(wrecklabels, TheGame.SCREENWIDTH / 6, TheGame.SCREENHEIGHT / 4 + 20, TheGame.SCREENWIDTH * 2 / 3, TheGame.SCREENHEIGHT / 2, false);
                                        DialogHandler.CurrentDialog.Proceed();
                                        DialogHandler.OpenDialog(wreckresults, TheGame.SCREENWIDTH / 6, TheGame.SCREENHEIGHT / 4 + 20, TheGame.SCREENWIDTH * 2 / 3, TheGame.SCREENHEIGHT / 2, false);
                                        DialogHandler.CurrentDialog.SetJustification(DialogBox.Justification.Right);
                                        DialogHandler.CurrentDialog.Proceed();
                                        // Experience for distance is TotalDistance / 200, so 1000
                                        // adds 5; Tallying pays it out.
                                        mission.EXPGained += mission.TotalDistance / 200;

                                        traffictime = null;
                                        // tallywait is reset so that Tallying starts with its
                                        // first-entry step.
                                        missionstate = MissionState.Tallying;
                                        tallywait = -1;

                                        break;
                                    case MissionState.CompletedMission:
                                        while (traffictime != null && !traffictime.TimeUp) //ff to the next moon
                                        {
                                            traffictime.Tick();
                                        }
                                        // Before the results, the player leaves the screen: off
                                        // the top during deliveries, or until 64 ticks past the
                                        // target in transit. In battle it goes straight to the
                                        // results.
                                        if (!mission.IsInTransit && !mission.IsInBattle && a.Worldprint.Y > Camera.Viewport.Top - 32 || mission.IsInTransit && (traffictime.CurrentTime - traffictime.TargetTime < 64))
                                        {
                                            float fx = mission.IsInTransit ? 2 : 0;
                                            float fy = mission.IsInTransit ? (float)Math.Log10(traffictime.CurrentTime - traffictime.TargetTime + 2) : (!mission.IsInBattle ? -2 : 1);
                                            a.Force(fx, fy);
                                            break;
                                        }
                                        this.ReturnPlayerToColony();
                                        Overlay.Clear();
                                        if (!Overlay.TransitionedOut && !Overlay.IsTransitioning)
                                        {
                                            Overlay.TransitionOut();
                                        }
                                        DataStore.TotalDistance += mission.TotalDistance;
                                        String results = "";
                                        results += "$" + (DataStore.GetPlayerCurrency() - mission.StartingCurrency) + '\n';
                                        results += (mission.RecordLength ? DialogHandler.SYMBOLSMILE2 + " " : "") + mission.TimeTaken + '\n';
                                        results += (mission.RecordDeliveries ? DialogHandler.SYMBOLSMILE + " " : "") + mission.PizzasDelivered + "/" + mission.TotalDeliveries + '\n';
                                        results += (mission.RecordDistance ? DialogHandler.SYMBOLSMILE + " " : "") + mission.TotalDistance + "sm";

                                        String labels = "";
                                        labels += LocalizationHandler.GetPhrase("totalearnings") + '\n';
                                        labels += LocalizationHandler.GetPhrase("timetaken") + '\n';
                                        labels += LocalizationHandler.GetPhrase("pizzasdelivered") + '\n';
                                        labels += LocalizationHandler.GetPhrase("distancetraveled");
                                        if (TheGame.Mode == TheGame.GameMode.Fun || TheGame.Mode == TheGame.GameMode.ChallengingFun)
                                        {
                                            if (TheGame.Mode == TheGame.GameMode.ChallengingFun) // fuel and liabilities in challenging mode
                                            {
                                                int fuelcosts = a.Vehicle.CalculateFuelCosts();
                                                results += '\n';
                                                results += "$" + fuelcosts;

                                                labels += '\n';
                                                labels += LocalizationHandler.GetPhrase("fuelcosts");

                                                DataStore.ChangePlayerCurrency(-fuelcosts);

                                                a.Vehicle.ResetTripMeter();

                                                if (mission.TotalLiabilities != 0)
                                                {
                                                    results += '\n';
                                                    results += "$" + mission.TotalLiabilities;
                                                    labels += '\n';
                                                    labels += LocalizationHandler.GetPhrase("liabilities");
                                                    DataStore.ChangePlayerCurrency(-mission.TotalLiabilities);
                                                    DataStore.TotalLiabilities += mission.TotalLiabilities;
                                                }
                                            }

                                            int repaircosts = a.Vehicle.CalculateRepairEstimate();

                                            if (repaircosts != 0)
                                            {
                                                results += '\n';
                                                results += "$" + repaircosts;
                                                labels += '\n';
                                                labels += LocalizationHandler.GetPhrase("repaircosts");
                                                //handling insufficient funds
                                                if (TheGame.Mode == TheGame.GameMode.Fun && repaircosts > DataStore.GetPlayerCurrency())
                                                {
                                                    DataStore.SetPlayerCurrency(0);
                                                }
                                                else
                                                {
                                                    DataStore.ChangePlayerCurrency(-repaircosts);
                                                }
                                            }
                                        }
                                        a.Vehicle.Repair();

                                        // EndMission marks the mission aborted, so that path shows
                                        // the aborted label.
                                        String label = (mission.IsAborted ? LocalizationHandler.GetPhrase("missionaborted") : LocalizationHandler.GetPhrase("missioncomplete"));
                                        DialogHandler.OpenDialog(label, TheGame.SCREENWIDTH / 6, TheGame.SCREENHEIGHT / 4, TheGame.SCREENWIDTH * 2 / 3, 20, false);
                                        DialogHandler.CurrentDialog.SetJustification(DialogBox.Justification.Centered);
                                        DialogHandler.OpenDialog(labels, TheGame.SCREENWIDTH / 6, TheGame.SCREENHEIGHT / 4 + 20, TheGame.SCREENWIDTH * 2 / 3, TheGame.SCREENHEIGHT / 2, false);
                                        DialogHandler.CurrentDialog.Proceed();
                                        DialogHandler.OpenDialog(results, TheGame.SCREENWIDTH / 6, TheGame.SCREENHEIGHT / 4 + 20, TheGame.SCREENWIDTH * 2 / 3, TheGame.SCREENHEIGHT / 2, false);
                                        DialogHandler.CurrentDialog.SetJustification(DialogBox.Justification.Right);
                                        DialogHandler.CurrentDialog.Proceed();
                                        mission.EXPGained += mission.TotalDistance / 200;

                                        traffictime = null;
                                        missionstate = MissionState.Tallying;
                                        tallywait = -1;
                                        break;
                                    case MissionState.Tallying:
                                        // Tallying waits until the fade-out has finished.
                                        if (Overlay.TransitionedOut && !Overlay.IsTransitioning)
                                        {
                                            // On first entry, the battle enemy and the cloud
                                            // spawner are killed. They are checked by name because
                                            // traffic scenes reuse UIDs 6 and 7. The camera is
                                            // then reset and a 64-tick pause starts.
                                            if (tallywait == -1)
                                            {
                                                Actor enemy = GetActor(6);
                                                Actor clouds = GetActor(7);
                                                if (enemy != null && enemy.Name == "Enemy")
                                                {
                                                    enemy.Kill();
                                                }
                                                if (clouds != null && clouds.Name == "Cloudspawner")
                                                {
                                                    clouds.Kill();
                                                }
                                                Camera.SetPosition(0, 0);
                                                tallywait = WaitHandler.AddWaiter(64);
                                            }
                                            else if (WaitHandler.TimeUp(tallywait))
                                            {
                                                // Pays out EXPGained a little each frame while the
                                                // pilot level is below 15: 8 per frame above level
                                                // 4, PilotLevel per frame at levels 2 to 4, 1 at
                                                // level 1, and 1 on even PLAYTIME frames at level 0.
                                                // At level 3, a gain of 20 drains in 7 frames.
                                                if (DataStore.PilotLevel < 15 && mission.EXPGained > 0)
                                                {
                                                    if (TheGame.PLAYTIME % 8 == 0)
                                                    {
                                                        MediaHandler.SoundPlay("Multitap");
                                                    }

                                                    if (DataStore.PilotLevel > 4)
                                                    {
                                                        var gain = mission.EXPGained >= 8 ? 8 : mission.EXPGained;
                                                        mission.EXPGained -= gain;
                                                        DataStore.TotalEXP += gain;
                                                    }
                                                    else if (DataStore.PilotLevel > 1)
                                                    {
                                                        var gain = mission.EXPGained >= DataStore.PilotLevel ? DataStore.PilotLevel : mission.EXPGained;
                                                        mission.EXPGained -= gain;
                                                        DataStore.TotalEXP += gain;
                                                    }
                                                    else if (DataStore.PilotLevel > 0 || TheGame.PLAYTIME % 2 == 0)
                                                    {
                                                        mission.EXPGained -= 1;
                                                        DataStore.TotalEXP += 1;
                                                    }
                                                    // A level-up plays a sound and shows text and
                                                    // pixelwork 0. Otherwise, every fourth frame marks
                                                    // the bar at SCREENWIDTH / 2 - 64 plus 128 *
                                                    // EXPRemaining / EXPRequired, so half remaining sits
                                                    // at the centre.
                                                    if (DataStore.CheckLeveledUp())
                                                    {
                                                        MediaHandler.SoundPlay("Cool");
                                                        Text levelup = new Text(DialogHandler.OutlinedFont, LocalizationHandler.GetPhrase("levelup"), TheGame.SCREENWIDTH / 2 + 62, TheGame.SCREENHEIGHT - 40, Color.White);
                                                        levelup.ApplyEffect(Text.TextEffect.Cool, 1);
                                                        Overlay.AddText(levelup);
                                                        Overlay.AddEffect(DataStore.GetPixelwork(0), new Point(TheGame.SCREENWIDTH / 2 + 62, TheGame.SCREENHEIGHT - 24));
                                                    }
                                                    else if (TheGame.PLAYTIME % 4 == 0)
                                                    {
                                                        Pixelwork addexp = DataStore.GetPixelwork(1);
                                                        addexp.SetAngle(90.00f);
                                                        Overlay.AddEffect(addexp, new Point(TheGame.SCREENWIDTH / 2 - 64 + (int)(128f * DataStore.EXPRemaining / DataStore.EXPRequired), TheGame.SCREENHEIGHT - 24));
                                                    }
                                                }
                                                else if (WaitHandler.TimeUp(tallywait))
                                                {
                                                    // Once the payout is done, a one-item menu at (-16,
                                                    // -16) runs the next step. Its script is 9:0 when
                                                    // skill points remain, otherwise x:Map|c:-4.
                                                    String nextaction = "x:Map|c:-4";
                                                    if (DataStore.RemainingSkillPoints > 0)
                                                    {
                                                        nextaction = "9:0";
                                                    }
                                                    Menu nextdialog = new Menu(new Point[]{new Point(-16, -16)}, new String[] { nextaction }, new Point(-16, -16), new Point(16, 16));
                                                    nextdialog.SetInitiator(this);
                                                    DialogHandler.OpenMenu(nextdialog);
                                                    // Below the pizza printing price, the lose check
                                                    // values everything that can be sold: owned vehicles
                                                    // except ID 0, inventory at MSRP times count, and
                                                    // unequipped options. The player loses when that
                                                    // plus money is below the price plus vehicle 0's
                                                    // value, the vehicle value counting only if vehicle
                                                    // 0 is not owned. For example, money 50, price 100
                                                    // and an estimate of 30 with vehicle 0 owned gives
                                                    // 80, below 100.
                                                    if (DataStore.GetPlayerCurrency() < DataStore.GetPizzaPrintingPrice())
                                                    {
                                                        Boolean hasbaseship = false;

                                                        int estimate = 0;

                                                        Vehicle mopizza = DataStore.GetVehicleByID(0);
                                                        List<Vehicle> vehicles = DataStore.GetOwnedVehicles();

                                                        //get estimate of all their stuff
                                                        foreach (Vehicle v in vehicles)
                                                        {
                                                            if (v.VehicleID == 0) //baseship
                                                            {
                                                                hasbaseship = true;
                                                            }
                                                            else
                                                            {
                                                                estimate += v.CurrentValue;
                                                            }
                                                        }

                                                        Dictionary<String, int> inventory = DataStore.GetInventory();
                                                        foreach (String key in inventory.Keys)
                                                        {
                                                            estimate += (DataStore.GetItem(key).MSRP * inventory[key]);
                                                        }

                                                        List<Option> ownedoptions = DataStore.GetOwnedOptions();
                                                        foreach (Option o in ownedoptions)
                                                        {
                                                            if (!o.Equipped)
                                                            {
                                                                estimate += o.MSRP;
                                                            }
                                                        }
                                                        
                                                        if (estimate + DataStore.GetPlayerCurrency() < DataStore.GetPizzaPrintingPrice() + (hasbaseship ? 0 : mopizza.CurrentValue))
                                                        {
                                                            TheGame.ShowLoseMessage = true;
                                                        }
                                                    }
                                                    else if (DataStore.Sharks < 1 && DataStore.ItemsUsed < 1 && CurrentMission.CutOffs < 20)
                                                    {
                                                        // With enough money, a mission with no sharks, no
                                                        // items used and fewer than 20 cut-offs sets the
                                                        // tutorial suggestion. Load("Map") reads both flags.
                                                        TheGame.ShowTutorialSuggestion = true;
                                                    }

                                                    // Ends the scene: every actor is killed, the player
                                                    // goes into deadpool so the state machine stops
                                                    // running, and mission is cleared for the cleanup
                                                    // below.
                                                    this.KillAll();
                                                    this.deadpool.Add(a);
                                                    mission = null;
                                                    tallywait = -1;
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                            #endregion

                            // An actor may flag itself for removal during its own update or the
                            // state logic; it is dropped at the end of this frame.
                            if (a.Remove)
                            {
                                this.deadpool.Add(a);
                            }
                        }
                }
                else if (d is Pixelwork)
                {
                    Pixelwork p = (Pixelwork)d;
                    // Pixelwork effects are updated and removed once finished.
                    p.update(time);
                    if (p.Remove)
                    {
                        this.deadpool.Add(p);
                    }
                }
                else if (d is Map)
                {
                    Map m = (Map)d;
                    m.update(time);
                }
            }
            #endregion

            #region Do level cleanup
            // Removals happen after the loop. List.Remove ignores entries that are already gone,
            // so an object added to deadpool twice causes no harm.
            foreach (Displayable d in deadpool)
            {
                gameobjects.Remove(d);
            }
            deadpool.Clear();

            // With no mission and a tallywait that is set and has run out, all dialogs close and
            // Map is requested. This is the exit after the last skill point is spent.
            if (mission == null && tallywait != -1 && WaitHandler.TimeUp(tallywait))
            {
                DialogHandler.CloseAll();
                TheGame.RequestLevelLoad("Map");
                missionstate = MissionState.SoDone;
                tallywait = -1;
            }
            #endregion

            #region Do level generation and update traffic timer
            if (traffictime != null && !CurrentMission.IsPulledOver)
            {
                // While the timer runs, each frame adds TransitDistance / TargetTime miles; 30
                // over 1408 ticks is about 0.0213 per frame, 30 in total. Ticking continues after
                // time-up, which the 64-tick grace period in Traffic needs. While pulled over,
                // nothing advances.
                if (!traffictime.TimeUp)
                {
                    float dist = (1.00f * mission.TransitDistance / traffictime.TargetTime);
                    player.Vehicle.Miles += dist;
                    mission.MilesTraveled += dist;
                }
                traffictime.Tick();
            }

            // Generators run here, after the loop, because each one calls Clear on gameobjects.
            if (generatetraffic)
            {
                GenerateTraffic(mission.TransitDistance, player.Acceleration);
            }
            if (generatedeliveries)
            {
                GenerateDeliveries(mission.CurrentPizzas, mission.CurrentMoon);
            }

            if (generatebattle)
            {
                GenerateBattle(DataStore.GetPopularity());
            }

            // draw goes through the list in order, so this sort decides what is drawn over what.
            gameobjects.Sort(Displayable.Compare);
            #endregion
        }

        /// <summary>
        /// Draws all level components
        /// </summary>
        public void draw(SpriteBatch spritebatch)
        {
            // Every object draws against the camera viewport in list order. Queued spawns are not
            // drawn until the next update moves them into the list.
            foreach (Displayable d in gameobjects)
            {
                d.draw(Camera.Viewport, spritebatch);
            }
        }
        #endregion

        /// <summary>
        /// Mission phases. The normal flow is StartTraffic, Traffic, EndTraffic, StartDeliveries,
        /// Deliveries and EndDeliveries, which then returns to StartTraffic, moves on to
        /// StartBattle, Battle and EndBattle, or ends in CompletedMission. A police stop runs
        /// StartPulledOver, PulledOver, then StartDeliveries. A destroyed vehicle leads to Wrecked.
        /// Both endings lead to Tallying; SoDone is set when Map loads.
        /// </summary>
        private enum MissionState
        {
            StartTraffic,
            Traffic,
            EndTraffic,
            StartDeliveries,
            Deliveries,
            EndDeliveries,
            StartBattle,
            Battle,
            EndBattle,
            StartPulledOver,
            PulledOver,
            Wrecked,
            CompletedMission,
            Tallying,
            SoDone
        }
    }
}
