/*
 * Drives an actor each frame and handles its vehicle's bay items and weapons. update runs the
 * actor's logic and applies vehicle forces. It then moves the whole-pixel position while carrying
 * the fractional part, keeps a camera-space player inside the viewport, and ticks effects,
 * invulnerability, shield time and the weapon timer. The weapon timer in values[VAL_WEAPONTIME]
 * links the trigger methods: TriggerDown starts it at 1 only when it is zero, update calls
 * TriggerHold and counts it up while positive, TriggerUp sets a negative cooldown, and update
 * counts that back to zero. LaunchItem and ChangeVehicleItem take items out of the vehicle bay to
 * inspect them and put them back, guarded by in-use flags in values that ResetItems clears.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Pizzarian.util;

namespace Pizzarian.disp
{
    partial class Actor : Displayable
    {
        /// <summary>
        /// Runs one frame, with time scaling velocity into pixels. The steps run in a fixed order:
        /// logic, forces, movement, viewport clamp, drag, effects, counters, weapon timer, then
        /// tick.
        /// </summary>
        public override void update(double time)
        {
            // Update logic
            if (logicable)
            {
                // Runs before any force or movement, so anything logic changes takes effect in
                // this same frame's movement.
                logic();
            }

            // A destroyed vehicle has its velocity cleared and then takes a fixed push: (-0.25, 1)
            // when horizontal, (0, 0.25) otherwise. The driving force below is skipped in that
            // case.
            if (this.vehicle != null && this.vehicle.IsDestroyed)
            {
                // Vehicle Explosion
                this.velocity = Vector2.Zero;
                this.Force(this.orientation == Orientation.Horizontal ? -0.25f : 0, this.orientation == Orientation.Horizontal ? 1f : 0.25f);
            }
            else if (this.useworldspace && this.driving)
            {
                // Only the component matching the orientation is nonzero, so a horizontal driver
                // is pushed right by 1 and a vertical one up by 1 along negative Y.
                this.Force(this.orientation == Orientation.Horizontal ? 1f : 0, this.orientation == Orientation.Vertical ? -1f : 0);
            }

            // Update Position
            this.oldpos.X = this.pos.X;
            // oldpos keeps the pre-move position, which the viewport clamp restores and which
            // measures how many pixels the position actually moved.
            this.oldpos.Y = this.pos.Y;
            // Position is whole pixels; the int cast truncates toward zero and remainder carries
            // the lost fraction. With velocity.X 30 and time 0.05 the step is 1.5: the first frame
            // moves 1 and leaves remainder 0.5, the next moves (int)(1.5 + 0.5) = 2 and remainder
            // returns to 0.
            this.pos.X += (int)(this.velocity.X * time + this.remainder.X);
            this.pos.Y += (int)(this.velocity.Y * time + this.remainder.Y);
            // Adds the requested step and subtracts the pixels actually moved, so remainder always
            // ends between -1 and 1 and no movement is lost over time.
            this.remainder.X += (float)(this.velocity.X * time) - (this.pos.X - this.oldpos.X);
            this.remainder.Y += (float)(this.velocity.Y * time) - (this.pos.Y - this.oldpos.Y);

            // ONLY when a vehicle is player, impassable objects in camera space
            if (this.player && !this.useworldspace && !parent.CurrentMission.IsWaiting)
            {
                // Runs only for a player in camera space while the mission is not waiting. xsign
                // and ysign are old minus new, so a positive value means the actor moved left or
                // up and a negative one right or down.
                int xsign;
                int ysign;
                xsign = this.oldpos.X - this.pos.X;
                ysign = this.oldpos.Y - this.pos.Y;

                // Each edge check only blocks motion toward that edge, so an actor already past
                // the left edge can still move right. Blocking restores the old coordinate and
                // clears remainder so no leftover fraction pushes it out next frame.
                if (this.Footprint.Left < 0 && xsign > 0)
                {
                    this.pos.X = this.oldpos.X;
                    this.remainder.X = 0;
                }
                // The right and bottom limits are the viewport's width and height, since
                // camera-space positions are drawn without the viewport origin offset.
                if (this.Footprint.Right > Camera.Viewport.Width && xsign < 0)
                {
                    this.pos.X = this.oldpos.X;
                    this.remainder.X = 0;
                }
                if (this.Footprint.Top < 0 && ysign > 0)
                {
                    this.pos.Y = this.oldpos.Y;
                    this.remainder.Y = 0;
                }
                if (this.Footprint.Bottom > Camera.Viewport.Height && ysign < 0)
                {
                    this.pos.Y = this.oldpos.Y;
                    this.remainder.Y = 0;
                }
            }

            // Apply physics, if necessary
            if (this.physicable == true)
            {
                // Drag is applied after movement, so this frame's step used the velocity from
                // before drag.
                this.velocity = Physics.CalculateDrag(this.velocity);
            }

            // End motion
            if (this.velocity.X == 0 && this.velocity.Y == 0)
            {
                // Only exact zero on both axes clears moving; any small residual velocity keeps it
                // set.
                this.moving = false;
            }

            // Update effects
            foreach (Pixelwork p in this.effects)
            {
                // Each effect updates first, so its removal flag and collision test reflect its
                // state after this frame's update.
                p.update(time);
                if (p.Remove)
                {
                    // Dead effects are gathered here and removed in the second loop, because
                    // removing from effects while the foreach enumerates it would break the
                    // enumeration.
                    this.deadeffects.Add(p);
                }
                else if (p.PixelsAreCollidable)
                {
                    // Only effects still alive and marked collidable are tested, using the weapon
                    // power stored in values.
                    this.CheckBulletCollisions(p);
                }
            }

            // Remove dead effects
            foreach (Pixelwork p in this.deadeffects)
            {
                this.effects.Remove(p);
            }
            // Cleared every frame so the list only ever holds this frame's dead effects.
            this.deadeffects.Clear();

            // Decrement counters
            if (this.invulnerable == 31)
            {
                // Checked before the decrement, so colliding is cleared on the frame the counter
                // reads 31, partway through the countdown.
                this.colliding = false;
            }

            if (this.invulnerable > 0)
            {
                // invulnerable and shieldtime count down once per update call, not per unit of
                // time, and stop at zero.
                this.invulnerable--;
            }

            if (this.shieldtime > 0)
            {
                this.shieldtime--;
            }

            // Timed weapons
            if (values[VAL_WEAPONTIME] > 0)
            {
                // A positive timer means the trigger is held: TriggerHold sees 1 on the first
                // update after TriggerDown, then 2, 3, and so on.
                this.TriggerHold();
                values[VAL_WEAPONTIME]++;
            }
            else if (values[VAL_WEAPONTIME] < 0)
            {
                // A negative timer is the cooldown set by TriggerUp; it counts up to zero, and
                // TriggerDown refuses to fire until then. A value of -32 blocks firing for 32
                // updates.
                values[VAL_WEAPONTIME]++;
            }

            // tick is incremented after logic runs, so logic keyed on tick sees 0 on the first
            // update.
            tick++;
        }

        /// <summary>
        /// Picks a source frame from the sprite sheet, converts the position to screen space, draws
        /// effects, then draws the sprite unless it is in the hidden part of the invulnerability
        /// blink.
        /// </summary>
        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            Rectangle src;
            // Pick image based on current state
            if (this.vehicle != null)
            {
                // For a vehicle the column comes from tilt, shifted four frame widths when the
                // paint ID is odd, and the row from orientation plus two rows per vehicle ID. With
                // 32-pixel frames, tilt 1 and paint 3 give x = 32 + 128 = 160, and VehicleID 2
                // adds 128 to y.
                src = new Rectangle((int)this.tilt * graphsize.X + (this.vehicle.Paint.OptionID % 2) * (graphsize.X * 4), (int)this.orientation * graphsize.Y + this.vehicle.VehicleID * graphsize.Y * 2, graphsize.X, graphsize.Y);
            }
            else
            {
                // Without a vehicle the frame is chosen by face along the row that starts at
                // basesource.
                src = new Rectangle((int)this.face * graphsize.X + this.basesource.X, this.basesource.Y, graphsize.X, graphsize.Y);
            }

            // Calculate draw point
            Rectangle dest = new Rectangle(this.pos.X - (useworldspace ? viewport.X : 0), this.pos.Y - (useworldspace ? viewport.Y : 0), graphsize.X, graphsize.Y);

            // Draw effects behind sprite
            foreach (Pixelwork p in this.effects) { p.draw(viewport, batch); }

            // The sprite is hidden when invulnerable % 16 is 9 to 15, a blink of 7 hidden frames
            // in every 16; at 0 it always draws. Both flip flags are combined with a bitwise OR,
            // so a left-facing, face-down sprite flips on both axes.
            if (this.invulnerable % 16 <= 8)
            {
                // Draw self
                batch.Draw(this.graphset,
                            dest,
                            src,
                            Color.White,
                            0.0f,
                            Vector2.Zero,
                            (this.facing == Direction.Left ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (this.facedown ? SpriteEffects.FlipVertically : SpriteEffects.None),
                            0.0f);
            }
        }

        // Scripts
        public void DoLogic()
        {
            this.logic();
        }

        public void DoAction()
        {
            this.act();
        }

        /// <summary>
        /// Sets interactor first, then runs the same action as DoAction().
        /// </summary>
        public void DoAction(Actor a)
        {
            this.interactor = a;
            this.DoAction();
        }

        // Vehicle Actions
        public void LaunchItem()
        {
            // Does nothing without a vehicle. Otherwise the selected item is taken out of the bay,
            // and every path below must place it back unless it is used up.
            if (this.vehicle != null)
            {
                // Retrieve item to launch
                Item launchable = this.vehicle.RemoveItemFromBay(this.vehicle.CurrentBayItem);

                // On an empty slot or a zero count the deny sound plays and nothing is placed back
                // in the bay.
                if (launchable != null && launchable.Count > 0)
                {
                    switch(launchable.ItemID)
                    {
                        case 1: // Pizza Shot
                            // Coolness is 10 + Coolness / 8 when moving on X plus 20 + Coolness /
                            // 4 when moving on Y, using integer division. Vehicle coolness 40
                            // moving on both axes gives 15 + 30 = 45; standing still gives 0.
                            int coolness = (this.Motion.X != 0 ? 10 + (this.vehicle.Coolness / 8) : 0) + (this.Motion.Y != 0 ? 20 + (this.vehicle.Coolness / 4) : 0);
                            // The pizza spawns 8 pixels left of the launcher's world centre at its
                            // top edge; its coolness value is set before Load.
                            Actor pizza = new Actor(-1,
                                                    "Pizza",
                                                    new Point(this.Worldprint.Center.X - 8, this.Worldprint.Top),
                                                    false);
                            pizza.SetValue(VAL_PIZZACOOLNESS1, coolness);
                            pizza.Load();
                            // For a non-player launcher the pizza gets VAL_STARBOMBAINUSE set in
                            // its own values.
                            if (!this.IsPlayer)
                            {
                                pizza.SetValue(VAL_STARBOMBAINUSE, 1);
                            }

                            // The pizza is pushed right when horizontal and up when vertical, the
                            // same directions update drives the vehicle.
                            if (this.orientation == Orientation.Horizontal)
                            {
                                pizza.OrientHorizontal();
                                pizza.Force(1, 0);
                            }
                            else
                            {
                                pizza.OrientVertical();
                                pizza.Force(0, -1);
                            }

                            // Set to layer 0 (most north) to deal with sprites appearing in front of them
                            pizza.Layer = 0;

                            // Add to current actors, will deal with in next update cycle
                            this.parent.AddActor(pizza);
                            MediaHandler.SoundPlay("PizzaLaunch");
                            break;
                        case 2: // Bomb Launch
                            // If a bomb is already out, the item goes back into the same slot and
                            // the method returns before the count is decremented, so nothing is
                            // spent.
                            if (values[VAL_BOMBINUSE] == 1)
                            {
                                this.vehicle.PlaceItemInBay(launchable, this.vehicle.CurrentBayItem);
                                return;
                            }

                            Actor bomb = new Actor(-1,
                                                    "Bomb",
                                                    new Point(this.Worldprint.Center.X, this.Worldprint.Center.Y),
                                                   false);
                            bomb.Load();

                            // Set to layer 0 (most north) to deal with sprites appearing in front of them
                            bomb.Layer = 0;

                            // The flag stays 1 until something clears it, such as ResetItems;
                            // until then every bomb launch is refused and returned to the bay.
                            values[VAL_BOMBINUSE] = 1;

                            this.parent.AddActor(bomb);
                            break;
                        case 3: // Shield Launch
                            if (values[VAL_SHIELDINUSE] == 1)
                            {
                                this.vehicle.PlaceItemInBay(launchable, this.vehicle.CurrentBayItem);
                                return;
                            }

                            // Unlike the other items, the shield spawns at Point.Zero rather than
                            // at the vehicle.
                            Actor shield = new Actor(-1,
                                                        "Shield",
                                                        Point.Zero,
                                                        false);
                            shield.Load();

                            // Set to layer 0 (most north) to deal with sprites appearing in front of them
                            shield.Layer = 0;

                            values[VAL_SHIELDINUSE] = 1;

                            this.parent.AddActor(shield);
                            break;
                        case 4: // Starbombs Launch
                            // Same refusal rule as the bomb and shield, using the starbomb flag.
                            if (values[VAL_STARBOMBAINUSE] == 1)
                            {
                                this.vehicle.PlaceItemInBay(launchable, this.vehicle.CurrentBayItem);
                                return;
                            }

                            Actor starbombs = new Actor(-1,
                                                            "StarBomba",
                                                            new Point(this.Worldprint.Center.X - 8, this.Worldprint.Center.Y - 8),
                                                            false);
                            starbombs.Load();

                            // Set to layer 0 (most north) to deal with sprites appearing in front of them
                            starbombs.Layer = 0;

                            values[VAL_STARBOMBAINUSE] = 1;
                            this.parent.AddActor(starbombs);
                            break;
                        case 5: // Sparklers
                            // Same refusal rule as the other launched items, using the sparkler
                            // flag.
                            if (values[VAL_SPARKLERINUSE] == 1)
                            {
                                this.vehicle.PlaceItemInBay(launchable, this.vehicle.CurrentBayItem);
                                return;
                            }

                            Actor sparklerRing = new Actor(-1,
                                                                "Sparklers",
                                                                new Point(this.Footprint.Center.X - 8, this.Footprint.Center.Y - 8),
                                                                false);
                            sparklerRing.Load();

                            // Set to layer 0 (most north) to deal with sprites appearing in front of them
                            sparklerRing.Layer = 0;

                            this.parent.AddActor(sparklerRing);
                            values[VAL_SPARKLERINUSE] = 1;
                            // Triggers tutorial dialog D06 on every sparkler launch.
                            DialogHandler.TutorialTrigger("D06");
                            break;
                        // The missile offset is 16 + GetInt(0, 1) * -32 on each axis, giving 16 or
                        // -16 for a result of 0 or 1, so it lands on one of four diagonal corners
                        // around the footprint centre.
                        case 6: // Missile Launch
                            // First determine offset
                            Point offset = new Point((16 + Randomize.GetInt(0, 1) * (-32)), (16 + Randomize.GetInt(0, 1) * (-32)));

                            // Vary explosion in random positions around the bomb, must adjust explosion actor to be centered in sprite
                            Actor missile1 = new Actor( -1,
                                                        "Sparklers",
                                                        new Point(this.Footprint.Center.X + offset.X, this.Footprint.Center.Y + offset.Y),
                                                        false);
                            // VAL_BOMBINUSE is set on the missile before Load; the parent UID and
                            // offsets are stored after Load.
                            missile1.SetValue(VAL_BOMBINUSE, 1);
                            missile1.Load();

                            // For parenting information
                            missile1.SetValue(VAL_PARENTID, this.UID);
                            missile1.SetValue(VAL_OFFSETX, offset.X);
                            missile1.SetValue(VAL_OFFSETY, offset.Y);

                            //Set proper "world space" flag
                            missile1.UseCameraSpace();

                            //Orientate to face proper direction
                            if (this.orientation == Orientation.Vertical)
                            {
                                // The missile takes the launcher's orientation and, via
                                // UseCameraSpace, camera-space coordinates.
                                missile1.OrientVertical();
                            }
                            else
                            {
                                missile1.OrientHorizontal();
                            }

                            this.parent.AddActor(missile1);
                            MediaHandler.SoundPlay("MissileLaunch");
                            break;
                    }

                    // Update item count, replace if item hasn't been depleted
                    launchable.Count = launchable.Count - 1;
                    // The count drops by one whichever case ran, including an ItemID with no case.
                    // An item with count left goes back into its slot; a used-up item stays out of
                    // the bay.
                    if (launchable.Count > 0)
                    {
                        this.vehicle.PlaceItemInBay(launchable, this.vehicle.CurrentBayItem);
                    }

                    if (this.player)
                    {
                        // Pizza shots are not counted in ItemsUsed.
                        if (launchable.ItemID != 1)
                        {
                            DataStore.ItemsUsed++;
                        }
                        
                        // When the last one is used, the overlay stored at 52 plus the slot index
                        // is removed and the selection moves: +1 normally, -1 from the last slot.
                        // With BayCapacity 4 at slot 3, ChangeVehicleItem(-1) scans back from slot
                        // 2.
                        if (launchable.Count == 0)
                        {
                            Overlay.RemoveOverlay(values[52 + this.vehicle.CurrentBayItem]);
                            this.ChangeVehicleItem((this.vehicle.CurrentBayItem == this.vehicle.BayCapacity - 1 ? -1 : 1));
                        }
                        else
                        {
                            // Otherwise the remaining count is shown as the subtitle of the bay
                            // item overlay.
                            Overlay.SetImageSubtitle(values[VAL_BASEBAYITEMOVERLAY], launchable.Count.ToString());
                        }
                    }
                }
                else
                {
                    MediaHandler.SoundPlay("Deny");
                }
            }
        }

        /// <summary>
        /// Steps the bay selection by i with wrap-around, skips empty slots, and rebuilds the
        /// selection overlay and arrow. With BayCapacity 4, slot 0 and i = -1 give 4 + (0 - 1) = 3;
        /// slot 3 and i = +1 give 4 % 4 = 0.
        /// </summary>
        public void ChangeVehicleItem(int i)
        {
            if (this.vehicle != null)
            {
                // curr is kept so the select sound at the end plays only when the selection
                // actually moved.
                int curr = this.vehicle.CurrentBayItem;
                // Wrap to last/first spot on Bay
                if (this.vehicle.CurrentBayItem + i < 0)
                {
                    this.vehicle.CurrentBayItem = this.vehicle.BayCapacity + (this.vehicle.CurrentBayItem + i);
                }
                else if (this.vehicle.CurrentBayItem + i >= this.vehicle.BayCapacity)
                {
                    this.vehicle.CurrentBayItem = (this.vehicle.CurrentBayItem + i) % this.vehicle.BayCapacity;
                }
                else
                {
                    this.vehicle.CurrentBayItem = this.vehicle.CurrentBayItem + i;
                }

                // Pass by empty spots until it finds a non-empty place on the Bay
                int tries = 0;
                // RemoveItemFromBay takes the item out to test the slot, so a found item must be
                // placed back. Empty slots are skipped one at a time in the direction of i,
                // wrapping at either end.
                Item possible = this.vehicle.RemoveItemFromBay(this.vehicle.CurrentBayItem);
                // tries limits the scan to BayCapacity steps, one full lap, so an empty bay ends
                // with possible still null.
                while (possible == null && tries < this.vehicle.BayCapacity)
                {
                    // When i is 0 neither branch moves the index, so the same slot is tested on
                    // each try.
                    if (i > 0)
                    {
                        // Wrap around down to first available item (string of nulls)
                        this.vehicle.CurrentBayItem = (this.vehicle.CurrentBayItem == this.vehicle.BayCapacity - 1) ? 0 : (this.vehicle.CurrentBayItem + 1);
                    }
                    else if (i < 0)
                    {
                        // Wrap around up to last available occurrence (backwards string of nulls)
                        this.vehicle.CurrentBayItem = (this.vehicle.CurrentBayItem == 0) ? (this.vehicle.BayCapacity - 1) : (this.vehicle.CurrentBayItem - 1);
                    }
                    possible = this.vehicle.RemoveItemFromBay(this.vehicle.CurrentBayItem);
                    tries++;
                }

                if (possible != null)
                {
                    // The found item goes back into the newly selected slot, and the bay item
                    // overlay is rebuilt from its image with a border and the lighter background.
                    this.vehicle.PlaceItemInBay(possible, this.vehicle.CurrentBayItem);
                    Overlay.RemoveOverlay(values[VAL_BASEBAYITEMOVERLAY]);
                    Image t = possible.GetImageOverlay();
                    t.ShowBorder = true;
                    t.SetBackgroundColor(TheGame.LIGHTER);
                    // The handle is saved so the next change can remove this overlay first. The
                    // arrow below sits at SCREENHEIGHT - 42 + slot * 6, so slot 2 is drawn at
                    // SCREENHEIGHT - 30.
                    values[VAL_BASEBAYITEMOVERLAY] = Overlay.AddImage(t);
                    // Remove old arrow
                    Overlay.RemoveOverlay(values[51]);
                    // Add new arrow in place (first one starts 42 straight up, and then each is separate by 6)
                    values[51] = Overlay.AddText(DialogHandler.LEFT, (TheGame.SCREENWIDTH - 54), (TheGame.SCREENHEIGHT - 42 + (this.vehicle.CurrentBayItem * 6)), TheGame.DARK);
                    // Tutorial D05 fires on every change that finds an item.
                    DialogHandler.TutorialTrigger("D05");
                }
                else
                {
                    // With no item anywhere, the overlay becomes a fixed icon from the Icons
                    // texture on the dark background, and the arrow is removed without adding a
                    // new one.
                    Overlay.RemoveOverlay(values[VAL_BASEBAYITEMOVERLAY]);
                    Image t = new Image(Loader.LoadTexture("Icons"), TheGame.SCREENWIDTH - 48, TheGame.SCREENHEIGHT - 44);
                    t.SetSource(64, 288, 32, 32);
                    t.SetBackgroundColor(TheGame.DARK);
                    t.ShowBorder = true;
                    values[VAL_BASEBAYITEMOVERLAY] = Overlay.AddImage(t);
                    // Remove old arrow
                    Overlay.RemoveOverlay(values[51]);
                }

                if (curr != this.vehicle.CurrentBayItem && possible != null)
                {
                    MediaHandler.SoundPlay("Select");
                }
            }
        }

        /// <summary>
        /// Sets the index directly, with no wrap, no empty-slot scan and no overlay update, unlike
        /// ChangeVehicleItem. The select sound plays even when i equals the current slot.
        /// </summary>
        public void SetVehicleItem(int i)
        {
            if (this.vehicle != null)
            {
                MediaHandler.SoundPlay("Select");
                this.vehicle.CurrentBayItem = i;
            }
        }

        /// <summary>
        /// Clears the in-use flags so LaunchItem accepts bombs, shields, starbombs and sparklers
        /// again. It also removes weapon effects by their stored IDs and zeroes the timer so
        /// TriggerDown can fire at once.
        /// </summary>
        public void ResetItems()
        {
            // Pizza Cutter
            this.RemoveEffect(values[VAL_SHIELDEFFECT]);

            values[VAL_PIZZACOOLNESS2] = 0;

            // For Bombs, shield, and Starbombs
            values[VAL_BOMBINUSE] = 0;
            values[VAL_SHIELDINUSE] = 0;
            values[VAL_STARBOMBAINUSE] = 0;
            values[VAL_SPARKLERINUSE] = 0;

            // Beamer LCGR(power) and Zapper
            this.RemoveEffect(this.values[VAL_WEAPONEFFECT]);
            this.RemoveEffect(this.values[VAL_WEAPONEFFECT2]);

            // The effect IDs are used for removal above before they are zeroed here; zeroing first
            // would lose them.
            values[VAL_WEAPONEFFECT] = 0;
            values[VAL_WEAPONEFFECT2] = 0;
            this.values[VAL_WEAPONTIME] = 0;
        }

        // Weapons Actions
        public void TriggerDown()
        {
            // Fires only with a vehicle, a weapon other than option 21, and an idle timer; a held
            // trigger (positive) or a cooldown (negative) blocks it.
            if (this.vehicle != null && this.vehicle.Weapon.OptionID != 21 && this.values[VAL_WEAPONTIME] == 0)
            {
                // shooting is set even for weapons whose case does nothing, such as options 30 to
                // 35.
                this.shooting = true;
                Pixelwork p = null;

                switch(this.vehicle.Weapon.OptionID)
                {
                        // Beamer
                    case 23:
                        p = DataStore.GetPixelwork(10);
                        // The angle is 0 horizontally and π/2 vertically, the same rule most
                        // weapons below use.
                        p.SetAngle(this.orientation == Orientation.Horizontal ? 0 : (float)(Math.PI / 2));

                        // AddEffect returns an ID that is kept in values so TriggerUp can stop
                        // this effect later. The vertical placement is shifted 2 pixels left.
                        values[VAL_WEAPONEFFECT] = this.AddEffect(p, new Point((this.orientation == Orientation.Horizontal ? 0 : -2), 0));// Add source object to effect queue with offset to fit better

                        // Capacitor actor
                        p = DataStore.GetPixelwork(8);
                        p.SetAngle(this.orientation == Orientation.Horizontal ? 0 : (float)(Math.PI / 2));

                        values[VAL_WEAPONEFFECT2] = this.AddEffect(p, Point.Zero); // Add charging effect to effect queue

                        // Start timer
                        values[VAL_WEAPONTIME] = 1;
                        // Power is truncated to int; CheckBulletCollisions passes this value to
                        // each collidable effect.
                        values[VAL_WEAPONPOWER] = (int)this.vehicle.Weapon.Power;
                        MediaHandler.SoundPlay("Beamer", true);
                        break;
                        // Zapper
                    case 24:
                        // The zapper calls Shoot(1) on press and has only one effect, so the
                        // second ID slot holds -1.
                        values[VAL_WEAPONEFFECT] = this.AddEffect(DataStore.GetPixelwork(11), Point.Zero);// Add source object to effect queue with offset to fit better
                        values[VAL_WEAPONEFFECT2] = -1; // no second effect
                        values[VAL_WEAPONPOWER] = (int)this.vehicle.Weapon.Power;
                        this.vehicle.Shoot(1);

                        // start timer
                        values[VAL_WEAPONTIME] = 1;
                        MediaHandler.SoundPlay("Zapper");
                        break;
                        // Superheated cutter
                    case 25:
                        p = DataStore.GetPixelwork(9);
                        p.SetAngle(this.orientation == Orientation.Horizontal ? 0 : (float)(Math.PI / 2));

                        // The cutter's charging effect is added with an extra true argument, and
                        // its ID is kept so TriggerHold can find it by UID and grow it.
                        this.values[VAL_WEAPONEFFECT2] = this.AddEffect(p, Point.Zero, true); // Add charging effect to effect queue

                        //Start timer
                        values[VAL_WEAPONTIME] = 1;
                        // Power starts at 0 and is set to the released strength in TriggerUp.
                        values[VAL_WEAPONPOWER] = 0;
                        MediaHandler.SoundPlay("Charging", true);
                        break;
                        // LCGR
                    case 26:
                        p = DataStore.GetPixelwork(13);
                        // This shot is angled 45 degrees off the forward axis: -π/4 horizontally
                        // and π/4 vertically.
                        p.SetAngle(-(float)(Math.PI / 4) + (this.orientation == Orientation.Horizontal ? 0 : (float)(Math.PI / 2)));
                        p.SetPos(this.Worldprint.Center);

                        // This effect goes to Overlay rather than this actor's effects, so
                        // update's collision loop here does not run it.
                        values[VAL_WEAPONEFFECT] = Overlay.AddEffect(p); // Add event to overlay processor, with index as id
                        
                        // Start timer
                        values[VAL_WEAPONTIME] = 1;
                        values[VAL_WEAPONPOWER] = (int)this.vehicle.Weapon.Power;
                        this.vehicle.Shoot(1);
                        MediaHandler.SoundPlay("Multitap");
                        break;
                        // LCGR (power)
                    case 27:
                        // This option only starts the timer; its shots come from TriggerHold every
                        // 16 frames.
                        values[VAL_WEAPONTIME] = 1;
                        values[VAL_WEAPONPOWER] = (int)this.vehicle.Weapon.Power;
                        break;
                        // Ribbon Cannon
                    case 28:
                        p = DataStore.GetPixelwork(15);
                        p.SetAngle(this.orientation == Orientation.Horizontal ? 0 : (float)(Math.PI / 2));
                        // Spawn point: the right edge at centre height minus 8 when horizontal,
                        // the top edge at centre X minus 8 when vertical.
                        p.SetPos(new Point((this.orientation == Orientation.Horizontal ? this.Worldprint.Right : this.Worldprint.Center.X - 8), (this.orientation == Orientation.Horizontal ? this.Worldprint.Center.Y - 8 : this.Worldprint.Top)));
                        
                        if (this.orientation == Orientation.Vertical)
                        {
                            // Vertical ribbons get twice the effect's acceleration.
                            p.SetAcceleration(p.Acceleration * 2);
                        }

                        values[VAL_WEAPONEFFECT] = Overlay.AddEffect(p); // Add event to overlay processor, with index as id

                        values[VAL_WEAPONPOWER] = (int)this.vehicle.Weapon.Power;

                        // Start timer
                        values[VAL_WEAPONTIME] = 1;
                        this.vehicle.Shoot(4);
                        MediaHandler.SoundPlay("Deny");
                        break;
                        // Capacitor weapon
                    case 29:
                        p = DataStore.GetPixelwork(16);
                        // The capacitor effect's angle is -π/2 horizontally and -π vertically.
                        p.SetAngle(this.orientation == Orientation.Horizontal ? -(float)(Math.PI / 2) : -(float)(Math.PI));
                        p.SetPos(new Point((this.orientation == Orientation.Horizontal ? this.Worldprint.Right : this.Worldprint.Center.X - 8), (this.orientation == Orientation.Horizontal ? this.Worldprint.Center.Y - 8 : this.Worldprint.Top)));

                        values[VAL_WEAPONEFFECT] = this.AddEffect(p, new Point(this.orientation == Orientation.Horizontal ? 0 : -2, 0)); // Add source object to effect queue with offset to fit better
                        values[VAL_WEAPONTIME] = 1;

                        values[VAL_WEAPONPOWER] = (int)this.vehicle.Weapon.Power;
                        MediaHandler.SoundPlay("Charging");
                        break;
                        // LCGR (triple)
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                        // Options 30 to 35 do nothing, so the timer stays 0 and neither
                        // TriggerHold nor TriggerUp runs for them.
                        break;
                        // LCGR (default)
                    case 36:
                        p = DataStore.GetPixelwork(14);
                        p.SetAngle(this.orientation == Orientation.Horizontal ? 0 : (float)(Math.PI / 2));
                        // Same spawn rule as the ribbon, but offset 1 pixel instead of 8 from the
                        // centre line.
                        p.SetPos(new Point((this.orientation == Orientation.Horizontal ? this.Worldprint.Right : this.Worldprint.Center.X - 1), (this.orientation == Orientation.Horizontal ? this.Worldprint.Center.Y : this.Worldprint.Top)));

                        values[VAL_WEAPONEFFECT] = Overlay.AddEffect(p); // Add event to overlay processor, with index as id

                        // Start timer
                        values[VAL_WEAPONTIME] = 1;
                        values[VAL_WEAPONPOWER] = (int)this.vehicle.Weapon.Power;

                        // Only load for player
                        this.vehicle.Shoot(1);
                        MediaHandler.SoundPlay("LaserGatling");
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// update calls this every frame while the timer is positive. Only the cutter (25) and the
        /// powered LCGR (27) do anything here.
        /// </summary>
        public void TriggerHold()
        {
            if (this.vehicle != null && this.vehicle.Weapon.OptionID != 21)
            {
                Pixelwork p = null;
                int strength;

                switch (this.vehicle.Weapon.OptionID)
                {
                        // Beamer
                    case 23:
                        
                        break;
                        // Zapper
                    case 24:
                        break;
                        // Superheated cutter
                    case 25:
                        // Every 32 frames up to frame 256 the cutter's charging effect is found by
                        // UID and grown. strength = clamp(timer / 32, 2, 8): frame 32 gives 1,
                        // raised to 2; frame 96 gives 3; frame 256 gives 8.
                        if (this.values[VAL_WEAPONTIME] % 32 == 0 && this.values[VAL_WEAPONTIME] <= 256)
                        {
                            foreach (Pixelwork pixel in this.effects)
                            {
                                if (pixel.UID == this.values[VAL_WEAPONEFFECT2])
                                {
                                    // Every 32 frames increase size of cutter up to 8 pixels wide
                                    strength = (int)MathHelper.Clamp(this.values[VAL_WEAPONTIME] / 32, 2f, 8f);
                                    // Acceleration is 128 + 16 * strength, from 160 at 2 up to 256
                                    // at 8. The offset moves by -strength / 2 across the firing
                                    // axis, so strength 5 gives -2 through integer division.
                                    pixel.SetAcceleration(128 + strength * 16);
                                    pixel.SetSize(strength);
                                    pixel.SetOffset((this.orientation == Orientation.Horizontal ? 0 : -strength / 2), (this.orientation == Orientation.Horizontal ? -strength / 2 : 0));
                                }
                            }
                        }
                        break;
                        // Lazor charger
                    case 26:
                        break;
                        // LCGR (power)
                    case 27:
                        // Since the timer starts at 1, shots fire at frames 1, 17, 33 and so on;
                        // the first comes on the first held update.
                        if (this.values[VAL_WEAPONTIME] % 16 == 1)
                        {
                            // Add rapid fire event, every some frames
                            p = DataStore.GetPixelwork(14);
                            p.SetAngle(this.orientation == Orientation.Horizontal ? 0 : (float)(Math.PI / 2));
                            p.SetPos(new Point((this.orientation == Orientation.Horizontal ? this.Worldprint.Right : this.Worldprint.Center.X - 1), (this.orientation == Orientation.Horizontal ? this.Worldprint.Center.Y : this.Worldprint.Top)));

                            values[VAL_WEAPONEFFECT] = Overlay.AddEffect(p); // Add event to overlay processor, with index as id

                            // Only load for player
                            this.vehicle.Shoot(1);
                            MediaHandler.SoundPlay("LaserGatling");
                        }
                        break;
                        // Ribbon Cannon
                    case 28:
                        break;
                        // Capacitor weapon
                    case 29:
                        break;
                        // LCGR (triple)
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                        break;
                        // LCGR (default)
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Acts only while the timer is positive, so a release with no shot in progress, or during
        /// a cooldown, does nothing. Each weapon then sets a negative cooldown for update to count
        /// back to zero, except the beamer, which resets to 0.
        /// </summary>
        public void TriggerUp()
        {
            if (this.vehicle != null && this.vehicle.Weapon.OptionID != 21 && this.values[VAL_WEAPONTIME] > 0)
            {
                this.shooting = false;
                Pixelwork p = null;

                // Disable timer to cease fire
                switch (this.vehicle.Weapon.OptionID)
                {
                        // Beamer
                    case 23:
                        // Remove events from image effects
                        StopEffect(this.values[VAL_WEAPONEFFECT]);
                        StopEffect(this.values[VAL_WEAPONEFFECT2]);

                        // The beamer charges Shoot by how long it was held, so 40 frames calls
                        // Shoot(40). The timer goes straight to 0, leaving no cooldown.
                        this.vehicle.Shoot(this.values[VAL_WEAPONTIME]);
                        this.values[VAL_WEAPONTIME] = 0;
                        MediaHandler.SoundStop("Beamer");
                        break;
                        // Zapper
                    case 24:
                        // The zapper's effect IDs are forgotten, not stopped, and a 32-frame
                        // cooldown follows.
                        this.values[VAL_WEAPONEFFECT] = -1; // Zapper beam
                        this.values[VAL_WEAPONEFFECT2] = -1; // Empty
                        this.values[VAL_WEAPONTIME] = -32;
                        break;
                        // Superheated cutter
                    case 25:
                        MediaHandler.SoundStop("Charging");

                        // create physicable pixelwork with velocity based on timer
                        int strength = (int)MathHelper.Clamp(values[VAL_WEAPONTIME] / 32, 2f, 8f);

                        // Uses the same strength formula as TriggerHold, so any release before
                        // frame 64 still gives strength 2.
                        p = DataStore.GetPixelwork(12);
                        p.SetAngle(this.orientation == Orientation.Horizontal ? 0 : (float)(Math.PI / 2));
                        p.SetSize(strength);
                        // The shot is an effect on this actor; at full strength it is shifted 2
                        // pixels up.
                        values[VAL_WEAPONEFFECT] = this.AddEffect(p, new Point(0, (strength == 8 ? -2 : 0))); // Add source object to effect queue with offset to fit better

                        // Recoil pushes opposite to the shot: left by strength when horizontal,
                        // down by strength when vertical.
                        this.Force((this.orientation == Orientation.Horizontal ? -strength : 0), (this.orientation == Orientation.Horizontal ? 0 : strength));

                        // subtract from durability
                        this.vehicle.Shoot(strength);
                        
                        // Remove charging
                        this.StopEffect(this.values[VAL_WEAPONEFFECT2]);
                        
                        // Power becomes the strength, so this shot's collisions use it.
                        this.values[VAL_WEAPONPOWER] = strength;
                        
                        //Set birth counter to end frame
                        this.values[VAL_WEAPONTIME] = -32;
                        MediaHandler.SoundPlay("SHC");
                        break;
                        // Lazor charger
                    case 26:
                        // Cooldown lengths differ per weapon: 16 here, 64 for the ribbon, 16 for
                        // the capacitor and default LCGR, and 32 for the zapper and cutter.
                        this.values[VAL_WEAPONTIME] = -16;
                        break;
                        // LCGR (power)
                    case 27:
                        // Remove events from image effects
                        StopEffect(this.values[VAL_WEAPONEFFECT]);

                        // The cooldown is the frames left to the next multiple of 16: a release at
                        // timer 20 gives 20 % 16 = 4, so -12; a release at 16 gives -16.
                        values[VAL_WEAPONTIME] = -(16 - this.values[VAL_WEAPONTIME] % 16);
                        break;
                        // Ribbon Cannon
                    case 28:
                        this.values[VAL_WEAPONTIME] = -64;
                        break;
                        // Capacitor weapon
                    case 29:
                        this.values[VAL_WEAPONEFFECT] = -1; // Capacitor beam
                        this.values[VAL_WEAPONEFFECT2] = -1; // Empty

                        values[VAL_WEAPONTIME] = -16;
                        break;
                        // LCGR (triple)
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                        break;
                        // LCGR (default)
                    case 36:
                        this.values[VAL_WEAPONEFFECT] = -1; // LCGR beam
                        this.values[VAL_WEAPONEFFECT2] = -1; // Empty

                        values[VAL_WEAPONTIME] = -16;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Passes the parent, this actor's UID and the current weapon power to the effect's own
        /// collision check; update calls this for each live collidable effect.
        /// </summary>
        public void CheckBulletCollisions(Pixelwork p)
        {
            p.CheckCollisions(this.parent, this.UID, values[VAL_WEAPONPOWER]);
        }

        // Special movement patterns
        private void MoveForward()
        {
            if (!this.player)
            {
                // Non-player actors are pushed by values[5] and values[6] on every call and
                // flagged for removal once 32 pixels past the screen edge they are heading toward,
                // for example values[5] negative with pos.X below -32. Players are left untouched.
                this.Force(values[5], values[6]);
                if ((values[5] < 0 && this.pos.X < -32 ||
                    values[5] > 0 && this.pos.X > (TheGame.SCREENWIDTH + 32) ||
                        values[6] < 0 && this.pos.Y < -32 ||
                        values[6] > 0 && this.pos.Y > (TheGame.SCREENHEIGHT + 32)))
                {
                    this.remove = true;
                }
            }
        }

        /// <summary>
        /// A script keyed on tick. Every 16 ticks up to 64 it moves the base frame one 32-pixel
        /// column and swaps its trail effect for one a size larger, 4 through 8. At tick 64 it
        /// turns right and moves the trail to the other side.
        /// </summary>
        private void TitleShip()
        {
            switch(this.tick)
            {
                case 0:
                    // The acceleration of 168 and layer 2 are set only on the first tick.
                    this.acceleration = 24.0f * 7;
                    this.layer = 2;
                    this.SetBaseSource(0, 0);
                    this.Turn(Direction.Left);
                    // Added effects
                    Pixelwork p = DataStore.GetPixelwork(23);
                    p.SetSize(4);
                    this.values[VAL_WEAPONEFFECT] = this.AddEffect(p, new Point(8, -2));
                    break;
                case 16:
                    this.SetBaseSource(1 * 32, 0);
                    // Each stage stops the previous trail before adding the next, so the single
                    // stored ID always refers to the current trail.
                    StopEffect(values[VAL_WEAPONEFFECT]);
                    Pixelwork p2 = DataStore.GetPixelwork(23);
                    p2.SetSize(5);
                    this.values[VAL_WEAPONEFFECT] = this.AddEffect(p2, new Point(8, -3));
                    break;
                case 32:
                    this.SetBaseSource(2 * 32, 0);
                    StopEffect(this.values[VAL_WEAPONEFFECT]);
                    Pixelwork p3 = DataStore.GetPixelwork(23);
                    p3.SetSize(6);
                    this.values[VAL_WEAPONEFFECT] = this.AddEffect(p3, new Point(8, -3));
                    break;
                case 48:
                    this.SetBaseSource(3 * 32, 0);
                    StopEffect(this.values[VAL_WEAPONEFFECT]);
                    Pixelwork p5 = DataStore.GetPixelwork(23);
                    p5.SetSize(7);
                    this.values[VAL_WEAPONEFFECT] = this.AddEffect(p5, new Point(8, -4));
                    break;
                case 64:
                    this.SetBaseSource(4 * 32, 0);
                    this.Turn(Direction.Right);
                    StopEffect(this.values[VAL_WEAPONEFFECT]);
                    Pixelwork p4 = DataStore.GetPixelwork(23);
                    p4.SetSize(8);
                    this.values[VAL_WEAPONEFFECT] = this.AddEffect(p4, new Point(-8, -4));
                    break;
                case 80:
                    // At tick 80 it moves to layer 4, plays the startup sound and stops.
                    this.layer = 4;
                    MediaHandler.SoundPlay("Startup");
                    this.Stop();
                    break;
                default:
                    // Ticks without a case change nothing, apart from removal from tick 192 on.
                    if (this.tick >= 192)
                    {
                        this.remove = true;
                    }
                    break;
            }

            // Before tick 64 it is pushed left by 2 and down by log10(tick + 2) / 20, about 0.015
            // at tick 0 and 0.09 at tick 62. Ticks 64 to 80 add no force, and after 80 it is
            // pushed right by 3.
            if (this.tick < 64)
            {
                this.Force(-1.0f * 2, (float)Math.Log10(tick + 2) / 20);
            }
            else if (this.tick > 80)
            {
                this.Force(1.0f * 3, 0);
            } 

        }

        /// <summary>
        /// Sets acceleration to 360 on the first tick, then pushes right on every call until pos.X
        /// reaches 112, after which Stop is called on every call.
        /// </summary>
        private void TitleName()
        {
            if (this.tick == 0)
            {
                this.acceleration = 15.0f * 24;
            }

            if (this.pos.X < 112)
            {
                this.Force(1, 0);
            }
            else
            {
                this.Stop();
            }

        }
    }
}
