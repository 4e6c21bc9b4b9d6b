/*
 * Covers or uncovers the screen with a colored tile pattern, adding one tile per step. Every
 * 64/speed ticks, update advances frameout while transitioning out or framein while transitioning
 * in. draw stamps tiles for frames framein (or 0 when going out) through frameout, at positions
 * from GetFramePosition. GetFramePosition also ends an outgoing transition once the style's
 * pattern passes the screen, after which draw fills the whole viewport. An incoming transition
 * ends when framein catches up with frameout.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pizzarian.disp
{
	#region Transition
	
	internal class Transition:Displayable
	{
		public enum TransitionStyle{Instant,Swipe,Checker,SpiralIn,SpiralOut}
		
		TransitionStyle style;
		Color color;
		/// <summary>
		/// Must be between 1 and 64 so that the step 64/speed in update is nonzero; for example,
		/// speed 16 advances one frame every 4 ticks.
		/// </summary>
		int speed;
		
		bool transitioning;
		bool transout;
		
		int framein;
		int frameout;
		
		int tick;
		
		public Transition(TransitionStyle ts,Texture2D g,Color c,int gs,int s)
		{
			style=ts;
			graphset=g;
			color=c;
			graphsize=new Point(gs,gs);
			speed=s;
			tick=0;
		}
		
		public bool TransitionedOut{get{return !transitioning && transout;}}
		public bool IsTransitioning{get{return transitioning;}}
		
		public void TransitionOut()
		{
			if(!transitioning)
			{
				frameout=0;
				transout=true;
				// Instant never enters the transitioning state, so TransitionedOut is true at
				// once.
				transitioning=style!=TransitionStyle.Instant;
				tick=0;
			}
		}
		public void TransitionIn()
		{
			if(!transitioning)
			{
				framein=0;
				transout=false;
				transitioning=style!=TransitionStyle.Instant;
				tick=0;
			}
		}
		public void Skip()
		{
			// An incoming transition jumps framein to frameout. An outgoing one keeps generating
			// frames until GetFramePosition clears transitioning.
			if(transitioning && !transout) {framein=frameout;transitioning=false;}
			else if(transitioning && transout) while(transitioning) GetFramePosition(frameout++,TheGame.SCREENWIDTH,TheGame.SCREENHEIGHT);
		}
		
		Vector2 GetFramePosition(int f,int w,int h)
		{
			Vector2 pos=Vector2.Zero;
			switch(style)
			{
				#region Instant
				case TransitionStyle.Instant:
					transitioning=false;
					break;
				#endregion
				#region Swipe
				case TransitionStyle.Swipe:
					// h1 is the number of tiles per column. With h 100 and size 32, h1 is 4, so
					// frame 5 lands at column 1, row 1, which is (32,32).
					int h1=(int)Math.Ceiling((double)h/graphsize.Y);
					pos.X=(float)Math.Floor((double)f/h1)*graphsize.X;
					pos.Y=(f%h1)*graphsize.Y;
					if(transout && pos.X>w) transitioning=false;
					break;
				#endregion
				#region Checker
				case TransitionStyle.Checker:
					// The first fe frames fill every other cell row by row. The next fe frames
					// shift back up by the height rounded up to whole tiles and fill the cells
					// left over. The transition ends at frame 2*fe.
					int w1=(int)Math.Ceiling((double)w/graphsize.X/2.0);
					int fe=(int)Math.Ceiling(w1*Math.Ceiling((double)h/graphsize.Y));
					pos.X=((f%w1)*graphsize.X*2)+((f>=fe)?(((f/w1)%2==0)?(h%graphsize.Y>0?graphsize.X:0):(h%graphsize.Y>0?0:graphsize.X)):(((f/w1)%2==0)?0:graphsize.X));
					pos.Y=((f/w1)*graphsize.Y)-((f>=fe)?(h+((h%graphsize.Y>0)?graphsize.Y-h%graphsize.Y:0)):0);
					if(transout && f==fe*2) transitioning=false;
					break;
				#endregion
				#region Spiral Out
				case TransitionStyle.SpiralOut:
					// Starts one and a half tiles left of center and walks outward. Horizontal
					// legs are lim+2 tiles and vertical legs are lim tiles; lim grows and the
					// direction flips after each vertical leg, until the walk leaves past the
					// top-left.
					pos.X=w/2-(graphsize.X/2*3);
					pos.Y=h/2-(graphsize.Y/2);
					int lim=1;
					int cut=0;
					bool x=true;
					bool inv=true;
					for(int i=1;i<=f;i++)
					{
						pos.X+=(x?(inv?1:-1):0)*graphsize.X;
						pos.Y+=(x?0:(inv?1:-1))*graphsize.Y;
						if(++cut>=lim+(x?2:0))
						{
							cut=0;
							if(!x){lim++;inv=!inv;}
							x=!x;
						}
					}
					if(transout && pos.X<0 && pos.Y<0) transitioning=false;
					break;
				#endregion
			}
			return pos;
		}
		
		public override Displayable duplicate()
		{
			// Copies only the configuration; progress and tick start fresh.
			return new Transition(style,graphset,color,graphsize.X,speed);
		}
		
		public override void draw(Rectangle viewport,SpriteBatch batch)
		{
			// Each tile is the texture's first pixel, scaled to graphsize and tinted with color.
			if(transitioning) for(int i=transout?0:framein;i<=frameout;i++) batch.Draw(graphset,GetFramePosition(i,viewport.Width,viewport.Height),new Rectangle(0,0,1,1),color,0,Vector2.Zero,graphsize.X,SpriteEffects.None,0);
			else if(!transitioning && transout) batch.Draw(graphset,new Rectangle(0,0,viewport.Width,viewport.Height),color);
		}
		public override void update(double time)
		{
			if(transitioning && tick%(64/speed)==0)
			{
				if(transout) frameout++;
				else{framein++;if(framein==frameout) transitioning=false;}
			}
			tick++;
		}
	}
	
	#endregion	// Transition
}
