/*
 * Core state and services of a movable, collidable actor, shared with the behaviour files of the
 * same partial class. Load reads a binary .act file for the texture, size, footprint, physics
 * values and flags, then picks the tick logic delegate from its base-source byte. Slots set with
 * SetValue after construction but before Load choose variants, and SetParent must precede Load for
 * the title-menu case. Force and Stop drive velocity and tilt, Footprint and Worldprint place the
 * hitbox, and the CheckCollision overloads compare opaque pixels inside overlapping boxes with a
 * close-call allowance. Collide applies damage to a vehicle or to an enemy's HP slot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pizzarian.util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pizzarian.disp
{
	// represents a character who has collision detection and can be animated
	partial class Actor : Displayable
	{
		/// <summary>
		/// Size of the values array. GetValue returns 0 for indices outside 0 to 127, and SetValue
		/// ignores them.
		/// </summary>
		private const int MAXVALUES = 128;
		/// <summary>
		/// These are named slots in values. The behaviours also use raw indices such as 0 to 5, 11,
		/// 20 to 23 and 108 to 123, so a new slot must not overlap any of them.
		/// </summary>
		private const int VAL_PIZZAOVERLAY = 10;
		private const int VAL_PIZZACOOLNESS1 = 15;
		private const int VAL_PIZZACOOLNESS2 = 16;
		private const int VAL_SPEED = 30;
		private const int VAL_DIRECTION = 31;
		private const int VAL_LANECHANGE = 32;
		private const int VAL_OLDPOS = 33;
		private const int VAL_SLOWDOWN = 34;
		private const int VAL_LCREQUEST = 35;
		private const int VAL_TARGETPOS = 36;
		private const int VAL_HPOVERLAY = 49;
		private const int VAL_BASEBAYITEMOVERLAY = 50;
		private const int VAL_SHIELDEFFECT = 60;
		private const int VAL_WEAPONEFFECT = 61;
		private const int VAL_WEAPONEFFECT2 = 62;
		private const int VAL_WEAPONTIME = 70;
		private const int VAL_WEAPONPOWER = 71;
		private const int VAL_FINALDELIVERY = 80;
		private const int VAL_PARENTID = 86;
		private const int VAL_OFFSETX = 87;
		private const int VAL_OFFSETY = 88;
		private const int VAL_OFFSET = 89;
		private const int VAL_ENEMYHP = 90;
		private const int VAL_ENEMYWEAPON = 91;
		private const int VAL_ENEMYMAXHP = 92;
		private const int VAL_BOMBINUSE = 100;
		private const int VAL_SHIELDINUSE = 101;
		private const int VAL_STARBOMBAINUSE = 102;
		private const int VAL_SPARKLERINUSE = 103;
		/// <summary>
		/// VAL_MOONDISTS begins four distance slots (120 to 123), and VAL_MAPOVERLAYS begins four
		/// overlay ids (110 to 113); the later slots are addressed by raw index.
		/// </summary>
		private const int VAL_MOONDISTS = 120;
		private const int VAL_MAPOVERLAYS = 110;

		protected Vector2 velocity;
		protected float acceleration;
		protected float mass;
		/// <summary>
		/// Fractional motion carried between moves, exposed as Sync and cleared by Stop.
		/// </summary>
		protected Vector2 remainder;
		protected Point oldpos;
		/// <summary>
		/// Hitbox relative to the sprite's top-left corner for an actor facing right and upright;
		/// Footprint and Worldprint mirror it as needed.
		/// </summary>
		protected Rectangle footprint;
		protected bool useworldspace;
		protected Point basesource;
		protected Animation animation;
		protected bool animatewhenmoving;
		protected Direction facing;
		protected Orientation orientation;
		protected Tilt tilt;
		protected bool moving;
		protected Face face;
		protected bool facedown;
		/// <summary>
		/// Hit cooldown counter. Collide sets it to 32 and deals no damage while it is nonzero.
		/// </summary>
		protected int invulnerable;
		protected bool physicable;
		protected bool collidable;
		protected bool logicable;
		protected bool damageable;
		protected Vehicle vehicle;
		protected bool driving;
		protected bool colliding;
		protected bool shooting;
		protected Actor interactor;
		protected bool player;
		protected Act act;
		protected Logic logic;
		protected List<Pixelwork> effects;
		protected List<Pixelwork> deadeffects;
		protected int tick;
		/// <summary>
		/// ShieldOn sets this to 384, and Collide deals no vehicle damage while it is nonzero.
		/// </summary>
		protected int shieldtime;
		
		/// <summary>
		/// Negative ids receive Displayable.ReservedUID. Nothing is loaded here, and values starts
		/// zeroed, so Load must follow and any variant slots must be set before it runs.
		/// </summary>
		public Actor(int u, string n, Point p, bool play) 
		{
			name = n;
			uniqueid = (u<0) ? Displayable.ReservedUID : u;
			pos = p;
			vehicle = null;
			player = play;
			basesource = Point.Zero;
			facing = Direction.Down;
			orientation = Orientation.Horizontal;
			tilt = Tilt.Center;
			effects = new List<Pixelwork>();
			deadeffects = new List<Pixelwork>();
			values = new int[MAXVALUES];
			useworldspace = true;
		}

		// container of data on actor graphics
		private int[] gdata;
		public int[] GraphicsData
		{
			// Copies the whole texture into an int array on the first read and returns that same
			// array afterwards. The collision scans index it as row * texture width + column.
			get { if (gdata == null) { gdata = new int[graphset.Width * graphset.Height]; graphset.GetData<int>(gdata); } return gdata; }
		}

		// gets the size of the graphics set
		public Point TextureSize
		{
			get { return new Point(graphset.Width, graphset.Height); }
		}

		// get current velocity
		public Vector2 Velocity
		{
			get {return velocity;}
		}

		// gets the amount the actor moved last trigger
		public Point Motion
		{
			// The result points from the current position back to the old one; for example, oldpos
			// (10, 5) and pos (12, 5) give (-2, 0).
			get {return new Point(oldpos.X - pos.X, oldpos.Y - pos.Y); }
		}

		// get acceleration modified by various bonuses
		public float Acceleration
		{
			get
			{
				// Only the player gets a bonus, scaled by game mode from ToTheLimitLevel. At level
				// 3 the multiplier is 1.3 in MindlessFun, about 1.2 in Fun and 1.15 in
				// ChallengingFun, and other modes add nothing. An attached vehicle's acceleration
				// replaces the actor's own.
				float enhance = 0f;
				if (player)
				{
					switch (TheGame.Mode)
					{
						case TheGame.GameMode.MindlessFun:
							enhance = (float)DataStore.ToTheLimitLevel / 10.0f;
							break;
						case TheGame.GameMode.Fun:
							enhance = (float)DataStore.ToTheLimitLevel / 100.0f * 6.666f;
							break;
						case TheGame.GameMode.ChallengingFun:
							enhance = (float)DataStore.ToTheLimitLevel / 20.0f;
							break;
					}
				}
				return ((vehicle == null) ? acceleration : vehicle.Acceleration) * (1.0f + enhance);
			}
		}

		// get mass modified by various bonuses
		public float Mass
		{
			get { return (vehicle == null) ? mass : vehicle.TotalMass; }
		}

		// get actors absolute footprint
		public Rectangle Footprint
		{
			// Facing left mirrors the box horizontally within graphsize, and facedown mirrors it
			// vertically. For example, graphsize 16 with footprint X 2 and width 11 at pos.X 100
			// gives X 102 facing right and X 103 facing left.
			get
			{
				int x = (facing == Direction.Left) ? pos.X + graphsize.X - footprint.X - footprint.Width : pos.X + footprint.X;
				int y = (facedown) ? pos.Y + graphsize.Y - footprint.Y - footprint.Height : pos.Y + footprint.Y;
				return new Rectangle(x, y, footprint.Width, footprint.Height);
			}
		}

		// get actors absolute footprint
		public Rectangle Worldprint
		{
			get
			{
				// This is the same box as Footprint, except camera-space actors are shifted by the
				// viewport's top-left corner so the result is in world coordinates.
				int x = (facing == Direction.Left) ? pos.X + graphsize.X - footprint.X - footprint.Width : pos.X + footprint.X;
				int y = (facedown) ? pos.Y + graphsize.Y - footprint.Y - footprint.Height : pos.Y + footprint.Y;
				return new Rectangle(x + (useworldspace ? 0 : Camera.Viewport.Left), y + (useworldspace ? 0 : Camera.Viewport.Top), footprint.Width, footprint.Height);
			}
		}

		// whether the displayable is worldspace aware
		public bool UsesWorldspace { get { return useworldspace; } }

		// get whether the actor is the player
		public bool IsPlayer
		{
			get { return player; }
		}

		// get actors facing
		public Direction Facing
		{
			get { return facing; }
		}
		
		// get if the actor is moving
		public bool IsMoving
		{
			get { return moving; }
		}

		// get if the actor has AI logic
		public bool IsLogicable
		{
			get { return logicable; }
		}

		// get if the actor checks levelphys
		public bool IsPhysicable
		{
			get { return physicable; }
		}

		// get if the actor checks collisions
		public bool IsCollidable
		{
			get { return collidable; }
		}

		// get if the actor is colliding with something
		public bool IsColliding
		{
			get { return colliding; }
		}
		
		// get if the actor is temporarily invulnerable
		public bool IsInvulnerable
		{
			get { return invulnerable > 0; }
		}

		// get whether the actor is damageable
		public bool IsDamageable
		{
			get { return damageable; }
		}

		// get whether the actor is upside down
		public bool IsUpsideDown
		{
			get { return facedown; }
		}

		// get whether the player is shooting
		public bool IsShooting
		{
			get { return shooting; }
		}
		
		// get the accumulated remainder after applying motion
		public Vector2 Sync
		{
			get { return remainder; }
		}

		// get actors attached vehicle
		public Vehicle Vehicle
		{
			get { return vehicle; }
		}
		
		// set actors parent level
		private Level parent;
		public void SetParent(Level p) {parent = p;}

		// container of bonus attributes
		private int[] values;
		public int GetValue(int i){ if (i < 0 || i >= MAXVALUES) return 0; return values[i]; }
		public void SetValue(int i, int v){ if (i < 0 || i >= MAXVALUES) return; values[i] = v; }
		
		// change basesource
		public void SetBaseSource(Point p) {basesource = p;}
		public void SetBaseSource(int x, int y) {SetBaseSource(new Point(x, y));}

		// applies a vehicle actor
		public void SetVehicle(Vehicle v)
		{
			// Parks any previous vehicle, switches to the vehicle sheet with 32-pixel cells, and
			// has the player drive the new one. The footprint is recomputed only by
			// OrientHorizontal or OrientVertical.
			if (vehicle != null)
			{
				vehicle.Park();
			}
			vehicle = v;
			graphset = Loader.LoadTexture("Vehicles");
			graphsize = new Point(32, 32);
			if (player)
			{
				vehicle.Drive();
			}
		}

		// start driving the vehicle
		public void EnginesOn()
		{
			driving = true;
		}
		// stop driving the vehicle
		public void EnginesOff()
		{
			driving = false;
		}
		// orient the vehicle horizontally
		public void OrientHorizontal()
		{
			orientation = Orientation.Horizontal;
			if (vehicle != null)
			{
				CalculateFootprint();
			}
		}
		// orient the vehicle vertically
		public void OrientVertical()
		{
			orientation = Orientation.Vertical;
			if (vehicle != null)
			{
				CalculateFootprint();
			}
		}

		// calculates the footprint for the baseline vehicle
		private void CalculateFootprint()
		{
			// s indexes a sheet 256 pixels wide. Rows are chosen by orientation (one graphsize.Y
			// each) and by vehicle id (two rows each); columns start one cell in, plus four cells
			// for odd paint ids. The scan takes the first opaque row as y and the first clear row
			// after it for h = j - y. Columns hit in any row give x, and the first clear column
			// after x gives w. For example, opaque rows 4 to 12 give y 4 and h 9. Extents that
			// never close run to the sprite's edge.
			int x = -1;
			int y = -1;
			int w = -1;
			int h = -1;
			int s = (((int)orientation * graphsize.Y) + (vehicle.VehicleID * graphsize.Y * 2)) * 256 + graphsize.X + (vehicle.Paint.OptionID % 2 * (graphsize.X * 4));
			int[] pix = new int[graphset.Width * graphset.Height];
			graphset.GetData<int>(pix);
			Boolean[] hitcol = new Boolean[graphsize.X];
			for (int j = 0; j < graphsize.Y; j++)
			{
				bool hit = false;
				for (int i = 0; i < graphsize.X; i++)
				{
					int c = s + i + j * 256;
					if (pix[c] != 0)
					{
						y = (y == -1) ? j : y;
						hit = true;
						hitcol[i] = true;
					}
				}
				if (y!=-1 && h==-1 && !hit)
				{
					h = j - y;
				}
			}
			for (int i = 0; i < graphsize.X; i++)
			{
				if (!hitcol[i] && w == -1 && x != -1)
				{
					w = i - x;
				}
				if (hitcol[i] && x == -1)
				{
					x = i;
				}
			}
			if (w == -1)
			{
				w = graphsize.X - x;
			}
			if (h == -1)
			{
				h = graphsize.Y - y;
			}
			footprint = new Rectangle(x, y, w, h);
		}

		// set whether the displayable will appear according to worldspace
		public void UseWorldSpace()
		{
			useworldspace = true;
		}
		public void UseCameraSpace()
		{
			useworldspace = false;
		}

		// load the actor's textures and restrictions and such from a file
		// returns the operation success
		public bool Load()
		{
			// A missing file returns false and leaves the actor unchanged.
			if (!FileHandler.FileExists("DATA\\act\\" + name + ".act"))
			{
				return false;
			}
			// The bytes are read in this order: version, 16 name characters trimmed of
			// FileHandler.Terminator, two size bytes, four footprint bytes, then acceleration,
			// mass, flags, base source, frame count and frame speed.
			byte[] b = FileHandler.OpenFile("DATA\\act\\" + name + ".act");
			int i = 0;
			int version = b[i++];

			char[] chars = new char[16];
			for (int j = 0; j < 16; j++)
			{
				chars[j] = (char)b[i++];
			}
			this.graphset = Loader.LoadTexture(new String(chars).Trim(FileHandler.Terminator));
			this.graphsize = new Point(FileHandler.ByteToInt(b[i]), FileHandler.ByteToInt(b[i + 1]));
			i += 2;
			footprint = new Rectangle(FileHandler.ByteToInt(b[i]), FileHandler.ByteToInt(b[i + 1]), FileHandler.ByteToInt(b[i + 2]), FileHandler.ByteToInt(b[i + 3]));
			i += 4;
			acceleration = FileHandler.ByteToInt(b[i++]);
			mass = FileHandler.ByteToFloat(b[i++]);
			// Bit 1 sets collidable, bit 2 physicable and bit 4 logicable; bit 8 sets both animate
			// and animatewhenmoving.
			int flags = FileHandler.ByteToInt(b[i++]);
			collidable = (flags & 1) == 1;
			physicable = (flags & 2) == 2;
			logicable = (flags & 4) == 4;
			animate = (flags & 8) == 8;
			animatewhenmoving = (flags & 8) == 8;
			int base_source = FileHandler.ByteToInt(b[i++]);
			int anim_frames = FileHandler.ByteToInt(b[i++]);
			int anim_speed = FileHandler.ByteToInt(b[i++]);
			this.animation = new Animation(anim_frames, anim_speed, this.graphsize);

			// These two names replace the file's texture and size and force their base source,
			// which sends them to cases 32 and 28. EnemyPart is also made logicable so the switch
			// runs.
			if (this.name == "EnemyPart")
			{
				graphset = Loader.LoadTexture("Enemy3Part");
				graphsize = new Point(118, 40);
				base_source = 32;
				this.logicable = true;
			}
			else if (this.name == "Hinge")
			{
				graphset = Loader.LoadTexture("Hinge");
				graphsize = new Point(16, 16);
				base_source = 28;
			}

			// These are the defaults before the switch. Cases below may override them, and the
			// player is forced back to layer 1 at the end.
			this.damageable = true;
			this.layer = 1;
			if (logicable)
			{
				// The base-source byte selects the tick logic. VAL_SPEED, VAL_BOMBINUSE and
				// VAL_STARBOMBAINUSE are read here, so they must be set before Load. Unlisted base
				// sources leave logic unassigned.
				switch (base_source)
				{
					case 0:		// AI_MOVER
						acceleration = values[VAL_SPEED];
						this.logic = new Logic(MoveForward);
						this.layer = -1;
						break;
					case 1:		// AI_CUTSCENE
						this.logic = new Logic(ShopOwner);
						break;
					case 2:		// AI_COMPUTER
						this.logic = new Logic(Computer);
						break;
					case 3:		// AI_MAPMENU
						this.logic = new Logic(MapMenu);
						break;
					case 4:		// AI_DELIVERIES
						this.logic = new Logic(DeliveryLocation);
						this.act = new Act(PizzaReceived);
						this.damageable = false;
						break;
					case 5:		// PIZZA
						if (values[VAL_BOMBINUSE] == 0)
						{
							this.logic = new Logic(Pizza);
						}
						else
						{
							this.logic = new Logic(DeadlyPizza);
						}
						this.act = new Act(PizzaDelivered);
						this.damageable = false;
						break;
					case 6:		// AI_STARS
						this.logic = new Logic(StarGenerator);
						break;
					case 7:		// AI_TRAFFIC
						if (values[VAL_BOMBINUSE] == 0)
						{
							this.logic = new Logic(Traffic);
						}
						else if (values[VAL_BOMBINUSE] == 1)
						{
							this.logic = new Logic(DeliveryCompetitor1);
						}
						else if (values[VAL_BOMBINUSE] == 2)
						{
							this.logic = new Logic(DeliveryCompetitor2);
						}
						break;
					case 8:		// AI_SIGNALS
						this.logic = new Logic(SignalGenerator);
						break;
					case 9:		// AI_TRAFFICGEN
						this.logic = new Logic(TrafficGenerator);
						break;
					case 10:	// AI_BOSS1
						this.logic = new Logic(Enemy);
						this.layer = 0;
						this.damageable = false;
						break;
					case 11:	// AI_TITLEMENU
						// This case reads parent, so SetParent must be called before Load.
						if (parent.Name == "Title2")
						{
							this.logic = new Logic(TitleMenu2);
						}
						else
						{
							this.logic = new Logic(TitleMenu);
						}
						break;
					case 12:	// AI_BOMBS
						this.logic = new Logic(Bomb);
						break;
					case 13:	// AI_SHIELD
						this.logic = new Logic(Shield);
						break;
					case 14:	// AI_BOMBAS
						this.logic = new Logic(StarBomba);
						break;
					case 15:	// AI_SPARKLERS
						if (values[VAL_BOMBINUSE] == 0)
						{
							this.logic = new Logic(Sparklers);
						}
						else
						{
							this.logic = new Logic(RepairDrone);
							graphset = Loader.LoadTexture("Drone");
							graphsize = new Point(8, 8);
							footprint = new Rectangle(0, 0, 8, 8);
						}
						break;
					case 20:	// AI_HOME
						this.logic = new Logic(Home);
						break;
					case 21:	// AI_POLICE
						this.logic = new Logic(Police);
						break;
					case 22:	// AI_MISSILE
						this.logic = new Logic(MissileLauncher);
						break;
					case 23:	// AI_CANNON
						if (values[VAL_STARBOMBAINUSE] == 0)
						{
							this.logic = new Logic(LaserCannon);
						}
						else
						{
							this.logic = new Logic(Vacuum);
							graphset = Loader.LoadTexture("Enemy3Vacuum");
							graphsize = new Point(32, 32);
						}
						break;
					case 24:	// AI_CLOUDSPAWNER
						this.logic = new Logic(Cloudspawner);
						this.layer = -1;
						break;
					case 25:	// AI_LASERPOD
						this.logic = new Logic(LaserPod);
						break;
					case 26:	// AI_SHIELDMOVER
						this.logic = new Logic(EnemyShield);
						this.layer = 2;
						break;
					case 27:	// AI_PROJECTILE
						this.logic = new Logic(Missile);
						break;
					case 28:	// AI_HINGE
						this.logic = new Logic(Hinge);
						this.layer = 1;
						break;
					case 29:	// AI_TITLESHIP
						this.logic = new Logic(TitleShip);
						break;
					case 30:	// AI_TITLENAME
						this.logic = new Logic(TitleName);
						break;
					case 31:	// AI_BUY
						this.logic = new Logic(BUYMYGAME);
						break;
					case 32:	// AI_PIZZAPART
						this.logic = new Logic(EnemyPart);
						this.layer = 1;
						break;
				}
			}

			if (player)
			{
				this.layer = 1;
			}
			return true;
		}

		// applies an overlay effect to the pixelworks 
		// returns the UID of the pixelwork effect
		public int AddEffect(Pixelwork p, Point o)
		{
			return AddEffect(p, o, false);
		}
		public int AddEffect(Pixelwork p, Point o, bool f)
		{
			// Binds the effect to this actor at offset o. The returned UID is the key that
			// StopEffect and RemoveEffect take.
			p.SetTarget(this, o, f);
			this.effects.Add(p);

			return p.UID;
		}

		// stops a pixelwork effect based off the ID
		public void StopEffect(int id)
		{
			// Stops every effect with a matching UID but leaves it in the list.
			foreach (Pixelwork p in this.effects)
			{
				if (p.UID == id)
				{
					p.Stop();
				}
			}
		}

		// removes a pixelwork effect based off the ID
		public void RemoveEffect(int id)
		{
			// The index is removed after the loop, because removing inside foreach would break the
			// enumerator. With duplicate UIDs only the last match is removed, and an unknown id
			// changes nothing.
			int i = 0;
			int temp = -1;
			foreach (Pixelwork p in this.effects)
			{
				if (p.UID == id)
				{
					temp = i;
				}
				i++;
			}
			if (temp != -1)
			{
				this.effects.RemoveAt(temp);
			}
		}

		// removes all overlays of the actor and destroys any in-game pixelworks
		public void ClearEffects()
		{
			this.effects.Clear();
			// A value of 0 in these weapon slots means no overlay id was recorded.
			if (this.values[VAL_WEAPONEFFECT] != 0)
			{
				Overlay.RemoveOverlay(this.values[VAL_WEAPONEFFECT]);
			}
			if (this.values[VAL_WEAPONEFFECT2] != 0)
			{
				Overlay.RemoveOverlay(this.values[VAL_WEAPONEFFECT2]);
			}
			// this removes ALL pixelworks, not just ones created by this actor
			Overlay.ClearPixelworks();
		}

		// apply some form of force to the actors motion
		public void Force(float fx, float fy)
		{
			this.Force(new Vector2(fx, fy));
		}
		public void Force(Vector2 force)
		{
			// A zero force only recentres the tilt and leaves velocity and moving unchanged.
			// Otherwise the tilt follows the force across the travel axis with a 0.05 dead zone:
			// vertical orientation reads X and horizontal reads Y. For example, a force.X of 0.03
			// while vertical keeps Center.
			if (force != Vector2.Zero)
			{
				this.velocity = Physics.CalculateVelocity(this.velocity, force, this.Acceleration, this.Mass);
				moving = true;
				if (orientation == Orientation.Vertical && force.X > 0.05f)
				{
					tilt = Tilt.Right;
				}
				else if (orientation == Orientation.Vertical && force.X < -0.05f)
				{
					tilt = Tilt.Left;
				}
				else if (orientation == Orientation.Vertical)
				{
					tilt = Tilt.Center;
				}
				if (orientation == Orientation.Horizontal && force.Y > 0.05f)
				{
					tilt = Tilt.Right;
				}
				else if (orientation == Orientation.Horizontal && force.Y < -0.05f)
				{
					tilt = Tilt.Left;
				}
				else if (orientation == Orientation.Horizontal)
				{
					tilt = Tilt.Center;
				}
			}
			else
			{
				tilt = Tilt.Center;
			}
		}

		// stop the actor
		public void Stop()
		{
			// Clearing remainder as well stops leftover sub-pixel motion from moving the actor
			// after it halts.
			this.velocity = Vector2.Zero;
			this.remainder = Vector2.Zero;
			this.moving = false;
		}

		// gets the collisionbase source accounting for all the animation details
		public Point GetCollisionBase()
		{
			// Gives the sheet coordinates of the footprint's corner. The face value picks the
			// frame column and basesource offsets into the sheet. When facing left or facedown,
			// the coordinates are measured from the far edge so the collision scans can walk
			// backwards from them.
			int x = (int)face * graphsize.X + basesource.X + ((facing == Direction.Left) ? (graphsize.X - footprint.X) : footprint.X);
			int y = basesource.Y + ((facedown) ? (graphsize.Y - footprint.Y) : footprint.Y);
			return new Point(x, y);
		}

		// gets the vehicle collisionbase
		public Point GetVehicleCollisionBase()
		{
			// This follows the same sheet layout as CalculateFootprint: tilt picks the column, odd
			// paint ids shift four cells right, and orientation plus vehicle id pick the row.
			int x = (int)tilt * graphsize.X + vehicle.Paint.OptionID % 2 * (graphsize.X * 4) + ((facing == Direction.Left) ? (graphsize.X - footprint.X) : footprint.X);
			int y = (int)orientation * graphsize.Y + vehicle.VehicleID * graphsize.Y * 2 + footprint.Y;
			return new Point(x, y);
		}

		// check if this actor is colliding with another
		public Boolean CheckCollision(Actor b)
		{
			// bring the points into proper spot
			Point bsp = (vehicle == null) ? GetCollisionBase() : GetVehicleCollisionBase();
			Point bs2 = (b.Vehicle == null) ? b.GetCollisionBase() : b.GetVehicleCollisionBase();
			// Footprints that do not overlap give an empty intersection, so the scan below never
			// runs and the method returns false.
			Rectangle fp1 = Footprint;
			Rectangle fp2 = b.Footprint;

			// get the bounding rect
			Rectangle boundingrect = Rectangle.Intersect(fp1, fp2);

			// do the logic for the correct new starting points of each image
			int bx = boundingrect.X - ((fp1.X < fp2.X) ? fp1.X : fp2.X);
			int by = boundingrect.Y - ((fp1.Y < fp2.Y) ? fp1.Y : fp2.Y);
			// Only the actor whose footprint starts further left or higher takes the intersection
			// offset, because the other footprint already begins at that edge. An upside-down
			// actor takes the vertical offset negated because its rows are read backwards.
			int b1x = (fp1.X < fp2.X) ? bx : 0;
			int b2x = (fp1.X < fp2.X) ? 0 : bx;
			int b1y = (fp1.Y < fp2.Y) ? (facedown) ? -by : by : 0;
			int b2y = (fp1.Y < fp2.Y) ? 0 : (b.IsUpsideDown) ? -by : by;
			b1x += bsp.X;
			b2x += bs2.X;
			b1y += bsp.Y;
			b2y += bs2.Y;

			// create bounding box, start scanning for a pixel collision
			int[] thistexture = this.GraphicsData, thattexture = b.GraphicsData;
			int imgw1 = this.graphset.Width;
			int imgw2 = b.TextureSize.X;
			Direction otherfacing = b.Facing;
			Boolean diracctrl = b.IsUpsideDown;

			// The close-call tolerance applies only when the player is involved: 2, 3 or 4 by
			// mode, and 0 otherwise.
			int closecallcheck = 0;
			if (player || b.IsPlayer)
			{
				closecallcheck = (TheGame.Mode == TheGame.GameMode.ChallengingFun) ? 2 : (TheGame.Mode == TheGame.GameMode.Fun) ? 3 : 4;
			}
			int callcheckc = 0, callchecks = 0;
			for (int by2 = 0; by2 < boundingrect.Height; by2++)
			{
				bool firstpixelincolumn = false;
				callcheckc = 0;
				for (int bx2 = 0; bx2 < boundingrect.Width; bx2++)
				{
					int pixtex1 = (facing == Direction.Left) ? (facedown ? b1y - 1 - by2 : by2 + b1y) * imgw1 + (b1x - bx2) : (facedown ? b1y - 1 - by2 : by2 + b1y) * imgw1 + bx2 + b1x;
					int pixtex2 = (otherfacing == Direction.Left) ? (diracctrl ? b2y - 1 - by2 : by2 + b2y) * imgw2 + (b2x - bx2) : (diracctrl ? b2y - 1 - by2 : by2 + b2y) * imgw2 + bx2 + b2x;
					if (thistexture[pixtex1] != 0 && thattexture[pixtex2] != 0)
					{
						// Below CloseCallLevel 5, any shared opaque pixel is a hit. From 5 up, a
						// hit needs more than closecallcheck overlaps in the current row and more
						// than closecallcheck rows that have had overlaps. With a tolerance of 3,
						// the fifth overlap in a row counts once four rows have had overlaps; with
						// 0, the second overlap in any row counts.
						if (DataStore.CloseCallLevel < 5  ||  (callcheckc > closecallcheck && callchecks > closecallcheck))
						{
							return true;
						}
						else
						{
							callcheckc++;
							if (!firstpixelincolumn)
							{
								callchecks++;
							}
							firstpixelincolumn = true;
						}
					}
					
				}
			}
			return false;
		}

		// check collision from another large area
		public Boolean CheckCollision(Rectangle b)
		{
			return CheckCollision(b, false);
		}
		public Boolean CheckCollision(Rectangle b, Boolean ignorecount)
		{
			// bring the points into proper spot
			Point bsp = (vehicle != null) ? GetVehicleCollisionBase() : GetCollisionBase();
			// World-space actors use Footprint and camera-space actors use Worldprint, so in both
			// cases the actor's box is in world coordinates when compared with b.
			Rectangle fp1 = (useworldspace) ? Footprint : Worldprint;
			Rectangle fp2 = b;

			// get the bounding rect
			Rectangle boundingrect = Rectangle.Intersect(fp1, fp2);

			// do the logic for the correct new starting points of each image
			int bx = boundingrect.X - ((fp1.X < fp2.X) ? fp1.X : fp2.X);
			int by = boundingrect.Y - ((fp1.Y < fp2.Y) ? fp1.Y : fp2.Y);
			int b1x = (fp1.X < fp2.X) ? bx : 0;
			int b1y = (fp1.Y < fp2.Y) ? (facedown) ? -by : by : 0;
			b1x += bsp.X;
			b1y += bsp.Y;

			// create bounding box, start scanning for a pixel collision
			int imgw1 = this.graphset.Width;
			int[] thistexture = this.GraphicsData;
			// Only this actor being the player enables the tolerance, and ignorecount bypasses it
			// so that any opaque pixel inside b is a hit.
			int closecallcheck = 0;
			if (player)
			{
				closecallcheck = (TheGame.Mode == TheGame.GameMode.ChallengingFun) ? 2 : (TheGame.Mode == TheGame.GameMode.Fun) ? 3 : 4;
			}
			int callcheckc = 0, callchecks = 0;
			for (int by2 = 0; by2 < boundingrect.Height; by2++)
			{
				bool firstpixelincolumn = false;
				callcheckc = 0;
				for (int bx2 = 0; bx2 < boundingrect.Width; bx2++)
				{
					int pixtex1 = (facing == Direction.Left) ? (facedown ? b1y - 1 - by2 : by2 + b1y) * imgw1 + (b1x - bx2) : (facedown ? b1y - 1 - by2 : by2 + b1y) * imgw1 + bx2 + b1x;
					if (thistexture[pixtex1] != 0)
					{
						if (DataStore.CloseCallLevel < 5 || ignorecount  ||  (callcheckc > closecallcheck && callchecks > closecallcheck))
						{
							return true;
						}
						else
						{
							callcheckc++;
							if (!firstpixelincolumn)
							{
								callchecks++;
							}
							firstpixelincolumn = true;
						}
					}

				}
			}
			return false;
		}

		// check for collisions, aware of the tile based levels
		private Boolean CheckCollisions(Point currentpos, Point targetpos, int dirx, int diry) // OBSOLETE
		{
			// alert the act so they know the actor collided something
			this.act.Invoke();
			return false;
		}

		// collide with another actor (if you didn't inact/damage yourself already)
		public void Collide(Actor a)
		{
			Collide(a, 1);
		}

		public void Collide(Actor a, int d)
		{
			// Actors that are not damageable ignore every hit.
			if (!damageable)
			{
				return;
			}
			if (vehicle != null)
			{
				// Damage is blocked during the hit cooldown, while the shield timer runs, and once
				// the vehicle is destroyed.
				if (invulnerable == 0 && shieldtime == 0 && !vehicle.IsDestroyed)
				{
					if (player)
					{
						// The player escapes damage with a chance of CloseCallLevel times 5, 6.666
						// or 10 percent by mode; for example, level 3 in Fun gives about 20
						// percent.
						bool closecall = Randomize.GetDouble(0, 100) < DataStore.CloseCallLevel * ((TheGame.Mode == TheGame.GameMode.ChallengingFun) ? 5d : (TheGame.Mode == TheGame.GameMode.Fun) ? 6.666 : 10d);
						if (!closecall)
						{
							vehicle.Damage(d);
						}
						else
						{
							Text t = new Text(DialogHandler.OutlinedFont, "!!!", this, 4, -16, Color.White);
							t.ApplyEffect(Text.TextEffect.Cool, 1);
							Overlay.AddText(t);
							//SFX
							MediaHandler.SoundPlay("NoDamage");
						}
					}
					else
					{
						vehicle.Damage(d);
					}
					if (vehicle.CurrentDurability == 0)
					{
						AddEffect(DataStore.GetPixelwork(7), Point.Zero);
					}
					if (vehicle.IsDestroyed)
					{
						if (player)
						{
							// A wrecked player vehicle sets VAL_FINALDELIVERY to -1, counts a
							// wreck, calls TriggerUp and, in tutorial mode, jumps to b01. A
							// Traffic actor wrecked by the player counts toward WrecksCaused
							// instead.
							values[VAL_FINALDELIVERY] = -1;
							DataStore.Wrecks++;
							TriggerUp();
							if (DialogHandler.TutorialMode)
							{
								DialogHandler.TutorialJump("b01");
							}
						}
						else if (a.IsPlayer && name == "Traffic")
						{
							DataStore.WrecksCaused++;
						}
					}
					else
					{
						// A hit that leaves the vehicle intact starts a 32-count cooldown, during
						// which this method deals no further damage.
						invulnerable = 32;
						this.colliding = true;
					}
					if (this.player)
					{
						// The HP readout is rebuilt after every hit: the old overlay is removed
						// and a new string with one HP symbol per remaining durability point is
						// placed near the bottom-right corner.
						Overlay.RemoveOverlay(this.values[VAL_HPOVERLAY]);
						string dur = "";
						for (int i = 0; i < vehicle.CurrentDurability; i++)
						{
							dur += DialogHandler.HP;
						}
						Text t = new Text(DialogHandler.SmallOutlinedFont, dur, TheGame.SCREENWIDTH - 46, TheGame.SCREENHEIGHT - 53, Color.White);
						this.values[VAL_HPOVERLAY] = Overlay.AddText(t);
					}
					else if (a.IsPlayer && name == "Traffic" && values[VAL_BOMBINUSE] == 0)
					{
						// Player-caused damage to ordinary traffic adds half the repair estimate
						// to the mission's liabilities. Traffic with a nonzero VAL_BOMBINUSE is
						// exempt.
						parent.CurrentMission.AddLiability(vehicle.CalculateRepairEstimate(d) / 2);
					}
				}
			}
			else
			{
				// Actors without a vehicle use an HP slot. The player deals d damage clamped at 0
				// under the same cooldown, so HP 3 hit for 5 becomes 0. A Pizza actor empties the
				// HP at once. EnemyShield takes no damage and plays NoDamage only every eighth
				// tick of contact.
				if (a.IsPlayer)
				{
					if (name == "EnemyShield")
					{
						if (tick % 8 == 0)
						{
							MediaHandler.SoundPlay("NoDamage");
						}
					}
					else if (invulnerable == 0 && shieldtime == 0 && values[VAL_ENEMYHP] > 0)
					{
						values[VAL_ENEMYHP] = (values[VAL_ENEMYHP] <= d) ? 0 : values[VAL_ENEMYHP] - d;
						this.colliding = true;
						invulnerable = 32;
					}
				}
				else if (a.Name == "Pizza")
				{
					if (name == "EnemyShield")
					{
						if (tick % 8 == 0)
						{
							MediaHandler.SoundPlay("NoDamage");
						}
					}
					else
					{
						values[VAL_ENEMYHP] = 0;
						this.colliding = true;
						invulnerable = 32;
					}
				}
			}
		}

		// turn the actor in a different direction
		public void Turn(Direction f)
		{
			// Facing left mirrors Footprint and reverses the column walk in the collision scans.
			this.facing = f;
		}

		// makes the shield around the player around for a moment
		public void ShieldOn()
		{
			MediaHandler.SoundPlay("Startup");
			// While shieldtime is nonzero, Collide deals no vehicle damage. The effect id is kept
			// in VAL_SHIELDEFFECT so ShieldOff can stop it.
			shieldtime = 384;
			values[VAL_SHIELDEFFECT] = AddEffect(DataStore.GetPixelwork(4), Point.Zero, true);
		}

		// removes the shield around the player
		public void ShieldOff()
		{
			// This only stops the visual effect; shieldtime is left unchanged.
			StopEffect(values[VAL_SHIELDEFFECT]);
		}

		// tidy the actor up
		public void Kill()
		{
			this.remove = true;
		}

		public override Displayable duplicate()
		{
			// The copy is rebuilt from its .act file with zeroed values, so Load picks the default
			// variants. Parent, vehicle and velocity are not carried over; only the effects are
			// copied, each duplicated with its offset and follow flag.
			Actor a = new Actor(this.UID, this.name, this.pos, this.player);
			a.Load();
			foreach (Pixelwork p in this.effects)
			{
				a.AddEffect((Pixelwork)p.duplicate(), p.Offset, p.FollowsTarget);
			}
			return a;
		}
	}
}
