/*
 * A home menu with five entries, each paired by position with an action string handed to Menu.
 * Below the menu, a box shows the stardate, time and currency, read once when the menu is built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Pizzarian.util;

namespace Pizzarian.disp {
    class HomeMenu : Menu {
        protected const int MAINWIDTH = 112;
        protected const int MAINHEIGHT = 84;
        protected const int DESCWIDTH = 256;
        protected const int DESCHEIGHT = 112;
        protected const int MX = 4;
        protected const int MY = 2;

        private TextContainer info;

        public HomeMenu() : base(new string[] {
                LocalizationHandler.GetPhrase("options"),
                LocalizationHandler.GetPhrase("hsave"),
                LocalizationHandler.GetPhrase("hload"),
                LocalizationHandler.GetPhrase("hreturn"),
                LocalizationHandler.GetPhrase("hexit")
            }, new string[] {
                "1:0",
                "z:0",
                "y:0",
                "2:0",
                "x:Map|c:0"
            }, Layout.Vertical, new Point(MX, MY), new Point(MAINWIDTH, MAINHEIGHT)) {
            // The info box sits below the menu at (4, 88), where 88 is MAINHEIGHT plus twice MY,
            // and is 112 by 40.
            info = new TextContainer(DataStore.GetCurrentStardate() + " " + DataStore.GetCurrentStartime() + '\n' + "$" + DataStore.GetPlayerCurrency(), new Point(MAINWIDTH, 40), new Point(MX, MAINHEIGHT + MY * 2));

            // Building the menu fires tutorial t04.
            DialogHandler.TutorialTrigger("t04");
        }

        // BUTTONS

        public void OpenOptionsMenu() {
            OptionsMenu m = new OptionsMenu("Home", 118, 2);
            m.SetInitiator(this);
            // The options menu opens at (118, 2), beside this 112-wide menu, and can be skipped.
            m.IsSkippable = true;

            DialogHandler.OpenMenu(m);
        }

        public void ConfirmQuit() {
            string question = LocalizationHandler.GetPhrase("returnconfirm");
            string[] options = new string[] {
                LocalizationHandler.GetPhrase("yes"),
                LocalizationHandler.GetPhrase("no")
            };

            // The action strings are paired by position with the yes and no options.
            string[] actions = new string[] {
                "r:0|c:-2",
                "c:0"
            };

            DialogHandler.OpenDialogWithMenu(question, options, actions, Location.BottomMiddle, Layout.Horizontal);
        }

        public override void update(double time) {
            base.update(time);
        }

        public override void draw(Rectangle viewport, SpriteBatch batch) {
            // The info box is drawn after the base menu, so it appears on top.
            base.draw(viewport, batch);

            info.draw(viewport, batch);
        }
    }
}
