/*
 * Loads textures through the stored ContentManager, caches each one by file name and recolours it
 * to the active palette. Each COLORS row holds four values: a pixel equal to the k-th value of the
 * old row is rewritten to the k-th value of the new row, and all other pixels are kept.
 * LoadTexture treats fresh textures as row 0 and converts them to currentcolor, while ChangeColors
 * rewrites every cached texture from currentcolor to the new row. SetContentManager has to run
 * before the first LoadTexture.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Pizzarian.util
{
    class Loader
    {
        /// <summary>
        /// Palette rows indexed by colour id, four entries each, compared against raw int pixel
        /// values.
        /// </summary>
        static int[][] COLORS = new int[][] { 
            new int [] { -4132640, -10440544, -14647184, -16760784 }, 
            new int [] { -991040, -5201824, -8359904, -12570624 }, 
            new int [] { -16776976, -16777072, -16777120, -16777184 }, 
            new int [] { -3092272, -7303024, -10461088, -14671840 },
            new int [] { -11489040, -15699760, -16756560, -16773088 },
            new int [] { -2039568, -15708144, -9437168, -15724496 }
        };

        private static ContentManager content;
        private static GraphicsDevice graphics;

        public static GraphicsDevice GraphicsDevice
        {
            get { return graphics; }
        }

        /// <summary>
        /// Shared cache: every caller receives the same Texture2D instance, so a palette change
        /// shows wherever that texture is drawn.
        /// </summary>
        static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        /// <summary>
        /// The palette row that every cached texture currently uses.
        /// </summary>
        static int currentcolor = 0;

        public static void SetContentManager(ContentManager cm)
        {
            content = cm;
        }

        public static void SetGraphicsDevice(GraphicsDevice gd)
        {
            graphics = gd;
        }

        public static void ChangeColors(int colorid)
        {
            foreach (string t in textures.Keys)
            {
                // Clears texture slot 0 so the texture is not bound to the device while SetData
                // rewrites it.
                textures[t].GraphicsDevice.Textures[0] = null;
                int[] data = new int[textures[t].Width * textures[t].Height];
                textures[t].GetData<int>(data);
                textures[t].SetData<int>(SwapColors(data, currentcolor, colorid));
            }
            // Updated only after all textures are converted, because each swap above reads the old
            // row from currentcolor.
            currentcolor = colorid;
        }

        private static int[] SwapColors(int[] data, int oldcolor, int newcolor)
        {
            for (int x = 0; x < data.Length; x++)
            {
                for (int y = 0; y < 4; y++)
                {
                    if (data[x] == COLORS[oldcolor][y])
                    {
                        data[x] = COLORS[newcolor][y];
                        // Stops at the first match so a pixel just rewritten is not compared with
                        // later old values and remapped again.
                        break;
                    }
                }
            }
            return data;
        }

        public static Texture2D LoadTexture(string filename)
        {
            if (textures.ContainsKey(filename))
            {
                return textures[filename];
            }

            textures.Add(filename, content.Load<Texture2D>(filename));

            // Fresh textures are converted only when a palette other than row 0 is active.
            if (currentcolor != 0)
            {
                int[] data = new int[textures[filename].Width * textures[filename].Height];
                textures[filename].GetData<int>(data);
                textures[filename].SetData<int>(SwapColors(data, 0, currentcolor));
            }

            return textures[filename];
        }
    }
}
