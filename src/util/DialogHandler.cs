/*
 * Static hub for on-screen dialogs, menus, the chatter bubble and the tutorial, plus the shared
 * fonts, textures, colors and text speed that dialog boxes read. Every Open call ends in
 * OpenDialog, which pushes the old current box onto a stack and makes the new box current. Each
 * frame, update advances the boxes and pops closed ones until an open box is current. When the
 * last box closes while TheGame.GameOver is set, update opens a game-over screen. Proceed and
 * MenuChangeSelect route input to the current box by its runtime type. draw layers the chatter,
 * then the stacked boxes, then the current box and the tutorial. Parse replaces '@' notes in text
 * with values from DataStore.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pizzarian.disp;
using System;
using System.Collections.Generic;

namespace Pizzarian.util
{
  static class DialogHandler
  {
    #region Text handling

    public static string END = Char.ConvertFromUtf32(127); //Stops the timer and gathering of letters in a dialog page

    // Control Characters - these are drawn as images in the Arne 8 font
    public static string LEFT = Char.ConvertFromUtf32(128);
    public static string RIGHT = Char.ConvertFromUtf32(129);
    public static string UP = Char.ConvertFromUtf32(130);
    public static string DOWN = Char.ConvertFromUtf32(131);
    public static string LEFTKEY = Char.ConvertFromUtf32(132);
    public static string RIGHTKEY = Char.ConvertFromUtf32(133);
    public static string UPKEY = Char.ConvertFromUtf32(134);
    public static string DOWNKEY = Char.ConvertFromUtf32(135);
    public static string ZKEY = Char.ConvertFromUtf32(136);
    public static string XKEY = Char.ConvertFromUtf32(137);
    public static string ENTERKEY = Char.ConvertFromUtf32(138);
    public static string ESCKEY = Char.ConvertFromUtf32(139);

    // Miscellaneous symbols
    public static string SYMBOLBEL = Char.ConvertFromUtf32(140);
    public static string SYMBOLSMILE = Char.ConvertFromUtf32(141);
    public static string SYMBOLSMILE2 = Char.ConvertFromUtf32(142);
    public static string SYMBOLDOT = Char.ConvertFromUtf32(143);
    public static string SYMBOLDOT2 = Char.ConvertFromUtf32(144);
    public static string SYMBOLHEART = Char.ConvertFromUtf32(145);
    public static string SYMBOLDIAMOND = Char.ConvertFromUtf32(146);
    public static string SYMBOLCLUB = Char.ConvertFromUtf32(147);
    public static string SYMBOLSPADE = Char.ConvertFromUtf32(148);
    public static string SYMBOLBLOCK = Char.ConvertFromUtf32(149);
    public static string SYMBOLBLOCK2 = Char.ConvertFromUtf32(150);
    public static string SHIFTKEY = Char.ConvertFromUtf32(151);

    // Additional Control Characters specifically for this game.
    public static string HP = Char.ConvertFromUtf32(154);
    public static string PIZZA = Char.ConvertFromUtf32(155);

    // Moon symbols
    public static string MOONIO = Char.ConvertFromUtf32(156);
    public static string MOONEUROPA = Char.ConvertFromUtf32(157);
    public static string MOONGANYMEDE = Char.ConvertFromUtf32(158);
    public static string MOONCALISTO = Char.ConvertFromUtf32(159);

    // Key glyphs
    public static string FOURKEY = Char.ConvertFromUtf32(160);
    public static string SIXKEY = Char.ConvertFromUtf32(161);
    public static string EIGHTKEY = Char.ConvertFromUtf32(162);
    public static string FIVEKEY = Char.ConvertFromUtf32(163);
    public static string SKEY = Char.ConvertFromUtf32(164);
    public static string DKEY = Char.ConvertFromUtf32(165);
    public static string AKEY = Char.ConvertFromUtf32(166);
    public static string FKEY = Char.ConvertFromUtf32(167);

    // Controller buttons
    public static string BACKBUTTON = Char.ConvertFromUtf32(173);
    public static string STARTBUTTON = Char.ConvertFromUtf32(174);
    public static string LEFTBUTTON = Char.ConvertFromUtf32(175);
    public static string RIGHTBUTTON = Char.ConvertFromUtf32(176);
    public static string UPBUTTON = Char.ConvertFromUtf32(177);
    public static string DOWNBUTTON = Char.ConvertFromUtf32(178);
    public static string BBUTTON = Char.ConvertFromUtf32(179);
    public static string ABUTTON = Char.ConvertFromUtf32(180);
    public static string LBUTTON = Char.ConvertFromUtf32(181);
    public static string RBUTTON = Char.ConvertFromUtf32(182);

    // Virtual Note so we can't clash with control characters
    private const char VNOTE = '@';
    private const string GAMEVARIABLE   = "g"; // <VNoteChar><GameVariableChar>:<GameVariableVariableIDNumber>
    private const string PLAYERVARIABLE = "p"; // <VNoteChar><PlayerVariableChar>:<PlayerVariableVariableIDNumber>
    private const string ACTORVARIABLE  = "a"; // <VNoteChar><ActorVariableChar>:<ActorIDNumber>:<ActorVariableVariableIDNumber> COPIES FROM DATASTORE INSTANCE AT TIME OF PARSE
    private const string ACTORSTATS     = "s"; // <VNoteChar><ActorsStatsChar>:<ActorIDNumber>

    private const string BATTLEDAMAGE    = "d"; // <VNoteChar><BattleDamageChar>
    private const string BATTLEDRAIN     = "m"; // <VNoteChar><BattleDrainChar>
    private const string BATTLEFATIGUE   = "f"; // <VNoteChar><BattleFatigueChar> damage from fatigue in battle
    private const string BATTLEHEAL      = "h"; // <VNoteChar><BattleHealChar>
    private const string BATTLERECOVER   = "r"; // <VNoteChar><BattleRecoverChar>
    private const string BATTLEREST      = "F"; // <VNoteChar><BattleRestChar>
    private const string BATTLEINITIATOR = "i"; // <VNoteChar><BattleInitiatorChar>
    private const string BATTLETARGET    = "t"; // <VNoteChar><BattleTargetChar>


    #endregion

    #region Variables

    /// <summary>
    /// Boxes covered by current, most recently covered on top; current itself is not in the stack,
    /// which is why DialogsOpen adds one for it.
    /// </summary>
    private static Stack<DialogBox> dialogs = new Stack<DialogBox>();

    /// <summary>
    /// The box that receives input, or null when nothing is open; once it closes, update replaces
    /// it with the next open box popped from the stack.
    /// </summary>
    private static DialogBox current = null;
    /// <summary>
    /// Kept apart from the stack: it is not counted by DialogOpen or DialogsOpen, and GetByUID and
    /// CloseDialog(id) never find it.
    /// </summary>
    private static DialogBox chatter = null;

    private static Tutorial tutorial;

    /// <summary>
    /// Six slots, one per text color id; Font, OutlinedFont and SmallOutlinedFont index them by
    /// textcolor, so the chosen slot must be filled by SetFont or SetSmallFont first.
    /// </summary>
    private static SpriteFont[] font = new SpriteFont[6]; //Normal text font
    private static SpriteFont[] fonto = new SpriteFont[6]; // Outlined text font
    private static SpriteFont fontd; // Disabled text font
    private static SpriteFont[] smallfonto = new SpriteFont[6]; //Small text font
    private static SpriteFont smallfont; // Small text font
    private static int textcolor; //Font color id {0 - 5}

    private static Texture2D border;
    private static Texture2D background;
    private static Texture2D bubble; //Chatter box

    private static Color backgroundcolor;  // Background fill color for menus and dialogs
    private static Point backgroundsize; // Size of the background texture (uncropped)

    private static Texture2D defaultcursor; // Default cursor for menus
    private static Point defaultcursorsize;

    /// <summary>
    /// SetTextSpeed keeps this within 1 to 64.
    /// </summary>
    private static int speed; //Text speed (lower is faster)

    #endregion

    #region Getters

    /// <summary>
    /// Font for the current text color; null until SetFont has filled that slot.
    /// </summary>
    public static SpriteFont Font
    {
      get { return font[textcolor]; }
    }

    public static SpriteFont OutlinedFont
    {
      get { return fonto[textcolor]; }
    }

    /// <summary>
    /// One font for every color, unlike the arrays above.
    /// </summary>
    public static SpriteFont DisabledFont
    {
      get { return fontd; }
    }

    /// <summary>
    /// One small font shared by all colors; SetSmallFont with o false overwrites it whatever c is.
    /// </summary>
    public static SpriteFont SmallFont
    {
      get { return smallfont; }
    }

    public static SpriteFont SmallOutlinedFont
    {
      get { return smallfonto[textcolor]; }
    }

    public static Texture2D Background
    {
      get { return background; }
    }

    public static Texture2D WordBubble
    {
      get { return bubble; }
    }

    public static Point BackgroundSize
    {
      get { return backgroundsize; }
    }

    public static Color BackgroundColor
    {
      get { return backgroundcolor; }
    }

    public static Texture2D Border
    {
      get { return border; }
    }

    public static Texture2D Cursor
    {
      get { return defaultcursor; }
    }

    public static Point CursorSize
    {
      get { return defaultcursorsize; }
    }

    public static DialogBox CurrentDialog
    {
      get { return current; }
    }

    /// <summary>
    /// Checks only current; stacked boxes and the chatter bubble don't count.
    /// </summary>
    public static bool DialogOpen
    {
      get
      {
        if (current != null && current.IsOpen)
          return true;
        return false;
      }
    }

    /// <summary>
    /// Counts current plus every stacked box, whether or not each is still open; for example,
    /// current over two stacked boxes gives 3.
    /// </summary>
    public static Int32 DialogsOpen
    {
      get
      {
        if (current != null)
          return 1 + dialogs.Count;
        return 0;
      }
    }

    /// <summary>
    /// Compares exact runtime types, so a box of a type derived from DialogBox gives false. current
    /// must be non-null here, and the same holds for CurrentIsMenu.
    /// </summary>
    public static Boolean CurrentIsDialog
    {
      get { return current.GetType() == typeof(DialogBox); }
    }

    public static Boolean CurrentIsMenu
    {
      get { return current.GetType() == typeof(Menu); }
    }

    public static DialogBox Chatter
    {
      get { return chatter; }
    }

    public static int TextSpeed
    {
      get { return speed; }
    }

    #endregion

    #region Setters
    /// <summary>
    /// Before storing, sets LineSpacing to the measured height of "M", so lines are spaced by glyph
    /// height. c is the color slot, and o chooses the outlined array over the normal one.
    /// </summary>
    public static void SetFont(SpriteFont f, int c, bool o)
    {
      f.LineSpacing = (int)f.MeasureString("M").Y;

      if (o)
        fonto[c] = f;
      else
        font[c] = f;
    }

    public static void SetDisabledFont(SpriteFont f)
    {
      fontd = f;
    }

    /// <summary>
    /// With o true, stores into outlined slot c; with o false, c is ignored and the single small
    /// font is replaced. Unlike SetFont, this leaves LineSpacing unchanged.
    /// </summary>
    public static void SetSmallFont(SpriteFont f, int c, bool o)
    {
      if (o)
        smallfonto[c] = f;
      else
        smallfont = f;
    }

    public static void SetBorder(Texture2D b)
    {
      border = b;
    }

    /// <summary>
    /// w and h are kept as the full uncropped size; OpenChatter reuses this size for the bubble
    /// texture.
    /// </summary>
    public static void SetDefaultBackground(Texture2D g, int w, int h)
    {
      background = g;
      backgroundsize = new Point(w, h);
    }

    public static void SetBackgroundColor(Color c)
    {
      backgroundcolor = c;
    }

    /// <summary>
    /// Expects 0 to 5, the size of the font arrays. If a tutorial exists, it is handed the new
    /// color's normal font now.
    /// </summary>
    public static void SetTextColor(int colorid)
    {
      textcolor = colorid;

      if (tutorial != null)
        tutorial.SetFont(font[textcolor]);
    }

    public static void SetBubble(Texture2D g)
    {
      bubble = g;
    }

    public static void SetDefaultCursor(Texture2D g, int w, int h)
    {
      defaultcursor = g;
      defaultcursorsize = new Point(w, h);
    }

    /// <summary>
    /// Clamps first, so 0 becomes 1 and 100 becomes 64, then applies the result to current and
    /// every stacked box; the chatter bubble is not changed here.
    /// </summary>
    public static void SetTextSpeed(int s)
    {
      speed = MathHelper.Clamp(s, 1, 64);

      if (current != null)
        current.SetSpeed(speed);

      foreach (DialogBox db in dialogs)
        db.SetSpeed(speed);
    }
    #endregion

    #region Dialog and Menu Handling

    /// <summary>
    /// Packs the loose coordinates into Points.
    /// </summary>
    public static int OpenDialog(String text, Int32 x, Int32 y, Int32 w, Int32 h, Boolean showbg)
    {
      return OpenDialog(text, new Point(x, y), new Point(w, h), showbg);
    }

    public static int OpenDialog(String text, Point pos, Point outersize, Boolean showbg)
    {
      DialogBox db = new DialogBox(text, pos, outersize);
      db.ShowBackground = showbg;
      return OpenDialog(db);
    }

    /// <summary>
    /// Sets a given background texture and size rather than using a showbg flag.
    /// </summary>
    public static int OpenDialog(String text, Point pos, Point outersize, Texture2D g, Point gs)
    {
      DialogBox db = new DialogBox(text, pos, outersize);
      db.SetBackground(g, gs);
      return OpenDialog(db);
    }

    /// <summary>
    /// Every open path ends here. The old current box is pushed, not closed, so it comes back when
    /// d closes and update pops it. The returned UID is what GetByUID and CloseDialog(id) accept.
    /// </summary>
    public static int OpenDialog(DialogBox d)
    {
      if (current != null)
        dialogs.Push(current);

      current = d;
      current.Open();
      return current.UID;
    }
    
    /// <summary>
    /// Uses a vertical layout by default.
    /// </summary>
    public static int OpenMenu(String[] items, String[] actions, Point pos, Point outersize, bool showbg)
    {
      return OpenMenu(items, actions, Menu.Layout.Vertical, pos, outersize, showbg);
    }

    public static int OpenMenu(String[] items, String[] actions, String[] descriptions, Rectangle dpos, Point pos, Point outersize, bool showbg)
    {
      return OpenMenu(items, actions, descriptions, dpos, Menu.Layout.Vertical, pos, outersize, showbg);
    }

    public static int OpenMenu(String[] items, String[] actions, Menu.Layout layout, Point pos, Point outersize, bool showbg)
    {
      Menu m = new Menu(items, actions, layout, pos, outersize);
      m.ShowBackground = showbg;
      return OpenMenu(m);
    }

    public static int OpenMenu(String[] items, String[] actions, String[] descriptions, Rectangle dpos, Menu.Layout layout, Point pos, Point outersize, bool showbg)
    {
      Menu m = new Menu(items, actions, descriptions, dpos, layout, pos, outersize);
      m.ShowBackground = showbg;
      return OpenMenu(m);
    }

    /// <summary>
    /// Gives the menu its own cursor texture, size, style flags and location before opening it.
    /// </summary>
    public static int OpenMenu(String[] items, String[] actions, Texture2D cursor, Location cursorlocation, Point cursorsize, bool fancycursor, bool movingcursor, Menu.Layout layout, Point pos, Point outersize, bool showbg)
    {
      Menu m = new Menu(items, actions, layout, pos, outersize);
      m.ShowBackground = showbg;
      m.SetCursor(cursor, cursorsize, fancycursor, movingcursor);
      m.SetCursorLocation(cursorlocation);
      return OpenMenu(m);
    }

    public static int OpenMenu(String[] items, String[] actions, String[] descriptions, Rectangle dpos, Texture2D cursor, Location cursorlocation, Point cursorsize, bool fancycursor, bool movingcursor, Menu.Layout layout, Point pos, Point outersize, bool showbg)
    {
      Menu m = new Menu(items, actions, descriptions, dpos, layout, pos, outersize);
      m.ShowBackground = showbg;
      m.SetCursor(cursor, cursorsize, fancycursor, movingcursor);
      m.SetCursorLocation(cursorlocation);
      return OpenMenu(m);
    }

    /// <summary>
    /// Menus share the dialog stack and open like any other DialogBox.
    /// </summary>
    public static int OpenMenu(Menu m)
    {
      return OpenDialog(m);
    }

    /// <summary>
    /// Sizes and centers the text box from the text's measured width. For example, text 100 px wide
    /// and narrower than half the screen gives ow = 100 + 32 = 132 and oh = 1 * 10 + 32 = 42. Wider
    /// text is capped at half the screen width, and oh grows by 10 for each started
    /// half-screen-width of text.
    /// </summary>
    public static int OpenDialogWithMenu(String text, String[] items, String[] actions, Location menulocation, Menu.Layout menulayout)
    {
      int tw = (int)Font.MeasureString(text).X;
      int ow = (tw > TheGame.SCREENWIDTH / 2 ? TheGame.SCREENWIDTH / 2 : tw) + 16 + 16;       // Sides + margins
      int oh = (int)Math.Ceiling(tw / (TheGame.SCREENWIDTH / 2d)) * 10 + 32; // Line height + margins

      return OpenDialogWithMenu(text, items, actions, menulocation, menulayout, new Point(TheGame.SCREENWIDTH / 2 - ow / 2, TheGame.SCREENHEIGHT / 2 - oh / 2), new Point(ow, oh));
    }

    /// <summary>
    /// Proceed is called once on the new text box while it is still current, before the menu opens
    /// over it.
    /// </summary>
    public static int OpenDialogWithMenu(String text, String[] items, String[] actions, Location menulocation, Menu.Layout menulayout, Point pos, Point outersize)
    {
      Int32 did = OpenDialog(text, pos, outersize, true);

      Proceed();

      // Joins the item labels, one per line for a vertical layout and run together otherwise, only
      // so the menu size can be measured.
      string t = "";
      foreach (string s in items)
        t = t + s + (menulayout == Menu.Layout.Vertical ? "\n" : "");

      Vector2 mo = Font.MeasureString(t);
      // Width is text width + 24, plus 16 per item when horizontal. Height is text height + 8,
      // plus 4 per item when vertical or 8 when horizontal; for example, three vertical items add
      // 8 + 12.
      Point ms = new Point((int)mo.X + 24 + (menulayout == Menu.Layout.Vertical ? 0 : 16 * items.Length), (int)mo.Y + 8 + (menulayout == Menu.Layout.Vertical ? 4 * items.Length : 8));

      Point mpos = Point.Zero;

      // Places the menu relative to the text box. Top cases sit above it, overlapping by 6 px.
      // Bottom cases start 16 px above its bottom edge. MiddleLeft ends 4 px inside its left edge,
      // and MiddleRight starts 4 px inside its right edge. A Location not listed leaves the menu
      // at Point.Zero.
      switch (menulocation)
      {
        case Location.TopLeft:
          mpos = new Point(pos.X + 4, pos.Y - ms.Y + 6);
          break;
        case Location.TopMiddle:
          mpos = new Point(pos.X + outersize.X / 2 - ms.X / 2, pos.Y - ms.Y + 6);
          break;
        case Location.TopRight:
          mpos = new Point(pos.X + outersize.X - ms.X - 4, pos.Y - ms.Y + 6);
          break;
        case Location.MiddleLeft:
          mpos = new Point(pos.X - ms.X + 4, pos.Y + outersize.Y / 2 - ms.Y / 2);
          break;
        case Location.Center:
          mpos = new Point(pos.X + outersize.X / 2 - ms.X / 2, pos.Y + outersize.Y / 2 - ms.Y / 2);
          break;
        case Location.MiddleRight:
          mpos = new Point(pos.X + outersize.X - 4, pos.Y + outersize.Y / 2 - ms.Y / 2);
          break;
        case Location.BottomLeft:
          mpos = new Point(pos.X + 4, pos.Y + outersize.Y - 8 - 8);
          break;
        case Location.BottomMiddle:
          mpos = new Point(pos.X + outersize.X / 2 - ms.X / 2, pos.Y + outersize.Y - 8 - 8);
          break;
        case Location.BottomRight:
          mpos = new Point(pos.X + outersize.X - ms.X - 4, pos.Y + outersize.Y - 8 - 8);
          break;
      }

      // Each action containing "c:" gets "c:", the dialog's UID and "|" put in front; for example,
      // with did 7, "c:0" becomes "c:7|c:0". The caller's array is changed in place.
      for (int a = 0; a < actions.Length; a++)
        if (actions[a].Contains("c:"))
          actions[a] = "c:" + did + "|" + actions[a];

      return OpenMenu(items, actions, menulayout, mpos, ms, true);
    }

    /// <summary>
    /// Fixed 240 by 64 box at (80, 40) with a single Ok item along its bottom.
    /// </summary>
    public static int OpenFileErrorMessage(string message)
    {
      return OpenDialogWithMenu(message, new[] { "Ok" }, new[] { "c:0" }, Location.BottomMiddle, Menu.Layout.Horizontal, new Point(80, 40), new Point(240, 64));
    }

    /// <summary>
    /// Same as the file error box but 112 px tall.
    /// </summary>
    public static int OpenScreenErrorMessage(string message)
    {
      return OpenDialogWithMenu(message, new[] { "Ok" }, new[] { "c:0" }, Location.BottomMiddle, Menu.Layout.Horizontal, new Point(80, 40), new Point(240, 112));
    }

    /// <summary>
    /// Starts with empty text; length and function are passed to TextEntry as given.
    /// </summary>
    public static int OpenTextEntry(string function, Int32 length)
    {
      TextEntry te = new TextEntry("", length, function);
      return OpenDialog(te);
    }

    /// <summary>
    /// Starts with the given text and a fixed length argument of 8.
    /// </summary>
    public static int OpenTextEntry(string function, string defaulttext)
    {
      TextEntry te = new TextEntry(defaulttext, 8, function);
      return OpenDialog(te);
    }

    /// <summary>
    /// IsSkippable lets CloseDialog close it before it is complete; the save and load menus below
    /// set it too.
    /// </summary>
    public static int OpenVolumeMenu()
    {
      VolumeMenu vm = new VolumeMenu();
      vm.IsSkippable = true;

      return OpenMenu(vm);
    }

    public static int OpenSaveMenu()
    {
      FileMenu fm = new FileMenu(FileMenu.FileMenuType.Save);
      fm.IsSkippable = true;

      return OpenMenu(fm);
    }

    /// <summary>
    /// When CanWeSteam is true, requests eight stat values before building the load menu; no result
    /// is read here.
    /// </summary>
    public static int OpenLoadMenu()
    {
      if (SteamHandler.CanWeSteam)
      {
        SteamHandler.RequestStatValue("s_deliveries");
        SteamHandler.RequestStatValue("s_distance");
        SteamHandler.RequestStatValue("s_money");
        SteamHandler.RequestStatValue("s_sharks");
        SteamHandler.RequestStatValue("s_wrecks");
        SteamHandler.RequestStatValue("s_caused");
        SteamHandler.RequestStatValue("s_liabilities");
        SteamHandler.RequestStatValue("s_competitors");
      }

      FileMenu fm = new FileMenu(FileMenu.FileMenuType.Load);
      fm.IsSkippable = true;

      return OpenMenu(fm);
    }

    /// <summary>
    /// Replaces chatter directly, leaving the stack and current untouched. Height is the first
    /// page's line count times (height of "M" + 1), plus 20; for example, 3 lines with a 9 px "M"
    /// give 3 * 10 + 20 = 50. The bottom-right corner goes at (368, 104).
    /// </summary>
    public static int OpenChatter(String text)
    {
      DialogBox c = new DialogBox(text, Point.Zero, new Point(160, 128));

      c.ShowBackground = true;
      c.SetBackground(bubble, backgroundsize);
      c.SetSize(160, c.CurrentPage.LineCount * ((int)Font.MeasureString("M").Y + 1) + 20);
      c.SetPosition(368 - c.OuterSize.X, 104 - c.OuterSize.Y);

      chatter = c;

      chatter.Open();
      return chatter.UID;
    }

    #endregion

    #region Tutorial Handling

    public static bool TutorialMode
    {
      get
      {
        return tutorial != null && tutorial.IsRunning;
      }
    }

    /// <summary>
    /// Gives the current note's ID while running and "x" otherwise; CloseDialog compares it with
    /// note IDs.
    /// </summary>
    public static string TutorialState
    {
      get
      {
        if (tutorial != null && tutorial.IsRunning)
          return tutorial.CurrentNote.ID;
        return "x";
      }
    }

    public static bool TutorialShowing
    {
      get
      {
        return tutorial != null && tutorial.Showing;
      }
    }

    public static bool TutorialWrong
    {
      get
      {
        return tutorial != null && tutorial.Wrong;
      }
    }

    public static bool TutorialIsPaused
    {
      get
      {
        return tutorial != null && tutorial.IsPaused;
      }
    }

    /// <summary>
    /// Calls Start on an existing tutorial instead of replacing it, and creates one from "0" only
    /// when none exists.
    /// </summary>
    public static void TutorialStart()
    {
      if (tutorial == null)
        tutorial = new Tutorial("0");

      tutorial.Start();
    }

    /// <summary>
    /// Always replaces any existing tutorial with a new one built from s.
    /// </summary>
    public static void TutorialStart(String s)
    {
      tutorial = new Tutorial(s);
      tutorial.Start();
    }

    public static void TutorialStop()
    {
      if (tutorial != null && tutorial.IsRunning)
        tutorial.Stop();
    }

    /// <summary>
    /// Drops the tutorial without calling Stop; the Tutorial properties then read false, and
    /// TutorialState reads "x".
    /// </summary>
    public static void TutorialClear()
    {
      tutorial = null;
    }

    public static void TutorialPause()
    {
      if (tutorial != null && tutorial.IsRunning)
        tutorial.Pause();
    }

    /// <summary>
    /// False when no tutorial is running; otherwise whatever Skip returns.
    /// </summary>
    public static bool TutorialSkip()
    {
      return (tutorial != null && tutorial.IsRunning && tutorial.Skip());
    }

    public static bool TutorialJump(String id)
    {
      return (tutorial != null && tutorial.IsRunning && tutorial.JumpToNote(id));
    }

    public static void TutorialTrigger(String t)
    {
      if (tutorial != null && tutorial.IsRunning)
        tutorial.Trigger(t);
    }

    /// <summary>
    /// Unlike the other tutorial calls, this marks the tutorial even when it isn't running.
    /// </summary>
    public static void TutorialGoneWrong()
    {
      if (tutorial != null)
        tutorial.SetWrong();
    }

    public static void TutorialHideCursor()
    {
      if (tutorial != null && tutorial.IsRunning)
        tutorial.HideCursor();
    }

    #endregion

    #region General Purpose

    /// <summary>
    /// Searches current, then the stack from the top; closed boxes still on the stack can be
    /// returned, and an unknown UID gives null.
    /// </summary>
    public static DialogBox GetByUID(Int32 uid)
    {
      if (current != null && current.UID == uid)
        return current;

      foreach (DialogBox d in dialogs)
        if (d.UID == uid)
          return d;

      return null;
    }

    public static String Parse(String text)
    {
      if (text == "")
        return text;

      int vn = -1;

      string c = "";
      string a = "";

      string[] args;

      Int32 value = 0;

      for (int n = text.IndexOf(VNOTE); n >= 0; n = text.IndexOf(VNOTE, n + 1))
      {
        // A note needs at least one character after the type letter and separator; one closer to
        // the end stops the scan.
        if (n + 3 >= text.Length)
          break;

        // the note's argument is its digits and colons
        vn = n + 3;
        // Stops at the first character that is neither a digit nor ':', so "@g:12x" takes "12" as
        // its argument.
        while (vn < text.Length && (Char.IsDigit(text[vn]) || text[vn] == ':'))
          vn++;

        c = text.Substring(n + 1, 1);
        a = text.Substring(n + 3, vn - n - 3);

        switch (c)
        {
          case GAMEVARIABLE:
            value = DataStore.GetValue(Convert.ToInt32(a));
            break;
          case PLAYERVARIABLE:
            value = DataStore.GetPlayer().GetValue(Convert.ToInt32(a));
            break;
          case ACTORVARIABLE:
            // The argument is an actor id followed by a variable id; for example, "@a:2:5" reads
            // variable 5 of actor 2.
            args = a.Split(':');
            value = DataStore.GetActor(Convert.ToInt32(args[0])).GetValue(Convert.ToInt32(args[1]));
            break;
          case ACTORSTATS:
            args = a.Split(':');

            switch (args[1])
            {
              case "0": //Name
                break;
            }
            break;
        }

        // Rebuilds the note with ':' as the separator and replaces every copy of it in text with
        // the value's decimal form.
        text = text.Replace(VNOTE + c + ":" + a, value.ToString());
      }

      return text;
    }
    #endregion

    /// <summary>
    /// Tests NumberMenu and VolumeMenu before Menu, so each type reaches its own Proceed; any other
    /// box uses DialogBox.Proceed. Returns false when nothing is current.
    /// </summary>
    public static Boolean Proceed()
    {
      if (current == null)
        return false;

      bool success = false;

      if (current is NumberMenu)
      {
        NumberMenu nm = (NumberMenu)current;
        success = nm.Proceed();
      }
      else if (current is VolumeMenu)
      {
        VolumeMenu vm = (VolumeMenu)current;
        success = vm.Proceed();
      }
      else if (current is Menu)
      {
        Menu m = (Menu)current;
        success = m.Proceed();
      }
      else
        success = current.Proceed();

      return success;
    }

    /// <summary>
    /// Only menus take direction changes; a plain dialog, or no current box, gives false.
    /// </summary>
    public static Boolean MenuChangeSelect(Direction d)
    {
      if (current is NumberMenu)
      {
        NumberMenu nm = (NumberMenu)current;
        return nm.ChangeSelect(d);
      }
      else if (current is VolumeMenu)
      {
        VolumeMenu vm = (VolumeMenu)current;
        return vm.ChangeSelect(d);
      }
      else if (current is Menu)
      {
        Menu m = (Menu)current;
        return m.ChangeSelect(d);
      }

      return false;
    }

    /// <summary>
    /// Selects by index through Menu.SetSelect; gives false when current is null or not a Menu.
    /// </summary>
    public static Boolean MenuChangeSelect(int i)
    {
      if (current is Menu)
      {
        Menu m = (Menu)current;
        return m.SetSelect(i);
      }

      return false;
    }

    /// <summary>
    /// Closes current only if it is complete or skippable, and leaves it as current until the next
    /// update pops it. Tutorial notes t22 and t23 hide the tutorial cursor whether or not anything
    /// closed.
    /// </summary>
    public static void CloseDialog()
    {
      if (current != null)
        if (current.IsComplete || current.IsSkippable)
          current.Close();

      if (TutorialState == "t22" || TutorialState == "t23")
        TutorialHideCursor();
    }

    /// <summary>
    /// Looks in current, then the stack, and stops at the first match. A match that is neither
    /// complete nor skippable stays open. Nothing is searched when current is null.
    /// </summary>
    public static void CloseDialog(Int32 id)
    {
      if (current != null)
      {
        if (current.UID == id)
        {
          if (current.IsComplete || current.IsSkippable)
            current.Close();
          return;
        }

        foreach (DialogBox d in dialogs)
          if (d.UID == id)
          {
            if (d.IsComplete || d.IsSkippable)
              d.Close();
            return;
          }
      }
    }

    /// <summary>
    /// Drops every box and the chatter without calling Close on any of them; the tutorial is kept.
    /// </summary>
    public static void CloseAll()
    {
      current = null;
      dialogs.Clear();
      chatter = null;
    }

    /// <summary>
    /// Boxes are updated only while current is open. After that, closed boxes are popped until an
    /// open one is current or the stack is empty; stacked boxes may have closed earlier, so several
    /// can be popped in one frame.
    /// </summary>
    public static void update(Double time)
    {
      if (DialogOpen)
      {
        current.update(time);

        foreach (DialogBox d in dialogs)
          d.update(time);
      }
      
      while (current != null && !current.IsOpen && dialogs.Count > 0)
        current = dialogs.Pop();

      // Reached when the last box has closed. current is cleared, and if GameOver is set, the flag
      // is reset, "GAME OVER" is added to the overlay, and an 8 by 8 menu with no background is
      // opened at (-16, -16). That menu's single action is built from the overlay text's id.
      if (current != null && !current.IsOpen)
      {
        current = null;

        if (TheGame.GameOver)
        {
          TheGame.GameOver = false;

          Overlay.TransitionOut();

          Text text = new Text(Font, "GAME OVER", TheGame.SCREENWIDTH / 2 - (int)Font.MeasureString("GAME OVER").X / 2, TheGame.SCREENHEIGHT / 3, Color.White);
          int tid = Overlay.AddText(text);

          Menu gameover = new Menu(new[] { Point.Zero }, new[] { "i:" + tid + "|r:0|c:0" }, new Point(-16, -16), new Point(8, 8));
          gameover.ShowBackground = false;

          OpenDialog(gameover);
        }
      }

      // Updated every frame, even when no dialog is open, and dropped once closed.
      if (chatter != null)
      {
        chatter.update(time);

        if (!chatter.IsOpen)
          chatter = null;
      }

      if (tutorial != null && tutorial.IsRunning)
        tutorial.update(time);
    }

    /// <summary>
    /// Draw order sets the layering: chatter first, then stacked boxes, then current, then the
    /// tutorial on top.
    /// </summary>
    public static void draw(SpriteBatch spritebatch)
    {
      if (chatter != null && Chatter.IsOpen)
        chatter.draw(Camera.Viewport, spritebatch);

      if (DialogOpen)
      {
        DialogBox[] dboxes = dialogs.ToArray(); // We're doing this sorta ridiculous hack because this list grows top-to-bottom when we want it to grow bottm-to-top, mmkay?

        // Stack.ToArray lists the most recently pushed box first, so walking it backwards paints
        // the oldest box first with newer ones over it; closed stacked boxes are skipped.
        for (int i = dboxes.Length - 1; i >= 0; i--)
          if (dboxes[i].IsOpen)
            dboxes[i].draw(Camera.Viewport, spritebatch);

        current.draw(Camera.Viewport, spritebatch);
      }

      if (tutorial != null && tutorial.IsRunning)
        tutorial.draw(Camera.Viewport, spritebatch);
    }
  }
}
