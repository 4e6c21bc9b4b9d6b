/*
 * Per-update behaviour routines for several Actor kinds, plus a PathFinder actor that follows a
 * menu selection. The routines keep all their state in the actor's integer values slots and its
 * tick counter, so each call picks up where the last one left off. Missile and Cloudspawner key
 * off tick. Bomb, Shield, StarBomba and Sparklers run a phase in values[0]: 0 starts, 1 counts
 * values[1] down, and 2 clears the matching in-use slot on the player and sets remove. RepairDrone
 * and BUYMYGAME move the actor by setting its position or calling Force.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Pizzarian.util;

namespace Pizzarian.disp {
    partial class Actor : Displayable {
        //ENUM
        protected enum Face {
            /// <summary>
            /// Missile uses Base for directions 0 and 4, Talk for the diagonal directions, and
            /// Blink for 2 and 6.
            /// </summary>
            Base,
            Talk,
            Blink,
            Thank,
            Unthank
        }
        /// <summary>
        /// RepairDrone doubles the horizontal offset of its repair effect for Vertical and lifts
        /// itself 6 pixels for Horizontal.
        /// </summary>
        protected enum Orientation {
            Horizontal,
            Vertical
        }
        protected enum Tilt {
            Left,
            Center,
            Right,
            Flip
        }

        protected delegate void Act();
        protected delegate void Logic();

        //MODELS
        private void Missile() {
            // Directions are eighths of a turn, with 0 pointing right and the count running
            // counterclockwise on screen (see the Force call). So lane 0 starts heading down (6)
            // and any other lane starts heading up (2).
            if (tick == 0) {
                this.values[VAL_DIRECTION] = this.values[VAL_LANECHANGE] == 0 ? 6 : 2;
                this.values[VAL_ENEMYHP] = 1;

                this.facing = Direction.Right;
                this.facedown = (this.values[VAL_LANECHANGE] == 0);
                this.face = Face.Blink;
            }

            // Every 16 ticks after tick 16 the missile re-aims. It picks one of eight directions
            // toward the player from four comparisons and turns at most one 45-degree step toward
            // it, taking the shorter way round.
            if (tick > 16 && tick % 16 == 0) {
                // R means the player is strictly right of the missile, D strictly above it
                // (smaller Y), U on the same X, and L on the same Y.
                bool R = (parent.Player.Worldprint.X >= this.Worldprint.X && parent.Player.Worldprint.X != this.Worldprint.X);
                bool D = (parent.Player.Worldprint.Y <= this.Worldprint.Y && parent.Player.Worldprint.Y != this.Worldprint.Y);
                bool U = (parent.Player.Worldprint.X == this.Worldprint.X);
                bool L = (parent.Player.Worldprint.Y == this.Worldprint.Y);

                // The branches target, in order: 0 for the same row to the right, 1 above-right, 2
                // straight above, 3 above-left, 4 the same row to the left or the same spot, 5
                // below-left, 6 straight below, 7 below-right. Each branch moves the direction one
                // step toward its target unless it is already there.
                if (L && R) {
                    if (this.values[VAL_DIRECTION] != 0) {
                        // Example for target 0: direction 6 rises to 7 and then 8, which the wrap
                        // below turns into 0, while direction 2 falls to 1 and then 0.
                        this.values[VAL_DIRECTION] = this.values[VAL_DIRECTION] >= 5 ? this.values[VAL_DIRECTION] + 1 : this.values[VAL_DIRECTION] - 1;
                    }
                } else if (D && R) {
                    if (this.values[VAL_DIRECTION] != 1) {
                        this.values[VAL_DIRECTION] = this.values[VAL_DIRECTION] >= 1 && this.values[VAL_DIRECTION] < 6 ? this.values[VAL_DIRECTION] - 1 : this.values[VAL_DIRECTION] + 1;
                    }
                } else if (D && U) {
                    if (this.values[VAL_DIRECTION] != 2) {
                        this.values[VAL_DIRECTION] = this.values[VAL_DIRECTION] >= 2 && this.values[VAL_DIRECTION] < 7 ? this.values[VAL_DIRECTION] - 1 : this.values[VAL_DIRECTION] + 1;
                    }
                } else if (D) {
                    if (this.values[VAL_DIRECTION] != 3) {
                        this.values[VAL_DIRECTION] = this.values[VAL_DIRECTION] < 3 ? this.values[VAL_DIRECTION] + 1 : this.values[VAL_DIRECTION] - 1;
                    }
                } else if (L) {
                    if (this.values[VAL_DIRECTION] != 4) {
                        this.values[VAL_DIRECTION] = this.values[VAL_DIRECTION] < 4 ? this.values[VAL_DIRECTION] + 1 : this.values[VAL_DIRECTION] - 1;
                    }
                } else if (R == false && U == false) {
                    if (this.values[VAL_DIRECTION] != 5) {
                        this.values[VAL_DIRECTION] = this.values[VAL_DIRECTION] < 5 && this.values[VAL_DIRECTION] > 0 ? this.values[VAL_DIRECTION] + 1 : this.values[VAL_DIRECTION] - 1;
                    }
                } else if (R == false) {
                    if (this.values[VAL_DIRECTION] != 6) {
                        this.values[VAL_DIRECTION] = this.values[VAL_DIRECTION] < 6 && this.values[VAL_DIRECTION] > 1 ? this.values[VAL_DIRECTION] + 1 : this.values[VAL_DIRECTION] - 1;
                    }
                } else if (R && U == false) {
                    if (this.values[VAL_DIRECTION] != 7) {
                        this.values[VAL_DIRECTION] = this.values[VAL_DIRECTION] < 7 && this.values[VAL_DIRECTION] > 2 ? this.values[VAL_DIRECTION] + 1 : this.values[VAL_DIRECTION] - 1;
                    }
                }

                // Wraps the single step back into 0..7: -1, reached by stepping down from 0,
                // becomes 7, and 8 becomes 0.
                this.values[VAL_DIRECTION] = this.values[VAL_DIRECTION] == -1 ? 7 : this.values[VAL_DIRECTION] % 8;

                // Directions 3, 4 and 5 point leftward, and facedown marks 5, 6 and 7, the
                // downward half.
                if (this.values[VAL_DIRECTION] > 2 && this.values[VAL_DIRECTION] < 6) {
                    this.facing = Direction.Left;
                } else {
                    this.facing = Direction.Right;
                }

                this.facedown = (this.values[VAL_DIRECTION] > 4);
                if (this.values[VAL_DIRECTION] % 4 == 2) {
                    this.face = Face.Blink;
                } else if (this.values[VAL_DIRECTION] % 2 == 1) {
                    this.face = Face.Talk;
                } else {
                    this.face = Face.Base;
                }
            }

            // The missile detonates after 352 ticks or once VAL_ENEMYHP reaches 0. Only the second
            // case adds 1 EXP to the current mission.
            if (this.tick > 352 || this.values[VAL_ENEMYHP] == 0) {
                if (this.values[VAL_ENEMYHP] == 0) {
                    this.parent.CurrentMission.EXPGained += 1;
                }

                Pizzarian.util.MediaHandler.SoundPlay("MissileExplosion");
                Overlay.AddEffect(DataStore.GetPixelwork((int)Pixelworks.MedBombExplode), this.Worldprint.Center);

                remove = true;
            }

            // Direction d gives the unit vector (cos(d·45°), −sin(d·45°)), with the Y sign flipped
            // for screen coordinates. For example, d=1 gives about (0.71, −0.71), which is up and
            // to the right.
            Force((float)Math.Cos(this.values[VAL_DIRECTION] * (float)(Math.PI / 4)), -(float)Math.Sin(this.values[VAL_DIRECTION] * (float)(Math.PI / 4)));
        }
        private void Cloudspawner() {
            // While no burst is pending (VAL_SLOWDOWN 0), a new burst may start on a 0 roll. When
            // VAL_DIRECTION is 0 this is every 96 ticks with a roll from 0..3, otherwise every 16
            // ticks with a roll from 0..1.
            if (this.values[VAL_SLOWDOWN] == 0) {
                if (tick % (this.values[VAL_DIRECTION] == 0 ? 96 : 16) == 0) {
                    if (Randomize.GetInt(0, this.values[VAL_DIRECTION] == 0 ? 3 : 1) == 0) {
                        // Setup picks a lane (0 or 1), a speed (48–96 for lane 0, 128–256 for lane
                        // 1), a puff count in VAL_SLOWDOWN, and a puff size in VAL_WEAPONPOWER
                        // that is larger for faster speeds. It also picks a centre row kept
                        // 32·VAL_DIRECTION pixels from the top and bottom of the screen.
                        this.values[VAL_LANECHANGE] = Randomize.GetInt(0, 1);
                        this.values[VAL_SPEED] = this.values[VAL_LANECHANGE] == 0 ? Randomize.GetInt(48, 96) : Randomize.GetInt(128, 256);
                        this.values[VAL_SLOWDOWN] = Randomize.GetInt(4, 12);
                        this.values[VAL_WEAPONPOWER] = this.values[VAL_LANECHANGE] == 0 ? this.values[VAL_SPEED] > 80 ? Randomize.GetInt(4, 6) : Randomize.GetInt(2, 4) : this.values[VAL_SPEED] > 192 ? Randomize.GetInt(6, 8) : Randomize.GetInt(4, 6);
                        this.values[VAL_TARGETPOS] = Randomize.GetInt(8 * (4 * this.values[VAL_DIRECTION]), TheGame.SCREENHEIGHT - 8 * (4 * this.values[VAL_DIRECTION]));

                        // The gap between puffs, in ticks, is half the size minus one, with a
                        // minimum of 1: size 6 gives 2, and size 2 or 3 gives 1. The minimum keeps
                        // the modulo below from dividing by zero, and the return means the first
                        // puff comes on a later call.
                        this.values[VAL_BOMBINUSE] = Math.Max((this.values[VAL_WEAPONPOWER] / 2) - 1, 1);
                        return;
                    }
                }
            }

            // Because && short-circuits, the modulo only runs once a burst has set VAL_BOMBINUSE.
            if (this.values[VAL_SLOWDOWN] > 0 && tick % values[VAL_BOMBINUSE] == 0) {
                // Each puff starts at the right screen edge when VAL_DIRECTION is 0, and 32 pixels
                // left of the screen otherwise. Its row is the burst's row jittered by up to the
                // puff size.
                this.Position = new Point(this.values[VAL_DIRECTION] == 0 ? TheGame.SCREENWIDTH : -32, this.values[VAL_TARGETPOS] + Randomize.GetInt(-this.values[VAL_WEAPONPOWER], this.values[VAL_WEAPONPOWER]));

                Pixelwork p = DataStore.GetPixelwork((int)Pixelworks.Occupant);
                p.SetSize(this.values[VAL_WEAPONPOWER] * 2);
                p.SetAcceleration(this.values[VAL_SPEED]);
                p.SetLayer(this.values[VAL_LANECHANGE] * 4);

                // Lane 0 puffs attach to this actor's own effects, while lane 1 puffs go to the
                // Overlay at the spawn position. The lane also sets the draw layer, 0 or 4.
                if (this.values[VAL_LANECHANGE] == 0) {
                    this.AddEffect(p, Point.Zero);
                } else {
                    Overlay.AddEffect(p, this.Position);
                }

                this.values[VAL_SLOWDOWN]--;
            }
        }
        private void Bomb() {
            // values[0] is the phase, and values[1] is a countdown that starts at 128 and drops by
            // one per call in phase 1.
            if (this.values[0] == 0) {
                Pizzarian.util.MediaHandler.SoundPlay("Bomb");
                AddEffect(DataStore.GetPixelwork((int)Pixelworks.BombBase), new Point(-16, -18));

                this.values[0] = 1;
                this.values[1] = 128;

                // This is the first of two hits on every actor in the camera viewport. The second
                // comes at count 94, after the explosion effect and shake at 112.
                this.parent.DamageActorsInArea(Camera.Viewport, 1);
            } else if (this.values[0] == 1) {
                if (this.values[1] == 112) {
                    AddEffect(DataStore.GetPixelwork((int)Pixelworks.BombExplode), new Point(-16, -18));
                    Camera.ShakeStart(2, (int)Shakes.Bomb);
                } else if (this.values[1] == 94) {
                    this.parent.DamageActorsInArea(Camera.Viewport, 1);
                } else if (this.values[1] == 0) {
                    // Phase 2 runs on the call after the count has passed 0.
                    this.values[0] = 2;
                }

                this.values[1]--;
            } else if (this.values[0] == 2) {
                this.parent.Player.SetValue(VAL_BOMBINUSE, 0);
                remove = true;
            }
        }
        private void Shield() {
            if (this.values[0] == 0) {
                Pizzarian.util.MediaHandler.SoundPlay("Startup");
                this.values[0] = 1;
                // The shield lasts 384 counts, or 512 in MindlessFun mode.
                this.values[1] = 384 + (TheGame.Mode != TheGame.GameMode.MindlessFun ? 0 : 128);
                this.parent.Player.ShieldOn();
            } else if (this.values[0] == 1) {
                // The shield sound repeats at each multiple of 64 above 64 (384, 320, 256, 192,
                // 128). The shield switches off at 32, so the actor lingers 32 more counts after
                // the shield ends.
                if (this.values[1] > 64 && this.values[1] % 64 == 0) {
                    Pizzarian.util.MediaHandler.SoundPlay("Shield");
                } else if (this.values[1] == 32) {
                    this.parent.Player.ShieldOff();
                }

                if (this.values[1] == 0) {
                    this.values[0] = 2;
                }

                this.values[1]--;
            } else if (this.values[0] == 2) {
                this.parent.Player.SetValue(VAL_SHIELDINUSE, 0);
                remove = true;
            }
        }
        private void StarBomba() {
            if (this.values[0] == 0) {
                Pizzarian.util.MediaHandler.SoundPlay("StarBomba");
                this.AddEffect(DataStore.GetPixelwork((int)Pixelworks.StarbombaBase), new Point(-12, -12));

                this.values[0] = 1;
                this.values[1] = 128;

                // There are three hits of strength 2 on the camera viewport: now, at count 94 and
                // at count 60.
                this.parent.DamageActorsInArea(Camera.Viewport, 2);
                Camera.ShakeStart(2, (int)Shakes.MegaBomb);
            } else if (this.values[0] == 1) {
                if (this.values[1] == 94) {
                    this.parent.DamageActorsInArea(Camera.Viewport, 2);
                } else if (this.values[1] == 60) {
                    this.parent.DamageActorsInArea(Camera.Viewport, 2);
                } else if (this.values[1] == 0) {
                    this.values[0] = 2;
                }

                this.values[1]--;
            } else if (this.values[0] == 2) {
                this.parent.Player.SetValue(VAL_STARBOMBAINUSE, 0);
                remove = true;
            }
        }
        private void Sparklers() {
            if (this.values[0] == 0) {
                this.values[0] = 1;
                this.values[1] = 1024;
                // The bonus is 40, plus a fifth of the vehicle's coolness, plus a twelfth of the
                // mission's acquired coolness, each by integer division. For example, 53 and 130
                // give 40 + 10 + 10 = 60. The bonus is set back to 0 in phase 2.
                this.parent.Player.SetValue(VAL_PIZZACOOLNESS2, 40 + (this.parent.Player.Vehicle.Coolness / 5) + (this.parent.CurrentMission.AcquiredCoolness / 12));
                this.parent.CurrentMission.Cool(40);
            } else if (this.values[0] == 1) {
                // Every 32 of the 1024 counts, a sparkle is placed within 24 pixels of the
                // player's centre on each axis.
                if (this.values[1] % 32 == 0) {
                    Pizzarian.util.MediaHandler.SoundPlay("Sparkler");
                    Pixelwork p = DataStore.GetPixelwork((int)Pixelworks.Sparklers);
                    p.SetPos(new Point(this.parent.Player.Worldprint.Center.X + Randomize.GetInt(-24, 24), this.parent.Player.Worldprint.Center.Y + Randomize.GetInt(-24, 24)));

                    Overlay.AddEffect(p);
                }

                if (this.values[1] == 0) {
                    this.values[0] = 2;
                }

                this.values[1]--;
            } else if (this.values[0] == 2) {
                this.parent.Player.SetValue(VAL_SPARKLERINUSE, 0);
                this.parent.Player.SetValue(VAL_PIZZACOOLNESS2, 0);

                remove = true;
            }
        }

        //PATHFINDERS
        private void RepairDrone() {
            // For its first 160 ticks the drone circles its parent actor, which is looked up each
            // call by VAL_PARENTID, in a 48-tick cycle. It fires a beam at cycle tick 0, repairs
            // at 16 and moves to new offsets during 33–47. After that it only sinks 1 pixel per
            // call.
            if (this.tick <= 160) {
                Actor parentActor = this.parent.GetActor(this.values[VAL_PARENTID]);

                if (this.tick % 48 == 0) {
                    // The drone faces the parent across its X offset, and is facedown when it sits
                    // above the parent (negative Y offset).
                    this.facing = this.values[VAL_OFFSETX] >= 0 ? Direction.Left : Direction.Right;
                    this.facedown = this.values[VAL_OFFSETY] >= 0 ? false : true;

                    Pixelwork p = DataStore.GetPixelwork((int)Pixelworks.Phaser);
                    double angle = 0;

                    // xc and yc point from the drone to the parent, with Y flipped to point up.
                    // The angle is therefore counterclockwise from the +X axis as seen on screen.
                    double xc = parentActor.Footprint.Center.X - this.Footprint.Center.X;
                    double yc = this.Footprint.Center.Y - parentActor.Footprint.Center.Y;
                    
                    // The axis cases avoid dividing by zero, and the rest use Atan, whose result
                    // only covers −90° to 90°.
                    if (yc == 0) {
                        if (xc >= 0) {
                            angle = 0;
                        } else {
                            angle = Math.PI;
                        }
                    } else if (xc == 0) {
                        if (yc >= 0) {
                            angle = Math.PI / 2;
                        } else {
                            angle = (3 * Math.PI) / 2;
                        }
                    } else {
                        angle = Math.Atan(yc / xc);
                    }

                    // These lines move Atan's result into the right quadrant so the angle ends in
                    // 0..2π. For example, xc = −10 and yc = 10 give Atan(−1) = −π/4, then π − π/4
                    // = 3π/4.
                    if (yc < 0 && xc < 0) {
                        angle = angle + Math.PI;
                    } else if (xc < 0 && yc > 0) {
                        angle = (Math.PI) - Math.Abs(angle);
                    } else if (yc < 0 && xc > 0) {
                        angle = (2 * Math.PI) - Math.Abs(angle);
                    }

                    p.SetAngle((float)angle);
                    p.UseCameraSpace();
                    p.SetAcceleration(48);
                    p.SetLife(32);
                    p.PixelsAreCollidable = false;

                    this.AddEffect(p, new Point(0, 0));
                } else if (this.tick % 48 == 16) {
                    // The drone repairs one point, then replaces the HP text. The old overlay id
                    // stored on the parent is removed, and the new id is stored back so the next
                    // repair can remove it.
                    parentActor.Vehicle.Repair(1);
                    Overlay.RemoveOverlay(parentActor.GetValue(VAL_HPOVERLAY));
                    string hp = "";

                    // The string holds one DialogHandler.HP glyph per remaining durability point.
                    for (int i = 0; i < parentActor.vehicle.CurrentDurability; ++i) {
                        hp += DialogHandler.HP;
                    }

                    Text t = new Text(DialogHandler.SmallOutlinedFont, hp, TheGame.SCREENWIDTH - 46, TheGame.SCREENHEIGHT - 53, Color.White);
                    parentActor.SetValue(VAL_HPOVERLAY, Overlay.AddText(t));

                    // The repair effect goes at the parent's corner on the drone's side, 8 pixels
                    // out on each axis, or 16 horizontally when the drone is Vertical. It is
                    // angled diagonally away from the centre.
                    int multiplier = this.orientation == Orientation.Vertical ? 2 : 1;

                    Pixelwork c = DataStore.GetPixelwork((int)Pixelworks.RepairObj);

                    if (this.values[VAL_OFFSETX] <= 0 && this.values[VAL_OFFSETY] <= 0) {
                        c.SetAngle((float)(3 * Math.PI / 4));
                        c.SetPos(parentActor.Worldprint.Center.X - 8 * multiplier, parentActor.Worldprint.Center.Y - 8);
                    } else if (this.values[VAL_OFFSETX] > 0 && this.values[VAL_OFFSETY] <= 0) {
                        c.SetAngle((float)(Math.PI / 4));
                        c.SetPos(parentActor.Worldprint.Center.X + 8 * multiplier, parentActor.Worldprint.Center.Y - 8);
                    } else if (this.values[VAL_OFFSETX] <= 0 && this.values[VAL_OFFSETY] > 0) {
                        c.SetAngle((float)(5 * Math.PI / 4));
                        c.SetPos(parentActor.Worldprint.Center.X - 8 * multiplier, parentActor.Worldprint.Center.Y + 8);
                    } else if (this.values[VAL_OFFSETX] > 0 && this.values[VAL_OFFSETY] > 0) {
                        c.SetAngle((float)(7 * Math.PI / 4));
                        c.SetPos(parentActor.Worldprint.Center.X + 8 * multiplier, parentActor.Worldprint.Center.Y + 8);
                    }

                    Overlay.AddEffect(c);

                    // The new targets are +16 or −16 on each axis (16 + 0·−32 or 16 + 1·−32).
                    // VAL_TARGETPOS holds the X target and VAL_OFFSET holds the Y target.
                    this.values[VAL_TARGETPOS] = 16 + Randomize.GetInt(0, 1) * -32;
                    this.values[VAL_OFFSET] = 16 + Randomize.GetInt(0, 1) * -32;

                    Pizzarian.util.MediaHandler.SoundPlay("Charging");
                } else if (this.tick % 48 > 32) {
                    if (this.values[VAL_OFFSETX] != this.values[VAL_TARGETPOS]) {
                        if (this.values[VAL_TARGETPOS] < 0) {
                            this.values[VAL_OFFSETX]-=2;
                        } else if (this.values[VAL_TARGETPOS] > 0) {
                            this.values[VAL_OFFSETX]+=2;
                        }
                    }

                    if (this.values[VAL_OFFSETY] != this.values[VAL_OFFSET]) {
                        if (this.values[VAL_OFFSET] < 0) {
                            this.values[VAL_OFFSETY] -= 2;
                        } else if (this.values[VAL_OFFSET] > 0) {
                            this.values[VAL_OFFSETY] += 2;
                        }
                    }
                }

                // The position follows the parent on every call, shifted by the offsets and raised
                // 6 pixels when Horizontal.
                this.pos.X = parentActor.Footprint.Center.X + this.values[VAL_OFFSETX];
                this.pos.Y = parentActor.Footprint.Center.Y + this.values[VAL_OFFSETY] + (this.orientation == Orientation.Horizontal ? -6 : 0);
            } else {
                this.pos.Y += 1;
            }
        }

        private void BUYMYGAME() {
            if (this.tick == 0) {
                // The label is centred under the actor by shifting it left by half its measured
                // width.
                Text t = new Text(DialogHandler.OutlinedFont, "BUY MY GAME", this, -(int)(DialogHandler.OutlinedFont.MeasureString("BUY MY GAME").X / 2), 8, Color.White);
                Overlay.AddText(t);

                this.AddEffect(DataStore.GetPixelwork((int)Pixelworks.Trailer), new Point(0, 12));

                // The random heading is stored as cos and sin scaled by 100 and truncated to ints,
                // then divided back by 100 on each call, so the drift keeps two decimals. For
                // example, 45° stores 70 and 70 and applies (0.70, 0.70).
                float rot = Randomize.GetDouble(0, (float)(2 * Math.PI));

                this.values[VAL_OFFSETX] = (int)(Math.Cos(rot) * 100);
                this.values[VAL_OFFSETY] = (int)(Math.Sin(rot) * 100);
            } else {
                Force(this.values[VAL_OFFSETX] / 100f, this.values[VAL_OFFSETY] / 100f);

                // The actor is killed once it is more than 100 pixels outside the screen on any
                // side.
                if (this.Position.X < -100 || this.Position.X > TheGame.SCREENWIDTH + 100 || this.Position.Y < -100 || this.Position.Y > TheGame.SCREENHEIGHT + 100) {
                    this.Kill();
                }
            }
        }
    }

    /// <summary>
    /// An actor with id −1 that watches the open menu's selection. When the selection changes to a
    /// destination, it recomputes the start and end screen points of a route from the colony to the
    /// chosen body.
    /// </summary>
    class PathFinder : Actor {
        private Point start;
        private Point end;
        private int current;
        private bool display;
        private float aspectx;
        private float aspecty;
        private double arc;
        private double radius;

        public PathFinder() : base(-1, "PathFinder", Point.Zero, false) {
            start = Point.Zero;
            end = Point.Zero;
        }

        public override void update(double time) {
            // Requires the current dialog to be a Menu.
            Menu m = (Menu)DialogHandler.CurrentDialog;

            // Work happens only when the selection changes, and current remembers the last index
            // seen.
            if (m.SelectedIndex != current) {
                // Entries 0 and 1 hide the route, while 2 to 5 pick Io, Europa, Ganymede and
                // Calisto. A higher index leaves the end at the orbit origin.
                if (m.SelectedIndex >= 2) {
                    display = true;

                    Vector2 basepos = Physics.CalculateColonyPosition(DataStore.Stardate);
                    Vector2 endpos = Vector2.Zero;

                    switch (m.SelectedIndex) {
                        case 2:
                            endpos = Physics.CalculateIoPosition(DataStore.Stardate);
                            // Each position is scaled by that body's orbit constant before it is
                            // mapped to the screen.
                            endpos.X = endpos.X * (float)Physics.IOORBIT;
                            endpos.Y = endpos.Y * (float)Physics.IOORBIT;

                            break;
                        case 3:
                            endpos = Physics.CalculateEuropaPosition(DataStore.Stardate);
                            endpos.X = endpos.X * (float)Physics.EUROPAORBIT;
                            endpos.Y = endpos.Y * (float)Physics.EUROPAORBIT;
                            break;
                        case 4:
                            endpos = Physics.CalculateGanymedePosition(DataStore.Stardate);
                            endpos.X = endpos.X * (float)Physics.GANYMEDEORBIT;
                            endpos.Y = endpos.Y * (float)Physics.GANYMEDEORBIT;
                            break;
                        case 5:
                            endpos = Physics.CalculateCalistoPosition(DataStore.Stardate);
                            endpos.X = endpos.X * (float)Physics.CALISTOORBIT;
                            endpos.Y = endpos.Y * (float)Physics.CALISTOORBIT;
                            break;
                    }

                    basepos.X = basepos.X * (float)Physics.COLONYORBIT;
                    basepos.Y = basepos.Y * (float)Physics.COLONYORBIT;

                    int qx = 248;
                    int qy = 104;

                    // World-to-screen mapping scales by 96 (6·16) and offsets to (248, 104). For
                    // example, a scaled X of 0.5 lands at 48 + 248 = 296.
                    this.start = new Point((int)(basepos.X * 6 * 16) + qx, (int)(basepos.Y * 6 * 16) + qy);
                    this.end = new Point((int)(endpos.X * 6 * 16) + qx, (int)(endpos.Y * 6 * 16) + qy);

                    this.arc = 0;
                    this.aspectx = 1;
                    this.aspecty = 1;
                    this.radius = 1;

                    this.arc += 1;
                    this.aspectx += 1;
                    this.aspecty += 1;
                    this.radius += 1;
                } else {
                    this.display = false;
                }

                this.current = m.SelectedIndex;
            }
        }

        public override void draw(Rectangle viewport, SpriteBatch batch) {
        }
    }
}
