/*
 * A map variant that bakes its tile layers into GPU render targets once and keeps a CPU copy of
 * their pixels. DrawTilesToDisplay splits the map's pixel size into chunks of at most 2048 per
 * side. It draws each tile layer into every chunk through drawToTarget and reads the result back
 * into displaydata. Only frame 0 of each chunk is filled here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Pizzarian.util;

namespace Pizzarian.disp {
    class CompiledMap : Map {
        //METHODS
        public CompiledMap(Level lvl, int u, string n, int l, int d, Point a, bool lx, bool ly, Point o, Rectangle p, Texture2D g, Point gs, Point tc, Point at) : base(lvl, u, n, l, d, a, lx, ly, o, p, g, gs, tc, at) {
        }

        public void DrawTilesToDisplay(List<Tile[,]> tilestodraw) {
            // These are the chunk counts per axis. spanx and spany are the number of tiles that
            // fit in 2048 pixels, so 32-pixel tiles give 64 per chunk.
            int sx = (int)Math.Ceiling(displaysize.X / MAXTEXSIZE);
            int sy = (int)Math.Ceiling(displaysize.Y / MAXTEXSIZE);
            int spanx = 2048 / graphsize.X;
            int spany = 2048 / graphsize.Y;

            this.display = new RenderTarget2D[sx, sy][];
            this.displaydata = new int[sx, sy][][];

            for (int j = 0; j < sy; j++) {
                int starty = j * spany;
                int endy = mapsize.Y < spany ? mapsize.Y : (j + 1) * spany > mapsize.Y ? mapsize.Y : (j + 1) * spany;
                
                for (int i = 0; i < sx; i++) {
                    this.display[i, j] = new RenderTarget2D[MAXFRAMES];
                    this.displaydata[i, j] = new int[MAXFRAMES][];

                    int startx = i * spanx;
                    int endx = mapsize.X < spanx ? mapsize.X : (i + 1) * spanx > mapsize.X ? mapsize.X : (i + 1) * spanx;

                    // The chunk is the whole display if that fits, otherwise 2048 for all but the
                    // last chunk, which takes the rest. For example, width 5000 in three chunks
                    // gives 2048, 2048 and 904.
                    this.display[i, j][0] = new RenderTarget2D(Loader.GraphicsDevice, displaysize.X <= MAXTEXSIZE ? displaysize.X : i < sx - 1 ? 2048 : displaysize.X - (sx - 1) * 2048, displaysize.Y <= MAXTEXSIZE ? displaysize.Y : j < sy - 1 ? 2048 : displaysize.Y - (sy - 1) * 2048);

                    GraphicsDevice g = this.display[i, j][0].GraphicsDevice;

                    g.SetRenderTarget(this.display[i, j][0]);
                    g.Clear(Color.Transparent);

                    SpriteBatch batch = new SpriteBatch(g);
                    batch.Begin();

                    // Layers are drawn in list order, so later ones cover earlier ones.
                    foreach (Tile[,] t in tilestodraw) {
                        this.drawToTarget(batch, this.display[i, j][0], t, 0, startx, endx, starty, endy);
                    }

                    batch.End();
                    batch.Dispose();
                    // The back buffer is restored before the target is read back.
                    g.SetRenderTarget(null);

                    this.displaydata[i, j][0] = new int[this.display[i, j][0].Width * this.display[i, j][0].Height];
                    this.display[i, j][0].GetData(this.displaydata[i, j][0]);
                }
            }
        }

        private void drawToTarget(SpriteBatch batch, RenderTarget2D display, Tile[,] t, int f, int startx, int endx, int starty, int endy) {
            for (int j = starty; j < endy; j++) {
                for (int i = startx; i < endx; i++) {
                    // Each row is shifted right by (j·perspective.Width) mod perspective.X and up
                    // by j·perspective.Height. Positions wrap at 2048 to land inside the current
                    // chunk, and the tile's X and Y pick its column and row in graphset.
                    batch.Draw(this.graphset, new Rectangle((i * this.graphsize.X + j * this.perspective.Width % this.perspective.X) % 2048, (j * this.graphsize.Y - j * this.perspective.Height) % 2048, this.graphsize.X, this.graphsize.Y), new Rectangle(t[i, j].X * this.graphsize.X, t[i, j].Y * this.graphsize.Y, this.graphsize.X, this.graphsize.Y), Color.White);
                }
            }
        }
    }
}
