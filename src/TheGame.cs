/*
 * Runs the game as an XNA Game subclass. Initialize and LoadContent set up input defaults, fonts,
 * sounds, the saved config, the window size and the title level. Each Update reads the keyboard
 * and gamepads, sends input to the active mission, to the map messages or to open dialogs, and
 * advances the level, camera, overlays and dialogs by a fixed TICK. Other code changes screens,
 * colors or resolution only by calling static Request methods that set flags. Update serves one
 * pending request per call in a fixed priority, and the level, mission and color handlers span
 * several calls by waiting on the overlay transition and a shared Waiter. Draw renders a 400×240
 * logical screen through one sprite batch scaled by an integer multiplier.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Pizzarian.disp;
using Pizzarian.util;

namespace Pizzarian
{
    /// <summary>
    /// Nearly all state is static, so Pause, the Request methods and the flags can be used from
    /// anywhere without an instance. Only graphics, spriteBatch and level belong to the running
    /// instance.
    /// </summary>
    public class TheGame : Game
    {
        // stuff for screen handling
        public static int DISPLAYWIDTH = 0;
        public static int DISPLAYHEIGHT = 0;
        /// <summary>
        /// Logical resolution. Every layout coordinate in this class is based on these, and the
        /// back buffer is these times a multiplier.
        /// </summary>
        public static int SCREENWIDTH = 400;
        public static int SCREENHEIGHT = 240;
        /// <summary>
        /// Windowed scale factor. ProcessResolutionRequest sets it, and Update's catch block lowers
        /// it by one when a screen change throws.
        /// </summary>
        public static int SCREENMULTIPLIER = 2;
        /// <summary>
        /// Starts at 2, and the loop in LoadContent only ever raises it, never lowers it.
        /// </summary>
        public static int FULLSCREENMULTIPLIER = 2;
        /// <summary>
        /// Row index into COLORS, so the valid values are 0 to 5. Row 0 is the one already loaded
        /// into the four palette fields.
        /// </summary>
        public static int SCREENCOLOR = 0;
        /// <summary>
        /// 1/64 second, which is 0.015625. Level, camera, waits, overlays, media and dialogs are
        /// always advanced by this fixed amount, not by the real elapsed time.
        /// </summary>
        public static float TICK = 1f / 64;
        /// <summary>
        /// Incremented once per Update call, even on calls whose tick block is skipped. The map
        /// branches use it to time the phone sound.
        /// </summary>
        public static int PLAYTIME = 0;
        public static bool FULLSCREEN = false;
        public static bool USENUMPAD = false;
        public static bool STEAMMODE;
        public static bool DEMOMODE;
        public static int GAMESTARTDATE = 1094400;
        public static int GAMESTARTCURRENCY = 1000;
        public static int GAMESTARTPOPULARITY = 500;
        public static Language LANGUAGE = Language.English;

        /// <summary>
        /// Six palettes of four colors each. Each row supplies, in order, the values assigned to
        /// LIGHTER, LIGHT, DARK and DARKER, and any index outside 0–5 throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static Color[][] COLORS ={
                                            new Color[] { new Color(224, 240, 192),
                                                            new Color(160, 176, 96),
                                                            new Color(112, 128, 32),
                                                            new Color(48, 64, 0)
                                                        },
                                            new Color[] { new Color(192, 224, 240),
                                                            new Color(96, 160, 176),
                                                            new Color(32, 112, 128),
                                                            new Color(0, 48, 64)
                                                        },
                                            new Color[] { new Color(240, 0, 0),
                                                            new Color(144, 0, 0),
                                                            new Color(96, 0, 0),
                                                            new Color(32, 0, 0)
                                                        },
                                            new Color[] { new Color(208, 208, 208),
                                                            new Color(144, 144, 144),
                                                            new Color(96, 96, 96),
                                                            new Color(32, 32, 32)
                                                        },
                                            new Color[] { new Color(240, 176, 80),
                                                            new Color(208, 112, 16),
                                                            new Color(176, 80, 0),
                                                            new Color(32, 16, 0)
                                                        },
                                            new Color[] { new Color(224, 224, 240),
                                                            new Color(16, 80, 16),
                                                            new Color(112, 0, 16),
                                                            new Color(16, 16, 48)
                                                        }
                                        };

        /// <summary>
        /// Color is a struct, so handlers that were given one of these values keep their own copy.
        /// For that reason every palette change also calls SetTransition and SetBackgroundColor
        /// again.
        /// </summary>
        public static Color LIGHTER = COLORS[0][0];
        public static Color LIGHT = COLORS[0][1];
        public static Color DARK = COLORS[0][2];
        public static Color DARKER = COLORS[0][3];

        // internal things
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        private static GameMode mode;
        Level level;
        /// <summary>
        /// Set only by Pause and Unpause. While true, mission input and the level, camera and wait
        /// updates stop, but overlays, media and dialogs keep updating.
        /// </summary>
        private static bool paused = false;
        /// <summary>
        /// Once set, Exit is called near the end of the same Update. Nothing shown resets it.
        /// </summary>
        private static bool quit = false;
        /// <summary>
        /// Overlay index of the controls image opened by Pause, or -1 when no such image is shown.
        /// </summary>
        private static int pausecontrols = -1;
        /// <summary>
        /// These public flags are set by other code. ShowWinMessage, ShowLoseMessage and
        /// ShowTutorialSuggestion pick the map branches in Update, and the lose branch sets
        /// GameOver.
        /// </summary>
        public static bool BossVacuumOn = false;
        public static bool ShowWinMessage = false;
        public static bool ShowLoseMessage = false;
        public static bool ShowTutorialSuggestion = false;
        public static bool GameOver = false;

        // requests
        private static bool levelrequested = false;
        private static string requestedlevelname;
        private static Point requestedlevelposition;
        /// <summary>
        /// Shared by the level and mission load sequences. A finished sequence leaves it non-null
        /// with TimeUp true, which is why each Request call resets it to null so the next sequence
        /// starts at its first stage.
        /// </summary>
        private static Waiter loadwaiter;
        private static bool missionrequested = false;
        private static int[] requestedmoons;
        private static int[] requestedpizzas;
        private static int requestedvehicle;
        private static bool abortrequested = false;
        private static bool colorrequested = false;
        private static int requestedcolor;
        /// <summary>
        /// Set when a color change pauses a running tutorial. The last stage of ProcessLevelRequest
        /// restarts the tutorial and clears this flag.
        /// </summary>
        private static bool tutorialpausedforcolor = false;
        private static bool resolutionrequested = false;
        private static int requestedresolution;

        // input
        private static PlayerIndex controller = PlayerIndex.One;

        // loading
        public static bool LoadingFile = false;

        // modes
        public enum GameMode { MindlessFun, Fun, ChallengingFun }
        public static GameMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        /// <summary>
        /// Read-only from outside; only Pause and Unpause change the value.
        /// </summary>
        public static bool IsPaused
        {
            get { return paused; }
        }

        // actions
        public static void Pause()
        {
            // The header is 128 wide and centred, with its top-left at (136, 44) for a 400×240
            // screen. That puts it 20 pixels above the menu at (136, 64).
            DialogBox head = new DialogBox("PAUSED", new Point(SCREENWIDTH / 2 - 64, SCREENHEIGHT / 2 - 56 - 20), new Point(128, 16));
            head.SetJustification(DialogBox.Justification.Centered);
            head.ShowBackground = false;
            head.SetFont(DialogHandler.OutlinedFont);
            // The index returned here is written into the menu's item strings below, so those
            // items carry a reference to this header box.
            int headindex = DialogHandler.OpenDialog(head);
            Menu con = new Menu(new string[] { "Return to Mission", "Quit Mission" },
                                new string[] { "u:0|c:" + headindex + "|c:0", "l:0|u:0|c:" + headindex + "|c:0" },
                                Menu.Layout.Vertical,
                                new Point(SCREENWIDTH / 2 - 64, SCREENHEIGHT / 2 - 56),
                                new Point(128, 64));
            con.ShowBackground = false;
            con.SetJustification(DialogBox.Justification.Centered);
            DialogHandler.OpenMenu(con);
            // The gamepad picture is used only when a gamepad is active with its default mapping.
            // Otherwise USENUMPAD chooses between the numpad and basic pictures, placed at x =
            // 144, y = 112.
            Image m = new Image(Loader.LoadTexture(InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? "ControlsGamepad" : (USENUMPAD ? "ControlsNumpad" : "ControlsBasic")), SCREENWIDTH / 2 - 56, 112);
            // The index is kept so that Unpause can remove exactly this image.
            pausecontrols = Overlay.AddImage(m);
            paused = true;
            MediaHandler.SongPause();
            MediaHandler.SoundPlay("Pause");
        }
        public static void Unpause()
        {
            // Removes the controls image that Pause added, then resets the index to the "none"
            // value of -1.
            Overlay.RemoveOverlay(pausecontrols);
            pausecontrols = -1;
            paused = false;
            MediaHandler.SongResume();
        }
        public static void Quit()
        {
            // Only sets a flag. Exit happens later in the same Update, after input, screen and
            // quit handling.
            quit = true;
        }
        public static void AbortMission()
        {
            // Deferred: Update calls ProcessMissionAbort only when no color, resolution, level or
            // mission request is pending.
            abortrequested = true;
        }

        // requests
        public static void RequestLevelLoad(string levelname, int posx, int posy)
        {
            // Clearing loadwaiter makes ProcessLevelRequest begin with the transition-out stage,
            // even if an earlier load left a finished Waiter behind.
            levelrequested = true;
            requestedlevelname = levelname;
            requestedlevelposition = new Point(posx, posy);
            loadwaiter = null;
        }
        public static void RequestLevelLoad(string levelname)
        {
            // Loads the level with the camera destination at (0, 0).
            RequestLevelLoad(levelname, 0, 0);
        }
        public static void RequestMissionStart(int[] moons, int[] pizzas, int vehicle)
        {
            missionrequested = true;
            // The arrays are stored by reference and read when the mission is built. After that,
            // ProcessMissionRequest sets both fields back to null.
            requestedmoons = moons;
            requestedpizzas = pizzas;
            requestedvehicle = vehicle;
            loadwaiter = null;
        }

        // constructor
        public TheGame()
        {
            // Created in the constructor so that the graphics device exists by the time Initialize
            // and LoadContent run.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        // game methods
        protected override void Initialize()
        {
            if (SteamHandler.Initialize())
            {
                SteamHandler.IsLoggedIn.ToString();
            }
            // Default keys and buttons are set here, before LoadContent calls
            // FileHandler.LoadConfig.
            InputHandler.SetDefaultKeys();
            InputHandler.SetDefaultButtons();
            // Must exist before LoadContent loads the "Title" level into it; Update and Draw also
            // use it on every call.
            level = new Level();
            // The camera works in logical 400×240 coordinates. Scaling to the window happens only
            // in Draw.
            Camera.SetViewport(0, 0, SCREENWIDTH, SCREENHEIGHT);
            MediaHandler.SoundVolume = 0.3f;
            MediaHandler.MusicVolume = 0.4f;
            base.Initialize();
        }
        protected override void LoadContent()
        {
            // Loader needs both the content manager and the graphics device before any
            // Loader.LoadTexture call, the first of which is on the transition line below.
            Loader.SetContentManager(Content);
            Loader.SetGraphicsDevice(GraphicsDevice);

            // fonts and such
            LocalizationHandler.LoadBasicPhrases();
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // The transition color is taken from LIGHTER at this moment. It has to be set again
            // after any palette change, which is why the same call appears later.
            Overlay.SetTransition(Transition.TransitionStyle.Swipe, Loader.LoadTexture("Pixel"), LIGHTER, 64, 64);
            DialogHandler.SetTextColor(0);
            // Each font index from 0 to 4 gets a plain asset with false and its outlined "O" asset
            // with true.
            DialogHandler.SetFont(Content.Load<SpriteFont>("Font"), 0, false);
            DialogHandler.SetFont(Content.Load<SpriteFont>("FontO"), 0, true);
            DialogHandler.SetFont(Content.Load<SpriteFont>("CRFont"), 1, false);
            DialogHandler.SetFont(Content.Load<SpriteFont>("CRFontO"), 1, true);
            DialogHandler.SetFont(Content.Load<SpriteFont>("VBFont"), 2, false);
            DialogHandler.SetFont(Content.Load<SpriteFont>("VBFontO"), 2, true);
            DialogHandler.SetFont(Content.Load<SpriteFont>("MCFont"), 3, false);
            DialogHandler.SetFont(Content.Load<SpriteFont>("MCFontO"), 3, true);
            DialogHandler.SetFont(Content.Load<SpriteFont>("PSFont"), 4, false);
            DialogHandler.SetFont(Content.Load<SpriteFont>("PSFontO"), 4, true);
            DialogHandler.SetDisabledFont(Content.Load<SpriteFont>("FontW"));
            // Only index 0 gets a plain small font. Indexes 1 to 4 get only an outlined small
            // font.
            DialogHandler.SetSmallFont(Content.Load<SpriteFont>("FontSmall"), 0, false);
            DialogHandler.SetSmallFont(Content.Load<SpriteFont>("FontSmallO"), 0, true);
            DialogHandler.SetSmallFont(Content.Load<SpriteFont>("CRFontSmallO"), 1, true);
            DialogHandler.SetSmallFont(Content.Load<SpriteFont>("VBFontSmallO"), 2, true);
            DialogHandler.SetSmallFont(Content.Load<SpriteFont>("MCFontSmallO"), 3, true);
            DialogHandler.SetSmallFont(Content.Load<SpriteFont>("PSFontSmallO"), 4, true);
            DialogHandler.SetBorder(Loader.LoadTexture("Border"));
            DialogHandler.SetDefaultBackground(Loader.LoadTexture("Dialog"), 8, 8);
            DialogHandler.SetBubble(Loader.LoadTexture("Bubble"));
            DialogHandler.SetBackgroundColor(LIGHTER);
            DialogHandler.SetDefaultCursor(Loader.LoadTexture("Cursor"), 8, 8);
            DialogHandler.SetTextSpeed(64);

            // other useful texture
            Displayable.SetPixel(Content.Load<Texture2D>("Pixel"));

            // media
            MediaHandler.LoadSong("SaveSpaceForPizz", Content.Load<SoundEffect>("SaveSpaceForPizza"));
            // Sounds are registered under the names that SoundPlay uses later, such as "Pause" in
            // Pause and "Phone" in the map branches of Update.
            MediaHandler.LoadSound("Select", Content.Load<SoundEffect>("Select"));
            MediaHandler.LoadSound("Accept", Content.Load<SoundEffect>("Accept"));
            MediaHandler.LoadSound("Deny", Content.Load<SoundEffect>("Deny"));
            MediaHandler.LoadSound("Collide", Content.Load<SoundEffect>("Collide"));
            MediaHandler.LoadSound("PizzaLaunch", Content.Load<SoundEffect>("PizzaLaunch"));
            MediaHandler.LoadSound("CutOff", Content.Load<SoundEffect>("CutOff"));
            MediaHandler.LoadSound("Cool", Content.Load<SoundEffect>("Cool"));
            MediaHandler.LoadSound("Delivered", Content.Load<SoundEffect>("Delivered"));
            MediaHandler.LoadSound("Pause", Content.Load<SoundEffect>("Pause"));
            MediaHandler.LoadSound("Equip", Content.Load<SoundEffect>("Equip"));
            MediaHandler.LoadSound("Bomb", Content.Load<SoundEffect>("Bomb"));
            MediaHandler.LoadSound("Shield", Content.Load<SoundEffect>("Shield"));
            MediaHandler.LoadSound("StarBomba", Content.Load<SoundEffect>("StarBomba"));
            MediaHandler.LoadSound("Sparkler", Content.Load<SoundEffect>("Sparkler"));
            MediaHandler.LoadSound("Startup", Content.Load<SoundEffect>("Startup"));
            MediaHandler.LoadSound("Beamer", Content.Load<SoundEffect>("Beamer"));
            MediaHandler.LoadSound("Charging", Content.Load<SoundEffect>("Charging"));
            MediaHandler.LoadSound("LaserGatling", Content.Load<SoundEffect>("LaserGatling"));
            MediaHandler.LoadSound("Multitap", Content.Load<SoundEffect>("Multitap"));
            MediaHandler.LoadSound("SHC", Content.Load<SoundEffect>("SHC"));
            MediaHandler.LoadSound("Zapper", Content.Load<SoundEffect>("Zapper"));
            MediaHandler.LoadSound("Police", Content.Load<SoundEffect>("Police"));
            MediaHandler.LoadSound("CannonFire", Content.Load<SoundEffect>("CannonFire"));
            MediaHandler.LoadSound("MissileLaunch", Content.Load<SoundEffect>("MissileLaunch"));
            MediaHandler.LoadSound("MissileExplosion", Content.Load<SoundEffect>("MissileExplosion"));
            MediaHandler.LoadSound("NoDamage", Content.Load<SoundEffect>("NoDamage"));
            MediaHandler.LoadSound("Warning", Content.Load<SoundEffect>("Warning"));
            MediaHandler.LoadSound("PIZZARIAN", Content.Load<SoundEffect>("PIZZARIAN"));
            MediaHandler.LoadSound("TheJeddy", Content.Load<SoundEffect>("TheJeddy"));
            MediaHandler.LoadSound("Phone", Content.Load<SoundEffect>("Phone"));
            MediaHandler.LoadSound("Vacuum", Content.Load<SoundEffect>("Vacuum"));

            // config
            SCREENCOLOR = 1; // this will change the name of the "Config" color on the title screen
            // SCREENCOLOR is set to 1 just before this load. So unless the config sets it to 0,
            // the palette block below runs with the color the config leaves there, or with row 1.
            FileHandler.LoadConfig(true);

            // screen startup
            DISPLAYWIDTH = graphics.GraphicsDevice.Adapter.CurrentDisplayMode.Width;
            DISPLAYHEIGHT = graphics.GraphicsDevice.Adapter.CurrentDisplayMode.Height;
            // Raises the multiplier while one more step still fits strictly inside the display.
            // For 1920×1080, from 2 it goes to 3 (1200×720) and 4 (1600×960), then stops because
            // 2000 is not less than 1920. For 2560×1440 it stops at 5, because 1440 is not less
            // than 1440.
            while (SCREENWIDTH * (FULLSCREENMULTIPLIER + 1) < DISPLAYWIDTH && SCREENHEIGHT * (FULLSCREENMULTIPLIER + 1) < DISPLAYHEIGHT)
            {
                FULLSCREENMULTIPLIER++;
            }
            // Fullscreen sizes the back buffer with FULLSCREENMULTIPLIER, and windowed mode with
            // SCREENMULTIPLIER. With the default of 2 the window is 800×480.
            if (FULLSCREEN)
            {
                graphics.IsFullScreen = FULLSCREEN;
                graphics.PreferredBackBufferWidth = SCREENWIDTH * FULLSCREENMULTIPLIER;
                graphics.PreferredBackBufferHeight = SCREENHEIGHT * FULLSCREENMULTIPLIER;
            }
            else
            {
                graphics.PreferredBackBufferWidth = SCREENWIDTH * SCREENMULTIPLIER;
                graphics.PreferredBackBufferHeight = SCREENHEIGHT * SCREENMULTIPLIER;
            }
            graphics.ApplyChanges();

            // if color was saved in config
            if (SCREENCOLOR != 0)
            {
                LIGHTER = COLORS[SCREENCOLOR][0];
                LIGHT = COLORS[SCREENCOLOR][1];
                DARK = COLORS[SCREENCOLOR][2];
                DARKER = COLORS[SCREENCOLOR][3];
                Loader.ChangeColors(SCREENCOLOR);
                Overlay.SetTransition(Transition.TransitionStyle.Swipe, Loader.LoadTexture("Pixel"), LIGHTER, 64, 64);
                DialogHandler.SetBackgroundColor(LIGHTER);
                DialogHandler.SetTextColor(SCREENCOLOR);
            }

            // load initial game file
            if (!level.Load("Title"))
            {
                DialogHandler.OpenFileErrorMessage(LocalizationHandler.GetPhrase("dataerror"));
            }
        }
        protected override void UnloadContent()
        {
            MediaHandler.Unload();
            SteamHandler.ShutDown();
        }
        protected override void Update(GameTime gameTime)
        {
            // update input handler
            if (!InputHandler.IsCheckingInput || !InputHandler.UsingGamepad)
            {
                InputHandler.update(Keyboard.GetState());
            }
            // Gamepads are polled unless input capture is waiting on the keyboard.
            if (!InputHandler.IsCheckingInput || InputHandler.UsingGamepad)
            {
                // check for any connected gamepads, existing or new
                bool connectedgamepad = false;
                // Visits PlayerIndex One to Four, and every connected pad feeds InputHandler in
                // that order.
                for (PlayerIndex i = 0; i <= PlayerIndex.Four; i++)
                {
                    // if a gamepad is connected
                    if (GamePad.GetState(i).IsConnected)
                    {
                        connectedgamepad = true;
                        // if switching to gamepad
                        if (InputHandler.IsCheckingInput)
                        {
                            // if pressing any button proceeds, force proceed
                            if (InputHandler.CheckForInput(GamePad.GetState(i)))
                            {
                                DialogHandler.Proceed();
                            }
                        }
                        // otherwise, user is already using it
                        else
                        {
                            InputHandler.update(GamePad.GetState(i));
                        }
                    }
                }
                // if last gamepad was disconnected
                if (InputHandler.UsingGamepad && !connectedgamepad)
                {
                    // switch to using keyboard
                    InputHandler.LostGamepad();
                    // open cool message
                    Text coolmessage = new Text(DialogHandler.OutlinedFont, LocalizationHandler.GetPhrase("lostgamepad"), SCREENWIDTH - (int)DialogHandler.OutlinedFont.MeasureString(LocalizationHandler.GetPhrase("lostgamepad")).X + 32, 4, Color.White);
                    coolmessage.ApplyEffect(Text.TextEffect.Cool, 1);
                    Overlay.AddText(coolmessage);

                }
            }
            // Game logic runs only on calls whose elapsed time is at least TICK, and then it
            // advances by exactly TICK. A 1/60-second frame (about 0.0167 s) passes and advances
            // the world by 0.015625 s.
            if (gameTime.ElapsedGameTime.TotalSeconds >= TICK)
            {
				// skip the showing tutorial message on action
				if (InputHandler.ActPressed && DialogHandler.TutorialShowing)
				{
					DialogHandler.TutorialSkip();
				}
                // only do stuff inside a mission if no dialog or overlay or transition is present
                if (level.CurrentMission != null && !IsPaused && !DialogHandler.TutorialIsPaused && !level.CurrentMission.IsWaiting)
                {
                    // pause stuff
                    if (InputHandler.BackPressed || InputHandler.StartPressed) { Pause(); }

                    // switch current mission item
                    if (InputHandler.LPressed) { level.Player.ChangeVehicleItem(-1); }
                    if (InputHandler.RPressed) { level.Player.ChangeVehicleItem(1); }

                    // do main mission item action
                    if (InputHandler.ActPressed) { level.Player.TriggerDown(); }
                    if (InputHandler.ActReleased) { level.Player.TriggerUp(); }

                    // launch power
                    if (InputHandler.JumpPressed) { level.Player.LaunchItem(); }

                    // do vehicle/player thrust stuff
                    int xdirection = 0;
                    int ydirection = 0;
                    if (InputHandler.UpDown) { ydirection = -1; }
                    if (InputHandler.DownDown) { ydirection = 1; }
                    if (InputHandler.LeftDown) { xdirection = -1; }
                    if (InputHandler.RightDown) { xdirection = 1; }
                    // The thrust scale is 1.25 + (Acceleration − 50) / 100. An Acceleration of 50
                    // gives 1.25, 150 gives 2.25 and 0 gives 0.75. Diagonals apply the full scale
                    // on both axes.
                    level.Player.Force(xdirection * (1.25f + ((level.Player.Acceleration - 50) / 100f)), ydirection * (1.25f + ((level.Player.Acceleration - 50) / 100f)));
                }
                else if (ShowWinMessage && level.Name == "Map")
                {
                    // Waits until the screen is neither transitioned out nor in the middle of a
                    // transition.
                    if (!Overlay.TransitionedOut && !Overlay.IsTransitioning)
                    {
                        // The phone sound plays on each call where PLAYTIME is a multiple of 64.
                        if (PLAYTIME % 64 == 0)
                        {
                            MediaHandler.SoundPlay("Phone");
                        }
                        if (InputHandler.BackPressed || InputHandler.StartPressed)
                        {
                            // The flag is cleared before the dialog opens, so the following ticks
                            // reach the generic DialogOpen branch that advances the message.
                            ShowWinMessage = false;
                            DialogBox db2 = new DialogBox(new string[] { LocalizationHandler.GetPhrase("bigpizza01"),
                                                                         LocalizationHandler.GetPhrase("bigpizza02"),
                                                                         LocalizationHandler.GetPhrase("bigpizza03"),
                                                                         LocalizationHandler.GetPhrase("bigpizza04")
                                                                       },
                                                                       new Point(SCREENWIDTH / 4 - 10, 32), new Point(SCREENWIDTH / 2+20, SCREENHEIGHT / 4));
                            DialogHandler.OpenDialog(db2);
                        }
                    }
                }
				else if (ShowLoseMessage && level.Name == "Map")
				{
					if (!Overlay.TransitionedOut && !Overlay.IsTransitioning)
					{
                        if (PLAYTIME % 64 == 0)
                        {
                            MediaHandler.SoundPlay("Phone");
                        }
						if (InputHandler.BackPressed || InputHandler.StartPressed)
						{
							// Unlike the win branch, this first closes every dialog and clears the
							// overlays, and it then sets GameOver after opening the five-page
							// message.
							DialogHandler.CloseAll();
							Overlay.Clear();
							ShowLoseMessage = false;
							DialogBox db2 = new DialogBox(new string[] { LocalizationHandler.GetPhrase("gameover01"),
																		 LocalizationHandler.GetPhrase("gameover02"),
																		 LocalizationHandler.GetPhrase("gameover03"),
																		 LocalizationHandler.GetPhrase("gameover04"),
																		 LocalizationHandler.GetPhrase("gameover05")
																	   },
																	   new Point(SCREENWIDTH / 4 - 10, 32), new Point(SCREENWIDTH / 2 + 20, SCREENHEIGHT / 4));
							DialogHandler.OpenDialog(db2);
							GameOver = true;
						}
					}
				}
                else if (ShowTutorialSuggestion && level.Name == "Map")
                {
                    // if there are more than 3 choice, it's the color menu, so let user change colors
                    bool menuok = true;
                    // If the current dialog is a menu with more than three items, menuok becomes
                    // false, so the yes/no handling below skips it.
                    if (DialogHandler.DialogOpen && DialogHandler.CurrentIsMenu)
                    {
                        Menu tempmenu = (Menu)DialogHandler.CurrentDialog;
                        if (tempmenu.ItemCount > 3)
                        {
                            menuok = false;
                        }
                    }
                    // if dialog is open or if a tutorial is open or a menu is blocking (choices are more than just yes and no)
                    if (DialogHandler.DialogOpen && menuok)
                    {
                        // if a menu is open
                        if (DialogHandler.CurrentIsMenu)
                        {
                            // select or cancel
                            if (InputHandler.AcceptPressed) { DialogHandler.Proceed(); }
                            // change selection
                            if (InputHandler.UpPressed || (InputHandler.UpDownTime > 12 && InputHandler.UpDownTime % 4 == 0)) { DialogHandler.MenuChangeSelect(Direction.Up); }
                            if (InputHandler.DownPressed || (InputHandler.DownDownTime > 12 && InputHandler.DownDownTime % 4 == 0)) { DialogHandler.MenuChangeSelect(Direction.Down); }
                            if (InputHandler.LeftPressed || (InputHandler.LeftDownTime > 12 && InputHandler.LeftDownTime % 4 == 0)) { DialogHandler.MenuChangeSelect(Direction.Left); }
                            if (InputHandler.RightPressed || (InputHandler.RightDownTime > 12 && InputHandler.RightDownTime % 4 == 0)) { DialogHandler.MenuChangeSelect(Direction.Right); }
                        }
                        else
                        {
                            // if not printing, and it's the last page of a single-page dialog
                            if (!DialogHandler.CurrentDialog.IsPrinting && DialogHandler.CurrentDialog.PageCount == 1 && DialogHandler.CurrentDialog.PageNumber == 1)
                            {
                                ShowTutorialSuggestion = false;
                            }
                            // if not printing, and it's the last page of a 3-page dialog
                            else if (!DialogHandler.CurrentDialog.IsPrinting && DialogHandler.CurrentDialog.PageCount == 3 && DialogHandler.CurrentDialog.PageNumber == 3)
                            {
                                string message = LocalizationHandler.GetPhrase("suggesttutorial04") + "^" + LocalizationHandler.GetPhrase("suggesttutorial05");
                                Menu tempmenu = new Menu(new string[] { LocalizationHandler.GetPhrase("yes"), LocalizationHandler.GetPhrase("no") }, new string[] { "0:0|c:-2", "c:-2|d:" + message }, Menu.Layout.Horizontal, new Point(SCREENWIDTH / 2, SCREENHEIGHT / 3 + 12), new Point(128, 32));
                                DialogHandler.OpenMenu(tempmenu);
                            }
                            // just advance
                            else
                            {
                                if (InputHandler.AcceptPressed) { DialogHandler.Proceed(); }
                            }
                        }
                    }
                    // open it otherwise
                    else if (!Overlay.TransitionedOut && !Overlay.IsTransitioning)
                    {
                        if (PLAYTIME % 64 == 0)
                        {
                            MediaHandler.SoundPlay("Phone");
                        }
                        if (InputHandler.BackPressed || InputHandler.StartPressed)
                        {
                            DialogBox db2 = new DialogBox(new string[] { LocalizationHandler.GetPhrase("suggesttutorial01"),
                                                                         LocalizationHandler.GetPhrase("suggesttutorial02"),
                                                                         LocalizationHandler.GetPhrase("suggesttutorial03")
                                                                       },
                                                                       new Point(SCREENWIDTH / 4 - 10, 32), new Point(SCREENWIDTH / 2 + 20, SCREENHEIGHT / 3));
                            DialogHandler.OpenDialog(db2);
                        }
                    }
                }
                else if (DialogHandler.DialogOpen)
                {
                    // While the level is tallying, only menus take input here, so a plain dialog
                    // is not advanced by Accept during a tally.
                    if (level == null || DialogHandler.CurrentIsMenu || !level.IsTallying)
                    {
                        // select or cancel
                        if (InputHandler.AcceptPressed) { DialogHandler.Proceed(); }
                        // change selection
                        if (InputHandler.UpPressed || (InputHandler.UpDownTime > 12 && InputHandler.UpDownTime % 4 == 0)) { DialogHandler.MenuChangeSelect(Direction.Up); }
                        if (InputHandler.DownPressed || (InputHandler.DownDownTime > 12 && InputHandler.DownDownTime % 4 == 0)) { DialogHandler.MenuChangeSelect(Direction.Down); }
                        if (InputHandler.LeftPressed || (InputHandler.LeftDownTime > 12 && InputHandler.LeftDownTime % 4 == 0)) { DialogHandler.MenuChangeSelect(Direction.Left); }
                        if (InputHandler.RightPressed || (InputHandler.RightDownTime > 12 && InputHandler.RightDownTime % 4 == 0)) { DialogHandler.MenuChangeSelect(Direction.Right); }
                        // Back closes the current dialog only in this generic branch. The map
                        // branches use Back to open their messages instead.
                        if (InputHandler.BackPressed) { DialogHandler.CloseDialog(); }
                    }
                }
                // These updates stop while the game or the tutorial is paused. Overlay, media and
                // dialog updates below still run, so menus and transitions keep animating.
                if (!IsPaused && !DialogHandler.TutorialIsPaused)
                {
                    level.update(TICK);
                    Camera.update(TICK);
                    WaitHandler.update(TICK);
                }
                Overlay.update(TICK);
                MediaHandler.update(TICK);
                DialogHandler.update(TICK);
            }

            // forced quit
            if (InputHandler.SuperQuit) { Quit(); }

            // handling fullscreen without breaking
            try
            {
                // The fullscreen state is synced from the FULLSCREEN flag on every call. The
                // viewport is then rebuilt at origin (0, 0) with the current multiplier.
                if (FULLSCREEN != graphics.IsFullScreen)
                {
                    graphics.IsFullScreen = FULLSCREEN;
                    graphics.ApplyChanges();
                }
                GraphicsDevice.Viewport = new Viewport()
                {
                    Width = SCREENWIDTH * (FULLSCREEN ? FULLSCREENMULTIPLIER : SCREENMULTIPLIER),
                    Height = SCREENHEIGHT * (FULLSCREEN ? FULLSCREENMULTIPLIER : SCREENMULTIPLIER)
                };
            }
            catch
            {
                // When the change throws and the window scale is above 1, the game falls back to a
                // smaller window and leaves fullscreen. For example, 3 becomes 2 and the back
                // buffer becomes 800×480. At a multiplier of 1, the exception is swallowed and
                // nothing changes.
                if (SCREENMULTIPLIER > 1)
                {
                    SCREENMULTIPLIER -= 1;
                    GraphicsDevice.Viewport = new Viewport()
                    {
                        Width = SCREENWIDTH * SCREENMULTIPLIER,
                        Height = SCREENHEIGHT * SCREENMULTIPLIER
                    };
                    if (graphics.IsFullScreen)
                    {
                        graphics.IsFullScreen = false;
                    }
                    graphics.PreferredBackBufferWidth = SCREENWIDTH * SCREENMULTIPLIER;
                    graphics.PreferredBackBufferHeight = SCREENHEIGHT * SCREENMULTIPLIER;
                    graphics.ApplyChanges();
                    // open message box
                    DialogHandler.OpenScreenErrorMessage(LocalizationHandler.GetPhrase("resolutionerror"));
                }
            }

            // quit anyway
            if (quit) { Exit(); }

            // iterate playtime
            PLAYTIME++;

            // handle requests
            if (colorrequested)
            {
                ProcessColorRequest();
            }
            else if (resolutionrequested)
            {
                ProcessResolutionRequest();
            }
            else if (levelrequested)
            {
                ProcessLevelRequest();
            }
            else if (missionrequested)
            {
                ProcessMissionRequest();
            }
            else if (abortrequested)
            {
                ProcessMissionAbort();
            }

            // update steam stuff
            if (!SteamHandler.AreStatsReady)
            {
                SteamHandler.CheckIfStatsAreReady();
            }
            else if (SteamHandler.IsProcessing)
            {
                SteamHandler.ProcessRequests();
            }

            // done with update
            base.Update(gameTime);
        }
        protected override void Draw(GameTime gameTime)
        {
            // The background is cleared to DARKER. The scale matrix lets all drawing use 400×240
            // logical coordinates, and point sampling keeps the scaled pixels sharp.
            GraphicsDevice.Clear(DARKER);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(FULLSCREEN ? FULLSCREENMULTIPLIER : SCREENMULTIPLIER));
            // main
            level.draw(spriteBatch);
            // overlays
            Overlay.draw(spriteBatch);
            // dialogs
            DialogHandler.draw(spriteBatch);
            // level xp and such
            if (Overlay.TransitionedOut && !Overlay.IsTransitioning && level.IsTallying)
            {
                spriteBatch.DrawString(DialogHandler.SmallOutlinedFont, "EXP", new Vector2(SCREENWIDTH / 2 - 82, SCREENHEIGHT - 24), Color.White);
                spriteBatch.Draw(Displayable.Pixel, new Rectangle(SCREENWIDTH / 2 - 64, SCREENHEIGHT - 23, 130, 7), DARK);
                // The bar is a 130×7 frame in DARK with a 1-pixel border, and the fill is 128 ×
                // EXPRemaining / EXPRequired pixels wide. For example, 30 of 60 gives 64 pixels.
                spriteBatch.Draw(Displayable.Pixel, new Rectangle(SCREENWIDTH / 2 - 63, SCREENHEIGHT - 22, (int)(128f * DataStore.EXPRemaining / DataStore.EXPRequired), 5), LIGHT);
            }
            // done drawing
            spriteBatch.End();
            base.Draw(gameTime);
        }

        // private ticks
        private void ProcessLevelRequest()
        {
            // start transition if needed
            if (!Overlay.TransitionedOut && !Overlay.IsTransitioning)
            {
                // if on mission, return to port if not yet completed
                if (level.CurrentMission != null && !level.CurrentMission.IsComplete)
                {
                    level.ReturnPlayerToColony();
                }
                // hide cursor if currently showing (so it doesn't stay until the next dialog is open)
                if (DialogHandler.TutorialMode)
                {
                    DialogHandler.TutorialHideCursor();
                }
                Overlay.Clear();
                Overlay.TransitionOut();
            }
            // if transition is out but wait is not set, set wait timer
            else if (Overlay.TransitionedOut && loadwaiter == null)
            {
                MediaHandler.LoadSong("ShipShopBeat", Content.Load<SoundEffect>("ShipShopBeat"));
                Camera.SetDestination(requestedlevelposition);
                DataStore.ClearActors();
                if (DialogHandler.Chatter != null) { DialogHandler.Chatter.Close(); }
                level.Load(requestedlevelname);
                // The position and name are reset once used. The next RequestLevelLoad supplies
                // new values.
                requestedlevelposition = Point.Zero;
                requestedlevelname = "";
                loadwaiter = new Waiter(32);
            }
            // finally, after wait, end transition
            else if (loadwaiter != null && (!loadwaiter.TimeUp))
            {
                loadwaiter.Tick();
            }
            else if (loadwaiter != null && loadwaiter.TimeUp)
            {
                // Stage 4 clears the request and transitions back in. It restarts a tutorial
                // paused by a color change and unloads the two mission songs loaded by
                // ProcessMissionRequest.
                levelrequested = false;
                Overlay.TransitionIn();
                // if tutorial was down for color
                if (tutorialpausedforcolor)
                {
                    DialogHandler.TutorialStart();
                    tutorialpausedforcolor = false;
                }
                MediaHandler.UnloadSong("Deliverance");
                MediaHandler.UnloadSong("IdHitIt");
                LoadingFile = false;
            }
        }
        private void ProcessMissionRequest()
        {
            // start transition if needed
            if (!Overlay.TransitionedOut && !Overlay.IsTransitioning && loadwaiter == null)
            {
                MediaHandler.LoadSong("Deliverance", Content.Load<SoundEffect>("Deliverance"));
                MediaHandler.LoadSong("IdHitIt", Content.Load<SoundEffect>("IdHitIt"));
                DataStore.ClearActors();
                Overlay.Clear();
                Overlay.TransitionOut();
            }
            // once transition is out, load
            else if (Overlay.TransitionedOut && loadwaiter == null)
            {
                // The mission is built from the stored moons and pizzas plus the player's current
                // currency from DataStore.
                Mission m = new Mission(requestedmoons, requestedpizzas, DataStore.GetPlayerCurrency());
                // The player starts just off the left edge, at (-32, 104) on a 240-high screen.
                Actor a = new Actor(0, "Player", new Point(-32, SCREENHEIGHT / 2 - 16), true);
                // If the player file fails to load, an error message opens and the setup still
                // continues.
                if (!a.Load())
                {
                    DialogHandler.OpenFileErrorMessage("There was an error loading the player file. If this error persists, you may need to reinstall the game.");
                }
                level.SetPlayer(a);
                a.SetParent(level);
                Vehicle v = DataStore.GetVehicleByID(requestedvehicle);
                a.SetVehicle(v);
                a.OrientHorizontal();
                a.EnginesOn();
                a.UseCameraSpace();
                string hearts = "";
                // The HP glyph is repeated once per point of current durability, so a durability
                // of 3 shows three glyphs.
                for (int i = 0; i < a.Vehicle.CurrentDurability; i++) { hearts += DialogHandler.HP; }
                Text hp = new Text(DialogHandler.SmallOutlinedFont, hearts, SCREENWIDTH - 46, SCREENHEIGHT - 53, Color.White);
                // The overlay indices for the HP text, the item image and the LEFT text are stored
                // on the actor under keys 49, 50 and 51, and bay item names under 52 + slot.
                a.SetValue(49, Overlay.AddText(hp));
                // Bay slot 0 becomes the selected item, and it must hold an item because its
                // overlay image is requested with no null check.
                v.CurrentBayItem = 0;
                Image weapon = v.BayItems[v.CurrentBayItem].GetImageOverlay();
                weapon.ShowBorder = true;
                weapon.SetBackgroundColor(LIGHTER);
                a.SetValue(50, Overlay.AddImage(weapon));
                Overlay.AddHUD(m);
                a.SetValue(51, Overlay.AddText(DialogHandler.LEFT, SCREENWIDTH - 54, SCREENHEIGHT - 42, DARK));
                // Names are right-aligned to x = 346 and start at y = 198, with 6 pixels per slot.
                // Only slots holding an item with an ItemID above 0 get a name.
                for (int i = 0; i < v.BayItems.Length; i++)
                {
                    if (v.BayItems[i] != null && v.BayItems[i].ItemID > 0)
                    {
                        a.SetValue(52+i, Overlay.AddText(v.BayItems[i].Name, SCREENWIDTH - 54 - (int)DialogHandler.SmallFont.MeasureString(v.BayItems[i].Name).X, SCREENHEIGHT - 42 + (i * 6), DARK));
                    }
                }
                level.SetMission(m);
                // Traffic is generated from the mission's transit distance and the player's
                // Acceleration.
                level.GenerateTraffic(m.TransitDistance, a.Acceleration);
                requestedmoons = null;
                requestedpizzas = null;
                // The 32-step wait then runs in the branches below, the same way as in
                // ProcessLevelRequest.
                loadwaiter = new Waiter(32);
            }
            // finally, after wait, assign player and end transition
            else if (loadwaiter != null && (!loadwaiter.TimeUp))
            {
                loadwaiter.Tick();
            }
            else if (loadwaiter != null && loadwaiter.TimeUp)
            {
                // The last stage clears the request and unloads ShipShopBeat, the song loaded by
                // ProcessLevelRequest.
                missionrequested = false;
                MediaHandler.UnloadSong("ShipShopBeat");
            }
        }
        private void ProcessMissionAbort()
        {
            // Runs in one call: the mission is ended and the request is cleared at once.
            level.EndMission();
            abortrequested = false;
        }

        // color request
        public static void RequestColorChange(int color)
        {
            // The index must be 0 to 5, because ProcessColorRequest uses it to index COLORS.
            colorrequested = true;
            requestedcolor = color;
        }
        public void ProcessColorRequest()
        {
            // start transition if needed
            if (!Overlay.TransitionedOut  && !Overlay.IsTransitioning)
            {
                Overlay.Clear();
                Overlay.TransitionOut();
            }
            // once transition is out, change color
            else if (Overlay.TransitionedOut)
            {
                // set color
                LIGHTER = COLORS[requestedcolor][0];
                LIGHT = COLORS[requestedcolor][1];
                DARK = COLORS[requestedcolor][2];
                DARKER = COLORS[requestedcolor][3];

                // change colors outside of textures
                Loader.ChangeColors(requestedcolor);
                Overlay.SetTransition(Transition.TransitionStyle.Swipe, Loader.LoadTexture("Pixel"), LIGHTER, 64, 64);
                DialogHandler.SetBackgroundColor(LIGHTER);
                DialogHandler.SetTextColor(requestedcolor);

                // pause tutorial until the level is reloaded
                if (DialogHandler.TutorialMode)
                {
                    tutorialpausedforcolor = true;
                    DialogHandler.TutorialPause();
                }

                // reload level if that was also queued
                if (levelrequested)
                {
                    DataStore.ClearActors();
                    ProcessLevelRequest();
                }

                // done
                colorrequested = false;
                // SCREENCOLOR is updated before SaveConfig, so the saved config holds the new
                // index.
                SCREENCOLOR = requestedcolor;

                // save config
                FileHandler.SaveConfig();
            }
        }

        // resolution request
        public static void RequestResolutionChange(int mult)
        {
            resolutionrequested = true;
            requestedresolution = mult;
        }
        private void ProcessResolutionRequest()
        {
            // Runs in a single call. The back buffer uses FULLSCREENMULTIPLIER while fullscreen,
            // so the new window scale only shows in windowed mode; a request of 3 gives 1200×720.
            SCREENMULTIPLIER = requestedresolution;

            graphics.PreferredBackBufferWidth = SCREENWIDTH * (FULLSCREEN ? FULLSCREENMULTIPLIER : SCREENMULTIPLIER);
            graphics.PreferredBackBufferHeight = SCREENHEIGHT * (FULLSCREEN ? FULLSCREENMULTIPLIER : SCREENMULTIPLIER);
            graphics.ApplyChanges();
            resolutionrequested = false;
            // Resets the stored request to the value just applied.
            requestedresolution = SCREENMULTIPLIER;
        }
    }
}
