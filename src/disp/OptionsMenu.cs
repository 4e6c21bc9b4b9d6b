/*
 * Builds the options menu on Menu with five localized entries and their action strings, and opens
 * the windows those entries lead to: palette choice, resolution and fullscreen, control layouts,
 * and credits. Palette, resolution and controls windows are opened through DialogHandler.OpenMenu
 * and marked skippable, and the resolution and controls menus also record this menu as their
 * initiator. Each palette and resolution action string embeds returnmap after "x:". SetControls
 * applies a keyboard layout, starts gamepad button entry or restores gamepad defaults, then saves
 * the configuration on every call.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Pizzarian.util;

namespace Pizzarian.disp
{
    internal class OptionsMenu : Menu
    {
        #region Fixed values

        protected const int MAINWIDTH = 112;
        protected const int MAINHEIGHT = 84;

        protected const int MX = 4;
        protected const int MY = 2;

        #endregion

        private string returnmap;

        /// <summary>
        /// returnmap is only kept so it can be embedded in the palette and resolution action
        /// strings.
        /// </summary>
        public OptionsMenu(string returnmap, int x, int y)
            : base(new string[] { LocalizationHandler.GetPhrase("colors"), LocalizationHandler.GetPhrase("volume"), LocalizationHandler.GetPhrase("resolution"), LocalizationHandler.GetPhrase("controls"), LocalizationHandler.GetPhrase("credits") },
                new string[] { "1:0", "o:0", "7:0", "5:0", "3:0" },
                Menu.Layout.Vertical, new Point(x, y), new Point(MAINWIDTH, MAINHEIGHT))
        {
            this.returnmap = returnmap;
        }

        public void OpenColorSelectWindow()
        {
            // Five palette names, each paired with an action that carries its index 0 to 4 after
            // "k:". The 128-wide window is placed at half the screen width minus 64, which centres
            // it horizontally.
            Menu menu = new Menu(new string[] { "Original", "Cool Ranch", "Virtual", "Pocket", "Pumpkin Spice" }, 
                new string[] { "k:0|x:" + returnmap + "|c:-3", 
                               "k:1|x:" + returnmap + "|c:-3",
                               "k:2|x:" + returnmap + "|c:-3",
                               "k:3|x:" + returnmap + "|c:-3",
                               "k:4|x:" + returnmap + "|c:-3"}, 
                                Menu.Layout.Vertical, new Point(TheGame.SCREENWIDTH / 2 - 64, 80), new Point(128, 88));
            menu.IsSkippable = true;
            DialogHandler.OpenMenu(menu);
        }

        public void OpenResolutionSelectWindow()
        {
            List<string> resolutions = new List<string>();
            List<string> actions = new List<string>();

            int i;
            // Offers each whole multiple of the base screen size that is strictly smaller than the
            // display in both width and height. Example: a 320x180 base on a 1280x720 display
            // lists 1, 2 and 3 times, because 4 times equals the display and fails the strict
            // test.
            for (i = 1; i * TheGame.SCREENWIDTH < TheGame.DISPLAYWIDTH && i * TheGame.SCREENHEIGHT < TheGame.DISPLAYHEIGHT; i++)
            {
                resolutions.Add((i * TheGame.SCREENWIDTH) + "x" + (i * TheGame.SCREENHEIGHT));
                // The scale factor goes after "8:", paired with the resolution label at the same
                // index.
                actions.Add("8:" + i + "|x:" + returnmap + "|c:-3");
            }

            i--;

            string text = "OFF";
            if (TheGame.FULLSCREEN)
            {
                text = "ON";
            }

            // The fullscreen entry is always last, labelled ON or OFF from the current value of
            // TheGame.FULLSCREEN.
            resolutions.Add("Fullscreen " + text);
            actions.Add("f:0|x:" + returnmap + "|c:-3");

            Menu menu = new Menu(resolutions.ToArray(), actions.ToArray(), Menu.Layout.Vertical, new Point(TheGame.SCREENWIDTH / 2 - 64, 80), new Point(128, 88));
            menu.IsSkippable = true;
            menu.SetInitiator(this);
            DialogHandler.OpenMenu(menu);
        }

        public void OpenControlsMenu()
        {
            string[] ctext;
            string[] cactions;
            string[] cdesc;

            // Keyboard users get three entries; when a gamepad is in use, two gamepad entries are
            // inserted before cancel. ctext, cactions and cdesc are parallel arrays, so index i of
            // each describes the same entry.
            if (!InputHandler.UsingGamepad)
            {
                ctext = new string[] { LocalizationHandler.GetPhrase("arrowkeys"), LocalizationHandler.GetPhrase("numpad"), LocalizationHandler.GetPhrase("cancel") };
                cactions = new string[] { "6:0", "6:1", "c:0" };
                cdesc = new string[] {  LocalizationHandler.GetPhrase("carrowkeysdesc"),
                                    LocalizationHandler.GetPhrase("cnumpaddesc"),
                                    LocalizationHandler.GetPhrase("ccanceldesc") };
            }
            else
            {
                ctext = new string[] { LocalizationHandler.GetPhrase("arrowkeys"), LocalizationHandler.GetPhrase("numpad"), LocalizationHandler.GetPhrase("setgpbuttons"), LocalizationHandler.GetPhrase("setgpdefaults"), LocalizationHandler.GetPhrase("cancel") };
                cactions = new string[] { "6:0", "6:1", "6:2", "6:3", "c:0" };
                cdesc = new string[] {  LocalizationHandler.GetPhrase("carrowkeysdesc"),
                                    LocalizationHandler.GetPhrase("cnumpaddesc"),
                                    LocalizationHandler.GetPhrase("gpbuttonsdesc"),
                                    LocalizationHandler.GetPhrase("gpdefaultsdesc"),
                                    LocalizationHandler.GetPhrase("ccanceldesc") };
            }

            Menu menu = new Menu(ctext, cactions, cdesc, new Rectangle(186, 140, 208, 96), Menu.Layout.Vertical,
                new Point(232, 2), new Point(160, 88));
            menu.SetInitiator(this);
            menu.IsSkippable = true;
            DialogHandler.OpenMenu(menu);
        }

        public void SetControls(int c)
        {
            // 0 sets arrow keys with the shift keys and Z/X, and 1 sets numpad directions with A,
            // S, D and F, each also setting TheGame.USENUMPAD. 2 opens the gamepad prompts and 3
            // restores gamepad defaults; any other value changes nothing.
            switch (c)
            {
                case 0:
                    InputHandler.SetKey(InputHandler.F_UP, Keys.Up);
                    InputHandler.SetKey(InputHandler.F_LEFT, Keys.Left);
                    InputHandler.SetKey(InputHandler.F_DOWN, Keys.Down);
                    InputHandler.SetKey(InputHandler.F_RIGHT, Keys.Right);
                    InputHandler.SetKey(InputHandler.F_L, Keys.LeftShift);
                    InputHandler.SetKey(InputHandler.F_R, Keys.RightShift);
                    InputHandler.SetKey(InputHandler.F_JUMP, Keys.Z);
                    InputHandler.SetKey(InputHandler.F_ACT, Keys.X);
                    TheGame.USENUMPAD = false;
                    break;
                case 1:
                    InputHandler.SetKey(InputHandler.F_UP, Keys.NumPad8);
                    InputHandler.SetKey(InputHandler.F_LEFT, Keys.NumPad4);
                    InputHandler.SetKey(InputHandler.F_DOWN, Keys.NumPad5);
                    InputHandler.SetKey(InputHandler.F_RIGHT, Keys.NumPad6);
                    InputHandler.SetKey(InputHandler.F_L, Keys.A);
                    InputHandler.SetKey(InputHandler.F_R, Keys.F);
                    InputHandler.SetKey(InputHandler.F_JUMP, Keys.S);
                    InputHandler.SetKey(InputHandler.F_ACT, Keys.D);
                    TheGame.USENUMPAD = true;
                    break;
                case 2:
                    // Twelve prompts, each with a blank first line, shown in a dialog with centred
                    // text before InputHandler.StartInputCheck is called.
                    string[] cdesc = new string[] { 
                        " " + '\n' + "Press Proceed", 
                        " " + '\n' + "Press Cancel", 
                        " " + '\n' + "Press Item Launch",
                        " " + '\n' + "Press Weapon Fire",
                        " " + '\n' + "Press Switch Item Left",
                        " " + '\n' + "Press Switch Item Right",
                        " " + '\n' + "Press Start",
                        " " + '\n' + "Press Back",
                        " " + '\n' + "Press Up",
                        " " + '\n' + "Press Down",
                        " " + '\n' + "Press Left",
                        " " + '\n' + "Press Right"
                        };

                    DialogBox box = new DialogBox(cdesc, new Point(TheGame.SCREENWIDTH / 2 - 64, 32), new Point(176, 48));
                    box.SetJustification(DialogBox.Justification.Centered);
                    DialogHandler.OpenDialog(box);
                    InputHandler.StartInputCheck();
                    break;
                case 3:
                    InputHandler.SetDefaultButtons();
                    break;
                default:
                    break;
            }
            // Runs after every case, including unmatched values of c.
            FileHandler.SaveConfig();
        }

        public void OpenCredits()
        {
            // Assembles the credits text with newline characters and opens it through
            // DialogHandler.OpenDialog. It then marks DialogHandler.CurrentDialog skippable,
            // relying on the dialog just opened being the current one.
            string text = "Pizzarian v1.6" + '\n' + '\n';
            text += "Concept: Sam \"The Ace\" Doe" + '\n';
            text += "Programming: Sam \"The Ace\" Doe" + '\n';
            text += "Art: Sam \"The Ace\" Doe" + '\n';
            text += "Music: Sam \"The Ace\" Doe" + '\n' + '\n';
            text += "SPECIAL THANKS:" + '\n';
            text += "A.Baker, Bella C., C.Dawson, D.Ellis, E.Foster, F.Grant, G.Hayes";
            DialogHandler.OpenDialog(text, 32, 64, 336, 128, true);
            DialogHandler.CurrentDialog.IsSkippable = true;
        }

    }
}
