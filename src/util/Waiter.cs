using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Pizzarian.util {
	/// <summary>
	/// A class designed to count how many updates have passed.
	/// </summary>
	class Waiter {
		private static int currentid = 0;
		private readonly int id;
		/// <summary>
		/// Tick keeps counting past the target; with a target of 100 and 130 ticks, remaining time
		/// clamps to 0.
		/// </summary>
		private int current;
		/// <summary>
		/// A target of zero or less makes the waiter time up before any Tick.
		/// </summary>
		private readonly int wait;

		/// <summary>
		/// Creates a new instance of the Waiter class.
		/// </summary>
		/// <param name="w">The number of updates to wait.</param>
		public Waiter(int w) {
			// IDs come from one static counter shared by every Waiter, so each new instance gets
			// the next integer, starting at 0.
			id = currentid++;
			wait = w;
			current = 0;
		}
		/// <summary>
		/// Gets the ID of this waiter.
		/// </summary>
		public int ID { get { return id; } }
		/// <summary>
		/// Gets the amount of updates that this waiter has been updated.
		/// </summary>
		public int CurrentTime { get { return current; } }
		/// <summary>
		/// Gets the target time (The total amount of updates that need to update
		/// before this waiter returns true).
		/// </summary>
		public int TargetTime { get { return wait; } }
		/// <summary>
		/// Gets the number of updates remaining.
		/// </summary>
		public int TicksRemaining { get { return Math.Max((wait - current), 0); } }
		/// <summary>
		/// Gets the number of seconds remaining (using 64 ticks per second).
		/// </summary>
		public int SecondsRemaining { get { return TicksRemaining / 64; } }
		/// <summary>
		/// Returns true of the waiter has hit the target time, false otherwise.
		/// </summary>
		public bool TimeUp { get { return current >= wait; } }
		/// <summary>
		/// Updates the waiter one tick.
		/// </summary>
		public void Tick() { current++; }

	}
}
