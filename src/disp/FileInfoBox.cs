/*
 * Shows a saved file's play time, start date and currency as stacked text, then draws a game-mode
 * label right-aligned at the top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pizzarian.util;

namespace Pizzarian.disp
{
    class FileInfoBox : TextContainer
    {
        private string time, mode;

        /// <summary>
        /// "No Data" shows alone; otherwise e.g. "1:30", "Jan", 50 become "1:30\nJan\n$50".
        /// </summary>
        public FileInfoBox(string playtime, string startdate, int currency, int gamemode, Point p)
            : base(playtime == "No Data" ? playtime : playtime + '\n' + startdate + '\n' + '$' + currency,
            new Point(240, 56), p)
        {
            time = playtime;
            // Any mode outside 0–2 leaves the label empty.
            mode = gamemode == 2 ? "Challenging Fun" : gamemode == 1 ? "Normal Fun" : gamemode == 0 ? "Mindless Fun" : "";
        }

        public void SetPosition(int x, int y)
        {
            pos = new Point(x, y);
        }
        public void SetPosition(Point p)
        {
            SetPosition(p.X, p.Y);
        }


        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            base.draw(viewport, batch);

            // Subtracting the measured width from InnerBounds.Right puts the label's right edge on
            // the inner right border.
            batch.DrawString(DialogHandler.Font, mode,
                new Vector2(InnerBounds.Right - DialogHandler.Font.MeasureString(mode).X, InnerBounds.Top), Color.White);
        }
    }
}
