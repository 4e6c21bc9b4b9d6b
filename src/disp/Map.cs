namespace Pizzarian.disp
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Pizzarian.util;
    using System;

    internal class Map : Displayable
    {
        protected const int MAXFRAMES = 4;
        protected const double MAXTEXSIZE = 2048.0;
        protected Point mapsize;
        private Tile[,] tiles;
        private int distance;
        private Point autoscroll;
        private bool loopx;
        private bool loopy;
        private Point offset;
        protected Rectangle perspective;
        private Point animatedtiles;
        private Point scrollpos;
        private Level parent;
        protected RenderTarget2D[,][] display;
        protected int[,][][] displaydata;
        protected Point displaysize;
        private int frame;
        private int tick;

        protected Map(Level lvl, int u, string n, int l, int d, Point a, bool lx, bool ly, Point o, Rectangle p, Texture2D g, Point gs, Point tc, Point at)
        {
            this.parent = lvl;
            this.uniqueid = (u < 0) ? Displayable.ReservedUID : u;
            this.name = n;
            this.layer = l;
            this.distance = d;
            this.autoscroll = a;
            this.loopx = lx;
            this.loopy = ly;
            this.offset = o;
            this.perspective = p;
            this.graphset = g;
            this.graphsize = gs;
            this.animatedtiles = at;
            this.mapsize = tc;
            this.animate = (this.animatedtiles.X > 0) || (this.animatedtiles.Y > 0);
            this.displaysize = new Point(this.mapsize.X * this.graphsize.X, this.mapsize.Y * this.graphsize.Y);
            this.frame = 0;
        }

        public Map(Level lvl, int u, string n, int l, int d, Point a, bool lx, bool ly, Point o, Rectangle p, Texture2D g, Tile[,] t, Point gs, Point tc, Point at)
        {
            this.parent = lvl;
            this.uniqueid = (u < 0) ? Displayable.ReservedUID : u;
            this.name = n;
            this.layer = l;
            this.distance = d;
            this.autoscroll = a;
            this.loopx = lx;
            this.loopy = ly;
            this.offset = o;
            this.perspective = p;
            this.graphset = g;
            this.tiles = t;
            this.graphsize = gs;
            this.animatedtiles = at;
            this.mapsize = tc;
            this.animate = (this.animatedtiles.X > 0) || (this.animatedtiles.Y > 0);
            this.displaysize = new Point(this.mapsize.X * this.graphsize.X, this.mapsize.Y * this.graphsize.Y);
            int length = (int) Math.Ceiling((double) (((double) this.displaysize.X) / 2048.0));
            int num2 = (int) Math.Ceiling((double) (((double) this.displaysize.Y) / 2048.0));
            int num3 = 0x800 / this.graphsize.X;
            int num4 = 0x800 / this.graphsize.Y;
            this.frame = 0;
            this.display = new RenderTarget2D[length, num2][];
            this.displaydata = new int[length, num2][][];
            for (int i = 0; i < num2; i++)
            {
                int num6 = i * num4;
                int num7 = (this.mapsize.Y < num4) ? this.mapsize.Y : (((i + 1) * num4) > this.mapsize.Y) ? this.mapsize.Y : ((i + 1) * num4);
                for (int j = 0; j < length; j++)
                {
                    this.display[j, i] = new RenderTarget2D[4];
                    this.displaydata[j, i] = new int[4][];
                    int num9 = j * num3;
                    int num10 = (this.mapsize.X < num3) ? this.mapsize.X : (((j + 1) * num3) > this.mapsize.X) ? this.mapsize.X : ((j + 1) * num3);
                    for (int k = 0; k < 4; k++)
                    {
                        this.display[j, i][k] = new RenderTarget2D(Loader.GraphicsDevice, (this.displaysize.X <= 2048.0) ? this.displaysize.X : ((j < (length - 1)) ? 0x800 : (this.displaysize.X - ((length - 1) * 0x800))), (this.displaysize.Y <= 2048.0) ? this.displaysize.Y : ((i < (num2 - 1)) ? 0x800 : (this.displaysize.Y - ((num2 - 1) * 0x800))));
                        this.drawToTarget(this.display[j, i][k], k, num9, num10, num6, num7);
                        this.displaydata[j, i][k] = new int[this.display[j, i][k].Width * this.display[j, i][k].Height];
                        this.display[j, i][k].GetData<int>(this.displaydata[j, i][k]);
                    }
                }
            }
        }

        private void drawToTarget(RenderTarget2D display, int f, int startx, int endx, int starty, int endy)
        {
            GraphicsDevice graphicsDevice = display.GraphicsDevice;
            graphicsDevice.SetRenderTarget(display);
            graphicsDevice.Clear(Color.Transparent);
            SpriteBatch batch = new SpriteBatch(graphicsDevice);
            batch.Begin();
            for (int i = starty; i < endy; i++)
            {
                for (int j = startx; j < endx; j++)
                {
                    if (!this.animate || ((this.tiles[j, i].X < this.animatedtiles.X) || (this.tiles[j, i].Y < this.animatedtiles.Y)))
                    {
                        batch.Draw(this.graphset, new Rectangle(((j * this.graphsize.X) + ((i * this.perspective.Width) % this.perspective.X)) % 0x800, ((i * this.graphsize.Y) - (i * this.perspective.Height)) % 0x800, this.graphsize.X, this.graphsize.Y), new Rectangle(this.tiles[j, i].X * this.graphsize.X, this.tiles[j, i].Y * this.graphsize.Y, this.graphsize.X, this.graphsize.Y), Color.White);
                    }
                    else if ((this.tiles[j, i].X >= this.animatedtiles.X) && (this.tiles[j, i].Y >= this.animatedtiles.Y))
                    {
                        batch.Draw(this.graphset, new Rectangle(((j * this.graphsize.X) + ((i * this.perspective.Width) % this.perspective.X)) % 0x800, ((i * this.graphsize.Y) - (i * this.perspective.Height)) % 0x800, this.graphsize.X, this.graphsize.Y), new Rectangle((this.tiles[j, i].X * this.graphsize.X) + (this.graphsize.X * f), this.tiles[j, i].Y * this.graphsize.Y, this.graphsize.X, this.graphsize.Y), Color.White);
                    }
                }
            }
            batch.End();
            batch.Dispose();
            graphicsDevice.SetRenderTarget(null);
        }

        public override Displayable duplicate()
        {
            return new Map(this.parent, this.UID, this.name, this.layer, this.distance, this.autoscroll, this.loopx, this.loopy, this.offset, this.perspective, this.graphset, this.tiles, this.graphsize, this.mapsize, this.animatedtiles);
        }

        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            int num = (int) (((double) viewport.Left) / 2048.0);
            int num2 = ((int) (((double) viewport.Right) / 2048.0)) - ((((double) viewport.Right) % 2048.0) == 0.0 ? 1 : 0);
            int num3 = (int) (((double) viewport.Top) / 2048.0);
            int num4 = ((int) (((double) viewport.Bottom) / 2048.0)) - ((((double) viewport.Bottom) % 2048.0) == 0.0 ? 1 : 0);
            for (int i = num3; i <= num4; i++)
            {
                int num6 = (int) (viewport.Y - (i * 2048.0));
                int num7 = (num6 < 0) ? Math.Abs(num6) : 0;
                for (int j = num; j <= num2; j++)
                {
                    if (this.display[j, i][this.frame].IsContentLost)
                    {
                        this.display[j, i][this.frame].GraphicsDevice.Textures[0] = null;
                        this.display[j, i][this.frame].SetData<int>(this.displaydata[j, i][this.frame]);
                    }
                    if ((this.autoscroll.X == 0) && (this.autoscroll.Y == 0))
                    {
                        int num9 = (int) (viewport.X - (j * 2048.0));
                        int num10 = (num9 < 0) ? Math.Abs(num9) : 0;
                        Point point = new Point((num9 / this.distance) - this.offset.X, (num6 / this.distance) - this.offset.Y);
                        Point point2 = new Point(((point.X + viewport.Width) > this.display[j, i][this.frame].Width) ? (viewport.Width - ((viewport.Width + point.X) - this.display[j, i][this.frame].Width)) : viewport.Width, ((point.Y + viewport.Height) > this.display[j, i][this.frame].Height) ? (viewport.Height - ((viewport.Height + point.Y) - this.display[j, i][this.frame].Height)) : viewport.Height);
                        batch.Draw(this.display[j, i][this.frame], new Rectangle(num10, num7, point2.X, point2.Y), new Rectangle(num10 + point.X, num7 + point.Y, point2.X, point2.Y), Color.White);
                    }
                    else
                    {
                        int x = (viewport.X / this.distance) + this.offset.X + this.scrollpos.X;
                        int y = (viewport.Y / this.distance) + this.offset.Y + this.scrollpos.Y;
                        while (x < 0)
                        {
                            x += this.displaysize.X;
                        }
                        while (y < 0)
                        {
                            y += this.displaysize.Y;
                        }
                        int num13 = ((x >= 0) && ((x + viewport.Width) <= this.displaysize.X)) ? 0 : ((x + viewport.Width) % this.displaysize.X);
                        int num14 = ((y >= 0) && ((y + viewport.Height) <= this.displaysize.Y)) ? 0 : ((y + viewport.Height) % this.displaysize.Y);
                        if (this.loopx && this.loopy)
                        {
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(0, 0, viewport.Width - num13, viewport.Height - num14), new Rectangle(x, y, viewport.Width - num13, viewport.Height - num14), Color.White);
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(viewport.Width - num13, 0, num13, viewport.Height - num14), new Rectangle(0, y, num13, viewport.Height - num14), Color.White);
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(0, viewport.Height - num14, viewport.Width - num13, num14), new Rectangle(x, 0, viewport.Width - num13, num14), Color.White);
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(viewport.Width - num13, viewport.Height - num14, num13, num14), new Rectangle(0, 0, num13, num14), Color.White);
                        }
                        else if (this.loopx)
                        {
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(0, 0, viewport.Width - num13, viewport.Height), new Rectangle(x, y, viewport.Width - num13, viewport.Height), Color.White);
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(viewport.Width - num13, 0, num13, viewport.Height), new Rectangle(0, y, num13, viewport.Height), Color.White);
                        }
                        else if (this.loopy)
                        {
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(0, 0, viewport.Width, viewport.Height - num14), new Rectangle(x, y, viewport.Width, viewport.Height - num14), Color.White);
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(0, viewport.Height - num14, viewport.Width, num14), new Rectangle(x, 0, viewport.Width, num14), Color.White);
                        }
                        else
                        {
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(0, 0, viewport.Width, viewport.Height), new Rectangle(x, y, viewport.Width, viewport.Height), Color.White);
                        }
                    }
                }
            }
        }

        public override void update(double time)
        {
            if ((this.autoscroll.X != 0) || (this.autoscroll.Y != 0))
            {
                this.scrollpos.X = (this.scrollpos.X + this.autoscroll.X) % this.displaysize.X;
                this.scrollpos.Y = (this.scrollpos.Y + this.autoscroll.Y) % this.displaysize.Y;
                if (this.scrollpos.X < 0)
                {
                    this.scrollpos.X += this.displaysize.X;
                }
                if (this.scrollpos.Y < 0)
                {
                    this.scrollpos.Y += this.displaysize.Y;
                }
            }
            if (this.animate)
            {
                int num;
                this.tick = (num = this.tick) + 1;
                if ((num % 6) == 0)
                {
                    this.frame = (this.frame == 3) ? 0 : (this.frame + 1);
                }
            }
        }

        public Point MapSize =>
            this.mapsize;

        public Tile[,] Tiles =>
            this.tiles;
    }
}
