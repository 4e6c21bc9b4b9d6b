/*
 * Models one purchasable vehicle option, which can be a paint job, engine, engine mod or weapon.
 * Its stats are fixed by the constructor, and two flags track whether it is owned and equipped.
 * The text properties format those stats for display: mass is multiplied by 1000 and shown with an
 * "sp" suffix, and boost is multiplied by 100 and shown as a percent. GetSpecComparison builds the
 * same text, marking each stat with DialogHandler.UP, DOWN or "=" against another option. Buy,
 * Sell, Equip and Unequip only flip the flags, and nothing links equipped to owned.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using Pizzarian.util;

namespace Pizzarian.disp
{
    class Option
    {
        private int optionid;
        private String idcode;
        private String name;
        private String description;
        private Type type;
        private int msrp;
        private int coolness;
        private float mass;
        private float power;//this includes weapon damage
        private float boost;
        private int fueluse;

        /// <summary>
        /// IDs of the vehicles this option fits, searched by ApplicableToVehicle, which reads its
        /// Length and so needs it to be non-null.
        /// </summary>
        private int[] vehicles;

        private bool owned;
        private bool equipped;

        public enum Type
        {
            PaintJob, Engine, EngineMod, Weapon
        }

        /// <summary>
        /// Parameters map as j to msrp, c to coolness, m to mass, p to power, b to boost, f to
        /// fueluse and v to vehicles; the array is kept by reference, so later changes by the
        /// caller show through ApplicableVehicles.
        /// </summary>
        public Option(int id, String code, Type t, String n, String d, 
            int j, int c, float m, float p, float b, int f, int[] v)
        {
            optionid = id;
            idcode = code;
            type = t;
            name = n;
            description = d;
            msrp = j;
            coolness = c;
            mass = m;
            power = p;
            boost = b;
            fueluse = f;
            vehicles = v;

            // A new option always starts unowned and unequipped.
            owned = false;
            equipped = false;
        }

        public int OptionID { get { return optionid; } }
        public String IDCode { get { return idcode; } }
        public String Name { get { return name; } }
        public String Description { get { return description; } }

        public Type OptionType { get { return type; } }

        public int MSRP { get { return msrp; } }

        public int CoolnessFactor { get { return coolness; } }

        public float Mass { get { return mass; } }

        public float Power { get { return power; } } //this includes weapon damage

        public float Boost { get { return boost; } }
        public int FuelConsumption { get { return fueluse; } }

        public String TechnicalSpecs
        {
            get
            {
                String ts = "";

                // Each of the four enum values has a case; any other cast value leaves the string
                // empty.
                switch (type)
                {
                    case Type.PaintJob:
                        ts += "Coolness: "+coolness;
                        break;
                    case Type.Engine:
                        ts += "Power: " + power + '\n';
                        // Mass is stored scaled down, so 0.25 is shown as "Mass: 250sp".
                        ts += "Mass: " + (mass*1000) + "sp";

                        // Optional lines are added with a leading newline, so the text never ends
                        // in a trailing newline.
                        if(coolness != 0)
                        ts += '\n' + "Coolness: "+coolness;
                        
                        break;
                    case Type.EngineMod:
                        // Zero power or boost lines are left out; each ends in '\n' because the
                        // Mass line always follows.
                        if(power != 0)
                        ts += "Additional Power: " + power + '\n';
                        if(boost != 0)
                        ts += "Power Boost: " + (boost*100) + '%' + '\n';
                        
                        ts += "Mass: " + (mass * 1000) + "sp";

                        if (coolness != 0)
                        ts += '\n' + "Coolness: "+coolness;
                        
                        break;
                    case Type.Weapon:
                        ts += "Damage: " + power + '\n';
                        ts += "Mass: " + (mass * 1000) + "sp";

                        if (coolness != 0)
                        ts += '\n' + "Coolness: "+coolness;
                        break;
                }

                return ts;
            }
        }

        public Image Icon
        {
            get
            {
                Image img = new Image(Loader.LoadTexture("Icons"), 0, 0);
                // Icons sit in a 10-column grid of 32x32 cells starting 64 pixels down, so
                // OptionID 23 maps to x=96, y=128. A new Image is built on every access.
                img.SetSource((OptionID % 10) * 32, (OptionID / 10) * 32 + 64, 32, 32);
                return img;
            }
        }

        public int[] ApplicableVehicles { get { return vehicles; } }

        public bool Owned { get { return owned; } }
        public bool Equipped { get { return equipped; } }

        /// <summary>
        /// Compares this option's stats with o's, which must not be null. A higher value always
        /// gets UP, even for mass. For example, power 5 against 3 gives "Power: 5 " plus UP. Which
        /// lines appear depends only on this option's nonzero values, so a stat that only o has is
        /// not shown.
        /// </summary>
        public String GetSpecComparison(Option o)
        {
            String spec = "";

            switch (type)
            {
                case Type.PaintJob:
                    spec += "Coolness: " + coolness + " " + (coolness > o.CoolnessFactor ? DialogHandler.UP
                        : (coolness < o.CoolnessFactor ? DialogHandler.DOWN : "="));
                    break;
                case Type.Engine:
                    spec += "Power: " + power + " " + (power > o.Power ? DialogHandler.UP
                        : (power < o.Power ? DialogHandler.DOWN : "=")) + '\n';
                    spec += "Mass: " + mass*1000 + "sp " + (mass > o.Mass ? DialogHandler.UP
                        : (mass < o.Mass ? DialogHandler.DOWN : "="));

                    if (coolness != 0)
                        spec += '\n' + "Coolness: " + coolness + " " + (coolness > o.CoolnessFactor ? DialogHandler.UP
                            : (coolness < o.CoolnessFactor ? DialogHandler.DOWN : "="));

                    break;
                case Type.EngineMod:
                    if(power != 0)
                    spec += "Additional Power: " + power + " " + (power > o.Power ? DialogHandler.UP
                        : (power < o.Power ? DialogHandler.DOWN : "=")) + '\n';

                    if(boost!=0)
                    spec += "Power Boost: " + (boost * 100) + "% " + (boost > o.Boost ? DialogHandler.UP
                        : (boost < o.Boost ? DialogHandler.DOWN : "=")) + '\n';
                    
                    spec += "Mass: " + (mass * 1000) + "sp " + (mass > o.Mass ? DialogHandler.UP
                        : (mass < o.Mass ? DialogHandler.DOWN : "="));

                    if (coolness != 0)
                        spec += '\n' + "Coolness: " + coolness + " " + (coolness > o.CoolnessFactor ? DialogHandler.UP
                            : (coolness < o.CoolnessFactor ? DialogHandler.DOWN : "="));

                    break;
                case Type.Weapon:
                    spec += "Damage: " + power + " " + (power > o.Power ? DialogHandler.UP
                        : (power < o.Power ? DialogHandler.DOWN : "=")) + '\n';
                    spec += "Mass: " + (mass * 1000) + "sp " + (mass > o.Mass ? DialogHandler.UP
                        : (mass < o.Mass ? DialogHandler.DOWN : "="));

                    if (coolness != 0)
                        spec += '\n' + "Coolness: " + coolness + " " + (coolness > o.CoolnessFactor ? DialogHandler.UP
                            : (coolness < o.CoolnessFactor ? DialogHandler.DOWN : "="));

                    break;
            }

            return spec;
        }

        /// <summary>
        /// Linear scan for an exact ID match; an empty array returns false.
        /// </summary>
        public bool ApplicableToVehicle(int vid)
        {
            for (int i = 0; i < vehicles.Length; i++)
                if (vehicles[i] == vid)
                    return true;

            return false;
        }

        /// <summary>
        /// These only set the owned flag and do nothing with msrp or the equipped state.
        /// </summary>
        public void Buy() { owned = true; }
        public void Sell() { owned = false; }

        /// <summary>
        /// Equip does not check Owned and does not unequip other options of the same type.
        /// </summary>
        public void Equip()
        {
            equipped = true;
        }

        public void Unequip()
        {
            equipped = false;
        }
    }
}
