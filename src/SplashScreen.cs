/*
 * Plays a timed intro sequence in which physics bodies (matches, other props and letter glyphs)
 * drop onto a floor, with banners and music along the way. Update adds the frame's milliseconds to
 * a clock and fires every entry of a fixed event table whose time has passed. It also steps the
 * physics world, slowing it to a freeze and snapping it back as events toggle slow motion, and
 * culls bodies that leave the view. The screen ends when the Exit event fires or the screen is
 * touched, which replaces it with the main menu, and the Back button quits the game.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using GameStateManagement;
using Microsoft.Phone.Shell;
using MatchRemoveGame2NameSpace.Screens.SplashScreen;
#endregion




namespace MatchRemoveGame2NameSpace
{
	
	class SplashScreen : GameScreen
	{
		/// <summary>
		/// Actions an entry of the event table can trigger. Update's switch handles each one, and
		/// AddRandomObject is turned into AddObject before that switch runs.
		/// </summary>
		private enum SplashEventType
		{
			AddObject,
			AddRandomObject,
			AddString,
			AddBottom,
			SlowDown,
			SpeedUp,
			ShowBannerWWW,
			ShowBannerCopyright,
			ClearBanner,
			PlayMusic,
			Rewind,
			Exit
		}
		
		/// <summary>
		/// One timed entry of the event table. The time field is in milliseconds of elapsed screen
		/// time, and the meaning of p1 to p4 depends on the event type.
		/// </summary>
		private class SplashEvent
		{
			public int time;
			
			public SplashEventType splashEventType;
			public CreditsObject.Type objectType;
			public CreditsObject.Size objectSize;
			/// <summary>
			/// For objects and strings, p1 and p2 give the spawn position and p3 the rotation in
			/// radians. p4 is passed to graphics setup, and for strings it also picks the
			/// alignment.
			/// </summary>
			public float p1;
			public float p2;
			public float p3;
			public float p4;
			public string textString;
			
			
			public SplashEvent(int time, SplashEventType splashEventType, CreditsObject.Type objectType, CreditsObject.Size objectSize, float p1, float p2, float p3, float p4, string textString)
			{
				this.time = time;
				this.splashEventType = splashEventType;
				this.objectType = objectType;
				this.objectSize = objectSize;
				this.p1 = p1;
				this.p2 = p2;
				this.p3 = p3;
				this.p4 = p4;
				this.textString = textString;
			}
			
			/// <summary>
			/// Update works on a copy, so randomized fields it fills in never change the shared
			/// table entry.
			/// </summary>
			public SplashEvent Clone()
			{
				return new SplashEvent(
					this.time,
					this.splashEventType,
					this.objectType,
					this.objectSize,
					this.p1,
					this.p2,
					this.p3,
					this.p4,
					this.textString
				);
			}
		}
		
		
		#region Fields
		private Game game;
		private ContentManager content;
		private IAudioPolicy audioPolicy;
		private int musicID;
		
		InputAction menuCancel;
		
		private bool exitScreen;
		
		private Texture2D backgroundTexture;
		private Texture2D bottomTexture;
		private Texture2D renlevanWWWTexture;
		private Texture2D copyrightTexture;
		
		/// <summary>
		/// Total milliseconds since the screen became active, compared against event times. The
		/// Rewind event can set it back.
		/// </summary>
		private int elapsedGameTime;
		/// <summary>
		/// Milliseconds the physics simulation advances this frame, which is the real frame time
		/// scaled by slowMotionCurve.
		/// </summary>
		private int elapsedPhysicsTime;
		
		private bool slowMotion;
		/// <summary>
		/// Falls linearly from 1 to 0 while slow motion is on, and is reset to 1 when it ends.
		/// </summary>
		private float slowMotionModifier;
		/// <summary>
		/// Square of slowMotionModifier, so slow motion eases in gently and then brakes hard. A
		/// value of 0 freezes the physics.
		/// </summary>
		private float slowMotionCurve;
		
		/// <summary>
		/// Events must stay sorted by ascending time, because Update stops at the first entry that
		/// is not yet due. Entries with equal times fire in table order.
		/// </summary>
		SplashEvent[] SplashEventList = new SplashEvent[]
		{
			new SplashEvent(0,    SplashEventType.AddBottom, CreditsObject.Type.None, CreditsObject.Size.None, 240, 774, 0, 0, null),
			new SplashEvent(0,    SplashEventType.ShowBannerCopyright, CreditsObject.Type.None, CreditsObject.Size.None, 240, 774, 0, 0, null),
			
			new SplashEvent(0,    SplashEventType.AddObject, CreditsObject.Type.Match, CreditsObject.Size.Big, 300, -190, Global.DegreesToRadians(90), 0, null),
			new SplashEvent(0,    SplashEventType.AddObject, CreditsObject.Type.Match, CreditsObject.Size.Big, 150, -170, Global.DegreesToRadians(270), 0, null),
			new SplashEvent(0,    SplashEventType.AddObject, CreditsObject.Type.Match, CreditsObject.Size.Big, 300, -150, Global.DegreesToRadians(310), 0, null),
			new SplashEvent(0,    SplashEventType.AddString, CreditsObject.Type.None, CreditsObject.Size.Big, 240, -410, 0, 0, Localization.String_Credits_Collapsticks),
			new SplashEvent(0,    SplashEventType.AddObject, CreditsObject.Type.Match, CreditsObject.Size.Big, 300, -630, Global.DegreesToRadians(120), 0, null),
			new SplashEvent(0,    SplashEventType.AddObject, CreditsObject.Type.Match, CreditsObject.Size.Big, 180, -630, Global.DegreesToRadians(220), 0, null),
			
			new SplashEvent(0,    SplashEventType.PlayMusic, CreditsObject.Type.None, CreditsObject.Size.None, 0, 0, 0, 0, null),
			
			new SplashEvent(1100, SplashEventType.SlowDown, CreditsObject.Type.None, CreditsObject.Size.None, 0, 0, 0, 0, null),
			
			new SplashEvent(2800, SplashEventType.AddString, CreditsObject.Type.None, CreditsObject.Size.Medium, 240, -240, 0, 0, Localization.String_Credits_RenlevanDesign),
			
			new SplashEvent(2900, SplashEventType.AddObject, CreditsObject.Type.Renlevan, CreditsObject.Size.None, 240, -100, 0, 0, null),
			
			new SplashEvent(3100, SplashEventType.SpeedUp, CreditsObject.Type.None, CreditsObject.Size.None, 0, 0, 0, 0, null),
			
			new SplashEvent(3450, SplashEventType.ClearBanner, CreditsObject.Type.None, CreditsObject.Size.None, 240, 774, 0, 0, null),
			
			new SplashEvent(3900, SplashEventType.SlowDown, CreditsObject.Type.None, CreditsObject.Size.None, 0, 0, 0, 0, null),
			
			new SplashEvent(5000, SplashEventType.ShowBannerWWW, CreditsObject.Type.None, CreditsObject.Size.None, 240, 774, 0, 0, null),
			
			new SplashEvent(5900, SplashEventType.SpeedUp, CreditsObject.Type.None, CreditsObject.Size.None, 0, 0, 0, 0, null),
			
			new SplashEvent(10000, SplashEventType.Exit, CreditsObject.Type.None, CreditsObject.Size.None, 0, 0, 0, 0, null)
		};
		/// <summary>
		/// Index of the first event that has not fired yet.
		/// </summary>
		private int nextEventIndex;
		
		Random random;
		
		private Texture2D bannerTexture;
		private Bottom bottom;
		private List<CreditsObject> creditsObjectList;
		
		private World world;
		#endregion

		public SplashScreen(Game game)
		{
			this.game = game;
			
			slowMotion = false;
			slowMotionModifier = 1f;
			slowMotionCurve = slowMotionModifier;
			
			exitScreen = false;
			
			elapsedGameTime = 0;
			elapsedPhysicsTime = 0;
			
			nextEventIndex = 0;
			
			bannerTexture = null;
			
			random = new Random();
			
			// Gravity points down the screen in the physics world's units.
			world = new World(Vector2.UnitY * 20);
			creditsObjectList = new List<CreditsObject>();
			
			menuCancel = new InputAction(
				new Microsoft.Xna.Framework.Input.Buttons[] { Microsoft.Xna.Framework.Input.Buttons.Back },
				null, true
			);
		}
		
		public override void Activate(bool instancePreserved)
		{
			// Content is only loaded when the screen is not restored from a preserved instance,
			// and the ContentManager is created at most once.
			if (!instancePreserved)
			{
				if (content == null)
				{
					content = new ContentManager(ScreenManager.Game.Services, "Content");
				}
				
				audioPolicy = (IAudioPolicy)game.Services.GetService(typeof(IAudioPolicy));
				
				musicID = audioPolicy.LoadSong("Matches_splash_screen");
				
				// The background is loaded as a stream rather than through the ContentManager,
				// which is why Unload disposes it separately.
				backgroundTexture = Global.LoadTextureStream(game.GraphicsDevice, "splashscreen_background.jpg");
				bottomTexture = content.Load<Texture2D>("graphics/splashscreen_bottom");
				renlevanWWWTexture = content.Load<Texture2D>("graphics/renlevandesign_text");
				copyrightTexture = content.Load<Texture2D>("graphics/copyright_text");
			}
			
			base.Activate(instancePreserved);
		}

		public override void Deactivate()
		{
			base.Deactivate();
		}

		public override void Unload()
		{
			content.Unload();
			backgroundTexture.Dispose();
			base.Unload();
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			if (IsActive)
			{
				// Adds only the Milliseconds component of the frame time, so whole milliseconds
				// accumulate on the event clock.
				elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
				
				// For example, a 16.67 ms frame with a curve of 0.25 gives (int)4.17, which is 4
				// ms of physics time.
				elapsedPhysicsTime = (int)(gameTime.ElapsedGameTime.TotalMilliseconds * slowMotionCurve);
				
				int difference = gameTime.ElapsedGameTime.Milliseconds;
				
				if (slowMotion)
				{
					if (slowMotionModifier > 0)
					{
						// At 1500 ms per full unit, the modifier drops from 1 to 0 in about 1.5
						// seconds. After 750 ms it is 0.5 and the curve is 0.25.
						slowMotionModifier -= difference / 1500.0f;
						slowMotionModifier = MathHelper.Clamp(slowMotionModifier, 0, 1);
						
						slowMotionCurve = (float)Math.Pow(slowMotionModifier, 2);
					}
				}
				else
				{
					// Ending slow motion restores full speed at once instead of ramping back up.
					if (slowMotionModifier < 1)
					{
						slowMotionModifier = 1;
						slowMotionCurve = slowMotionModifier;
					}
				}
				
				// Update the physics simulation.
				float physicsElapsedTimeInSeconds = (elapsedPhysicsTime * 1.0f) / 1000.0f;
				
				// When fully frozen the world is not stepped at all, so bodies hang in place until
				// a SpeedUp event.
				if (slowMotionCurve > 0)
				{
					world.Step(physicsElapsedTimeInSeconds);
				}
				
				
				// The loop walks backwards so that RemoveAt does not shift the entries still to be
				// checked. Each off-screen object first removes itself from the physics world.
				for (int i = creditsObjectList.Count; i > 0; i--)
				{
					if (creditsObjectList[i - 1].IsOutOfSight())
					{
						creditsObjectList[i - 1].Remove();
						creditsObjectList.RemoveAt(i - 1);
					}
				}
				
				// The strict comparison means events at time 0 fire on the first frame that adds a
				// positive number of milliseconds. Several events can fire in one frame.
				while (  (nextEventIndex < SplashEventList.Length) && (elapsedGameTime > SplashEventList[nextEventIndex].time)  )
				{
					bool addRandomMatch = false;
					
					// Create a copy of the current event so we can modify the 
					// parameters and add more events
					SplashEvent splashEvent = SplashEventList[nextEventIndex].Clone();
					
					// If random, choose object type and set some parameters
					if (splashEvent.splashEventType == SplashEventType.AddRandomObject)
					{
						// Random objects always get a random spin when they are added later on.
						addRandomMatch = true;
						
						splashEvent.splashEventType = SplashEventType.AddObject;
						
						// Next(2, 13) returns 2 to 12, choosing among the cases from the small
						// match through the Renlevan object.
						int chooseObject = random.Next(2, 13);
						
						switch (chooseObject)
						{
							case 1:  splashEvent.objectType = CreditsObject.Type.Match;   splashEvent.objectSize = CreditsObject.Size.Big;   break;
							case 2:  splashEvent.objectType = CreditsObject.Type.Match;   splashEvent.objectSize = CreditsObject.Size.Small; break;
							case 3:  splashEvent.objectType = CreditsObject.Type.Eraser;  break;
							case 4:  splashEvent.objectType = CreditsObject.Type.Pencil;  splashEvent.p4 = random.Next(150, 360); break;
							case 5:  splashEvent.objectType = CreditsObject.Type.Tube1;   break;
							case 6:  splashEvent.objectType = CreditsObject.Type.Tube2;   break;
							case 7:  splashEvent.objectType = CreditsObject.Type.Bullet;  break;
							case 8:  splashEvent.objectType = CreditsObject.Type.Dice;    break;
							case 9:  splashEvent.objectType = CreditsObject.Type.Chip1;   break;
							case 10: splashEvent.objectType = CreditsObject.Type.Chip2;   break;
							case 11: splashEvent.objectType = CreditsObject.Type.Diamond; break;
							case 12: splashEvent.objectType = CreditsObject.Type.Renlevan; break;
						}
						
						// A zero x or rotation in the table entry is treated as "unspecified" and
						// replaced with a random value. The x range is 0 to 479.
						if (splashEvent.p1 == 0)
						{
							splashEvent.p1 = random.Next(0, 480);
						}
						
						if (splashEvent.p3 == 0)
						{
							splashEvent.p3 = Global.DegreesToRadians(random.Next(0, 359));
						}
					}
					
					// Process the current event
					switch (splashEvent.splashEventType)
					{
						case SplashEventType.ShowBannerWWW:
							bannerTexture = renlevanWWWTexture;
							break;
						
						case SplashEventType.ShowBannerCopyright:
							bannerTexture = copyrightTexture;
							break;
						
						case SplashEventType.ClearBanner:
							bannerTexture = null;
							break;
						
						case SplashEventType.SlowDown:
							slowMotion = true;
							break;
						
						case SplashEventType.SpeedUp:
							slowMotion = false;
							break;
						
						case SplashEventType.PlayMusic:
							audioPolicy.PlaySong(musicID, true, false);
							break;
						
						case SplashEventType.Exit:
							exitScreen = true;
							break;
						
						// Rewind moves the clock back to p1 and skips p2 extra entries, on top of
						// the normal increment after the switch.
						case SplashEventType.Rewind:
							elapsedGameTime = (int)splashEvent.p1;
							nextEventIndex += (int)splashEvent.p2;
							break;
						
						case SplashEventType.AddBottom:
							bottom = new Bottom();
							bottom.Initialize(game, world, bottomTexture, splashEvent.p1, splashEvent.p2, splashEvent.p3);
							break;
						
						case SplashEventType.AddObject:
							CreditsObject creditsObject = new CreditsObject();
							
							creditsObjectList.Add(creditsObject);
							
							// Graphics are set up before physics, and the object is added to
							// creditsObjectList first so later culling, drawing and
							// ExitCreditsScreen all reach it.
							creditsObject.InitializeGraphics(content, splashEvent.objectType, splashEvent.objectSize, ' ', splashEvent.p4);
							
							creditsObject.InitializePhysics(world, new Vector2(splashEvent.p1, splashEvent.p2), splashEvent.p3);
							
							// Big matches get a random spin unless they are placed at exactly 90
							// degrees.
							if ((splashEvent.objectType == CreditsObject.Type.Match) && (splashEvent.objectSize == CreditsObject.Size.Big) && (splashEvent.p3 != Global.DegreesToRadians(90)))
							{
								addRandomMatch = true;
							}
							
							if (addRandomMatch)
							{
								// Next(-10, 10) returns -10 to 9, so the angular velocity ranges
								// from -1.0 to 0.9.
								creditsObject.SetAngularVelocity((random.Next(-10, 10)) / 10f);
							}
							
							break;
						
						case SplashEventType.AddString:
							float totalWidth = 0;
							
							float gapHelper = 2;
							float gapModifier = 2;
							
							List<CreditsObject> stringCreditsObjectList = new List<CreditsObject>();
							List<float> stringCreditsObjectListWidth = new List<float>();
							
							// gapHelper ends up 0 in every branch, so letters touch each other.
							// Only the width given to a space differs by size: 10, 20 or 30.
							if (splashEvent.objectSize == CreditsObject.Size.Small)
							{
								gapHelper = 0;
								gapModifier = 10;
							}
							else if (splashEvent.objectSize == CreditsObject.Size.Medium)
							{
								gapHelper = 0;
								gapModifier = 20;
							}
							else
							{
								gapHelper = 0;
								gapModifier = 30;
							}
							
							float currentGap = 0;
							
							// First pass: create a glyph for each non-space character and record
							// each character's width. A space adds a null placeholder so indexes
							// stay aligned with the widths list.
							foreach (char c in splashEvent.textString)
							{
								CreditsObject co = null;
								
								float letterWidth;
								
								if (c == ' ')
								{
									letterWidth = gapModifier;
								}
								else
								{
									co = new CreditsObject();
									co.InitializeGraphics(content, CreditsObject.Type.Glyph, splashEvent.objectSize, c, splashEvent.p4);
									
									letterWidth = co.GetWidth();
									
									creditsObjectList.Add(co);
								}
								
								stringCreditsObjectList.Add(co);
								stringCreditsObjectListWidth.Add(letterWidth);
								
								// currentGap is 0 for the first character, so no gap is counted
								// before it.
								totalWidth += letterWidth + currentGap;
								
								currentGap = gapHelper;
							}
							
							// Alignment: with p4 at 0 the string is centered on p1, with a
							// positive p4 it ends at p1, and with a negative p4 it starts at p1.
							float pos = splashEvent.p1;
							
							if (splashEvent.p4 == 0)
							{
								pos -= (totalWidth / 2);
							}
							else if (splashEvent.p4 > 0)
							{
								pos -= totalWidth;
							}
							
							float halfWidth = 0;
							currentGap = 0;
							
							for (int i = 0; i < stringCreditsObjectList.Count; i++)
							{
								float currentWidth = stringCreditsObjectListWidth[i] / 2;
								
								// Each glyph's centre is placed half of its own width past the
								// previous glyph's centre plus half the previous width. For
								// example, widths 20 and 30 centered on 240 start at 215, which
								// puts the centres at 225 and 250.
								pos += halfWidth + currentWidth + currentGap;
								
								// Spaces only advance the position, because they have no body to
								// place.
								if (stringCreditsObjectList[i] != null)
								{
									stringCreditsObjectList[i].InitializePhysics(world, new Vector2(pos, splashEvent.p2), splashEvent.p3);
								}
								
								halfWidth = currentWidth;
								
								currentGap = gapHelper;
							}
							
							stringCreditsObjectList.Clear();
							stringCreditsObjectListWidth.Clear();
							
							break;
					}
					
					// Incremented for every processed event, so each table entry fires once unless
					// a Rewind moves the index.
					nextEventIndex++;
				}
			}
			
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}
		
		public override void HandleInput(GameTime gameTime, InputState input)
		{
			PlayerIndex player;
			
			// Back quits the whole game instead of skipping to the menu.
			if (menuCancel.Evaluate(input, ControllingPlayer, out player))
			{
				OnCancel();
			}
			
			// Only the first touch point is checked. Lifting the finger skips the rest of the
			// sequence.
			if (input.TouchState.Count > 0)
			{
				if (input.TouchState[0].State == TouchLocationState.Released)
				{
					exitScreen = true;
				}
			}
			
			
			// This also acts on an exitScreen flag set by the Exit event in Update, so the
			// transition happens in the next input pass.
			if (exitScreen)
			{
				ExitCreditsScreen();
			}
		}
		
		protected void OnCancel()
		{
			ScreenManager.Game.Exit();
		}
		
		
		/// <summary>
		/// Every body is removed from the physics world before the screen goes away. The main menu
		/// is added before this screen removes itself.
		/// </summary>
		private void ExitCreditsScreen()
		{
			foreach (CreditsObject creditsObject in creditsObjectList)
			{
				creditsObject.Remove();
			}
			
			creditsObjectList.Clear();
			
			if (bottom != null)
				bottom.Remove();
			
			ScreenManager.AddScreen(new PhoneMainMenuScreen(), null);
			
			ScreenManager.RemoveScreen(this);
		}

		public override void Draw(GameTime gameTime)
		{
			SpriteBatch sb = ScreenManager.SpriteBatch;
			
			Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
			Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
			
			// BackToFront sorting makes layer depth decide the order: the background at depth 1 is
			// drawn behind everything, and the banner at depth 0.2 sits near the front.
			sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
				
				sb.Draw(backgroundTexture, fullscreen, backgroundTexture.Bounds, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 1f);
				
				bottom.Draw(sb);
				
				foreach (CreditsObject creditsObject in creditsObjectList)
				{
					creditsObject.Draw(sb);
				}
				
				if (bannerTexture != null)
				{
					Vector2 o = Global.GetTextureCentroid(bannerTexture);
					// Using the texture's centroid as origin centres the banner on point (240,
					// 774), the same point the banner events carry.
					sb.Draw(bannerTexture, new Vector2(240, 774), bannerTexture.Bounds, Color.White, 0f, o, 1f, SpriteEffects.None, 0.2f);
				}
				
			sb.End();
			
			base.Draw(gameTime);
		}
	}
}
