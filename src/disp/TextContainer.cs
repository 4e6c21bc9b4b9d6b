/*
 * Shows fixed text in a dialog box. Every constructor and SetText call Skip on the current page
 * right after it is set. Two constructors size the box from the width of "M": 16 pixels of padding
 * plus one "M" per character, on a single line.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Pizzarian.disp
{
    class TextContainer : DialogBox
    {
        public TextContainer(string t, Point s, Point p) : base(t, p, s)
        {
            this.CurrentPage.Skip();
        }

        /// <summary>
        /// Width is 16 plus l widths of "M". For example, an "M" of 8 by 12 with l = 10 gives a box
        /// of 96 by 28.
        /// </summary>
        public TextContainer(string t, int l, Point p) : base(t, p, new Point(16 + (l * (int)util.DialogHandler.Font.MeasureString("M").X), 16 + (int)util.DialogHandler.Font.MeasureString("M").Y))
        {
            this.CurrentPage.Skip();
        }

        public TextContainer(string t, Point p) : base(t, p, new Point(16 + (t.Length * (int)util.DialogHandler.Font.MeasureString("M").X), 16 + (int)util.DialogHandler.Font.MeasureString("M").Y))
        {
            this.CurrentPage.Skip();
        }

        /// <summary>
        /// When f is true, the text goes through FitText first. Only the page at curpage is
        /// replaced.
        /// </summary>
        public void SetText(string t, bool f)
        {
            if (f)
            {
                pages[curpage] = new DialogPage(FitText(t));
            }
            else
            {
                pages[curpage] = new DialogPage(t);
            }
            CurrentPage.Skip();
        }
    }
}
