/*
 * Keeps a static list of Waiter timers. Callers add one, keep the returned ID, and poll it. update
 * ticks every waiter and removes any that is more than 64 ticks past its target. An unknown or
 * removed ID reads as −1 for times and as true for TimeUp, so it looks finished.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Pizzarian.disp;

namespace Pizzarian.util {
    static class WaitHandler {
        private static List<Waiter> waiters = new List<Waiter>();
        private static List<Waiter> deadpool = new List<Waiter>();

        public static int AddWaiter(int waittime) {
            Waiter w = new Waiter(waittime);
            waiters.Add(w);
            return w.ID;
        }

        public static int CurrentTime (int id) {
            foreach (Waiter w in waiters) {
                if (w.ID == id) {
                    return w.CurrentTime;
                }
            }
            return -1;
        }

        public static int TicksRemaining(int id) {
            foreach (Waiter w in waiters) {
                if (w.ID == id) {
                    return w.TicksRemaining;
                }
            }
            return -1;
        }

        public static bool TimeUp(int id) {
            foreach (Waiter w in waiters) {
                if (w.ID == id) {
                    return w.TimeUp;
                }
            }
            return true;
        }

        public static void update(double time) {
            foreach (Waiter w in waiters) {
                w.Tick();
                //get rid of oldies
                if (w.CurrentTime - w.TargetTime > 64) {
                    deadpool.Add(w);
                }
            }
            // Removal runs in a second loop because changing waiters while foreach enumerates it
            // would throw.
            foreach (Waiter w in deadpool) {
                waiters.Remove(w);
            }
            deadpool.Clear();
        }
    }
}
