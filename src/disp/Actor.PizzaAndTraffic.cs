/*
 * Runs the per-tick behaviour of pizza projectiles, delivery targets and traffic cars, plus the
 * generators that spawn stars, lane signals, traffic and police on a timer. Each method works only
 * through the actor's shared `values` slots and `tick`. A pizza homes or teleports while
 * `VAL_SLOWDOWN` is zero. `PizzaDelivered` records the target and the tick, which sends `Pizza`
 * into its slide-and-fade branch. `PizzaReceived` pays out and scores the delivery. Traffic cars
 * count themselves off the generator's `VAL_ENEMYHP` when they leave the screen, and that count
 * throttles how often the generator spawns more.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Pizzarian.util;

namespace Pizzarian.disp
{
	partial class Actor : Displayable
	{
		/// <summary>
		/// Pays out one delivered pizza unless this actor is already being removed, so a second hit
		/// in the same frame pays nothing.
		/// </summary>
		void PizzaReceived()
		{
			if (remove)
				return;
			
			// While the incoming pizza is a star-bomb shot, the delivery is cleared with no money,
			// popularity or mission credit.
			if (interactor.GetValue(VAL_STARBOMBAINUSE) == 1)
			{
				Overlay.RemoveOverlay(values[VAL_PIZZAOVERLAY]);
				MediaHandler.SoundPlay("Equip");
				remove = true;
				return;
			}
			
			Item basePie = DataStore.GetItemByID(1);
			
			// Total coolness is the sum of the player's, the vehicle's, the mission's, this
			// target's and the pizza's coolness slots; it feeds both the price bonus and the
			// popularity boost below.
			int coolness = DataStore.GetPlayer().GetValue(VAL_PIZZACOOLNESS2) + DataStore.GetPlayer().Vehicle.Coolness + parent.CurrentMission.AcquiredCoolness + values[VAL_PIZZACOOLNESS1] + interactor.GetValue(VAL_PIZZACOOLNESS1) + interactor.GetValue(VAL_PIZZACOOLNESS2);
			
			// Time penalty grows with mission time, and the coolness term grows more slowly than
			// linearly. Example: coolness 40 and time 150 give 5 - 150/80 = 4, plus (int)(5.0 /
			// log10(6)) = 6, so 10.
			int tempAdjust = 5 - DataStore.GetMissionTime() / (60 + coolness / 2) + (int)((float)coolness / 8 / Math.Log10(coolness / 50 + 6));
			// A negative result is clamped to 0 while mission time is under 300 + coolness/2, and
			// to -1 after that, so the bonus never goes below -1.
			tempAdjust = tempAdjust < 0 ? DataStore.GetMissionTime() < 300 + coolness / 2 ? 0 : -1 : tempAdjust;
			
			// Example: MSRP 10, bonus 10 and price adjust 0 give a pay of 20 without upgrade 2;
			// with it, the sum is scaled by 1.15 and then truncated.
			int pay = (int)((basePie.MSRP + tempAdjust + DataStore.GetPizzaPriceAdjust()) * (DataStore.HaveUpgrade(2) ? 1.15f : 1));
			// Example: coolness 40 gives 10 + (int)(1.6) = 11, or 15 + (int)(1.76) = 16 with
			// upgrade 3.
			int popBoost = (DataStore.HaveUpgrade(3) ? 15 : 10) + (int)((float)coolness / 25 * (DataStore.HaveUpgrade(3) ? 1.1f : 1));
			
			Overlay.RemoveOverlay(values[VAL_PIZZAOVERLAY]);
			
			Text text = new Text(DialogHandler.OutlinedFont, "+$" + pay, this, 0, 0, Color.White);
			
			text.ApplyEffect(Pizzarian.disp.Text.TextEffect.Cool, 1);
			values[VAL_PIZZAOVERLAY] = Overlay.AddText(text);
			
			// MindlessFun scales the currency and popularity actually granted by 1.25, while the
			// statistics below record the unscaled pay.
			DataStore.ChangePlayerCurrency((int)(pay * (TheGame.Mode == TheGame.GameMode.MindlessFun ? 1.25f : 1)));
			DataStore.ChangePopularity((int)(popBoost * (TheGame.Mode == TheGame.GameMode.MindlessFun ? 1.25f : 1)));
			parent.CurrentMission.DeliverPizza();
			
			MediaHandler.SoundPlay("Delivered");
			
			++DataStore.SuccessfulDeliveries;
			DataStore.TotalMoneyEarned+=pay;
			
			if (values[VAL_FINALDELIVERY] == 1)
				parent.Player.SetValue(VAL_FINALDELIVERY, -1);
			
			parent.CurrentMission.EXPGained += 4;
			remove = true;
			
			// Any tutorial state starting with "d" other than "d05" is re-triggered with its own
			// name.
			if(DialogHandler.TutorialState.Substring(0,1) == "d" && DialogHandler.TutorialState != "d05")
			{
				DialogHandler.TutorialTrigger(DialogHandler.TutorialState);
			}
			else if(DialogHandler.TutorialMode && DialogHandler.TutorialWrong)
			{
				DialogHandler.TutorialTrigger("w");
			}
		}
		
		/// <summary>
		/// Per-tick pizza logic. A `VAL_SLOWDOWN` of zero means not yet delivered; any nonzero
		/// value is the tick at which `PizzaDelivered` ran.
		/// </summary>
		void Pizza()
		{
			if (values[VAL_SLOWDOWN] == 0)
			{
				if (orientation == Orientation.Vertical)
				{
					// Upgrade 12 without a star bomb plays a short face animation, then snaps the
					// pizza onto the nearest delivery target for ticks 16 to 32, and removes it
					// after tick 32.
					if (values[VAL_STARBOMBAINUSE] == 0 && DataStore.HaveUpgrade(12))
					{
						if (tick >= 8 && tick < 16)
						{
							if (tick == 8)
								face = Face.Talk;
							if (tick == 10)
								face = Face.Blink;
							if (tick == 12)
								face = Face.Thank;
							if (tick == 14)
							{
								face = Face.Unthank;
								MediaHandler.SoundPlay("Shield");
								Overlay.AddEffect(DataStore.GetPixelwork(6), new Point(pos.X + 8, pos.Y - 16));
							}
						}
						else if (tick > 32)
							remove = true;
						else if (tick >= 16)
						{
							Actor target = null;
							double closest = -1;
							// Nearest target is chosen by straight-line distance between the
							// `Worldprint` origins of this pizza and each "Delivery" actor inside
							// the camera viewport.
							foreach (Actor act in parent.GetActorsInArea(Camera.Viewport))
							{
								if (act.Name == "Delivery")
								{
									double dist = Math.Sqrt(Math.Pow(act.Worldprint.X - Worldprint.X, 2) + Math.Pow(act.Worldprint.Y - Worldprint.Y, 2));
									if (closest == -1 || dist < closest)
									{
										target = act;
										closest = dist;
									}
								}
							}
							if (target != null)
								pos = target.Position;
						}
					}
					else
					{
						// A pizza decelerates to 7/8 of its velocity each tick after tick 32,
						// unless a lane change has been triggered.
						if (tick > 32 && values[VAL_LANECHANGE] == 0)
							velocity = velocity * 7 / 8;
						
						if (tick == 32)
							face = Face.Talk;
						if (tick == 40)
							face = Face.Blink;
						if (tick == 48)
							face = Face.Thank;
						if (tick == 56)
							face = Face.Unthank;
						// Coolness slot is 10 at tick 0 and drops by 2 for ticks 1 to 5, reaching
						// 0. From tick 65 on, it gains 2 per tick, so late deliveries carry more
						// coolness.
						if (tick > 64)
							values[VAL_PIZZACOOLNESS2]+=2;
						else if (tick == 0)
							values[VAL_PIZZACOOLNESS2] = 10;
						else if (tick <= 5)
							values[VAL_PIZZACOOLNESS2]-=2;
						
						// Homing runs under a star bomb or upgrade 6. Upgrade 7 pushes with 0.5
						// instead of 0.3 and also tracks vertically.
						if (values[VAL_STARBOMBAINUSE] == 1 || DataStore.HaveUpgrade(6))
						{
							Actor target = null;
							double closest = -1;
							foreach (Actor act in parent.GetActorsInArea(Camera.Viewport))
							{
								if (act.Name == "Delivery")
								{
									double dist = Math.Sqrt(Math.Pow(act.Worldprint.X - Worldprint.X, 2) + Math.Pow(act.Worldprint.Y - Worldprint.Y, 2));
									if (closest == -1 || dist < closest)
									{
										target = act;
										closest = dist;
									}
								}
							}
							if (target != null)
							{
								float fX = 0, fY = 0;
								
								if (DataStore.HaveUpgrade(7))
								{
									if (target.Worldprint.Center.X < Worldprint.Center.X)
										fX = -.5f;
									else if (target.Worldprint.Center.X > Worldprint.Center.X)
										fX = .5f;
									else
										velocity.X = 0;
									
									// `VAL_DIRECTION` acts as a small state: 1 once the target has
									// been below the pizza, 2 once the pizza has reached its
									// height, at which point vertical velocity is zeroed.
									if (target.Worldprint.Center.Y > Worldprint.Center.Y)
									{
										fY = .5f;
										values[VAL_DIRECTION] = 1;
									}
									else if (values[VAL_DIRECTION] == 1 && target.Worldprint.Center.Y <= Worldprint.Center.Y)
									{
										values[VAL_DIRECTION] = 2;
										velocity.Y = 0;
									}
									
									// A close target after tick 32 sets `VAL_LANECHANGE`. That
									// extends the lifetime check below by the same amount and
									// switches off the 7/8 deceleration.
									if (tick > 32 && closest < 32)
									{
										values[VAL_LANECHANGE] = 16;
										if (target.Worldprint.Center.Y < Worldprint.Center.Y)
											fY = -.5f;
										else if (target.Worldprint.Center.Y > Worldprint.Center.Y)
											fY = .5f;
									}
								}
								else
								{
									if (target.Worldprint.Center.X < Worldprint.Center.X)
										fX = -.3f;
									else if (target.Worldprint.Center.X > Worldprint.Center.X)
										fX = .3f;
									else
										velocity.X = 0;
									
									if (tick > 32 && closest < 16)
									{
										values[VAL_LANECHANGE] = 8;
										if (target.Worldprint.Center.Y < Worldprint.Center.Y)
											fY = -.3f;
										else if (target.Worldprint.Center.Y > Worldprint.Center.Y)
											fY = .3f;
									}
								}
								
								Force(fX, fY);
							}
						}
					}
				}
				
				// Lifetime is 80 ticks plus any lane-change extension, for either orientation.
				if (tick >= 80 + values[VAL_LANECHANGE])
				{
					remove = true;
					return;
				}
			}
			else
			{
				// After delivery, the face advances one enum value every 4 ticks and the pizza is
				// removed on the step after it shows Unthank.
				if ((tick - values[VAL_SLOWDOWN]) % 4 == 0)
				{
					if (face == Face.Unthank)
						remove = true;
					else
						face++;
				}
				
				if ((tick - values[VAL_SLOWDOWN]) % 2 == 0)
				{
					// Every 2 ticks, the pizza moves one pixel on each axis toward the target
					// position recorded by `PizzaDelivered`.
					pos = new Point(values[VAL_TARGETPOS] < pos.X ? pos.X - 1 : values[VAL_TARGETPOS] > pos.X ? pos.X + 1 : pos.X, values[VAL_OLDPOS] < pos.Y ? pos.Y - 1 : values[VAL_OLDPOS] > pos.Y ? pos.Y + 1 : pos.Y);
				}
			}
		}

		void DeadlyPizza()
		{
			Force(-1, 1);
		}
		
		/// <summary>
		/// Stores the target's position in `VAL_TARGETPOS`/`VAL_OLDPOS` and the current tick in
		/// `VAL_SLOWDOWN`, then stops all motion so only the stepping in `Pizza` moves the pizza.
		/// </summary>
		void PizzaDelivered()
		{
			values[VAL_TARGETPOS] = interactor.Position.X;
			values[VAL_OLDPOS] = interactor.Position.Y;
			values[VAL_SLOWDOWN] = tick;
			
			velocity = Microsoft.Xna.Framework.Vector2.Zero;
		}
		
		void StarGenerator()
		{
			if (tick == 0)
			{
				// An unset speed defaults to 64; the spawn intervals below divide by it.
				if (values[VAL_SPEED] == 0)
					values[VAL_SPEED] = 64;
				
				// Fills the screen at once on the first tick so the background does not start
				// empty.
				int batchSize = Randomize.GetInt(12, 24);
				
				for (int i = 0; i < batchSize; ++i)
				{
					Actor act = new Actor(-1, "Star", new Point(Randomize.GetInt(16, TheGame.SCREENWIDTH - 16), Randomize.GetInt(16, TheGame.SCREENHEIGHT - 16)), false);
					act.SetValue(5, -1);
					act.SetValue(6, 0);
					// Each star's speed is the generator speed divided by a random divisor, so
					// stars move at different, lower speeds.
					act.SetValue(VAL_SPEED, values[VAL_SPEED] / Randomize.GetInt(2, 8));
					act.SetBaseSource(64 + Randomize.GetInt(0, 3) * 16, 16 + Randomize.GetInt(0, 1) * 16);
					act.Load();
					act.Layer = -2;
					parent.AddActor(act);
				}
			}

			// Example: speed 64 gives an interval of (int)6.25 = 6 ticks, and then only one in
			// `Randomize.GetInt(0, 4)` draws spawns a star at the right edge. No stars spawn
			// during or after a screen transition.
			if (!Overlay.IsTransitioning && !Overlay.TransitionedOut && tick % (int)(400f / values[VAL_SPEED]) == 0 && Randomize.GetInt(0, 4) == 0)
			{
				Actor act = new Actor(-1, "Star", new Point(TheGame.SCREENWIDTH, Randomize.GetInt(0, TheGame.SCREENHEIGHT)), false);
				act.SetValue(5, -1);
				act.SetValue(6, 0);
				// Stars spawned on ticks divisible by 64 get the larger divisor range, so they are
				// slower.
				act.SetValue(VAL_SPEED, values[VAL_SPEED] / (tick % 64 == 0 ? Randomize.GetInt(6, 8) : Randomize.GetInt(2, 5)));
				act.SetBaseSource(64 + Randomize.GetInt(0, 3) * 16, 16 + Randomize.GetInt(0, 1) * 16);
				act.Load();
				act.Layer = -2;
				parent.AddActor(act);
			}
		}

		void SignalGenerator()
		{
			// At speed 64, one top-row signal is spawned every 6 ticks.
			if (tick % (int)(400f / values[VAL_SPEED]) == 0)
			{
				Actor act = new Actor(-1, "Signal", new Point(TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT / 6 - 16), false);
				act.SetValue(5, -1);
				act.SetValue(6, 0);
				act.SetValue(VAL_SPEED, values[VAL_SPEED]);
				act.SetBaseSource(160, 0);
				act.Load();
				act.Layer = -1;
				parent.AddActor(act);
			}
			// Every 3200/speed ticks (50 at speed 64), one signal per row spawns for rows 1 to 4,
			// each a sixth of the screen height below the last.
			if (tick % (int)(3200f / values[VAL_SPEED]) == 0)
			for(int x = 1; x <= 4; ++x)
			{
				Actor act = new Actor(-1, "Signal", new Point(TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT / 6 * x + TheGame.SCREENHEIGHT / 6 - 16), false);
				act.SetValue(5, -1);
				act.SetValue(6, 0);
				act.SetValue(VAL_SPEED, values[VAL_SPEED]);
				act.SetBaseSource(144, 0);
				act.Load();
				act.Layer = -1;
				parent.AddActor(act);
			}
		}
		
		void TrafficGenerator()
		{
			// Police can appear once per 128 ticks, after more than 30 cut-offs, outside
			// MindlessFun and without upgrade 11. Example: 40 cut-offs draw from
			// `Randomize.GetInt(0, 40)`; the range bottoms out at 15 from 90 cut-offs on.
			if (TheGame.Mode != TheGame.GameMode.MindlessFun && !DataStore.HaveUpgrade(11) && tick % 128 == 127 && parent.CurrentMission.CutOffs > 30 && values[VAL_SPARKLERINUSE] == 0 && Randomize.GetInt(0, Math.Max(60 - parent.CurrentMission.CutOffs / 2, 15)) == 0)
			{
				// Vehicle 0 sets the latch without spawning police. Nothing here clears
				// `VAL_SPARKLERINUSE`, so either branch blocks any further police attempts from
				// this generator.
				if (parent.Player.Vehicle.VehicleID == 0)
					values[VAL_SPARKLERINUSE] = 1;
				else
				{
					Vehicle policeCar = DataStore.GetVehicleByID(12);
					
					Actor act = new Actor(-1, "Police", new Point(-32, TheGame.SCREENHEIGHT / 2 - 16), false);
					act.Load();
					act.SetVehicle(policeCar.Duplicate());
					act.UseCameraSpace();
					act.SetParent(parent);
					act.SetValue(VAL_SPEED, values[VAL_SPEED]);
					act.SetValue(VAL_DIRECTION, 1);
					if (orientation == Orientation.Horizontal)
						act.OrientHorizontal();
					else
						act.OrientVertical();
					parent.AddActor(act);
					values[VAL_SPARKLERINUSE] = 1;
					DataStore.TimesPulledOver++;
					
					parent.CurrentMission.PolicePursuit();
					
					Text text = new Text(DialogHandler.OutlinedFont, LocalizationHandler.GetPhrase("policeapproaching"), TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT / 2 - 5, Color.White);
					text.ApplyEffect(Pizzarian.disp.Text.TextEffect.ScrollAndBlink, 1);
					Overlay.AddText(text);
					
					MediaHandler.SoundPlay("Police");
				}
			}
			
			// Spawn chance falls as `VAL_ENEMYHP` (live lane traffic) rises; with 10 cars the draw
			// is `Randomize.GetInt(0, 5)`.
			if (tick % (DialogHandler.TutorialMode ? 48 : 24) == 0 && Randomize.GetInt(0, (int)MathHelper.Max(values[VAL_ENEMYHP] / 2, 1)) == 0)
			{
				Vehicle target = DataStore.GetVehicleByID(Randomize.GetInt(6, 11)).Duplicate();
				
				if (Randomize.GetInt(0,2) == 0)
					target.SetPaint(DataStore.GetOptionByID(43));
				else
					target.SetPaint(DataStore.GetOptionByID(44));
				
				if (Randomize.GetInt(0,3) == 0)
					target.SetEngineMod(DataStore.GetOptionByID(Randomize.GetInt(45, 47)));
				
				// Oncoming cars start at the top-right corner heading left with direction -1. Only
				// when no existing actor overlaps the spawn box is a car added.
				if (Randomize.GetInt(0, 4) == 0)
				{
					Point hPos = new Point(TheGame.SCREENWIDTH, 0);
					if (!parent.CheckCollisions(UID, hPos.X - 32, hPos.Y, 48, 32))
					{
					
						Actor ambo = new Actor(-1, "Traffic", hPos, false);
						ambo.Load();
						ambo.SetVehicle(target);
						ambo.UseCameraSpace();
						ambo.SetParent(parent);
						ambo.SetValue(VAL_SPEED, values[VAL_SPEED]);
						ambo.SetValue(VAL_DIRECTION, -1);
						ambo.Turn(Direction.Left);
						if (orientation == Orientation.Horizontal)
							ambo.OrientHorizontal();
						else
							ambo.OrientVertical();
						parent.AddActor(ambo);
					}
				}
				else
				{
					// Slot 2 is a round-robin counter that cycles lanes 1 to 5; it advances even
					// when the spawn below is blocked.
					int lane = (values[2]++ % 5) + 1;
					
					// Cars whose acceleration is at least the generator speed enter from the left
					// edge, the rest from the right.
					Point pos = new Point(target.Acceleration >= values[VAL_SPEED] ? -32 : TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT / 6 * lane + TheGame.SCREENHEIGHT / 6 - 44);
					if (!parent.CheckCollisions(UID, pos.X - 48, pos.Y, 64, 32))
					{
					
						Actor ambo = new Actor(-1, "Traffic", pos, false);
						ambo.Load();
						ambo.SetVehicle(target);
						ambo.UseCameraSpace();
						ambo.SetParent(parent);
						ambo.SetValue(VAL_SPEED, values[VAL_SPEED]);
						ambo.SetValue(VAL_DIRECTION, 1);
						if (orientation == Orientation.Horizontal)
							ambo.OrientHorizontal();
						else
							ambo.OrientVertical();
						parent.AddActor(ambo);
						// Only lane traffic increments the count; `Traffic` decrements it when a
						// car leaves the screen.
						++values[VAL_ENEMYHP];
					}
				}
			}
		}
		
		void Traffic()
		{
			AvoidObstacles();
			
			// Horizontal force combines the car's own drive, reduced by `VAL_SLOWDOWN`, with the
			// scroll speed relative to its acceleration. The sign is set by `VAL_DIRECTION`, while
			// `VAL_LANECHANGE` supplies the vertical force.
			float f1 = (vehicle.Acceleration - values[VAL_SLOWDOWN]) / vehicle.Acceleration;
			float f2 = (float)values[VAL_SPEED] / vehicle.Acceleration * values[VAL_DIRECTION];
			Force((f1 - f2) * values[VAL_DIRECTION], values[VAL_LANECHANGE]);
			
			//Cool
			if (values[VAL_PIZZACOOLNESS1] == 0 && parent.CurrentMission != null)
			{
				int coolDiff = TheGame.Mode == TheGame.GameMode.MindlessFun ? 8 : 6;
				
				// Slots 20 to 23 each latch one corner pass once. The corners are: player's
				// bottom-right at this car's top-left; bottom-left at top-right; top-right at
				// bottom-left; top-left at bottom-right. Each match must fall within `coolDiff`
				// pixels on both axes, and oncoming cars score double.
				if (values[20] == 0)
				{
					if ((parent.Player.Footprint.Right <= Footprint.Left + coolDiff && parent.Player.Footprint.Right >= Footprint.Left - coolDiff && parent.Player.Footprint.Bottom >= Footprint.Top - coolDiff && parent.Player.Footprint.Bottom <= Footprint.Top + coolDiff))
					{
						values[20] = 1;
						Pixelwork crit = DataStore.GetPixelwork(1);
						crit.SetAngle(2.35619449f);
						this.AddEffect(crit, new Point(-16, -8));
						parent.CurrentMission.Cool(values[VAL_DIRECTION] == -1 ? 2 : 1);
						parent.CurrentMission.CutOffs += 1;
						MediaHandler.SoundPlay("CutOff");
						parent.CurrentMission.EXPGained += 1;
					}
				}
				
				if (values[21] == 0)
				{
					if ((parent.Player.Footprint.Left >= Footprint.Right - coolDiff && parent.Player.Footprint.Left <= Footprint.Right + coolDiff && parent.Player.Footprint.Bottom >= Footprint.Top - coolDiff && parent.Player.Footprint.Bottom <= Footprint.Top + coolDiff))
					{
						values[21] = 1;
						Pixelwork crit = DataStore.GetPixelwork(1);
						crit.SetAngle(.785398185f);
						this.AddEffect(crit, new Point(16, -8));
						parent.CurrentMission.Cool(values[VAL_DIRECTION] == -1 ? 2 : 1);
						parent.CurrentMission.CutOffs += 1;
						MediaHandler.SoundPlay("CutOff");
						parent.CurrentMission.EXPGained += 1;
					}
				}
				
				if (values[22] == 0)
				{
					if ((parent.Player.Footprint.Right <= Footprint.Left + coolDiff && parent.Player.Footprint.Right >= Footprint.Left - coolDiff && parent.Player.Footprint.Top <= Footprint.Bottom + coolDiff && parent.Player.Footprint.Top >= Footprint.Bottom - coolDiff))
					{
						values[22] = 1;
						Pixelwork crit = DataStore.GetPixelwork(1);
						crit.SetAngle(3.926991f);
						this.AddEffect(crit, new Point(-16, 8));
						parent.CurrentMission.Cool(values[VAL_DIRECTION] == -1 ? 2 : 1);
						parent.CurrentMission.CutOffs += 1;
						MediaHandler.SoundPlay("CutOff");
						parent.CurrentMission.EXPGained += 1;
					}
				}
				
				if (values[23] == 0)
				{
					if ((parent.Player.Footprint.Left >= Footprint.Right - coolDiff && parent.Player.Footprint.Left <= Footprint.Right + coolDiff && parent.Player.Footprint.Top <= Footprint.Bottom + coolDiff && parent.Player.Footprint.Top >= Footprint.Bottom - coolDiff))
					{
						values[23] = 1;
						Pixelwork crit = DataStore.GetPixelwork(1);
						crit.SetAngle(5.49778748f);
						this.AddEffect(crit, new Point(16, 8));
						parent.CurrentMission.Cool(values[VAL_DIRECTION] == -1 ? 2 : 1);
						parent.CurrentMission.CutOffs += 1;
						MediaHandler.SoundPlay("CutOff");
						parent.CurrentMission.EXPGained += 1;
					}
				}
				
				// Passing all four corners awards 8 cool, doubled for oncoming and again for a
				// destroyed car (32 when both). It then sets `VAL_PIZZACOOLNESS1` so this block
				// never runs again for the car.
				if (values[20] == 1 && values[21] == 1 && values[22] == 1 && values[23] == 1)
				{
					values[VAL_PIZZACOOLNESS1] = 1;
					String text = this.vehicle.IsDestroyed ? "HOT!!!" : "COOL!";
					Pizzarian.disp.Text rexKramerism = new Text(Pizzarian.util.DialogHandler.OutlinedFont, text, this, -4, 8, Color.White);
					rexKramerism.ApplyEffect(Text.TextEffect.Cool, 1);
					Pizzarian.util.Overlay.AddText(rexKramerism);
					AddEffect(Pizzarian.util.DataStore.GetPixelwork(0), Microsoft.Xna.Framework.Point.Zero);
					parent.CurrentMission.Cool(8 * (values[VAL_DIRECTION] == -1 ? 2 : 1) * (this.vehicle.IsDestroyed ? 2 : 1));
					parent.CurrentMission.CutOffs += 1;
					MediaHandler.SoundPlay("Cool");
					parent.CurrentMission.EXPGained += 1;
					++DataStore.Sharks;
					DialogHandler.TutorialTrigger("M02");
				}
			}
			
			// A car leaving the playfield decrements the live count on the actor returned by
			// `parent.GetActor(6)` before being removed.
			if (pos.X < -128 || pos.X > TheGame.SCREENWIDTH + 128 || pos.Y > TheGame.SCREENHEIGHT || pos.Y < -32)
			{
				parent.GetActor(6).SetValue(VAL_ENEMYHP, parent.GetActor(6).GetValue(VAL_ENEMYHP) - 1);
				remove = true;
			}
		}
	}
}
