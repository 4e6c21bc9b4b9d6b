/*
 * Runs the shop screen: a vertical main menu for buying, selling, modifying and leaving, with an
 * empty panel and a currency readout drawn beside it. Buying or selling goes through a type menu
 * to list builders; most of them fill openmenu from the vehicle, option or item data and record
 * the current ShopType. Confirmations, the vehicle strip and the modification slots open on top of
 * these lists, and every menu opened here gets this shop as its initiator. UpdateStatus only sets
 * a flag. The next update call then brings openmenu, typemenu and the main menu entries in line
 * with DataStore and rewrites the currency text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pizzarian.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pizzarian.disp {
    /// <summary>
    /// The main menu entries are, by index, 0 buy, 1 sell, 2 modify and 3 exit. The update logic
    /// enables and disables 1 and 2 by those indices.
    /// </summary>
    class ShopMenu : Menu {
        /// <summary>
        /// Size of the main menu box. MAINY is also subtracted from DESCHEIGHT to size the currency
        /// box below it: 112 - 72 = 40.
        /// </summary>
        protected const int MAINX = 76;
        protected const int MAINY = 72;

        /// <summary>
        /// Size of the list area, shared by the grid menus and the shop TextContainer. The main
        /// menu's Y of SHOPHEIGHT + 2 * SHOPY = 124 is the same 124 used as the top of every
        /// description rectangle.
        /// </summary>
        protected const int SHOPWIDTH = 176;
        protected const int SHOPHEIGHT = 120;

        /// <summary>
        /// Width and height of the description rectangle passed to each list menu.
        /// </summary>
        protected const int DESCWIDTH = 256;
        protected const int DESCHEIGHT = 112;

        /// <summary>
        /// Left margin and top offset of the list area.
        /// </summary>
        protected const int SHOPX = 4;
        protected const int SHOPY = 2;

        /// <summary>
        /// update picks its reconciliation branch from state. It also resets state to MainMenu
        /// whenever this menu is the current dialog.
        /// </summary>
        protected enum ShopState {MainMenu, Buying, Selling };
        /// <summary>
        /// Each list builder except OpenModifyOptions sets type. OpenConfirmation and update branch
        /// on it.
        /// </summary>
        protected enum ShopType { Vehicle, Option, Item }

        protected ShopState state = ShopState.MainMenu;
        protected ShopType type = ShopType.Vehicle;

        /// <summary>
        /// Set by UpdateStatus and cleared at the end of the next update that acts on it.
        /// </summary>
        protected bool changed = false;

        /// <summary>
        /// Shows '$' and the player's currency. update rewrites it whenever changed is set.
        /// </summary>
        protected TextContainer currency;
        /// <summary>
        /// Empty text box drawn over the list area.
        /// </summary>
        TextContainer shop;

        /// <summary>
        /// Holds the list most recently built by a builder. update edits it in place by index, so
        /// its entry order must match the order in which update walks the source lists.
        /// </summary>
        protected Menu openmenu;
        /// <summary>
        /// The three modification slots, by index 0 engine, 1 ship mod and 2 weapon.
        /// UpdateModification depends on that order.
        /// </summary>
        protected Menu submenu;
        protected Menu typemenu;
        /// <summary>
        /// Strip of owned vehicles opened by OpenSelectVehicle. It is refreshed by
        /// UpdateModification and after a paint purchase.
        /// </summary>
        protected Menu vehiclemenu;

        /// <summary>
        /// Vehicle ID chosen for buying options or modifying. OpenConfirmation and
        /// OpenModifyOptions read this field rather than an argument to find the vehicle's current
        /// parts.
        /// </summary>
        protected int selectedvehicle;

        /// <summary>
        /// Catalogs given to the constructor. update removes bought vehicles and options from the
        /// first two and adds options back after a sale, so these lists change over the shop's
        /// life.
        /// </summary>
        private List<Vehicle> vehiclelist;
        private List<Option> optionlist;
        private List<Item> itemlist;

        /// <summary>
        /// Action strings follow the index order of the labels. Worked position: the main menu sits
        /// at (4, 120 + 2 * 2) = (4, 124). The currency box goes directly under it at Y 124 + 72 =
        /// 196, with a size of 76 by 40.
        /// </summary>
        public ShopMenu(List<Vehicle> vlist, List<Option> olist, List<Item> ilist) : base(new string[4] { LocalizationHandler.GetPhrase("sbuy"), LocalizationHandler.GetPhrase("ssell"), LocalizationHandler.GetPhrase("smodify"), LocalizationHandler.GetPhrase("exit") }, new string[4] { "1:1", "1:2", "2:0", "x:Map|c:0" }, Menu.Layout.Vertical, new Point(SHOPX, SHOPHEIGHT + SHOPY * 2), new Point(MAINX, MAINY)) {
            this.vehiclelist = vlist;
            this.optionlist = olist;
            this.itemlist = ilist;
            this.shop = new TextContainer("", new Point(SHOPWIDTH, SHOPHEIGHT), new Point(SHOPX, SHOPY));
            this.currency = new TextContainer("$" + DataStore.GetPlayerCurrency(), new Point(MAINX, DESCHEIGHT - MAINY), new Point(SHOPX, SHOPHEIGHT + SHOPY * 2 + MAINY));
            // Requests tutorial step t11 when the shop is built.
            DialogHandler.TutorialTrigger("t11");
        }

        #region Menus
        /// <summary>
        /// Builds the vehicles, options and items chooser. a == 1 means buying, and any other value
        /// means selling. a is also prefixed onto each entry's action, giving '1:0', '1:1' and
        /// '1:2' when a is 1.
        /// </summary>
        public void OpenTypeSelectMenu(int a) {
            this.typemenu = new Menu(new string[3] {LocalizationHandler.GetPhrase("svehicles"), LocalizationHandler.GetPhrase("soptions"), LocalizationHandler.GetPhrase("sitems")}, new string[3] {a+":0", a+":1", a+":2"}, Menu.Layout.Vertical, new Point(84, 132), new Point(96, 64));
            this.typemenu.IsSkippable = true;
            this.typemenu.SetInitiator(this);

            // state must be set before the checks below, which test it.
            this.state = (a == 1) ? ShopState.Buying : ShopState.Selling;

            // An entry is disabled when there is nothing to act on: no new vehicles when buying,
            // or no owned ones when selling. && binds tighter than ||, so each side of the || is
            // one mode's whole test.
            if (this.state == ShopState.Buying && DataStore.GetNewVehicles().Count <= 0 || this.state == ShopState.Selling && DataStore.GetOwnedVehicles().Count <= 0) { typemenu.DisableItem(0); }
            if (this.state == ShopState.Buying && DataStore.GetNewOptions().Count <= 0 || this.state == ShopState.Selling && DataStore.GetOwnedOptions(false).Count <= 0) { typemenu.DisableItem(1); }
            // Items are disabled only when selling from an empty inventory. The buy side always
            // stays enabled.
            if (this.state == ShopState.Selling && !DataStore.InventoryHasItems()) { typemenu.DisableItem(2); }

            DialogHandler.OpenMenu(this.typemenu);
        }

        /// <summary>
        /// Opens the yes/no prompt for the entry with the given ID, with a spec dialog beside it.
        /// The yes action joins the deal action, the currency change, the equip steps and the
        /// closing steps with '|'. The no action carries only 'c:-2'. Only the Vehicle and Option
        /// types fill action, target, name and cost; for Item they stay empty strings.
        /// </summary>
        public void OpenConfirmation(int id) {
            string action = "";
            string target = "";
            string name = "";
            string cost = "";

            Vehicle v;
            Option o;
            Vehicle v2;
            string comp;

            int currval;

            string eqfunc;

            Menu m;
            switch (this.type) {
                case ShopType.Vehicle:
                    v = DataStore.GetVehicleByID(id);
                    action = "v:" + id;
                    // The value is negated when buying. A vehicle worth 500 gives 'h:-500' on
                    // purchase and 'h:500|5:ID' on sale.
                    target =  "h:"+(this.state == ShopState.Buying ? "-" : "")+v.CurrentValue + ((this.state == ShopState.Selling) ? "|5:"+id : "");
                    name = v.Model;
                    cost = "$"+v.CurrentValue;
                    DialogHandler.OpenDialog(v.TechnicalSpecs, new Point(262, 124), new Point(136, DESCHEIGHT), true);
                    break;
                case ShopType.Option:
                    o = DataStore.GetOptionByID(id);
                    // A paint job adds an 'e:' step that carries selectedvehicle and the option
                    // ID, joined by a backtick.
                    action = "p:" + id + ((o.OptionType == Option.Type.PaintJob) ? "|e:" + this.selectedvehicle + "`" + id : ""); 
                    // Options use MSRP rather than a current value, with the same sign rule.
                    target = "h:" + (this.state == ShopState.Buying ? "-" : "") + o.MSRP;
                    name = o.Name;
                    cost = "$" + o.MSRP;
                    v2 = DataStore.GetVehicleByID(this.selectedvehicle);
                    // Compares the option with the part in the matching slot of selectedvehicle:
                    // paint, engine or engine mod by type, and the weapon for any other type.
                    comp = o.GetSpecComparison((o.OptionType == Option.Type.PaintJob) ? v2.Paint : ((o.OptionType == Option.Type.Engine) ? v2.Engine : ((o.OptionType == Option.Type.EngineMod) ? v2.EngineMod : v2.Weapon)));
                    DialogHandler.OpenDialog(comp, new Point(262, 124), new Point(136, DESCHEIGHT), true);
                    break;
                default:
                    break;
            }

            currval = DataStore.GetActor(10).GetValue(0);

            // eqfunc always contains the first two 'a:' steps. A third step carrying the actor's
            // current value is added only when that value is not 5.
            eqfunc = "a:0`5`10|a:4`0`10"+((currval != 5) ? "|a:5`" + currval + "`10" : "");

            DialogHandler.OpenDialogWithMenu(LocalizationHandler.GetPhrase((this.state == ShopState.Buying) ? "sbuyconfirm" : "ssellconfirm", name, cost), new string[2] { LocalizationHandler.GetPhrase("yes"), LocalizationHandler.GetPhrase("no") }, new string[2] { action + "|" + target + "|" + eqfunc + "|3:0|c:-2", "c:-2" }, Location.BottomMiddle, Menu.Layout.Horizontal, new Point(TheGame.SCREENWIDTH / 6, 32), new Point(TheGame.SCREENWIDTH * 2 / 3, 64));
            // The menu just opened by OpenDialogWithMenu is fetched back as the current dialog so
            // that this shop can be set as its initiator. This must follow the open call directly.
            m = DialogHandler.CurrentDialog as Menu;
            m.SetInitiator(this);
        }

        /// <summary>
        /// Lists every vehicle in vehiclelist in a grid, in list order, with the price as the icon
        /// subtitle and '4:ID' as the action. update later walks vehiclelist in the same order to
        /// adjust these indices.
        /// </summary>
        public void OpenBuyVehicleMenu() {
            Image[] icons = new Image[this.vehiclelist.Count];
            string[] actions = new string[this.vehiclelist.Count];
            string[] descriptions = new string[this.vehiclelist.Count];
            List<int> disabled = new List<int>();

            int count = 0;
            foreach (Vehicle v in this.vehiclelist) {
                Image i = v.Icon;
                i.SetSubtitle(v.CurrentValue.ToString());
                icons[count] = i;
                actions[count] = "4:" + v.VehicleID;
                // Description lines: name, whole miles, price, a blank line, then the description
                // text.
                descriptions[count] = v.Name+'\n'+(int)(v.Miles)+' '+LocalizationHandler.GetPhrase("spacemiles")+'\n'+'$'+v.CurrentValue+'\n'+'\n'+v.Description;
                // Indices of vehicles costing more than the player's currency are collected here
                // and disabled once the menu exists.
                if (v.CurrentValue > DataStore.GetPlayerCurrency()) { disabled.Add(count); }
                count++;
            }

            this.openmenu = new Menu(icons, actions, descriptions, new Rectangle(SHOPX, 124, DESCWIDTH, DESCHEIGHT), Menu.Layout.Grid, new Point(SHOPX, SHOPY), new Point(SHOPWIDTH, SHOPHEIGHT));
            this.openmenu.ShowBackground = false;
            this.openmenu.IsSkippable = true;
            this.openmenu.SetMenuPadding(new Point(2, 4));
            this.openmenu.SetInitiator(this);
            foreach (int x in disabled) { this.openmenu.DisableItem(x); }
            DialogHandler.OpenMenu(this.openmenu);
            this.type = ShopType.Vehicle;
            DialogHandler.TutorialTrigger("t12");
        }

        /// <summary>
        /// Same grid as the buy list, but built from the vehicles DataStore reports as owned, with
        /// nothing disabled. After a sale, update removes the selected entry, or closes the menu
        /// when none are left.
        /// </summary>
        public void OpenSellVehicleMenu() {
            List<Vehicle> list = DataStore.GetOwnedVehicles();

            Image[] icons = new Image[list.Count];
            string[] actions = new string[list.Count];
            string[] descriptions = new string[list.Count];

            int count = 0;
            foreach (Vehicle v in list) {
                Image i = v.Icon;
                i.SetSubtitle(v.CurrentValue.ToString());
                icons[count] = i;
                actions[count] = "4:" + v.VehicleID;
                descriptions[count] = v.Name + '\n' + (int)(v.Miles) + ' ' + LocalizationHandler.GetPhrase("spacemiles") + '\n' + '$' + v.CurrentValue + '\n' + '\n' + v.Description;
                count++;
            }

            this.openmenu = new Menu(icons, actions, descriptions, new Rectangle(SHOPX, 124, DESCWIDTH, DESCHEIGHT), Menu.Layout.Grid, new Point(SHOPX, SHOPY), new Point(SHOPWIDTH, SHOPHEIGHT));
            this.openmenu.ShowBackground = false;
            this.openmenu.IsSkippable = true;
            this.openmenu.SetMenuPadding(new Point(2, 4));
            this.openmenu.SetInitiator(this);

            DialogHandler.OpenMenu(this.openmenu);
            this.type = ShopType.Vehicle;
        }

        /// <summary>
        /// Opens a horizontal strip of owned vehicles whose actions carry the caller's type and the
        /// vehicle ID, as '6:type`ID'. It does nothing when no vehicle is owned. The strip starts
        /// on the vehicle marked InUse (the last such one if several are), otherwise on the first.
        /// </summary>
        public void OpenSelectVehicle(int type) {
            List<Vehicle> list = DataStore.GetOwnedVehicles();
            if (list.Count <= 0) { return; }

            Image[] icons = new Image[list.Count];
            string[] actions = new string[list.Count];
            string[] descriptions = new string[list.Count];

            int select = 0;
            int count = 0;
            foreach (Vehicle v in list) {
                icons[count] = v.Icon;
                actions[count] = "6:" + type + '`' + v.VehicleID;
                descriptions[count] = v.TechnicalSpecs;
                if (v.InUse) { select = count; }
                count++;
            }

            this.vehiclemenu = new Menu(icons, actions, descriptions, new Rectangle(SHOPX, 124, DESCWIDTH, DESCHEIGHT), Menu.Layout.Horizontal, new Point(SHOPX, SHOPY), new Point(SHOPWIDTH, 52));
            this.vehiclemenu.ShowBackground = false;
            this.vehiclemenu.IsSkippable = true;
            this.vehiclemenu.SetMenuPadding(new Point(2, 4));
            this.vehiclemenu.SetInitiator(this);
            this.vehiclemenu.SetSelect(select);

            DialogHandler.OpenMenu(this.vehiclemenu);

            // With a single vehicle there is nothing to choose, so the next menu opens right away
            // on top of the strip. Type 0 opens the option list and type 2 opens the modify slots;
            // type 1 and other values open nothing further.
            if (list.Count == 1) {
                switch (type) {
                    case 0: this.OpenBuyOptionMenu(list[0].VehicleID); break;
                    case 1: break;
                    case 2: this.OpenModifyMenu(list[0].VehicleID); break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Shows, in a horizontal strip, the options from optionlist whose applicable vehicles
        /// include vid, and records vid as selectedvehicle. Each description names every applicable
        /// vehicle by make and model after the 'sofor' phrase. Option 9 is placed at the front of
        /// the strip instead of being appended.
        /// </summary>
        public void OpenBuyOptionMenu(int vid) {
            List<Image> icons = new List<Image>();
            List<string> actions = new List<string>();
            List<string> descriptions = new List<string>();
            List<int> disabled = new List<int>();

            int count = 0;
            foreach (Option o in this.optionlist) {
                bool applies = false;
                string applywords = LocalizationHandler.GetPhrase("sofor");
                for (int i = 0; i < o.ApplicableVehicles.Length; i++) {
                    applywords += ((i > 0) ? ", " : "") + DataStore.GetVehicleByID(o.ApplicableVehicles[i]).Make + " " + DataStore.GetVehicleByID(o.ApplicableVehicles[i]).Model;
                    if (o.ApplicableVehicles[i] == vid) { applies = true; }
                }
                if (applies) {
                    Image i = o.Icon;
                    i.SetSubtitle(o.MSRP.ToString());
                    // Inserting at index 0 pushes every earlier entry one place to the right, so
                    // each disabled index collected so far is raised by one: {0, 2} becomes {1,
                    // 3}.
                    if (o.OptionID == 9) {
                        icons.Insert(0, i);
                        actions.Insert(0, "4:" + o.OptionID);
                        descriptions.Insert(0, o.Name + '\n' + '$' + o.MSRP + '\n' + applywords + '\n' + '\n' + o.Description);
                        List<int> modlist = new List<int>();
                        foreach (int x in disabled) { modlist.Add(x + 1); }
                        disabled = modlist;
                    } else {
                        icons.Add(i);
                        actions.Add("4:" + o.OptionID);
                        descriptions.Add(o.Name + '\n' + '$' + o.MSRP + '\n' + applywords + '\n' + '\n' + o.Description);
                    }
                    
                    if (o.MSRP > DataStore.GetPlayerCurrency()) { disabled.Add(count); }
                    count++;
                }
            }

            // When no option applies, a single placeholder entry with action 'c:0' and the
            // 'snooptions' text is shown, so the menu is never empty.
            if (count == 0) { 
                Image i = new Image(Loader.LoadTexture("Icons"), 0, 0); 
                i.SetSource(64, 288, 32, 32);
                icons.Add(i);
                actions.Add("c:0");
                descriptions.Add(LocalizationHandler.GetPhrase("snooptions"));
            }
            this.openmenu = new Menu(icons.ToArray(), actions.ToArray(), descriptions.ToArray(), new Rectangle(SHOPX, 124, DESCWIDTH, DESCHEIGHT), Menu.Layout.Horizontal, new Point(SHOPX, 42), new Point(SHOPWIDTH, 40));
            this.openmenu.ShowBackground = false;
            this.openmenu.IsSkippable = true;
            this.openmenu.SetMenuPadding(new Point(2, 4));
            this.openmenu.SetInitiator(this);
            foreach (int x in disabled) { this.openmenu.DisableItem(x); }
            DialogHandler.OpenMenu(this.openmenu);
            // selectedvehicle and type are set here. OpenConfirmation and update read them when an
            // entry is chosen.
            this.selectedvehicle = vid;
            this.type = ShopType.Option;

            // While option 9 is not owned, step t13 is requested. Otherwise a state of 't'
            // followed by a two-digit number below 15 jumps to t142: 't13' jumps and 't15' does
            // not. Substring(1, 2) needs the state to be at least three characters long once it
            // starts with 't'.
            if (!DataStore.GetOptionByID(9).Owned) {
                DialogHandler.TutorialTrigger("t13");
            } else if (DialogHandler.TutorialState.Substring(0, 1) == "t" && Convert.ToInt32(DialogHandler.TutorialState.Substring(1, 2)) < 15) {
                DialogHandler.TutorialJump("t142");
            }
        }

        /// <summary>
        /// Grid of owned options for sale. Paint jobs are left out, nothing is disabled, and the
        /// descriptions use the same layout as the buy list.
        /// </summary>
        public void OpenSellOptionMenu() {
            List<Option> list = DataStore.GetOwnedOptions();

            List<Image> icons = new List<Image>();
            List<string> actions = new List<string>();
            List<string> descriptions = new List<string>();

            int count = 0;
            foreach (Option o in list) {
                if (o.OptionType != Option.Type.PaintJob) {
                    string applywords = LocalizationHandler.GetPhrase("sofor");
                    for (int i=0; i<o.ApplicableVehicles.Length; i++) { 
                        applywords += ((i>0)?", ":"")+DataStore.GetVehicleByID(o.ApplicableVehicles[i]).Make+" "+DataStore.GetVehicleByID(o.ApplicableVehicles[i]).Model; 
                    }
                    Image ico = o.Icon;
                    ico.SetSubtitle(o.MSRP.ToString());
                    icons.Add(ico);
                    actions.Add("4:" + o.OptionID);
                    descriptions.Add(o.Name + '\n' + '$' + o.MSRP + '\n' + applywords + '\n' + '\n' + o.Description);
                    count++;
                }
            }

            this.openmenu = new Menu(icons.ToArray(), actions.ToArray(), descriptions.ToArray(), new Rectangle(SHOPX, 124, DESCWIDTH, DESCHEIGHT), Menu.Layout.Grid, new Point(SHOPX, SHOPY), new Point(SHOPWIDTH, SHOPHEIGHT));
            this.openmenu.ShowBackground = false;
            this.openmenu.IsSkippable = true;
            this.openmenu.SetMenuPadding(new Point(2, 4));
            this.openmenu.SetInitiator(this);
            DialogHandler.OpenMenu(this.openmenu);
            this.type = ShopType.Option;
        }

        /// <summary>
        /// Grid of every catalog item except the one named Pizza. The arrays are sized
        /// itemlist.Count - 1, so itemlist must hold exactly one item with that name; with none,
        /// the last item would index past the arrays.
        /// </summary>
        public void OpenBuyItemMenu() {
            Image[] icons = new Image[this.itemlist.Count - 1];
            string[] actions = new string[this.itemlist.Count - 1];
            string[] descriptions = new string[this.itemlist.Count - 1];
            List<int> disabled = new List<int>();

            int count = 0;
            foreach (Item i in this.itemlist) {
                if (i.Name != "Pizza") {
                    int icount = DataStore.GetInventoryItemCount(i.Name);
                    Image ico = i.Icon;
                    ico.SetSubtitle(i.MSRP.ToString());
                    icons[count] = ico;
                    // Carries the item name with a quantity of 1 and the MSRP negated, the same
                    // sign rule as the confirmation's 'h:' step, and ends with '3:0'.
                    actions[count] = "b:" + i.Name + "`1|h:-" + i.MSRP + "|3:0";
                    // The owned count is appended in parentheses only when it is above zero, for
                    // example 'Name (2)'.
                    descriptions[count] = i.Name + ((icount > 0) ? " ("+icount+")" : "") + '\n' + '$' + i.MSRP + '\n' + '\n' + i.Description;
                    if (i.MSRP > DataStore.GetPlayerCurrency()) { disabled.Add(count); }
                    count++;
                }
            }

            this.openmenu = new Menu(icons, actions, descriptions, new Rectangle(SHOPX, 124, DESCWIDTH, DESCHEIGHT), Menu.Layout.Grid, new Point(SHOPX, SHOPY), new Point(SHOPWIDTH, SHOPHEIGHT));
            this.openmenu.ShowBackground = false;
            this.openmenu.IsSkippable = true;
            this.openmenu.SetMenuPadding(new Point(2, 4));
            this.openmenu.SetInitiator(this);
            foreach (int x in disabled) { this.openmenu.DisableItem(x); }
            DialogHandler.OpenMenu(this.openmenu);
            this.type = ShopType.Item;
        }

        /// <summary>
        /// Grid with one entry per inventory name key, each action carrying one unit and the MSRP
        /// without negation. Every description starts with 'Name (count)'. update's selling branch
        /// reads the item name back out of that text, so this format has to stay.
        /// </summary>
        public void OpenSellItemMenu() {
            Dictionary<string, int> list = DataStore.GetInventory();

            Image[] icons = new Image[list.Count];
            string[] actions = new string[list.Count];
            string[] descriptions = new string[list.Count];

            int count = 0;
            foreach (string s in list.Keys) {
                Item i = DataStore.GetItem(s);
                Image ico = i.Icon;
                ico.SetSubtitle(i.MSRP.ToString());
                icons[count] = ico;
                actions[count] = "s:" + i.Name + "`1|h:" + i.MSRP + "|3:0";
                descriptions[count] = i.Name + " (" + list[s] + ")" + '\n' + '$' + i.MSRP + '\n' + '\n' + i.Description;
                count++;
            }

            this.openmenu = new Menu(icons, actions, descriptions, new Rectangle(SHOPX, 124, DESCWIDTH, DESCHEIGHT), Menu.Layout.Grid, new Point(SHOPX, SHOPY), new Point(SHOPWIDTH, SHOPHEIGHT));
            this.openmenu.ShowBackground = false;
            this.openmenu.IsSkippable = true;
            this.openmenu.SetMenuPadding(new Point(2, 4));
            this.openmenu.SetInitiator(this);
            DialogHandler.OpenMenu(this.openmenu);
            this.type = ShopType.Item;
        }

        /// <summary>
        /// Opens the three modification slots for vid and records it as selectedvehicle. The slot
        /// actions carry 1, 2 and 3, the same numbers OpenModifyOptions takes as t for engine, ship
        /// mod and weapon.
        /// </summary>
        public void OpenModifyMenu(int vid) {
            Image[] icons = new Image[3];
            string[] actions = new string[3];
            string[] descriptions = new string[3];

            selectedvehicle = vid;
            Vehicle v = DataStore.GetVehicleByID(vid);
            Image i = v.Paint.Icon;
            i.SetSubtitle(LocalizationHandler.GetPhrase("paint"));
            i = v.Engine.Icon;
            i.SetSubtitle(LocalizationHandler.GetPhrase("engine"));
            icons[0] = i;
            actions[0] = "7:1`" + vid;
            descriptions[0] = LocalizationHandler.GetPhrase("engine") + ": "+v.Engine.Name + '\n' + '\n' + v.Engine.Description;

            i = v.EngineMod.Icon;
            i.SetSubtitle(LocalizationHandler.GetPhrase("shipmod"));
            icons[1] = i;
            actions[1] = "7:2`"+vid;
            descriptions[1] = LocalizationHandler.GetPhrase("shipmod") + ": " + v.EngineMod.Name + '\n' + '\n' + v.EngineMod.Description;

            // Vehicles 0, 1 and 4 get a placeholder icon and the 'snoweapons' text in the weapon
            // slot, and that slot is disabled below. Other vehicles show their current weapon.
            if (vid == 0 || vid == 1 || vid == 4) {
                i = new Image(Loader.LoadTexture("Icons"), 0, 0);
                i.SetSource(32, 288, 32, 32);
                i.SetSubtitle(LocalizationHandler.GetPhrase("weapon"));
                icons[2] = i;
                actions[2] = "7:3`" + vid;
                descriptions[2] = LocalizationHandler.GetPhrase("snoweapons");
            } else {
                i = v.Weapon.Icon;
                i.SetSubtitle(LocalizationHandler.GetPhrase("weapon"));
                icons[2] = i;
                actions[2] = "7:3`" + vid;
                descriptions[2] = LocalizationHandler.GetPhrase("weapon") + ": " + v.Weapon.Name + '\n' + '\n' + v.Weapon.Description;
            }

            this.submenu = new Menu(icons, actions, descriptions, new Rectangle(SHOPX, 124, DESCWIDTH, DESCHEIGHT), Menu.Layout.Horizontal, new Point(SHOPX, 42), new Point(SHOPWIDTH, 52));
            this.submenu.ShowBackground = false;
            this.submenu.IsSkippable = true;
            this.submenu.SetMenuPadding(new Point(2, 4));
            this.submenu.SetInitiator(this);
            if (vid == 0 || vid == 1 || vid == 4) { this.submenu.DisableItem(2); }
            DialogHandler.OpenMenu(this.submenu);
            this.type = ShopType.Option;
            // In tutorial state t15 or t142, a vehicle whose engine mod is already option 9 makes
            // the tutorial jump to t162.
            if (DialogHandler.TutorialState == "t15" || DialogHandler.TutorialState == "t142") {
                if (v.EngineMod.OptionID == 9) {
                    DialogHandler.TutorialJump("t162");
                }
            }
        }

        /// <summary>
        /// Lists the owned options of slot type t that apply to vid, each compared against the part
        /// currently in that slot of selectedvehicle. t counts 0 paint, 1 engine, 2 ship mod, and
        /// any other value weapon. t is also cast straight to Option.Type for the filter, so the
        /// enum's numbering must follow the same order.
        /// </summary>
        public void OpenModifyOptions(int t, int vid) {
            List<Image> icons = new List<Image>();
            List<string> actions = new List<string>();
            List<string> descriptions = new List<string>();
            List<int> disabled = new List<int>();

            Option o = (t == 0) ? DataStore.GetVehicleByID(this.selectedvehicle).Paint : ((t == 1) ? DataStore.GetVehicleByID(selectedvehicle).Engine : ((t==2)?DataStore.GetVehicleByID(selectedvehicle).EngineMod:DataStore.GetVehicleByID(selectedvehicle).Weapon));

            int count = 0;
            foreach (Option x in DataStore.GetOwnedOptions()) {
                if (x.OptionType == (Option.Type)t) {
                    bool applies = false;
                    string applywords = LocalizationHandler.GetPhrase("sofor");
                    for (int i = 0; i < x.ApplicableVehicles.Length; i++) {
                        applywords += ((i > 0) ? ", " : "") + DataStore.GetVehicleByID(x.ApplicableVehicles[i]).Make + " " + DataStore.GetVehicleByID(x.ApplicableVehicles[i]).Model;
                        if (x.ApplicableVehicles[i] == vid) { applies = true; }
                    }
                    if (applies) {
                        Image i = new Image(Loader.LoadTexture("Icons"), 0,0);
                        // Icons are cut from the shared sheet in rows of ten 32-pixel cells,
                        // starting 64 pixels down. Option 23 maps to x = 3 * 32 = 96 and y = 2 *
                        // 32 + 64 = 128.
                        i.SetSource((x.OptionID % 10)*32, (x.OptionID / 10) * 32+64, 32, 32);
                        icons.Add(i);
                        actions.Add("8:" + t + "`" + x.OptionID + "`" + vid+"|c:0");
                        descriptions.Add(x.Name + '\n' + '\n' + x.GetSpecComparison(o));
                        if (x.MSRP > DataStore.GetPlayerCurrency()) { disabled.Add(count); }
                        count++;
                    }
                }
            }
            // A placeholder with action 'c:0' and a 'snomodify' message naming the slot appears
            // when no owned option fits.
            if (count == 0) { 
                Image i = new Image(Loader.LoadTexture("Icons"), 0, 0); 
                i.SetSource(64, 288, 32, 32);
                icons.Add(i);
                actions.Add("c:0");
                descriptions.Add(LocalizationHandler.GetPhrase("snomodify", ((t==2)?LocalizationHandler.GetPhrase("shipmod"): ((t == 1) ? LocalizationHandler.GetPhrase("engine") : ((t==0)?LocalizationHandler.GetPhrase("paint"):LocalizationHandler.GetPhrase("weapon")))).ToLower()));
            }
            // For the ship mod and weapon slots (t above 1), an extra entry is added whose action
            // puts option ID 8 in the slot. It is left out when the current part is option 8 or
            // 21, or when selectedvehicle is 4.
            if (t>1 && o.OptionID != 8 && o.OptionID != 21 && this.selectedvehicle != 4) {
                Image i = new Image(Loader.LoadTexture("Icons"), 0,0); 
                i.SetSource(32, 288, 32, 32);
                icons.Add(i);
                actions.Add("8:" + t + "`8`" + vid + "|c:0");
                descriptions.Add(LocalizationHandler.GetPhrase("sunequip", ((t == 2) ? LocalizationHandler.GetPhrase("shipmod") : ((t == 1) ? LocalizationHandler.GetPhrase("engine") : ((t == 0) ? LocalizationHandler.GetPhrase("paint") : LocalizationHandler.GetPhrase("weapon")))).ToLower()));
            }

            this.openmenu = new Menu(icons.ToArray(), actions.ToArray(), descriptions.ToArray(), new Rectangle(SHOPX, 124, DESCWIDTH, DESCHEIGHT), Menu.Layout.Grid, new Point(SHOPX, SHOPY), new Point(SHOPWIDTH, SHOPHEIGHT));
            // Unlike the other lists, this one draws its background.
            this.openmenu.ShowBackground = true;
            this.openmenu.IsSkippable = true;
            this.openmenu.SetMenuPadding(new Point(2, 4));
            this.openmenu.SetInitiator(this);
            DialogHandler.OpenMenu(this.openmenu);
        }

        /// <summary>
        /// Refreshes the vehicle strip and the selected modification slot from the vehicle's
        /// current parts in DataStore. It needs vehiclemenu and submenu to have been opened by
        /// OpenSelectVehicle and OpenModifyMenu. The slot comes from submenu.SelectedIndex: 0
        /// engine, 1 ship mod, anything else weapon.
        /// </summary>
        public void UpdateModification() {
            Vehicle v = DataStore.GetVehicleByID(this.selectedvehicle);

            this.vehiclemenu.SelectedItem.SetDescription(v.TechnicalSpecs);
            this.vehiclemenu.UpdateDescription();

            Image i = (this.submenu.SelectedIndex == 0) ? v.Engine.Icon : ((this.submenu.SelectedIndex == 1) ? v.EngineMod.Icon : v.Weapon.Icon);
            i.SetSubtitle((this.submenu.SelectedIndex == 0) ? LocalizationHandler.GetPhrase("engine") : (this.submenu.SelectedIndex == 1) ? LocalizationHandler.GetPhrase("shipmod") : LocalizationHandler.GetPhrase("weapon"));
            this.submenu.ChangeImage(this.submenu.SelectedIndex, i);

            MenuItem m = this.submenu.SelectedItem;
            m.SetDescription((this.submenu.SelectedIndex == 0) ? LocalizationHandler.GetPhrase("engine") + ": " + v.Engine.Name + '\n' + '\n' + v.Engine.Description : ((this.submenu.SelectedIndex == 1) ? LocalizationHandler.GetPhrase("shipmod") + ": " + v.EngineMod.Name + '\n' + '\n' + v.EngineMod.Description : LocalizationHandler.GetPhrase("weapon") + ": " + v.Weapon.Name + '\n' + '\n' + v.Weapon.Description));
            this.submenu.UpdateDescription();
        }

        #endregion

        /// <summary>
        /// Only flags the change. The work happens in the next update, after base.update has run.
        /// </summary>
        public void UpdateStatus() {
            this.changed = true;
        }

        /// <summary>
        /// Appends the vehicle to the buy catalog. This method leaves openmenu untouched, so the
        /// vehicle appears only when OpenBuyVehicleMenu next builds the list.
        /// </summary>
        public void AddVehicleToList(int id) {
            this.vehiclelist.Add(DataStore.GetVehicleByID(id));
        }

        /// <summary>
        /// Runs base.update first. If changed is set, it then brings the open lists and the main
        /// menu in line with DataStore for the current state and type. openmenu and typemenu are
        /// used without null checks, so that branch expects both to have been built.
        /// </summary>
        public override void update(double time) {
            base.update(time);

            if (this.changed) {

                int count = 0;
                if (state == ShopState.Buying) {
                    switch (this.type) {
                        case ShopType.Vehicle:
                            Vehicle removed = null;
                            // Walks vehiclelist in the order OpenBuyVehicleMenu built the grid. An
                            // owned vehicle's entry is removed at count, and count is stepped back
                            // so the next vehicle reuses that index. For [A, B, C] with B owned,
                            // B's entry at 1 is removed and C is then handled at index 1.
                            foreach (Vehicle v in vehiclelist) { 
                                if (v.Owned) { 
                                    openmenu.RemoveItem(count); 
                                    removed = v; 
                                    count--;
                                } else if (v.CurrentValue > DataStore.GetPlayerCurrency()) { 
                                    openmenu.DisableItem(count); 
                                } else { 
                                    openmenu.EnableItem(count); 
                                }
                                count++;
                            }
                            // Only the last owned vehicle found is taken out of vehiclelist.
                            if (removed != null) {
                                vehiclelist.Remove(removed);
                            }
                            // When DataStore has no new vehicles left, the type menu's vehicles
                            // entry is disabled. If Steam is available, the achievement is also
                            // requested.
                            if (DataStore.GetNewVehicles().Count <= 0) {
                                typemenu.DisableItem(0);
                                if (SteamHandler.CanWeSteam) {
                                    SteamHandler.RequestAchievementAssignment("a_allships");
                                }
                            }
                            // Re-enables the main menu's sell (1) and modify (2) entries.
                            EnableItem(1);
                            EnableItem(2);
                            break;
                        case ShopType.Option:
                            bool hasPaint = false;
                            Option removedo = null;
                            // Scans the whole option catalog. Any owned option sets removedo, with
                            // the last one winning, and an owned paint job also sets hasPaint.
                            foreach (Option o in optionlist) { if (o.Owned) { if (o.OptionType == Option.Type.PaintJob) { hasPaint = true; } removedo = o; } }
                            if (removedo != null) {
                                if (removedo.OptionID == 9) {
                                    DialogHandler.TutorialTrigger("t14");
                                }
                                optionlist.Remove(removedo);
                            }
                            // The chosen entry is removed by the menu's selected index rather than
                            // by its position in optionlist.
                            this.openmenu.RemoveItem(this.openmenu.SelectedIndex);
                            // Re-disables unaffordable options that apply to selectedvehicle,
                            // counting them in catalog order. For vehicle 0 while option 9 is not
                            // yet owned, the index is shifted by one for every option except the
                            // one excluded by name.
                            foreach (Option o in optionlist) {
                                if (o.ApplicableToVehicle(this.selectedvehicle)) {
                                    if (o.MSRP > DataStore.GetPlayerCurrency()) { openmenu.DisableItem(count + ((selectedvehicle == 0 && !DataStore.GetOptionByID(9).Owned && o.Name != "Sweet Pipes") ? 1 : 0)); }
                                    count++;
                                }
                            }

                            // After a paint job is bought, the vehicle's strip entry gets the
                            // vehicle's current icon and specs.
                            if (hasPaint) {
                                Vehicle v = DataStore.GetVehicleByID(this.selectedvehicle);
                                this.vehiclemenu.ChangeImage(this.vehiclemenu.SelectedIndex, v.Icon);
                                this.vehiclemenu.SelectedItem.SetDescription(v.TechnicalSpecs);
                                this.vehiclemenu.UpdateDescription();
                            }

                            // The main menu's modify entry (2) is enabled only when no owned paint
                            // was found.
                            if (!hasPaint) { EnableItem(2); }
                            if (DataStore.GetNewOptions().Count <= 0) { typemenu.DisableItem(1); }
                            break;
                        case ShopType.Item:
                            // Same walk as OpenBuyItemMenu, skipping Pizza, so count matches the
                            // grid index. The selected entry's description is rewritten with the
                            // new owned count.
                            foreach (Item i in itemlist) {
                                if (i.Name != "Pizza") {
                                    if (i.MSRP > DataStore.GetPlayerCurrency()) { openmenu.DisableItem(count); }
                                    if (count == this.openmenu.SelectedIndex) { 
                                        openmenu.SelectedItem.SetDescription(i.Name + " (" + DataStore.GetInventoryItemCount(i.Name) + ")" + '\n' + '$' + i.MSRP + '\n' + '\n' + i.Description); 
                                    }
                                    count++;
                                }
                            }
                            openmenu.UpdateDescription();
                            // A change while the entry at index 3 is selected requests a tutorial
                            // step that depends on demo mode and the current tutorial state.
                            if (openmenu.SelectedIndex == 3) {
                                if (TheGame.DEMOMODE) {
                                    DialogHandler.TutorialTrigger("t14");
                                } else if (DialogHandler.TutorialState == "t162") {
                                    DialogHandler.TutorialTrigger("t162");
                                } else {
                                    DialogHandler.TutorialTrigger("t16");
                                }
                            }

                            break;
                        default: break;
                    }

                } else if (state == ShopState.Selling) {
                    switch (this.type) {
                        case ShopType.Vehicle:
                            // When the last vehicle is sold, the list closes and both the type
                            // entry and the main menu's modify entry are disabled. Otherwise only
                            // the sold entry is removed.
                            if (DataStore.GetOwnedVehicles().Count <= 0) {
                                openmenu.Close();
                                this.typemenu.DisableItem(0);
                                DisableItem(2);
                            } else { 
                                openmenu.RemoveItem(openmenu.SelectedIndex);
                            }
                            break;
                        case ShopType.Option:
                            // Same pattern for options, using the type menu's options entry.
                            if (DataStore.GetOwnedOptions(false).Count <= 0) {
                                openmenu.Close();
                                this.typemenu.DisableItem(1);
                            } else {
                                openmenu.RemoveItem(openmenu.SelectedIndex);
                            }
                            // Options DataStore reports as new are added back to optionlist if
                            // missing, so OpenBuyOptionMenu can offer a sold option again.
                            foreach (Option o in DataStore.GetNewOptions()) {
                                if (!this.optionlist.Contains(o)) {
                                    this.optionlist.Add(o);
                                }
                            }
                            break;
                        case ShopType.Item:
                            if (!DataStore.InventoryHasItems()) {
                                openmenu.Close();
                                this.typemenu.DisableItem(2);
                            } else { 
                                // The item name is taken from the description up to the space
                                // before '('. For 'Rope (3)', IndexOf gives 5 and Substring(0, 4)
                                // returns 'Rope'. This depends on the format written by
                                // OpenSellItemMenu.
                                Item i = DataStore.GetItem(openmenu.SelectedItem.Description.Substring(0, openmenu.SelectedItem.Description.IndexOf("(") - 1));
                                int icount = DataStore.GetInventoryItemCount(i.Name);
                                // The entry is removed when no units are left; otherwise its count
                                // is refreshed.
                                if (icount == 0) {
                                    openmenu.RemoveItem(openmenu.SelectedIndex);
                                } else {
                                    openmenu.SelectedItem.SetDescription(i.Name + " (" + icount + ")" + '\n' + '$' + i.MSRP + '\n' + '\n' + i.Description);
                                    openmenu.UpdateDescription();
                                }
                            }
                            break;
                        default: break;
                    }
                }
                // Skips the description refresh when removals have left the list empty.
                if (openmenu.ItemCount > 0) {
                    openmenu.UpdateDescription();
                }
                // With no owned vehicles, options or items, the main menu's sell entry is disabled
                // and the type menu is closed.
                if (DataStore.GetOwnedVehicles().Count <= 0 && DataStore.GetOwnedOptions(false).Count <= 0 && !DataStore.InventoryHasItems()) { DisableItem(1); typemenu.Close(); }
                // The currency text is refreshed after every flagged change, whichever branch ran.
                currency.SetText("$"+DataStore.GetPlayerCurrency(), false);
                this.changed = false;
            }
            // This check sits outside the changed block, so it runs every frame: whenever the shop
            // itself is the current dialog, state returns to MainMenu.
            if (DialogHandler.CurrentDialog == this) {
                state = ShopState.MainMenu;
            }
        }

        /// <summary>
        /// Draws the main menu first, then the empty shop panel and the currency box over it.
        /// </summary>
        public override void draw(Rectangle viewport, SpriteBatch batch) {
            base.draw(viewport, batch);

            shop.draw(viewport, batch);
            currency.draw(viewport, batch);
        }
    }
}
