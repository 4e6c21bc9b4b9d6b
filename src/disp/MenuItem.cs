/*
 * Builds one selectable entry of a Menu (text, image, a 1×1 point, or an off-screen render-target
 * window) and runs the script string attached to it when it is executed. The constructors fix the
 * item kind, its position relative to the parent menu, an optional description and the raw action
 * string. Image items also place their Image in screen space by adding the parent's InnerBounds
 * offset, and SetPosition repeats that step. ExecuteActions passes the stored string to
 * ParseAction, which dispatches each command either to static game services or to the parent menu
 * and the menu that opened it. The ACTION codes one to nine mean different things depending on the
 * types of parent and parent.Initiator.
 */
using System;
using System.Collections.Generic;
using Pizzarian.util;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pizzarian.disp
{
    /// <summary>
    /// Keeps a Menu back-reference that serves two purposes: layout, through InnerBounds, and as
    /// the target of parent-specific actions. Both image constructors read m.InnerBounds at
    /// construction, so they need a live menu.
    /// </summary>
    class MenuItem
    {
        /// <summary>
        /// The kind decides how Size is measured and whether Enable, Disable, Toggle and
        /// SetPosition touch an Image. Only Image items carry an Image and only Window items carry
        /// a render target.
        /// </summary>
        public enum MenuItemType { Text, Image, Point, Window };

        //Action commands
        private const int COMMAND = 0;

        //Where each action's actual data is stored
        private const int DATA = 1;

        //Item identifiers
        private const int INDEX = 0;
        /// <summary>
        /// INDEX, VALUE and IDENTIFIER index the backtick-split data cells (cdata), not the '|' or
        /// ':' splits.
        /// </summary>
        private const int VALUE = 1;
        /// <summary>
        /// Third cell, read by name only as the actor id in ACTORVARIABLE; ACTIONEIGHT reads its
        /// third cell as cdata[2] directly.
        /// </summary>
        private const int IDENTIFIER = 2;

        //Command identifiers
        private const string STARTTUTORIAL = "0";

        /// <summary>
        /// These nine codes have no fixed meaning of their own: ParseAction resolves each by
        /// testing parent and parent.Initiator types in a fixed order. So the same string "1:0"
        /// opens type select 0 under a ShopMenu parent but saves to slot 0 under a FileMenu parent.
        /// </summary>
        private const string ACTIONONE = "1";
        private const string ACTIONTWO = "2";
        private const string ACTIONTHREE = "3";
        private const string ACTIONFOUR = "4";
        private const string ACTIONFIVE = "5";
        private const string ACTIONSIX = "6";
        private const string ACTIONSEVEN = "7";
        private const string ACTIONEIGHT = "8";
        private const string ACTIONNINE = "9";

        /// <summary>
        /// Ignores its data, but the action still needs a colon, e.g. "n:".
        /// </summary>
        private const string PARENTPROCEED = "n";
        /// <summary>
        /// The sign of cell 0 chooses between closing by UID, closing the parent, or closing
        /// several current dialogs; see the case in ParseAction.
        /// </summary>
        private const string DIALOGHANDLERCLOSE = "c";

        //Toggle the current level's game variable, as referenced by cell 1
        private const string GAMEVARIABLE = "g";

        //Toggle the targeted agent's value, formatted in cell 1 as [index],[value],[UID]
        private const string ACTORVARIABLE = "a";

        //Trigger a recurring-type game event, formatted in cell 1 as [level uid],[trigger uid]
        private const string TRIGGERCOMMAND = "t";

        //Execute dialog for the designated level and uid in cell 1. Seperate dialog instances with a "^"
        //Level UID followed by action UID
        private const string OPENDIALOG = "d";

        /*
         * UI COMMANDS 
         */

        //Open a dialog box to read information about the game
        private const string OPENMENU = "m";

        //Cell 1 contains the UID of the overlay to close
        private const string REMOVEOVERLAY = "i";

        //Load a level, with the given name in cell 1
        private const string LOADLEVEL = "x";

        //Aborts the current mission and restores the player's terms
        private const string ABORTMISSION = "l";

        //Increment or decrement the player's money
        private const string MONEYCHANGE = "h";

        //Sell or buy the given vehicle (Cell 1 is ID)
        private const string VEHICLETOGGLE = "v";

        //Sell or buy the given option (Cell 1 is ID)
        private const string OPTIONTOGGLE = "p";

        //Plug in the given modification to the given vehicle manually
        //Cell 0 is the vehicle ID, Cell 1 is the option ID
        private const string OPTIONEQUIP = "e";

        //Increment or decrement an item in the player's inventory
        //by the given value (Rounded to Cell 1's item UID: [ItemUID]
        private const string ITEMBUY = "b";
        /// <summary>
        /// Uses the same [ItemUID]`[count] cells as ITEMBUY; the item id is passed on as a string
        /// and only the count is converted to int.
        /// </summary>
        private const string ITEMSELL = "s";

        //Switch from windowed to full-screen
        private const string TOGGLEFULLSCREEN = "f";

        //Change the difficulty to the GameMode in cell 1
        private const string CHANGEDIFFICULTY = "w";

        //Change the color scheme to the given ColorScheme ID, [cell 1]
        private const string CHANGECOLOR = "k";

        //Unpause the game
        private const string UNPAUSE = "u";

        //Open the game options menu
        private const string OPTIONSMENU = "o";

        //Open the file select menu for loading a game state
        private const string LOADMENU = "y";

        //Open the file select menu for saving a game state
        private const string SAVEMENU = "z";

        //Return to the title screen
        private const string RETURNTOMENU = "r";

        //Quit the game
        private const string QUITGAME = "q";

        /// <summary>
        /// Set once by the chosen constructor and never changed afterwards.
        /// </summary>
        private MenuItemType type;
        /// <summary>
        /// Measured by Size only for Text items; every other constructor stores an empty string.
        /// </summary>
        private string text;
        /// <summary>
        /// May be null or empty; HasDescription treats both as having no description.
        /// </summary>
        private string description;

        /// <summary>
        /// Null for every kind except Image, so members that dereference it must first check the
        /// type or be used only on image items.
        /// </summary>
        private Image image;

        /// <summary>
        /// Created at the rectangle's width and height by the window constructor; Size reads its
        /// dimensions for Window items.
        /// </summary>
        private RenderTarget2D window;
        private int[] windowdata;

        /// <summary>
        /// Defaults to false, so every new item starts enabled.
        /// </summary>
        private bool disabled;
        /// <summary>
        /// Offset inside the parent's inner area, not screen coordinates; for Image items the Image
        /// itself holds the screen position derived from this.
        /// </summary>
        private Point pos;
        /// <summary>
        /// Kept as the unparsed script; it is split again on every ExecuteActions call.
        /// </summary>
        private string actions;
        private Menu parent;

        //TEXT MENU
        public MenuItem(Menu m, Point p, string t, string a, string d)
        {
            // Text items keep pos relative to the menu and do not touch m beyond storing it.
            type = MenuItemType.Text;
            text = t;
            image = null;
            window = null;
            windowdata = null;
            actions = a;
            pos = p;
            description = d;
            parent = m;
        }

        //IMAGE MENU
        public MenuItem(Menu m, Point p, Texture2D i, bool b, Color c, string a, string d)
        {
            type = MenuItemType.Image;

            // Converts the menu-relative point to screen coordinates, e.g. p (10, 5) with
            // InnerBounds Left 100 and Top 50 places the image at (110, 55).
            image = new Image(i, p.X + m.InnerBounds.Left, p.Y + m.InnerBounds.Top, b, c);
            window = null;
            windowdata = null;
            text = string.Empty;
            actions = a;
            pos = p;
            description = d;
            parent = m;
        }
        /// <summary>
        /// Wraps an already built Image and moves it to the same parent-relative spot the texture
        /// constructor would use.
        /// </summary>
        public MenuItem(Menu m, Point p, Image i, string a, string d)
        {
            type = MenuItemType.Image;
            image = i;
            window = null;
            windowdata = null;
            text = string.Empty;
            actions = a;
            pos = p;
            description = d;

            // Must run after image is assigned, since it repositions that image.
            image.SetPosition(p.X + m.InnerBounds.Left, p.Y + m.InnerBounds.Top);
            parent = m;
        }

        //EMPTY WINDOW
        public MenuItem(Menu m, Point p, string a, string d)
        {
            // Has no visual; Size reports 1×1 so it still occupies a point in the menu.
            type = MenuItemType.Point;
            text = string.Empty;
            image = null;
            window = null;
            windowdata = null;
            actions = a;
            pos = p;
            description = d;
            parent = m;
        }

        //IMAGE WINDOW
        public MenuItem(Menu m, Rectangle r, string a, string d)
        {
            // The rectangle supplies both the position (X, Y) and the render-target size;
            // Loader.GraphicsDevice has to exist before this runs.
            type = MenuItemType.Window;
            text = string.Empty;
            image = null;
            window = new RenderTarget2D(Loader.GraphicsDevice, r.Width, r.Height);
            actions = a;
            pos = new Point(r.X, r.Y);
            description = d;
            parent = m;
        }

        public MenuItemType Type
        {
            get { return type; }
        }
        public string Text
        {
            get { return text; }
        }
        public string Description
        {
            get { return description; }
        }
        public bool HasDescription
        {
            // False for both null and "", so callers need not test null themselves.
            get { return description != null && description != ""; }
        }
        public Image Image
        {
            get { return image; }
        }
        public Point Position
        {
            get { return pos; }
        }
        /// <summary>
        /// Recomputed on every read rather than cached, so Text sizes follow SetText at once.
        /// </summary>
        public Point Size
        {
            get
            {
                switch (type)
                {
                    case MenuItemType.Text:
                        // MeasureString returns floats that the cast truncates, e.g. 57.8 × 18.4
                        // becomes 57 × 18.
                        Vector2 msize = DialogHandler.Font.MeasureString(this.text);
                        return new Point((int)msize.X, (int)msize.Y);
                    case MenuItemType.Image:
                        return new Point(image.Bounds.Width, image.Bounds.Height);
                    case MenuItemType.Point:
                        return new Point(1, 1);
                    case MenuItemType.Window:
                        return new Point(window.Width, window.Height);
                    default:
                        // Fallback for a type outside the four handled cases.
                        return new Point(-1, -1);
                }
            }
        }
        public bool Disabled { get { return disabled; } }

        /// <summary>
        /// Only Image items recompute screen coordinates from the parent's InnerBounds; other kinds
        /// just store the new offset.
        /// </summary>
        public void SetPosition(Point p)
        {
            pos = p;
            if (type == MenuItemType.Image)
            {
                image.SetPosition(pos.X + parent.InnerBounds.Left, pos.Y + parent.InnerBounds.Top);
            }
        }
        public void SetText(string t)
        {
            this.text = t;
        }
        /// <summary>
        /// The replacement takes over the current image's position, so this is usable only on items
        /// that already hold an Image.
        /// </summary>
        public void SetImage(Image i)
        {
            i.SetPosition(image.Position);
            this.image = i;
        }
        public void SetDescription(string d)
        {
            this.description = d;
        }
        /// <summary>
        /// An enabled image item shows TheGame.LIGHTER, a disabled one TheGame.LIGHT; Disable and
        /// Toggle keep the same pairing.
        /// </summary>
        public void Enable()
        {
            disabled = false;
            if (type == MenuItemType.Image)
                image.SetBackgroundColor(TheGame.LIGHTER);
        }
        public void Disable()
        {
            disabled = true;
            if (type == MenuItemType.Image)
                image.SetBackgroundColor(TheGame.LIGHT);
        }
        public void Toggle()
        {
            // Flips the flag first so the colour below is chosen from the new state.
            disabled = !disabled;
            if (type == MenuItemType.Image)
                image.SetBackgroundColor(disabled ? TheGame.LIGHT : TheGame.LIGHTER);
        }
        /// <summary>
        /// Returns an empty string for every item, whatever its kind.
        /// </summary>
        public string GetValue()
        {
            return "";
        }
        /// <summary>
        /// Each call reruns the whole script, so toggle-style commands flip again on a second
        /// execution.
        /// </summary>
        public void ExecuteActions()
        {
            ParseAction(actions);
        }

        /// <summary>
        /// Grammar: actions separated by '|', each "[COMMAND]:[DATA]", with DATA further split on
        /// the backtick into cells. E.g. "g:5`1|u:" sets game variable 5 to 1, then unpauses.
        /// </summary>
        private void ParseAction(string actions)
        {
            // Null or empty scripts do nothing.
            if (actions == null || actions == string.Empty) { return; }

            string[] split = actions.Split('|');

            // Actions run in string order, so later ones see the effects of earlier ones. The
            // split at ':' uses a count of 2, so any later colons stay inside the data.
            foreach (string a in split)
            {
                //Each action is composed of a command to be executed and then the associated data
                //formatted down the chain as [COMMAND] : [INT|STRING](^)
                string[] parts = a.Split(new char[] { ':' }, 2);

                //Split hierarchical data
                string[] cdata = parts[DATA].Split('`');

                // parts[DATA] has already been read before this switch, so every action needs a
                // colon even when its command ignores the data. Codes matching no case are skipped
                // silently, and numeric cells must parse with Convert.ToInt32.
                switch (parts[COMMAND])
                {
                    // Hides the tutorial suggestion, closes every dialog, restarts the tutorial,
                    // resets the stardate to the game start and requests the "Map" level, in that
                    // order.
                    case STARTTUTORIAL:
                        TheGame.ShowTutorialSuggestion = false;
                        DialogHandler.CloseAll();
                        DialogHandler.TutorialClear();
                        DialogHandler.TutorialStart();
                        DataStore.Stardate = TheGame.GAMESTARTDATE;
                        TheGame.RequestLevelLoad("Map");
                        break;

                    /*
                     *  PARENT MENU CONTROLS
                     */

                    //Fire the proceed function in the parent object
                    case PARENTPROCEED:

                        // Delegates to the parent menu's own Proceed logic; no data is passed.
                        parent.Proceed();

                        break;

                    //Increment the current close state in DialogHandler
                    case DIALOGHANDLERCLOSE:
                        // Cell 0 is reparsed for each comparison; a positive value is treated as a
                        // dialog UID to close.
                        if (Convert.ToInt32(cdata[INDEX]) > 0)
                        {
                            DialogHandler.CloseDialog(Convert.ToInt32(cdata[INDEX]));
                        }
                        else if (Convert.ToInt32(cdata[INDEX]) == 0)
                        {
                            // Zero closes the parent menu itself, first marking it skippable.
                            parent.IsSkippable = true;
                            DialogHandler.CloseDialog(parent.UID);
                        }
                        else
                        {
                            // A negative value closes that many current dialogs. E.g. -2 runs with
                            // count -2 and -1: two passes, each marking the current dialog
                            // skippable, closing it and running one DialogHandler update of
                            // TheGame.TICK.
                            for (int count = Convert.ToInt32(cdata[INDEX]); count < 0; count++)
                            {
                                // When no dialog is open, the pass does nothing but still counts
                                // toward the loop.
                                if (DialogHandler.DialogOpen)
                                {
                                    DialogHandler.CurrentDialog.IsSkippable = true;
                                    DialogHandler.CloseDialog();
                                    DialogHandler.update(TheGame.TICK);
                                }
                            }
                        }
                        break;

                    /*
                     * SCRIPT ACTIONS
                     */

                    case GAMEVARIABLE:
                        // Cell 0 is the variable index and cell 1 its new value, e.g. "g:4`1" sets
                        // variable 4 to 1.
                        DataStore.SetValue(Convert.ToInt32(cdata[INDEX]), Convert.ToInt32(cdata[VALUE]));
                        break;

                    case ACTORVARIABLE: 
                        // Cells are index, value, then actor id, e.g. "a:2`5`9" sets value 5 at
                        // index 2 on actor 9.
                        DataStore.GetActor(Convert.ToInt32(cdata[IDENTIFIER])).SetValue(Convert.ToInt32(cdata[INDEX]), Convert.ToInt32(cdata[VALUE]));
                        break;

                    case OPENDIALOG:

                        // Tests the whole data string, not the backtick cells, so backticks are
                        // passed through to the dialog text.
                        if (parts[DATA].Contains("^"))
                        {
                            TheGame.ShowTutorialSuggestion = false;
                            string[] contents = parts[DATA].Split('^');
                            // Several '^'-separated pieces become one DialogBox. With a
                            // hypothetical 800×600 screen the two points are (190, 32) and (420,
                            // 150); this branch also hides the tutorial suggestion.
                            DialogHandler.OpenDialog(new DialogBox(contents, new Point(TheGame.SCREENWIDTH / 4 - 10, 32), new Point(TheGame.SCREENWIDTH / 2 + 20, TheGame.SCREENHEIGHT / 4)));
                        }
                        else
                        {
                            // A single dialog is given Point.Zero and the full screen width by a
                            // third of its height, with the final flag set to true.
                            DialogHandler.OpenDialog(parts[DATA], Point.Zero, new Point(TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT / 3), true);
                        }

                        break;

                    case OPENMENU:

                        // Calls Overlay.BUYMYGAME and ignores the data.
                        Overlay.BUYMYGAME();

                        break;

                    //Removes the given overlay from tracking and makes it so that it no longer updates.
                    case REMOVEOVERLAY:

                        // The whole data string is converted, so it must be a bare integer UID
                        // with no backtick cells.
                        Overlay.RemoveOverlay(Convert.ToInt32(parts[DATA]));

                        break;

                    /*
                     *  MONEY AND VEHICLES
                     */

                    case MONEYCHANGE:

                        // Convert.ToInt32 accepts a leading minus sign, so "h:-50" removes 50 and
                        // "h:50" adds 50.
                        DataStore.ChangePlayerCurrency(Convert.ToInt32(parts[DATA]));

                        break;

                    case VEHICLETOGGLE:

                        // Ownership is read at execution time, so the same action buys an unowned
                        // vehicle and sells an owned one.
                        Vehicle vehicle = DataStore.GetVehicleByID(Convert.ToInt32(parts[DATA]));
                        if (vehicle.Owned)
                            vehicle.Sell();
                        else
                            vehicle.Buy();

                        break;

                    case OPTIONTOGGLE:

                        // Options follow the same owned/unowned flip as vehicles.
                        Option option = DataStore.GetOptionByID(Convert.ToInt32(parts[DATA]));
                        if (option.Owned)
                            option.Sell();
                        else
                            option.Buy();

                        break;

                    case OPTIONEQUIP: 

                        // Cell 0 is the vehicle id and cell 1 the option id; ACTIONEIGHT uses a
                        // different cell order for the same kind of equip.
                        Vehicle ve = DataStore.GetVehicleByID(Convert.ToInt32(cdata[INDEX]));
                        Option e = DataStore.GetOptionByID(Convert.ToInt32(cdata[VALUE])); 

                        // The option's own type picks the slot; option types other than these four
                        // leave the vehicle unchanged.
                        switch (e.OptionType)
                        {
                            case Option.Type.PaintJob:
                                ve.SetPaint(e);
                                break;

                            case Option.Type.Engine:
                                ve.SetEngine(e);
                                break;

                            case Option.Type.EngineMod:
                                ve.SetEngineMod(e);
                                break;

                            case Option.Type.Weapon:
                                ve.SetWeapon(e);
                                break;
                        }

                        break;

                    /*
                     *  ITEMS
                     */

                    case ITEMBUY:
                        // The item id is passed on as a string, while the count goes through
                        // Convert.ToInt32.
                        DataStore.AddItemToInventory(cdata[INDEX], Convert.ToInt32(cdata[VALUE]));
                        break;

                    case ITEMSELL:
                        DataStore.RemoveItemFromInventory(cdata[INDEX], Convert.ToInt32(cdata[VALUE]));
                        break;

                    /*
                     *  GAME CONFIGURATION
                     */

                    case TOGGLEFULLSCREEN:
                        // Flips the flag before the resolution request, so the request sees the
                        // new mode.
                        TheGame.FULLSCREEN = !TheGame.FULLSCREEN;
                        TheGame.RequestResolutionChange(TheGame.FULLSCREENMULTIPLIER);
                        break;

                    case CHANGEDIFFICULTY:
                        // Matched as strings: only "0", "1" and "2" change the mode, and any other
                        // data leaves it as it was.
                        switch (parts[DATA])
                        {
                            case "0":
                                TheGame.Mode = TheGame.GameMode.MindlessFun;
                                break;
                            case "1":
                                TheGame.Mode = TheGame.GameMode.Fun;
                                break;
                            case "2":
                                TheGame.Mode = TheGame.GameMode.ChallengingFun;
                                break;
                        }
                        break;

                    case CHANGECOLOR:

                        // The whole data string is the colour scheme id.
                        TheGame.RequestColorChange(Convert.ToInt32(parts[DATA]));

                        break;

                    case UNPAUSE:

                        // Ignores its data.
                        TheGame.Unpause();

                        break;

                    case OPTIONSMENU:

                        // The options command opens the volume menu.
                        DialogHandler.OpenVolumeMenu();

                        break;

                    case LOADMENU:

                        // Load and save both go through DialogHandler; their data is ignored.
                        DialogHandler.OpenLoadMenu();

                        break;

                    case SAVEMENU:

                        DialogHandler.OpenSaveMenu();

                        break;

                    case LOADLEVEL:

                        // The whole data string is the level name, so it may contain colons or
                        // backticks but not '|', which was consumed by the first split.
                        TheGame.RequestLevelLoad(parts[DATA]);

                        break;

                    case ABORTMISSION:

                        // Delegates the abort to TheGame; the data is ignored.
                        TheGame.AbortMission();

                        break;

                    case RETURNTOMENU:

                        // Loads the fixed "Title2" level rather than a level named in the data.
                        TheGame.RequestLevelLoad("Title2");

                        break;

                    case QUITGAME:

                        // Ignores its data.
                        TheGame.Quit();

                        break;

                    /*
                     * 
                     * PARENT SPECIFIC
                     *      For all menus, parent refers to the rendered menu, 
                     *      not the calling [Initiator]
                     * ----------------------------------------------------------
                     * 
                     */

                    /* TEXT MENUS */

                    case ACTIONONE:
                        // Branches are tried top to bottom and the first match wins, so a
                        // parent-type test shadows later Initiator tests.
                        if (parent is ShopMenu)
                        {
                            ShopMenu s = (ShopMenu)parent;
                            // Under a ShopMenu parent the data is the type to open, e.g. "1:2"
                            // calls OpenTypeSelectMenu(2).
                            s.OpenTypeSelectMenu(Convert.ToInt32(parts[DATA]));
                        }
                        else if (parent.Initiator is ShopMenu)
                        {
                            ShopMenu s = (ShopMenu)parent.Initiator;
                            // When the shop opened this menu, data "0", "1" and "2" choose buying
                            // a vehicle, selecting vehicle 0, or buying items.
                            switch (parts[DATA])
                            {
                                case "0":
                                    s.OpenBuyVehicleMenu();
                                    break;

                                case "1":
                                    s.OpenSelectVehicle(0);
                                    break;

                                case "2":
                                    s.OpenBuyItemMenu();
                                    break;
                            }
                        }
                        else if (parent is PizzariaMenu)
                        {
                            PizzariaMenu pza = (PizzariaMenu)parent;
                            // Under a PizzariaMenu parent the data is ignored.
                            pza.OpenLaunchMenu();
                        }
                        else if (parent.Initiator is PizzariaMenu)
                        {
                            PizzariaMenu pza = (PizzariaMenu)parent.Initiator;
                            // Cell 0 selects the step and cell 1 its argument, e.g. "1:2`7" calls
                            // OpenUpgradeConfirmation(7); other cell 0 values do nothing.
                            switch (cdata[0])
                            {
                                case "1":
                                    pza.OpenDeliverySelect(Convert.ToInt32(cdata[1]));
                                    break;

                                case "2":
                                    pza.OpenUpgradeConfirmation(Convert.ToInt32(cdata[1]));
                                    break;
                            }
                        }
                        else if (parent is HomeMenu)
                        {
                            HomeMenu hm = (HomeMenu)parent;
                            hm.OpenOptionsMenu();
                        }
                        else if (parent is OptionsMenu)
                        {
                            OptionsMenu o = (OptionsMenu)parent;
                            o.OpenColorSelectWindow();
                        }
                        else if (parent is FileMenu)
                        {
                            FileMenu f = (FileMenu)parent;
                            // The data is the save slot number.
                            f.SaveState(Convert.ToInt32(parts[DATA]));
                        }
                        break;

                    case ACTIONTWO:
                        // Under a ShopMenu parent this always selects vehicle 2, whatever the
                        // data.
                        if (parent is ShopMenu)
                        {
                            ShopMenu s = (ShopMenu)parent;
                            s.OpenSelectVehicle(2);
                        }
                        else if (parent.Initiator is ShopMenu)
                        {
                            ShopMenu s = (ShopMenu)parent.Initiator;
                            // Mirrors ACTIONONE's buy choices with the matching sell menus.
                            switch (parts[DATA])
                            {
                                case "0":
                                    s.OpenSellVehicleMenu();
                                    break;

                                case "1":
                                    s.OpenSellOptionMenu();
                                    break;

                                case "2":
                                    s.OpenSellItemMenu();
                                    break;
                            }
                        }
                        else if (parent is PizzariaMenu)
                        {
                            PizzariaMenu pza = (PizzariaMenu)parent;
                            pza.OpenUpgradeMenu();
                        }
                        else if (parent.Initiator is PizzariaMenu)
                        {
                            // Assumes a menu opened by a PizzariaMenu is a NumberMenu; any other
                            // parent type makes this cast throw.
                            NumberMenu nm = (NumberMenu)parent;
                            List<int> changes = new List<int>(), 
                                      indexes = new List<int>();
                            // Keeps only positive counts with their positions, e.g. Changes {0, 3,
                            // 0, 2} gives indexes {1, 3} and changes {3, 2}.
                            for (int i = 0; i < nm.Changes.Length; i++)
                            {
                                if (nm.Changes[i] > 0)
                                {
                                    changes.Add(nm.Changes[i]); //Amount
                                    indexes.Add(i); //Resource
                                }
                            }
                            PizzariaMenu pza = (PizzariaMenu)parent.Initiator;
                            pza.OpenPizzaPrinter(indexes.ToArray(), changes.ToArray());
                        }
                        else if (parent is HomeMenu)
                        {
                            HomeMenu hm = (HomeMenu)parent;
                            hm.ConfirmQuit();
                        }
                        else if (!(parent.Initiator is HomeMenu) && parent is FileMenu)
                        {
                            FileMenu f = (FileMenu)parent; 
                            f.LoadState(Convert.ToInt32(parts[DATA]));
                        }
                        
                        break;

                    case ACTIONTHREE:
                        // Ordered like ACTIONONE: parent tests before Initiator tests for each
                        // menu family.
                        if (parent is ShopMenu)
                        {
                            ShopMenu s = (ShopMenu)parent;
                            s.UpdateStatus();
                        }
                        else if (parent.Initiator is ShopMenu)
                        {
                            ShopMenu s = (ShopMenu)parent.Initiator;
                            s.UpdateStatus();
                        }
                        else if (parent is PizzariaMenu)
                        {
                            PizzariaMenu pza = (PizzariaMenu)parent;
                            pza.OpenData();
                        }
                        else if (parent.Initiator is PizzariaMenu)
                        {
                            // Same NumberMenu assumption as ACTIONTWO; the chosen count is passed
                            // to bay selection.
                            NumberMenu nm = (NumberMenu)parent; 
                            PizzariaMenu pza = (PizzariaMenu)parent.Initiator;
                            pza.OpenBaySelect(nm.CurrentCount);
                        }else if (parent is OptionsMenu)
                        {
                            OptionsMenu o = (OptionsMenu)parent;
                            o.OpenCredits();
                        }
                        break;

                    case ACTIONFOUR:
                        // ACTIONFOUR to ACTIONEIGHT mostly test only parent.Initiator, so they act
                        // from submenus opened by another menu.
                        if (parent.Initiator is ShopMenu)
                        {
                            /*
                             * This action sends confirmation listing d[1] as the 
                             * [ID] or [TYPE] value, depending on what stage of
                             * purchasing we are at (0-based, which loses us some
                             *+potential vehicles to sell/buy)
                             */
                            ShopMenu s = (ShopMenu) parent.Initiator;
                            s.OpenConfirmation(Convert.ToInt32(parts[DATA]));
                        }
                        else if (parent.Initiator is PizzariaMenu)
                        {
                            PizzariaMenu pza = (PizzariaMenu)parent.Initiator;
                            // Uses the parent's SelectedIndex rather than the action data.
                            pza.OpenItemSelect(parent.SelectedIndex);
                        }

                        break;

                    case ACTIONFIVE:
                        // Under a shop the data is a vehicle id; under a pizzaria, cells 0 and 1
                        // are passed to UpdateBayMenuItem.
                        if (parent.Initiator is ShopMenu)
                        {
                            ShopMenu s = (ShopMenu)parent.Initiator;
                            s.AddVehicleToList(Convert.ToInt32(parts[DATA]));
                        }
                        else if (parent.Initiator is PizzariaMenu)
                        {
                            PizzariaMenu pza = (PizzariaMenu)parent.Initiator;
                            pza.UpdateBayMenuItem(Convert.ToInt32(cdata[0]), Convert.ToInt32(cdata[1]));
                        }
                        else if (parent is OptionsMenu)
                        {
                            OptionsMenu o = (OptionsMenu)parent;
                            o.OpenControlsMenu();
                        }
                        break;

                    case ACTIONSIX:
                        if (parent.Initiator is ShopMenu)
                        {
                            ShopMenu s = (ShopMenu)parent.Initiator;
                            // Cell 0 "0" opens option buying and "2" opens modification, both for
                            // the id in cell 1; any other value does nothing.
                            switch (cdata[0])
                            {
                                case "0":
                                    s.OpenBuyOptionMenu(Convert.ToInt32(cdata[1]));
                                    break;
                                case "2":
                                    s.OpenModifyMenu(Convert.ToInt32(cdata[1]));
                                    break;
                            }
                        }
                        else if (parent.Initiator is PizzariaMenu)
                        {
                            PizzariaMenu pza = (PizzariaMenu)parent.Initiator;
                            pza.OpenLaunchConfirmation();
                        }
                        else if (parent.Initiator is OptionsMenu)
                        {
                            OptionsMenu o = (OptionsMenu)parent.Initiator;
                            o.SetControls(Convert.ToInt32(parts[DATA]));
                        }
                        break;

                    case ACTIONSEVEN:
                        if (parent.Initiator is ShopMenu)
                        {
                            ShopMenu s = (ShopMenu)parent.Initiator;
                            // Both cells are passed straight through as integers.
                            s.OpenModifyOptions(Convert.ToInt32(cdata[0]), Convert.ToInt32(cdata[1]));
                        }
                        else if (parent.Initiator is PizzariaMenu)
                        {
                            PizzariaMenu pza = (PizzariaMenu)parent.Initiator;
                            // Launches the mission and ignores the data.
                            pza.LaunchMission();
                        }
                        else if (parent is OptionsMenu)
                        {
                            OptionsMenu o = (OptionsMenu)parent;
                            o.OpenResolutionSelectWindow();
                        }

                        break;

                    case ACTIONEIGHT:
                        if (parent.Initiator is ShopMenu)
                        {
                            // Here cell 2 is the vehicle id, cell 1 the option id and cell 0 the
                            // slot ("0" paint to "3" weapon), e.g. "8:1`12`3" puts option 12 as
                            // the engine of vehicle 3.
                            Vehicle v = DataStore.GetVehicleByID(Convert.ToInt32(cdata[2]));
                            Option o = DataStore.GetOptionByID(Convert.ToInt32(cdata[1]));

                            switch (cdata[0])
                            {
                                case "0":
                                    v.SetPaint(o);
                                    break;

                                case "1":
                                    v.SetEngine(o);
                                    break;

                                case "2":
                                    v.SetEngineMod(o);
                                    // An engine mod fires "t142" when that is the current tutorial
                                    // state and "t15" otherwise.
                                    if (DialogHandler.TutorialState == "t142")
                                        DialogHandler.TutorialTrigger("t142");
                                    else
                                        DialogHandler.TutorialTrigger("t15");
                                    break;

                                case "3":
                                    v.SetWeapon(o);
                                    break;
                            }
                            
                            // UpdateModification runs after every branch, including an unmatched
                            // slot code.
                            ShopMenu s = (ShopMenu)parent.Initiator;
                            s.UpdateModification();
                        }
                        else if (parent.Initiator is PizzariaMenu)
                        {
                            PizzariaMenu pza = (PizzariaMenu)parent.Initiator;
                            pza.PurchaseUpgrade(Convert.ToInt32(parts[DATA]));
                        }
                        else if (parent.Initiator is OptionsMenu)
                        {
                            // The data goes to the resolution request as an integer.
                            TheGame.RequestResolutionChange(Convert.ToInt32(parts[DATA]));
                        }
                        else if (parent.Initiator is Level)
                        {
                            Level l = (Level)parent.Initiator;
                            // The data is handed to the level's level-up handling as an integer.
                            l.ProcessLevelUpMenu(Convert.ToInt32(parts[DATA]));
                        }

                        break;

                    case ACTIONNINE:
                        // Clears bays under a PizzariaMenu parent, or opens the level-up menu for
                        // a menu opened by a Level; the data is ignored.
                        if (parent is PizzariaMenu)
                        {
                            PizzariaMenu pza = (PizzariaMenu)parent;
                            pza.ClearBayItems();
                        }else if(parent.Initiator is Level)
                        {
                            Level l = (Level)parent.Initiator;
                            l.OpenLevelUpMenu();
                        }
                        break;
                }
            }
        }
    }
}
