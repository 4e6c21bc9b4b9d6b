/*
 * Keeps one shared list of things drawn over the game, such as text, images, pixel effects,
 * mission HUDs and actors, together with a single screen transition. New items wait in spawnpool
 * and removals wait in deadpool. update moves spawnpool into overlays before walking it and purges
 * deadpool afterwards, so calls made during an update never change the list being walked. Items
 * are addressed by the UID their Displayable reports, and most lookups search both the live list
 * and the pending one. SetTransition must run before update, draw or the transition properties,
 * because these use the transition without a null check.
 */
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Pizzarian.disp;

namespace Pizzarian.util
{
    static class Overlay
    {
        static bool NEEDSTOBUYGAME = false; // When true, extra actors keep spawning on screen
        static List<Displayable> overlays = new List<Displayable>(); // Add things here via functions rather than touching directly, it prevents the collection being modified while it's being enumerated
        /// <summary>
        /// Items queued by AddOverlay wait here until the next update. Lookups by UID also search
        /// this list, so an item can be changed before it is ever drawn.
        /// </summary>
        static List<Displayable> spawnpool = new List<Displayable>();
        /// <summary>
        /// Items marked for removal. update empties it at the end of each step.
        /// </summary>
        static List<Displayable> deadpool = new List<Displayable>();

        static Transition transition;

        public static bool TransitionedOut
        {
            get
            {
                return transition.TransitionedOut;
            }
        }
        public static bool IsTransitioning
        {
            get
            {
                return transition.IsTransitioning;
            }
        }



        /// <summary>
        /// Returns the UID of the displayable. The item does not update or draw until the next
        /// update merges spawnpool.
        /// </summary>
        public static int AddOverlay(Displayable d)
        {
            spawnpool.Add(d);
            return d.UID;
        }
        public static int AddText(string text, int x, int y, Color c)
        {
            return AddOverlay(new Text(DialogHandler.SmallFont, text, x, y, c));
        }
        /// <summary>
        /// The outline flag only chooses between the outlined and plain small fonts.
        /// </summary>
        public static int AddText(string text, int x, int y, Color c, bool outline)
        {
            if (outline)
                return AddOverlay(new Text(DialogHandler.SmallOutlinedFont, text, x, y, c));
            else
                return AddOverlay(new Text(DialogHandler.SmallFont, text, x, y, c));
        }
        public static int AddText(string text, Actor target, int offsetx, int offsety, Color c)
        {
            return AddOverlay(new Text(DialogHandler.SmallFont, text, target, offsetx, offsety, c));
        }
        public static int AddText(string text, int x, int y, Text.TextEffect effect, int effectspeed, Color c)
        {
            Text t = new Text(DialogHandler.SmallFont, text, x, y, c);
                t.ApplyEffect(effect, effectspeed);
            return AddOverlay(t);
        }
        public static int AddText(string text, Actor target, int offsetx, int offsety, Text.TextEffect effect, int effectspeed, Color c)
        {
            Text t = new Text(DialogHandler.SmallFont, text, target, offsetx, offsety, c);
                t.ApplyEffect(effect, effectspeed);
            return AddOverlay(t);
        }
        public static int AddText(Text t)
        {
            return AddOverlay(t);
        }
        /// <summary>
        /// With avoid set, each live Text at the same Y pushes the new text down 16. The test uses
        /// the already shifted position, so results depend on list order. With texts at Y 100 and
        /// 116, a new text at 100 ends at 132 if the 100 one comes first, but only at 116
        /// otherwise. Texts still waiting in spawnpool are not checked.
        /// </summary>
        public static int AddText(Text t, bool avoid)
        {
            if (avoid)
            {
                foreach (Displayable d in overlays)
                    if (d is Text)
                    {
                        Text checker = (Text)d;
                        if (checker.Position.Y == t.Position.Y)
                            t.Position = new Point(t.Position.X, t.Position.Y + 16);
                    }
            }
            return AddOverlay(t);
        }
        /// <summary>
        /// Applies the effect to the first Text with a matching UID; if none matches, nothing
        /// happens.
        /// </summary>
        public static void ApplyTextEffect(int uid, Text.TextEffect effect, int effectspeed)
        {
            foreach (Displayable d in overlays.Concat(spawnpool))
                if (d is Text && d.UID == uid)
                {                    
                    Text match = (Text)d;
                    match.ApplyEffect(effect, effectspeed);
                    break;
                }
        }
        public static void RemoveTextEffect(int uid)
        {
            foreach (Displayable d in overlays.Concat(spawnpool))
                if (d is Text && d.UID == uid)
                {                    
                    Text match = (Text)d;
                    match.RemoveEffect();
                    break;
                }
        }
        public static int AddImage(Texture2D image, int x, int y)
        {
            return AddOverlay(new Image(image, x, y));
        }
        public static int AddImage(Texture2D image, Actor target, int offsetx, int offsety)
        {
            return AddOverlay(new Image(image, target, offsetx, offsety));
        }
        public static int AddImage(Image image)
        {
            return AddOverlay(image);
        }
        public static void SetImageSubtitle(int uid, string subtitle)
        {
            foreach (Displayable d in overlays.Concat(spawnpool))
                if (d is Image && d.UID == uid)
                {
                    Image match = (Image)d;
                    match.SetSubtitle(subtitle);
                    break;
                }
        }
        public static int AddEffect(Pixelwork effect)
        {
            return AddOverlay(effect);
        }
        public static int AddEffect(Pixelwork effect, Point pos)
        {
            effect.SetPos(pos);
            return AddOverlay(effect);
        }
        /// <summary>
        /// The match is cast to Pixelwork, so the UID must belong to a Pixelwork. Returns false
        /// when no item has the UID.
        /// </summary>
        public static bool StopEffect(int uid)
        {
            foreach (Displayable d in overlays.Concat(spawnpool))
                if (d.UID == uid)
                {
                    Pixelwork match = (Pixelwork)d;
                    match.Stop();
                    return true;
                }

            return false;
        }
        /// <summary>
        /// Goes straight into overlays and skips spawnpool, so the HUD is live at once. Clear(true)
        /// keeps items of this type.
        /// </summary>
        public static int AddHUD(Mission mission)
        {
            overlays.Add(mission);
            return mission.UID;
        }

        /// <summary>
        /// Only marks the item. It leaves overlays at the end of the next update, so an item still
        /// in spawnpool is merged and updated once before it goes.
        /// </summary>
        public static bool RemoveOverlay(int uid)
        {
            foreach (Displayable d in overlays.Concat(spawnpool))
            {
                if (d.UID == uid)
                {
                    deadpool.Add(d);
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Treats each item as its position stretched by the same w and h as the query box. For
        /// example, with x 100 and w 20, an item at X 90 passes, since 90 + 20 reaches 100.
        /// </summary>
        public static bool CheckForOverlap(int x, int y, int w, int h)
        {
            foreach (Displayable d in overlays)
            {
                if (d.UID == 0) continue; // Don't count the main character! That would be very bad.
                if ((d.Position.X >= x && d.Position.X <= x + w) || (d.Position.X <= x && d.Position.X + w >= x))
                    if ((d.Position.Y >= y && d.Position.Y <= y + h) || (d.Position.Y <= y && d.Position.Y + h >= y))
                        return true;
            }

            return false;
        }
        /// <summary>
        /// Runs at once rather than being deferred. It keeps only Text marked DoNotClear, so
        /// Mission HUDs go too, and spawnpool is left untouched.
        /// </summary>
        public static void Clear()
        {
            List<Displayable> stay = new List<Displayable>();
            foreach (Displayable d in overlays)
            {
                if (d is Text)
                {
                    Text check = (Text)d;
                    if (check.DoNotClear)
                        stay.Add(check);
                }
            }

            overlays.Clear();

            foreach (Displayable d in stay)
                overlays.Add(d);
        }
        /// <summary>
        /// With savemission set, Missions and DoNotClear texts survive. Everything else is removed
        /// from overlays right away through deadpool.
        /// </summary>
        public static void Clear(bool savemission)
        {
            if (savemission)
            {
                foreach (Displayable d in overlays)
                {
                    if (d is Mission) continue;
                    if (d is Text)
                    {
                        Text check = (Text)d;
                        if (check.DoNotClear) continue;
                    }

                    deadpool.Add(d);
                }
                foreach (Displayable d in deadpool)
                    overlays.Remove(d);
            }
            else
            {
                Clear();
            }
        }
        /// <summary>
        /// Removes every Pixelwork from overlays at once, using deadpool as the list of items to
        /// drop.
        /// </summary>
        public static void ClearPixelworks()
        {
            foreach (Displayable d in overlays)
            {
                if (d is Pixelwork)
                    deadpool.Add(d);
            }
            foreach (Displayable d in deadpool)
                overlays.Remove(d);
        }
        public static void SetTransition(Transition.TransitionStyle style, Texture2D pixel, Color color, int pixelsize, int speed)
        {
            // Read before the old transition is replaced. If the screen was fully covered, the new
            // transition is sent out and skipped to its end so the screen stays covered.
            bool preout = (transition != null && transition.TransitionedOut);
            transition = new Transition(style, pixel, color, pixelsize, speed);

            if (preout)
            {
                transition.TransitionOut();
                transition.Skip();
            }
        }
        public static void TransitionOut()
        {
            transition.TransitionOut();
        }
        public static void TransitionIn()
        {
            transition.TransitionIn();
        }

        public static void BUYMYGAME()
        {
            NEEDSTOBUYGAME = true;
        }
        
        /// <summary>
        /// Each step runs in order: advance the transition, maybe spawn an actor, merge pending
        /// items, update each item, then purge the removed ones.
        /// </summary>
        public static void update(double time)
        {
            if (transition.IsTransitioning)
                transition.update(time);

            if (NEEDSTOBUYGAME)
            {
                if (Randomize.GetInt(0, 3) == 0) // roughly a quarter of all update steps
                {
                    // Each spawned actor gets id -1 and a random point on screen. It is loaded and
                    // updated once, then added directly, since this runs before the list is
                    // walked.
                    Actor bmg = new Actor(-1, "BMG", new Point(Randomize.GetInt(0, TheGame.SCREENWIDTH), Randomize.GetInt(0, TheGame.SCREENHEIGHT)), false);
                    bmg.Load();
                    bmg.update(time);
                    overlays.Add(bmg);
                }
            }

            // Merged before the walk, so items added during the walk wait for the next step.
            foreach (Displayable d in spawnpool)
                overlays.Add(d);
            spawnpool.Clear();

            foreach (Displayable d in overlays)
            {
                d.update(time);
                // An item that sets Remove during its own update is dropped in this same step. A
                // surviving Pixelwork with collidable pixels is checked against the player's
                // bullets every step.
                if (d.Remove)
                    deadpool.Add(d);
                else
                {
                    if (d is Pixelwork)
                    {
                        Pixelwork coll = (Pixelwork)d;
                        if (coll.PixelsAreCollidable)
                            DataStore.GetPlayer().CheckBulletCollisions(coll);
                    }
                }
            }
            foreach (Displayable d in deadpool)
                overlays.Remove(d);
            deadpool.Clear();
        }

        public static void draw(SpriteBatch batch)
        {
            // The transition is drawn first, then the overlays in list order.
            transition.draw(Camera.Viewport, batch);

            foreach (Displayable d in overlays)
            {
                d.draw(Camera.Viewport,batch);
            }
        }
    }
}
