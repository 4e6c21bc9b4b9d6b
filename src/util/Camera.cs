using Microsoft.Xna.Framework;
using Pizzarian.disp;
using System;

namespace Pizzarian.util
{
    /// <summary>
    /// Static class to controll the camera view of the current map
    /// </summary>
    static class Camera
    {
        #region Fields

        /// <summary>
        /// Carries the fractional pixel lost when movement is cast to int, so slow motion still
        /// adds up across frames.
        /// </summary>
        private static Vector2 remainder = Vector2.Zero;
        private static Vector2 velocity = Vector2.Zero;
        private static float acceleration = 64, mass = 10;
        private static Rectangle viewport;
        private static Point offset, maxpos;
        private static bool shaking;
        private static int shaketime, shakevelocity;
        private static Point shakeoffset;
        private static Actor synctarget;

        private static Waiter waiter;
        private static Actor target;
        private static Point destination;
        private static bool lockx, locky;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The viewport of the map visible
        /// </summary>
        public static Rectangle Viewport
        {
            // The shake offset is applied only here. The stored viewport and its clamping never
            // include it, so a shaken view can extend past the map bounds.
            get { return new Rectangle(viewport.X + shakeoffset.X, viewport.Y + shakeoffset.Y, viewport.Width, viewport.Height); }
        }

        /// <summary>
        /// The maximum size the camera can travel
        /// </summary>
        public static Point MaxBounds
        {
            get { return maxpos; }
        }

        /// <summary>
        /// The offset of the viewport
        /// </summary>
        public static Point Offset
        {
            get { return offset; }
        }

        /// <summary>
        /// The destination the camera is viewing
        /// </summary>
        public static Point Destination
        {
            get { return destination; }
        }

        /// <summary>
        /// The current velocity of the camera
        /// </summary>
        public static Vector2 Velocity
        {
            get { return velocity; }
        }

        /// <summary>
        /// The rate at which the camera accelerates
        /// </summary>
        public static float Acceleration
        {
            set { acceleration = value; }
            get { return acceleration; }
        }

        /// <summary>
        /// The mass of the camera
        /// </summary>
        public static float Mass
        {
            set { mass = value; }
            get { return mass; }
        }

        /// <summary>
        /// True if the camera reached it's target
        /// </summary>
        public static bool IsAtDestination
        {
            // Either both axes have locked or the viewport sits exactly at the destination minus
            // the offset.
            get { return lockx && locky || destination.X - offset.X == viewport.X && destination.Y - offset.Y == viewport.Y; }
        }

        /// <summary>
        /// True if the camera is currently shaking
        /// </summary>
        public static bool IsShaking
        {
            get { return shaking; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets the viewport of the camera
        /// </summary>
        /// <param name="v">The new viewport</param>
        public static void SetViewport(Rectangle v)
        {
            viewport = v;
        }

        /// <summary>
        /// Sets the viewport of the camera
        /// </summary>
        /// <param name="x">X-position of viewport</param>
        /// <param name="y">Y-position of viewport</param>
        /// <param name="w">Viewport width</param>
        /// <param name="h">Viewport height</param>
        public static void SetViewport(int x, int y, int w, int h)
        {
            SetViewport(new Rectangle(x, y, w, h));
        }

        /// <summary>
        /// Sets the horizontal and vertical offset of the viewport
        /// </summary>
        /// <param name="o">The new offset</param>
        public static void SetOffset(Point o)
        {
            offset = o;
        }

        /// <summary>
        /// Sets the horizontal and vertical offset of the viewport
        /// </summary>
        /// <param name="x">The new horizontal offset</param>
        /// <param name="y">The new vertical offset</param>
        public static void SetOffset(int x, int y)
        {
            SetOffset(new Point(x, y));
        }

        /// <summary>
        /// Sets the size of the map the camera is viewing
        /// </summary>
        /// <param name="ms">The size of the current map</param>
        public static void SetMapSize(Point ms)
        {
            // Uses the current viewport size, so SetViewport must come before this. A map smaller
            // than the viewport gives a negative maximum.
            maxpos = new Point(ms.X - viewport.Width, ms.Y - viewport.Height);
        }

        /// <summary>
        /// Sets the size of the map the camera is viewing
        /// </summary>
        /// <param name="x">The width of the current map</param>
        /// <param name="y">The height of the current map</param>
        public static void SetMapSize(int x, int y)
        {
            SetMapSize(new Point(x, y));
        }

        /// <summary>
        /// Sets the position of the viewport
        /// </summary>
        /// <param name="p">The new position</param>
        public static void SetPosition(Point p)
        {
            SetPosition(p.X, p.Y);
        }

        /// <summary>
        /// Sets the position of the viewport
        /// </summary>
        /// <param name="x">The new horizontal position</param>
        /// <param name="y">The new vertical position</param>
        public static void SetPosition(int x, int y)
        {
            viewport.X = x;
            viewport.Y = y;
            unlock();
        }

        /// <summary>
        /// Sets the camera to follow an actor with the set size of the viewport as the offset
        /// </summary>
        /// <param name="t">The actor to follow</param>
        public static void SetTarget(Actor t)
        {
            // (-1, -1) fails update's positive-coordinate test, so no stale destination competes
            // with the target.
            destination = new Point(-1, -1);
            target = t;
            unlock();
        }

        /// <summary>
        /// Copies the settings of an actor to sync up with their movements
        /// </summary>
        /// <param name="t">The actor to sync with</param>
        public static void Sync(Actor t)
        {
            remainder = t.Sync;
            acceleration = t.Acceleration;
            mass = t.Mass;
            // Once set, update takes its remainder from this actor, so the camera rounds the same
            // way the actor does.
            synctarget = t;
        }

        /// <summary>
        /// The position for the camera to move towards
        /// </summary>
        /// <param name="x">The horizontal position to target</param>
        /// <param name="y">The vertical position to target</param>
        public static void SetDestination(int x, int y)
        {
            SetDestination(new Point(x, y));
        }

        /// <summary>
        /// The position for the camera to move towards
        /// </summary>
        /// <param name="d">The position to target</param>
        public static void SetDestination(Point d)
        {
            target = null;
            // update ignores a destination with no positive coordinate, so (0, 0) acts as "no
            // destination".
            destination = d;
            unlock();
        }

        /// <summary>
        /// The position for the camera to move towards
        /// </summary>
        /// <param name="d">The position to target</param>
        /// <param name="w">The timer to wait for before moving</param>
        public static void SetDestination(Point d, Waiter w)
        {
            target = null;
            destination = d;
            unlock();
            // Until the waiter reports TimeUp, update only ticks it and does not move the camera.
            waiter = w;
        }

        /// <summary>
        /// The camera will snap to it's target or destination without any travel time
        /// </summary>
        public static void JumpToDestination()
        {
            if (target != null)
            {
                viewport.X = target.Bounds.Center.X - offset.X;
                viewport.Y = target.Bounds.Center.Y - offset.Y;
            }
            else
            {
                viewport.X = destination.X - offset.X;
                viewport.Y = destination.Y - offset.Y;
            }
            // Both axes lock. With a target, update then snaps the viewport to it every frame.
            lockx = true;
            locky = true;
            destination = Point.Zero;
        }

        /// <summary>
        /// The viewport will shake
        /// </summary>
        /// <param name="velocity">The travel distance of the shake (in pixels)</param>
        public static void ShakeStart(int velocity)
        {
            // A duration of -1 decrements away from 0 and never reaches it, so the shake lasts
            // until ShakeStop. A duration of 0 behaves the same way.
            ShakeStart(velocity, -1);
        }

        /// <summary>
        /// Overload: The viewport will shake
        /// </summary>
        /// <param name="velocity">The travel distance of the shake (in pixels)</param>
        /// <param name="duration">The duration of the shake (in frames)</param>
        public static void ShakeStart(int velocity, int duration)
        {
            shaking = true;
            shakevelocity = velocity;
            shaketime = duration;
        }

        /// <summary>
        /// The viewport stops shaking
        /// </summary>
        public static void ShakeStop()
        {
            shaking = false;
            shakevelocity = 0;
            shakeoffset = Point.Zero;
        }

        /// <summary>
        /// Allows the camera to continue to move
        /// </summary>
        private static void unlock()
        {
            lockx = false;
            locky = false;
        }

        /// <summary>
        /// Interprets the positions of the camera and it's targets and animates the movements
        /// </summary>
        /// <param name="time">The delay between frames</param>
        public static void update(double time)
        {
            if (waiter == null || waiter.TimeUp)
            {
                Point d = Point.Zero;
                Vector2 unit = Vector2.Zero;

                if (target != null)
                {
                    d = new Point(target.Bounds.Center.X - offset.X, target.Bounds.Center.Y - offset.Y);
                }
                else if (destination.X > 0 || destination.Y > 0)
                {
                    d = new Point(destination.X - offset.X, destination.Y - offset.Y);
                }

                // A computed point of exactly (0, 0) is treated as nothing to follow.
                if (d != Point.Zero)
                {
                    // The per-axis direction is +1 or -1. An axis whose coordinate is 0 gets 0 and
                    // does not move.
                    unit = new Vector2(d.X == 0 ? 0 : d.X >= viewport.X ? 1 : -1, d.Y == 0 ? 0 : d.Y >= viewport.Y ? 1 : -1);

                    if (lockx)
                    {
                        viewport.X = d.X;
                    }
                    else if (Math.Abs(viewport.X - d.X) < Math.Abs(velocity.X) * time * 1.5)
                    {
                        lockx = true;
                        viewport.X = d.X;
                        velocity.X = 0;
                    }
                    else if (unit.X != 0)
                    {
                        int px = viewport.X;

                        velocity.X = Physics.CalculateVelocity(velocity.X, unit.X, acceleration, mass);
                        viewport.X += (int)(velocity.X * time + remainder.X);

                        // For example, if the step works out to 2.7, the viewport moves 2 and 0.7
                        // carries into the next frame.
                        remainder.X = synctarget != null ? synctarget.Sync.X : remainder.X + (float)(velocity.X * time) - (viewport.X - px);
                    }

                    if (locky)
                    {
                        viewport.Y = d.Y;
                    }
                    else if (Math.Abs(viewport.Y - d.Y) < Math.Abs(velocity.Y) * time * 1.5)
                    {
                        locky = true;
                        viewport.Y = d.Y;
                        velocity.Y = 0;
                    }
                    else if (unit.Y != 0)
                    {
                        int py = viewport.Y;

                        velocity.Y = Physics.CalculateVelocity(velocity.Y, unit.Y, acceleration, mass);
                        viewport.Y += (int)(velocity.Y * time + remainder.Y);

                        remainder.Y = synctarget != null ? synctarget.Sync.Y : remainder.Y + (float)(velocity.Y * time) - (viewport.Y - py);
                    }

                    // Clearing the destination only stops destination travel. A target is still
                    // followed while locked.
                    if (lockx && locky)
                    {
                        destination = Point.Zero;
                    }
                }
            }
            else if (waiter != null)
            {
                waiter.Tick();
            }

            if (shaking)
            {
                shakeoffset = new Point(Randomize.GetInt(-shakevelocity, shakevelocity), Randomize.GetInt(-shakevelocity, shakevelocity));
                shaketime--;
                if (shaketime == 0)
                {
                    ShakeStop();
                }
            }

            // Clamping runs last, after movement and shake, and keeps the unshaken viewport within
            // the map.
            viewport.X = (int)MathHelper.Clamp(viewport.X, 0, maxpos.X);
            viewport.Y = (int)MathHelper.Clamp(viewport.Y, 0, maxpos.Y);
        }

        #endregion Methods
    }
}
