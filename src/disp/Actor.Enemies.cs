/*
 * Per-tick behaviour routines for enemy actors: police that chase and push the player, two kinds
 * of delivery competitors that hunt "Delivery" actors, and multi-part enemy forms including a
 * final boss. Each routine reads and writes slots of the shared values array, using several slots
 * as small state machines, countdowns and flags, and steers only through Force or direct position
 * changes. They run once per tick and branch on the tick counter, so steps keyed to tick 0 set
 * things up before later ticks rely on it. Enemy forms keep the UIDs of their child actors in
 * consecutive value slots and poll those children through parent.GetActor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pizzarian.util;

namespace Pizzarian.disp
{
	internal partial class Actor : Displayable
	{
		/// <summary>
		/// Police chase the player while far from the destination: they fire a pushing weapon from
		/// behind, slow down when overlapping, and change lanes to get behind, until they touch the
		/// player's rear and the mission is pulled over.
		/// </summary>
		private void Police()
		{
			// The shield is raised only on the first tick; shieldtime is refreshed at the end of
			// every tick so it never runs out while this routine runs.
			if(tick == 0)
			{
				ShieldOn();
			}
			// make the Police drive after Dex vertically constrained
			int factor;
			float ograv;
			float reqgrav;
			
			// this effectively sets the Police to remain at whatever speed they
			// need to get to the target
			// keeps them more or less on top of each other but never past
			if(values[VAL_FINALDELIVERY] == 0 && parent.CurrentMission.DistanceToDestination > 128)
			{
				// big check to determine if actor is really close to your rear
				if(parent.Player.Worldprint.Left > Worldprint.Center.X
					&& parent.Player.Worldprint.Left < Worldprint.Right + 8
					&& parent.Player.Worldprint.Bottom > Worldprint.Top - 8
					&& parent.Player.Worldprint.Top < Worldprint.Bottom + 8)
				{
					// Pull-over puts the actor into final-delivery mode with direction 0, so the
					// horizontal force below becomes zero and only the vertical term reqgrav * 1
					// applies.
					parent.CurrentMission.PullOver();
					values[VAL_FINALDELIVERY] = 1;
					values[VAL_LANECHANGE] = 1;
					values[VAL_DIRECTION] = 0;
				}

				// VAL_SPARKLERINUSE is a 64-tick firing countdown; 0 means idle and -1 means the
				// weapon was cancelled.
				if(values[VAL_SPARKLERINUSE] > 0)// if firing weapon
				{
					// factor sets how hard the beam pushes: 5 - factor gives 2 px per tick in
					// MindlessFun, 3 in Fun, 4 otherwise.
					factor = TheGame.Mode == TheGame.GameMode.MindlessFun ? 3 :
						TheGame.Mode == TheGame.GameMode.Fun ? 2 : 1;
					if(parent.Player.Worldprint.Intersects(new Rectangle(Worldprint.Right, Worldprint.Center.Y - 16,
						TheGame.SCREENWIDTH, 32)))
					{

						// The push starts later the farther the player is: with an 80 px gap, 64 -
						// 80/8 = 54, so the player is pushed only once the countdown is below 54,
						// i.e. after about 10 ticks of firing.
						if(values[VAL_SPARKLERINUSE] < 64 - (parent.Player.Worldprint.Left - Worldprint.Right) / 8)
						{
							parent.Player.Position = new Point(parent.Player.Position.X - (5 - factor), parent.Player.Position.Y);
						}
					}
					values[VAL_SPARKLERINUSE]--;
					// Counting down from 64, the sound plays at 32 only, because the 0 case is
					// taken by the branch that removes both effects.
					if(values[VAL_SPARKLERINUSE] == 0)
					{
						RemoveEffect(values[VAL_WEAPONEFFECT]);
						RemoveEffect(values[VAL_WEAPONEFFECT2]);
					}
					else if(values[VAL_SPARKLERINUSE] % 32 == 0)
					{
						MediaHandler.SoundPlay("Charging");
					}
				}
				else if(parent.CurrentMission.DistanceToDestination > 256)
				{
					// initiate cool thing
					if(values[VAL_LCREQUEST] == 0
						&& Worldprint.Right < parent.Player.Worldprint.Left - 8
						&& Worldprint.Top - 8 <= parent.Player.Worldprint.Top
						&& Worldprint.Bottom + 8 >= parent.Player.Worldprint.Bottom)
					{
						values[VAL_LANECHANGE] = 0;
						// If something blocks the line of fire, a lane-change request is raised
						// instead, which the lane-change branch below picks up on a later tick.
						if(parent.CheckCollisions(UID, Worldprint.Right + 1, Worldprint.Top,
							Worldprint.Right + 1 - (parent.Player.Worldprint.Left - 1), Worldprint.Height))
						{
							values[VAL_LCREQUEST] = 1;
						}
						else
						{
							Pixelwork pw = DataStore.GetPixelwork(17);
							Pixelwork pw2 = DataStore.GetPixelwork(18);
							pw.SetAngle(-1.5707964f);
							pw2.SetAngle(-1.5707964f);
							values[VAL_WEAPONEFFECT] = AddEffect(pw, Point.Zero);
							values[VAL_WEAPONEFFECT2] = AddEffect(pw2, Point.Zero);
							// Arms the 64-tick countdown handled in the firing branch above; the
							// two effect ids are kept so both can be removed when it ends.
							values[VAL_SPARKLERINUSE] = 64;
						}
					}
					else if(Worldprint.Right > parent.Player.Worldprint.Left - 8 && values[VAL_SLOWDOWN] < 128)
					{
						if(Worldprint.Right - parent.Player.Worldprint.Left > 32)
						{
							values[VAL_SLOWDOWN] += 4;
						}
						else
						{
							values[VAL_SLOWDOWN] += 2;
						}
					}
					else if(values[VAL_LANECHANGE] == 0)// not already trying to dodge
					{
						// A pending request or being lower than the player tries -1 first, then
						// +1, each only if a lane-height area on that side is free; if neither is
						// free, the police slow down by 1 instead.
						if((values[VAL_LCREQUEST] == 1
							|| Worldprint.Top - 8 > parent.Player.Worldprint.Top)
							&& !parent.CheckCollisions(UID, Worldprint.Left - 8,
							   Worldprint.Top - TheGame.SCREENHEIGHT/6, 48, TheGame.SCREENHEIGHT/6))
						{
							values[VAL_LANECHANGE] = -1;
						}
						else if((values[VAL_LCREQUEST] == 1
							|| Worldprint.Bottom + 8 < parent.Player.Worldprint.Bottom)
							&& !parent.CheckCollisions(UID, Worldprint.Left - 8, Worldprint.Bottom,
								48, TheGame.SCREENHEIGHT/6))
						{
							values[VAL_LANECHANGE] = 1;
						}
						else
						{
							values[VAL_SLOWDOWN]++;
						}
						// The request is cleared whatever lane change was chosen, so a blocked
						// shot causes at most one dodge attempt.
						values[VAL_LCREQUEST] = 0;
					}
					else
					{
						// A lane change ends once the police are a full lane height past the
						// player's top edge in the direction of travel.
						if(values[VAL_LANECHANGE] == 1
							&& Worldprint.Top - TheGame.SCREENHEIGHT/6 >= parent.Player.Worldprint.Top)
						{
							values[VAL_LANECHANGE] = 0;
						}
						else if(values[VAL_LANECHANGE] == -1
							&& Worldprint.Top + TheGame.SCREENHEIGHT/6 <= parent.Player.Worldprint.Top)
						{
							values[VAL_LANECHANGE] = 0;
						}
					}
				}
				
			}
			else
			{
				// Setting -1 makes this cleanup run only once, since later ticks fail the >= 0
				// test.
				if(values[VAL_SPARKLERINUSE] >= 0)
				{
					values[VAL_SPARKLERINUSE] = -1;
					RemoveEffect(values[VAL_WEAPONEFFECT]);
					RemoveEffect(values[VAL_WEAPONEFFECT2]);
				}
			}
			if(values[VAL_SLOWDOWN] > 0)
			{
				// Slowdown decays by 2 per tick only while the police are clearly behind the
				// player, so they drop back and then speed up again.
				if(Worldprint.Right < parent.Player.Worldprint.Left - 8)
				{
					values[VAL_SLOWDOWN] -= 2;
				}
			}
			// ograv is the part of acceleration left after slowdown and reqgrav is the part the
			// stored speed needs; their difference, scaled by direction, drives the horizontal
			// force.
			ograv = (vehicle.Acceleration - values[VAL_SLOWDOWN]) / vehicle.Acceleration;
			reqgrav = values[VAL_SPEED] / vehicle.Acceleration;
			Force((ograv - reqgrav)*values[VAL_DIRECTION],
				values[VAL_FINALDELIVERY] == 1? reqgrav * values[VAL_LANECHANGE] : values[VAL_LANECHANGE]);
			shieldtime = 32;
		}

		/// <summary>
		/// Steers a lane-bound actor around obstacles ahead by starting a one-lane move toward a
		/// target Y, or by building slowdown when both neighbouring lanes are blocked; otherwise
		/// slowdown decays.
		/// </summary>
		private void AvoidObstacles()
		{
			int xd;
			int height = TheGame.SCREENHEIGHT/6;
			// Lanes are SCREENHEIGHT/6 tall; with a lane height of 40, a center Y of 95 gives lane
			// floor(95/40) = 2.
			int curlane = (int)Math.Floor(1.0*Worldprint.Center.Y/height);
			int perpcenter = Worldprint.Center.Y;
			// A lane move ends when Y reaches or passes the target: the position snaps to it and
			// the target slot is reset.
			if(values[VAL_LANECHANGE] > 0 && Position.Y >= values[VAL_TARGETPOS]
				|| values[VAL_LANECHANGE] < 0 && Position.Y <= values[VAL_TARGETPOS])
			{
				values[VAL_LANECHANGE] = 0;
				Position = new Point(Position.X, values[VAL_TARGETPOS]);
				values[VAL_TARGETPOS] = 0;
			}
			// The probe ahead is Acceleration pixels long, starting at the right edge when moving
			// right or ending at the left edge otherwise.
			int midpoint = values[VAL_DIRECTION] > 0 ? Worldprint.Right : Worldprint.Left - (int)Acceleration;
			
			int length = (int)Acceleration;
			if(values[VAL_LCREQUEST] != 0
				|| parent.CheckCollisions(UID, midpoint, Worldprint.Center.Y - 8, length, 16))
			{
				if(values[VAL_LANECHANGE] == 0)
				{
					// xd widens the side checks backwards in inverse proportion to Acceleration,
					// e.g. 2400/60 = 40 px.
					xd = (int)(2400/Acceleration);
					// The +1 move is considered only when moving right, not in the top lane, with
					// no negative request, and when the -height side is blocked or the actor is in
					// lane 1; every other case moves by -height.
					if(values[VAL_LCREQUEST] >= 0 && values[VAL_DIRECTION] > 0
						&& curlane > 0 && (parent.CheckCollisions(UID, Worldprint.Left - xd,
						perpcenter - height, (int)Acceleration + xd, height) || curlane == 1))
					{
						if(parent.CheckCollisions(UID, Worldprint.Left - xd, perpcenter,
							(int)Acceleration + xd, height))
						{
							// With both sides blocked, slowdown grows only if nothing is directly
							// behind, and only every fourth tick while slowdown is already
							// nonzero; it grows by 2 if the obstacle is within half the probe
							// length and by 1 otherwise.
							if(!parent.CheckCollisions(UID, Worldprint.Left - 32,
								Worldprint.Center.Y - 8,
								32, 16) && (values[VAL_SLOWDOWN] == 0 || tick % 4 == 0))
							{
								if(parent.CheckCollisions(UID, midpoint, Worldprint.Center.Y - 8,
								length/2, 16))
								{
									values[VAL_SLOWDOWN] += 2;
								}
								else
								{
									values[VAL_SLOWDOWN]++;
								}
								values[VAL_LANECHANGE] = 0;
								values[VAL_LCREQUEST] = 0;
							}
						}
						else
						{
							values[VAL_LANECHANGE] = 1;
							values[VAL_TARGETPOS] = Position.Y + height;
							values[VAL_LCREQUEST] = 0;
						}
					}
					else
					{
						values[VAL_LANECHANGE] = -1;
						values[VAL_TARGETPOS] = Position.Y - height;
						values[VAL_LCREQUEST] = 0;
					}
				}
				// The request is always consumed, and the early return skips the slowdown decay
				// while an obstacle is ahead.
				values[VAL_LCREQUEST] = 0;
				return;
			}
			if(values[VAL_SLOWDOWN] > 0)
			{
				// Decays by 4 down to zero, e.g. 6 becomes 2 and then 0.
				values[VAL_SLOWDOWN] = values[VAL_SLOWDOWN] > 3 ? values[VAL_SLOWDOWN] - 4 : 0;
			}
		}

		/// <summary>
		/// Delivery competitor that uses VAL_LANECHANGE as a state machine: 0 picks a target point,
		/// 1 moves there, 2 waits and throws items at a "Delivery" actor, spending VAL_PIZZAOVERLAY
		/// as ammunition.
		/// </summary>
		private void DeliveryCompetitor1()
		{
			if(vehicle.CurrentDurability <= 0)
			{
				// VAL_TARGETPOS acts as a once-only flag here, so experience is awarded a single
				// time while the wreck sinks off the screen.
				if(values[VAL_TARGETPOS] == 0)
				{
					parent.CurrentMission.EXPGained += 16;
					values[VAL_TARGETPOS] = 1;
				}
				pos.Y += 1;
				if(pos.Y > TheGame.SCREENHEIGHT + 16)
				{
					remove = true;
				}
				return;
			}
			// With no items left, the actor drifts toward the nearer side edge and is removed once
			// past -64 or SCREENWIDTH + 32.
			if(values[VAL_PIZZAOVERLAY] <= 0)
			{
				if(Footprint.X < -64 || Footprint.X > TheGame.SCREENWIDTH + 32)
				{
					remove = true;
				}
				if(Footprint.X < (TheGame.SCREENWIDTH)/ 2)
				{
					Force(-1, 0.5f);
					
				}
				else
				{
					Force(1, 0.5f);
				}
				return;
			}
			if(values[VAL_LANECHANGE] == 0)
			{
				bool foundit = false;
				// The search band starts half a screen above the viewport, 64 px lower than that,
				// and spans half a screen height; if several "Delivery" actors are found, the last
				// one in the list wins.
				List<Actor> actors = parent.GetActorsInArea(
					new Rectangle(Camera.Viewport.X, Camera.Viewport.Y - TheGame.SCREENHEIGHT/2 + 64,
						TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT/2));// restricted vertical range
				foreach (Actor actor in actors)
				{
					if(actor.Name == "Delivery")
					{
						values[VAL_FINALDELIVERY] = actor.UID;
						foundit = true;
						values[VAL_OFFSETX] = actor.Worldprint.X - 16;
						values[VAL_OFFSETY] = Randomize.GetInt(48, TheGame.SCREENHEIGHT - 40);
					}
				}
				if(!foundit)
				{
					values[VAL_OFFSETX] = Randomize.GetInt(8, TheGame.SCREENWIDTH - 40);
					values[VAL_OFFSETY] = Randomize.GetInt(32, TheGame.SCREENHEIGHT - 40);
					values[VAL_FINALDELIVERY] = -1;
				}
				values[VAL_LANECHANGE] = 1;
				return;
			}
			if(values[VAL_LANECHANGE] == 1)// positioning
			{
				float xd, yd;
				int xdif, ydif;
				xd = 0;
				yd = 0;
				// Moves in unit steps per axis until both offsets are within 4 px, then settles
				// and starts the targeting countdown.
				xdif = Footprint.X - values[VAL_OFFSETX];
				ydif = Footprint.Y - values[VAL_OFFSETY];
				if(Math.Abs(xdif) > 4)
				{
					xd = xdif < 0 ? 1 : -1;
				}
				if(Math.Abs(ydif) > 4)
				{
					yd = ydif < 0 ? 1 : -1;
				}
				if(xd != 0 || yd != 0)
				{
					Force(xd, yd);
					return;
				}
				tilt = Tilt.Center;
				values[VAL_LANECHANGE] = 2;
				// The wait is GetInt(8, 32), plus 32 more when a delivery target was found.
				values[VAL_LCREQUEST] = Randomize.GetInt(8, 32)
					+ (values[VAL_FINALDELIVERY] == -1 ? 0 : 32);
				return;
			}
			if(values[VAL_LANECHANGE] == 2)// targetting
			{
				// The countdown advances only every fourth tick, so a value of 2 returns to target
				// selection after about eight ticks.
				if(tick%4 == 0)
				{
					if((--values[VAL_LCREQUEST]) <= 0)
					{
						values[VAL_LANECHANGE] = 0;
						return;
					}
					if(values[VAL_FINALDELIVERY] >= 0)
					{
						Actor actor = parent.GetActor(values[VAL_FINALDELIVERY]);
						if(actor != null)
						{
							int xx, yy;
							xx = actor.Worldprint.X;
							yy = actor.Worldprint.Y;
							if(yy < Worldprint.Y)
							{
								// The item is thrown only when the target is above, less than 48
								// px up and within 32 px horizontally; the target is then dropped
								// and the wait is reset to 8.
								if(Worldprint.Y - yy < 48 && Math.Abs(Worldprint.X - xx) < 32)
								{
									// attack
									LaunchItem();
									values[VAL_FINALDELIVERY] = -1;
									values[VAL_PIZZAOVERLAY]--;
									values[VAL_LCREQUEST] = 8;
								}
							}
							else
							{
								// A target that is level or below, or that has gone, is dropped
								// with a short wait of 2 so a new one is chosen soon.
								values[VAL_FINALDELIVERY] = -1;
								values[VAL_LCREQUEST] = 2;
								return;
							}
						}
						else
						{
							values[VAL_FINALDELIVERY] = -1;
							values[VAL_LCREQUEST] = 2;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same delivery-competitor state machine as DeliveryCompetitor1, with double experience,
		/// shorter waits, shooting at the player, and a sideways dodge when the player shoots from
		/// below.
		/// </summary>
		private void DeliveryCompetitor2()
		{
			// enemy DC2
			if(vehicle.CurrentDurability <= 0)
			{
				if(values[VAL_TARGETPOS] == 0)
				{
					parent.CurrentMission.EXPGained += 32;
					values[VAL_TARGETPOS] = 1;
				}
				pos.Y += 1;
				if(pos.Y > TheGame.SCREENHEIGHT + 16)
				{
					remove = true;
				}
				return;
			}
			// This variant also leaves while its world Y is less than twice the screen height.
			if(values[VAL_PIZZAOVERLAY] <= 0 || Worldprint.Y < TheGame.SCREENHEIGHT*2)
			{
				if(Footprint.X < -64 || Footprint.X > TheGame.SCREENWIDTH + 32)
				{
					remove = true;
				}
				if(Footprint.X < (TheGame.SCREENWIDTH)/ 2)
				{
					Force(-1, 0.5f);
					
				}
				else
				{
					Force(1, 0.5f);
				}
				return;
			}
			// The trigger is pressed on phase 8 of each 16-tick cycle while the player is above
			// and within 32 px horizontally, and released on phase 15.
			if(tick % 16 == 8
				&& parent.Player.Worldprint.Y < Worldprint.Y
				&& Math.Abs(parent.Player.Worldprint.X - Worldprint.X) < 32)
			{
				TriggerDown();
			}
			else if(tick % 16 == 15)
			{
				TriggerUp();
			}
			if(values[VAL_LANECHANGE] == 0)
			{
				values[VAL_FINALDELIVERY] = -1;
				bool foundit = false;
				List<Actor> actors = parent.GetActorsInArea(
					new Rectangle(Camera.Viewport.X, Camera.Viewport.Y - TheGame.SCREENHEIGHT/2 + 64,
						TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT/2));// restricted vertical range
				foreach (Actor actor in actors)
				{
					if(actor.Name == "Delivery")
					{
						values[VAL_FINALDELIVERY] = actor.UID;
						foundit = true;
						values[VAL_OFFSETX] = actor.Worldprint.X - 16;
						values[VAL_OFFSETY] = Randomize.GetInt(48, TheGame.SCREENHEIGHT - 40);
					}
				}
				if(!foundit)
				{
					values[VAL_OFFSETX] = Randomize.GetInt(8, TheGame.SCREENWIDTH - 40);
					values[VAL_OFFSETY] = Randomize.GetInt(64, TheGame.SCREENHEIGHT - 40);
					values[VAL_FINALDELIVERY] = -1;
				}
				values[VAL_LANECHANGE] = 1;
				return;
			}
			if(values[VAL_LANECHANGE] == 1)// positioning
			{
				float xd, yd;
				int xdif, ydif;
				xd = 0;
				yd = 0;
				xdif = Footprint.X - values[VAL_OFFSETX];
				ydif = Footprint.Y - values[VAL_OFFSETY];
				if(Math.Abs(xdif) > 4)
				{
					xd = xdif < 0 ? 1 : -1;
				}
				if(Math.Abs(ydif) > 4)
				{
					yd = ydif < 0 ? 1 : -1;
				}
				if(xd != 0 || yd != 0)
				{
					Force(xd, yd);
					return;
				}
				tilt = Tilt.Center;
				values[VAL_LANECHANGE] = 2;
				values[VAL_LCREQUEST] = Randomize.GetInt(6, 24)
					+ (values[VAL_FINALDELIVERY] == -1 ? 0 : 24);
				return;
			}
			if(values[VAL_LANECHANGE] == 2)// targetting
			{
				if(tick%4 == 0)
				{
					if((--values[VAL_LCREQUEST]) <= 0)
					{
						values[VAL_LANECHANGE] = 0;
					}
					else if(values[VAL_FINALDELIVERY] >= 0)
					{
						Actor actor = parent.GetActor(values[VAL_FINALDELIVERY]);
						if(actor != null)
						{
							int xx, yy;
							xx = actor.Worldprint.X;
							yy = actor.Worldprint.Y;
							if(yy < Worldprint.Y)
							{
								if(Worldprint.Y - yy < 48 && Math.Abs(Worldprint.X - xx) < 32)
								{
									// attack
									LaunchItem();
									values[VAL_FINALDELIVERY] = -1;
									values[VAL_PIZZAOVERLAY]--;
									values[VAL_LCREQUEST] = 8;
								}
							}
							else
							{
								values[VAL_FINALDELIVERY] = -1;
								values[VAL_LCREQUEST] = 2;
							}
						}
						else
						{
							values[VAL_FINALDELIVERY] = -1;
							values[VAL_LCREQUEST] = 2;
						}
					}
				}
				// A dodge is started only in the targeting state: VAL_DIRECTION becomes -1 or +1
				// and VAL_ENEMYWEAPON becomes a 48-tick cooldown.
				if(values[VAL_ENEMYWEAPON] == 0
					&& parent.Player.IsShooting && parent.Player.Worldprint.Y > Worldprint.Y
					&& Math.Abs(parent.Player.Worldprint.Center.X - Worldprint.Center.X) < 32)
				{
					values[VAL_DIRECTION] = -1 + Randomize.GetInt(0, 1)*2;
					values[VAL_ENEMYWEAPON] = 48;
					return;
				}
				if(values[VAL_ENEMYWEAPON] > 0)
				{
					// Sideways force is applied while the counter is 48 down to 36, so for 13
					// ticks, and the tilt is reset when the counter reaches 0.
					if(values[VAL_ENEMYWEAPON] >= 36)
					{
						Force(values[VAL_DIRECTION]*2, 0);
					}
					if(--values[VAL_ENEMYWEAPON] == 0)
					{
						tilt = Tilt.Center;
					}
				}
			}
		}

		/// <summary>
		/// Multi-part enemy: VAL_WEAPONPOWER selects the form built on tick 0, VAL_ENEMYHP holds
		/// the number of child parts whose UIDs start at slot VAL_ENEMYWEAPON, and VAL_SLOWDOWN
		/// becomes a 128-tick exit countdown once the form is beaten or times out.
		/// </summary>
		private void Enemy()
		{
			// enemy form
			if(tick == 0)
			{
				if(values[VAL_WEAPONPOWER] < 2)
				{
					SetUpForm1();
				}
				else if(values[VAL_WEAPONPOWER] == 5)
				{
					SetUpForm3();
				}
				else
				{
					SetUpForm2();
				}
				return;
			}
			// Behaviour starts on tick 2, which leaves tick 1 without any action after the parts
			// were created.
			if(tick >= 2 && values[VAL_ENEMYHP] > 0)
			{
				// enemy 1
				if(values[VAL_WEAPONPOWER] < 2)
				{
					if(values[VAL_LANECHANGE] == 0)
					{
						// dodge
						if(values[VAL_LCREQUEST] == 0)
						{
							// A 64-tick vertical move begins: +1 near the top edge, -1 near the
							// bottom, otherwise random; afterwards -128 counts back up to 0 as a
							// pause before the next move.
							values[VAL_LANECHANGE] = 64;
							values[VAL_LCREQUEST] = Worldprint.Top < 64
								? 1 : Worldprint.Bottom > TheGame.SCREENHEIGHT - 64
								? -1 : Randomize.GetInt(-1, 1);
						}
						else
						{
							values[VAL_LANECHANGE] = -128;
						}
					}
					else if(values[VAL_LANECHANGE] > 0 && values[VAL_SPARKLERINUSE] == 0)
					{
						Force(0, values[VAL_LCREQUEST]*0.5f);
						values[VAL_LANECHANGE]--;
					}
					else if(values[VAL_LANECHANGE] < 0)
					{
						values[VAL_LANECHANGE]++;
						if(values[VAL_LANECHANGE] == 0)
						{
							values[VAL_LCREQUEST] = 0;
						}
					}
				}
				// final boss
				else if(values[VAL_WEAPONPOWER] == 5)
				{
					// The boss runs a 512-tick cycle: shields swap at phase 320 and swap back at
					// 0, pizzas may spawn after 352, the vacuum starts at 384, and the pull is
					// applied after 416.
					if(tick > 64 && tick%512 == 320)
					{
						if(parent.GetActor(values[VAL_BOMBINUSE]).GetValue(VAL_ENEMYHP) > 0)
						{
							// swap shields (make killable / enable them to shield)
							parent.GetActor(values[15]).SetValue(VAL_SHIELDINUSE, 0);
							parent.GetActor(values[16]).SetValue(VAL_SHIELDINUSE, 0);
							parent.GetActor(values[13]).SetValue(VAL_SHIELDINUSE, 1);
							parent.GetActor(values[14]).SetValue(VAL_SHIELDINUSE, 1);
							Actor actor = parent.GetActor(values[10]);
							if(actor.GetValue(VAL_ENEMYHP) == 0)
							{
								actor.SetValue(VAL_DIRECTION, 1);
							}
						}
					}
					else if(tick > 64 && tick%512 == 0)
					{
						if(parent.GetActor(values[VAL_BOMBINUSE]).GetValue(VAL_ENEMYHP) > 0)
						{
							// swap shields back (make killable / enable them to shield)
							parent.GetActor(values[15]).SetValue(VAL_SHIELDINUSE, 1);
							parent.GetActor(values[16]).SetValue(VAL_SHIELDINUSE, 1);
							parent.GetActor(values[13]).SetValue(VAL_SHIELDINUSE, 0);
							parent.GetActor(values[14]).SetValue(VAL_SHIELDINUSE, 0);
						}
						// deactivate star bombs
						Actor actor = parent.GetActor(values[10]);
						if(actor.GetValue(VAL_ENEMYHP) == 0)
						{
							actor.SetValue(VAL_DIRECTION, 0);
						}
						Actor actor2 = parent.GetActor(values[VAL_STARBOMBAINUSE]);
						actor2.SetValue(VAL_DIRECTION, 0);
						// turn off "vacuum"
						TheGame.BossVacuumOn = false;
					}
					else if(tick > 64 && tick%512 > 352)
					{
						// While the actor in slot 10 has no HP, each tick in this window has a
						// GetInt(0, 8) == 0 chance of spawning a pizza near the boss.
						if(parent.GetActor(values[10]).GetValue(VAL_ENEMYHP) == 0
							&& Randomize.GetInt(0, 8) == 0)
						{
							Actor actor = new Actor(-1, "Pizza", new Point(pos.X + Randomize.GetInt(66, 78), 28),
								false);
							actor.SetValue(VAL_BOMBINUSE, 1);
							actor.Load();
							parent.AddActor(actor);
						}
						if(parent.GetActor(values[VAL_BOMBINUSE]).GetValue(VAL_ENEMYHP) > 0)
						{
							// "attract" player and projectiles to vacuum at set intervals
							if(tick%512 == 384)
							{
								Actor actor = parent.GetActor(values[VAL_STARBOMBAINUSE]);
								actor.SetValue(VAL_DIRECTION, 1);
								TheGame.BossVacuumOn = true;
								MediaHandler.SoundPlay("Vacuum");
							}
							if(tick%512 > 416)
							{
								int yd = 0;
								// The player is pulled 4 px right per tick until Bounds.Right
								// reaches 360, and nudged by 2 px toward the Y band 108 to 124.
								if(parent.Player.Position.Y > 124)
								{
									yd = -2;
								}
								else if(parent.Player.Position.Y < 108)
								{
									yd = 2;
								}
								if(parent.Player.Bounds.Right < 360)
								{
									parent.Player.Position = new Point(parent.Player.Position.X + 4, parent.Player.Position.Y + yd);
								}
								List<Actor> actors = parent.GetActorsInArea(
									new Rectangle(112, 64, 256, 96));
								foreach (Actor actor in actors)
								{
									if(actor.Name == "Pizza" || actor.Name == "Missile")
									{
										if(actor.Position.Y > 124)
										{
											yd = -3;
										}
										else if(actor.Position.Y < 108)
										{
											yd = 1;
										}
										// Pizzas and missiles inside the fixed area are pushed 5
										// px right per tick and moved toward the same Y band.
										actor.Position = new Point(actor.Position.X + 5, actor.Position.Y + yd);
									}
								}
							}
						}
					}
				}
				int alive = 0;
				for(int i = 0; i < values[VAL_ENEMYHP]; i++)
				{
					if(parent.GetActor(values[VAL_ENEMYWEAPON + i]).GetValue(VAL_ENEMYHP) > 0)
					{
						alive++;
					}
				}
				// The form also ends on a timeout of 1280 * (power + 1) ticks, e.g. 2560 for power
				// 1.
				if(alive == 0 || tick > 1280*(values[VAL_WEAPONPOWER] + 1))
				{
					values[VAL_ENEMYHP] = 0;
					values[VAL_SLOWDOWN] = 128;
				}
			}
			else if(tick >= 2)
			{
				if(values[VAL_WEAPONPOWER] < 2)
				{
					Force(0.5f, 1);
				}
				else
				{
					Force(0.5f, -0.25f);
				}
				values[VAL_SLOWDOWN]--;
				// The equality test fires once, as the counter keeps falling below zero
				// afterwards; slot 127 holding 65535 also sets the win flags.
				if(values[VAL_SLOWDOWN] == 0)
				{
					parent.CurrentMission.DefeatedEnemy();
					if(values[127] == 65535)
					{
						DataStore.DefeatedBigPizza = true;
						TheGame.ShowWinMessage = true;
						if(SteamHandler.CanWeSteam)
						{
							SteamHandler.RequestAchievementAssignment("a_defeatbp");
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the low-power form: power 0 gets two laser pods, power 1 gets two pods plus a
		/// cannon; each part is added to the world, tied back through VAL_PARENTID, and its UID is
		/// appended to this actor's part list.
		/// </summary>
		private void SetUpForm1()
		{
			graphset = Loader.LoadTexture("Enemy1");
			int pods = 0;
			int laser = 0;
			// vary form for each if possible
			switch (values[VAL_WEAPONPOWER])
			{
				case 0:
					pods = 2;
					break;
				case 1:
					pods = 2;
					laser = 1;
					break;
			}
			values[VAL_ENEMYHP] = 0;
			for(int i = 0; i < pods; i++)
			{
				Actor pod = new Actor(-1, "LaserPod", Point.Zero, false);
				pod.Load();
				switch (i)
				{
					case 0:
						pod.SetValue(VAL_OFFSETX, -2);
						pod.SetValue(VAL_OFFSETY, 26);
						break;
					case 1:
						pod.SetValue(VAL_OFFSETX, -2);
						pod.SetValue(VAL_OFFSETY, 88);
						break;
				}
				// Alternate pods get offsets of 0 and 32.
				pod.SetValue(VAL_OFFSET, i%2 == 0 ? 0 : 32);
				if(i >= 2)
				{
					pod.SetValue(VAL_LANECHANGE, 1);
				}
				pod.SetValue(VAL_PARENTID, UID);
				parent.AddActor(pod);
				// VAL_ENEMYHP serves as the write index into the part list and ends as the part
				// count that Enemy loops over.
				values[VAL_ENEMYWEAPON + values[VAL_ENEMYHP]] = pod.UID;
				values[VAL_ENEMYHP]++;
			}
			if(laser == 1)
			{
				Actor cann = new Actor(-1, "LaserCannon", Point.Zero, false);
				cann.Load();
				cann.SetValue(VAL_OFFSETX, -20);
				cann.SetValue(VAL_OFFSETY, 48);
				cann.SetValue(VAL_PARENTID, UID);
				cann.OrientHorizontal();
				parent.AddActor(cann);
				values[VAL_ENEMYWEAPON + values[VAL_ENEMYHP]] = cann.UID;
				values[VAL_ENEMYHP]++;
			}
		}
	}
}
