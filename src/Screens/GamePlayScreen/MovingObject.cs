/*
 * Drives wandering objects on a Farseer physics world, each made of a solid body and a slightly
 * larger sensor body that move together. Callers set the public properties, call initObject to
 * build the bodies for the chosen type, then call Update and Draw each frame. Update steers the
 * object, brings it back when it leaves the screen, counts down pauses that sensor contacts or
 * randomTurn start, and for type 0 drives a looping positional sound. SlimeObject is a static thin
 * strip that follows a type 1 object and catches Match bodies that touch it.
 */
using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework.Audio;
using FarseerPhysics.Dynamics.Contacts;

namespace MatchRemoveGame2NameSpace.Screens.GamePlayScreen
{
	/// <summary>
	/// Object that moves and bounces
	/// </summary>
	public class MovingObject {
		/// <summary>
		/// Target draw width in pixels; Draw scales only the texture's X axis by width / texture
		/// width.
		/// </summary>
		public int width { get; set; }
		/// <summary>
		/// Radians; the heading is rotation minus pi/2, so 0 moves toward negative Y (up the
		/// screen).
		/// </summary>
		public float rotation { get; set; }
		public float velocity { get; set; }
		public float bounce  { get; set; }
		public int type { get; set; }
		public float x { get; set; }
		public float y { get; set; }

		private Body body;
		private Body sensor;

		private Texture2D texture;
		private Texture2D shadowTexture;

		private World world;
		private IAudioPolicy audioPolicy;

		private int bugSoundID;
		private SoundEffectInstance bugSoundInstance;

		/// <summary>
		/// Per-frame displacement rebuilt from rotation and move_velocity; move_x/move_y track a
		/// pixel position used when the object is pushed back onscreen.
		/// </summary>
		private Vector2 move;
		private float move_x;
		private float move_y;
		private float move_velocity;
		
		/// <summary>
		/// Ping-pongs between about 0 and animIndexCount; its floor picks the animation frame in
		/// Draw.
		/// </summary>
		private float animationCounter;
		private int animationChange;

		/// <summary>
		/// 0 means moving; a positive value counts frames spent stopped, which Update uses to end
		/// the pause.
		/// </summary>
		private int paused;
		Random random;

		int animIndexCount;

		SlimeObject slime;
		
		public MovingObject()
		{
			
		}

		/// <summary>
		/// type, x, y, rotation and velocity must be set before this call, because the body shape,
		/// sound and start state all read them.
		/// </summary>
		public void initObject(Game game, World worldRef) {
			world = worldRef;
			texture = GameplayScreen.movingObjectTexture[4];
			shadowTexture = GameplayScreen.movingObjectShadowTexture;


			audioPolicy = (IAudioPolicy)game.Services.GetService(typeof(IAudioPolicy));

			switch (type)
			{
				case 0:

				// The 44 px sensor circle reaches past the 36 px solid circle, so its contacts
				// fire before the solid bodies touch.
				body = BodyFactory.CreateCircle(world, Global.ToMeter(36f), 100000f, Global.ToMeter(new Vector2(move_x, move_y)));
				sensor = BodyFactory.CreateCircle(world, Global.ToMeter(44f), 100000f, Global.ToMeter(new Vector2(move_x, move_y)));
				body.Restitution = 0.2f;
				body.Friction = 0.5f;
				animIndexCount = 7;

				// load bug sound
				bugSoundID = audioPolicy.LoadSound("Matches_koppis");
				if (bugSoundInstance == null)
				{
					bugSoundInstance = audioPolicy.CreateSoundInstance(bugSoundID);
				}

				break;

				case 1:

				body = BodyFactory.CreateCircle(world, Global.ToMeter(36f), 100000f, Global.ToMeter(new Vector2(move_x, move_y)));
				sensor = BodyFactory.CreateCircle(world, Global.ToMeter(44f), 100000f, Global.ToMeter(new Vector2(move_x, move_y)));
				body.Restitution = 0.1f;
				body.Friction = 0.5f;
				animIndexCount = 5;

				slime = new SlimeObject();

				break;

				case 2:


				body = BodyFactory.CreateBody(world, this);
				// Arrow-like hull in pixels; the sensor copy below is scaled 1.2 on X and 1.5 on Y
				// to reach further ahead and to the sides.
				Vector2[] vertices = new[]  // save points in clockwise order
				{
					Global.ToMeter(new Vector2(-41, 0) ), // MID
					Global.ToMeter(new Vector2(-39, -6) ),
					Global.ToMeter(new Vector2(-22, -13) ),
					Global.ToMeter(new Vector2(40, -13) ),
					Global.ToMeter(new Vector2(40, 13) ),
					Global.ToMeter(new Vector2(-22, 13) ),
					Global.ToMeter(new Vector2(-39, 6) )
				};
				body.Position = Global.ToMeter(new Vector2(this.x, this.y));
				Vertices textureVertices = new Vertices(vertices);
				PolygonShape polygon = new PolygonShape(textureVertices, 0f);
				polygon.Density = 100000.0f;
				body.CreateFixture(polygon);
				sensor = BodyFactory.CreateBody(world, Global.ToMeter(new Vector2(this.x, this.y)), this);
				Vector2 sensorScale = new Vector2(1.2f, 1.5f);
				Vertices textureVertices2 = new Vertices(vertices);
				textureVertices2.Scale(ref sensorScale);
				PolygonShape polygon2 = new PolygonShape(textureVertices2, 0f);
				sensor.CreateFixture(polygon2);
				body.Restitution = 0.5f;
				body.Friction = 0.1f;

				animIndexCount = 3;

				break;

				case 3:
				break;

			}

			// Gravity is ignored and rotation is fixed so only the code's own Rotation and
			// LinearVelocity writes steer the bodies.
			body.FixedRotation = true;
			body.BodyType = BodyType.Dynamic;
			body.IgnoreGravity = true;
			body.UserData = this;

			sensor.FixedRotation = true;
			sensor.BodyType = BodyType.Dynamic;
			sensor.IsSensor = true;
			sensor.IgnoreGravity = true;
			sensor.UserData = this;
			sensor.OnCollision += Sensor_OnCollision;

			resetObject();

			random = new Random();
			// Commits the new bodies and fixtures to the world right away.
			world.ProcessChanges();
		}

		/// <summary>
		/// Example: velocity 3 and rotation pi/2 give cos(0)*3 = 3 and sin(0)*3 = 0, so move is (3,
		/// 0), heading right.
		/// </summary>
		internal void resetObject() {
			body.Position = Global.ToMeter(new Vector2(x, y));
			sensor.Position = Global.ToMeter(new Vector2(x, y));

			body.Rotation = rotation;
			sensor.Rotation = body.Rotation;

			move_x = x;
			move_y = y;


			move_velocity = velocity;
			move = new Vector2((float)Math.Cos(body.Rotation - Math.PI / 2) * move_velocity, (float)Math.Sin(body.Rotation - Math.PI / 2) * move_velocity);

			body.LinearVelocity = move;
			sensor.LinearVelocity = move;

			// Frame 3 is the frame shown while the object is stopped.
			animationCounter = 3;
			animationChange = 1;

			paused = 0;
		}

		/// <summary>
		/// Releases only the sound instance; the bodies stay in the world.
		/// </summary>
		public void FreeObject()
		{
			if (bugSoundInstance != null)
			{
				audioPolicy.DisposeSoundInstance(bugSoundInstance);
				bugSoundInstance = null;
			}
		}


		/// <summary>
		/// For type 0 with a live sound, an inactive frame pauses the sound and returns before any
		/// movement or animation.
		/// </summary>
		public void Update(bool isActive) {
			if (type == 0 && bugSoundInstance != null && !bugSoundInstance.IsDisposed)
			{
				if (!isActive)
				{
					if (bugSoundInstance.State == SoundState.Playing)
					  bugSoundInstance.Pause();
					return;
				}

				else if (bugSoundInstance.State == SoundState.Paused && paused==0)
					bugSoundInstance.Resume();
			}


			Vector2 currPos = Global.GetBodyDrawPosition(body);
			if (type == 0)
			{
				// Screen is 480x800 with a 100 px margin; e.g. X = -120 sets move_x to -110, then
				// randomTurn turns the object back before it is moved there.
				if (currPos.X < -100 || currPos.X > 480 + 100 || currPos.Y < -100 || currPos.Y > 800 + 100)
				{
					if (currPos.X < 0)
						move_x = currPos.X + 10;

					if (currPos.X > 480)
						move_x = currPos.X - 10;

					if (currPos.Y < 0)
						move_y = currPos.Y + 10;

					if (currPos.Y > 800 + 50)
						move_y = currPos.Y - 10;

					randomTurn();
						
					body.Position = new Vector2(Global.ToMeter(move_x), Global.ToMeter(move_y));
				}
			}

			if (type == 0 && paused == 0 && velocity > 0)
			{



				// Values 0-4 turn left by 0.02-0.1 rad and 52-55 turn right by 0.02-0.08 rad, so
				// about 9 frames in 56 make a small wobble.
				float t2 = (float)random.Next(0,56);
				if (t2 < 5)
				{
					body.Rotation -= (t2  + 1) / 50;
					sensor.Rotation = body.Rotation;
				}
				if (t2 > 51)
				{
					body.Rotation += (t2 - 51)/50;
					sensor.Rotation = body.Rotation;
				}
			}

			// Type 2 slows by 0.01 per frame, e.g. from 2 it stops after 200 frames.
			if (type == 2 && move_velocity > 0)
				move_velocity -= 0.01f;

			move = new Vector2((float)Math.Cos(body.Rotation - Math.PI / 2) * move_velocity, (float)Math.Sin(body.Rotation - Math.PI / 2) * move_velocity);
			
			move_x += move.X;
			move_y += move.Y;

			// The sensor is snapped to the body each frame so the two never drift apart.
			sensor.Position = body.Position;
			body.LinearVelocity = move;
			sensor.LinearVelocity = move;
			

			// The threshold is redrawn each frame from 50-124, so a pause ends after a random
			// number of frames.
			if (type == 0 && paused > (random.Next(50, 125)))
			{
				if (bugSoundInstance != null && !bugSoundInstance.IsDisposed && bugSoundInstance.State == SoundState.Paused)
					 bugSoundInstance.Resume();

				paused = 0;
				randomTurn();
			}
			else if (type == 0 && paused > 0)
			{
				paused++;
				animationCounter = 3; // force looking forward
				
				if (bugSoundInstance != null && !bugSoundInstance.IsDisposed && bugSoundInstance.State == SoundState.Playing)
					 bugSoundInstance.Pause();
			}
	
			// animation movement
			
			if (Math.Floor(animationCounter) > animIndexCount + 0.5)
				animationChange = -1;

			// Together with the check above this reverses the counter at each end; speed drives
			// the step, so a stopped object keeps its frame.
			if (Math.Floor(animationCounter) < 0)
				animationChange = 1;

			animationCounter += animationChange * (move_velocity/3);




			if (type == 0 && bugSoundInstance != null && !bugSoundInstance.IsDisposed)
			{
				// When GetSoundState returns false, volume, pan, pitch and starting playback are
				// skipped.
				if (!audioPolicy.GetSoundState())
					return;

				// Distance is measured from the screen center and capped at 650, so volume runs
				// from 0.65 at the center down to 0.
				float dist = Vector2.Distance(Global.GetBodyDrawPosition(body), new Vector2(240, 400));
				if (dist > 650)
					dist = 650;

				// X = -100 gives pan -1, X = 240 gives 0 and X = 580 gives 1.
				float pan = (currPos.X + 100) / ((480 + 200) / 2) - 1;


				bugSoundInstance.Volume = (650 - dist) / 1000;
				bugSoundInstance.Pan = MathHelper.Clamp(pan, -1, 1);
				// Speed 2 gives pitch -0.5, speed 6 gives 0.5, and a stopped object gives -1.
				bugSoundInstance.Pitch = (move_velocity-2) / 4 - 0.5f;


				if (bugSoundInstance.State == SoundState.Stopped)
				{
					bugSoundInstance.IsLooped = true;
					if (paused == 0)
					bugSoundInstance.Play();

				}
			}
		}

		/// <summary>
		/// draws shadow images
		/// </summary>
		/// <param name="spriteBatch">references to spritebacth</param>
		/// <param name="isActive">if not connected to on going round, never set this true</param>
		public void Draw(SpriteBatch spriteBatch, bool isActive) {
			
			// The absolute value handles a counter that dips below 0 before reversing; the clamp
			// keeps the index inside the frame range.
			int index = (int)Math.Floor(Math.Abs(animationCounter)) ;
			if (index > animIndexCount - 1)
				index = animIndexCount - 1;

			switch (type)
			{
				case 0:
					if (isActive)
					{
						// While stopped, each frame has a 1 in 10 chance of frame 8 and a 1 in 10
						// chance of frame 9.
						if (paused > 0 || move_velocity < 0.05f)
						{
							int rndClosing = random.Next(0, 10);
							if (rndClosing == 0)
								index = 8;

							if (rndClosing == 1)
								index = 9;
						}
					}
					
					texture = GameplayScreen.movingObjectTexture[index];
					break;
				case 1:
					texture = GameplayScreen.snailTexture[index];
					break;
				case 2:
					texture = GameplayScreen.movingObjectTexture[index];
					break;
			}

			if (texture != null) {
				Rectangle scaledBounds = new Rectangle((texture.Bounds.Width - width) / 2 , 0, width, texture.Bounds.Height);
				Vector2 scale = new Vector2((float)width / (float)texture.Bounds.Width, 1f);

				if (type != 1)
				{
					spriteBatch.Draw(shadowTexture, Global.GetBodyDrawPosition(body) + new Vector2(-2,+3), 
						shadowTexture.Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(shadowTexture), scale, SpriteEffects.None, 0.5f);
					spriteBatch.Draw(texture, Global.GetBodyDrawPosition(body), texture.Bounds, Color.White,
						body.Rotation, Global.GetTextureCentroid(texture), scale, SpriteEffects.None, 0.49f);
				}
				else
				{
					// Type 1 moves its slime strip, then draws the slime texture at the object's X
					// and at the y property minus a fifth of the sprite height.
					Texture2D tex = GameplayScreen.slimeTexture;
					var pos = Global.GetBodyDrawPosition(body);

					slime.update(pos.X, pos.Y);
				
					Vector2 slimepos = new Vector2((int)pos.X, (int)(y-(texture.Height/5f)) );
					if (slimepos.X < 0)
						slimepos.X = 0;

					Rectangle dest = new Rectangle((int)slimepos.X, 0, tex.Width, tex.Height); 
					spriteBatch.Draw(tex, slimepos, 
						dest, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.71f);

					// The sprite is drawn unrotated and 10 px left of the body.
					spriteBatch.Draw(texture, pos - new Vector2(10,0) , 
						texture.Bounds, Color.White, 0f, Global.GetTextureCentroid(texture), scale, SpriteEffects.None, 0.49f);
					
				}
			}
		}

		/// <summary>
		/// Sensor collision handler
		/// This function should never be called directly
		/// </summary>
		/// <param name="fixtureA">external parameter</param>
		/// <param name="fixtureB">external parameter</param>
		/// <param name="contact">external parameter</param>
		/// <returns>whether the two colliding bodies should collide</returns>
		private bool Sensor_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
		{
			// Type 1 keeps false, so its sensor contacts have no physical response.
			bool toReturn = false;

			// Prevent teh MovingObject to collide itself
			if (fixtureA.Body.UserData != null && fixtureB.Body.UserData != null) {
				// Remove collition with yhe same class object
				var objA = fixtureA.Body.UserData;
				var objB = fixtureB.Body.UserData;

				// Body and sensor share the same UserData, so a contact between an object's own
				// two bodies is ignored.
				if (objA == objB) {
					return false;
				}
			}


			// self
			if (type == 0)
			{
				// Only the first contact stops the object; later contacts during the pause leave
				// the counter to Update.
				if (paused == 0)
				{
					paused++;
					body.LinearVelocity = new Vector2(0);
					sensor.LinearVelocity = new Vector2(0);
					move_velocity = 0;

					if (!bugSoundInstance.IsDisposed && bugSoundInstance.State == SoundState.Playing)
					  bugSoundInstance.Pause();
				}
			
				toReturn = true;
			}
			else if (type == 2) // slimepath
			{
				body.LinearVelocity = new Vector2(0);
				sensor.LinearVelocity = new Vector2(0);
				move_velocity = 0;
				
				toReturn = true;
			}


			return toReturn;   //whether the two colliding bodies should collide
			
		}

		/// <summary>
		/// A Match found among the sensor's contacts blocks the turn; type 0 then pauses, and any
		/// blocked or other type ends with speed 0.
		/// </summary>
		public void randomTurn()
		{
			float new_velocity = 0;
			float turn = 0;

			bool isMatchInFront = false;
			var contact = sensor.ContactList;
			while(contact != null)
			{
				if (contact.Contact.FixtureB.Body.UserData.GetType() == typeof(Match))
					isMatchInFront = true;

				contact = contact.Next;
			}

			if (type == 2 && isMatchInFront == false)
			{
				new_velocity = random.Next(1, 3);

				// random.Next(-3, 3) yields -3 to 2, so the turn is between -0.3 and 0.2 rad.
				turn = random.Next(-3, 3)/10f;

				body.Rotation += turn;
				sensor.Rotation = body.Rotation;
			}
			else if (type == 0 && isMatchInFront == false)
			{
				// Type 0 reverses by pi plus 0.2-0.9 rad at a speed of 2-5, with rotation wrapped
				// modulo 2 pi.
				turn = random.Next(2, 10) / 10f;
				new_velocity = random.Next(2, 6);

				body.Rotation += (float)Math.PI ;
				body.Rotation += turn;
				
				body.Rotation = body.Rotation % (float)(2*Math.PI);
				
				sensor.Rotation = body.Rotation;
			}
			else if (type == 0)
				paused++;

			move_velocity = new_velocity;
		}
	}

	public class SlimeObject
	{
		private Body body;

		public SlimeObject()
		{
			// A static 600 x 2 px strip with friction 100 that is created directly in
			// GameplayScreen.world.
			body = BodyFactory.CreateRectangle(GameplayScreen.world, Global.ToMeter(600f), Global.ToMeter(2f), 0.5f, Global.ToMeter(new Vector2(0, 0)));
			body.Restitution = 0f;
			body.Friction = 100;
			body.BodyType = BodyType.Static;
			body.IsStatic = true;
			body.UserData = this;
			body.OnCollision += Body_OnCollision;

			GameplayScreen.world.ProcessChanges();
		}

		public void update(float x, float y)
		{
			// The strip's center sits 300 px right of x, so its left edge lines up with x, 38 px
			// lower; it stops following once x drops to -60.
			if(x > -60)
				body.Position = new Vector2(Global.ToMeter(x + 300), Global.ToMeter(y+38));

			GameplayScreen.world.ProcessChanges();
		}

		/*
		 * Match in geel
		 */
		private bool Body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
		{
			// A Match that touches the strip loses gravity once its downward speed is below 1,
			// gets fixed rotation and reset dynamics, and has no collision response.
			var type = fixtureB.Body.UserData.GetType();
			if (type == typeof(Match))
			{ 


				fixtureB.Body.LinearVelocity /= 1.000001f;
				if (fixtureB.Body.LinearVelocity.Y < 1)
					fixtureB.Body.IgnoreGravity = true;


				fixtureB.Body.FixedRotation = true;
				fixtureB.Body.ResetDynamics();
				return false;
			}
			
			return true;
		}

	}
}
