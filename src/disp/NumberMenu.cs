/*
 * Vertical menu in which each item carries a number that Left and Right raise or lower. Three
 * modes share the fields. globalcount keeps one shared count clamped to minvalue..maxvalue.
 * requirecompletion treats count as a pool of points spent into per-item change offsets, with each
 * values[i]+change[i] kept in range. Otherwise each change[i] moves between minvalue and
 * values[i], and the sum of all changes is capped at maxvalue. ChangeSelect routes input to
 * ChangePoints or to selection, Proceed confirms and runs actions, and draw renders the figures
 * for the active mode.
 */
using System;

namespace Pizzarian.disp
{
	#region NumberMenu
	
	internal class NumberMenu:Menu
	{
		protected int[] values;
		/// <summary>
		/// Per-item offsets added to values; same length as values, zero at the start unless a
		/// constructor prefills them.
		/// </summary>
		protected int[] change;
		/// <summary>
		/// The shared value in globalcount mode, the points left to distribute in requirecompletion
		/// mode (-1 makes values wrap instead of being limited), and the cap on summed changes
		/// otherwise.
		/// </summary>
		protected int count;
		protected int minvalue;
		protected int maxvalue;
		protected bool globalcount;
		/// <summary>
		/// Run after the selected item's own actions; only the constructors taking a single action
		/// string set it.
		/// </summary>
		MenuItem finalaction;
		bool requirecompletion;
		
		string valuesymbol="$";
		
		public NumberMenu(string[] i,int[] v,string[] a,int tc,int min,int max,Microsoft.Xna.Framework.Point p,Microsoft.Xna.Framework.Point o):base(i,a,Layout.Vertical,p,o)
		{
			values=v;
			change=new int[values.Length];
			count=tc;
			minvalue=min;
			maxvalue=max;
			globalcount=false;
			finalaction=null;
			requirecompletion=true;
			
			//VisualSettings
			SetMenuPadding(new Microsoft.Xna.Framework.Point(DEFAULTPADDINGX*2,DEFAULTPADDINGY));
			SetCursor(Pizzarian.util.Loader.LoadTexture("NumberCursor"),new Microsoft.Xna.Framework.Point(32,8),false,false);
			SetSelect(0);
		}
		public NumberMenu(string[] i,int[] v,string[] a,bool gc,int min,int max,Microsoft.Xna.Framework.Point p,Microsoft.Xna.Framework.Point o):base(i,a,Layout.Vertical,p,o)
		{
			values=v;
			change=new int[values.Length];
			// Shared mode starts at the minimum; otherwise count is set to max and used as the cap
			// when change is prefilled below.
			count=gc?min:max;
			minvalue=min;
			maxvalue=max;
			globalcount=gc;
			finalaction=null;
			requirecompletion=false;
			if(!globalcount)
			{
				int total=0;
				for(int j=0;j<change.Length;j++)
				{
					total+=values[j];
					// Prefills change in item order until the running sum reaches count, never
					// going below min. With values {3,4,5,2}, max 8 and min 0, running totals 3,
					// 7, 12 and 14 give changes 3, 4, 5-4=1 and 2-6 clamped to 0, which sum to 8.
					change[j]=Math.Max(min,total<=count?values[j]:values[j]-(total-count));
				}
			}
			
			//VisualSettings
			SetMenuPadding(new Microsoft.Xna.Framework.Point(DEFAULTPADDINGX*2,DEFAULTPADDINGY));
			SetCursor(Pizzarian.util.Loader.LoadTexture("NumberCursor"),new Microsoft.Xna.Framework.Point(32,8),false,false);
			SetSelect(0);
		}
		public NumberMenu(string[] i,int[] v,string[] a,string[] d,Microsoft.Xna.Framework.Rectangle ds,int tc,int min,int max,Microsoft.Xna.Framework.Point p,Microsoft.Xna.Framework.Point o):base(i,a,d,ds,Layout.Vertical,p,o)
		{
			values=v;
			change=new int[values.Length];
			count=tc;
			minvalue=min;
			maxvalue=max;
			globalcount=false;
			finalaction=null;
			requirecompletion=true;
			
			//VisualSettings
			SetMenuPadding(new Microsoft.Xna.Framework.Point(DEFAULTPADDINGX*2,DEFAULTPADDINGY));
			SetCursor(Pizzarian.util.Loader.LoadTexture("NumberCursor"),new Microsoft.Xna.Framework.Point(32,8),false,false);
			SetSelect(0);
		}
		public NumberMenu(string[] i,int[] v,string[] a,string[] d,Microsoft.Xna.Framework.Rectangle ds,bool gc,int min,int max,Microsoft.Xna.Framework.Point p,Microsoft.Xna.Framework.Point o):base(i,a,d,ds,Layout.Vertical,p,o)
		{
			values=v;
			change=new int[values.Length];
			count=gc?min:max;
			minvalue=min;
			maxvalue=max;
			globalcount=gc;
			finalaction=null;
			requirecompletion=false;
			if(!globalcount)
			{
				int total=0;
				for(int j=0;j<change.Length;j++)
				{
					total+=values[j];
					change[j]=Math.Max(min,total<=count?values[j]:values[j]-(total-count));
				}
			}
			
			//VisualSettings
			SetMenuPadding(new Microsoft.Xna.Framework.Point(DEFAULTPADDINGX*2,DEFAULTPADDINGY));
			SetCursor(Pizzarian.util.Loader.LoadTexture("NumberCursor"),new Microsoft.Xna.Framework.Point(32,8),false,false);
			SetSelect(0);
		}
		
		/// <summary>
		/// Every menu item gets an empty action array; the single fa action is wrapped in
		/// finalaction instead.
		/// </summary>
		public NumberMenu(string[] i,int[] v,string fa,int tc,int min,int max,Microsoft.Xna.Framework.Point p,Microsoft.Xna.Framework.Point o):base(i,new string[i.Length],Layout.Vertical,p,o)
		{
			values=v;
			change=new int[values.Length];
			count=tc;
			minvalue=min;
			maxvalue=max;
			globalcount=false;
			finalaction=new MenuItem(this,Microsoft.Xna.Framework.Point.Zero,fa,"");
			requirecompletion=true;
			
			//VisualSettings
			SetMenuPadding(new Microsoft.Xna.Framework.Point(DEFAULTPADDINGX*2,DEFAULTPADDINGY));
			SetCursor(Pizzarian.util.Loader.LoadTexture("NumberCursor"),new Microsoft.Xna.Framework.Point(32,8),false,false);
			SetSelect(0);
		}
		public NumberMenu(string[] i,int[] v,string fa,bool gc,int min,int max,Microsoft.Xna.Framework.Point p,Microsoft.Xna.Framework.Point o):base(i,new string[i.Length],Layout.Vertical,p,o)
		{
			values=v;
			change=new int[values.Length];
			count=gc?min:max;
			minvalue=min;
			maxvalue=max;
			globalcount=gc;
			finalaction=new MenuItem(this,Microsoft.Xna.Framework.Point.Zero,fa,"");
			requirecompletion=false;
			if(!globalcount)
			{
				int total=0;
				for(int j=0;j<change.Length;j++)
				{
					total+=values[j];
					change[j]=Math.Max(min,total<=count?values[j]:values[j]-(total-count));
				}
			}
			
			//VisualSettings
			SetMenuPadding(new Microsoft.Xna.Framework.Point(DEFAULTPADDINGX*2,DEFAULTPADDINGY));
			SetCursor(Pizzarian.util.Loader.LoadTexture("NumberCursor"),new Microsoft.Xna.Framework.Point(32,8),false,false);
			SetSelect(0);
		}
		public NumberMenu(string[] i,int[] v,string fa,string[] d,Microsoft.Xna.Framework.Rectangle ds,bool gc,int min,int max,Microsoft.Xna.Framework.Point p,Microsoft.Xna.Framework.Point o):base(i,new string[i.Length],d,ds,Layout.Vertical,p,o)
		{
			values=v;
			change=new int[values.Length];
			count=gc?min:max;
			minvalue=min;
			maxvalue=max;
			globalcount=gc;
			finalaction=new MenuItem(this,Microsoft.Xna.Framework.Point.Zero,fa,"");
			requirecompletion=false;
			if(!globalcount)
			{
				int total=0;
				for(int j=0;j<change.Length;j++)
				{
					total+=values[j];
					change[j]=Math.Max(min,total<=count?values[j]:values[j]-(total-count));
				}
			}
			
			//VisualSettings
			SetMenuPadding(new Microsoft.Xna.Framework.Point(DEFAULTPADDINGX*2,DEFAULTPADDINGY));
			SetCursor(Pizzarian.util.Loader.LoadTexture("NumberCursor"),new Microsoft.Xna.Framework.Point(32,8),false,false);
			SetSelect(0);
		}
		
		public bool RequireCompletion{get{return requirecompletion;}set{requirecompletion=value;}}
		public int CurrentCount{get{return count;}}
		public int[] Values{get{return values;}}
		public int[] Changes{get{return change;}}
		public int SelectedValue{get{return values[selected];}}
		public int GetValue(int i){return values[i];}
		public void SetValueSymbol(string vs){valuesymbol=vs;}
		
		public bool Proceed()
		{
			// Confirmation is blocked with a notice while points remain undistributed, and false
			// keeps the menu open.
			if(requirecompletion && count>0)
			{
				util.DialogHandler.OpenDialogWithMenu("Please distribute all points.",new string[]{"OK"},new string[]{"c:0"},Location.BottomMiddle,Layout.Horizontal);
				return false;
			}
			else if(!items[selected].Disabled)
			{
				util.MediaHandler.SoundPlay("Accept");
				// complete is set before the item's actions run, and finalaction runs after them.
				complete=true;
				items[selected].ExecuteActions();
				if(finalaction!=null) finalaction.ExecuteActions();
			}
			else if(!globalcount && !requirecompletion)
			{
				// A disabled item in per-item mode still confirms, but through finalaction alone,
				// with no sound and without setting complete.
				if(finalaction!=null) finalaction.ExecuteActions();
			}
			else
			{
				// Otherwise a disabled item is refused with the deny sound.
				util.MediaHandler.SoundPlay("Deny");
				return false;
			}
			return true;
		}
		public bool ChangeSelect(Direction d)
		{
			// Left and Right always return here as point changes, so only Up and Down move the
			// selection. The Select sound plays only when the selection actually moves.
			if(d==Direction.Left) return ChangePoints(-1);
			else if(d==Direction.Right) return ChangePoints(1);
			else if((d==Direction.Up || d==Direction.Left) && selected>0) SetSelect(selected-1);
			else if((d==Direction.Down || d==Direction.Right) && selected<items.Length-1) SetSelect(selected+1);
			else return false;
			util.MediaHandler.SoundPlay("Select");
			return true;
		}
		public bool ChangePoints(int c)
		{
			if(globalcount)
			{
				int t=count+c;
				// Clamps the shared count: with min 0 and max 10, count 10 plus 1 stays 10.
				count=(t<minvalue?minvalue:(t>maxvalue?maxvalue:t));
			}
			else if(requirecompletion)
			{
				// Increases are refused when no points are left; decreases still pass and return a
				// point to the pool.
				if((c>0 && count==0))
				{
					return false;
				}
				else
				{
					int n=values[selected]+change[selected];
					int a=n+c;
					// With a finite pool, any step that would push values+change outside
					// minvalue..maxvalue is refused.
					if(count>=0) if(((c<0 && a<minvalue) || (c>0 && a>maxvalue))) return false;
					// With count -1 the value wraps instead. For values 0, change 9, min 0 and max
					// 9, Right gives a=10 and change becomes 0+(10-9-1)=0. From change 0, Left
					// gives a=-1 and change becomes 9-(0+1-1)=9.
					if(count==-1 && c>0 && a>maxvalue) change[selected]=minvalue+(a-maxvalue-1);
					else if(count==-1 && c<0 && a<minvalue) change[selected]=maxvalue-(minvalue-a-1);
					else change[selected]+=c;
					// Spending a point lowers the pool, and taking one back raises it.
					if(count>=0) count-=c;
				}
			}
			else
			{
				if(items[selected].Disabled) return false;
				// x is the proposed offset, and total is the sum of all offsets with x in place of
				// the selected one.
				int x=change[selected]+c,total=0;
				for(int i=0;i<change.Length;i++) total+=i==selected?x:change[i];
				// Refused when the summed offsets would pass maxvalue, when raising past the
				// item's own value, or when lowering below minvalue.
				if(total>maxvalue || (c>0 && x>values[selected]) || (c<0 && x<minvalue)) return false;
				else change[selected]+=c;
			}
			util.MediaHandler.SoundPlay("Select");
			return true;
		}
		
		public override void draw(Microsoft.Xna.Framework.Rectangle viewport,Microsoft.Xna.Framework.Graphics.SpriteBatch batch)
		{
			base.draw(viewport,batch);
			if(globalcount || requirecompletion)
			{
				// PadLeft shows 7 as "07"; values of 100 or more shift 5 pixels left to make room
				// for the third digit.
				batch.DrawString(Pizzarian.util.DialogHandler.Font,count.ToString().PadLeft(2,'0'),new Microsoft.Xna.Framework.Vector2(cursorpos.X+InnerBounds.Left+11-itemoffset.X-(count>=100?5:0),cursorpos.Y+InnerBounds.Top-1-itemoffset.Y),Microsoft.Xna.Framework.Color.White);
				Microsoft.Xna.Framework.Point p=new Microsoft.Xna.Framework.Point(InnerBounds.Right,InnerBounds.Top);
				// minitem..maxitem is the visible window; the break stops a window that reaches
				// past the last item.
				for(int i=minitem;i<=maxitem;i++)
				{
					if(i>=items.Length) break;
					// Each row shows valuesymbol followed by (values+change) multiplied by count,
					// right-aligned to the inner bounds.
					string s=valuesymbol+((values[i]+change[i])*count);
					batch.DrawString(items[i].Disabled?Pizzarian.util.DialogHandler.DisabledFont:Pizzarian.util.DialogHandler.Font,s,new Microsoft.Xna.Framework.Vector2(p.X-Pizzarian.util.DialogHandler.Font.MeasureString(s).X-itemoffset.X,items[i].Position.Y+p.Y-itemoffset.Y),items[i].Disabled?TheGame.LIGHT:Microsoft.Xna.Framework.Color.White);
				}
			}
			else
			{
				Microsoft.Xna.Framework.Point p=new Microsoft.Xna.Framework.Point(InnerBounds.Right,InnerBounds.Top);
				for(int i=minitem;i<=maxitem;i++)
				{
					if(i>=items.Length) break;
					// In per-item mode each row shows its own change in the cursor column and its
					// plain value on the right. Disabled rows use DisabledFont and TheGame.LIGHT.
					batch.DrawString(items[i].Disabled?Pizzarian.util.DialogHandler.DisabledFont:Pizzarian.util.DialogHandler.Font,change[i].ToString().PadLeft(2,'0'),new Microsoft.Xna.Framework.Vector2(cursorpos.X+InnerBounds.Left+11-itemoffset.X-(change[i]>=100?5:0),items[i].Position.Y+p.Y),items[i].Disabled?TheGame.LIGHT:Microsoft.Xna.Framework.Color.White);
					string s=valuesymbol+values[i];
					batch.DrawString(items[i].Disabled?Pizzarian.util.DialogHandler.DisabledFont:Pizzarian.util.DialogHandler.Font,s,new Microsoft.Xna.Framework.Vector2(p.X-Pizzarian.util.DialogHandler.Font.MeasureString(s).X-itemoffset.X,items[i].Position.Y+p.Y-itemoffset.Y),items[i].Disabled?TheGame.LIGHT:Microsoft.Xna.Framework.Color.White);
				}
			}
		}
	}
	
	#endregion	// NumberMenu
}
