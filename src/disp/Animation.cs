/*
 * Tracks which frame of a sprite strip is showing, with frames laid side by side horizontally and
 * all the same size. Callers run update once per game step, then ask GetSource for the rectangle
 * of the current frame.
 */
using Microsoft.Xna.Framework;

namespace Pizzarian.disp
{
    class Animation
    {
        /// <summary>
        /// Both framerate and framecount are used as modulus divisors, so neither may be zero.
        /// </summary>
        int framerate,framecount,currentframe;
        Point framesize;
        int tick;
        /// <summary>
        /// Speed accumulated since the last tick; each whole unit advances tick by one.
        /// </summary>
        float motion;
        public Animation(int r, int m, Point s)
        {
            framerate = r;
            framecount = m;
            framesize = s;
            currentframe = 0;
        }
        public int Framerate
        {
            get
            {
                return framerate;
            }
        }
        public int FrameCount
        {
            get
            {
                return framecount;
            }
        }
        public Point FrameSize
        {
            get
            {
                return framesize;
            }
        }
        public Point AnimationSize
        {
            get
            {
                // Width of the whole strip, e.g. 4 frames of 16x24 give 64x24.
                return new Point(framesize.X*framecount, framesize.Y);
            }
        }
        public Rectangle GetSource(int x, int y)
        {
            // Shifts the strip origin right by whole frames, so frame 2 of 16px frames starting at
            // x=10 begins at x=42.
            return new Rectangle(x+framesize.X * currentframe, y, framesize.X, framesize.Y);
        }
        public Rectangle GetSource(Point p)
        {
            return GetSource(p.X, p.Y);
        }
        public void update(bool moving, float speed)
        {
            // A negative speed sets motion to 1, so tick advances on every call.
            motion = speed >= 0 ? motion + speed:1.0f;
            if (moving)
            {
                // When tick is a multiple of framerate the frame advances and the method returns
                // early, leaving motion to carry into the next call.
                if (tick % framerate == 0)
                {
                    currentframe = (currentframe + 1) % framecount;
                    tick++;
                    return;
                }
            }
            else
            {
                // Stopping resets to the first frame and clears the counters, so the next movement
                // advances a frame at once.
                currentframe = 0;
                tick = 0;
                motion = 0;
                return;
            }
            if (motion >= 1.0f)
            {
                tick++;
                motion = motion % 1.0f;
            }
        }
    }
}
