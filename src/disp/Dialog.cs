/*
 * Shows paged text in a box framed by a 3×3 tiled border texture, revealing each page gradually.
 * The constructors pass each page's text through DialogHandler.Parse and then FitText, which wraps
 * words to the inner width, and store one DialogPage per string. Each update call counts a tick
 * and advances the current page at a rate set by speed. Proceed, driven by the player, either
 * finishes the page being printed or moves to the next page, and closes the box after the last
 * one. draw renders the border, the visible lines with the chosen justification, a bobbing arrow
 * while pages remain, and any attached images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pizzarian.util;

namespace Pizzarian.disp
{
	/// <summary>
	/// Bounds here hides the base property rather than overriding it, so a Displayable reference,
	/// as in Displayable.Compare, sees the rectangle sized by graphsize instead.
	/// </summary>
	class DialogBox : Displayable
	{
		public enum Justification { Left, Centered, Right }
		// Default Values
		private static Point DEFAULTPADDING = new Point(8, 8);
		// Points
		protected SpriteFont font;
		protected Color fontcolor;
		protected Point outersize; // Total size
		protected Point paddingtl, paddingbr; // Padding from edge of outside to text, x and y, top left and bottom right
		// Pages and Lines
		protected DialogPage[] pages;
		protected int curpage; // Current page
		// Other
		protected Justification justification;
		
		protected Color backgroundcolor; // Backing color
		protected bool hasbackground; // Whether background needed

		protected bool open; // Whether dialogbox is open
		protected bool skippable; // Whether diabox can be skipped
		protected bool complete; // Whether dialogbox is done printing (all pages have been done)
		protected int speed; // How fast one character is added per second (roughly) -- not reliable
		/// <summary>
		/// Counts update calls, not elapsed time; it paces printing and the arrow bob.
		/// </summary>
		protected int tick;

		// Images
		private List<Image> dialogimages; // Images that go in dialogbox
		
		// CONSTRUCTORS
		public DialogBox(string t, Point p, Point o)
		{
			// Layout is set before the text is wrapped because FitText measures against InnerSize,
			// which is derived from outersize and both paddings; later SetSize or SetPadding calls
			// do not rewrap existing pages.
			pos = p;
			outersize = o;
			paddingtl = DEFAULTPADDING;
			paddingbr = DEFAULTPADDING;
			hasbackground = true;
			graphset = DialogHandler.Background;
			graphsize = DialogHandler.BackgroundSize;
			backgroundcolor = DialogHandler.BackgroundColor;
			justification = Justification.Left;
			speed = DialogHandler.TextSpeed;
			// hasbackground was set to true just above, so this always picks DialogHandler.Font;
			// turning ShowBackground off later does not switch the font.
			font = hasbackground ? DialogHandler.Font : DialogHandler.OutlinedFont;
			fontcolor = Color.White;

			t = DialogHandler.Parse(t);
			string text = FitText(t);
			pages = new DialogPage[1];
			pages[0] = new DialogPage(text);
			curpage = 0;
			dialogimages = new List<Image>();
			// Each box takes the next id from Displayable.ReservedUID, counting up from 1024.
			uniqueid = ReservedUID;
		}
		public DialogBox(string[] t, Point p, Point o)
		{
			pos = p;
			outersize = o;
			paddingtl = DEFAULTPADDING;
			paddingbr = DEFAULTPADDING;
			hasbackground = true;
			graphset = DialogHandler.Background;
			graphsize = DialogHandler.BackgroundSize;
			backgroundcolor = DialogHandler.BackgroundColor;
			justification = Justification.Left;
			speed = DialogHandler.TextSpeed;
			font = hasbackground ? DialogHandler.Font : DialogHandler.OutlinedFont;
			fontcolor = Color.White;

			pages = new DialogPage[t.Length];
			for (int i = 0; i < t.Length; i++)
			{
				pages[i] = new DialogPage(FitText(DialogHandler.Parse(t[i])));
			}
			curpage = 0;
			dialogimages = new List<Image>();
			uniqueid = ReservedUID;
		}
		
		// GETTERS AND SETTERS
		public Rectangle Bounds // Includes padding
		{ get { return new Rectangle(pos.X, pos.Y, outersize.X, outersize.Y); } }
		public Rectangle InnerBounds
		{ get { return new Rectangle(pos.X + paddingtl.X, pos.Y + paddingtl.Y, InnerSize.X, InnerSize.Y); } }
		public Point OuterSize // Includes padding
		{ get { return outersize; } }
		/// <summary>
		/// Example: outersize (200, 80) with the default 8-pixel padding on every side gives (184,
		/// 64).
		/// </summary>
		public Point InnerSize // Does not include padding
		{ get { return new Point(outersize.X - (paddingtl.X + paddingbr.X), outersize.Y - (paddingtl.Y + paddingbr.Y)); } }
		public DialogPage CurrentPage
		{ get { return pages[curpage]; } }
		public int PageCount
		{ get { return pages.Length; } }
		public int PageNumber
		{ get { return curpage + 1; } }
		public bool IsOnLastPage
		{ get { return curpage == pages.Length - 1; } }
		public bool ShowBackground
		{ get { return hasbackground; } set { hasbackground = value; } }
		public bool IsOpen
		{ get { return open; } }
		public bool IsPrinting // Whether dialogbox is displaying/animating text
		{ get { return CurrentPage.IsPrinting; } }
		public bool IsComplete
		{ get { return complete; } } // All pages have been completely printed
		public bool IsSkippable // Can be dismissed at all during animation
		{ get { return skippable; } set { skippable = value; } }

		// Setters
		public void SetFont(SpriteFont f) { font = f; fontcolor = Color.White; }
		public void SetFont(SpriteFont f, Color fc) { font = f; fontcolor = fc; }
		/// <summary>
		/// Clamping to 1..64 keeps the divisor 64 / speed in update between 64 and 1.
		/// </summary>
		public void SetSpeed(int s) { speed = MathHelper.Clamp(s, 1, 64); }
		public void SetBackground(Texture2D graphic, Point size) { graphset = graphic; graphsize = size; hasbackground = true; }
		public void SetJustification(Justification j) { justification = j; }
		public void SetPadding(int top, int right, int bottom, int left) { paddingtl = new Point(left, top); paddingbr = new Point(right, bottom); }
		public void SetPosition(int x, int y) { SetPosition(new Point(x, y)); }
		public void SetPosition(Point p) { pos = p; }
		public void SetSize(int w, int h) { SetSize(new Point(w, h)); }
		public void SetSize(Point s) { outersize = s; }

		// MODIFIERS
		public void Open()
		{ open = true; CurrentPage.Print(); }
		public void Close()
		{ open = false; }

		/// <summary>
		/// Appends each wrapped line to the current page, then removes lines until the text height
		/// fits InnerSize.Y, so the page never outgrows the inner area.
		/// </summary>
		public void AddLine(string t)
		{
			string text = FitText(t);
			foreach (string s in text.Split('\n'))
				CurrentPage.AppendLine(s);
			while (CurrentPage.TextSize.Y > InnerSize.Y)
				CurrentPage.RemoveLine();
		}
		public void ClearText()
		{ pages[curpage] = new DialogPage(""); }

		// User related command
		public bool Proceed() // Returns whether to proceed to next dialog (if done with the whole thing)
		{
			// While printing, the first call finishes the page at once and sets complete only on
			// the last page; the next call then advances or closes. The method returns true on
			// every path.
			if (CurrentPage.IsPrinting)
			{
				CurrentPage.Skip();
				complete = IsOnLastPage;
			}
			else
			{
				if (curpage < pages.Length - 1)
				{
					curpage++;
					CurrentPage.Print();
				}
				else
					Close();
			}
			return true;
		} 

		// HELPER METHODS
		protected string FitText(string t)
		{
			// Strings of zero or one character are returned unchanged, with no measuring.
			if (t.Length <= 1)
				return t;
			string splittedlines = "";
			foreach (string s in t.Split(' '))
			{
				// Greedy word wrap: splittedlines holds all lines so far, and
				// SpriteFont.MeasureString gives the widest line of a multi-line string, so this
				// in effect tests the current line plus the next word. It measures with
				// DialogHandler.Font, not the box's font. Example: with inner width 184, "hello
				// world" shares a line if it measures under 184; otherwise "world" starts a new
				// one.
				if (DialogHandler.Font.MeasureString(splittedlines + s).X < InnerSize.X)
					splittedlines += s + ' ';
				else
				{
					splittedlines = splittedlines.TrimEnd(' ') + '\n' + s + ' ';
				}
			}
			return splittedlines.TrimEnd(' ');
		}

		// Image-related
		public void AddImage(Image i) { dialogimages.Add(i); }
		public void AddImage(Image i, Location l)
		{
			// Centres the image on the whole box, since InnerSize.X plus both paddings equals
			// outersize.X, and places it 4 pixels below the top padding. Example: box at x 100,
			// width 200, image 40 wide gives x 180.
			i.SetPosition(pos.X + (InnerSize.X + paddingbr.X + paddingtl.X) / 2 - i.Bounds.Width / 2, pos.Y + paddingtl.Y + 4);
			dialogimages.Add(i);
		}

		/// <summary>
		/// Rebuilds the copy from each page's FullText, so it is parsed, wrapped and printed again
		/// from the first page; background, justification and speed carry over, while font,
		/// padding, images and skippable take constructor defaults.
		/// </summary>
		public override Displayable duplicate()
		{
			string[] newpages = new string[pages.Length];
			for (int i = 0; i < pages.Length; i++)
				newpages[i] = pages[i].FullText;
			DialogBox d = new DialogBox(newpages, pos, outersize);
			if (hasbackground)
				d.SetBackground(graphset, graphsize);
			d.ShowBackground = hasbackground;
			d.SetJustification(justification);
			d.SetSpeed(speed);
			return d;
		}

		public override void update(double time)
		{
			// Integer division sets the step: speed 16 advances every 4th update, speed 20 every
			// 3rd, speed 64 every update. Once the last page stops printing, complete becomes
			// true.
			if (CurrentPage.IsPrinting && tick % (64 / speed) == 0)
				CurrentPage.Next();
			else if (!CurrentPage.IsPrinting && curpage == pages.Length - 1)
				complete = true;
			tick++;
		}

		/// <summary>
		/// Draws background, text, the next-page arrow and then the images, so images end up on
		/// top. The arrow appears only while pages remain and shifts left by 0, 1, 2, 3, 2, 1
		/// pixels as tick % 32 passes 4, 8, 12, 24 and 28.
		/// </summary>
		public override void draw(Rectangle viewport, SpriteBatch batch)
		{
			// The border is nine-sliced from graphset as a 3×3 grid of graphsize cells: corners
			// are drawn at native size and edges are stretched. The centre cell is unused; the
			// inside is filled with the shared pixel texture tinted backgroundcolor.
			if (hasbackground)
			{
				// Background
				// Gray inside
				batch.Draw(pixel, new Rectangle(InnerBounds.Left, InnerBounds.Top, InnerSize.X, InnerSize.Y), backgroundcolor);
				// Top
				batch.Draw(graphset, new Rectangle(Bounds.Left, Bounds.Top, graphsize.X, graphsize.Y), new Rectangle(0, 0, graphsize.X, graphsize.Y), Color.White); // Top left
				batch.Draw(graphset, new Rectangle(Bounds.Left + graphsize.X, Bounds.Top, OuterSize.X - graphsize.X * 2, graphsize.Y), new Rectangle(graphsize.X, 0, graphsize.X, graphsize.Y), Color.White); // Top center
				batch.Draw(graphset, new Rectangle(Bounds.Right - graphsize.X, Bounds.Top, graphsize.X, graphsize.Y), new Rectangle(graphsize.X * 2, 0, graphsize.X, graphsize.Y), Color.White); // Top right
				// Mid
				batch.Draw(graphset, new Rectangle(Bounds.Left, Bounds.Top + graphsize.Y, graphsize.X, OuterSize.Y - graphsize.Y * 2), new Rectangle(0, graphsize.Y, graphsize.X, graphsize.Y), Color.White); // Mid left
				batch.Draw(graphset, new Rectangle(Bounds.Right - graphsize.X, Bounds.Top + graphsize.Y, graphsize.X, OuterSize.Y - graphsize.Y * 2), new Rectangle(graphsize.X * 2, graphsize.Y, graphsize.X, graphsize.Y), Color.White); // Mid right
				// Bottom
				batch.Draw(graphset, new Rectangle(Bounds.Left, Bounds.Bottom - graphsize.Y, graphsize.X, graphsize.Y), new Rectangle(0, graphsize.Y * 2, graphsize.X, graphsize.Y), Color.White); // Bottom left
				batch.Draw(graphset, new Rectangle(Bounds.Left + graphsize.X, Bounds.Bottom - graphsize.Y, OuterSize.X - graphsize.X * 2, graphsize.Y), new Rectangle(graphsize.X, graphsize.Y * 2, graphsize.X, graphsize.Y), Color.White); // Bottom center
				batch.Draw(graphset, new Rectangle(Bounds.Right - graphsize.X, Bounds.Bottom - graphsize.Y, graphsize.X, graphsize.Y), new Rectangle(graphsize.X * 2, graphsize.Y * 2, graphsize.X, graphsize.Y), Color.White); // Bottom right
			}
			// Text
			switch (justification)
			{
				case Justification.Left:
					for (int i = 0; i < CurrentPage.CurrentLines.Length; i++)
						batch.DrawString(font, CurrentPage.CurrentLines[i], new Vector2(InnerBounds.Left, pos.Y + paddingtl.Y + i * (font.LineSpacing + 1)), fontcolor);
					break;
				case Justification.Centered:
					for (int i = 0; i < CurrentPage.CurrentLines.Length; i++)
					{
						int offset = InnerBounds.Width / 2 - (int)font.MeasureString(CurrentPage.CurrentLines[i]).X / 2;
						batch.DrawString(font, CurrentPage.CurrentLines[i], new Vector2(InnerBounds.Left + offset, pos.Y + paddingtl.Y + i * (font.LineSpacing + 1)), fontcolor);
					}
					break;
				case Justification.Right:
					for (int i = 0; i < CurrentPage.CurrentLines.Length; i++)
						batch.DrawString(font, CurrentPage.CurrentLines[i], new Vector2(InnerBounds.Right - (int)font.MeasureString(CurrentPage.CurrentLines[i]).X, pos.Y + paddingtl.Y + i * (font.LineSpacing + 1)), fontcolor);
					break;
			}
			// Indicator of can continue
			if (curpage < pages.Length - 1)
				batch.DrawString(DialogHandler.SmallFont, DialogHandler.RIGHT, new Vector2(InnerBounds.Right - 7 - (tick % 32 < 4 ? 0 : tick % 32 < 8 ? 1 : tick % 32 < 12 ? 2 : tick % 32 < 24 ? 3 : tick % 32 < 28 ? 2 : 1), InnerBounds.Bottom - 11), TheGame.DARKER);

			foreach (Image i in dialogimages)
				i.draw(viewport, batch);
		}
	}
}
