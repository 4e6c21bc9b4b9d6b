/*
 * Lets the player set music and effect volume in steps from 0 to 10. Values are read from
 * MediaHandler once at construction, each change is written back at once as a tenth, and closing
 * saves the configuration. draw adds the two-digit values beside the menu items.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Pizzarian.disp
{
    class VolumeMenu : Menu
    {
        /// <summary>
        /// Volume per item, from 0 to 10. Index 0 is music and index 1 is effects, matching the
        /// item order.
        /// </summary>
        int[] volume;

        public VolumeMenu() :
            base(new string[2] { "Music Volume", "Effect Volume" }, new string[2], Layout.Vertical,
                        new Point(120, 96), new Point(160, 48))
        {
            volume = new int[2];
            // The cast truncates, so a volume of 0.75 reads as 7.
            volume[0] = (int)((util.MediaHandler.MusicVolume * 10));
            volume[1] = (int)((util.MediaHandler.SoundVolume * 10));

            SetCursor(util.Loader.LoadTexture("NumberCursor"), new Point(32, 8), false, false);
            SetSelect(0);
        }

        /// <summary>
        /// Left and Right change the selected item's volume and return early; Up and Down move the
        /// selection. At either end the call fails, and no sound plays.
        /// </summary>
        public bool ChangeSelect(Direction d)
        {
            if (d == Direction.Left) return ChangePoints(-1);
            if (d == Direction.Right) return ChangePoints(1);

            if ((d == Direction.Up || d == Direction.Left) && selected > 0)
                SetSelect(selected - 1);
            else if ((d == Direction.Down || d == Direction.Right) && selected < items.Length - 1)
                SetSelect(selected + 1);
            else return false;

            util.MediaHandler.SoundPlay("Select");
            return true;
        }

        public bool ChangePoints(int c)
        {
            // Out-of-range steps are refused rather than clamped, so pressing right at 10 returns
            // false and plays nothing. For example, 7 + 1 = 8 sets the volume to 0.8.
            int point = volume[selected] + c;
            if (point < 0 || point > 10) return false;

            volume[selected] = point;
            if (selected == 0)
            {
                util.MediaHandler.MusicVolume = volume[selected] / 10f;
            }
            else if (selected == 1)
            {
                util.MediaHandler.SoundVolume = volume[selected] / 10f;
            }
            util.MediaHandler.SoundPlay("Select");
            return true;
        }

        public bool Proceed()
        {
            Close();
            return true;
        }

        /// <summary>
        /// Saves the config before the base Close, so the stored file holds the volumes set here.
        /// </summary>
        public void Close()
        {
            util.FileHandler.SaveConfig();
            base.Close();
        }

        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            base.draw(viewport, batch);

            Point point = new Point(InnerBounds.Right, InnerBounds.Top);

            // Each visible item's value is padded to two digits, so 5 becomes "05". It is drawn on
            // that item's row at a fixed offset right of the cursor column.
            for (int i = minitem; i <= maxitem && i < items.Length; i++)
            {
                batch.DrawString(items[i].Disabled ? util.DialogHandler.DisabledFont : util.DialogHandler.Font,
                    volume[i].ToString().PadLeft(2, '0'),
                    new Vector2(cursorpos.X + InnerBounds.Left + 11 - itemoffset.X,
                                items[i].Position.Y + point.Y),
                    items[i].Disabled ? TheGame.LIGHT : Color.White);
            }
        }
    }
}
