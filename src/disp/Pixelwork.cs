/*
 * Runs a particle emitter that sits at a point or follows an actor, and releases particles on a
 * timed schedule until its count runs out. The constructors turn the requested rate into a tick
 * interval (`rate`) and a per-burst amount (`mult`), carrying any fraction over in `left`. Each
 * `update` advances the live particles and re-anchors the emitter on its target. On due ticks it
 * spawns a burst, then trims dead particles from the front of the queue and flags the emitter for
 * removal once it has nothing left to emit or show. The static color and angle functions supply
 * each particle's start color and launch angle, and `UseCameraSpace` switches drawing from world
 * to screen coordinates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Pizzarian.util;

namespace Pizzarian.disp
{
    internal class Pixelwork : Displayable
    {
        //==================Delegates==================\\
        public delegate float AngleFunction(float angle, int state);

        //==================Variables==================\\
        Queue<Particle> particles;
        /// <summary>
        /// Called once per spawned particle with the base angle and current tick.
        /// </summary>
        AngleFunction anglemotion;
        /// <summary>
        /// Called with the absolute remaining count rather than the tick, so the start color tracks
        /// how far emission has progressed.
        /// </summary>
        ColorFunction startcolor;
        /// <summary>
        /// Ticks between bursts; it is 1 whenever more than 64 particles per 64 ticks were
        /// requested.
        /// </summary>
        int rate;
        /// <summary>
        /// Particles per burst; it is above 1.0 only when the requested rate exceeds 64.
        /// </summary>
        float mult;
        float left; //remainder for mult
        /// <summary>
        /// Particles still to emit. A negative value never reaches the zero check in `update`, so
        /// emission goes on until `Stop`.
        /// </summary>
        int count;
        float angle;
        /// <summary>
        /// When set, each new particle gets a phase of `tick % 16`, in the range 0 to 15.
        /// </summary>
        bool offsettick;

        Actor target;
        Point offset;
        bool followtarget;

        /// <summary>
        /// These fields are copied into every particle at spawn, so changing them affects only
        /// particles emitted afterwards.
        /// </summary>
        Particle.MotionFunction motion;
        ColorFunction color;
        /// <summary>
        /// True when a constructor without a ColorFunction was used; particles are then built
        /// without a per-tick color function.
        /// </summary>
        bool usepixelcolor;
        int life;
        float acceleration;
        float mass;
        bool collidable;
        bool physicable;

        /// <summary>
        /// Counts frames the emitter has updated while unpaused; it drives emission timing and is
        /// passed to the angle functions.
        /// </summary>
        int tick;
        /// <summary>
        /// Set only by `UseCameraSpace`; particles emitted afterwards are made immortal.
        /// </summary>
        bool immortal;
        bool usecameraspace;

        //==================Color Functions==================\\
        public static Color Lighter(int tick, int offset)
        {
            return TheGame.LIGHTER;
        }
        public static Color Light(int tick, int offset)
        {
            return TheGame.LIGHT;
        }
        public static Color Dark(int tick, int offset)
        {
            return TheGame.DARK;
        }
        public static Color Darker(int tick, int offset)
        {
            return TheGame.DARKER;
        }
        /// <summary>
        /// Loops through all four shades every 32 ticks, 8 ticks each, from lightest to darkest. A
        /// negative tick gives a negative remainder, matches no case and falls to the final return.
        /// </summary>
        public static Color Cycle(int tick, int offset)
        {
            switch (tick % 32)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    return TheGame.LIGHTER;
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    return TheGame.LIGHT;
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                    return TheGame.DARK;
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                    return TheGame.DARKER;
            }
            return TheGame.LIGHTER;
        }
        /// <summary>
        /// Runs light to dark and back over 24 ticks, 4 ticks per step. For example, tick 14 gives
        /// remainder 14, which is DARKER, and tick 22 gives LIGHT on the way back.
        /// </summary>
        public static Color Rebound(int tick, int offset)
        {
            switch (tick % 24)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    return TheGame.LIGHTER;
                case 4:
                case 5:
                case 6:
                case 7:
                    return TheGame.LIGHT;
                case 8:
                case 9:
                case 10:
                case 11:
                    return TheGame.DARK;
                case 12:
                case 13:
                case 14:
                case 15:
                    return TheGame.DARKER;
                case 16:
                case 17:
                case 18:
                case 19:
                    return TheGame.DARK;
                case 20:
                case 21:
                case 22:
                case 23:
                    return TheGame.LIGHT;
            }
            return TheGame.LIGHTER;
        }
        /// <summary>
        /// Alternates 16 ticks of LIGHT with 16 ticks of DARK.
        /// </summary>
        public static Color Sparkle(int tick, int offset)
        {
            switch (tick % 32)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    return TheGame.LIGHT;
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                    return TheGame.DARK;
            }
            return TheGame.LIGHT;
        }
        public static Color Twinkle(int tick, int offset)
        {
            switch (tick % 32)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    return TheGame.LIGHTER;
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                    return TheGame.LIGHT;
            }
            return TheGame.LIGHTER;
        }
        /// <summary>
        /// One-way fade with no modulo: 8 ticks per shade, and DARKER from tick 24 on.
        /// </summary>
        public static Color Darken(int tick, int offset)
        {
            if (tick < 8)
                return TheGame.LIGHTER;
            if (tick < 16)
                return TheGame.LIGHT;
            if (tick < 24)
                return TheGame.DARK;
            return TheGame.DARKER;
        }
        /// <summary>
        /// One-way brightening over the first 6 ticks, 2 per shade, then LIGHTER for good.
        /// </summary>
        public static Color Lighten(int tick, int offset)
        {
            if (tick < 2)
                return TheGame.DARKER;
            if (tick < 4)
                return TheGame.DARK;
            if (tick < 6)
                return TheGame.LIGHT;
            return TheGame.LIGHTER;
        }
        public static Color Random(int tick, int offset)
        {
            // The tick is ignored. The `% 4` keeps the case in 0 to 3 whether or not the upper
            // bound of `GetInt` is inclusive.
            switch (Randomize.GetInt(0, 4) % 4)
            {
                case 0:
                    return TheGame.LIGHTER;
                case 1:
                    return TheGame.LIGHT;
                case 2:
                    return TheGame.DARK;
                case 3:
                default:
                    return TheGame.DARKER;
            }
        }

        //==================Constructors==================\\
        public Pixelwork(Texture2D g, int gs, Point p, AngleFunction af, ColorFunction sc,
            Particle.MotionFunction mf, bool ot, ColorFunction cf, int l, int r, int c, float a,
            int pl, float pa, float pm, bool pc, bool pp)
        {
            uniqueid = ReservedUID;
            pos = p;
            target = null;
            layer = l;
            graphset = g;
            graphsize = new Point(gs, gs);
            anglemotion = af;
            startcolor = sc;
            // Converts `r` (particles per 64 ticks) into pacing. For example, r = 16 gives rate 4
            // and mult 1, so one particle every 4th tick. r = 96 gives rate 1 and mult 1.5.
            rate = ((r <= 64) ? (int)Math.Floor(64.0f / r) : 1);
            mult = ((r <= 64) ? 1.0f : r / 64.0f);
            left = 0.0f;
            count = c;
            angle = a;
            offsettick = ot;
            motion = mf;
            color = cf;
            life = pl;
            acceleration = pa;
            mass = pm;
            collidable = pc;
            physicable = pp;
            particles = new Queue<Particle>();
        }
        /// <summary>
        /// Same as the constructor above but without a particle color function, so particles are
        /// marked to use the plain pixel color.
        /// </summary>
        public Pixelwork(Texture2D g, int gs, Point p, AngleFunction af, ColorFunction sc,
            Particle.MotionFunction mf, bool ot, int l, int r, int c, float a,
            int pl, float pa, float pm, bool pc, bool pp)
        {
            uniqueid = ReservedUID;
            pos = p;
            target = null;
            layer = l;
            graphset = g;
            graphsize = new Point(gs, gs);
            anglemotion = af;
            startcolor = sc;
            rate = ((r <= 64) ? (int)Math.Floor(64.0f / r) : 1);
            mult = ((r <= 64) ? 1.0f : r / 64.0f);
            left = 0.0f;
            count = c;
            angle = a;
            offsettick = ot;
            motion = mf;
            color = null;
            usepixelcolor = true;
            life = pl;
            acceleration = pa;
            mass = pm;
            collidable = pc;
            physicable = pp;
            particles = new Queue<Particle>();
        }
        public Pixelwork(Texture2D g, int gs, Actor t, bool ft, Point o, AngleFunction af, ColorFunction sc,
            Particle.MotionFunction mf, bool ot, ColorFunction cf, int l, int r, int c, float a,
            int pl, float pa, float pm, bool pc, bool pp)
        {
            uniqueid = ReservedUID;
            target = t;
            followtarget = ft;
            offset = o;
            // Dereferences the target at once, so a null actor throws here. This first position
            // uses `target.Position`, but the first `update` re-anchors on the footprint or
            // worldprint center.
            pos = new Point(target.Position.X + offset.X, target.Position.Y + offset.Y);
            layer = l;
            graphset = g;
            graphsize = new Point(gs, gs);
            anglemotion = af;
            startcolor = sc;
            rate = ((r <= 64) ? (int)Math.Floor(64.0f / r) : 1);
            mult = ((r <= 64) ? 1.0f : r / 64.0f);
            left = 0.0f;
            count = c;
            angle = a;
            offsettick = ot;
            motion = mf;
            color = cf;
            life = pl;
            acceleration = pa;
            mass = pm;
            collidable = pc;
            physicable = pp;
            particles = new Queue<Particle>();
        }
        public Pixelwork(Texture2D g, int gs, Actor t, bool ft, Point o, AngleFunction af, ColorFunction sc,
            Particle.MotionFunction mf, bool ot, int l, int r, int c, float a,
            int pl, float pa, float pm, bool pc, bool pp)
        {
            uniqueid = ReservedUID;
            target = t;
            followtarget = ft;
            offset = o;
            pos = new Point(target.Position.X + offset.X, target.Position.Y + offset.Y);
            layer = l;
            graphset = g;
            graphsize = new Point(gs, gs);
            anglemotion = af;
            startcolor = sc;
            rate = ((r <= 64) ? (int)Math.Floor(64.0f / r) : 1);
            mult = ((r <= 64) ? 1.0f : r / 64.0f);
            left = 0.0f;
            count = c;
            angle = a;
            offsettick = ot;
            motion = mf;
            color = null;
            usepixelcolor = true;
            life = pl;
            acceleration = pa;
            mass = pm;
            collidable = pc;
            physicable = pp;
            particles = new Queue<Particle>();
        }

        //==================Properties==================\\
        public Point Offset { get { return offset; } }
        public bool FollowsTarget { get { return followtarget; } }
        public float Acceleration { get { return acceleration; } }
        public bool PixelsAreCollidable { get { return collidable; } set { collidable = value; } }


        //==================Setters==================\\
        public void SetPos(int x, int y)
        {
            SetPos(new Point(x, y));
        }
        public void SetPos(Point p)
        {
            pos = p;
        }

        public void SetOffset(int x, int y)
        {
            SetOffset(new Point(x, y));
        }
        public void SetOffset(Point o)
        {
            offset = o;
        }
        /// <summary>
        /// Only stores the link; `pos` moves to the new target on the next `update`. Passing null
        /// stops re-anchoring, while particles already told to follow keep their own target.
        /// </summary>
        public void SetTarget(Actor a, Point o, bool f)
        {
            target = a;
            offset = o;
            followtarget = f;
        }
        public void SetLayer(int l)
        {
            layer = l;
        }
        public void SetAngle(float a)
        {
            angle = a;
        }
        public void ChangeAngle(float a)
        {
            angle += a;
        }
        public void SetSize(int s)
        {
            graphsize = new Point(s, s);
        }
        public void SetAcceleration(float a)
        {
            acceleration = a;
        }
        public void SetLife(int l)
        {
            life = l;
        }

        /// <summary>
        /// Tests each live particle's box against the level. Hits are killed but stay queued until
        /// `update` trims them from the front.
        /// </summary>
        public void CheckCollisions(Level l, int pid, int d)
        {
            foreach (Particle p in particles)
            {
                if (p.IsAlive)
                {
                    if (l.CheckBulletCollisions(pid, d, p.Position.X, p.Position.Y, graphsize.X, graphsize.Y))
                    {
                        p.Kill();
                    }
                }
            }
        }

        /// <summary>
        /// Affects only particles emitted after the call, since `immortal` is read at spawn. It
        /// also replaces the texture with the one loaded as "Pixel".
        /// </summary>
        public void UseCameraSpace()
        {
            immortal = true;
            usecameraspace = true;
            graphset = Loader.LoadTexture("Pixel");
        }

        //==================Methods==================\\
        public override Displayable duplicate()
        {
            Pixelwork pw = null;
            if (usepixelcolor)
            {
                pw = new Pixelwork(graphset, graphsize.X, pos, anglemotion, startcolor, motion,
                    offsettick, layer, ((mult > 1.0f) ? (int)(mult * 64) : ((rate >= 1) ? 64 / rate : 0)),
                    count, angle, life, acceleration, mass, collidable, physicable);
            }
            else
            {
                pw = new Pixelwork(graphset, graphsize.X, pos, anglemotion, startcolor, motion,
                    offsettick, color, layer, ((mult > 1.0f) ? (int)(mult * 64) : ((rate >= 1) ? 64 / rate : 0)),
                    count, angle, life, acceleration, mass, collidable, physicable);
            }
            return pw;
        }
        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            // Camera-space particles are drawn at their stored coordinates. Otherwise the viewport
            // origin is subtracted to turn world positions into screen positions.
            if (usecameraspace)
            {
                foreach (Particle p in particles)
                {
                    if (p.IsAlive)
                    {
                        batch.Draw(graphset, new Rectangle(p.Position.X, p.Position.Y, graphsize.X, graphsize.Y), p.Color);
                    }
                }
            }
            else
            {
                foreach (Particle p in particles)
                {
                    if (p.IsAlive)
                    {
                        batch.Draw(graphset, new Rectangle(p.Position.X - viewport.X, p.Position.Y - viewport.Y, graphsize.X, graphsize.Y), p.Color);
                    }
                }
            }
        }
        public override void update(double time)
        {
            // Returning here also skips `tick++`, so emission timing and the angle functions
            // freeze with the game.
            if (TheGame.IsPaused)
            {
                return;
            }
            // Existing particles advance before the burst is added, so the new particles are not
            // stepped on the tick they appear.
            foreach (Particle p in particles)
            {
                p.update(time);
            }
            if (target != null)
            {
                // Anchors on the footprint center for world-space targets or in camera space, and
                // on the worldprint center otherwise.
                if (target.UsesWorldspace || usecameraspace)
                {
                    pos = new Point(target.Footprint.Center.X + offset.X, target.Footprint.Center.Y + offset.Y);
                }
                else
                {
                    pos = new Point(target.Worldprint.Center.X + offset.X, target.Worldprint.Center.Y + offset.Y);
                }
            }
            // With rate 4 this fires on ticks 0, 4, 8 and so on. The burst size is `mult` plus the
            // carried fraction, truncated.
            if (tick % rate == 0)
            {
                // With mult 1.5: left 0 gives 1 particle and left 0.5; the next burst gives
                // (int)2.0 = 2 and left 0. Bursts therefore alternate 1 and 2.
                for (int i = 0; i < (int)(mult + left); i++)
                {
                    // Stops partway through a burst when the budget is spent. Because of the
                    // equality test, a negative count is never caught here.
                    if (count == 0)
                        break;
                    Particle p = null;
                    if (usepixelcolor)
                    {
                        p = new Particle(pos, startcolor(Math.Abs(count), 0), motion,
                            anglemotion(angle, tick), life, acceleration, mass, collidable, physicable);
                    }
                    else
                    {
                        p = new Particle(pos, startcolor(Math.Abs(count), 0), motion,
                            color, tick, anglemotion(angle, tick), life, acceleration, mass, collidable, physicable);
                    }
                    count--;
                    if (offsettick)
                    {
                        p.OffsetTick(tick % 16);
                    }
                    if (immortal)
                    {
                        p.Immortalize();
                    }
                    if (followtarget)
                    {
                        p.SetTarget(target);
                    }
                    // The i-th particle of a burst is advanced i half-ticks, so particles spawned
                    // together start spread along their paths instead of stacked. A burst of 3 is
                    // pre-stepped 0, 1 and 2 times.
                    for (int j = 0; j < i; j++)
                    {
                        p.update(TheGame.TICK / 2.0);
                    }
                    particles.Enqueue(p);
                }
                // Keeps only the fractional part for the next burst.
                left = (mult + left) % 1.0f;
            }
            // Trims only from the front. A dead particle behind a live one stays queued, and
            // `draw` skips it through its IsAlive check, until every particle ahead of it has
            // died.
            while (particles.Count > 0 && !particles.Peek().IsAlive)
            {
                particles.Dequeue();
            }
            // Removal waits until every queued particle has died and been trimmed, so trails
            // finish even after `Stop`.
            if (count == 0 && particles.Count == 0)
            {
                remove = true;
            }
            tick++;
        }
        /// <summary>
        /// Ends emission at once. Particles already out continue until they die, after which
        /// `update` flags the emitter for removal.
        /// </summary>
        public void Stop()
        {
            count = 0;
        }

        //==================Angle Functions==================\\
        public static float AF_Static(float angle, int tick)
        {
            return angle;
        }
        /// <summary>
        /// Ignores the base angle and picks any direction on the full circle.
        /// </summary>
        public static float AF_Random(float angle, int tick)
        {
            return Randomize.GetDouble(0.0f, (float)Math.PI * 2.0f);
        }
        /// <summary>
        /// Spreads particles within plus or minus π/12 of the base angle. C# `%` keeps the sign, so
        /// with base 0 a result can stay slightly negative rather than wrap to near 2π.
        /// </summary>
        public static float AF_Narrow(float angle, int tick)
        {
            return (angle + Randomize.GetDouble((float)-Math.PI / 12.0f, (float)Math.PI / 12.0f)) % ((float)Math.PI * 2.0f);
        }
        /// <summary>
        /// Same as `AF_Narrow` with a wider spread of plus or minus π/4.
        /// </summary>
        public static float AF_Broad(float angle, int tick)
        {
            return (angle + Randomize.GetDouble((float)-Math.PI / 4.0f, (float)Math.PI / 4.0f)) % ((float)Math.PI * 2.0f);
        }
        /// <summary>
        /// Turns π/4 per tick, giving 8 directions that repeat every 8 ticks.
        /// </summary>
        public static float AF_Rotate(float angle, int tick)
        {
            return (angle + tick * (float)Math.PI / 4.0f) % ((float)Math.PI * 2.0f);
        }
        /// <summary>
        /// Sweeps backward during the first half of each 64-tick period and forward during the
        /// second half. Tick 16 gives base + π/2 − π = base − π/2; tick 40 gives base + 5π/4.
        /// </summary>
        public static float AF_Wave(float angle, int tick)
        {
            return (angle + tick * (float)Math.PI / 32.0f - (tick % 64 < 32 ? (tick % 64) * (float)Math.PI / 16.0f : 0)) % ((float)Math.PI * 2.0f);
        }
        /// <summary>
        /// Adds tick or tick+1 eighths of a turn, plus a half turn on even ticks, an eighth on
        /// multiples of 3 and a quarter on multiples of 5. Tick 6 therefore gets 6 or 7 eighths
        /// plus π plus π/4.
        /// </summary>
        public static float AF_Around(float angle, int tick)
        {
            return (angle +
                (tick + Randomize.GetInt(0, 2)) * (float)Math.PI / 4.0f +
                (tick % 2 == 0 ? (float)Math.PI : 0.0f) +
                (tick % 3 == 0 ? (float)Math.PI / 4.0f : 0.0f) +
                (tick % 5 == 0 ? (float)Math.PI / 2.0f : 0.0f)) % ((float)Math.PI * 2.0f);
        }
        /// <summary>
        /// Cycles through the base angle, base + π/4 and base + π/2 on successive ticks.
        /// </summary>
        public static float AF_Trident(float angle, int tick)
        {
            return (angle + tick % 3 * (float)Math.PI / 4.0f) % ((float)Math.PI * 2.0f);
        }
    }
}
