/*
 * Builds and runs multi-part bosses. SetUpForm2 and SetUpForm3 size the boss body, then spawn
 * child actors and register them with parent.AddActor. The boss keeps each child's UID in its own
 * values array. The per-tick routines shown here find their owner through VAL_PARENTID and place
 * themselves at the owner's pos plus VAL_OFFSETX and VAL_OFFSETY, so they move with the boss.
 * Parts signal each other through value slots: a cannon opens and closes its shield through
 * VAL_SHIELDINUSE, and an EnemyPart watches its launcher's VAL_ENEMYHP. In every routine, tick 0
 * does one-time setup and a frame where invulnerable equals 31 triggers the hit or kill reaction.
 */
using System;
using Microsoft.Xna.Framework;
using Pizzarian.util;

namespace Pizzarian.disp
{
    partial class Actor : Displayable
    {
        #region Big Bosses

        /// <summary>
        /// Sets up the second big boss: a 192x192 body at (208,0) whose VAL_WEAPONPOWER picks the
        /// weapon mix. During setup, VAL_ENEMYHP counts the weapons spawned, and each weapon's UID
        /// goes to the next VAL_ENEMYWEAPON slot. It uses UID and parent, so the actor must already
        /// be registered.
        /// </summary>
        private void SetUpForm2()
        {
            pos = new Point(208, 0);

            graphset = Loader.LoadTexture("Enemy2");
            graphsize = new Point(192, 192);
            footprint = new Rectangle(0, 0, graphsize.X, graphsize.Y);

            int pods = 0;
            int laser = 0;
            int missile = 0;

            // Weapon mix by power. At 2 the boss gets four pods plus one laser or one missile
            // launcher. At 3 it gets two pods and three big weapons, split 2+1 either way. Any
            // other value gives 2 or 4 pods and a 2+1 split.
            switch (values[VAL_WEAPONPOWER])
            {
                case 2:
                    pods = 4;
                    if (Randomize.GetInt(0, 1) == 0)
                        laser = 1;
                    else
                        missile = 1;
                    break;
                case 3:
                    pods = 2;
                    if (Randomize.GetInt(0, 1) == 0)
                    { laser = 2; missile = 1; }
                    else
                    { missile = 2; laser = 1; }
                    break;
                default:
                    // The pod count is twice the random result: 2 when GetInt returns 1, 4 when it
                    // returns 2.
                    pods = 2 * Randomize.GetInt(1, 2);
                    if (Randomize.GetInt(0, 1) == 0)
                    { laser = 2; missile = 1; }
                    else
                    { laser = 1; missile = 2; }
                    break;
            }

            // From here on VAL_ENEMYHP is a write index. Each spawned weapon is stored at
            // VAL_ENEMYWEAPON plus the current count before the count grows, so the slots fill in
            // order with no gaps.
            values[VAL_ENEMYHP] = 0;
            for (int i = 0; i < pods; i++)
            {
                Actor sp = new Actor(-1, "LaserPod", Point.Zero, false);
                sp.Load();

                // Mount points exist for pod indexes 0 to 3, which covers every count the switch
                // above can produce.
                switch (i)
                {
                    case 0: sp.SetValue(VAL_OFFSETX, 147); sp.SetValue(VAL_OFFSETY, 173); break;
                    case 1: sp.SetValue(VAL_OFFSETX, 70); sp.SetValue(VAL_OFFSETY, 48); break;
                    case 2: sp.SetValue(VAL_OFFSETX, 142); sp.SetValue(VAL_OFFSETY, 104); break;
                    case 3: sp.SetValue(VAL_OFFSETX, -6); sp.SetValue(VAL_OFFSETY, 6); break;
                }
                // Odd-indexed pods get a phase of 32, which LaserPod adds to its tick before its
                // fire test. In normal mode the cycle is 64, so paired pods fire half a cycle
                // apart: a pod at offset 32 fires at tick 96, 160 and so on, and a pod at offset 0
                // fires at 128, 192 and so on.
                sp.SetValue(VAL_OFFSET, i % 2 == 0 ? 0 : 32);
                // The first two pods use the vertical art and the rest the horizontal art, which
                // matches the mount points above.
                if (i < 2)
                    sp.OrientVertical();
                else
                    sp.OrientHorizontal();

                sp.SetValue(VAL_PARENTID, UID);
                parent.AddActor(sp);
                values[VAL_ENEMYWEAPON + values[VAL_ENEMYHP]] = sp.UID;
                values[VAL_ENEMYHP]++;
            }

            // The first laser cannon mounts horizontally at (126,128) and the second vertically at
            // (20,31). The orientation decides the cannon's art and how its shield slides.
            for (int i = 0; i < laser; i++)
            {
                Actor la = new Actor(-1, "LaserCannon", Point.Zero, false);
                la.Load();
                la.SetValue(VAL_OFFSETX, i == 0 ? 126 : 20);
                la.SetValue(VAL_OFFSETY, i == 0 ? 128 : 31);

                la.SetValue(VAL_PARENTID, UID);
                if (i == 0)
                    la.OrientHorizontal();
                else
                    la.OrientVertical();
                parent.AddActor(la);
                values[VAL_ENEMYWEAPON + values[VAL_ENEMYHP]] = la.UID;
                values[VAL_ENEMYHP]++;
            }

            // Missile launchers mount at (100,55) and then (18,23). They leave VAL_DIRECTION unset
            // here, so none gets the face-down setup that SetUpForm3 uses.
            for (int i = 0; i < missile; i++)
            {
                Actor ml = new Actor(-1, "MissileLauncher", Point.Zero, false);
                ml.Load();
                ml.SetValue(VAL_OFFSETX, i == 0 ? 100 : 18);
                ml.SetValue(VAL_OFFSETY, i == 0 ? 55 : 23);

                ml.SetValue(VAL_PARENTID, UID);
                parent.AddActor(ml);
                values[VAL_ENEMYWEAPON + values[VAL_ENEMYHP]] = ml.UID;
                values[VAL_ENEMYHP]++;
            }
        }

        /// <summary>
        /// Sets up the third big boss: a 288x240 body at (112,0). Its sliding shields and hinges
        /// sit outside the weapon count. Its weapon parts are four pods, two laser cannons, a
        /// missile launcher and a sliding EnemyPart, and a Cloudspawner is added alongside.
        /// </summary>
        private void SetUpForm3()
        {
            values[127] = 65535;
            pos = new Point(112, 0);

            graphset = Loader.LoadTexture("Enemy3");
            graphsize = new Point(288, 240);
            footprint = new Rectangle(0, 0, graphsize.X, graphsize.Y);

            values[VAL_ENEMYHP] = 0;

            // Effect 1 and effect 2 shields slide in opposite directions along Y by 20 pixels.
            // Starting at y 106 and 74, they would open to 126 and 54 when released.
            Actor ws1 = new Actor(-1, "EnemyShield", Point.Zero, false);
            ws1.Load();
            ws1.SetValue(VAL_OFFSETX, 252);
            ws1.SetValue(VAL_OFFSETY, 106);
            ws1.SetValue(VAL_SHIELDEFFECT, 1);
            ws1.SetValue(VAL_SHIELDINUSE, 1);
            ws1.SetValue(VAL_PARENTID, UID);

            Actor h1 = new Actor(-1, "Hinge", Point.Zero, false);
            h1.Load();
            h1.SetValue(VAL_OFFSETX, 271);
            h1.SetValue(VAL_OFFSETY, 83);
            h1.SetValue(VAL_PARENTID, UID);

            Actor ws2 = new Actor(-1, "EnemyShield", Point.Zero, false);
            ws2.Load();
            ws2.SetValue(VAL_OFFSETX, 252);
            ws2.SetValue(VAL_OFFSETY, 74);
            ws2.SetValue(VAL_SHIELDEFFECT, 2);
            ws2.SetValue(VAL_SHIELDINUSE, 1);
            ws2.SetValue(VAL_PARENTID, UID);

            Actor h2 = new Actor(-1, "Hinge", Point.Zero, false);
            h2.Load();
            h2.SetValue(VAL_OFFSETX, 271);
            h2.SetValue(VAL_OFFSETY, 136);
            h2.SetValue(VAL_PARENTID, UID);

            // Shields and hinges are registered but never counted in VAL_ENEMYHP. Their UIDs live
            // in the named slots and in slots 13 and 14 instead, so other code can reach them
            // directly.
            parent.AddActor(ws1);
            parent.AddActor(ws2);
            parent.AddActor(h1);
            parent.AddActor(h2);
            values[VAL_PIZZACOOLNESS1] = ws1.UID;
            values[VAL_PIZZACOOLNESS2] = ws2.UID;
            values[13] = h1.UID;
            values[14] = h2.UID;

            // Unlike SetUpForm2, no VAL_OFFSET is set on these pods here, so this method gives
            // them no firing stagger.
            for (int i = 0; i < 4; i++)
            {
                Actor sp = new Actor(-1, "LaserPod", Point.Zero, false);
                sp.Load();

                switch (i)
                {
                    case 0:
                        sp.SetValue(VAL_OFFSETX, 239);
                        sp.SetValue(VAL_OFFSETY, 47);
                        sp.OrientVertical();
                        break;
                    case 1:
                        sp.SetValue(VAL_OFFSETX, 239);
                        sp.SetValue(VAL_OFFSETY, 175);
                        // VAL_DIRECTION 1 makes LaserPod set facedown on its first tick.
                        sp.SetValue(VAL_DIRECTION, 1);
                        sp.OrientVertical();
                        break;
                    // Pods 2 and 3 get no orientation call, so they keep whatever orientation the
                    // constructor and Load left.
                    case 2: sp.SetValue(VAL_OFFSETX, -6); sp.SetValue(VAL_OFFSETY, 4); break;
                    case 3: sp.SetValue(VAL_OFFSETX, 164); sp.SetValue(VAL_OFFSETY, 206); break;
                }

                sp.SetValue(VAL_PARENTID, UID);
                parent.AddActor(sp);
                values[VAL_ENEMYWEAPON + values[VAL_ENEMYHP]] = sp.UID;
                values[VAL_ENEMYHP]++;
            }

            // The one counted vertical cannon, mounted at (18,35).
            Actor lac = new Actor(-1, "LaserCannon", Point.Zero, false);
            lac.Load();
            lac.SetValue(VAL_OFFSETX, 18);
            lac.SetValue(VAL_OFFSETY, 35);

            lac.SetValue(VAL_PARENTID, UID);
            lac.OrientVertical();
            parent.AddActor(lac);
            values[VAL_ENEMYWEAPON + values[VAL_ENEMYHP]] = lac.UID;
            values[VAL_ENEMYHP]++;

            Actor mll = new Actor(-1, "MissileLauncher", Point.Zero, false);
            mll.Load();
            mll.SetValue(VAL_OFFSETX, 185);
            mll.SetValue(VAL_OFFSETY, 180);
            // VAL_DIRECTION 1 makes MissileLauncher mirror its footprint on tick 0. Its missiles
            // then spawn 3 pixels below its top with a lane change.
            mll.SetValue(VAL_DIRECTION, 1);

            mll.SetValue(VAL_PARENTID, UID);
            parent.AddActor(mll);
            values[VAL_ENEMYWEAPON + values[VAL_ENEMYHP]] = mll.UID;
            values[VAL_ENEMYHP]++;

            // A second vertical cannon at (256,104). Its VAL_STARBOMBAINUSE is set before Load,
            // unlike the other parts, and its UID is kept in VAL_BOMBINUSE as well as in the
            // weapon list.
            Actor lam = new Actor(-1, "LaserCannon", Point.Zero, false);
            lam.SetValue(VAL_STARBOMBAINUSE, 1);
            lam.Load();
            lam.SetValue(VAL_OFFSETX, 256);
            lam.SetValue(VAL_OFFSETY, 104);

            lam.SetValue(VAL_PARENTID, UID);
            lam.OrientVertical();
            parent.AddActor(lam);
            values[VAL_BOMBINUSE] = lam.UID;
            values[VAL_ENEMYWEAPON + values[VAL_ENEMYHP]] = lam.UID;
            values[VAL_ENEMYHP]++;

            // The sliding part is drawn at boss x + 54 + VAL_OFFSETX. EnemyPart keeps VAL_OFFSETX
            // between 0 and 64, so the part spans x offsets 54 to 118.
            Actor wf = new Actor(-1, "EnemyPart", Point.Zero, false);
            wf.Load();
            wf.SetParent(parent);
            wf.SetValue(VAL_OFFSET, 54);
            wf.SetValue(VAL_OFFSETY, 0);
            wf.SetValue(VAL_PARENTID, UID);
            parent.AddActor(wf);
            values[VAL_PIZZAOVERLAY] = wf.UID;
            // This is the eighth counted part: 4 pods, 2 cannons, 1 launcher and this part, so
            // setup ends with VAL_ENEMYHP at 8.
            values[VAL_ENEMYWEAPON + values[VAL_ENEMYHP]] = wf.UID;
            values[VAL_ENEMYHP]++;

            // The spawner gets no VAL_PARENTID and is not counted. Its UID goes in this boss's
            // VAL_STARBOMBAINUSE, which is a different actor's slot from the cannon's flag above.
            Actor cs = new Actor(-1, "Cloudspawner", Point.Zero, false);
            cs.Load();
            parent.AddActor(cs);
            values[VAL_STARBOMBAINUSE] = cs.UID;
        }

        /// <summary>
        /// Per-tick routine for the sliding part. On tick 0 it spawns its own missile launcher and
        /// holds 1 HP. Later ticks tie its life to that launcher and slide it 2 pixels per tick
        /// toward one end of its track.
        /// </summary>
        private void EnemyPart()
        {
            if (tick == 0)
            {
                values[VAL_ENEMYHP] = 1;
                Actor agent = new Actor(-1, "MissileLauncher", Point.Zero, false);
                agent.Load();
                // The launcher's owner is this part, not the boss, so it rides along as the part
                // slides.
                agent.SetValue(VAL_OFFSETX, 22);
                agent.SetValue(VAL_OFFSETY, 22);

                agent.SetValue(VAL_PARENTID, UID);
                parent.AddActor(agent);
                values[VAL_ENEMYWEAPON] = agent.UID;
            }
            else
            {
                // The part dies when its launcher's HP reaches 0. The tick > 4 guard lets the
                // launcher run its own tick-0 setup, which sets its HP, before the check can see a
                // 0.
                if (tick > 4 && values[VAL_ENEMYHP] > 0 && parent.GetActor(values[VAL_ENEMYWEAPON]).GetValue(VAL_ENEMYHP) == 0)
                    values[VAL_ENEMYHP] = 0;

                // VAL_DIRECTION 0 moves the part toward offset 0 and 1 moves it toward 64, in
                // 2-pixel steps. From 0, 32 ticks with direction 1 reach 64. Any other direction
                // value leaves it still.
                if (values[VAL_DIRECTION] == 0 && values[VAL_OFFSETX] > 0)
                    values[VAL_OFFSETX] -= 2;
                if (values[VAL_DIRECTION] == 1 && values[VAL_OFFSETX] < 64)
                    values[VAL_OFFSETX] += 2;
            }

            // Position is recomputed after the slide, so the new offset shows in the same tick.
            Actor parentActor = parent.GetActor(values[VAL_PARENTID]);
            if (parentActor == null) return;

            pos = new Point(parentActor.pos.X + values[VAL_OFFSET] + values[VAL_OFFSETX], parentActor.pos.Y + values[VAL_OFFSETY]);
        }

        /// <summary>
        /// Per-tick routine for a missile launcher. It follows its owner, sets its HP on tick 0,
        /// fires on a fixed period while alive, and shows damage effects.
        /// </summary>
        private void MissileLauncher()
        {
            Actor parentActor = parent.GetActor(values[VAL_PARENTID]);
            if (parentActor == null) return;

            pos = new Point(parentActor.pos.X + values[VAL_OFFSETX], parentActor.pos.Y + values[VAL_OFFSETY]);

            // Difficulty factor: 3 in MindlessFun, 2 in Fun, 1 otherwise. It shortens HP and
            // lengthens the firing period.
            int factor = TheGame.Mode == TheGame.GameMode.MindlessFun ? 3 : (TheGame.Mode == TheGame.GameMode.Fun ? 2 : 1);

            if (tick == 0)            
            {
                // Gives 6 HP in MindlessFun, 7 in Fun and 8 otherwise. The max is kept for the
                // half-HP face check.
                values[VAL_ENEMYHP] = 6 + (3 - factor);
                values[VAL_ENEMYMAXHP] = values[VAL_ENEMYHP];

                if (values[VAL_DIRECTION] == 1) // handle orientation
                {
                    facedown = true;
                    // Mirrors the footprint's vertical gap for face-down art. With graphsize.X 32,
                    // footprint Y 4 and height 20, the new Y is 32 - 24 = 8.
                    int fpgap = graphsize.X - (footprint.Y + footprint.Height);
                    footprint = new Rectangle(footprint.X, fpgap, footprint.Width, footprint.Height);
                }
            }

            if (values[VAL_ENEMYHP] > 0)
            {
                // Hit reaction, run on the frame invulnerable is exactly 31.
                if (invulnerable == 31)
                {
                    // The face switches when HP lands exactly on half the max, truncated. Max 7
                    // gives 3.5, so the switch happens at 3.
                    if (values[VAL_ENEMYHP] == (int)(values[VAL_ENEMYMAXHP] / 2f))
                        face = Face.Talk;

                    Pixelwork efx = DataStore.GetPixelwork(1);
                    efx.SetAngle((float)Randomize.GetDouble(0, (2 * (float)Math.PI)));
                    AddEffect(efx, new Point(Randomize.GetInt(-8, 8), Randomize.GetInt(-8, 8)));
                    MediaHandler.SoundPlay("MissileExplosion");
                }

                // Fires every 128 ticks in normal mode, 160 in Fun and 192 in MindlessFun. Because
                // tick must also exceed 64, the first shot falls at the first multiple of that
                // period.
                if (tick > 64 && tick % (96 + 32 * factor) == 0)
                {
                    int fpgap = 10;
                    // The missile spawns 10 pixels in and at y+28, or at y+3 when face down.
                    // Face-down missiles get VAL_LANECHANGE 1.
                    int laxis = facedown ? 3 : 28;
                    Actor fmiss = new Actor(-1, "Missile", new Point(pos.X + fpgap, pos.Y + laxis), false);
                    fmiss.Load();
                    parent.AddActor(fmiss);
                    if (facedown)
                        fmiss.SetValue(VAL_LANECHANGE, 1);

                    MediaHandler.SoundPlay("MissileLaunch");
                }
            }
            else
            {
                // Kill reaction: it awards 16 EXP on the frame invulnerable is 31 while HP is at
                // or below 0.
                if (invulnerable == 31)
                {
                    parent.CurrentMission.EXPGained += 16;
                    face = Face.Blink;
                    AddEffect(DataStore.GetPixelwork(7), new Point(Randomize.GetInt(-8, 8), Randomize.GetInt(-8, 8)));
                    MediaHandler.SoundPlay("MissileExplosion");
                }

                // After death it leaves smoke puffs at random on ticks divisible by 16.
                if (tick % 16 == 0 && Randomize.GetInt(0, 2) == 0)
                {
                    Pixelwork efx = DataStore.GetPixelwork(1);
                    efx.SetAngle((float)Randomize.GetDouble(0, (2 * (float)Math.PI)));
                    AddEffect(efx, new Point(Randomize.GetInt(-16, 16), Randomize.GetInt(-16, 16)));
                }
            }
        }

        /// <summary>
        /// Per-tick routine for a part that follows its owner and reacts to hits like
        /// MissileLauncher but never fires. It has a fixed 8 HP regardless of mode.
        /// </summary>
        private void Vacuum()
        {
            Actor parentActor = parent.GetActor(values[VAL_PARENTID]);
            if (parentActor == null) return;

            pos = new Point(parentActor.pos.X + values[VAL_OFFSETX], parentActor.pos.Y + values[VAL_OFFSETY]);

            if (tick == 0)
            {
                values[VAL_ENEMYHP] = 8;
                values[VAL_ENEMYMAXHP] = values[VAL_ENEMYHP];
            }

            if (values[VAL_ENEMYHP] > 0)
            {
                if (invulnerable == 31)
                {
                    if (values[VAL_ENEMYHP] == (int)(values[VAL_ENEMYMAXHP] / 2f))
                        face = Face.Talk;

                    Pixelwork efx = DataStore.GetPixelwork(1);
                    efx.SetAngle((float)Randomize.GetDouble(0, (2 * (float)Math.PI)));
                    AddEffect(efx, new Point(Randomize.GetInt(-8, 8), Randomize.GetInt(-8, 8)));
                    MediaHandler.SoundPlay("MissileExplosion");
                }
            }
            else
            {
                if (invulnerable == 31)
                {
                    // Awards 64 EXP on the kill frame.
                    parent.CurrentMission.EXPGained += 64;
                    face = Face.Blink;
                    AddEffect(DataStore.GetPixelwork(7), new Point(Randomize.GetInt(-8, 8), Randomize.GetInt(-8, 8)));
                    MediaHandler.SoundPlay("MissileExplosion");
                }

                if (tick % 16 == 0 && Randomize.GetInt(0, 2) == 0)
                {
                    Pixelwork efx = DataStore.GetPixelwork(1);
                    efx.SetAngle((float)Randomize.GetDouble(0, (2 * (float)Math.PI)));
                    AddEffect(efx, new Point(Randomize.GetInt(-16, 16), Randomize.GetInt(-16, 16)));
                }
            }
        }

        /// <summary>
        /// Per-tick routine for a laser cannon. It starts shielded and undamageable. Each cycle it
        /// opens its shield, fires a beam, closes the shield and becomes undamageable again.
        /// </summary>
        private void LaserCannon()
        {
            Actor parentActor = parent.GetActor(values[VAL_PARENTID]);
            if (parentActor == null) return;

            pos = new Point(parentActor.pos.X + values[VAL_OFFSETX], parentActor.pos.Y + values[VAL_OFFSETY]);

            int factor = TheGame.Mode == TheGame.GameMode.MindlessFun ? 3 : (TheGame.Mode == TheGame.GameMode.Fun ? 2 : 1);

            if (tick == 0)
            {
                values[VAL_WEAPONPOWER] = 1; // heat, also 0 for ended...so 1 - start
                // Gives 4 HP in MindlessFun, 5 in Fun and 6 otherwise.
                values[VAL_ENEMYHP] = 4 + (3 - factor);
                values[VAL_ENEMYMAXHP] = values[VAL_ENEMYHP];

                // The cannon spawns its own shield with effect 0. That shield is horizontal at
                // offset (13,0) or vertical at (0,1), and slides 12 pixels when released.
                Actor shield = new Actor(-1, "EnemyShield", new Point(pos.X + 13, pos.Y), false);
                shield.Load();
                if (orientation == Orientation.Horizontal)
                {
                    shield.OrientHorizontal();
                    shield.SetValue(VAL_OFFSETX, 13);
                    shield.SetValue(VAL_OFFSETY, 0);
                }
                else
                {
                    shield.OrientVertical();
                    shield.SetValue(VAL_OFFSETX, 0);
                    shield.SetValue(VAL_OFFSETY, 1);
                }
                shield.SetValue(VAL_PARENTID, UID);
                shield.SetValue(VAL_SHIELDEFFECT, 0);
                shield.SetValue(VAL_SHIELDINUSE, 1);
                shield.Layer = 2;
                // On the cannon, VAL_SHIELDEFFECT holds the shield's UID, while on the shield the
                // same slot holds its effect type.
                values[VAL_SHIELDEFFECT] = shield.UID;
                parent.AddActor(shield);

                if (orientation == Orientation.Vertical)
                {
                    graphset = Loader.LoadTexture("LaserCannon2");
                    footprint = new Rectangle(0, 0, 32, 16);
                }

                // The cannon takes no damage until phase 0 of its first cycle opens it.
                damageable = false;
            }
            else
            {
                if (values[VAL_ENEMYHP] > 0)
                {
                    // VAL_OFFSET shifts the phase test but not the start gate, which uses tick
                    // alone.
                    int relaytick = tick + values[VAL_OFFSET];

                    if (invulnerable == 31)
                    {
                        if (values[VAL_ENEMYHP] == (int)(values[VAL_ENEMYMAXHP] / 2f))
                            face = Face.Talk;

                        Pixelwork efx = DataStore.GetPixelwork(1);
                        efx.SetAngle((float)Randomize.GetDouble(0, (2 * (float)Math.PI)));
                        AddEffect(efx, new Point(Randomize.GetInt(2, 8), Randomize.GetInt(8, 8)));

                        MediaHandler.SoundPlay("MissileExplosion");
                    }

                    // The cycle is 320 ticks in normal mode, 384 in Fun and 448 in MindlessFun.
                    // Attacks begin once tick reaches one full cycle. After that, phases 0, 16,
                    // 32, 64 and 80 of each cycle open, fire, sparkle, close and lock, so the
                    // cannon is damageable for ticks 0 to 79 of each cycle.
                    int cycle = 256 + 64 * factor;
                    if (tick >= cycle)
                    {
                        if (relaytick % cycle == 0)
                        {
                            // Phase 0 sets the owner's VAL_SPARKLERINUSE flag, retracts the shield
                            // and exposes the cannon.
                            parentActor.SetValue(VAL_SPARKLERINUSE, 1);

                            parent.GetActor(values[VAL_SHIELDEFFECT]).SetValue(VAL_SHIELDINUSE, 0);
                            damageable = true;
                        }
                        if (relaytick % cycle == 16)
                        {
                            // Phase 16 fires. The beam points at angle pi/2 for a horizontal
                            // cannon and pi for a vertical one. Both beam effect IDs are kept so
                            // phase 64 can stop them.
                            float weaponframe = 0f;
                            int fpgap = 0, laxis = 0;

                            if (orientation == Orientation.Horizontal)
                            {
                                weaponframe = (float)Math.PI / 2f;
                                fpgap = -4; laxis = 0;
                            }
                            else
                            {
                                weaponframe = (float)Math.PI;
                                fpgap = 0; laxis = -4;
                            }
                            MediaHandler.SoundPlay("CannonFire");

                            Pixelwork efx1 = DataStore.GetPixelwork(17);
                            efx1.SetAngle(weaponframe);
                            efx1.SetAcceleration(32 * 12);
                            Pixelwork efx2 = DataStore.GetPixelwork(18);
                            efx2.SetAngle(weaponframe);
                            efx2.SetAcceleration(32 * 12);

                            values[VAL_WEAPONEFFECT] = AddEffect(efx1, new Point(fpgap, laxis), true);
                            values[VAL_WEAPONEFFECT2] = AddEffect(efx2, new Point(fpgap, laxis), true);
                        }
                        if (relaytick % cycle == 32)
                        {
                            // Phase 32 adds a sparkle effect on the side opposite the beam and
                            // keeps its ID in the cannon's own VAL_SPARKLERINUSE slot.
                            float sparkleframe = 0f;
                            int fpgap = 0, laxis = 0;

                            if (orientation == Orientation.Horizontal)
                            {
                                sparkleframe = (float)Math.PI;
                                fpgap = -18; laxis = -8;
                            }
                            else
                            {
                                sparkleframe = -(float)Math.PI / 2f;
                                fpgap = -8; laxis = 10;
                            }

                            Pixelwork efx = DataStore.GetPixelwork(21);
                            efx.SetAngle(sparkleframe);
                            values[VAL_SPARKLERINUSE] = AddEffect(efx, new Point(fpgap, laxis), true);
                        }
                        if (relaytick % cycle == 64)
                        {
                            // Phase 64 sends the shield back and stops the beam and sparkle. The
                            // shield has 64 ticks here to cover its 12-pixel slide.
                            parent.GetActor(values[VAL_SHIELDEFFECT]).SetValue(VAL_SHIELDINUSE, 1);
                            StopEffect(values[VAL_WEAPONEFFECT]);
                            StopEffect(values[VAL_WEAPONEFFECT2]);

                            StopEffect(values[VAL_SPARKLERINUSE]);
                        }
                        if (relaytick % cycle == 80)
                        {
                            // Phase 80 clears the owner's flag and locks the cannon again, 16
                            // ticks after the shield starts closing.
                            parentActor.SetValue(VAL_SPARKLERINUSE, 0);
                            damageable = false;
                        }
                    }
                }
                else
                {
                    if (invulnerable == 31)
                    {
                        // The kill awards 24 EXP, zeroes the shield's HP so it stops sliding, and
                        // stops any running beam or sparkle.
                        parent.CurrentMission.EXPGained += 24;
                        face = Face.Blink;
                        AddEffect(DataStore.GetPixelwork(7), new Point(Randomize.GetInt(4, 8), Randomize.GetInt(8, 8)));
                        parent.GetActor(values[VAL_SHIELDEFFECT]).SetValue(VAL_ENEMYHP, 0);
                        MediaHandler.SoundPlay("MissileExplosion");

                        StopEffect(values[VAL_WEAPONEFFECT]);
                        StopEffect(values[VAL_WEAPONEFFECT2]);
                        StopEffect(values[VAL_SPARKLERINUSE]);
                    }

                    if (tick % 8 == 0 && Randomize.GetInt(0, 3) == 0)
                    {
                        Pixelwork efx = DataStore.GetPixelwork(1);
                        efx.SetAngle((float)Randomize.GetDouble(0, (2 * (float)Math.PI)));
                        AddEffect(efx, new Point(Randomize.GetInt(4, 16), Randomize.GetInt(8, 16)));
                    }
                }
            }
        }

        /// <summary>
        /// Per-tick routine for a laser pod. It has 2 HP, fires a shot aimed at the player each
        /// cycle, and adds a random spread once at 1 HP.
        /// </summary>
        private void LaserPod()
        {
            Actor parentActor = parent.GetActor(values[VAL_PARENTID]);
            if (parentActor == null) return;

            pos = new Point(parentActor.pos.X + values[VAL_OFFSETX], parentActor.pos.Y + values[VAL_OFFSETY]);

            if (tick == 0)
            {
                values[VAL_WEAPONPOWER] = 1; // heat, also 0 for ended...so 1 - start
                values[VAL_ENEMYHP] = 2;

                if (orientation == Orientation.Vertical)
                    graphset = Loader.LoadTexture("LaserPod2");
                if (values[VAL_DIRECTION] == 1)
                    facedown = true;
            }

            if (values[VAL_ENEMYHP] > 0)
            {
                int relaytick = tick + values[VAL_OFFSET];

                // The cycle is 128 ticks in MindlessFun, 96 in Fun and 64 otherwise.
                int cycle = TheGame.Mode == TheGame.GameMode.MindlessFun ? 128 : (TheGame.Mode == TheGame.GameMode.Fun ? 96 : 64);

                // Because relaytick must exceed the cycle, the first shot comes at twice the
                // cycle. In normal mode with offset 32, that is tick 96.
                if (relaytick > cycle && relaytick % cycle == 0)
                {
                    double angle = 0;
                    // Screen Y grows downward, so ply is flipped to make "player above" positive,
                    // matching the usual math angle.
                    double plx = (double)parent.Player.Worldprint.Center.X - Worldprint.Center.X;
                    double ply = (double)Worldprint.Center.Y - parent.Player.Worldprint.Center.Y;
                    // When the player lies on an axis, the angle is set directly: 0 or pi on the
                    // horizontal axis, pi/2 or 1.5pi on the vertical axis. The fix-ups below need
                    // both deltas nonzero, so they leave these cases alone.
                    if (ply == 0)
                    {
                        if (plx >= 0)
                            angle = 0;
                        else
                            angle = (float)Math.PI;
                    }
                    else if (plx == 0)
                    {
                        if (ply >= 0)
                            angle = (float)Math.PI / 2d;
                        else
                            angle = (1.5d * (float)Math.PI);
                    }
                    else
                    {
                        angle = Math.Atan(ply / plx);
                    }

                    // Atan only returns -pi/2 to pi/2, so these lines move the result into the
                    // right quadrant within 0 to 2pi. With plx -10 and ply 10, atan gives -pi/4,
                    // which becomes 3pi/4. With plx 10 and ply -10, it becomes 7pi/4. With both at
                    // -10, pi/4 becomes 5pi/4.
                    if (ply < 0 && plx < 0)
                        angle += (float)Math.PI;
                    else if (plx < 0 && ply > 0)
                        angle = (float)Math.PI - Math.Abs(angle);
                    else if (ply < 0 && plx > 0)
                        angle = 2d * (float)Math.PI - Math.Abs(angle);

                    Pixelwork efx = DataStore.GetPixelwork(14);
                    // At 1 HP the shot gets a random spread of up to pi/4 either way.
                    efx.SetAngle((float)(angle + (values[VAL_ENEMYHP] == 1 ? Randomize.GetDouble(-((float)Math.PI) / 4f, ((float)Math.PI) / 4f) : 0)));
                    AddEffect(efx, Point.Zero);
                    MediaHandler.SoundPlay("LaserGatling");
                }

                if (invulnerable == 31)
                {
                    // A pod has 2 HP, so the face switches on the first hit.
                    if (values[VAL_ENEMYHP] == 1)
                        face = Face.Talk;

                    Overlay.AddEffect(DataStore.GetPixelwork(20), this.Worldprint.Center);
                    MediaHandler.SoundPlay("MissileExplosion");
                }
            }
            else
            {
                if (invulnerable == 31)
                {
                    // The kill awards 8 EXP, and the wreck then gives off random smoke on ticks
                    // divisible by 8.
                    parent.CurrentMission.EXPGained += 8;
                    Overlay.AddEffect(DataStore.GetPixelwork(20), this.Worldprint.Center);
                    MediaHandler.SoundPlay("MissileExplosion");
                    face = Face.Blink;
                }

                if (tick % 8 == 0 && Randomize.GetInt(0, 3) == 0)
                {
                    Pixelwork efx = DataStore.GetPixelwork(1);
                    efx.SetAngle((float)Randomize.GetDouble(0, (2 * (float)Math.PI)));
                    AddEffect(efx, new Point(Randomize.GetInt(-4, 4), Randomize.GetInt(-4, 4)));
                }
            }
        }

        /// <summary>
        /// Per-tick routine for a sliding shield. Tick 0 records its resting offset in VAL_OLDPOS
        /// and its open offset in VAL_TARGETPOS, chosen by effect type. While alive, it moves 1
        /// pixel per tick toward the target when VAL_SHIELDINUSE is 0, and back to rest when it is
        /// 1.
        /// </summary>
        private void EnemyShield()
        {
            if (tick == 0)
            {
                values[VAL_ENEMYHP] = 1;

                // Effect 0 is a cannon shield that opens 12 pixels: +X when horizontal, -Y when
                // vertical. Effects 1 and 2 are forced vertical and open +20 and -20 in Y.
                switch (values[VAL_SHIELDEFFECT])
                {
                    case 0:
                        {
                            if (orientation == Orientation.Horizontal)
                            {
                                values[VAL_OLDPOS] = values[VAL_OFFSETX];
                                values[VAL_TARGETPOS] = values[VAL_OFFSETX] + 12;

                                graphset = Loader.LoadTexture("LaserShield");
                                graphsize = new Point(16, 32);
                            }
                            else
                            {
                                values[VAL_OLDPOS] = values[VAL_OFFSETY];
                                values[VAL_TARGETPOS] = values[VAL_OFFSETY] - 12;


                                graphset = Loader.LoadTexture("LaserShield2");
                                graphsize = new Point(32, 16);
                                footprint = new Rectangle(0, 0, 32, 16);
                            }
                            break;
                        }

                    case 1:
                        {
                            orientation = Orientation.Vertical;
                            values[VAL_OLDPOS] = values[VAL_OFFSETY];
                            values[VAL_TARGETPOS] = values[VAL_OFFSETY] + 20;

                            graphset = Loader.LoadTexture("ShieldLeft");
                            graphsize = new Point(16, 48);
                            break;
                        }

                    case 2:
                        {
                            orientation = Orientation.Vertical;
                            values[VAL_OLDPOS] = values[VAL_OFFSETY];
                            values[VAL_TARGETPOS] = values[VAL_OFFSETY] - 20;
                            graphset = Loader.LoadTexture("ShieldRight");
                            graphsize = new Point(16, 48);
                            break;
                        }
                }
            }

            if (values[VAL_ENEMYHP] > 0)
            {
                // Horizontal effect-0 shields travel in X. All others travel in Y.
                int testpos = values[VAL_SHIELDEFFECT] == 0 && orientation == Orientation.Horizontal ? values[VAL_OFFSETX] : values[VAL_OFFSETY];
                int reshift = 0;

                // The step is always exactly 1, so the offset reaches its target exactly and never
                // overshoots.
                if (values[VAL_SHIELDINUSE] == 0 && testpos != values[VAL_TARGETPOS])
                    reshift = 1;
                if (values[VAL_SHIELDINUSE] == 1 && testpos != values[VAL_OLDPOS])
                    reshift = -1;

                if (reshift != 0)
                {
                    // Effect-0 vertical shields and effect-2 shields subtract the step, because
                    // their target lies below their rest value. For example, an effect-2 shield
                    // resting at 74 opens down to 54.
                    if (values[VAL_SHIELDEFFECT] == 0 && orientation == Orientation.Horizontal)
                        values[VAL_OFFSETX] += reshift;
                    else if (values[VAL_SHIELDEFFECT] == 0)
                        values[VAL_OFFSETY] -= reshift;
                    else
                        values[VAL_OFFSETY] += reshift * (values[VAL_SHIELDEFFECT] == 1 ? 1 : -1);
                }
            }

            // The slide is applied before the owner check, so the offset changes even on a tick
            // when the owner is missing.
            Actor parentActor = parent.GetActor(values[VAL_PARENTID]);
            if (parentActor == null) return;

            pos = new Point(parentActor.pos.X + values[VAL_OFFSETX], parentActor.pos.Y + values[VAL_OFFSETY]);
        }

        /// <summary>
        /// Per-tick routine for a hinge that follows its owner and steps its face one stage every 4
        /// ticks. VAL_SHIELDINUSE 1 walks it Base, Talk, Blink, Thank, Unthank, and 0 walks it
        /// back. A full swing takes 16 ticks.
        /// </summary>
        private void Hinge()
        {
            Actor parentActor = parent.GetActor(values[VAL_PARENTID]);
            if (parentActor == null) return;

            pos = new Point(parentActor.pos.X + values[VAL_OFFSETX], parentActor.pos.Y + values[VAL_OFFSETY]);

            if (values[VAL_SHIELDINUSE] == 0 && face != Face.Base && tick % 4 == 0)
            {
                switch (face)
                {
                    case Face.Unthank: face = Face.Thank; break;
                    case Face.Thank: face = Face.Blink; break;
                    case Face.Blink: face = Face.Talk; break;
                    case Face.Talk: face = Face.Base; break;
                }
            }

            if (values[VAL_SHIELDINUSE] == 1 && face != Face.Unthank && tick % 4 == 0)
            {
                switch (face)
                {
                    case Face.Base: face = Face.Talk; break;
                    case Face.Talk: face = Face.Blink; break;
                    case Face.Blink: face = Face.Thank; break;
                    case Face.Thank: face = Face.Unthank; break;
                }
            }
        }

        #endregion
    }
}
