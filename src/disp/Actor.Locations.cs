/*
 * Per-tick behaviours for scripted actors, each written as a small state machine whose state lives
 * in the actor's shared values array. values[0] or values[11] holds the state number, and other
 * slots hold counters, cached overlay ids and flags. Computer opens a menu when first reached,
 * then cycles through a random chatter line, an idle blinking countdown and a delivery reaction.
 * MapMenu builds the map screen once, placing actors 11 to 17 from the stardate, then passes every
 * tick to HandleMapIcons, which redraws the info panel for the menu's current selection.
 * DeliveryLocation sizes its footprint, shows a PIZZA marker as it nears the view, and gives a
 * bonus when the player reaches all four of its sides or has enough coolness.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using Pizzarian.util;

namespace Pizzarian.disp
{
    partial class Actor : Displayable
    {
		/// <summary>
		/// State 0 opens the menu, and state 1 chooses between chatter and the idle countdown once
		/// values[1] is 0. State 2 animates the face while chatter prints and closes it after a
		/// length-based timeout. State 3 counts down and returns to 1. State 4 closes all dialogs
		/// and parks in 99, which no branch handles. State 5 plays the delivery thank-you. Nothing
		/// in this method enters states 4 or 5, so another caller must set values[0] for them.
		/// </summary>
		private void Computer()
		{
			// if we haven't been talked to, wait for talk to and do not continue
			if (values[0] == 0)
			{
				// The menu opens only after the overlay transition has finished and the screen is
				// not faded out; until then state 0 is retried every tick.
				if (!Overlay.IsTransitioning && !Overlay.TransitionedOut)
				{
					var menu = new PizzariaMenu();
					DialogHandler.OpenMenu(menu);
					values[0] = 1;
				}
			}

			// otherwise, we have been talked to, continue
			else
			{
				// if we haven't gotten the chat started yet, open it
				if (values[0] == 1)
				{
					// values[1] controls how long we display the over-talking animation before shooting out our message.
					if (values[1] == 0)
					{
						// Chatter plays only once per actor because values[2] marks it as shown,
						// and tutorial mode skips it entirely. Both of those cases go straight to
						// the idle countdown of 24 to 64 steps.
						if (DialogHandler.TutorialMode ||values[2] == 1)
						{
							values[0] = 3;
							values[1] = Randomize.GetInt(24, 64);
						}
						else
						{
							values[0] = 2;
							values[1] = 0;
							values[2] = 1;
							// values[3] holds the previous line's index. A repeated roll is bumped
							// to the next index, wrapping 13 to 0, so the same line never shows
							// twice in a row; for example, a last index of 4 and a roll of 4 gives
							// 5.
							int random = Randomize.GetInt(0, 14 - 1);
							random = random == values[3] ? (random + 1) % 14 : random;
							values[3] = random;

							switch (random)
							{
								case 0: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer01")); break;
                                case 1: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer02")); break;
                                case 2: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer03")); break;
                                case 3: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer04")); break;
                                case 4: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer05")); break;
                                case 5:
                                    // This line alone is prefixed with a row of 21 SYMBOLBLOCK
                                    // characters and a blank line.
                                    string head = "";
                                    for (int i = 0; i < 21; i++)
                                    {
                                        head += DialogHandler.SYMBOLBLOCK;
                                    }
									DialogHandler.OpenChatter(head + '\n' + '\n' + LocalizationHandler.GetPhrase("computer06")); break;
                                case 6: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer07")); break;
                                case 7: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer08")); break;
                                case 8: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer09")); break;
                                case 9: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer10")); break;
                                case 10: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer11")); break;
                                case 11: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer12")); break;
                                case 12: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer13")); break;
                                case 13: DialogHandler.OpenChatter(LocalizationHandler.GetPhrase("computer14")); break;
							}
						}
					}
					else
						values[1]++;
				}

				// if the dialog is open, run animation, wait for it to close
				else if (values[0] == 2)
				{
					// If the chatter has already been closed, the actor drops to state 3 with a
					// countdown of 2, which ends after two 6-tick steps without a blink.
					if (DialogHandler.Chatter == null)
					{
						values[1] = 2;
						values[0] = 3;
						return;
					}

					// While text prints, the face flips between Talk and Base every 6 ticks.
					// values[1] only advances once printing has stopped, so both the blink cycle
					// and the timeout below count from the end of the page.
					if (DialogHandler.Chatter.IsPrinting && (tick % 6 == 0))
						face = face == Face.Talk ? Face.Base : Face.Talk;
					else if (!DialogHandler.Chatter.IsPrinting)
					{
						// blinking logic
						if (values[1] % 216 <= 6)
							face = Face.Blink;
						else
							face = Face.Base;
						// The blink shows while values[1] % 216 is 0 to 6, so the face blinks for
						// seven counted ticks out of every 216.
						values[1]++;
					}

					// 64/TextSpeed is the number of frames it takes to turn a character
					if (values[1] > 64 / DialogHandler.TextSpeed * DialogHandler.Chatter.CurrentPage.FullText.Length * 8)
					{
						// The limit is (64 / TextSpeed) * page length * 8, and the integer
						// division happens first. For example, a TextSpeed of 4 and a 20-character
						// page give 16 * 20 * 8 = 2560 counted ticks before the chatter is closed
						// automatically.
						DialogHandler.Chatter.Close();
						values[1] = 0;
						values[0] = 3;
					}

				}
				// chatting has ended
				// wait until blinking has ended
				else if (values[0] == 3)
				{
					// Each 6-tick step lowers the countdown, and multiples of 36 show a blink.
					// Reaching 0 returns to state 1, which finds values[1] at 0 and, with chatter
					// already marked as done, starts a fresh countdown, so the idle blinking
					// repeats.
					if (tick % 6 == 0)
					{
						values[1]--;

						// final state
						if (values[1] == 0)
							values[0] = 1;
						// force blinking
						else if (values[1] % 36 == 0)
						{
							face = Face.Blink;
						}
						else
							face = Face.Base;
					}
				}
				// force reset
				else if (values[0] == 4)
				{
					// No branch matches 99, so after closing every dialog this actor does nothing
					// further until values[0] is changed from outside.
					DialogHandler.CloseAll();
					values[0] = 99;
				}

				// deliveries
				else if (values[0] == 5)
				{
					// values[4] is a 96-step timer. At 0 it starts with a sound and the Thank
					// face, and each later tick counts it down. At 1 it clears itself and hands
					// off to state 3, which counts down from whatever values[1] already holds.
					if (values[4] == 0)
					{
						MediaHandler.SoundPlay("Equip");
						face = Face.Thank;
						values[4] = 96;
					}
					else if (values[4] == 1)
					{
						values[0] = 3;
						values[4] = 0;
					}
					else
						values[4]--;
				}
			}
		}

		/// <summary>
		/// Redraws the info panel for the selected map entry, revealing its text one more character
		/// every second tick for 16 steps. values[109] caches the last selection and values[108] is
		/// the reveal counter. Slots 110 to 113 hold overlay ids, with -1 meaning none. Each step
		/// removes the previous set before adding a new one, so only one set stays on screen.
		/// </summary>
		private void HandleMapIcons()
		{
			if (Overlay.IsTransitioning || Overlay.TransitionedOut)
				return;
			
			// The menu is looked up every tick by the UID that MapMenu stored in VAL_PARENTID.
			Menu parent = (Menu)DialogHandler.GetByUID(values[VAL_PARENTID]);

			if (parent != null)
			{
				// A new selection restarts the reveal from the beginning.
				if (values[109] != parent.SelectedIndex)
				{
					values[109] = parent.SelectedIndex;
					values[108] = 0;
				}
			}

			if (tick % 2 == 0)
			{
				// The test reads the counter before it increments, so oumph runs from 1 to 16.
				// After that the panel stops changing and the last overlays remain on screen. At
				// one step per two ticks, a full reveal takes 32 ticks.
				if (values[108]++ < 16)
				{
					// our index in the anim
					int oumph = values[108];

					// our offsets
					int ybase = (TheGame.SCREENHEIGHT / 2) + 24;
					const int xbase = 56;

					Image dimg = new Image(Pizzarian.util.Loader.LoadTexture("MapIcons"), xbase, ybase);
					// Icons sit side by side in 32-pixel cells, so selection 3 reads the cell
					// starting at x = 96.
					dimg.SetSource(32 * parent.SelectedIndex, 0, 32, 32);

					if (values[VAL_MAPOVERLAYS] != -1)
						Overlay.RemoveOverlay(values[VAL_MAPOVERLAYS]);
					if (values[111] != -1)
						Overlay.RemoveOverlay(values[111]);
					if (values[112] != -1)
						Overlay.RemoveOverlay(values[112]);
					if (values[113] != -1)
						Overlay.RemoveOverlay(values[113]);

					values[VAL_MAPOVERLAYS] = Overlay.AddImage(dimg);

					switch (parent.SelectedIndex)
					{
						case 0:
							values[111] = Overlay.AddText(LocalizationHandler.GetPhrase("pizzarian"), xbase, ybase + 32, TheGame.LIGHTER);
							// Math.Min caps the length so Substring never runs past the end of the
							// string. With oumph at 4 only the first four characters show, and
							// from 10 onward the whole line shows.
							values[112] = Overlay.AddText("Colony J3D".Substring(0, Math.Min(oumph, 10)), xbase, ybase + 40, TheGame.LIGHTER);
							values[113] = Overlay.AddText("Sector SR".Substring(0, Math.Min(oumph, 9)), xbase, ybase + 48, TheGame.LIGHTER);
							break;
						case 1:
							values[111] = Overlay.AddText(LocalizationHandler.GetPhrase("blackmart"), xbase, ybase + 32, TheGame.LIGHTER);
							values[112] = Overlay.AddText("Colony J3D".Substring(0, Math.Min(oumph, 10)), xbase, ybase + 40, TheGame.LIGHTER);
							values[113] = Overlay.AddText("Sector P0".Substring(0, Math.Min(oumph, 9)), xbase, ybase + 48, TheGame.LIGHTER);
							break;
						case 2:
							values[111] = Overlay.AddText(LocalizationHandler.GetPhrase("housing"), xbase, ybase + 32, TheGame.LIGHTER);
							values[112] = Overlay.AddText("Colony J3D".Substring(0, Math.Min(oumph, 10)), xbase, ybase + 40, TheGame.LIGHTER);
							values[113] = Overlay.AddText("Sector LA".Substring(0, Math.Min(oumph, 9)), xbase, ybase + 48, TheGame.LIGHTER);
							break;
						case 3:
							values[111] = Overlay.AddText(LocalizationHandler.GetPhrase("io"), xbase, ybase + 32, TheGame.LIGHTER);
							// Moon entries show the distance MapMenu stored in values 120 to 123.
							// The text is built twice, once to cut it and once to measure its
							// length.
							values[112] = Overlay.AddText(("D: " + values[VAL_MOONDISTS] + LocalizationHandler.GetPhrase("sm")).Substring(0, Math.Min(oumph, ("D: " + values[VAL_MOONDISTS] + LocalizationHandler.GetPhrase("sm")).Length)), xbase, ybase + 40, TheGame.LIGHTER);
							values[113] = Overlay.AddText("P: 1024768".Substring(0, Math.Min(oumph, 10)), xbase, ybase + 48, TheGame.LIGHTER);
							break;
						case 4:
							values[111] = Overlay.AddText(LocalizationHandler.GetPhrase("europa"), xbase, ybase + 32, TheGame.LIGHTER);
							values[112] = Overlay.AddText(("D: " + values[121] + LocalizationHandler.GetPhrase("sm")).Substring(0, Math.Min(oumph, ("D: " + values[121] + LocalizationHandler.GetPhrase("sm")).Length)), xbase, ybase + 40, TheGame.LIGHTER);
							values[113] = Overlay.AddText("P: 80486".Substring(0, Math.Min(oumph, 8)), xbase, ybase + 48, TheGame.LIGHTER);
							break;
						case 5:
							values[111] = Overlay.AddText(LocalizationHandler.GetPhrase("ganymede"), xbase, ybase + 32, TheGame.LIGHTER);
							values[112] = Overlay.AddText(("D: " + values[122] + LocalizationHandler.GetPhrase("sm")).Substring(0, Math.Min(oumph, ("D: " + values[122] + LocalizationHandler.GetPhrase("sm")).Length)), xbase, ybase + 40, TheGame.LIGHTER);
							values[113] = Overlay.AddText("P: 128256512".Substring(0, Math.Min(oumph, 12)), xbase, ybase + 48, TheGame.LIGHTER);
							break;
						case 6:
							values[111] = Overlay.AddText(LocalizationHandler.GetPhrase("calisto"), xbase, ybase + 32, TheGame.LIGHTER);
							values[112] = Overlay.AddText(("D: " + values[123] + LocalizationHandler.GetPhrase("sm")).Substring(0, Math.Min(oumph, ("D: " + values[123] + LocalizationHandler.GetPhrase("sm")).Length)), xbase, ybase + 40, TheGame.LIGHTER);
							values[113] = Overlay.AddText("P: 21012086".Substring(0, Math.Min(oumph, 11)), xbase, ybase + 48, TheGame.LIGHTER);
							break;
					}
				}
			}
		}

		/// <summary>
		/// State 0 builds the whole map screen in one pass after the transition ends and opens the
		/// selection menu; state 1 then hands every tick to HandleMapIcons.
		/// </summary>
		private void MapMenu()
		{
			// setup for opening
			if (values[0] == 0)
			{
				if (!Overlay.IsTransitioning && !Overlay.TransitionedOut)
				{
					// tutorial configuration
					if (DialogHandler.TutorialState == "w01" || DialogHandler.TutorialState == "w02" || DialogHandler.TutorialState == "w03")
					{
						// if we haven't gotten the map, open, but no chatting and no cursor
						if (!DataStore.GetOptionByID(9).Owned)
						{
							DialogHandler.TutorialJump("0");
						}
						// if we have, do map stuff
						else
						{
							DialogHandler.TutorialJump("t19");
							DialogHandler.TutorialSkip();
							DialogHandler.TutorialHideCursor();
						}
					}
					// prevent map if we have lame map
					else if (DialogHandler.TutorialState == "t05" || DialogHandler.TutorialState == "t06" || DialogHandler.TutorialState == "t07" || DialogHandler.TutorialState == "t08"
						  || DialogHandler.TutorialState == "t09" || DialogHandler.TutorialState == "t10")
					{
						DialogHandler.TutorialJump("w01");
					}

					Actor io = DataStore.GetActor(11);
					Actor e = DataStore.GetActor(12);
					Actor g = DataStore.GetActor(13);
					Actor c = DataStore.GetActor(14);
					Actor colony = DataStore.GetActor(15);
					Actor colony2 = DataStore.GetActor(16);
					Actor colony3 = DataStore.GetActor(17);

					// Each orbital point is scaled by 6 * orbit constant * 16, offset by (248,
					// 104) and truncated to int. For example, an X of 0.5 with an orbit constant
					// of 1 gives 48 + 248 = 296.
					Vector2 pio = Physics.CalculateIoPosition(DataStore.Stardate);
					Vector2 pe = Physics.CalculateEuropaPosition(DataStore.Stardate);
					Vector2 pg = Physics.CalculateGanymedePosition(DataStore.Stardate);
					Vector2 pc = Physics.CalculateCalistoPosition(DataStore.Stardate);
					Vector2 pcolony = Physics.CalculateColonyPosition(DataStore.Stardate);

					int xoff = 248;
					int yoff = 104;

					io.Position = new Microsoft.Xna.Framework.Point((int)(pio.X * (6 * Physics.IOORBIT) * 16) + xoff, (int)(pio.Y * (6 * Physics.IOORBIT) * 16) + yoff);
					e.Position = new Microsoft.Xna.Framework.Point((int)(pe.X * (6 * Physics.EUROPAORBIT) * 16) + xoff, (int)(pe.Y * (6 * Physics.EUROPAORBIT) * 16) + yoff);
					g.Position = new Microsoft.Xna.Framework.Point((int)(pg.X * (6 * Physics.GANYMEDEORBIT) * 16) + xoff, (int)(pg.Y * (6 * Physics.GANYMEDEORBIT) * 16) + yoff);
					c.Position = new Microsoft.Xna.Framework.Point((int)(pc.X * (6 * Physics.CALISTOORBIT) * 16) + xoff, (int)(pc.Y * (6 * Physics.CALISTOORBIT) * 16) + yoff);
					colony2.Position = new Microsoft.Xna.Framework.Point((int)(pcolony.X * (6 * Physics.COLONYORBIT) * 16) + xoff, (int)(pcolony.Y * (6 * Physics.COLONYORBIT) * 16) + yoff);
					// The three colony actors share one orbital point and differ only in Y offset
					// (0, +4 and +6), so they stack at the same spot.
					colony.Position = new Microsoft.Xna.Framework.Point((int)(pcolony.X * (6 * Physics.COLONYORBIT) * 16) + xoff, (int)(pcolony.Y * (6 * Physics.COLONYORBIT) * 16) + yoff + 4);
					colony3.Position = new Microsoft.Xna.Framework.Point((int)(pcolony.X * (6 * Physics.COLONYORBIT) * 16) + xoff, (int)(pcolony.Y * (6 * Physics.COLONYORBIT) * 16) + yoff + 6);

					// Each label is anchored to its actor with a pixel offset, so the actors must
					// be positioned before these calls.
					Overlay.AddText(LocalizationHandler.GetPhrase("io"), io, 8, -9, TheGame.LIGHTER);
					Overlay.AddText(LocalizationHandler.GetPhrase("europa"), e, 6, -8, TheGame.LIGHTER);
					Overlay.AddText(LocalizationHandler.GetPhrase("ganymede"), g, 12, -12, TheGame.LIGHTER);
					Overlay.AddText(LocalizationHandler.GetPhrase("calisto"), c, 10, -10, TheGame.LIGHTER);
					Overlay.AddText(LocalizationHandler.GetPhrase("pizzarian"), colony2, 2, -10, TheGame.LIGHTER);
					Overlay.AddText(LocalizationHandler.GetPhrase("blackmart"), colony, 8, -4, TheGame.LIGHTER);
					Overlay.AddText(LocalizationHandler.GetPhrase("home"), colony, -10, 0, TheGame.LIGHTER);
					values[0] = 1;

					// index 0: your shop
					Point[] pts = new Point[7];

					string[] lbl = new string[7];
					string[] desc = new string[7];

					// Items 0 to 2 are points a few pixels apart around the colony, so its three
					// destinations can be picked separately. Items 3 to 6 sit on the moons.
					pts[0] = new Point(colony2.Position.X, colony2.Position.Y - 2);
					pts[1] = new Point(colony2.Position.X + 4, colony2.Position.Y + 2);
					pts[2] = new Point(colony2.Position.X - 2, colony2.Position.Y + 4);

					pts[3] = io.Position;
					pts[4] = e.Position;
					pts[5] = g.Position;
					pts[6] = c.Position;

					// Distances must be filled in before the desc strings are built, because the
					// moon descriptions read values 120 to 123; HandleMapIcons reads them later as
					// well.
					for (int i = 0; i < 4; i++)
					{
						values[VAL_MOONDISTS + i] = Physics.CalculateDistance(4, i);
					}

					desc[0] = "Pizzarian, your pizza shop. Check on your business or launch a delivery mission.";
					desc[1] = "BlackMart, a completely legitimate business operation. It's your source for vehicles and parts!";
					desc[2] = "Your home. It's where you live. In space.";
					
					desc[3] = LocalizationHandler.GetPhrase("io") + '\n' + LocalizationHandler.GetPhrase("distance") + values[VAL_MOONDISTS] + "sm" + '\n' + '\n' + LocalizationHandler.GetPhrase("iodesc");
					desc[4] = LocalizationHandler.GetPhrase("europa") + '\n' + LocalizationHandler.GetPhrase("distance") + values[121] + "sm" + '\n' + '\n' + LocalizationHandler.GetPhrase("europadesc");
					desc[5] = LocalizationHandler.GetPhrase("ganymede") + '\n' + LocalizationHandler.GetPhrase("distance") + values[122] + "sm" + '\n' + '\n' + LocalizationHandler.GetPhrase("ganymededesc");
					desc[6] = LocalizationHandler.GetPhrase("calisto") + '\n' + LocalizationHandler.GetPhrase("distance") + values[123] + "sm" + '\n' + '\n' + LocalizationHandler.GetPhrase("calistodesc");

					lbl[0] = "x:Pizzarian|c:0";
					lbl[1] = "x:Shop|c:0";
					lbl[2] = "x:Home|c:0";

					lbl[3] = "";
					lbl[4] = "";
					lbl[5] = "";
					lbl[6] = "";

					Menu selection = new Menu(pts, lbl, desc, new Microsoft.Xna.Framework.Rectangle(2, 14, 144, 104), Microsoft.Xna.Framework.Point.Zero, new Microsoft.Xna.Framework.Point(TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT), true);
					selection.SetMenuPadding(new Point(2, 2));
					selection.SetCursorLocation(Location.TopLeft);
					selection.ShowBackground = false;
					// Moon items carry empty labels and are disabled, leaving the three colony
					// items as the active entries.
					selection.DisableItem(3);
					selection.DisableItem(4);
					selection.DisableItem(5);
					selection.DisableItem(6);
					// The menu UID is stored so that HandleMapIcons can find the menu on each
					// tick.
					values[VAL_PARENTID] = DialogHandler.OpenMenu(selection);

					// Resets slots 109 to 119 to -1. Slot 109 no longer matches any selection, so
					// the first HandleMapIcons call restarts the reveal. Slots 110 to 113 then
					// hold no stale overlay id to remove.
					for (int i = -1; i < 10; i++)
						values[110 + i] = -1;

					values[0] = 1;
				}
			}

			// running
			else if (values[0] == 1)
			{
				HandleMapIcons();
			}
		}

		/// <summary>
		/// Delivery target logic driven by values[11]. State 0 sets the footprint from the variant
		/// in values[5] and clears the marker id. State 1 shows an UP marker while the target is
		/// within one screen above the view, then swaps it for a blinking DOWN marker once it is 16
		/// pixels into the view. State 2 watches the player for the cool bonus until the target
		/// passes the bottom of the view. State 3 has no branch.
		/// </summary>
		private void DeliveryLocation()
		{
			// initialize our bounds size
			if (values[11] == 0)
			{
				values[VAL_PIZZAOVERLAY] = -1;
				values[11] = 1;

				switch (values[5])
				{
					// Variants outside 0 to 15 keep the footprint that Load read from the file.
					case 0: footprint = new Rectangle(0, 4, 16, 11); break;
					case 1: footprint = new Rectangle(3, 3, 9, 7); break;
					case 2: footprint = new Rectangle(0, 5, 16, 11); break;
					case 3: footprint = new Rectangle(4, 4, 8, 5); break;
					case 4: footprint = new Rectangle(0, 1, 16, 15); break;
					case 5: footprint = new Rectangle(4, 2, 8, 7); break;
					case 6: footprint = new Rectangle(1, 0, 14, 16); break;
					case 7: footprint = new Rectangle(4, 3, 8, 10); break;
					case 8: footprint = new Rectangle(0, 4, 16, 11); break;
					case 9: footprint = new Rectangle(2, 1, 11, 12); break;
					case 10: footprint = new Rectangle(2, 3, 12, 8); break;
					case 11: footprint = new Rectangle(2, 1, 12, 8); break;
					case 12: footprint = new Rectangle(0, 1, 16, 15); break;
					case 13: footprint = new Rectangle(2, 1, 12, 11); break;
					case 14: footprint = new Rectangle(1, 0, 14, 16); break;
					case 15: footprint = new Rectangle(4, 1, 8, 14); break;
				}
			}

			// standing off time (up and down) + calculating cool
			else if (values[11] == 1 && !Overlay.TransitionedOut)
			{
				// al we're doing is monitoring our y position and over 2 states adding or moving the pizza indicator
				// if we're on-camera, but not cued, cue
				if (values[VAL_PIZZAOVERLAY] == -1 && Worldprint.Y > (Camera.Viewport.Top - TheGame.SCREENHEIGHT) && Worldprint.Y < Camera.Viewport.Top)
				{
					// The marker starts at y 3 and moves down 8 pixels at a time until its 38-by-6
					// box overlaps no other overlay; the offset found is stored in VAL_OLDPOS. For
					// example, markers already at y 3 and 11 put this one at 19.
					int go = 0;

					// until we're out of the range of overlap
					while (Overlay.CheckForOverlap(pos.X - 12, 3 + go, 38, 6))
						go += 8;
					
					values[VAL_PIZZAOVERLAY] = Overlay.AddText(DialogHandler.UP + " PIZZA " + DialogHandler.UP, pos.X - 12, 3 + go, TheGame.DARKER);
					values[VAL_OLDPOS] = go;
				}
				// if we've got an overlay, move it if it would not overlap with anything but itself
				else if (values[VAL_PIZZAOVERLAY] != -1 && values[VAL_OLDPOS] != 0 && (tick % 8 == 0))
				{
					// Every 8 ticks, a marker pushed below the top checks whether the top slot (32
					// wide) has freed up. If it has, the marker rescans and is replaced only when
					// the new offset differs from the stored one.
					if (!Overlay.CheckForOverlap(pos.X - 12, 3, 32, 6))
					{
						int go = 0;

						while (Overlay.CheckForOverlap(pos.X - 12, 3 + go, 38, 6))
							go += 8;

						if (go != values[VAL_OLDPOS])
						{
							Overlay.RemoveOverlay(values[VAL_PIZZAOVERLAY]);
							values[VAL_PIZZAOVERLAY] = Overlay.AddText(DialogHandler.UP + " PIZZA " + DialogHandler.UP, pos.X - 12, 3 + go, TheGame.DARKER);
							values[VAL_OLDPOS] = go;
						}
					}
				}
				// is bottom of our print off the camera screen?
				else if (Worldprint.Y > Camera.Viewport.Top + 16)
				{
					// off-camera, reset the display
					Overlay.RemoveOverlay(values[VAL_PIZZAOVERLAY]);
					// The DOWN marker is attached to the actor itself with a blink effect, so it
					// travels with the target instead of staying at the top of the screen.
					values[VAL_PIZZAOVERLAY] = Overlay.AddText(DialogHandler.DOWN + " PIZZA " + DialogHandler.DOWN, this, -12, -12, Text.TextEffect.Blink, 2, TheGame.DARKER);
					values[11] = 2;
				}
			}

			// off time, detect scramble
			else if (values[11] == 2)
			{
				// detect player is on us
				if (values[VAL_PIZZACOOLNESS1] == 0)
				{
					// left / right / up / down
					if (parent.Player.Worldprint.Right <= Footprint.Left
						&& parent.Player.Worldprint.Right >= Footprint.Left - 48
						&& parent.Player.Worldprint.Center.Y >= Footprint.Center.Y - 8
						&& parent.Player.Worldprint.Center.Y <= Footprint.Center.Y + 8)
					{
						// Each flag records the player passing within 48 pixels of one side while
						// within 8 pixels of the target's centre line: 20 for left, 21 for below,
						// 22 for right and 23 for above. The flags are never cleared here, so the
						// four sides can be visited at different times.
						values[20] = 1;
					}

					if (parent.Player.Worldprint.Center.X >= Footprint.Center.X - 8
						&& parent.Player.Worldprint.Center.X <= Footprint.Center.X + 8
						&& parent.Player.Worldprint.Top >= Footprint.Bottom
						&& parent.Player.Worldprint.Top <= Footprint.Bottom + 48)
					{
						values[21] = 1;
					}

					if (parent.Player.Worldprint.Left >= Footprint.Right
						&& parent.Player.Worldprint.Left <= Footprint.Right + 48
						&& parent.Player.Worldprint.Center.Y >= Footprint.Center.Y - 8
						&& parent.Player.Worldprint.Center.Y <= Footprint.Center.Y + 8)
					{
						values[22] = 1;
					}

					if (parent.Player.Worldprint.Center.X >= Footprint.Center.X - 8
						&& parent.Player.Worldprint.Center.X <= Footprint.Center.X + 8
						&& parent.Player.Worldprint.Bottom <= Footprint.Top
						&& parent.Player.Worldprint.Bottom >= Footprint.Top - 48)
					{
						values[23] = 1;
					}

					// The score adds the player's slot 16, the vehicle's coolness and the
					// mission's acquired coolness. For example, 600 + 300 + 130 = 1030 passes the
					// 1024 threshold even without all four flags.
					int r = DataStore.GetPlayer().GetValue(VAL_PIZZACOOLNESS2) + DataStore.GetPlayer().Vehicle.Coolness + parent.CurrentMission.AcquiredCoolness;

					// grand finale
					if (r >= 1024
						|| (values[20] == 1 && values[21] == 1 && values[22] == 1 && values[23] == 1))
					{
						// Setting VAL_PIZZACOOLNESS1 to a nonzero value disables the whole check,
						// so the bonus is given at most once per target.
						values[VAL_PIZZACOOLNESS1] = 20;
						var text = new Text(DialogHandler.OutlinedFont, "COOL!", this, 0, 10, Color.White);
						text.ApplyEffect(Text.TextEffect.Cool, 1);
						Overlay.AddText(text);
						AddEffect(DataStore.GetPixelwork(0), Point.Zero);
						MediaHandler.SoundPlay("Cool");
                        parent.CurrentMission.Cool(8);
                        parent.CurrentMission.EXPGained += 4;

						// special case - sharkfin
						if (values[20] == 1 && values[21] == 1 && values[22] == 1 && values[23] == 1)
							DataStore.Sharks++;
					}
				}

				// off-camera condition
				if (Worldprint.Y > Camera.Viewport.Bottom + 16
					|| Overlay.IsTransitioning)
				{
					// off-camera, reset the display
					Overlay.RemoveOverlay(values[VAL_PIZZAOVERLAY]);
					// The marker is removed first because state 3 does nothing; the target stays
					// inert once it has passed below the view or a transition has started.
					values[11] = 3;
				}
			}
		}

    }
}
