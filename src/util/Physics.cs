/*
 * Static helpers for movement and a moon system: velocity ramping and drag per axis, a shared tile
 * collision map, orbit positions from a stardate, and a route search. CalculateDistance scales
 * each body's unit-circle position by its orbit fraction of CALISTOSEMIMAJORAXIS and measures the
 * straight-line gap. CalculateShortestRoute fills a distance table with COLONY as the start and
 * explores visit orders through RecurseDistances, pruning partial routes that are longer than the
 * best found so far.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Pizzarian.util
{
	static class Physics
	{
		// Solar System
		private const int
			IO = 0,
			EUROPA = 1,
			GANYMEDE = 2,
			CALISTO = 3,
			COLONY = 4;
		
		public enum Passing
		{
			All, None,
			Cover,
			North, East, South, West, Vertical, Horizontal,
			NE, ES, SW, WN,
			NES, ESW, SWN, WNE,
			NorthOW, EastOW, SouthOW, WestOW
		};
		/// <summary>
		/// Indexed [x, y]; SetCollisionTile writes into the grid given to SetCollisionMap, so a map
		/// must be set first.
		/// </summary>
		private static Passing[,] collisionmap;
		public static Passing[,] CollisionMap
		{ get { return collisionmap; } }
		public static void SetCollisionMap(Passing[,] cm)
		{ collisionmap = cm; }
		public static void SetCollisionTile(Passing p, int x, int y)
		{ collisionmap[x, y] = p; }

		/// <summary>
		/// Ramps velocity toward cap = direction × acceleration in steps of acceleration × 20 /
		/// mass × direction, and clamps once it overshoots on the direction's side. Example:
		/// acceleration 2, mass 40, direction 1 goes 0 → 1 → 2 and then stays at 2. A velocity
		/// opposite to direction is not clamped, only pushed back by inc.
		/// </summary>
		public static float CalculateVelocity(float velocity, float direction, float acceleration, float mass)
		{
			float inc = (acceleration * 20) / mass * direction;
			float cap = direction * acceleration;
			if (velocity != cap)
			{
				velocity += inc;
				if ((velocity > 0 && direction > 0 && velocity > cap) || (velocity < 0 && direction < 0 && velocity < cap))
						velocity = cap;
			}
			return velocity;
		}
		public static Vector2 CalculateVelocity(Vector2 velocity, Vector2 direction, float acceleration, float mass)
		{
			velocity.X = CalculateVelocity(velocity.X, direction.X, acceleration, mass);
			velocity.Y = CalculateVelocity(velocity.Y, direction.Y, acceleration, mass);
			return velocity;
		}

		private static float DRAG = 1f;
		private static float MINVELOCITY = 0.1f;
		/// <summary>
		/// Returns velocity × DRAG, or 0 when the magnitude is below MINVELOCITY; with DRAG at 1,
		/// 0.5 stays 0.5 and 0.05 becomes 0.
		/// </summary>
		public static float CalculateDrag(float velocity)
		{
			float drag = velocity * DRAG;
			return Math.Abs(drag) < MINVELOCITY ? 0 : drag;
		}
		/// <summary>
		/// Multiplies each axis by (1 − DRAG) and zeroes any axis below MINVELOCITY.
		/// </summary>
		public static Vector2 CalculateDrag(Vector2 velocity)
		{
			Vector2 drag = velocity * (1 - DRAG);
			return new Vector2(Math.Abs(drag.X) < MINVELOCITY ? 0 : drag.X, Math.Abs(drag.Y) < MINVELOCITY ? 0 : drag.Y);
		}

		public static double IOORBIT = 0.224;
		public static double EUROPAORBIT = 0.356;
		public static double GANYMEDEORBIT = 0.569;
		public static double COLONYORBIT = 0.777;
		public static double CALISTOORBIT = 1;
		private static double CALISTOSEMIMAJORAXIS = 1882.7;
		private static double IOPERIOD = 152842;
		private static double EUROPAPERIOD = 306806;
		private static double GANYMEDEPERIOD = 618192;
		private static double COLONYPERIOD = 986476;
		private static double CALISTOPERIOD = 1442016;
		/// <summary>
		/// The angle is sd / IOPERIOD turns, computed in double. Y is negated, so with y pointing
		/// down the point moves counter-clockwise. Example: sd 38211, about a quarter period, gives
		/// roughly (0, −1).
		/// </summary>
		public static Vector2 CalculateIoPosition(int sd)
		{
			Vector2 pos = new Vector2((float)Math.Cos((sd / IOPERIOD) * MathHelper.TwoPi), -(float)Math.Sin((sd / IOPERIOD) * MathHelper.TwoPi));
			return pos;
		}
		public static Vector2 CalculateEuropaPosition(int sd)
		{
			// Offset by π, so at sd 0 Europa sits at (−1, 0), opposite the other bodies.
			Vector2 pos = new Vector2((float)Math.Cos((sd / EUROPAPERIOD) * MathHelper.TwoPi + Math.PI), -(float)Math.Sin((sd / EUROPAPERIOD) * MathHelper.TwoPi + Math.PI));
			return pos;			
		}
		public static Vector2 CalculateGanymedePosition(int sd)
		{
			Vector2 pos = new Vector2((float)Math.Cos((sd / GANYMEDEPERIOD) * MathHelper.TwoPi), -(float)Math.Sin((sd / GANYMEDEPERIOD) * MathHelper.TwoPi));
			return pos;			
		}
		public static Vector2 CalculateCalistoPosition(int sd)
		{
			Vector2 pos = new Vector2((float)Math.Cos((sd / CALISTOPERIOD) * MathHelper.TwoPi), -(float)Math.Sin((sd / CALISTOPERIOD) * MathHelper.TwoPi));
			return pos;			
		}
		public static Vector2 CalculateColonyPosition(int sd)
		{
			Vector2 pos = new Vector2((float)Math.Cos((sd / COLONYPERIOD) * MathHelper.TwoPi), -(float)Math.Sin((sd / COLONYPERIOD) * MathHelper.TwoPi));
			return pos;			
		}

		public static int CalculateDistance(int o1, int o2)
		{
			// The same body returns 0 at once; ids outside IO..COLONY leave their point at the
			// origin.
			if (o1 == o2)
				return 0;
			Vector2 p1 = new Vector2(0), p2 = new Vector2(0);
			switch (o1)
			{
				case IO:
					p1 = CalculateIoPosition(DataStore.Stardate);
					p1.X *= (float)(IOORBIT * CALISTOSEMIMAJORAXIS);
					p1.Y *= (float)(IOORBIT * CALISTOSEMIMAJORAXIS);
					break;
				case EUROPA:
					p1 = CalculateEuropaPosition(DataStore.Stardate);
					p1.X *= (float)(EUROPAORBIT * CALISTOSEMIMAJORAXIS);
					p1.Y *= (float)(EUROPAORBIT * CALISTOSEMIMAJORAXIS);
					break;
				case GANYMEDE:
					p1 = CalculateGanymedePosition(DataStore.Stardate);
					p1.X *= (float)(GANYMEDEORBIT * CALISTOSEMIMAJORAXIS);
					p1.Y *= (float)(GANYMEDEORBIT * CALISTOSEMIMAJORAXIS);
					break;
				case CALISTO:
					p1 = CalculateCalistoPosition(DataStore.Stardate);
					p1.X *= (float)(CALISTOORBIT * CALISTOSEMIMAJORAXIS);
					p1.Y *= (float)(CALISTOORBIT * CALISTOSEMIMAJORAXIS);
					break;
				case COLONY:
					p1 = CalculateColonyPosition(DataStore.Stardate);
					p1.X *= (float)(COLONYORBIT * CALISTOSEMIMAJORAXIS);
					p1.Y *= (float)(COLONYORBIT * CALISTOSEMIMAJORAXIS);
					break;
			}
			switch (o2)
			{
				case IO:
					p2 = CalculateIoPosition(DataStore.Stardate);
					p2.X *= (float)(IOORBIT * CALISTOSEMIMAJORAXIS);
					p2.Y *= (float)(IOORBIT * CALISTOSEMIMAJORAXIS);
					break;
				case EUROPA:
					p2 = CalculateEuropaPosition(DataStore.Stardate);
					p2.X *= (float)(EUROPAORBIT * CALISTOSEMIMAJORAXIS);
					p2.Y *= (float)(EUROPAORBIT * CALISTOSEMIMAJORAXIS);
					break;
				case GANYMEDE:
					p2 = CalculateGanymedePosition(DataStore.Stardate);
					p2.X *= (float)(GANYMEDEORBIT * CALISTOSEMIMAJORAXIS);
					p2.Y *= (float)(GANYMEDEORBIT * CALISTOSEMIMAJORAXIS);
					break;
				case CALISTO:
					p2 = CalculateCalistoPosition(DataStore.Stardate);
					p2.X *= (float)(CALISTOORBIT * CALISTOSEMIMAJORAXIS);
					p2.Y *= (float)(CALISTOORBIT * CALISTOSEMIMAJORAXIS);
					break;
				case COLONY:
					p2 = CalculateColonyPosition(DataStore.Stardate);
					p2.X *= (float)(COLONYORBIT * CALISTOSEMIMAJORAXIS);
					p2.Y *= (float)(COLONYORBIT * CALISTOSEMIMAJORAXIS);
					break;
			}
			return (int)Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
		}
		
		public static int[] CalculateShortestRoute(int[] destinations)
		{
			if (destinations.Length == 1)
				return destinations;
			int mindistance = -1;
			// Row i holds destination i, and the extra last row is COLONY, the start. The last
			// column is never filled and diagonal entries stay 0, so distances[n][i] is the leg
			// from COLONY to destination i.
			int[][] distances = new int[destinations.Length + 1][];
			for (int i = 0; i < destinations.Length + 1; i++)
			{
				distances[i] = new int[destinations.Length + 1];
				for (int j = 0; j < destinations.Length; j++)
					if (j != i)
						distances[i][j] = CalculateDistance(i < destinations.Length ? destinations[i] : COLONY, destinations[j]);
			}
			List<int> checkstate = new List<int>();
			for (int i = 0; i < destinations.Length; i++)
				checkstate.Add(i);
			int[] bestroute = new int[destinations.Length];
			for (int i = 0; i < destinations.Length; i++)
			{
				int curdistance = distances[destinations.Length][i];
				int min = RecurseDistances(distances, destinations, checkstate, i, curdistance, mindistance, 0, bestroute);
				// Keeps the first result, then any smaller non-negative one; −1 from
				// RecurseDistances means no branch completed.
				if (mindistance == -1 || (min != -1 && min < mindistance))
				{
					mindistance = min;
					bestroute[0] = destinations[i];
				}
			}
			// Flipping to get rightmost destination first
			if (CalculateDistance(COLONY, bestroute[0]) > CalculateDistance(COLONY, bestroute[bestroute.Length - 1]))
			{
				// If COLONY is farther from the first stop than from the last, the route is
				// reversed so it begins at the nearer end.
				int[] reversed = new int[bestroute.Length];
				for (int i = 1; i <= bestroute.Length; i++)
					reversed[i - 1] = bestroute[bestroute.Length - i];
				bestroute = reversed;
			}
			return bestroute;
		}
		private static int RecurseDistances(int[][] distances, int[] destinations, List<int> remaining, int position, int currentdistance, int mindistance, int r, int[] route)
		{
			// At full depth, the return leg from position back to COLONY is added.
			if (r == destinations.Length)
				return currentdistance + distances[destinations.Length][position];
			int r1min = -1;
			foreach (int next in remaining)
			{
				// Skips a stop whose partial distance already exceeds the best total known to this
				// call.
				if (mindistance != -1 && currentdistance + distances[position][next] > mindistance)
					continue;
				List<int> newr = new List<int>();
				foreach (int item in remaining)
					if (item != next && item != position)
						newr.Add(item);
				int newmin = RecurseDistances(distances, destinations, newr, next, currentdistance + distances[position][next], mindistance, r + 1, route);
				if (r1min == -1 || (newmin != -1 && newmin < r1min))
				{
					r1min = newmin;
					if (mindistance == -1 || (r1min != -1 && r1min < mindistance))
					{
						mindistance = r1min;
						// route is shared by all branches and overwritten whenever a level
						// improves; mindistance is a by-value copy, so an improvement reaches only
						// this call and the branches it explores afterwards.
						route[r] = destinations[next];
					}
				}
			}
			return r1min;
		}
	}
}
