/*
 * Models one vehicle. Fixed base stats are combined with four equipped Options (paint, engine,
 * engine mod, weapon), whose values are summed into the derived stats, value and costs. The class
 * also holds a cargo bay of Items, market, ownership and in-use flags, current durability, and a
 * trip meter plus weapon usage that CalculateFuelCosts charges until ResetTripMeter clears them.
 * CurrentValue, TotalMass, Acceleration, Coolness, FuelUse, Icon, Buy and Sell read the options
 * directly, so the Set methods must have supplied them first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pizzarian.util;

namespace Pizzarian.disp {
    class Vehicle {
        private int vehicleid;
        private string make;
        private string model;
        private int year;
        private string description;
        private float miles;
        private int msrp;
        private float mass;
        private int coolness;
        private int maxdurability;
        private int curdurability;

        private Option paint;
        private Option engine;
        private Option enginemod;
        private Option weapon;

        /// <summary>
        /// Its length follows BayCapacity once SetEngineMod has run.
        /// </summary>
        private Item[] bayitems;
        private int baycapacity;
        private int currentitem;

        //actual vehicle
        private bool available;
        private bool owned;
        private bool inuse;
        //tracking trip related stuff
        private float tripmeter;
        /// <summary>
        /// Accumulated by Shoot, charged in CalculateFuelCosts and cleared by ResetTripMeter.
        /// </summary>
        private int weaponusage;

        public Vehicle(int id, string mk, string mdl, int y, string d, float sm, int j, float m, int c, int bc, int md) {
            vehicleid = id;
            make = mk;
            model = mdl;
            year = y;
            description = d;
            miles = sm;
            msrp = j;
            mass = m;
            coolness = c;
            baycapacity = bc;
            maxdurability = md;
            curdurability = maxdurability;
            bayitems = new Item[baycapacity];
            tripmeter = 0;
            weaponusage = 0;
        }
        /**
         * getters and setters
         */
        public int VehicleID { get { return vehicleid; } }
        public string Name { get { return year + " " + make + " " + model; } }
        public string Make { get { return make; } }
        public string Model { get { return model; } }
        public int Year { get { return year; } }
        public string Description { get { return description; } }
        /// <summary>
        /// First letter of make, first letter of model and the last two digits of the year.
        /// Example: make Xa, model Yb, year 1998 gives XY98. The year must have four digits.
        /// </summary>
        public string IDCode { get { return make.Substring(0, 1) + model.Substring(0, 1) + year.ToString().Substring(2, 2); } }

        public float Miles {
            get { return miles; }
            set {
                // Adds only the change to the trip meter. Example: going from 100 to 130 miles
                // adds 30.
                float delta = miles;
                this.miles = value;
                this.tripmeter += (miles - delta);
            }
        }
        public int MSRP { get { return msrp; } }
        public Option Paint { get { return paint; } }
        public Option Engine { get { return engine; } }
        public Option EngineMod { get { return enginemod; } }
        public Option Weapon { get { return weapon; } }

        /// <summary>
        /// Depreciation factor = 0.8 − miles/20000 − (2010 − year)/50, kept within 0.1–1. Example:
        /// msrp 10000, 2000 miles, year 2005 gives 0.8 − 0.1 − 0.1 = 0.6, so 6000 plus the four
        /// option prices.
        /// </summary>
        public int CurrentValue { get { return (int)(msrp * MathHelper.Clamp(.8f - miles / 20000 - (2010 - year) / 50f, 0.1f, 1f) + paint.MSRP + engine.MSRP + enginemod.MSRP + weapon.MSRP); } }

        public float TotalMass { get { return mass + engine.Mass + enginemod.Mass + weapon.Mass; } }
        /// <summary>
        /// Example: engine power 80, mod power 5, boost 0.2 gives (50 + 10 + 5) × 1.2 = 78, so
        /// CruisingSpeed is 117.
        /// </summary>
        public float Acceleration { get { return (50 + (engine.Power - 50) / 3 + enginemod.Power) * (1 + enginemod.Boost); } }
        public int Coolness { get { return coolness + paint.CoolnessFactor + engine.CoolnessFactor + enginemod.CoolnessFactor + weapon.CoolnessFactor; } }

        public float WeaponPower { get { return weapon.Power; } }

        public float CruisingSpeed { get { return Acceleration * 1.5f; } }

        public int CurrentDurability { get { return curdurability; } }
        /// <summary>
        /// Normally durability 0 counts as destroyed. When the vehicle is owned, in use and
        /// ToTheLimitLevel is 5, it must reach −1.
        /// </summary>
        public bool IsDestroyed { get { int toleranceLevel = 0; if (owned && inuse && DataStore.ToTheLimitLevel == 5) { toleranceLevel = -1; } return CurrentDurability <= toleranceLevel; } }
        public int MaxDurability {
            get {
                // An engine mod with OptionID 38 adds 2; BayCapacity adds 1 in the same way for
                // OptionID 37.
                return maxdurability + (enginemod != null && enginemod.OptionID == 38 ? 2 : 0);
            }
        }
        public float FuelUse {
            get {
                return engine.FuelConsumption + enginemod.FuelConsumption;
            }
        }
        public int BayCapacity {
            get {
                return baycapacity + (enginemod != null && enginemod.OptionID == 37 ? 1 : 0);
            }
        }
        public Item[] BayItems { get { return bayitems; } }
        public string TechnicalSpecs {
            get {
                return "Durability: " + MaxDurability + '\n'
                    + "Bay Capacity: " + BayCapacity + '\n'
                    + "Cruising Speed: " + Math.Round(CruisingSpeed) + "sm/s" + '\n'
                    + "Coolness Factor: " + Coolness + (this.Weapon == null || WeaponPower == 0 ? "" : '\n' + "Weapon Power: " + WeaponPower);
            }
        }

        public Image Icon {
            get { 
                Image icon = new Image(Loader.LoadTexture("Icons"), 0, 0);
                // Loads the Icons texture on every read. It picks a 32×32 cell: the column comes
                // from VehicleID, and the row is 0 or 1 by the paint OptionID's parity.
                icon.SetSource((VehicleID) * 32, (Paint.OptionID % 2) * 32, 32, 32);
                return icon;
            }
        }

        public void SetPaint(Option p) {
            if (paint != null) {
                paint.Unequip();
            }
            paint = p;
            paint.Equip();
        }

        public void SetEngine(Option e) {
            if (engine != null) {
                engine.Unequip();
            }
            engine = e;
            engine.Equip();
        }

        public void SetEngineMod(Option em) {
            if (enginemod != null) {
                enginemod.Unequip();
            }
            // Keeps the damage taken across the swap. Example: max 10 and current 7, then a mod
            // with OptionID 38 gives max 12 and current 9.
            int delta = this.MaxDurability;
            enginemod = em;
            enginemod.Equip();
            // Array.Resize truncates when shrinking, so items past the new capacity are dropped.
            Array.Resize(ref bayitems, BayCapacity);
            this.curdurability += MaxDurability - delta;
        }

        public void SetWeapon(Option w) {
            if (weapon != null) {
                weapon.Unequip();
            }
            weapon = w;
            weapon.Equip();
        }

        public int CurrentBayItem { get { return currentitem; } set { currentitem = value; } }

        /// <summary>
        /// Matches by Name and skips empty slots.
        /// </summary>
        public bool HasItemInBay(string itemname) {
            foreach (Item i in bayitems) {
                if (i != null && i.Name == itemname) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the item displaced from slot p, or null when p is out of range or the slot was
        /// empty.
        /// </summary>
        public Item PlaceItemInBay(Item i, int p) {
            if (p < 0 || p >= BayCapacity) {
                return null;
            }
            Item previousitem = bayitems[p];
            bayitems[p] = i;
            return previousitem;
        }

        public Item RemoveItemFromBay(int p) {
            if (p < 0 || p >= BayCapacity) {
                return null;
            }
            Item temp = bayitems[p];
            bayitems[p] = null;
            return temp;
        }

        public bool Available { get { return available; } }
        public bool Owned { get { return owned; } }
        public bool InUse { get { return inuse; } }

        public void OnTheMarket() {
            this.available = true;
        }
        public void OffTheMarket() {
            this.available = false;
        }
        /// <summary>
        /// Sets the flag and forwards to every option, so all four must be set.
        /// </summary>
        public void Buy() {
            owned = true; 
            paint.Buy();
            engine.Buy();
            enginemod.Buy();
            weapon.Buy();
        }
        public void Sell() {
            owned = false; 
            paint.Sell();
            engine.Sell();
            enginemod.Sell();
            weapon.Sell();
        }
        public void Drive() {
            this.inuse = true;
        }
        public void Park() {
            this.inuse = false;
        }
        public void Damage(int d) {
            // Damage above the current durability floors at 0. At ToTheLimitLevel 5, a hit taken
            // at 0 gives −1 instead. Example: durability 3 and damage 5 gives 0.
            this.curdurability = curdurability < d ? (DataStore.ToTheLimitLevel == 5 && curdurability == 0 ? -1 : 0): curdurability - d;
        }
        public void Shoot(int e) {
            this.weaponusage += e;
        }
        public void Repair() {
            this.curdurability = MaxDurability;
        }
        public void Repair (int d)
        {
	        this.curdurability = (curdurability + d) > MaxDurability ? MaxDurability : (curdurability + d);
        }
        public int CalculateFuelCosts() {
            // Example: tripmeter 5000 and FuelUse 2 give 10; weapon usage 20 with consumption 2
            // adds 4; the total is 14.
            return (int)(tripmeter * FuelUse / 1000 + (weapon == null? 0 : (weaponusage * weapon.FuelConsumption / 10)));
        }
        public int CalculateRepairEstimate() {
            return CalculateRepairEstimate(MaxDurability - curdurability);
        }
        public int CalculateRepairEstimate(int damage) {
            // Damaged fraction times a twentieth of CurrentValue. Example: 3 of 12 damaged at
            // value 8000 gives 0.25 × 400 = 100.
            return (int)((1f*damage) / MaxDurability * (this.CurrentValue / 20f));
        }
        //reset tripmeter after driving to another location
        public void ResetTripMeter()
        {
            tripmeter = 0;
            weaponusage = 0;
        }

        public Vehicle Duplicate() {
            // Copies base stats and re-equips the same Option references, calling Equip on each
            // again. Flags, bay contents, damage and trip data are not copied, so the copy starts
            // at full MaxDurability.
            Vehicle vehicle = new Vehicle(vehicleid, make, model, year, description, miles, msrp, mass, coolness, baycapacity, maxdurability);
            vehicle.SetEngine(engine);
            vehicle.SetEngineMod(enginemod);
            vehicle.SetPaint(paint);
            vehicle.SetWeapon(weapon);
            return vehicle;
        }
    }
}
