/*
 * Shows a tile layer by drawing the whole tile grid into GPU render targets once, then copying the
 * visible part on each draw. The public constructor splits the map's pixel area into chunks no
 * larger than 2048x2048. It renders four animation frames of every chunk through drawToTarget and
 * keeps a CPU copy of each target's pixels, so that draw can restore a target whose content was
 * lost. draw picks the chunks the viewport touches. It then copies either a region scaled by
 * distance or, for autoscrolling layers, a scrolled region that can wrap on either axis. update
 * moves the scroll position and steps the animation frame that draw reads.
 */
namespace Pizzarian.disp
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Pizzarian.util;
    using System;

    internal class Map : Displayable
    {
        /// <summary>
        /// Number of animation frames rendered for every chunk; draw and update cycle frame through
        /// 0..3.
        /// </summary>
        protected const int MAXFRAMES = 4;
        /// <summary>
        /// Largest width or height of one render target chunk; the same limit appears as the
        /// literal 2048 in the chunk and tile arithmetic.
        /// </summary>
        protected const double MAXTEXSIZE = 2048.0;
        /// <summary>
        /// Map size in tiles, not pixels; displaysize holds the pixel size.
        /// </summary>
        protected Point mapsize;
        private Tile[,] tiles;
        /// <summary>
        /// Divisor applied to viewport coordinates in draw, so it must not be zero; larger values
        /// make the layer move more slowly than the view.
        /// </summary>
        private int distance;
        private Point autoscroll;
        private bool loopx;
        private bool loopy;
        private Point offset;
        /// <summary>
        /// In drawToTarget, Width and X shift each row sideways (X is used as a modulus, so it must
        /// not be zero), and Height is subtracted from the spacing between rows.
        /// </summary>
        protected Rectangle perspective;
        /// <summary>
        /// Tile-sheet coordinates where animated tiles begin. A tile is animated only when both of
        /// its coordinates reach these values; (0,0) turns animation off.
        /// </summary>
        private Point animatedtiles;
        /// <summary>
        /// Current autoscroll shift in pixels, kept within 0..displaysize by update.
        /// </summary>
        private Point scrollpos;
        private Level parent;
        /// <summary>
        /// Baked pixels, indexed [chunk column, chunk row][frame].
        /// </summary>
        protected RenderTarget2D[,][] display;
        /// <summary>
        /// CPU copy of every render target's pixels, laid out like display, used to refill a target
        /// after its content is lost.
        /// </summary>
        protected int[,][][] displaydata;
        protected Point displaysize;
        private int frame;
        /// <summary>
        /// Count of update calls, used to pace the animation.
        /// </summary>
        private int tick;

        /// <summary>
        /// Stores the settings but creates no tiles, render targets or pixel copies; only the
        /// public constructor builds those.
        /// </summary>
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
            // Chunk counts and tiles per chunk. For 100x20 tiles of 32x32, displaysize is
            // 3200x640, sx=2, sy=1 and spanx=64. Chunk 0 then holds tiles 0..63 and is 2048 wide,
            // and chunk 1 holds tiles 64..99 and is 3200-2048=1152 wide.
            int sx = (int) Math.Ceiling(this.displaysize.X / MAXTEXSIZE);
            int sy = (int) Math.Ceiling(this.displaysize.Y / MAXTEXSIZE);
            int spanx = 2048 / this.graphsize.X;
            int spany = 2048 / this.graphsize.Y;
            this.frame = 0;
            this.display = new RenderTarget2D[sx, sy][];
            this.displaydata = new int[sx, sy][][];
            for (int i = 0; i < sy; i++)
            {
                int starty = i * spany;
                // End row of this chunk, kept at or below mapsize.Y; the same rule limits endx.
                int endy = (this.mapsize.Y < spany) ? this.mapsize.Y : (((i + 1) * spany) > this.mapsize.Y) ? this.mapsize.Y : ((i + 1) * spany);
                for (int j = 0; j < sx; j++)
                {
                    this.display[j, i] = new RenderTarget2D[MAXFRAMES];
                    this.displaydata[j, i] = new int[MAXFRAMES][];
                    int startx = j * spanx;
                    int endx = (this.mapsize.X < spanx) ? this.mapsize.X : (((j + 1) * spanx) > this.mapsize.X) ? this.mapsize.X : ((j + 1) * spanx);
                    for (int k = 0; k < MAXFRAMES; k++)
                    {
                        // Every chunk but the last in a row or column is 2048 pixels; the last
                        // takes the remainder. A map no larger than 2048 on an axis uses its full
                        // size on that axis.
                        this.display[j, i][k] = new RenderTarget2D(Loader.GraphicsDevice, (this.displaysize.X <= MAXTEXSIZE) ? this.displaysize.X : ((j < (sx - 1)) ? 2048 : (this.displaysize.X - ((sx - 1) * 2048))), (this.displaysize.Y <= MAXTEXSIZE) ? this.displaysize.Y : ((i < (sy - 1)) ? 2048 : (this.displaysize.Y - ((sy - 1) * 2048))));
                        this.drawToTarget(this.display[j, i][k], k, startx, endx, starty, endy);
                        // GetData runs after drawToTarget has set the render target back to null,
                        // so the baked pixels are copied into displaydata.
                        this.displaydata[j, i][k] = new int[this.display[j, i][k].Width * this.display[j, i][k].Height];
                        this.display[j, i][k].GetData<int>(this.displaydata[j, i][k]);
                    }
                }
            }
        }

        /// <summary>
        /// Renders the tiles in columns startx..endx-1 and rows starty..endy-1 into one chunk for
        /// frame f. It creates and disposes its own SpriteBatch and restores the default render
        /// target at the end.
        /// </summary>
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
                    // The two branches cover every tile. A tile with either coordinate below
                    // animatedtiles uses its own cell, and the other tiles move right by f tile
                    // widths. With animatedtiles (8,4), tile (8,5) and f=2, the source x is 10
                    // tile widths.
                    if (!this.animate || ((this.tiles[j, i].X < this.animatedtiles.X) || (this.tiles[j, i].Y < this.animatedtiles.Y)))
                    {
                        // Map pixel coordinates are taken modulo 2048 to make them local to the
                        // chunk.
                        batch.Draw(this.graphset, new Rectangle(((j * this.graphsize.X) + ((i * this.perspective.Width) % this.perspective.X)) % 2048, ((i * this.graphsize.Y) - (i * this.perspective.Height)) % 2048, this.graphsize.X, this.graphsize.Y), new Rectangle(this.tiles[j, i].X * this.graphsize.X, this.tiles[j, i].Y * this.graphsize.Y, this.graphsize.X, this.graphsize.Y), Color.White);
                    }
                    else if ((this.tiles[j, i].X >= this.animatedtiles.X) && (this.tiles[j, i].Y >= this.animatedtiles.Y))
                    {
                        batch.Draw(this.graphset, new Rectangle(((j * this.graphsize.X) + ((i * this.perspective.Width) % this.perspective.X)) % 2048, ((i * this.graphsize.Y) - (i * this.perspective.Height)) % 2048, this.graphsize.X, this.graphsize.Y), new Rectangle((this.tiles[j, i].X * this.graphsize.X) + (this.graphsize.X * f), this.tiles[j, i].Y * this.graphsize.Y, this.graphsize.X, this.graphsize.Y), Color.White);
                    }
                }
            }
            batch.End();
            batch.Dispose();
            // Sets drawing back to the default target so later drawing and the GetData call are
            // not aimed at this chunk.
            graphicsDevice.SetRenderTarget(null);
        }

        public override Displayable duplicate()
        {
            // Builds a new Map with the same UID, which renders all of its own targets again
            // rather than sharing this map's targets.
            return new Map(this.parent, this.UID, this.name, this.layer, this.distance, this.autoscroll, this.loopx, this.loopy, this.offset, this.perspective, this.graphset, this.tiles, this.graphsize, this.mapsize, this.animatedtiles);
        }

        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            // Chunks the viewport touches. The last column and row are taken from the right and
            // bottom edges, one less when an edge lies exactly on a 2048 boundary: a viewport from
            // 0 to 2048 uses only column 0.
            int firstx = (int) (viewport.Left / MAXTEXSIZE);
            int lastx = ((int) (viewport.Right / MAXTEXSIZE)) - ((viewport.Right % MAXTEXSIZE) == 0.0 ? 1 : 0);
            int firsty = (int) (viewport.Top / MAXTEXSIZE);
            int lasty = ((int) (viewport.Bottom / MAXTEXSIZE)) - ((viewport.Bottom % MAXTEXSIZE) == 0.0 ? 1 : 0);
            for (int i = firsty; i <= lasty; i++)
            {
                int localy = (int) (viewport.Y - (i * MAXTEXSIZE));
                int clipy = (localy < 0) ? Math.Abs(localy) : 0;
                for (int j = firstx; j <= lastx; j++)
                {
                    // When the device has lost the target's content, it is unbound from texture
                    // slot 0 and refilled from the CPU copy before use.
                    if (this.display[j, i][this.frame].IsContentLost)
                    {
                        this.display[j, i][this.frame].GraphicsDevice.Textures[0] = null;
                        this.display[j, i][this.frame].SetData<int>(this.displaydata[j, i][this.frame]);
                    }
                    if ((this.autoscroll.X == 0) && (this.autoscroll.Y == 0))
                    {
                        // Chunk-local viewport position. A negative value means the chunk starts
                        // inside the view, and clipx is how far in it starts.
                        int localx = (int) (viewport.X - (j * MAXTEXSIZE));
                        int clipx = (localx < 0) ? Math.Abs(localx) : 0;
                        Point source = new Point((localx / this.distance) - this.offset.X, (localy / this.distance) - this.offset.Y);
                        // Size is clipped at the chunk's edge. With a chunk 1152 wide, source.X
                        // 1000 and a viewport 320 wide, 1320 > 1152, so size.X = 320 - 168 = 152.
                        Point size = new Point(((source.X + viewport.Width) > this.display[j, i][this.frame].Width) ? (viewport.Width - ((viewport.Width + source.X) - this.display[j, i][this.frame].Width)) : viewport.Width, ((source.Y + viewport.Height) > this.display[j, i][this.frame].Height) ? (viewport.Height - ((viewport.Height + source.Y) - this.display[j, i][this.frame].Height)) : viewport.Height);
                        batch.Draw(this.display[j, i][this.frame], new Rectangle(clipx, clipy, size.X, size.Y), new Rectangle(clipx + source.X, clipy + source.Y, size.X, size.Y), Color.White);
                    }
                    else
                    {
                        // Autoscroll source origin. Negative values are moved up by whole map
                        // sizes, so -100 on a 640-wide map becomes 540.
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
                        // Pixels by which the view runs past the map's far edge, 0 if it fits.
                        // With a width of 640, x 600 and a viewport 320 wide, wrapx = 920 % 640 =
                        // 280: 40 pixels come from x=600 and 280 from x=0, placed at 40.
                        int wrapx = ((x >= 0) && ((x + viewport.Width) <= this.displaysize.X)) ? 0 : ((x + viewport.Width) % this.displaysize.X);
                        int wrapy = ((y >= 0) && ((y + viewport.Height) <= this.displaysize.Y)) ? 0 : ((y + viewport.Height) % this.displaysize.Y);
                        // Looping on both axes needs four copies: the main area, the right strip,
                        // the bottom strip and the corner, each taken from the wrapped start.
                        if (this.loopx && this.loopy)
                        {
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(0, 0, viewport.Width - wrapx, viewport.Height - wrapy), new Rectangle(x, y, viewport.Width - wrapx, viewport.Height - wrapy), Color.White);
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(viewport.Width - wrapx, 0, wrapx, viewport.Height - wrapy), new Rectangle(0, y, wrapx, viewport.Height - wrapy), Color.White);
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(0, viewport.Height - wrapy, viewport.Width - wrapx, wrapy), new Rectangle(x, 0, viewport.Width - wrapx, wrapy), Color.White);
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(viewport.Width - wrapx, viewport.Height - wrapy, wrapx, wrapy), new Rectangle(0, 0, wrapx, wrapy), Color.White);
                        }
                        else if (this.loopx)
                        {
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(0, 0, viewport.Width - wrapx, viewport.Height), new Rectangle(x, y, viewport.Width - wrapx, viewport.Height), Color.White);
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(viewport.Width - wrapx, 0, wrapx, viewport.Height), new Rectangle(0, y, wrapx, viewport.Height), Color.White);
                        }
                        else if (this.loopy)
                        {
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(0, 0, viewport.Width, viewport.Height - wrapy), new Rectangle(x, y, viewport.Width, viewport.Height - wrapy), Color.White);
                            batch.Draw(this.display[j, i][this.frame], new Rectangle(0, viewport.Height - wrapy, viewport.Width, wrapy), new Rectangle(x, 0, viewport.Width, wrapy), Color.White);
                        }
                        else
                        {
                            // Without looping, the viewport-sized region at (x,y) is copied with
                            // no wrapping.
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
                // C# % keeps the sign, so a negative result is moved back into 0..size. For size
                // 640, 5 + (-8) gives -3, which becomes 637.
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
                // tick is increased after the test, so the frame moves on the first call and then
                // on every sixth call, cycling 0,1,2,3,0. The pace depends on the call count, not
                // on time.
                if ((this.tick++ % 6) == 0)
                {
                    this.frame = (this.frame == MAXFRAMES - 1) ? 0 : (this.frame + 1);
                }
            }
        }

        public Point MapSize =>
            this.mapsize;

        public Tile[,] Tiles =>
            this.tiles;
    }
}
