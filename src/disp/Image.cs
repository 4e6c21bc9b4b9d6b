/*
 * Shows a texture, or the part of it chosen by the source rectangle, at a fixed point or at a
 * point that follows an Actor plus an offset. It can add a background colour, a nine-slice frame
 * cut from DialogHandler.Border, and a right-aligned caption. The constructors that take an actor
 * set the position at once, and update recomputes it on each call, so the picture stays attached
 * to a moving actor. Bounds grows by six pixels in each direction when the border is on, and the
 * caption is placed from Bounds. The Point overload of draw subtracts a camera offset from every
 * coordinate.
 */
namespace Pizzarian.disp
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Pizzarian.util;

    internal class Image : Displayable
    {
        /// <summary>
        /// Actor the image follows; null for a fixed-position image, and update and duplicate use
        /// that null test to tell the two kinds apart.
        /// </summary>
        private Actor target;
        /// <summary>
        /// Part of the texture that is drawn. It starts as the whole texture and also sets the
        /// drawn size and Bounds.
        /// </summary>
        private Rectangle source;
        /// <summary>
        /// Pixel offset added to the target's position; only read when target is set.
        /// </summary>
        private Point offset;
        /// <summary>
        /// Colour filled behind the picture using Displayable.pixel; transparent unless a
        /// constructor or SetBackgroundColor sets it.
        /// </summary>
        private Color background;
        /// <summary>
        /// When true, draw adds a frame and moves the picture 3 pixels in, and Bounds widens by 6.
        /// </summary>
        private bool showborder;
        private string subtitle;

        /// <summary>
        /// Fixed image with no border. The source covers the full texture, so a 64x48 texture gives
        /// a source of (0,0,64,48).
        /// </summary>
        public Image(Texture2D g, int x, int y)
        {
            this.name = g.Name;
            this.graphset = g;
            this.graphsize = new Point(g.Width, g.Height);
            this.pos = new Point(x, y);
            this.showborder = false;
            this.background = Color.Transparent;
            this.subtitle = "";
            this.source = new Rectangle(0, 0, this.graphsize.X, this.graphsize.Y);
            this.uniqueid = Displayable.ReservedUID;
        }

        public Image(Texture2D g, int x, int y, bool b, Color c)
        {
            this.name = g.Name;
            this.graphset = g;
            this.graphsize = new Point(g.Width, g.Height);
            this.pos = new Point(x, y);
            this.showborder = b;
            this.background = c;
            this.subtitle = "";
            this.source = new Rectangle(0, 0, this.graphsize.X, this.graphsize.Y);
            this.uniqueid = Displayable.ReservedUID;
        }

        /// <summary>
        /// The position is taken from the actor at once, so the image is placed correctly before
        /// its first update. A null actor throws here when Position is read.
        /// </summary>
        public Image(Texture2D g, Actor a, int ox, int oy)
        {
            this.name = g.Name;
            this.graphset = g;
            this.graphsize = new Point(g.Width, g.Height);
            this.target = a;
            this.offset = new Point(ox, oy);
            this.pos = new Point(this.target.Position.X + this.offset.X, this.target.Position.Y + this.offset.Y);
            this.showborder = false;
            this.background = Color.Transparent;
            this.subtitle = "";
            this.source = new Rectangle(0, 0, this.graphsize.X, this.graphsize.Y);
            this.uniqueid = Displayable.ReservedUID;
        }

        public Image(Texture2D g, Actor a, int ox, int oy, bool b, Color c)
        {
            this.name = g.Name;
            this.graphset = g;
            this.graphsize = new Point(g.Width, g.Height);
            this.target = a;
            this.offset = new Point(ox, oy);
            this.pos = new Point(this.target.Position.X + this.offset.X, this.target.Position.Y + this.offset.Y);
            this.showborder = b;
            this.background = c;
            this.subtitle = "";
            this.source = new Rectangle(0, 0, this.graphsize.X, this.graphsize.Y);
            this.uniqueid = Displayable.ReservedUID;
        }

        public void SetPosition(int x, int y)
        {
            this.SetPosition(new Point(x, y));
        }

        public void SetPosition(Point p)
        {
            this.pos = p;
        }

        public void SetBackgroundColor(Color c)
        {
            this.background = c;
        }

        public void SetSource(int x, int y, int w, int h)
        {
            this.SetSource(new Rectangle(x, y, w, h));
        }

        /// <summary>
        /// Changes the texture region that is shown and, with it, the drawn size and Bounds.
        /// </summary>
        public void SetSource(Rectangle s)
        {
            this.source = s;
        }

        public void SetSubtitle(string s)
        {
            this.subtitle = s;
        }

        /// <summary>
        /// The copy keeps the actor link when there is one, and otherwise keeps the current
        /// position. Source and subtitle are set afterwards because every constructor resets them
        /// to the full texture and an empty string.
        /// </summary>
        public override Displayable duplicate()
        {
            Image copy;
            if (this.target != null)
            {
                copy = new Image(this.graphset, this.target, this.offset.X, this.offset.Y, this.showborder, this.background);
            }
            else
            {
                copy = new Image(this.graphset, this.pos.X, this.pos.Y, this.showborder, this.background);
            }
            copy.SetSource(this.source);
            copy.SetSubtitle(this.subtitle);
            return copy;
        }

        /// <summary>
        /// Layers are drawn back to front: background, picture, frame, caption. With a border, a
        /// 32x32 source and pos (0,0), the background fills 34x34 at (1,1), the picture sits at
        /// (3,3), and the frame spans 38x38, the same as Bounds.
        /// </summary>
        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            batch.Draw(Displayable.pixel, new Rectangle(this.pos.X + (this.showborder ? 1 : 0), this.pos.Y + (this.showborder ? 1 : 0), this.source.Width + (this.showborder ? 2 : 0), this.source.Height + (this.showborder ? 2 : 0)), this.background);
            batch.Draw(this.graphset, new Rectangle(this.pos.X + (this.showborder ? 3 : 0), this.pos.Y + (this.showborder ? 3 : 0), this.source.Width, this.source.Height), this.source, Color.White);
            if (this.showborder)
            {
                // Nine-slice frame. The 8x8 corner cells at (0,0), (16,0), (0,16) and (16,16) of
                // DialogHandler.Border are drawn as they are, and the edge cells at (8,0), (0,8),
                // (16,8) and (8,16) are stretched. width and height are the stretched lengths, so
                // 8 + width + 8 equals source.Width + 6.
                Rectangle source;
                int width = this.source.Width - 10;
                int height = this.source.Height - 10;
                batch.Draw(DialogHandler.Border, new Rectangle(this.pos.X, this.pos.Y, 8, 8), new Rectangle(0, 0, 8, 8), Color.White);
                source = new Rectangle(8, 0, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(this.pos.X + 8, this.pos.Y, width, 8), source, Color.White);
                source = new Rectangle(16, 0, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(((this.pos.X + 8) + width), this.pos.Y, 8, 8), source, Color.White);
                source = new Rectangle(0, 8, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(this.pos.X, this.pos.Y + 8, 8, height), source, Color.White);
                source = new Rectangle(16, 8, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(((this.pos.X + 8) + width), this.pos.Y + 8, 8, height), source, Color.White);
                source = new Rectangle(0, 16, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(this.pos.X, (this.pos.Y + 8) + height, 8, 8), source, Color.White);
                source = new Rectangle(8, 16, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(this.pos.X + 8, (this.pos.Y + 8) + height, width, 8), source, Color.White);
                source = new Rectangle(16, 16, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(((this.pos.X + 8) + width), (this.pos.Y + 8) + height, 8, 8), source, Color.White);
            }
            // The caption is right-aligned: its x is Bounds.Right minus its measured width, moved
            // 4 pixels further in when there is a border. Its top sits 8 pixels (border) or 4
            // pixels above Bounds.Bottom. An empty subtitle draws nothing.
            if (this.subtitle != "")
            {
                batch.DrawString(DialogHandler.SmallOutlinedFont, this.subtitle, new Vector2((this.Bounds.Right - (this.showborder ? 4 : 0)) - DialogHandler.SmallOutlinedFont.MeasureString(this.subtitle).X, this.Bounds.Bottom - (this.showborder ? 8 : 4)), Color.White);
            }
        }

        /// <summary>
        /// Same drawing as the override, but offset is subtracted from every coordinate to turn the
        /// stored world position into a screen position. For example, pos (500,200) with offset
        /// (480,180) draws at (20,20). Bounds is not shifted, so the caption gets the same
        /// subtraction.
        /// </summary>
        public void draw(Point offset, SpriteBatch batch)
        {
            batch.Draw(Displayable.pixel, new Rectangle((this.pos.X + (this.showborder ? 1 : 0)) - offset.X, (this.pos.Y + (this.showborder ? 1 : 0)) - offset.Y, this.source.Width + (this.showborder ? 2 : 0), this.source.Height + (this.showborder ? 2 : 0)), this.background);
            batch.Draw(this.graphset, new Rectangle((this.pos.X + (this.showborder ? 3 : 0)) - offset.X, (this.pos.Y + (this.showborder ? 3 : 0)) - offset.Y, this.source.Width, this.source.Height), this.source, Color.White);
            if (this.showborder)
            {
                Rectangle source;
                int width = this.source.Width - 10;
                int height = this.source.Height - 10;
                batch.Draw(DialogHandler.Border, new Rectangle(this.pos.X - offset.X, this.pos.Y - offset.Y, 8, 8), new Rectangle(0, 0, 8, 8), Color.White);
                source = new Rectangle(8, 0, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle((this.pos.X + 8) - offset.X, this.pos.Y - offset.Y, width, 8), source, Color.White);
                source = new Rectangle(16, 0, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(((this.pos.X + 8) + width) - offset.X, this.pos.Y - offset.Y, 8, 8), source, Color.White);
                source = new Rectangle(0, 8, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(this.pos.X - offset.X, (this.pos.Y + 8) - offset.Y, 8, height), source, Color.White);
                source = new Rectangle(16, 8, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(((this.pos.X + 8) + width) - offset.X, (this.pos.Y + 8) - offset.Y, 8, height), source, Color.White);
                source = new Rectangle(0, 16, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(this.pos.X - offset.X, ((this.pos.Y + 8) + height) - offset.Y, 8, 8), source, Color.White);
                source = new Rectangle(8, 16, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle((this.pos.X + 8) - offset.X, ((this.pos.Y + 8) + height) - offset.Y, width, 8), source, Color.White);
                source = new Rectangle(16, 16, 8, 8);
                batch.Draw(DialogHandler.Border, new Rectangle(((this.pos.X + 8) + width) - offset.X, ((this.pos.Y + 8) + height) - offset.Y, 8, 8), source, Color.White);
            }
            if (this.subtitle != "")
            {
                batch.DrawString(DialogHandler.SmallOutlinedFont, this.subtitle, new Vector2(((this.Bounds.Right - (this.showborder ? 4 : 0)) - DialogHandler.SmallOutlinedFont.MeasureString(this.subtitle).X) - offset.X, (this.Bounds.Bottom - (this.showborder ? 8 : 4)) - offset.Y), Color.White);
            }
        }

        /// <summary>
        /// An actor-bound image reads the actor's position again on each call. A SetPosition on
        /// such an image lasts only until the next update.
        /// </summary>
        public override void update(double time)
        {
            if (this.target != null)
            {
                this.pos = new Point(this.target.Position.X + this.offset.X, this.target.Position.Y + this.offset.Y);
            }
        }

        public bool ShowBorder
        {
            get => 
                this.showborder;
            set
            {
                this.showborder = value;
            }
        }

        /// <summary>
        /// Size is the source plus 6 when there is a border: 3 pixels of frame on each side of the
        /// picture.
        /// </summary>
        public Rectangle Bounds =>
            new Rectangle(this.pos.X, this.pos.Y, this.source.Width + (this.showborder ? 6 : 0), this.source.Height + (this.showborder ? 6 : 0));

        public Rectangle Source =>
            this.source;

        public string Subtitle =>
            this.subtitle;
    }
}
