/*
 * Holds one step of a tutorial shown in a chatter box: its text, the box's position and width,
 * which note follows, and optional cursor and pause settings. The four constructors differ only in
 * which optional parts they set. Any field a constructor skips keeps its default, so cursorlayer
 * is 0 and layerexclusive and pausing are false. Every value is read through a get-only property,
 * so a note cannot change once it is built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Pizzarian.util;

namespace Pizzarian.disp
{
    /// <summary>
    /// Instructions via chatterbox
    /// </summary>
    class TutorialNote
    {
        string id; // Used to identify the note, not necessarily unique
        string text;
        int wait;
        string next;
        bool trigger;
        int width;
        Point position;
        Point cursorpos;
        int cursorlayer;
        bool layerexclusive;
        bool pausing;



        /// <summary>
        /// Builds a note with no cursor and no pause.
        /// </summary>
        public TutorialNote(string i, string t, string n, bool nt, int x, int y, int w)
        {
            id = i;
            text = t;
            // The show time grows with the text length: four per character plus a base of 128, so
            // a 10-character note gets 168.
            wait = (text.Length * 4) + 128;
            next = n;
            trigger = nt;
            width = w;
            position = new Point(x, y);
            // A zero cursor position is how a note records that no cursor is shown; ShowCursor
            // reads it that way.
            cursorpos = Point.Zero;
        }
        public TutorialNote(string i, string t, string n, bool nt, int x, int y, int w, int cx, int cy, int cl, bool le)
        {
            id = i;
            text = t;
            wait = (text.Length * 4) + 128;
            next = n;
            trigger = nt;
            width = w;
            position = new Point(x, y);
            cursorpos = new Point(cx, cy);
            cursorlayer = cl;
            layerexclusive = le;
        }
        /// <summary>
        /// Same as the first constructor plus the pause flag; the cursor stays off.
        /// </summary>
        public TutorialNote(string i, string t, string n, bool nt, int x, int y, int w, bool p)
        {
            id = i;
            text = t;
            wait = (text.Length * 4) + 128;
            next = n;
            trigger = nt;
            width = w;
            position = new Point(x, y);
            cursorpos = Point.Zero;
            pausing = p;
        }
        public TutorialNote(string i, string t, string n, bool nt, int x, int y, int w, int cx, int cy, int cl, bool le, bool p)
        {
            id = i;
            text = t;
            wait = (text.Length * 4) + 128;
            next = n;
            trigger = nt;
            width = w;
            position = new Point(x, y);
            cursorpos = new Point(cx, cy);
            cursorlayer = cl;
            layerexclusive = le;
            pausing = p;
        }


        public string ID
        {
            get { return id; }
        }
        public string Text
        {
            get { return text; }
        }
        public int ShowTime
        {
            get { return wait; }
        }
        public string Next
        {
            get { return next; }
        }
        public bool WaitForTrigger
        {
            get { return trigger; }
        }
        public Point ChatterPosition
        {
            get { return position; }
        }
        public int ChatterWidth
        {
            get { return width; }
        }
        /// <summary>
        /// True for any non-zero cursor position, so a cursor placed at exactly (0,0) can never be
        /// shown.
        /// </summary>
        public bool ShowCursor
        {
            get { return (cursorpos != Point.Zero); }
        }
        public Point CursorPosition
        {
            get { return cursorpos; }
        }
        public int CursorLayer
        {
            get { return cursorlayer; }
        }
        public bool LayerExclusive
        {
            get { return layerexclusive; }
        }
        public bool PausesGameplay
        {
            get { return pausing; }
        }
    }
}
