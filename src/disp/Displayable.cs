/*
 * Abstract base for drawable objects: each has a position, a texture with its cell size, and a
 * layer, and subclasses supply duplicate, update and draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pizzarian.disp
{
	abstract class Displayable
	{
		protected static Texture2D pixel;
		protected Texture2D graphset;
		protected Point graphsize;
		protected bool animate;
		protected Point pos;
		protected int layer;
		protected string name;
		protected int uniqueid;
		protected bool remove;

		protected static int reserveduid = 1024;
		/// <summary>
		/// Post-increments a shared counter, so the first id is 1024 and each read returns the next
		/// number.
		/// </summary>
		protected static int ReservedUID
		{ get { return reserveduid++; } }

		public static void SetPixel(Texture2D p)
		{ pixel = p; }
		public static Texture2D Pixel
		{ get { return pixel; }	}

		/// <summary>
		/// Orders by layer first, then by bottom edge. Example: layer 1 with bottom 50 against
		/// layer 0 with bottom 9000 gives 10050 − 9000 &gt; 0.
		/// </summary>
		public static int Compare(Displayable d1, Displayable d2)
		{ return d1.Layer * 10000 + d1.Bounds.Bottom - (d2.Layer * 10000 + d2.Bounds.Bottom); }

		public Point Position
		{ get { return pos; } set { pos = value; } }
		public Point Size
		{ get { return graphsize; } }
		public Rectangle Bounds
		{ get { return new Rectangle(pos.X, pos.Y, graphsize.X, graphsize.Y); } }
		public int Layer
		{ get { return layer; } set { layer = value; } }
		public string Name
		{ get { return name; } }
		public int UID
		{ get { return uniqueid; } }
		public bool Remove
		{ get { return remove; } }

		abstract public Displayable duplicate();
		abstract public void update(double time);
		abstract public void draw(Rectangle viewport, SpriteBatch batch);
	}
}
