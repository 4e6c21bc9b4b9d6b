/*
 * Reveals multi-line dialog text one character at a time. The text is split on '\n' into per-line
 * char arrays, and a parallel display array holds what has been revealed so far. Each Next call
 * copies one more character from lines into display at the curline/curchar cursor, while Skip
 * copies everything at once. AppendLine and RemoveLine rebuild both arrays together so their
 * indexes stay aligned.
 */
using System;
using System.Text;

namespace Pizzarian.disp
{
	#region DialogPage
	
	internal class DialogPage
	{
		string fulltext;
		char[][] lines;
		int curline;
		int curchar;
		string[] display;
		bool printing;
		
		public DialogPage(string text)
		{
			fulltext=text;
			string[] s=text.Split('\n');
			lines=new char[s.Length][];
			display=new string[lines.Length];
			for(int i=0;i<s.Length;i++)
			{
				lines[i]=s[i].ToCharArray();
				display[i]="";
			}
			printing=false;
		}
		public bool IsPrinting{get{return printing;}}
		public int LineCount{get{return lines.Length;}}
		public Microsoft.Xna.Framework.Vector2 TextSize{get{return util.DialogHandler.Font.MeasureString(CurrentText);}}
		public string CurrentText
		{
			get
			{
				StringBuilder s = new StringBuilder();
				// AppendLine ends every line, the last one included, with a newline, so TextSize
				// measures a trailing empty line too.
				foreach (string st in display) s.AppendLine(st);
				return s.ToString();
			}
		}
		public string[] CurrentLines{get{return display;}}
		public string FullText{get{return fulltext;}}
		public void AppendLine(string t)
		{
			fulltext+=t;
			string[] d=new string[lines.Length+1];
			char[][] l=new char[lines.Length+1][];
			for(int i=0;i<display.Length;i++)
			{
				d[i]=display[i];
				l[i]=lines[i];
			}
			d[display.Length]="";
			l[lines.Length]=t.ToCharArray();
			// When not printing, the cursor jumps to the new line's index (the old length), so
			// only the appended text types out; while printing, the cursor keeps its place.
			curline=IsPrinting?curline:lines.Length;
			curchar=IsPrinting?curchar:0;
			display=d;
			lines=l;
			Print();
		}
		public void RemoveLine()
		{
			string[] d=new string[lines.Length-1];
			char[][] l=new char[lines.Length-1][];
			// Drops the first line and its newline from fulltext; Math.Min keeps the cut inside
			// the string when no newline follows the line.
			fulltext=fulltext.Substring(Math.Min(lines[0].Length+1,fulltext.Length));
			for(int i=1;i<display.Length;i++)
			{
				d[i-1]=display[i];
				l[i-1]=lines[i];
			}
			// -1 makes the next Next call stop instead of revealing anything.
			curline=IsPrinting?curline-1:-1;
			display=d;
			lines=l;
		}
		public string GetLines(int start,int end)
		{
			end=end>display.Length-1?display.Length-1:end;
			start=start>end?end:start;
			string s="";
			for(int i=start;i<=end;i++) s+=display[i] + '\n';
			return s;
		}
		public void Print()
		{
			printing=true;
		}
		public void Stop()
		{
			printing=false;
		}
		public void Next()
		{
			while(curline>=0&&curline<lines.Length&&curchar>=lines[curline].Length){curline++;curchar=0;}
			// A (char)127 in the text halts printing at that point, leaving the rest hidden until
			// Skip.
			if(curline<0||curline>=lines.Length||lines[curline][curchar]==(char)127) Stop();
			else display[curline]+=lines[curline][curchar++];
		}
		public void Skip()
		{
			for(int i=0;i<lines.Length;i++) display[i]=new string(lines[i]);
			curline=lines.Length;
			Stop();
		}
	}
	#endregion	// DialogPage
}
