/*
 * An on-screen keyboard menu. It builds a grid of one-character keys plus space, backspace and
 * finish keys, and pairs each key with an action string. The text being typed is shown in a
 * TextContainer placed above the grid. The key actions name TEAdd and TEBack; AddChar and
 * Backspace edit the stored text and push each change to the container. Both update textpos, the
 * character count that limits the length.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Pizzarian.util;

namespace Pizzarian.disp
{
    class TextEntry : Menu
    {

        /// <summary>
        /// Upper bound on typed characters. Once it is reached, AddChar overwrites the last
        /// character instead of appending.
        /// </summary>
        private int maxlength;
        private string enteredtext;
        /// <summary>
        /// Character count as tracked by AddChar and Backspace. It starts at the initial text's
        /// length and gates both methods.
        /// </summary>
        private int textpos;
        private TextContainer textcontainer;

        /// <summary>
        /// Only upper and lower case letters are enabled here, so the grid has 26 + 26 + 3 = 55
        /// keys. f names the function that the final key runs.
        /// </summary>
        public TextEntry(string t, int l, string f)
            : base(GetItems(true, true, false, false), GetActions(f, true, true, false, false), Layout.Grid, new Point(80, 96), new Point(240, 128)) {
            enteredtext = t;
            maxlength = l;
            textpos = enteredtext.Length;
            Vector2 lettersize = DialogHandler.Font.MeasureString("M");
            // Puts the text box above the menu's position, offset by the height of a capital M in
            // the dialog font plus a 16-pixel gap.
            textcontainer = new TextContainer(enteredtext, maxlength, new Point(pos.X, pos.Y - (16 + (int)lettersize.Y)));
            textcontainer.Open();
        }

        /// <summary>
        /// Builds the key labels in a fixed order: uppercase, lowercase, digits, four symbol runs,
        /// then space, LEFT and END. The array size adds up each enabled group plus those 3 fixed
        /// keys.
        /// </summary>
        private static string[] GetItems(bool upper, bool lower, bool number, bool symbol)
        {
            int totallength = (upper ? 26 : 0) + (lower ? 26 : 0) + (number ? 10 : 0) + (symbol ? 32 : 0) + 3;
            string[] list = new string[totallength];
            int counter = 0;
            int ascii = 0;
            if (upper)
            {
                ascii = 65;
                for (int i = 0; i < 26; i++)
                {
                    list[i] = char.ConvertFromUtf32(ascii + i);
                }
                counter += 26;
            }
            if (lower)
            {
                ascii = 97;
                for (int i = 0; i < 26; i++)
                {
                    list[i + counter] = char.ConvertFromUtf32(ascii + i);
                }
                counter += 26;
            }
            if (number)
            {
                ascii = 48;
                for (int i = 0; i < 10; i++)
                {
                    list[i + counter] = char.ConvertFromUtf32(ascii + i);
                }
                counter += 10;
            }
            // The four runs cover code points 33–47, 58–64, 91–96 and 123–126. That is 15 + 7 + 6
            // + 4 = 32 entries, matching the 32 counted in the array size.
            if (symbol)
            {
                ascii = 33;
                for (int i = 0; i < 15; i++)
                {
                    list[i + counter] = char.ConvertFromUtf32(ascii + i);
                }
                counter += 15;
                ascii = 58;
                for (int i = 0; i < 7; i++)
                {
                    list[i + counter] = char.ConvertFromUtf32(ascii + i);
                }
                counter += 7;
                ascii = 91;
                for (int i = 0; i < 6; i++)
                {
                    list[i + counter] = char.ConvertFromUtf32(ascii + i);
                }
                counter += 6;
                ascii = 123;
                for (int i = 0; i < 4; i++)
                {
                    list[i + counter] = char.ConvertFromUtf32(ascii + i);
                }
                counter += 4;
            }
            // counter now equals the number of character keys, so the three fixed keys always fill
            // the last three slots.
            list[counter] = " ";
            list[counter + 1] = DialogHandler.LEFT;
            list[counter + 2] = DialogHandler.END;
            return list;
        }

        /// <summary>
        /// Mirrors GetItems group by group and index by index, so action n belongs to label n. Any
        /// change to one ordering must be made in the other. Each action is "f:" plus a name, a
        /// backtick and an argument.
        /// </summary>
        private static string[] GetActions(string function, bool upper, bool lower, bool number, bool symbol)
        {
            int totallength = (upper ? 26 : 0) + (lower ? 26 : 0) + (number ? 10 : 0) + (symbol ? 32 : 0) + 3;
            string[] list = new string[totallength];
            int counter = 0;
            int ascii = 0;
            if (upper)
            {
                ascii = 65;
                for (int i = 0; i < 26; i++)
                {
                    list[i] = "f:TEAdd`" + char.ConvertFromUtf32(ascii + i);
                }
                counter += 26;
            }
            if (lower)
            {
                ascii = 97;
                for (int i = 0; i < 26; i++)
                {
                    list[i + counter] = "f:TEAdd`" + char.ConvertFromUtf32(ascii + i);
                }
                counter += 26;
            }
            if (number)
            {
                ascii = 48;
                for (int i = 0; i < 10; i++)
                {
                    list[i + counter] = "f:TEAdd`" + char.ConvertFromUtf32(ascii + i);
                }
                counter += 10;
            }
            if (symbol)
            {
                ascii = 33;
                for (int i = 0; i < 15; i++)
                {
                    list[i + counter] = "f:TEAdd`" + char.ConvertFromUtf32(ascii + i);
                }
                counter += 15;
                ascii = 58;
                for (int i = 0; i < 7; i++)
                {
                    list[i + counter] = "f:TEAdd`" + char.ConvertFromUtf32(ascii + i);
                }
                counter += 7;
                ascii = 91;
                for (int i = 0; i < 6; i++)
                {
                    list[i + counter] = "f:TEAdd`" + char.ConvertFromUtf32(ascii + i);
                }
                counter += 6;
                ascii = 123;
                for (int i = 0; i < 4; i++)
                {
                    list[i + counter] = "f:TEAdd`" + char.ConvertFromUtf32(ascii + i);
                }
                counter += 4;
            }
            list[counter] = "f:TEAdd` ";
            list[counter+1] = "f:TEBack`" + Displayable.reserveduid;
            // The finish key calls the caller-supplied function with argument 0. A "c:" part
            // carrying the reserved uid is joined on with '|'.
            list[counter+2] = "f:" + function + "`0|c:" + Displayable.reserveduid;
            return list;
        }

        /// <summary>
        /// Appends while below maxlength; at the limit it replaces the last character. Example:
        /// maxlength 3 with "abc", adding "d" gives "abd". It always returns true.
        /// </summary>
        public bool AddChar(string c)
        {
            if (textpos < maxlength)
            {
                enteredtext += c;
                textpos++;
            }
            else
            {
                enteredtext = enteredtext.Remove(enteredtext.Length - 1);
                enteredtext += c;
            }
            textcontainer.SetText(enteredtext, false);
            return true;
        }

        public bool Backspace()
        {
            // Returns false with nothing to delete; otherwise it drops the last character and
            // refreshes the box.
            if (textpos == 0)
            {
                return false;
            }
            enteredtext = enteredtext.Remove(enteredtext.Length - 1);
            textpos--;
            textcontainer.SetText(enteredtext, false);
            return true;
        }

        public override void update(double time)
        {
            base.update(time);
        }

        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            // The text box is drawn after the key grid, so it is painted over the grid where the
            // two overlap.
            base.draw(viewport, batch);
            textcontainer.draw(viewport, batch);
        }
    }
}
