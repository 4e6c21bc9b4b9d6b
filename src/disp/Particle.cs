/*
 * Simulates one screen-space particle. Each update counts its life down, asks the MotionFunction
 * for a direction from the angle and tick, and turns that into a velocity, either through Physics
 * or by scaling it with acceleration. It then moves the integer position, carrying sub-pixel
 * remainders. A target Actor, an optional ColorFunction and the camera viewport then adjust
 * position, color and life.
 */
using Microsoft.Xna.Framework;
using System;
using Pizzarian.util;

namespace Pizzarian.disp {
	class Particle {
		private Point pos;
		private Color color;
		private bool usestartcolor;
		private int coloroffset;
		private int life = 0;
		private float angle;
		private Vector2 velocity;
		private Vector2 remainder;
		private float acceleration;
		private float mass;
		public delegate Vector2 MotionFunction(float angle, int tick, int offset, int life);
		private bool collidable;
		private bool physicable;
		private MotionFunction motion;
		private ColorFunction colorfunction;
		private Actor target;
		private int tick;
		private int offset;
		private bool immortal;

		public Particle(Point p, Color c, MotionFunction mf, ColorFunction cf, int co, float da, int l, float a, float m, bool cb, bool pb) {
			pos = p;
			color = c;
			motion = mf;
			colorfunction = cf;
			usestartcolor = false;
			coloroffset = co;
			angle = da;
			life = l;
			acceleration = a;
			mass = m;
			collidable = cb;
			physicable = pb;
		}

		/// <summary>
		/// This is the fixed-color form: colorfunction stays null and usestartcolor makes update
		/// skip it, so the color given here is kept, and coloroffset stays at 0.
		/// </summary>
		public Particle(Point p, Color c, MotionFunction mf, float da, int l, float a, float m, bool cb, bool pb) {
			pos = p;
			color = c;
			motion = mf;
			colorfunction = null;
			usestartcolor = true;
			angle = da;
			life = l;
			acceleration = a;
			mass = m;
			collidable = cb;
			physicable = pb;
		}

		public Point Position {
			get { return pos; }
		}

		public Color Color {
			get { return color; }
		}

		public bool IsAlive {
			get { return life >= 0; }
		}

		public void Immortalize() {
			immortal = true;
		}

		public void Kill() {
			life = -1;
		}

		public void SetTarget(Actor t) {
			target = t;
		}

		public void OffsetTick(int t) {
			offset += t;
		}

		public void update(double time) {
			// Life counts down before the move, so a particle built with life 2 updates three
			// times (entering with 2, 1 and 0) before IsAlive turns false, and the motion function
			// sees the decremented value.
			if (life < 0) { return; }
			else { life--; }

			if (physicable) { velocity = Physics.CalculateVelocity(velocity, motion.Invoke(angle, tick, offset, life), acceleration, mass); }
			else {
				Vector2 move = motion.Invoke(angle, tick, offset, life);
				// Without physics, acceleration is a plain speed factor on the direction that the
				// motion function returns.
				velocity = new Vector2(move.X * acceleration, move.Y * acceleration);
			}

			int oldx = pos.X, oldy = pos.Y;
			// The stored remainder keeps fractional speed: with velocity.X 0.4 and time 1, pos.X
			// moves 0, 0, then 1, while remainder.X goes 0.4, 0.8, then 0.2. Y is negated, so a
			// positive velocity.Y lowers pos.Y.
			pos.X += (int)(velocity.X * time + remainder.X);
			pos.Y += (int)(-velocity.Y * time + remainder.Y);
			remainder.X += (float)(velocity.X * time) - (pos.X - oldx);
			remainder.Y += (float)(-velocity.Y * time) - (pos.Y - oldy);

			if (target != null) {
				pos.X -= target.Motion.X;
				pos.Y -= target.Motion.Y;
			}

			// Drag is applied after the move, so it changes the velocity that
			// Physics.CalculateVelocity receives on the next update.
			if (physicable) { velocity = Physics.CalculateDrag(velocity); }

			if (!usestartcolor) { color = colorfunction.Invoke(tick, coloroffset); }

			if (!immortal) {
				// Particles more than 16 pixels outside Camera.Viewport die unless immortalized,
				// but Immortalize does not stop the life countdown.
				if (pos.X > Camera.Viewport.Right + 16 || pos.X < Camera.Viewport.Left - 16 ||
					pos.Y > Camera.Viewport.Bottom + 16 || pos.Y < Camera.Viewport.Top - 16) {
					life = -1;
				}
			}

			tick++;
		}

		public static Vector2 StraightMotion(float angle, int tick, int offset, int life) {
			return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
		}

		public static Vector2 CurveMotion(float angle, int tick, int offset, int life) {
			// The log is truncated to an int before scaling, so the turn grows in steps of pi/8:
			// tick 1 gives 0, tick 3 (log about 1.10) gives pi/8, and tick 8 (log about 2.08)
			// gives pi/4.
			float offangle = ((int)((Math.Log(Math.Max(tick, 1)))) * ((float)Math.PI / 4) / 2);
			return new Vector2((float)Math.Cos(angle + offangle), -(float)Math.Sin(angle + offangle));
		}

		public static Vector2 WaveMotion(float angle, int tick, int offset, int life) {
			// Across each 32-tick cycle the offset climbs from 0 to 15*pi/16, jumps to -pi at tick
			// 16, and runs to -31*pi/16 before restarting.
			float offangle = (tick % 32) * ((float)Math.PI / 16) * ((tick % 32 < 16) ? 1 : -1);
			return new Vector2((float)Math.Cos(angle + offangle), -(float)Math.Sin(angle + offangle));
		}

		public static Vector2 WavingMotion(float angle, int tick, int offset, int life) {
			float offangle = (tick % 16) * ((float)Math.PI / 8) * ((tick % 16 < 8) ? 1 : -1);
			// Only an exact angle of -pi/2 or -pi triggers the alternative: the X part becomes
			// cos(0)*pi/4 = pi/4 for -pi/2, or the Y part becomes pi/4 for -pi, ignoring the tick
			// offset.
			float x = angle != -((float)Math.PI / 2) ? (float)Math.Cos(angle + offangle) : (float)Math.Cos(angle + ((float)Math.PI / 2)) * ((float)Math.PI / 4);
			float y = angle != -(float)Math.PI ? -(float)Math.Sin(angle + offangle) : -(float)Math.Sin(angle + ((float)Math.PI / 2)) * ((float)Math.PI / 4);
			return new Vector2(x, y);
		}

		public static Vector2 InverseWavingMotion(float angle, int tick, int offset, int life) {
			float offangle = (tick % 16) * ((float)Math.PI / 8) * ((tick % 16 < 8) ? 1 : -1);
			float x = angle != -((float)Math.PI / 2) ? (float)Math.Cos(angle + offangle) : (float)Math.Cos(angle + ((float)Math.PI / 2)) * ((float)Math.PI / 4);
			float y = angle != -(float)Math.PI ? -(float)Math.Sin(angle + offangle) : -(float)Math.Sin(angle + ((float)Math.PI / 2)) * ((float)Math.PI / 4);
			return new Vector2(x, -y);
		}

		public static Vector2 KonamiMotion(float angle, int tick, int offset, int life) {
			// This is the same sawtooth as WaveMotion at twice the rate, a 16-tick cycle in pi/8
			// steps.
			float offangle = (tick % 16) * ((float)Math.PI / 8) * ((tick % 16 < 8) ? 1 : -1);
			return new Vector2((float)Math.Cos(angle + offangle), -(float)Math.Sin(angle + offangle));
		}

		public static Vector2 ZigzagMotion(float angle, int tick, int offset, int life) {
			// Alternates every 4 ticks between the base angle and a quarter turn from it.
			float offangle = ((tick % 8) < 4) ? 0 : ((float)Math.PI / 2);
			return new Vector2((float)Math.Cos(angle + offangle), -(float)Math.Sin(angle + offangle));
		}

		public static Vector2 SpiralMotion(float angle, int tick, int offset, int life) {
			// The offset keeps growing but slows down: tick 0 gives 0, tick 1 about 0.54 rad, and
			// tick 10 about 3.6 rad.
			float offangle = (float)Math.Log(tick * tick + 1) * ((float)Math.PI / 4);
			return new Vector2((float)Math.Cos(angle + offangle), -(float)Math.Sin(angle + offangle));
		}

		public static Vector2 CircleMotion(float angle, int tick, int offset, int life) {
			float offangle = (tick % 32) * ((float)Math.PI / 16);
			return new Vector2((float)Math.Cos(angle + offangle), -(float)Math.Sin(angle + offangle));
		}

		public static Vector2 SpinnyMotion(float angle, int tick, int offset, int life) {
			// The life parameter is a local copy, so this switch to the shorter branch lasts only
			// for this call when GetInt returns 0.
			if (life > 32 && Randomize.GetInt(0, life / 2) == 0) {
				life = 32;
			}

			float offangle = 0;
			float x = 0;
			float y = 0;

			if (life <= 32) {
				offangle = ((tick - life) % 16) * ((float)Math.PI / 8) * (((tick - life) % 16 < 8) ? 1 : -1);
				x = (float)Math.Cos(angle + offangle);
				y = -(float)Math.Sin(angle + offangle);
			} else {
				offangle = (tick % 16) * ((float)Math.PI / 8) * ((tick % 16 < 8) ? 1 : -1);
				x = angle != -((float)Math.PI / 2) ? (float)Math.Cos(angle + offangle) : (float)Math.Cos(angle + ((float)Math.PI / 2)) * ((float)Math.PI / 4);
				y = angle != -(float)Math.PI ? -(float)Math.Sin(angle + offangle) : -(float)Math.Sin(angle + ((float)Math.PI / 2)) * ((float)Math.PI / 4);
			}

			return new Vector2(x, -y);
		}

		public static Vector2 CloudMotion(float angle, int tick, int offset, int life) {
			// While TheGame.BossVacuumOn is set, the X direction is reversed and doubled.
			return new Vector2((float)Math.Cos(angle) * (TheGame.BossVacuumOn ? -2 : 1), (float)Math.Sin(angle));
		}
	}
}
