/*
 * Implements a selectable menu inside a dialog box: items are built from strings, images or fixed
 * points, each with one action string, and are laid out vertically, horizontally, in a grid or at
 * free positions, then navigated with directional input. Construction runs GenerateItems to
 * measure the items and place them, then SetSelect picks the first enabled item. SetSelect in turn
 * places the cursor through SetCursorPos, refreshes the optional description box and recomputes
 * the scroll window held in minitem, maxitem and itemoffset. ChangeSelect maps a direction to a
 * new index and calls SetSelect, Proceed runs the selected item's actions, and padding or cursor
 * changes go through AdjustItems, which repositions the existing items. update animates the cursor
 * and page printing on a tick counter, and draw renders only the items inside the current scroll
 * window, shifted by itemoffset.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Pizzarian.util;

namespace Pizzarian.disp
{
    class Menu : DialogBox
    {
        #region Variables
            
        /// <summary>
        /// Default gap between items in pixels, copied into menupadding by every constructor. These
        /// are writable statics, so changing them affects every menu built afterwards.
        /// </summary>
        protected static int DEFAULTPADDINGX = 2;
        protected static int DEFAULTPADDINGY = 1;

        /// <summary>
        /// Layout decides both how GenerateItems positions items and how ChangeSelect reads
        /// directions. Vertical and Horizontal accept only their own axis, Grid wraps in both axes,
        /// and Free chooses by angle and distance among the item positions. Order and Free give
        /// string and image items no computed position, so those stay at Point.Zero.
        /// </summary>
        public enum Layout
        {
            Vertical,
            Horizontal,
            Grid,
            /// <summary>
            /// Order has no layout or navigation of its own: ChangeSelect treats it as a plain list
            /// that steps back on Up or Left and forward on Down or Right.
            /// </summary>
            Order,
            Free
        }
        private Layout layout;
        protected MenuItem[] items;
        /// <summary>
        /// Index into items of the highlighted entry; every change in this class goes through
        /// SetSelect, which range-checks it first.
        /// </summary>
        protected int selected;
        private Point menupadding;
        /// <summary>
        /// Scroll window over items: draw shows indices minitem through maxitem inclusive, and
        /// maxitem equals items.Length when nothing past the window overflows, which is also how
        /// draw decides whether to show the forward arrow. Both being zero, as right after
        /// construction, makes SetSelect rebuild the window.
        /// </summary>
        protected int minitem, maxitem;
        /// <summary>
        /// Scroll offset in pixels, subtracted from item and cursor positions at draw time;
        /// SetSelect rebuilds it from the heights or widths of the items scrolled past.
        /// </summary>
        protected Point itemoffset;
        /// <summary>
        /// Largest item width and height; every computed position uses this common cell size, so
        /// one long label widens the spacing of all items.
        /// </summary>
        private Point itemsize;
        /// <summary>
        /// Columns and rows for Grid layout, or (-1, -1) for every other layout.
        /// </summary>
        private Point gridsize;
        private Texture2D cursor;
        /// <summary>
        /// Cursor position relative to the dialog's inner area, before itemoffset and the
        /// cursormotion animation are applied.
        /// </summary>
        protected Point cursorpos;
        private Location cursorlocation;
        /// <summary>
        /// Width and Height are the size of one cursor cell. With fancycursor, SetCursorPos moves X
        /// and Y to pick a cell from a 3 by 3 sheet matching cursorlocation; without it only the
        /// size is used and draw scales the whole texture into it.
        /// </summary>
        protected Rectangle cursorsource;
        /// <summary>
        /// Animation offset added to the cursor in draw; update steps it one pixel at a time
        /// between 0 and menupadding.
        /// </summary>
        private Point cursormotion;
        private Boolean fancycursor;
        /// <summary>
        /// Turns the bobbing animation in update on; the string-list constructors leave it false,
        /// the others set it true.
        /// </summary>
        private Boolean movingcursor;
        /// <summary>
        /// False makes the next animation step +1, true makes it -1; it flips whenever the offset
        /// reaches 0 or the padding.
        /// </summary>
        private Boolean motiondirection;
        /// <summary>
        /// Set when the bobbing cursor returns to 0; update clears it on the next tick divisible by
        /// 16, holding the cursor still briefly between bobs.
        /// </summary>
        private Boolean motionpause;
        /// <summary>
        /// Created only by the constructors that take descriptions and stays null otherwise;
        /// SetSelect, UpdateDescription and draw all check for null, SetDescriptionPos does not.
        /// </summary>
        private TextContainer desccontainer;
        /// <summary>
        /// Any object the caller attaches through SetInitiator and reads back through Initiator;
        /// nothing else in this class reads it.
        /// </summary>
        private Object initiator;

        #endregion
        #region Initialize
            
        /// <summary>
        /// Builds a text menu. Unlike the image and point constructors this leaves movingcursor
        /// false, so the cursor does not bob until SetCursor turns it on. ilist and alist are read
        /// in step by index, so alist needs at least as many entries as ilist.
        /// </summary>
        public Menu(String[] ilist, String[] alist, Layout ml, Point p, Point o) : base("", p, o)
        {
            menupadding = new Point(Menu.DEFAULTPADDINGX, Menu.DEFAULTPADDINGY);
            cursor = DialogHandler.Cursor;
            cursorlocation = Location.MiddleLeft;
            cursorsource = new Rectangle(0, 0, DialogHandler.CursorSize.X, DialogHandler.CursorSize.Y);
            cursormotion = Point.Zero;
            fancycursor = true;
            layout = ml;
            // The font follows the background flag inherited from DialogBox: with a background the
            // plain font, without one the outlined font.
            font = ShowBackground ? DialogHandler.Font : DialogHandler.OutlinedFont;
            GenerateItems(ilist, alist);
            // Starts on the first enabled item. If every item is disabled it falls back to index
            // 0, and with an empty list SetSelect(0) simply returns false.
            Int32 tselect = 0;
            while (tselect < items.Length && items[tselect].Disabled)
            {
                tselect += 1;
            }
            SetSelect((tselect < items.Length) ? tselect : 0);
        }
        /// <summary>
        /// Same as the text constructor but the items are images, sized from their bounds, and the
        /// cursor bobs.
        /// </summary>
        public Menu(Image[] ilist, String[] alist, Layout ml, Point p, Point o) : base("", p, o)
        {
            menupadding = new Point(Menu.DEFAULTPADDINGX, Menu.DEFAULTPADDINGY);
            cursor = DialogHandler.Cursor;
            cursorlocation = Location.MiddleLeft;
            cursorsource = new Rectangle(0, 0, DialogHandler.CursorSize.X, DialogHandler.CursorSize.Y);
            cursormotion = Point.Zero;
            fancycursor = true;
            movingcursor = true;
            layout = ml;
            font = ShowBackground ? DialogHandler.Font : DialogHandler.OutlinedFont;
            GenerateItems(ilist, alist);
            Int32 tselect = 0;
            while (tselect < items.Length && items[tselect].Disabled)
            {
                tselect += 1;
            }
            SetSelect((tselect < items.Length) ? tselect : 0);
        }
        /// <summary>
        /// Builds a menu of bare positions; the layout is always Free, so navigation goes by angle
        /// and distance between the given points.
        /// </summary>
        public Menu(Point[] ilist, String[] alist, Point p, Point o) : base("", p, o)
        {
            menupadding = new Point(Menu.DEFAULTPADDINGX, Menu.DEFAULTPADDINGY);
            cursor = DialogHandler.Cursor;
            cursorlocation = Location.MiddleLeft;
            cursorsource = new Rectangle(0, 0, DialogHandler.CursorSize.X, DialogHandler.CursorSize.Y);
            cursormotion = Point.Zero;
            fancycursor = true;
            movingcursor = true;
            layout = Layout.Free;
            font = ShowBackground ? DialogHandler.Font : DialogHandler.OutlinedFont;
            GenerateItems(ilist, alist);
            Int32 tselect = 0;
            while (tselect < items.Length && items[tselect].Disabled)
            {
                tselect += 1;
            }
            SetSelect((tselect < items.Length) ? tselect : 0);
        }
        /// <summary>
        /// Text menu with one description per item shown in a separate TextContainer that SetSelect
        /// updates on every move.
        /// </summary>
        public Menu(String[] ilist, String[] alist, String[] dlist, Rectangle d, Layout ml, Point p, Point o) : base("", p, o)
        {
            menupadding = new Point(Menu.DEFAULTPADDINGX, Menu.DEFAULTPADDINGY);
            cursor = DialogHandler.Cursor;
            cursorlocation = Location.MiddleLeft;
            cursorsource = new Rectangle(0, 0, DialogHandler.CursorSize.X, DialogHandler.CursorSize.Y);
            cursormotion = Point.Zero;
            fancycursor = true;
            layout = ml;
            font = ShowBackground ? DialogHandler.Font : DialogHandler.OutlinedFont;
            // d.Width chooses how the description box is sized: zero passes the character length
            // of the longest description so the box fits the widest text, for example {"Eat",
            // "Bake bread"} gives 10; negative lets TextContainer size itself from the first
            // description; positive gives a fixed Width by Height box. d.X, d.Y is its position in
            // every case, and dlist[0] is read in every branch, so dlist must not be empty.
            if (d.Width == 0)
            {
                Int32 size = 0;
                foreach (String dl in dlist)
                {
                    size = Math.Max(dl.Length, size);
                }
                desccontainer = new TextContainer(dlist[0], size, new Point(d.X, d.Y));
            }
            else if (d.Width < 0)
            {
                desccontainer = new TextContainer(dlist[0], new Point(d.X, d.Y));
            }
            else
            {
                // The fixed-size box starts empty and then receives the first description through
                // SetText, the same call SetSelect uses on each move.
                desccontainer = new TextContainer("", new Point(d.Width, d.Height), new Point(d.X, d.Y));
                desccontainer.SetText(dlist[0], true);
            }
            // dlist is read in step with ilist, so it needs at least as many entries.
            GenerateItems(ilist, alist, dlist);
            Int32 tselect = 0;
            while (tselect < items.Length && items[tselect].Disabled)
            {
                tselect += 1;
            }
            SetSelect((tselect < items.Length) ? tselect : 0);
        }
        /// <summary>
        /// Image menu with per-item descriptions; the description box is set up exactly as in the
        /// text version and the cursor bobs.
        /// </summary>
        public Menu(Image[] ilist, String[] alist, String[] dlist, Rectangle d, Layout ml, Point p, Point o) : base("", p, o)
        {
            menupadding = new Point(Menu.DEFAULTPADDINGX, Menu.DEFAULTPADDINGY);
            cursor = DialogHandler.Cursor;
            cursorlocation = Location.MiddleLeft;
            cursorsource = new Rectangle(0, 0, DialogHandler.CursorSize.X, DialogHandler.CursorSize.Y);
            cursormotion = Point.Zero;
            fancycursor = true;
            movingcursor = true;
            layout = ml;
            font = ShowBackground ? DialogHandler.Font : DialogHandler.OutlinedFont;
            if (d.Width == 0)
            {
                Int32 size = 0;
                foreach (String dl in dlist)
                {
                    size = Math.Max(dl.Length, size);
                }
                desccontainer = new TextContainer(dlist[0], size, new Point(d.X, d.Y));
            }
            else if (d.Width < 0)
            {
                desccontainer = new TextContainer(dlist[0], new Point(d.X, d.Y));
            }
            else
            {
                desccontainer = new TextContainer("", new Point(d.Width, d.Height), new Point(d.X, d.Y));
                desccontainer.SetText(dlist[0], true);
            }
            GenerateItems(ilist, alist, dlist);
            Int32 tselect = 0;
            while (tselect < items.Length && items[tselect].Disabled)
            {
                tselect += 1;
            }
            SetSelect((tselect < items.Length) ? tselect : 0);
        }
        /// <summary>
        /// Point menu in Free layout with per-item descriptions, using the same three sizing modes
        /// for the description box.
        /// </summary>
        public Menu(Point[] ilist, String[] alist, String[] dlist, Rectangle d, Point p, Point o) : base("", p, o)
        {
            menupadding = new Point(Menu.DEFAULTPADDINGX, Menu.DEFAULTPADDINGY);
            cursor = DialogHandler.Cursor;
            cursorlocation = Location.MiddleLeft;
            cursorsource = new Rectangle(0, 0, DialogHandler.CursorSize.X, DialogHandler.CursorSize.Y);
            cursormotion = Point.Zero;
            fancycursor = true;
            movingcursor = true;
            layout = Layout.Free;
            font = ShowBackground ? DialogHandler.Font : DialogHandler.OutlinedFont;
            if (d.Width == 0)
            {
                Int32 size = 0;
                foreach (String dl in dlist)
                {
                    size = Math.Max(dl.Length, size);
                }
                desccontainer = new TextContainer(dlist[0], size, new Point(d.X, d.Y));
            }
            else if (d.Width < 0)
            {
                desccontainer = new TextContainer(dlist[0], new Point(d.X, d.Y));
            }
            else
            {
                desccontainer = new TextContainer("", new Point(d.Width, d.Height), new Point(d.X, d.Y));
                desccontainer.SetText(dlist[0], true);
            }
            GenerateItems(ilist, alist, dlist);
            Int32 tselect = 0;
            while (tselect < items.Length && items[tselect].Disabled)
            {
                tselect += 1;
            }
            SetSelect((tselect < items.Length) ? tselect : 0);
        }
        /// <summary>
        /// Same as the point-with-descriptions constructor, except that a fixed-size description
        /// box is drawn without a background, in the disabled font tinted TheGame.LIGHTER. The
        /// other two sizing modes are unchanged.
        /// </summary>
        public Menu(Point[] ilist, String[] alist, String[] dlist, Rectangle d, Point p, Point o, Boolean tdesc) : base("", p, o)
        {
            menupadding = new Point(Menu.DEFAULTPADDINGX, Menu.DEFAULTPADDINGY);
            cursor = DialogHandler.Cursor;
            cursorlocation = Location.MiddleLeft;
            cursorsource = new Rectangle(0, 0, DialogHandler.CursorSize.X, DialogHandler.CursorSize.Y);
            cursormotion = Point.Zero;
            fancycursor = true;
            movingcursor = true;
            layout = Layout.Free;
            font = ShowBackground ? DialogHandler.Font : DialogHandler.OutlinedFont;
            if (d.Width == 0)
            {
                Int32 size = 0;
                foreach (String dl in dlist)
                {
                    size = Math.Max(dl.Length, size);
                }
                desccontainer = new TextContainer(dlist[0], size, new Point(d.X, d.Y));
            }
            else if (d.Width < 0)
            {
                desccontainer = new TextContainer(dlist[0], new Point(d.X, d.Y));
            }
            else
            {
                desccontainer = new TextContainer("", new Point(d.Width, d.Height), new Point(d.X, d.Y));
                desccontainer.ShowBackground = false;
                desccontainer.SetFont(DialogHandler.DisabledFont, TheGame.LIGHTER);
                desccontainer.SetText(dlist[0], true);
            }
            GenerateItems(ilist, alist, dlist);
            Int32 tselect = 0;
            while (tselect < items.Length && items[tselect].Disabled)
            {
                tselect += 1;
            }
            SetSelect((tselect < items.Length) ? tselect : 0);
        }

        #endregion
        #region Set/Get

        /// <summary>
        /// Setting this also swaps the item font: the plain font with a background, the outlined
        /// font without one. The cursor is not repositioned here, though SetCursorPos measures
        /// centered text with the same choice.
        /// </summary>
        public Boolean ShowBackground
        {
            get { return hasbackground; }
            set { hasbackground = value; font = hasbackground ? DialogHandler.Font : DialogHandler.OutlinedFont; }
        }
        /// <summary>
        /// Vertical keeps a single item width and stacks heights; Horizontal keeps a single height
        /// and adds widths; every other layout multiplies both. Example: 3 items of 40 by 12 with
        /// padding (2, 1) in Vertical give (40, 39).
        /// </summary>
        public Point MenuSize
        {
            get { return new Point((layout == Layout.Vertical) ? itemsize.X : (itemsize.X + menupadding.X) * items.Length, (layout == Layout.Horizontal) ? itemsize.Y : (itemsize.Y + menupadding.Y) * items.Length); }
        }
        /// <summary>
        /// Indexes items directly, so it needs at least one item.
        /// </summary>
        public MenuItem SelectedItem
        {
            get { return items[selected]; }
        }
        public Int32 ItemCount
        {
            get { return items.Length; }
        }
        public Int32 SelectedIndex
        {
            get { return selected; }
        }
        public Object Initiator
        {
            get { return initiator; }
        }
        public void SetInitiator(Object o)
        {
            initiator = o;
        }
        /// <summary>
        /// Repositions every item and the cursor through AdjustItems; point menus keep their
        /// positions because AdjustItems returns early for them.
        /// </summary>
        public void SetMenuPadding(Point p)
        {
            menupadding = p;
            AdjustItems();
        }
        /// <summary>
        /// Only the cursor is moved: justification is applied to text when drawing, so item
        /// positions do not change.
        /// </summary>
        public void SetJustification(Justification j)
        {
            justification = j;
            SetCursorPos();
        }
        /// <summary>
        /// size becomes the cursor cell size. AdjustItems runs because the cursor width is part of
        /// every computed item position and of the horizontal spacing.
        /// </summary>
        public void SetCursor(Texture2D graphic, Point size, Boolean fancy, Boolean moving)
        {
            cursor = graphic;
            cursorsource = new Rectangle(0, 0, size.X, size.Y);
            fancycursor = fancy;
            movingcursor = moving;
            AdjustItems();
        }
        /// <summary>
        /// Only the cursor moves. Item spacing stays as built, and that spacing reserved the cursor
        /// width before each horizontal item only when the location was MiddleLeft.
        /// </summary>
        public void SetCursorLocation(Location l)
        {
            cursorlocation = l;
            SetCursorPos();
        }

        #endregion
        #region Menu Tools
            
        /// <summary>
        /// Works in two passes: the first finds the widest text and the line height (LineSpacing +
        /// 1) measured with DialogHandler.Font, and that common cell size spaces every item; the
        /// second assigns positions relative to the dialog's inner area and creates the MenuItems.
        /// Descriptions default to empty when dlist is null.
        /// </summary>
        private void GenerateItems(String[] ilist, String[] alist, String[] dlist = null)
        {
            items = new MenuItem[ilist.Length];
            SpriteFont f = DialogHandler.Font;
            itemsize = Point.Zero;
            for (Int32 i = 0; i < items.Length; i++)
            {
                Vector2 size = new Vector2(f.MeasureString(ilist[i]).X, f.LineSpacing + 1);
                itemsize.X = (Int32)MathHelper.Max(itemsize.X, size.X);
                itemsize.Y = (Int32)MathHelper.Max(itemsize.Y, size.Y);
            }
            if (layout == Layout.Grid)
            {
                // Columns are the inner width divided by one cell (item width, padding on both
                // sides, cursor width); rows round up. Example: inner width 200, item width 40,
                // padding 2, cursor 8 give a 52 pixel cell, 3 columns, and 7 items need 3 rows.
                gridsize = new Point(InnerSize.X / (itemsize.X + menupadding.X * 2 + cursorsource.Width), (Int32)Math.Ceiling(items.Length / (Double)(InnerSize.X / (itemsize.X + menupadding.X * 2 + cursorsource.Width))));
            }
            else
            {
                gridsize = new Point(-1, -1);
            }
            // Running x position for Horizontal layout; it starts past the left padding and, for a
            // MiddleLeft cursor, past the cursor's width.
            Int32 accwidth = menupadding.X + ((cursorlocation == Location.MiddleLeft) ? cursorsource.Width : 0);
            for (Int32 i = 0; i < ilist.Length; i++)
            {
                Point itempos = Point.Zero;
                if (layout == Layout.Horizontal)
                {
                    itempos = new Point(accwidth, menupadding.Y);
                }
                else if (layout == Layout.Vertical)
                {
                    // Vertical rows are one cell height plus padding above and below apart.
                    // Example: height 12 and padding 1 put items at y = 1, 15, 29.
                    itempos = new Point(paddingtl.X + cursorsource.Width - 4, i * (itemsize.Y + menupadding.Y * 2) + menupadding.Y);
                }
                else if (layout == Layout.Grid)
                {
                    // Column from i modulo the column count and row from i divided by it; with 3
                    // columns item 4 lands in column 1 of row 1.
                    itempos = new Point((i % gridsize.X) * (itemsize.X + menupadding.X * 2 + cursorsource.Width) + menupadding.X + cursorsource.Width, (i / gridsize.X) * (itemsize.Y + menupadding.Y * 2) + menupadding.Y);
                }
                items[i] = new MenuItem(this, itempos, ilist[i], alist[i], (dlist != null) ? dlist[i] : "");
                // Each horizontal step is the common width plus three paddings and, for
                // MiddleLeft, one cursor width: width 40, padding 2 and cursor 8 give 54.
                accwidth += itemsize.X + menupadding.X * 3 + ((cursorlocation == Location.MiddleLeft) ? cursorsource.Width : 0);
            }
        }
        /// <summary>
        /// Same layout as the string overload, but the cell size comes from image bounds and the
        /// horizontal step uses each image's own width, so images of different widths pack tightly
        /// while rows still use the tallest image.
        /// </summary>
        private void GenerateItems(Image[] ilist, String[] alist, String[] dlist = null)
        {
            items = new MenuItem[ilist.Length];
            itemsize = Point.Zero;
            for (Int32 i = 0; i < items.Length; i++)
            {
                Point size = new Point(ilist[i].Bounds.Width, ilist[i].Bounds.Height);
                itemsize.X = (Int32)MathHelper.Max((Single)itemsize.X, size.X);
                itemsize.Y = (Int32)MathHelper.Max((Single)itemsize.Y, size.Y);
            }
            if (layout == Layout.Grid)
            {
                gridsize = new Point(InnerSize.X / (itemsize.X + menupadding.X * 2 + cursorsource.Width), (Int32)Math.Ceiling(items.Length / (Double)(InnerSize.X / (itemsize.X + menupadding.X * 2 + cursorsource.Width))));
            }
            else
            {
                gridsize = new Point(-1, -1);
            }
            Int32 accwidth = menupadding.X + ((cursorlocation == Location.MiddleLeft) ? cursorsource.Width : 0);
            for (Int32 i = 0; i < ilist.Length; i++)
            {
                Point itempos = Point.Zero;
                if (layout == Layout.Horizontal)
                {
                    itempos = new Point(accwidth, menupadding.Y);
                }
                else if (layout == Layout.Vertical)
                {
                    itempos = new Point(paddingtl.X + cursorsource.Width - 4, i * (itemsize.Y + menupadding.Y * 2) + menupadding.Y);
                }
                else if (layout == Layout.Grid)
                {
                    itempos = new Point((i % gridsize.X) * (itemsize.X + menupadding.X * 2 + cursorsource.Width) + menupadding.X + cursorsource.Width, (i / gridsize.X) * (itemsize.Y + menupadding.Y * 2) + menupadding.Y);
                }
                items[i] = new MenuItem(this, itempos, ilist[i], alist[i], (dlist != null) ? dlist[i] : "");
                accwidth += ilist[i].Bounds.Width + menupadding.X * 3 + ((cursorlocation == Location.MiddleLeft) ? cursorsource.Width : 0);
            }
        }
        /// <summary>
        /// Positions come from the caller unchanged; itemsize is not touched, so a new point menu
        /// keeps it at zero, and no grid is set up.
        /// </summary>
        private void GenerateItems(Point[] ilist, String[] alist, String[] dlist = null)
        {
            items = new MenuItem[ilist.Length];
            gridsize = new Point(-1, -1);
            for (Int32 i = 0; i < ilist.Length; i++)
            {
                items[i] = new MenuItem(this, ilist[i], alist[i], (dlist != null) ? dlist[i] : "");
            }
        }
        /// <summary>
        /// Recomputes the cell size and positions of the existing items after a padding or cursor
        /// change, with the same math as GenerateItems, but reads each item's current text or image
        /// and the current cursorlocation, then moves the cursor. The type of items[0] alone
        /// decides whether anything happens, so the list must not be empty.
        /// </summary>
        private void AdjustItems()
        {
            if (items[0].Type == MenuItem.MenuItemType.Point)
            {
                return;
            }
            SpriteFont f = DialogHandler.Font;
            itemsize = Point.Zero;
            for (Int32 i = 0; i < items.Length; i++)
            {
                // Text is measured with DialogHandler.Font whatever the background setting,
                // matching GenerateItems.
                Vector2 size = (items[i].Type == MenuItem.MenuItemType.Text) ? new Vector2(f.MeasureString(items[i].Text).X, f.LineSpacing + 1) : new Vector2(items[i].Image.Bounds.Width, items[i].Image.Bounds.Height);
                itemsize.X = (Int32)MathHelper.Max(itemsize.X, size.X);
                itemsize.Y = (Int32)MathHelper.Max(itemsize.Y, size.Y);
            }
            if (layout == Layout.Grid)
            {
                gridsize = new Point(InnerSize.X / (itemsize.X + menupadding.X * 2 + cursorsource.Width), (Int32)Math.Ceiling(items.Length / (Double)(InnerSize.X / (itemsize.X + menupadding.X * 2 + cursorsource.Width))));
            }
            else
            {
                gridsize = new Point(-1, -1);
            }
            Int32 accwidth = menupadding.X + ((cursorlocation == Location.MiddleLeft) ? cursorsource.Width : 0);
            for (Int32 i = 0; i < items.Length; i++)
            {
                Point itempos = Point.Zero;
                if (layout == Layout.Horizontal)
                {
                    itempos = new Point(accwidth, menupadding.Y);
                }
                else if (layout == Layout.Vertical)
                {
                    itempos = new Point(paddingtl.X + cursorsource.Width - 4, i * (itemsize.Y + menupadding.Y * 2) + menupadding.Y);
                }
                else if (layout == Layout.Grid)
                {
                    itempos = new Point((i % gridsize.X) * (itemsize.X + menupadding.X * 2 + cursorsource.Width) + menupadding.X + cursorsource.Width, (i / gridsize.X) * (itemsize.Y + menupadding.Y * 2) + menupadding.Y);
                }
                items[i].SetPosition(itempos);
                // Text items advance by the common width, image items by their own width, as in
                // the two GenerateItems overloads.
                accwidth += ((items[i].Type == MenuItem.MenuItemType.Text) ? itemsize.X : items[i].Image.Bounds.Width) + menupadding.X * 3 + ((cursorlocation == Location.MiddleLeft) ? cursorsource.Width : 0);
            }
            SetCursorPos();
        }
        /// <summary>
        /// Returns false without change for an index outside the list. Enabling, disabling and
        /// toggling do not touch the selection, so a disabled item can stay selected and navigation
        /// can still land on it; only Proceed refuses it.
        /// </summary>
        public Boolean EnableItem(Int32 i)
        {
            if (i < 0 || i >= items.Length)
            {
                return false;
            }
            items[i].Enable();
            return true;
        }
        public Boolean DisableItem(Int32 i)
        {
            if (i < 0 || i >= items.Length)
            {
                return false;
            }
            items[i].Disable();
            return true;
        }
        public Boolean ToggleItem(Int32 i)
        {
            if (i < 0 || i >= items.Length)
            {
                return false;
            }
            items[i].Toggle();
            return true;
        }
        /// <summary>
        /// Inserts an image item before index a, shifting later items up; an index outside the list
        /// appends instead. Example: [A, B, C] with a = 1 becomes [A, new, B, C], with a = 5
        /// becomes [A, B, C, new]. The new item starts at Point.Zero and AdjustItems gives it its
        /// real position.
        /// </summary>
        public void AddItem(Int32 a, Image item, String action, String description)
        {
            MenuItem[] temp = new MenuItem[items.Length + 1];
            if (items.Length > 0)
            {
                Int32 offset = 0;
                for (Int32 i = 0; i < items.Length; i++)
                {
                    if (i == a)
                    {
                        temp[i] = new MenuItem(this, Point.Zero, item, action, description);
                        offset = 1;
                    }
                    temp[i + offset] = items[i];
                }
                if (offset == 0)
                {
                    temp[items.Length] = new MenuItem(this, Point.Zero, item, action, description);
                }
            }
            else
            {
                temp[0] = new MenuItem(this, Point.Zero, item, action, description);
            }
            items = temp;
            // Keeps the scroll window's end within the list.
            maxitem = (maxitem > items.Length) ? items.Length : maxitem;
            // Re-applies the current index, which refers to a different item when the insert came
            // at or before it.
            SetSelect(selected);
            AdjustItems();
            UpdateDescription();
        }
        /// <summary>
        /// Removes the item at index r and shifts later items down. r must be a valid index: with
        /// nothing skipped, the last copy would not fit the shorter array.
        /// </summary>
        public void RemoveItem(Int32 r)
        {
            MenuItem[] temp = new MenuItem[items.Length - 1];
            Int32 offset = 0;
            for (Int32 i = 0; i < items.Length; i++)
            {
                if (i == r)
                {
                    offset = 1;
                }
                else
                {
                    temp[i - offset] = items[i];
                }
            }
            items = temp;
            // Only a selection past the new end moves, to the new last item; removing an item
            // before the selection leaves the index, so the highlight passes to the following
            // item.
            if (selected >= items.Length && selected > 0)
            {
                SetSelect(selected - 1);
            }
            // An emptied menu closes instead of being relaid out, since AdjustItems reads
            // items[0].
            if (items.Length > 0)
            {
                AdjustItems();
            }
            else
            {
                Close();
            }
            maxitem = (maxitem > items.Length) ? items.Length : maxitem;
        }
        /// <summary>
        /// Returns the direction from p2 to p1 in radians within [0, 2π), with y growing downward
        /// as on screen, so π/2 points down and 1.5π points up. Example: p1 (10, 20), p2 (20, 10)
        /// gives x = -10, y = 10, atan(-1) = -π/4, corrected to 0.75π, down and to the left.
        /// </summary>
        private Double CalculateAngle(Point p1, Point p2)
        {
            Double theta = 0;
            Double x = p1.X - p2.X;
            Double y = p1.Y - p2.Y;
            // Axis-aligned cases are handled directly because atan(y / x) cannot tell left from
            // right and x = 0 would divide by zero; equal points give 0.
            if (y == 0)
            {
                if (x >= 0)
                {
                    theta = 0;
                }
                else
                {
                    theta = Math.PI;
                }
            }
            else if (x == 0)
            {
                if (y >= 0)
                {
                    theta = Math.PI / 2;
                }
                else
                {
                    theta = Math.PI * 1.5;
                }
            }
            else
            {
                theta = Math.Atan(y / x);
            }
            // atan covers only (-π/2, π/2), so the other quadrants are shifted into their half:
            // both negative adds π, left-and-down mirrors to π - |θ|, right-and-up wraps to 2π -
            // |θ|.
            if (y < 0 && x < 0)
            {
                theta += Math.PI;
            }
            else if (x < 0 && y > 0)
            {
                theta = Math.PI - Math.Abs(theta);
            }
            else if (y < 0 && x > 0)
            {
                theta = (Math.PI * 2) - Math.Abs(theta);
            }
            return theta;
        }
        /// <summary>
        /// Moves the selection one step in direction d and returns whether it moved. A move plays
        /// the select sound and fires the tutorial trigger; a refused move is silent.
        /// </summary>
        public Boolean ChangeSelect(Direction d)
        {
            if ((layout == Layout.Vertical && (d == Direction.Left || d == Direction.Right)) || (layout == Layout.Horizontal && (d == Direction.Up || d == Direction.Down)))
            {
                return false;
            }
            if (layout == Layout.Grid)
            {
                // Index of the first item in the last grid row; with 3 columns and 3 rows it is 6.
                Int32 nextmax = gridsize.X * (gridsize.Y - 1);
                if (d == Direction.Up)
                {
                    // From the top row Up wraps to the same column in the last row, or one row
                    // higher when the last row is short. With 3 columns and 7 items, index 1 goes
                    // to 4 since 7 does not exist, index 0 goes to 6.
                    if (selected < gridsize.X)
                    {
                        SetSelect((selected + nextmax >= items.Length) ? selected + nextmax - gridsize.X : selected + nextmax);
                    }
                    else
                    {
                        SetSelect(selected - gridsize.X);
                    }
                }
                else if (d == Direction.Down)
                {
                    // Down from the bottom of a column wraps to that column's top; with 3 columns
                    // and 7 items, index 4 goes to 1.
                    if (selected + gridsize.X >= items.Length)
                    {
                        SetSelect(selected % gridsize.X);
                    }
                    else
                    {
                        SetSelect(selected + gridsize.X);
                    }
                }
                else if (d == Direction.Left)
                {
                    // Left from the first column wraps to the end of that row, or to the last item
                    // when the row is the last one. With 3 columns and 7 items, 3 goes to 5 and 6
                    // stays at 6.
                    if (selected % gridsize.X == 0)
                    {
                        SetSelect((selected < nextmax - 1) ? selected + (gridsize.X - 1) : items.Length - 1);
                    }
                    else
                    {
                        SetSelect(selected - 1);
                    }
                }
                else if (d == Direction.Right)
                {
                    // Right from the last item goes to the start of the last row, and from the
                    // last column to the start of the same row; with 3 columns, 5 goes to 3.
                    if (selected == items.Length - 1)
                    {
                        SetSelect(nextmax);
                    }
                    else if (selected % gridsize.X == gridsize.X - 1)
                    {
                        SetSelect(selected - (gridsize.X - 1));
                    }
                    else
                    {
                        SetSelect(selected + 1);
                    }
                }
            }
            else if (layout == Layout.Free)
            {
                // Free layout picks the nearest other item lying in the pressed direction. Farther
                // than 8 pixels an item must sit inside a 90 degree cone around the direction;
                // within 8 pixels the whole half-plane on that side counts. Example: from (50, 50)
                // an item at (60, 20) lies at about 1.6π, inside the Up cone, at a distance near
                // 31.6.
                Point pos = SelectedItem.Position;
                Double angle = 0;
                Double mindist = -1;
                Int32 newselect = selected;
                if (d == Direction.Up)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (i != selected)
                        {
                            angle = CalculateAngle(items[i].Position, pos);
                            Double dist = Math.Sqrt(Math.Pow(items[i].Position.X - pos.X, 2) + Math.Pow(items[i].Position.Y - pos.Y, 2));
                            // Up cone is [1.25π, 1.75π); near items count anywhere at or above π,
                            // the upper half with screen y.
                            if ((dist > 8 && angle >= Math.PI * 1.25 && angle < Math.PI * 1.75) || (dist <= 8 && angle >= Math.PI))
                            {
                                if (mindist == -1 || dist < mindist)
                                {
                                    mindist = dist;
                                    newselect = i;
                                }
                            }
                        }
                    }
                }
                else if (d == Direction.Left)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (i != selected)
                        {
                            angle = CalculateAngle(items[i].Position, pos);
                            Double dist = Math.Sqrt(Math.Pow(items[i].Position.X - pos.X, 2) + Math.Pow(items[i].Position.Y - pos.Y, 2));
                            // Left cone is [0.75π, 1.25π); near items count anywhere in [0.5π,
                            // 1.5π).
                            if ((dist > 8 && angle >= Math.PI * 0.75 && angle < Math.PI * 1.25) || (dist <= 8 && angle >= Math.PI * 0.5 && angle < Math.PI * 1.5))
                            {
                                if (mindist == -1 || dist < mindist)
                                {
                                    mindist = dist;
                                    newselect = i;
                                }
                            }
                        }
                    }
                }
                else if (d == Direction.Down)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (i != selected)
                        {
                            angle = CalculateAngle(items[i].Position, pos);
                            Double dist = Math.Sqrt(Math.Pow(items[i].Position.X - pos.X, 2) + Math.Pow(items[i].Position.Y - pos.Y, 2));
                            // Down cone is [0.25π, 0.75π); near items count anywhere in [0, π).
                            if ((dist > 8 && angle >= Math.PI * 0.25 && angle < Math.PI * 0.75) || (dist <= 8 && angle >= 0 && angle < Math.PI))
                            {
                                if (mindist == -1 || dist < mindist)
                                {
                                    mindist = dist;
                                    newselect = i;
                                }
                            }
                        }
                    }
                }
                else if (d == Direction.Right)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (i != selected)
                        {
                            angle = CalculateAngle(items[i].Position, pos);
                            Double dist = Math.Sqrt(Math.Pow(items[i].Position.X - pos.X, 2) + Math.Pow(items[i].Position.Y - pos.Y, 2));
                            // Right cone wraps through zero, [1.75π, 2π) plus [0, 0.25π); near
                            // items count in the right half the same way.
                            if ((dist > 8 && (angle >= Math.PI * 1.75 || angle < Math.PI * 0.25)) || (dist <= 8 && (angle >= Math.PI * 1.5 || angle < Math.PI * 0.5)))
                            {
                                if (mindist == -1 || dist < mindist)
                                {
                                    mindist = dist;
                                    newselect = i;
                                }
                            }
                        }
                    }
                }
                // mindist still at -1 means no item qualified, so the selection stays and the move
                // is refused.
                if (mindist > -1)
                {
                    SetSelect(newselect);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Vertical, Horizontal and Order step by one index without wrapping and refuse the
                // move at either end of the list.
                if ((d == Direction.Up || d == Direction.Left) && selected > 0)
                {
                    SetSelect(selected - 1);
                }
                else if ((d == Direction.Down || d == Direction.Right) && selected < items.Length - 1)
                {
                    SetSelect(selected + 1);
                }
                else
                {
                    return false;
                }
            }
            MediaHandler.SoundPlay("Select");
            DialogHandler.TutorialTrigger("w");
            return true;
        }
        /// <summary>
        /// Selects index i, moves the cursor, updates or closes the description box, and recomputes
        /// the scroll window so the selected item is visible. Returns false only for an index
        /// outside the list.
        /// </summary>
        public Boolean SetSelect(Int32 i)
        {
            if (i < 0 || i >= items.Length)
            {
                return false;
            }
            // Sign of the move: negative means moving toward the start, which decides below
            // whether the window scrolls so the item is first or last visible.
            Int32 rdiff = i - selected;
            selected = i;
            SetCursorPos();
            // An item without a description closes the box rather than leaving the previous text.
            if (SelectedItem.HasDescription && desccontainer != null)
            {
                desccontainer.SetText(SelectedItem.Description, true);
            }
            else if (desccontainer != null)
            {
                desccontainer.Close();
            }
            SpriteFont f = DialogHandler.Font;
            // Vertical scrolling: the window is rebuilt only when the selected item's top or
            // bottom, shifted by the current offset, falls outside the inner area, or when the
            // window has never been built.
            if (layout == Layout.Vertical && items[selected].Type != MenuItem.MenuItemType.Point)
            {
                Int32 bottom = InnerBounds.Top + items[selected].Position.Y + ((items[selected].Type == MenuItem.MenuItemType.Text) ? f.LineSpacing + 1 : items[selected].Image.Bounds.Height + 6) + menupadding.Y;
                Int32 top = InnerBounds.Top + items[selected].Position.Y;
                if (bottom - itemoffset.Y > InnerBounds.Bottom || top - itemoffset.Y < InnerBounds.Top || (items.Length > 1 && minitem == 0 && maxitem == 0))
                {
                    // Moving back above the window makes the selected item the first visible one;
                    // otherwise scrolling starts from the top and skips items until the selected
                    // item fits at the bottom.
                    Int32 start = (rdiff < 0 && selected < minitem) ? selected : 0;
                    itemoffset = Point.Zero;
                    minitem = 0;
                    maxitem = items.Length;
                    // Each skipped item adds its height plus two paddings to the offset. Example:
                    // inner area 0 to 40, rows at y = 1, 15, 29, 43 of height 12, padding 1:
                    // selecting index 3 forward gives a bottom of 56, so two rows are skipped,
                    // offset 28, minitem 2.
                    for (int k = 0; k < items.Length && ((rdiff < 0) ? k < start : bottom - itemoffset.Y > InnerBounds.Bottom); k++)
                    {
                        Int32 extent = 0;
                        switch (items[k].Type)
                        {
                            case MenuItem.MenuItemType.Text:
                                extent = f.LineSpacing + 1;
                                break;
                            case MenuItem.MenuItemType.Image:
                                extent = items[k].Image.Bounds.Height;
                                break;
                            default:
                                break;
                        }
                        itemoffset.Y += (extent + menupadding.Y * 2);
                        minitem = k + 1;
                    }
                    // Finds the first item after minitem whose bottom edge, shifted by the offset,
                    // passes the inner bottom; maxitem is the item before it. In the example,
                    // index 4 ends at 70 - 28 = 42 > 40, so maxitem is 3.
                    Int32 edge = InnerBounds.Top - itemoffset.Y;
                    for (int j = minitem; j < items.Length; j++)
                    {
                        switch (items[j].Type)
                        {
                            case MenuItem.MenuItemType.Text:
                                edge = InnerBounds.Top + items[j].Position.Y + (f.LineSpacing + 1) + menupadding.Y * 2 - menupadding.Y;
                                break;
                            case MenuItem.MenuItemType.Image:
                                edge = InnerBounds.Top + items[j].Position.Y + items[j].Image.Bounds.Height + 6 + menupadding.Y * 2 - menupadding.Y;
                                break;
                            default:
                                break;
                        }
                        if (edge - itemoffset.Y > InnerBounds.Bottom)
                        {
                            maxitem = j - 1;
                            break;
                        }
                    }
                }
            }
            else if (layout == Layout.Horizontal && items[selected].Type != MenuItem.MenuItemType.Point)
            {
                Int32 right = InnerBounds.Left + items[selected].Position.X + ((items[selected].Type == MenuItem.MenuItemType.Text) ? (Int32)f.MeasureString(items[selected].Text).X : items[selected].Image.Bounds.Width) + menupadding.X * 2;
                Int32 left = InnerBounds.Left + items[selected].Position.X;
                if (right - itemoffset.X > InnerBounds.Right || left - itemoffset.X < InnerBounds.Left || (minitem == 0 && maxitem == 0))
                {
                    Int32 start = (rdiff < 0 && selected < minitem) ? selected : 0;
                    itemoffset = Point.Zero;
                    minitem = 0;
                    maxitem = items.Length;
                    for (int k = 0; k < items.Length && ((rdiff < 0) ? k < start : right - itemoffset.X > InnerBounds.Right); k++)
                    {
                        Int32 extent = 0;
                        switch (items[k].Type)
                        {
                            case MenuItem.MenuItemType.Text:
                                extent = itemsize.X + cursorsource.Width + menupadding.X;
                                break;
                            case MenuItem.MenuItemType.Image:
                                extent = items[k].Image.Bounds.Width + 10;
                                break;
                            default:
                                break;
                        }
                        itemoffset.X += (extent + menupadding.X * 2);
                        minitem = k + 1;
                    }
                    Int32 edge = InnerBounds.Left - itemoffset.X;
                    for (int j = minitem; j < items.Length; j++)
                    {
                        switch (items[j].Type)
                        {
                            case MenuItem.MenuItemType.Text:
                                edge = InnerBounds.Left + items[j].Position.X + itemsize.X + menupadding.X * 2 - menupadding.X;
                                break;
                            case MenuItem.MenuItemType.Image:
                                edge = InnerBounds.Left + items[j].Position.X + items[j].Image.Bounds.Width + menupadding.X * 2 - menupadding.X;
                                break;
                            default:
                                break;
                        }
                        if (edge - itemoffset.X > InnerBounds.Right)
                        {
                            maxitem = j - 1;
                            break;
                        }
                    }
                }
            }
            else if (layout == Layout.Grid && items[selected].Type != MenuItem.MenuItemType.Point)
            {
                Int32 bottom = InnerBounds.Top + items[selected].Position.Y + ((items[selected].Type == MenuItem.MenuItemType.Text) ? f.LineSpacing + 1 : items[selected].Image.Bounds.Height + 6) + menupadding.Y * 2;
                Int32 top = InnerBounds.Top + items[selected].Position.Y;
                if (bottom - itemoffset.Y > InnerBounds.Bottom || top - itemoffset.Y < InnerBounds.Top || (minitem == 0 && maxitem == 0))
                {
                    Int32 start = (rdiff < 0 && selected < minitem) ? selected : 0;
                    itemoffset = Point.Zero;
                    minitem = 0;
                    maxitem = items.Length;
                    for (int k = 0; k < items.Length && ((rdiff < 0) ? k < start : bottom - itemoffset.Y > InnerBounds.Bottom); k += gridsize.X)
                    {
                        Int32 extent = 0;
                        switch (items[k].Type)
                        {
                            case MenuItem.MenuItemType.Text:
                                extent = f.LineSpacing + 1;
                                break;
                            case MenuItem.MenuItemType.Image:
                                extent = items[k].Image.Bounds.Height;
                                break;
                            default:
                                break;
                        }
                        itemoffset.Y += (extent + menupadding.Y * 2);
                        minitem = k + 1;
                    }
                    Int32 edge = InnerBounds.Top - itemoffset.Y;
                    for (int j = minitem; j < items.Length; j += gridsize.X)
                    {
                        switch (items[j].Type)
                        {
                            case MenuItem.MenuItemType.Text:
                                edge = InnerBounds.Top + items[j].Position.Y + (f.LineSpacing + 1) + menupadding.Y * 2 - menupadding.Y;
                                break;
                            case MenuItem.MenuItemType.Image:
                                edge = InnerBounds.Top + items[j].Position.Y + items[j].Image.Bounds.Height + 6 + menupadding.Y * 2 - menupadding.Y;
                                break;
                            default:
                                break;
                        }
                        if (edge - itemoffset.Y > InnerBounds.Bottom)
                        {
                            maxitem = j - 1;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Free and Order layouts, and point items, never scroll: the window covers the
                // whole list.
                minitem = 0;
                maxitem = items.Length;
            }
            // Once the list is scrolled away from its first item, the tutorial cursor is hidden.
            if (minitem != 0)
            {
                DialogHandler.TutorialHideCursor();
            }
            return true;
        }
        /// <summary>
        /// Places the cursor next to the selected item for the current location, using the common
        /// cell size rather than the item's own size. With fancycursor the source cell moves across
        /// a 3 by 3 sheet: column by left, middle or right, row by top, middle or bottom. The cell
        /// size is kept because only X and Y change.
        /// </summary>
        private void SetCursorPos()
        {
            switch (cursorlocation)
            {
                case Location.TopLeft:
                    if (fancycursor)
                    {
                        cursorsource = new Rectangle(0, 0, cursorsource.Width, cursorsource.Height);
                    }
                    cursorpos = new Point(items[selected].Position.X - menupadding.X - cursorsource.Width, items[selected].Position.Y - menupadding.Y - cursorsource.Height);
                    break;
                case Location.TopMiddle:
                    if (fancycursor)
                    {
                        cursorsource = new Rectangle(cursorsource.Width, 0, cursorsource.Width, cursorsource.Height);
                    }
                    cursorpos = new Point(items[selected].Position.X + itemsize.X / 2 - cursorsource.Width / 2, items[selected].Position.Y - menupadding.Y - cursorsource.Height);
                    break;
                case Location.TopRight:
                    if (fancycursor)
                    {
                        cursorsource = new Rectangle(cursorsource.Width * 2, 0, cursorsource.Width, cursorsource.Height);
                    }
                    cursorpos = new Point(items[selected].Position.X + itemsize.X + menupadding.X, items[selected].Position.Y - menupadding.Y - cursorsource.Height);
                    break;
                case Location.MiddleLeft:
                    if (fancycursor)
                    {
                        cursorsource = new Rectangle(0, cursorsource.Height, cursorsource.Width, cursorsource.Height);
                    }
                    // MiddleLeft vertically centers the cursor on the cell. Centered justification
                    // places it left of the text as draw will center it, measured with the font
                    // matching ShowBackground. Example, left justified: item at (12, 15), height
                    // 12, padding 2, cursor 8 by 8 gives (2, 17).
                    cursorpos = new Point(((justification == Justification.Centered) ? InnerBounds.Width / 2 - (Int32)((ShowBackground) ? DialogHandler.Font.MeasureString(items[selected].Text).X : DialogHandler.OutlinedFont.MeasureString(items[selected].Text).X) / 2 : items[selected].Position.X) - menupadding.X - cursorsource.Width, items[selected].Position.Y + itemsize.Y / 2 - cursorsource.Height / 2);
                    break;
                case Location.Center:
                    if (fancycursor)
                    {
                        cursorsource = new Rectangle(cursorsource.Width, cursorsource.Height, cursorsource.Width, cursorsource.Height);
                    }
                    // Center puts the cursor over the middle of the cell, so it does not move away
                    // from the item.
                    cursorpos = new Point(items[selected].Position.X + itemsize.X / 2 - cursorsource.Width / 2, items[selected].Position.Y + itemsize.Y / 2 - cursorsource.Height / 2);
                    break;
                case Location.MiddleRight:
                    if (fancycursor)
                    {
                        cursorsource = new Rectangle(cursorsource.Width * 2, cursorsource.Height, cursorsource.Width, cursorsource.Height);
                    }
                    cursorpos = new Point(items[selected].Position.X + itemsize.X + menupadding.X, items[selected].Position.Y + itemsize.Y / 2 - cursorsource.Height / 2);
                    break;
                case Location.BottomLeft:
                    if (fancycursor)
                    {
                        cursorsource = new Rectangle(0, cursorsource.Height * 2, cursorsource.Width, cursorsource.Height);
                    }
                    cursorpos = new Point(items[selected].Position.X - menupadding.X - cursorsource.Width, items[selected].Position.Y + itemsize.Y + menupadding.Y);
                    break;
                case Location.BottomMiddle:
                    if (fancycursor)
                    {
                        cursorsource = new Rectangle(cursorsource.Width, cursorsource.Height * 2, cursorsource.Width, cursorsource.Height);
                    }
                    cursorpos = new Point(items[selected].Position.X + itemsize.X / 2 - cursorsource.Width / 2, items[selected].Position.Y + itemsize.Y + menupadding.Y);
                    break;
                case Location.BottomRight:
                    if (fancycursor)
                    {
                        cursorsource = new Rectangle(cursorsource.Width * 2, cursorsource.Height * 2, cursorsource.Width, cursorsource.Height);
                    }
                    cursorpos = new Point(items[selected].Position.X + itemsize.X + menupadding.X, items[selected].Position.Y + itemsize.Y + menupadding.Y);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Needs the description box, so only menus built with descriptions can use it.
        /// </summary>
        public void SetDescriptionPos(Point p)
        {
            desccontainer.SetPosition(p);
        }
        /// <summary>
        /// Refreshes the box with the selected item's description; unlike SetSelect it leaves the
        /// box as it is when there is none.
        /// </summary>
        public void UpdateDescription()
        {
            if (SelectedItem.HasDescription && desccontainer != null)
            {
                desccontainer.SetText(SelectedItem.Description, true);
            }
        }
        /// <summary>
        /// Ignored unless the item is text. Layout and cell size are not recomputed here, so a
        /// longer label keeps the old spacing until AdjustItems runs.
        /// </summary>
        public void ChangeText(Int32 item, String text)
        {
            if (items[item].Type != MenuItem.MenuItemType.Text)
            {
                return;
            }
            items[item].SetText(text);
        }
        /// <summary>
        /// Ignored unless the item is an image; as with ChangeText the layout is not recomputed.
        /// </summary>
        public void ChangeImage(Int32 item, Image image)
        {
            if (items[item].Type != MenuItem.MenuItemType.Image)
            {
                return;
            }
            items[item].SetImage(image);
        }
        /// <summary>
        /// Ignored unless the item is a point; the given position becomes the item's new place for
        /// Free navigation.
        /// </summary>
        public void ChangePoint(Int32 item, Point point)
        {
            if (items[item].Type != MenuItem.MenuItemType.Point)
            {
                return;
            }
            items[item].SetPosition(point);
        }
        /// <summary>
        /// Confirms the selection. While the dialog page is still printing, the first press
        /// completes the printing and returns true without running anything. Otherwise an enabled
        /// item plays the accept sound and runs its actions, and a disabled one plays the deny
        /// sound and returns false.
        /// </summary>
        public Boolean Proceed()
        {
            if (CurrentPage.IsPrinting)
            {
                CurrentPage.Skip();
            }
            else
            {
                if (!items[selected].Disabled)
                {
                    MediaHandler.SoundPlay("Accept");
                    items[selected].ExecuteActions();
                }
                else
                {
                    MediaHandler.SoundPlay("Deny");
                    return false;
                }
            }
            return true;
        }

        #endregion
        #region XNA Methods
        /// <summary>
        /// Runs once per tick: advances page printing, animates the cursor, then increments the
        /// shared tick counter that draw also uses for blinking.
        /// </summary>
        public override void update(double time)
        {
            // Printing advances every 64 / speed ticks; with speed 4 that is every 16th tick.
            if (CurrentPage.IsPrinting && tick % (64 / speed) == 0)
            {
                CurrentPage.Next();
            }
            // The cursor bobs only in the dialog that is currently active, stepping every 4th
            // tick.
            if (movingcursor && DialogHandler.CurrentDialog.UID == this.UID && tick % 4 == 0)
            {
                if (cursorlocation == Location.TopMiddle || cursorlocation == Location.BottomMiddle)
                {
                    if (!motionpause)
                    {
                        // Vertical bob between 0 and menupadding.Y. With padding 1: 0 to 1, flip,
                        // back to 0, flip and pause until a tick divisible by 16.
                        cursormotion = new Point(cursormotion.X, cursormotion.Y + ((motiondirection) ? -1 : 1));
                        motiondirection = (cursormotion.Y == 0 || cursormotion.Y == menupadding.Y) ? !motiondirection : motiondirection;
                        if (cursormotion.Y == 0)
                        {
                            motionpause = true;
                        }
                    }
                    else if (tick % 16 == 0)
                    {
                        motionpause = false;
                    }
                }
                else if (cursorlocation == Location.MiddleLeft || cursorlocation == Location.MiddleRight)
                {
                    if (!motionpause)
                    {
                        // Horizontal bob between 0 and menupadding.X. With the default padding 2
                        // the cursor goes 0, 1, 2, 1, 0, then pauses.
                        cursormotion = new Point(cursormotion.X + ((motiondirection) ? -1 : 1), cursormotion.Y);
                        motiondirection = (cursormotion.X == 0 || cursormotion.X == menupadding.X) ? !motiondirection : motiondirection;
                        if (cursormotion.X == 0)
                        {
                            motionpause = true;
                        }
                    }
                    else if (tick % 16 == 0)
                    {
                        motionpause = false;
                    }
                }
                else if (cursorlocation == Location.TopLeft || cursorlocation == Location.BottomRight)
                {
                    if (!motionpause)
                    {
                        // Diagonal bob with x and y moving in the same sign; turning points are
                        // taken from y and menupadding.Y only.
                        cursormotion = new Point(cursormotion.X + ((motiondirection) ? -1 : 1), cursormotion.Y + ((motiondirection) ? -1 : 1));
                        motiondirection = (cursormotion.Y == 0 || cursormotion.Y == menupadding.Y) ? !motiondirection : motiondirection;
                        if (cursormotion.Y == 0)
                        {
                            motionpause = true;
                        }
                    }
                    else if (tick % 16 == 0)
                    {
                        motionpause = false;
                    }
                }
                else if (cursorlocation == Location.TopRight || cursorlocation == Location.BottomLeft)
                {
                    if (!motionpause)
                    {
                        // Diagonal bob with x opposite to y, limited by y as above. Center is not
                        // listed and never moves.
                        cursormotion = new Point(cursormotion.X + ((motiondirection) ? 1 : -1), cursormotion.Y + ((motiondirection) ? -1 : 1));
                        motiondirection = (cursormotion.Y == 0 || cursormotion.Y == menupadding.Y) ? !motiondirection : motiondirection;
                        if (cursormotion.Y == 0)
                        {
                            motionpause = true;
                        }
                    }
                    else if (tick % 16 == 0)
                    {
                        motionpause = false;
                    }
                }
            }
            tick += 1;
        }
        /// <summary>
        /// Draws the dialog box, then, once page printing has finished, the items inside the scroll
        /// window, the cursor, the blinking scroll arrows and the description box. Item and cursor
        /// positions are relative to the inner area, minus itemoffset.
        /// </summary>
        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            base.draw(viewport, batch);
            Point offset = new Point(InnerBounds.Left, InnerBounds.Top);
            if (!CurrentPage.IsPrinting)
            {
                // maxitem is inclusive, and the length check covers the case where it equals
                // items.Length because nothing overflowed.
                for (Int32 i = minitem; i <= maxitem && i < items.Length; i++)
                {
                    switch (items[i].Type)
                    {
                        case MenuItem.MenuItemType.Text:
                            // Disabled text uses the disabled font and the lighter color; the same
                            // font choice is not used for centering below.
                            SpriteFont f = (items[i].Disabled) ? DialogHandler.DisabledFont : font;
                            switch (justification)
                            {
                                case Justification.Left:
                                    batch.DrawString(f, items[i].Text, new Vector2(items[i].Position.X + offset.X - itemoffset.X, items[i].Position.Y + offset.Y - itemoffset.Y), (items[i].Disabled) ? TheGame.LIGHT : Color.White);
                                    break;
                                case Justification.Centered:
                                    // Centered text ignores the item's x and is placed from the
                                    // inner width, measured with the menu font even for disabled
                                    // items.
                                    Int32 halfwidth = InnerBounds.Width / 2 - (Int32)font.MeasureString(items[i].Text).X / 2;
                                    batch.DrawString(f, items[i].Text, new Vector2(offset.X - itemoffset.X + halfwidth, items[i].Position.Y + offset.Y - itemoffset.Y), (items[i].Disabled) ? TheGame.LIGHT : Color.White);
                                    break;
                                case Justification.Right:
                                    // Right-justified text is aligned to the inner right edge and
                                    // ignores both the item's x and the horizontal scroll offset.
                                    batch.DrawString(f, items[i].Text, new Vector2(InnerBounds.Right - (Int32)f.MeasureString(items[i].Text).X, items[i].Position.Y + offset.Y - itemoffset.Y), (items[i].Disabled) ? TheGame.LIGHT : Color.White);
                                    break;
                            }
                            break;
                        case MenuItem.MenuItemType.Image:
                            // Images draw themselves, receiving only the scroll offset.
                            items[i].Image.draw(itemoffset, batch);
                            break;
                        default:
                            break;
                    }
                }
                // A fancy cursor draws its chosen sheet cell; a plain one scales the whole texture
                // into the cell size.
                if (fancycursor)
                {
                    batch.Draw(cursor, new Rectangle(cursorpos.X + offset.X - itemoffset.X + cursormotion.X, cursorpos.Y + offset.Y - itemoffset.Y + cursormotion.Y, cursorsource.Width, cursorsource.Height), cursorsource, Color.White);
                }
                else
                {
                    batch.Draw(cursor, new Rectangle(cursorpos.X + offset.X - itemoffset.X + cursormotion.X, cursorpos.Y + offset.Y - itemoffset.Y + cursormotion.Y, cursorsource.Width, cursorsource.Height), Color.White);
                }
                // Back arrow when the list is scrolled from its start: a left arrow for
                // Horizontal, an up arrow otherwise. tick % 64 > 32 shows it for 31 of every 64
                // ticks, and only in the active dialog.
                if (minitem != 0 && tick % 64 > 32 && DialogHandler.CurrentDialog.UID == this.UID)
                {
                    if (layout == Layout.Horizontal)
                    {
                        batch.DrawString(DialogHandler.SmallFont, DialogHandler.LEFT, new Vector2(InnerBounds.Left - 4, InnerBounds.Top + itemsize.Y / 2 + menupadding.Y / 2 - 2), TheGame.DARKER);
                    }
                    else
                    {
                        batch.DrawString(DialogHandler.SmallFont, DialogHandler.UP, new Vector2(InnerBounds.Right - 7, InnerBounds.Top + 6), TheGame.DARKER);
                    }
                }
                // Forward arrow when items past the window remain, blinking the same way.
                if (ItemCount > 1 && maxitem != items.Length && tick % 64 > 32 && DialogHandler.CurrentDialog.UID == this.UID)
                {
                    if (layout == Layout.Horizontal)
                    {
                        batch.DrawString(DialogHandler.SmallFont, DialogHandler.RIGHT, new Vector2(InnerBounds.Right - 2, InnerBounds.Top + itemsize.Y / 2 + menupadding.Y / 2 - 2), TheGame.DARKER);
                    }
                    else
                    {
                        batch.DrawString(DialogHandler.SmallFont, DialogHandler.DOWN, new Vector2(InnerBounds.Right - 7, InnerBounds.Bottom - 4), TheGame.DARKER);
                    }
                }
                // The description box is only drawn while the selected item has a description.
                if (SelectedItem.HasDescription && desccontainer != null)
                {
                    desccontainer.draw(viewport, batch);
                }
            }
        }

        #endregion
    }
}
