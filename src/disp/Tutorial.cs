/*
 * Runs a scripted tutorial as a chain of notes shown in a speech bubble, where each note names the
 * ID of the note after it and "x" ends the chain. LoadTutorialContent builds the whole list once,
 * and GetNote finds notes by ID. LoadNote rewrites key labels for the active input, sizes and
 * places the bubble, and starts a Waiter for the note's show time. update advances a note when its
 * timer runs out, unless the note waits for a trigger; those pass only through Trigger or a forced
 * call. Wrong triggers raise a counter that brings up scolding notes, and draw shows the bubble
 * and an animated target cursor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Pizzarian.disp
{
    class Tutorial : TextContainer
    {
        /// <summary>
        /// Every note of the tutorial, filled once by LoadTutorialContent. IDs should be unique,
        /// since GetNote returns the first match.
        /// </summary>
        private List<TutorialNote> notes;
        private Texture2D target;
        /// <summary>
        /// Frame index 0 to 3 in the Target texture strip, where each frame is 8 pixels wide.
        /// </summary>
        private int cursorstate = 0;
        /// <summary>
        /// Set when the cursor animation wraps back to frame 0. It holds that frame until a tick
        /// divisible by 32.
        /// </summary>
        private bool motionpause = false;

        private bool hidecursor = false;

        /// <summary>
        /// Set only by Start. It is cleared by Pause, by Stop, and whenever GetNote is asked for
        /// "x".
        /// </summary>
        private bool running;
        private TutorialNote current;
        /// <summary>
        /// Show timer of the loaded note. LoadNote, Pause and Stop replace it.
        /// </summary>
        private util.Waiter wait;
        /// <summary>
        /// Armed by a first Skip on a note that waits for a trigger. The next Skip uses it to run
        /// the timer down.
        /// </summary>
        private bool forceskip;
        /// <summary>
        /// Wrong triggers counted on the current note, zeroed when Trigger advances. At 32 or more
        /// a matching trigger no longer advances; at 64 or more Wrong is true.
        /// </summary>
        private int wrongs;
        /// <summary>
        /// Scolding note shown in the bubble in place of current. While it is set the cursor is not
        /// drawn, and only an advancing Trigger clears it.
        /// </summary>
        private TutorialNote wrong;

        public bool IsRunning
        {
            get { return running; }
        }

        public TutorialNote CurrentNote
        {
            get { return current; }
        }

        /// <summary>
        /// Size 192 by 80 at the origin, since TextContainer takes size before position. running
        /// stays false until Start. If s names no note, current is null and nothing is loaded.
        /// </summary>
        public Tutorial(string s) : base("", new Point(192, 80), new Point(0, 0))
        {
            target = util.Loader.LoadTexture("Target");
            notes = new List<TutorialNote>();
            LoadTutorialContent();
            graphset = util.Loader.LoadTexture("Bubble");
            this.backgroundcolor = util.DialogHandler.BackgroundColor;
            wait = new util.Waiter(0);
            wrongs = 0;          

            current = GetNote(s);
            LoadNote(current);
        }

        /// <summary>
        /// True while the loaded note's timer has not run out. draw uses the same test to show the
        /// bubble.
        /// </summary>
        public bool Showing
        {
            get
            {
                return !wait.TimeUp;
            }
        }

        public bool Wrong
        {
            get
            {
                return wrongs >= 64;
            }
        }

        public bool IsPaused
        {
            get
            {
                return CurrentNote != null && CurrentNote.PausesGameplay;
            }
        }

        /// <summary>
        /// Jumps the counter to 32, so Trigger's normal match fails unless forced. After this,
        /// wrong and matching triggers alike count up; sixteen more reach 48 and the tutwrong3
        /// note.
        /// </summary>
        public void SetWrong()
        {
            wrongs = 32;
        }

        /// <summary>
        /// Reloads the current note, which restarts its timer and bubble layout. If current is
        /// null, nothing is loaded.
        /// </summary>
        public void Start()
        {
            this.backgroundcolor = util.DialogHandler.BackgroundColor;
            running = true;
            LoadNote(current);
        }

        public void Pause()
        {
            running = false;
            wait = new util.Waiter(0);
        }

        public void Stop()
        {
            running = false;
            current = null;
            wait = new util.Waiter(0);
        }

        /// <summary>
        /// Follows current.Next, so current must not be null. A Next of "x" also clears running.
        /// </summary>
        public TutorialNote GetNext()
        {
            return GetNote(current.Next);
        }

        public TutorialNote GetNote(string id)
        {
            // The "x" ID ends the chain: it clears running and returns null. Callers such as
            // Trigger and JumpToNote therefore see the end as a missing note.
            if (id == "x") { running = false; return null; }
            foreach (TutorialNote n in notes)
                if (n.ID == id) return n;
            return null;
        }

        public void LoadNote(TutorialNote note)
        {
            if (note != null)
            {
                string phrase = note.Text;
                // With a gamepad, key labels become ABUTTON, BBUTTON and RBUTTON. Under USENUMPAD
                // those replace SKEY, DKEY and FKEY; otherwise ZKEY, XKEY and SHIFTKEY. ENTERKEY
                // becomes STARTBUTTON either way.
                if (util.InputHandler.UsingGamepad)
                {
                    phrase = phrase.Replace(TheGame.USENUMPAD ? util.DialogHandler.SKEY : util.DialogHandler.ZKEY, util.DialogHandler.ABUTTON);
                    phrase = phrase.Replace(TheGame.USENUMPAD ? util.DialogHandler.DKEY : util.DialogHandler.XKEY, util.DialogHandler.BBUTTON);
                    phrase = phrase.Replace(TheGame.USENUMPAD ? util.DialogHandler.FKEY : util.DialogHandler.SHIFTKEY, util.DialogHandler.RBUTTON);
                    phrase = phrase.Replace(util.DialogHandler.ENTERKEY, util.DialogHandler.STARTBUTTON);
                }
                else if (TheGame.USENUMPAD)
                {
                    phrase = phrase.Replace(util.DialogHandler.ZKEY, util.DialogHandler.SKEY);
                    phrase = phrase.Replace(util.DialogHandler.XKEY, util.DialogHandler.DKEY);
                    phrase = phrase.Replace(util.DialogHandler.SHIFTKEY, util.DialogHandler.FKEY);
                }
                // The note's width is set, with the full screen height, before the text is fitted.
                // The height is then recomputed from the fitted page's line count.
                SetSize(note.ChatterWidth, TheGame.SCREENHEIGHT);
                SetText(phrase, true);
                // Each line takes the height of "M" plus one pixel, with 20 pixels of padding. For
                // example, an "M" 12 high and 3 lines give 3 * 13 + 20 = 59.
                SetSize(note.ChatterWidth, CurrentPage.LineCount * ((int)util.DialogHandler.Font.MeasureString("M").Y + 1) + 20);
                // A new Waiter starts for every loaded note, scolding notes included, so showing
                // one restarts the timer that update checks.
                wait = new util.Waiter(note.ShowTime);
                SetPosition(note.ChatterPosition);
                // Undoes HideCursor for each newly loaded note.
                hidecursor = false;
            }
        }

        public bool Trigger(string t)
        {
            return Trigger(t, false);
        }

        /// <summary>
        /// f forces the advance. Otherwise the tutorial advances only when the current note waits
        /// for a trigger, t equals that note's ID and fewer than 32 wrong triggers are counted.
        /// </summary>
        public bool Trigger(string t, bool f)
        {
            if (f || (current.WaitForTrigger && t == current.ID && wrongs < 32))
            {
                wrong = null; wrongs = 0;
                current = GetNext();
                // Reaching "x", or a Next that names no note, stops the tutorial.
                if (current != null)
                    LoadNote(current);
                else Stop();
                return true;
            }
            else if (current.WaitForTrigger)
            {
                string phrase = "";
                wrongs++;
                // Scolding phrases appear only at exact counts: 16, 24 (which also repeats the
                // current note's text), 48 and 64. Other counts show nothing new.
                if (wrongs == 16)
                {
                    phrase = util.LocalizationHandler.GetPhrase("tutwrong1");
                }
                if (wrongs == 24)
                {
                    phrase = util.LocalizationHandler.GetPhrase("tutwrong2") + current.Text;
                }
                if (wrongs == 48)
                {
                    phrase = util.LocalizationHandler.GetPhrase("tutwrong3");
                }
                if (wrongs == 64)
                {
                    phrase = util.LocalizationHandler.GetPhrase("tutwrong4");
                }
                // Past 64, an angry phrase may appear only at counts of 127, 191, 255 and so on
                // (remainder 63 modulo 64). It also needs the first random draw to return 0.
                if (wrongs > 64 && wrongs % 64 == 63 && util.Randomize.GetInt(0, 3) == 0)
                {
                    switch (util.Randomize.GetInt(0, 9))
                    {
                        case 0: phrase = util.LocalizationHandler.GetPhrase("tutangry1"); break;
                        case 1: phrase = util.LocalizationHandler.GetPhrase("tutangry2"); break;
                        case 2: phrase = util.LocalizationHandler.GetPhrase("tutangry3"); break;
                        case 3: phrase = util.LocalizationHandler.GetPhrase("tutangry4"); break;
                        case 4: phrase = util.LocalizationHandler.GetPhrase("tutangry5"); break;
                        case 5: phrase = util.LocalizationHandler.GetPhrase("tutangry6"); break;
                        case 6: phrase = util.LocalizationHandler.GetPhrase("tutangry7"); break;
                        case 7: phrase = util.LocalizationHandler.GetPhrase("tutangry8"); break;
                        case 8: phrase = util.LocalizationHandler.GetPhrase("tutangry9"); break;
                        case 9: phrase = util.LocalizationHandler.GetPhrase("tutangry10"); break;
                    }
                }
                // Box width is the measured phrase plus 24, capped at 200: a phrase 150 wide gives
                // 174, one 300 wide gives 200. x is drawn from 8 to SCREENWIDTH - 200 and y from 8
                // to SCREENHEIGHT - 88.
                if (phrase != "")
                {
                    int width = (int)util.DialogHandler.Font.MeasureString(phrase).X + 24;
                    wrong = new TutorialNote("wrong", 
                        phrase, "wrong", true, util.Randomize.GetInt(8, TheGame.SCREENWIDTH - 200),
                        util.Randomize.GetInt(8, TheGame.SCREENHEIGHT - 88), width < 200 ? width : 200);
                    // The scolding note is loaded into the bubble, but current keeps the real
                    // note. The next trigger is still matched against the real ID.
                    LoadNote(wrong);
                }
            }
            // Returns false both for a wrong trigger and for a note that does not wait for one.
            return false;
        }

        /// <summary>
        /// On a note that waits for a trigger, Skip works in two calls: the first only sets
        /// forceskip and the second runs the timer down. Once more than 64 wrong triggers are
        /// counted, every call just sets forceskip and returns false.
        /// </summary>
        public bool Skip()
        {
            if ((current.WaitForTrigger && !forceskip) || wrongs > 64)
            {
                forceskip = true;
                return false;
            }

            // Ticks the timer until it is one short of TargetTime and leaves current in place.
            // forceskip is cleared so the next call starts over.
            if (forceskip)
            {
                forceskip = false;
                while (wait.CurrentTime < wait.TargetTime-1)
                    wait.Tick();
                return false;
            }

            // Notes that do not wait for a trigger advance at once, without waiting for their
            // timer.
            current = GetNext();
            LoadNote(current);
            return true;
        }

        /// <summary>
        /// An unknown ID leaves current unchanged and returns false. "x" also returns false but
        /// clears running.
        /// </summary>
        public bool JumpToNote(string id)
        {
            TutorialNote note = GetNote(id);
            if (note != null)
            {
                current = note;
                LoadNote(current);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Phrases are loaded first, because every note takes its text from GetPhrase. The main
        /// chain runs through the t, m, d, M and D notes, then e01 and e02, whose Next of "x" ends
        /// it. b01, f01 and w01 are reached only by ID; b01 joins the chain at m01 and f04 at e01.
        /// </summary>
        private void LoadTutorialContent()
        {
            util.LocalizationHandler.LoadTutorialPhrases();
            notes.Add(new TutorialNote("0", 
                util.LocalizationHandler.GetPhrase("tutt0"), 
                "t02", false, 192, 128, 200));
            notes.Add(new TutorialNote("t02",
                util.LocalizationHandler.GetPhrase("tutt02"), 
                "t03", false, 192, 128, 200));
            notes.Add(new TutorialNote("t03",
                util.LocalizationHandler.GetPhrase("tutt03"),
                "t04", false, 192, 128, 200));
            notes.Add(new TutorialNote("t04",
                util.LocalizationHandler.GetPhrase("tutt04"),
                "t05", true, 192, 128, 200, 292, 68, 1, false));
            notes.Add(new TutorialNote("t05",
                util.LocalizationHandler.GetPhrase("tutt05"),
                "t06", false, 192, 128, 200));
            notes.Add(new TutorialNote("t06",
                util.LocalizationHandler.GetPhrase("tutt06"),
                "t07", false, 192, 128, 200));
            notes.Add(new TutorialNote("t07",
                util.LocalizationHandler.GetPhrase("tutt07"),
                "t08", false, 192, 128, 200, 68, 12, 5, false));
            notes.Add(new TutorialNote("t08",
                util.LocalizationHandler.GetPhrase("tutt08"),
                "t09", false, 192, 128, 200, 68, 12, 5, false));
            notes.Add(new TutorialNote("t09",
                util.LocalizationHandler.GetPhrase("tutt09"),
                "t10", false, 192, 128, 200, 68, 12, 5, false));
            notes.Add(new TutorialNote("t10",
                util.LocalizationHandler.GetPhrase("tutt10"),
                "t11", false, 192, 128, 200, 56, 25, 5, false));
            notes.Add(new TutorialNote("t11",
                util.LocalizationHandler.GetPhrase("tutt11"),
                "t12", true, 192, 128, 200, 96, 64, 5, false));
            notes.Add(new TutorialNote("t12",
                util.LocalizationHandler.GetPhrase("tutt12"),
                "t13", true, 192, 128, 200, 48, 134, 1, false));
            notes.Add(new TutorialNote("t13",
                util.LocalizationHandler.GetPhrase("tutt13"),
                "t14", true, 192, 128, 200, 148, 155, 2, true));
            // Demo builds use the tutt14d text for both t14 and t142 and send both straight to
            // t17. The chain from t14 there skips t15 and t16.
            if (TheGame.DEMOMODE)
            {
                notes.Add(new TutorialNote("t14",
                    util.LocalizationHandler.GetPhrase("tutt14d"),
                    "t17", true, 192, 128, 200));
                notes.Add(new TutorialNote("t142",
                    util.LocalizationHandler.GetPhrase("tutt14d"),
                    "t17", true, 192, 128, 200));
            }
            else
            {
                notes.Add(new TutorialNote("t14",
                    util.LocalizationHandler.GetPhrase("tutt14"),
                    "t15", true, 192, 128, 200, 38, 68, 4, true));
                    notes.Add(new TutorialNote("t142",
                    util.LocalizationHandler.GetPhrase("tutt142"),
                     "t16", true, 192, 128, 200, 64, 160, 2, false));
            }
            notes.Add(new TutorialNote("t15",
                util.LocalizationHandler.GetPhrase("tutt15"), 
                "t16", true, 192, 128, 200, 64, 160, 1, true));
            notes.Add(new TutorialNote("t16",
                util.LocalizationHandler.GetPhrase("tutt16"), 
                "t17", true, 192, 128, 200, 48, 134, 1, false));
             notes.Add(new TutorialNote("t162",
                util.LocalizationHandler.GetPhrase("tutt162"), 
                "t17", true, 192, 128, 200,48, 134, 1, false));
            notes.Add(new TutorialNote("t17",
                util.LocalizationHandler.GetPhrase("tutt17"),
                "t172", true, 192, 128, 200, 48, 173, 1, false));
            notes.Add(new TutorialNote("t172",
                util.LocalizationHandler.GetPhrase("tutt172"),
                "t173", false, 192, 172, 200));
            notes.Add(new TutorialNote("t173",
                util.LocalizationHandler.GetPhrase("tutt173"),
                "t174", false, 192, 160, 200, 12, 217, 1, false));
             notes.Add(new TutorialNote("t174",
               util.LocalizationHandler.GetPhrase("tutt174"),
                "t18", false, 192, 160, 200, 12, 217, 1, false));
            notes.Add(new TutorialNote("t18",
                util.LocalizationHandler.GetPhrase("tutt18"),
                "t19", true, 192, 144, 200, 76, 147, 1, false));
            notes.Add(new TutorialNote("t19",
                util.LocalizationHandler.GetPhrase("tutt19"), 
                "t20", true, 192, 144, 200, 74, 160, 1, false));
            notes.Add(new TutorialNote("t20",
                util.LocalizationHandler.GetPhrase("tutt20"), 
                "t21", true, 192, 144, 200));
            notes.Add(new TutorialNote("t21",
                util.LocalizationHandler.GetPhrase("tutt21"),
                "t22", true, 192, 144, 200));
            // Both builds use the same tutt22 text; only the extra constructor arguments differ.
            if (TheGame.DEMOMODE)
            {
                notes.Add(new TutorialNote("t22",
                    util.LocalizationHandler.GetPhrase("tutt22"), 
                    "t23", true, 192, 144, 200));
            }
            else
            {
                notes.Add(new TutorialNote("t22",
                    util.LocalizationHandler.GetPhrase("tutt22"),
                    "t23", true, 192, 144, 200, 81, 26, 6, false));
            }
            notes.Add(new TutorialNote("t23",
                util.LocalizationHandler.GetPhrase("tutt23"), 
                "m01", true, 192, 144, 200, 128, 26, 6, false));

            // From here on, widths come from the measured phrase, either its full width or half of
            // it, plus padding. For example, a phrase 300 wide gives 300 / 2 + 24 = 174 for m01.
            notes.Add(new TutorialNote("m01",
                util.LocalizationHandler.GetPhrase("tutm01"), 
                "m02", false, 104, 8, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutm01")).X / 2 + 24, true));
            notes.Add(new TutorialNote("m02",
                util.LocalizationHandler.GetPhrase("tutm02"), 
                "m03", false, 174, 146, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutm02")).X / 2 + 32, true));
            notes.Add(new TutorialNote("m03",
                util.LocalizationHandler.GetPhrase("tutm03"), 
                "m032", false, 4, 164, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutm03")).X / 2, true));
            notes.Add(new TutorialNote("m032",
                util.LocalizationHandler.GetPhrase("tutm032"), 
                "m04", false, 8, 198, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutm032")).X + 24, 146, 228, 10, false, true));
            notes.Add(new TutorialNote("m04",
                util.LocalizationHandler.GetPhrase("tutm04"), 
                "m05", false, 4, 176, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutm04")).X / 2, 146, 228, 10, false, true));
            notes.Add(new TutorialNote("m05",
                util.LocalizationHandler.GetPhrase("tutm05"), 
                "m06", false, 4, 176, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutm05")).X / 2 + 24, 146, 228, 10, false, true));
            notes.Add(new TutorialNote("m06",
                util.LocalizationHandler.GetPhrase("tutm06"), 
                "d01", true, 8, 198, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutm06")).X + 24, 146, 228, 10, false));
            notes.Add(new TutorialNote("d01",
                util.LocalizationHandler.GetPhrase("tutd01"), "d02", false, 
                136, 16, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutd01")).X + 24));
            notes.Add(new TutorialNote("d02",
                util.LocalizationHandler.GetPhrase("tutd02"), "d03", true,
                128, 144, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutd02")).X / 2 + 24));
            notes.Add(new TutorialNote("d03",
                util.LocalizationHandler.GetPhrase("tutd03"), "d04", true,
                84, 176, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutd03")).X / 2 + 24));
            if (TheGame.DEMOMODE)
            {
                notes.Add(new TutorialNote("d04",
                    util.LocalizationHandler.GetPhrase("tutd04d"), "d05",
                    true, 16, 176, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutd04d")).X / 2 + 24));
            }
            else
            {
                notes.Add(new TutorialNote("d04",
                    util.LocalizationHandler.GetPhrase("tutd04"), "d05", 
                    true, 16, 176, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutd04")).X / 2 + 24));

            }
            notes.Add(new TutorialNote("d05",
                util.LocalizationHandler.GetPhrase("tutd05"), 
                "M01", true, 16, 176, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutd05")).X / 2 + 24));

            notes.Add(new TutorialNote("M01",
                util.LocalizationHandler.GetPhrase("tutM01"), 
                "M02", false, TheGame.SCREENWIDTH / 2 - 88, 4, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutM01")).X + 24));
            notes.Add(new TutorialNote("M02",
                util.LocalizationHandler.GetPhrase("tutM02"), 
                "M03", true, TheGame.SCREENWIDTH / 2 - 108, 4, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutM02")).X / 2 + 24));
            // The x value centres the box: the width is the text width plus 24, and the box starts
            // half the text width plus 12 left of the screen centre. For example, text 200 wide
            // gives a 224-wide box starting 112 left of centre.
            notes.Add(new TutorialNote("M03",
                util.LocalizationHandler.GetPhrase("tutM03"), 
                "D01", true, TheGame.SCREENWIDTH / 2 - (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutM03")).X / 2 - 12, 4, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutM03")).X + 24));

            notes.Add(new TutorialNote("D01",
                util.LocalizationHandler.GetPhrase("tutD01"), 
                "D04", false, 148, 16, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutD01")).X + 24));
            notes.Add(new TutorialNote("D04",
                util.LocalizationHandler.GetPhrase("tutD04"), 
                "D05", false, 136, 160, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutD04")).X + 24));
            notes.Add(new TutorialNote("D05",
                util.LocalizationHandler.GetPhrase("tutD05"), 
                "D06", true, 220, 160, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutD05")).X + 24));
            notes.Add(new TutorialNote("D06",
                util.LocalizationHandler.GetPhrase("tutD06"), 
                "D07", true, 150, 160, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutD06")).X + 24));
            notes.Add(new TutorialNote("D07",
                util.LocalizationHandler.GetPhrase("tutD07"), 
                "e01", true, 32, 176, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutD07")).X / 2 + 24));

            notes.Add(new TutorialNote("e01",
                util.LocalizationHandler.GetPhrase("tute01"),
                "e02", false, 112, 138, 200));
            notes.Add(new TutorialNote("e02",
                util.LocalizationHandler.GetPhrase("tute02"),
                "x", false, 112, 138, 200));

            // No Next points to b01, so it is reached only by ID; it leads into m01.
            notes.Add(new TutorialNote("b01",
                util.LocalizationHandler.GetPhrase("tutb01"), 
                "m01", true, 112, 154, 200));
            notes.Add(new TutorialNote("f01",
                util.LocalizationHandler.GetPhrase("tutf01"), 
                "f02", false, 148, 16, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutf01")).X + 24));
            notes.Add(new TutorialNote("f02",
                util.LocalizationHandler.GetPhrase("tutf02"), 
                "f03", false, 8, 188, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutf02")).X + 24));
            notes.Add(new TutorialNote("f03",
                util.LocalizationHandler.GetPhrase("tutf03"), 
                "f04", false, 32, 176, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutf03")).X / 2 + 24));            
            notes.Add(new TutorialNote("f04",
                util.LocalizationHandler.GetPhrase("tutf04"), 
                "e01", true, 32, 188, (int)util.DialogHandler.Font.MeasureString(util.LocalizationHandler.GetPhrase("tutf04")).X + 24));

            // The w notes form a side chain reached by ID, ending at Next "w04".
            notes.Add(new TutorialNote("w01",
                util.LocalizationHandler.GetPhrase("tutw01"), 
                "w02", false, 192, 128, 200));
            notes.Add(new TutorialNote("w02",
                util.LocalizationHandler.GetPhrase("tutw02"), 
                "w03", false, 192, 128, 200));
            notes.Add(new TutorialNote("w03",
                util.LocalizationHandler.GetPhrase("tutw03"), 
                "w04", true, 192, 128, 200));
        }

        /// <summary>
        /// Hides the target cursor until the next LoadNote.
        /// </summary>
        public void HideCursor()
        {
            hidecursor = true;
        }

        /// <summary>
        /// The base update runs even while the game is paused; the timer and note advance do not.
        /// </summary>
        public override void update(double time)
        {
            base.update(time);
            if (TheGame.IsPaused) return;
            wait.Tick();
            // This is an exact-equality check, so the advance fires once, on the tick the timer
            // hits its target, and only for notes that do not wait for a trigger. It goes through
            // GetNext, so a Next of "x" clears running here.
            if (wait.CurrentTime == wait.TargetTime && !current.WaitForTrigger)
            {
                current = GetNext();
                LoadNote(current);
            }
            // Every fourth tick the frame steps through 0 to 3. After wrapping to 0 it holds until
            // a tick divisible by 32. For example, steps at ticks 4, 8, 12 and 16 wrap at 16, hold
            // at 20, 24 and 28, are released at 32 and step again at 36.
            if (tick % 4 == 0)
            {
                if (!motionpause)
                {
                    cursorstate = (cursorstate + 1) % 4;
                    if (cursorstate == 0)
                        motionpause = true;
                }
                else if (tick % 32 == 0)
                {
                    motionpause = false;
                }
            }
        }

        /// <summary>
        /// The bubble is drawn only while the timer runs and the game is not paused. The cursor
        /// below depends on neither.
        /// </summary>
        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            if (!wait.TimeUp && !TheGame.IsPaused)
            {
                base.draw(viewport, batch);

                // Blinking continue prompt, visible for 32 of every 64 ticks, on notes that
                // advance without a trigger. Its label follows the same input mapping LoadNote
                // applies to XKEY.
                if (!current.WaitForTrigger && tick % 64 < 32)
                    batch.DrawString(util.DialogHandler.SmallFont, util.InputHandler.UsingGamepad ? util.DialogHandler.BBUTTON : 
                        TheGame.USENUMPAD ? util.DialogHandler.DKEY : util.DialogHandler.XKEY, new Vector2(InnerBounds.Right-2, InnerBounds.Bottom-6), TheGame.DARK);
            }

            // No cursor is drawn while a scolding note is up. A non-exclusive cursor shows while
            // DialogsOpen is at most CursorLayer; an exclusive one only when the two are equal.
            // The frame is cut from the strip at 8 * cursorstate and drawn 8 by 8.
            if (current != null && wrong == null && current.ShowCursor && !hidecursor)
                if ((!current.LayerExclusive && current.CursorLayer >= util.DialogHandler.DialogsOpen) ||
                    (current.LayerExclusive && current.CursorLayer == util.DialogHandler.DialogsOpen))
                    batch.Draw(target, new Rectangle(current.CursorPosition.X, current.CursorPosition.Y, 8, 8),
                        new Rectangle(8*cursorstate, 0, 8, 8), Color.White);
        }
    }
}
