/*
 * Stores a grid position as integer X and Y, set once by either constructor and exposed read-only.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Pizzarian.disp
{
	#region Tile
	
	internal class Tile
	{
		Point pos;
		
		public Tile(Point p)
		{
			pos=p;
		}
		public Tile(int x,int y)
		{
			pos=new Point(x,y);
		}
		
		public int X{get{return pos.X;}}
		public int Y{get{return pos.Y;}}
	}
	
	#endregion	// Tile
}
