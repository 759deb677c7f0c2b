/*
 * Plays a scripted credits sequence on top of a Farseer physics world. A time-ordered table of
 * events drops letters, objects and a floor body into the world, toggles a slow-motion ramp, sets
 * a banner and starts music. Each Update advances a millisecond clock, steps the world by a
 * possibly slowed time slice, discards objects that report themselves out of sight, and then fires
 * every table entry whose time has passed, working on a clone of each entry. The last entry
 * rewinds the clock and the event index, so the tail of the table repeats and drops a random
 * object on each pass. Draw renders the background, the floor, every live object and the banner in
 * one depth-sorted batch. Leaving by Back, a touch release or an Exit event removes all bodies,
 * calls creditExit on the calling gameplay screen and pops this screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using FarseerPhysics.Common.Decomposition;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// A GameplayScreen pushes this screen and passes itself in, so the credits can hand control
    /// back to it on exit. Nothing resets the clock, event index or slow-motion state except the
    /// script's own Rewind entry.
    /// </summary>
    class CreditsScreen : GameScreen
    {
        #region Fields
        GameplayScreen gameScreen = null;   // A pointer to the gameplayscreen from where credits were called
        Game game = null;                   // A pointer to the game instance
        ContentManager content = null;      // Own content manager for all the graphics and audio
        IAudioPolicy audioPolicy = null;    // Makes it possible to play audio
        int musicID;                        // ID of the music played in the credits. It is queued to be played at a certain point of time
        /// <summary>
        /// Fires on the Back button. It is evaluated in HandleInput and leads to OnCancel.
        /// </summary>
        InputAction menuCancel;
        /// <summary>
        /// Set by Back, a touch release or an Exit event. HandleInput checks it on every call and
        /// tears the screen down once it is true, so an Exit fired in Update takes effect on the
        /// next input pass.
        /// </summary>
        bool exitScreen = false;
        /// <summary>
        /// Loaded from a stream rather than through the content manager, which is why Unload
        /// disposes it on its own.
        /// </summary>
        Texture2D backgroundTexture;
        Texture2D bottomTexture;
        /// <summary>
        /// Both banner textures are candidates for bannerTexture; the ShowBannerWWW and
        /// ShowBannerCopyright events pick between them.
        /// </summary>
        Texture2D renlevanWWWTexture;
        Texture2D copyrightTexture;
        /// <summary>
        /// Script clock in milliseconds, compared against each event's time. Rewind sets it back so
        /// the tail of the table replays.
        /// </summary>
        int elapsedGameTime = 0;
        /// <summary>
        /// Length of this frame's physics step in whole milliseconds: the frame time scaled by
        /// slowMotionCurve, with the fraction truncated.
        /// </summary>
        int elapsedPhysicsTime = 0;
        /// <summary>
        /// True between a SlowDown event and the next SpeedUp event; while it is set, the modifier
        /// ramps down each frame.
        /// </summary>
        bool slowMotion = false;
        /// <summary>
        /// Linear ramp in [0, 1]. It falls from 1 to 0 over 1500 ms of slow motion and snaps back
        /// to 1 when slow motion ends.
        /// </summary>
        float slowMotionModifier = 1.0f;
        /// <summary>
        /// Square of the modifier, used as the time scale for physics. Squaring makes the slowdown
        /// gentle at first and steep at the end: halfway down the ramp (modifier 0.5) the world
        /// runs at a quarter speed.
        /// </summary>
        float slowMotionCurve = 1.0f;
        /// <summary>
        /// Index of the next table entry to fire. It can move backwards when a Rewind runs.
        /// </summary>
        int nextEventIndex = 0;
        Random random;
        /// <summary>
        /// Banner drawn near the bottom of the screen; null draws none.
        /// </summary>
        Texture2D bannerTexture = null;
        /// <summary>
        /// Floor body created by the AddBottom event. It stays null until then, so both Draw and
        /// the exit path check it.
        /// </summary>
        Screens.SplashScreen.Bottom bottom = null;
        /// <summary>
        /// Every live object and glyph in the world, in creation order. Entries leave the list when
        /// they go out of sight or when the screen exits, and Remove is called on them each time.
        /// </summary>
        List<Screens.SplashScreen.CreditsObject> creditsObjectList = null;
        World world;

        /// <summary>
        /// Script of the sequence, sorted by time so the Update loop can stop at the first entry
        /// not yet due. The meaning of p1 to p4 depends on the type. For objects and strings, p1
        /// and p2 are the spawn position, p3 the angle, and p4 is passed on to the graphics setup
        /// (for strings it also picks alignment). For AddBottom, p1 to p3 go to the floor's
        /// Initialize. For Rewind, p1 is the time to jump back to and p2 an index offset. For
        /// AddRandomObject, a zero p1 or p3 means "pick at random".
        /// </summary>
        CreditsEvent[] CreditsEventList = new CreditsEvent[]
        {
//            time,     type                                   object                                      objectSize       p1      p2      p3                              p4
            new CreditsEvent(0,      CreditsEventType.AddBottom,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   240f,   774f,   0,                              0,      null),
            new CreditsEvent(0,      CreditsEventType.ShowBannerCopyright,  Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   240f,   774f,   0,                              0,      null),
            new CreditsEvent(0,      CreditsEventType.AddObject,            Screens.SplashScreen.CreditsObject.Type.Match,      Screens.SplashScreen.CreditsObject.Size.Big,    300f,   -190f,  Global.DegreesToRadians(90),    0,      null),
            new CreditsEvent(0,      CreditsEventType.AddObject,            Screens.SplashScreen.CreditsObject.Type.Match,      Screens.SplashScreen.CreditsObject.Size.Big,    150f,   -170f,  Global.DegreesToRadians(270),   0,      null),
            new CreditsEvent(0,      CreditsEventType.AddObject,            Screens.SplashScreen.CreditsObject.Type.Match,      Screens.SplashScreen.CreditsObject.Size.Big,    300f,   -150f,  Global.DegreesToRadians(310),   0,      null),
            new CreditsEvent(0,      CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Small,  240f,   -480f,  0,                              0,      
                Localization.String_Credits_YouHaveCompleted),
            new CreditsEvent(0,      CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Big,    240f,   -410f,  0,                              0,      
                Localization.String_Credits_Collapsticks),
            new CreditsEvent(0,      CreditsEventType.AddObject,            Screens.SplashScreen.CreditsObject.Type.Match,      Screens.SplashScreen.CreditsObject.Size.Big,    300f,   -730f,  Global.DegreesToRadians(120),   0,      null),
            new CreditsEvent(0,      CreditsEventType.AddObject,            Screens.SplashScreen.CreditsObject.Type.Match,      Screens.SplashScreen.CreditsObject.Size.Big,    180f,   -730f,  Global.DegreesToRadians(220),   0,      null),
            new CreditsEvent(0,      CreditsEventType.PlayMusic,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            new CreditsEvent(1100,   CreditsEventType.SlowDown,             Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            
            new CreditsEvent(2800,   CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Small,  240f,   -300f,  0,                              0,      
                Localization.String_Credits_By),
            new CreditsEvent(2800,   CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Medium, 240f,   -240f,  0,                              0,      
                Localization.String_Credits_RenlevanDesign),
            new CreditsEvent(2900,   CreditsEventType.AddObject,            Screens.SplashScreen.CreditsObject.Type.Renlevan,    Screens.SplashScreen.CreditsObject.Size.None,   240f,   -100f,  0,                              0,      null),
            new CreditsEvent(3100,   CreditsEventType.SpeedUp,              Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            new CreditsEvent(3900,   CreditsEventType.SlowDown,             Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            new CreditsEvent(5900,   CreditsEventType.SpeedUp,              Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            
            new CreditsEvent(7800,   CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Small,  240f,   -300f,  0,                              0,      
                Localization.String_Credits_Visuals),
            new CreditsEvent(7800,   CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Medium, 240f,   -240f,  0,                              0,      
                "ALEX HARTLEY"), // This doesn't need translation
            new CreditsEvent(7800,   CreditsEventType.AddObject,            Screens.SplashScreen.CreditsObject.Type.Pencil,     Screens.SplashScreen.CreditsObject.Size.None,   240f,   -150f,  Global.DegreesToRadians(-10),   280,    null),
            new CreditsEvent(8600,   CreditsEventType.SlowDown,             Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            new CreditsEvent(10600,  CreditsEventType.SpeedUp,              Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            
            new CreditsEvent(12800,  CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Small,  240f,   -300f,  0,                              0,      
                Localization.String_Credits_Sounds),
            new CreditsEvent(12800,  CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Medium, 240f,   -240f,  0,                              0,      
                "ROBIN VALE"), // This doesn't need translation
            new CreditsEvent(12800,  CreditsEventType.AddObject,            Screens.SplashScreen.CreditsObject.Type.Dice,       Screens.SplashScreen.CreditsObject.Size.None,   240f,   -150f,  Global.DegreesToRadians(10),    0,      null),
            new CreditsEvent(13600,  CreditsEventType.SlowDown,             Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            new CreditsEvent(15600,  CreditsEventType.SpeedUp,              Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),

            new CreditsEvent(17800,  CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Small,  240f,   -300f,  0,                              0,      
                Localization.String_Credits_Programming),
            new CreditsEvent(17800,  CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Medium, 240f,   -240f,  0,                              0,      
                "CASEY MORROW"), // This doesn't need translation
            new CreditsEvent(17800,  CreditsEventType.AddObject,            Screens.SplashScreen.CreditsObject.Type.Diamond,    Screens.SplashScreen.CreditsObject.Size.None,   240f,   -150f,  0,                              200,    null),
            new CreditsEvent(18600,  CreditsEventType.SlowDown,             Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            new CreditsEvent(20600,  CreditsEventType.SpeedUp,              Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),

            new CreditsEvent(22800,  CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Small,  240f,   -300f,  0,                              0,      
                Localization.String_Credits_Coding),
            new CreditsEvent(22800,  CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Medium, 240f,   -240f,  0,                              0,      
                "JORDAN PIKE"), // This doesn't need translation
            new CreditsEvent(22800,  CreditsEventType.AddObject,            Screens.SplashScreen.CreditsObject.Type.Bullet,     Screens.SplashScreen.CreditsObject.Size.None,   240f,   -150f,  Global.DegreesToRadians(40),    200,    null),
            new CreditsEvent(23600,  CreditsEventType.SlowDown,             Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            new CreditsEvent(25600,  CreditsEventType.SpeedUp,              Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),

            new CreditsEvent(27800,  CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Small,  240f,   -300f,  0,                              0,      
                Localization.String_Credits_PhysicsEngine),
            new CreditsEvent(27800,  CreditsEventType.AddString,            Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.Medium, 240f,   -240f,  0,                              0,      
                "FARSEER PHYSICS"), // This doesn't need translation
            new CreditsEvent(28600,  CreditsEventType.SlowDown,             Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            new CreditsEvent(30600,  CreditsEventType.SpeedUp,              Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      0,      0,                              0,      null),
            
            new CreditsEvent(32800,  CreditsEventType.AddRandomObject,      Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   0,      -200,   0,                              0,      null),
            new CreditsEvent(33300,  CreditsEventType.Rewind,               Screens.SplashScreen.CreditsObject.Type.None,       Screens.SplashScreen.CreditsObject.Size.None,   32700,  -4,     0,                              0,      null),
        };
        #endregion
        #region Initialization

        /// <summary>
        /// Sets up only the state that needs no loaded assets: the physics world, the object list
        /// and the Back action. Textures and audio are loaded later, in Activate.
        /// </summary>
        public CreditsScreen(Game game, GameplayScreen screen)
        {
            this.game = game;
            this.gameScreen = screen;
            this.random = new Random();
            // Gravity of magnitude 20 points along positive Y. Bodies spawned at the table's
            // negative heights therefore fall toward larger Y values, such as the floor's 774.
            this.world = new World(Vector2.UnitY * 20);
            this.creditsObjectList = new List<Screens.SplashScreen.CreditsObject>();
            // Arguments: the Back button, no keyboard keys, and true, so only a fresh press counts
            // rather than a held button.
            this.menuCancel = new InputAction(
                new Buttons[] { Buttons.Back },
                null, true);
            // Tells the screen manager not to save this screen when it serializes its screen
            // stack.
            this.IsSerializable = false;
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void Activate(bool instancePreserved)
        {
            // A preserved instance keeps its loaded assets, so nothing is reloaded in that case.
            if (!instancePreserved)
            {
                // The content manager is created once and reused if Activate runs again.
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");
                // If no IAudioPolicy service is registered, GetService returns null, and the
                // LoadSong call on the next line will throw.
                audioPolicy = (IAudioPolicy)game.Services.GetService(typeof(IAudioPolicy));
                // The song is only loaded here, not started; the PlayMusic event starts it later.
                musicID = audioPolicy.LoadSong("Matches_credits");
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


        /// <summary>
        /// content.Unload releases everything loaded through the content manager. The background
        /// came from a stream, so it is disposed separately. Both content and backgroundTexture are
        /// set only by a non-preserved Activate.
        /// </summary>
        public override void Unload()
        {
            content.Unload();
            backgroundTexture.Dispose();
            base.Unload();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Order within a frame: clock, slow-motion ramp, physics step, pruning, then events.
        /// Objects spawned by an event therefore get their first physics step on the next frame.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // While the screen is not active, nothing advances: the clock, physics and script all
            // pause.
            if (IsActive)
            {
                this.elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
                // Scales by the curve left from the previous frame, because the ramp below updates
                // it afterwards. For example, a 16 ms frame at curve 0.25 gives a 4 ms step.
                this.elapsedPhysicsTime = (int)((float)gameTime.ElapsedGameTime.TotalMilliseconds * this.slowMotionCurve);
                int moduloElapsedTime = gameTime.ElapsedGameTime.Milliseconds;
                if (this.slowMotion)
                {
                    if (this.slowMotionModifier > 0)
                    {
                        // Subtracting frame time divided by 1500 empties the ramp after 1.5 s of
                        // game time. With the SlowDown at 1100 ms, the world stops moving near
                        // 2600 ms and stays frozen until the SpeedUp at 3100 ms.
                        this.slowMotionModifier -= moduloElapsedTime / 1500.0f;
                        // Clamping keeps the modifier from going negative, where squaring would
                        // turn the curve positive again and restart the world.
                        this.slowMotionModifier = MathHelper.Clamp(this.slowMotionModifier, 0, 1);
                        this.slowMotionCurve = (float)Math.Pow(this.slowMotionModifier, 2);
                    }
                }
                else
                {
                    // Leaving slow motion is immediate: the modifier and the curve jump straight
                    // back to 1 rather than ramping up.
                    if (this.slowMotionModifier < 1.0f)
                    {
                        this.slowMotionModifier = 1;
                        this.slowMotionCurve = this.slowMotionModifier;
                    }
                }

                // Update physics by specific amount of time
                float elapsedPhysicsSeconds = this.elapsedPhysicsTime * 0.001f;
                // A zero curve means a frozen world, and Step is skipped rather than called with
                // zero time.
                if (this.slowMotionCurve > 0)
                {
                    this.world.Step(elapsedPhysicsSeconds);
                }

                // Remove details that have gone out of the screen
                for (int i = this.creditsObjectList.Count; i > 0; i--)
                {
                    // Walking from the end of the list means RemoveAt only shifts entries already
                    // visited. Remove is called before the entry leaves the list, the same pairing
                    // used on exit.
                    if (this.creditsObjectList[i-1].IsOutOfSight())
                    {
                        this.creditsObjectList[i-1].Remove();
                        this.creditsObjectList.RemoveAt(i-1);
                    }
                }

                // Events that take place at a certain point of time
                while (this.nextEventIndex < this.CreditsEventList.Length && this.elapsedGameTime > CreditsEventList[this.nextEventIndex].time)
                {
                    // The loop fires each entry whose time is strictly below the clock, in table
                    // order. All time-0 entries fire on the first active frame, and several
                    // entries can fire in one frame. doRandomNow requests a random spin on an
                    // added object.
                    bool doRandomNow = false;
                    // Working on a copy keeps the table unchanged. Otherwise the rewrites below
                    // would turn the AddRandomObject entry into a fixed AddObject with set
                    // coordinates, and every Rewind replay of it would repeat the same object.
                    CreditsEvent creditsEvent = CreditsEventList[this.nextEventIndex].Clone();

                    // Modify the next event before passing it to event handler
                    if (creditsEvent.creditsEventType == CreditsEventType.AddRandomObject)
                    {
                        doRandomNow = true;
                        // The rewritten event is handled by the AddObject case below.
                        creditsEvent.creditsEventType = CreditsEventType.AddObject;

                        // Pick a random object
                        int randomInt = random.Next(2, 13);
                        switch (randomInt)
                        {
                            case 1: // Match
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Match;
                                    creditsEvent.objectSize = Screens.SplashScreen.CreditsObject.Size.Big;
                                }
                                break;
                            case 2: // Small Match
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Match;
                                    creditsEvent.objectSize = Screens.SplashScreen.CreditsObject.Size.Small;
                                }
                                break;
                            // Cases that set no size keep the clone's size, which is None for the
                            // scripted random entry.
                            case 3: // Eraser
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Eraser;
                                }
                                break;
                            case 4: // Pencil
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Pencil;
                                    // Pencils also get a random p4 from 150 to 359, the value
                                    // passed to the graphics setup, like the 280 given to the
                                    // scripted pencil.
                                    creditsEvent.p4 = random.Next(150, 360);
                                }
                                break;
                            case 5: // TUBE1
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Tube1;
                                }
                                break;
                            case 6: // TUBE2
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Tube2;
                                }
                                break;
                            case 7: // Bullet
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Bullet;
                                }
                                break;
                            case 8: // Dice
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Dice;
                                }
                                break;
                            case 9: // Chip1
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Chip1;
                                }
                                break;
                            case 10: // Chip2
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Chip2;
                                }
                                break;
                            case 11: // Diamond
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Diamond;
                                }
                                break;
                            case 12: // Renlevan
                                {
                                    creditsEvent.objectType = Screens.SplashScreen.CreditsObject.Type.Renlevan;
                                }
                                break;
                        }
                        // Pick a random position
                        if (creditsEvent.p1 == 0)
                        {
                            // Only zero columns are randomized, so a table entry can pin x or the
                            // angle by giving a non-zero value. The scripted entry gives 0 for
                            // both: x is drawn from 0 to 479 and the angle from 0 to 358 degrees,
                            // while y stays at -200.
                            creditsEvent.p1 = random.Next(0, 480);
                        }
                        if (creditsEvent.p3 == 0)
                        {
                            creditsEvent.p3 = Global.DegreesToRadians(random.Next(0, 359));
                        }
                    }

                    // Handle events
                    switch (creditsEvent.creditsEventType)
                    {
                        case CreditsEventType.ShowBannerWWW:
                            this.bannerTexture = renlevanWWWTexture;
                            break;
                        case CreditsEventType.ShowBannerCopyright:
                            this.bannerTexture = copyrightTexture;
                            break;
                        case CreditsEventType.ClearBanner:
                            this.bannerTexture = null;
                            break;
                        case CreditsEventType.SlowDown:
                            this.slowMotion = true;
                            break;
                        case CreditsEventType.SpeedUp:
                            this.slowMotion = false;
                            break;
                        case CreditsEventType.PlayMusic:
                            // Starts the song whose ID was stored in Activate.
                            audioPolicy.PlaySong(musicID, true, false);
                            break;
                        case CreditsEventType.Exit:
                            // Only flags the exit; the teardown happens in HandleInput.
                            exitScreen = true;
                            break;
                        case CreditsEventType.Rewind:
                            // Trace: the last entry (index 42, time 33300) sets the clock to 32700
                            // and moves the index by -4 to 38, and the increment after the switch
                            // makes it 39. Entries 39 and 40 fire again in the same frame, so
                            // their SlowDown is undone at once by the SpeedUp. Entry 41 at 32800
                            // fires 100 ms later and drops a random object, and Rewind returns 500
                            // ms after that. The result is a new random object about every 600 ms,
                            // indefinitely.
                            elapsedGameTime = (int)creditsEvent.p1;
                            // The offset is relative to the Rewind entry's own index, so adding or
                            // removing entries before it changes where the replay starts.
                            nextEventIndex += (int)creditsEvent.p2;
                            break;
                        case CreditsEventType.AddBottom:
                            this.bottom = new Screens.SplashScreen.Bottom();
                            // p1, p2 and p3 from the table go to the floor's Initialize, together
                            // with the shared world and the floor texture.
                            this.bottom.Initialize(game, world, bottomTexture, creditsEvent.p1, creditsEvent.p2, creditsEvent.p3);
                            break;
                        case CreditsEventType.AddObject:
                            Screens.SplashScreen.CreditsObject creditsObject = new Screens.SplashScreen.CreditsObject();
                            this.creditsObjectList.Add(creditsObject);
                            creditsObject.InitializeGraphics(content, creditsEvent.objectType, creditsEvent.objectSize, ' ', creditsEvent.p4);
                            // p1 and p2 become the spawn position and p3 the starting angle.
                            creditsObject.InitializePhysics(world, new Vector2(creditsEvent.p1, creditsEvent.p2), creditsEvent.p3);
                            // Big matches get a spin unless they are placed at exactly 90 degrees;
                            // the equality holds because both sides come from the same conversion
                            // of 90. Of the scripted opening matches, only the one at 90 degrees
                            // falls without spin.
                            if (creditsEvent.objectType == Screens.SplashScreen.CreditsObject.Type.Match && creditsEvent.objectSize == Screens.SplashScreen.CreditsObject.Size.Big && creditsEvent.p3 != Global.DegreesToRadians(90))
                            {
                                doRandomNow = true;
                            }
                            if (doRandomNow)
                            {
                                // Next(-10, 10) returns -10 to 9, so the angular velocity ranges
                                // from -1.0 to 0.9.
                                creditsObject.SetAngularVelocity(random.Next(-10, 10) / 10.0f);
                            }
                            break;
                        case CreditsEventType.AddString:
                            // Each non-space character becomes its own glyph object, so every
                            // letter is a separate body in the world. The string is measured first
                            // and laid out afterwards, because alignment needs the total width.
                            float stringWidth = 0;
                            float charSpacing = 2.0f;
                            float spaceAfterChar = 2.0f;
                            List<Screens.SplashScreen.CreditsObject> characterList = new List<Screens.SplashScreen.CreditsObject>();    // Create a list of separate chars so that we can align the center position
                            List<float> characterWidthList = new List<float>();
                            if (creditsEvent.objectSize == Screens.SplashScreen.CreditsObject.Size.Small)   // Space characters are artificially drawn the size of the widest characters
                            {
                                // All three branches set the gap between characters to 0, so
                                // letters touch and only spaces add room: 10, 20 or 30 units for
                                // Small, Medium and any other size.
                                charSpacing = 0;
                                spaceAfterChar = 10;
                            }
                            else if (creditsEvent.objectSize == Screens.SplashScreen.CreditsObject.Size.Medium)
                            {
                                charSpacing = 0;
                                spaceAfterChar = 20;
                            }
                            else
                            {
                                charSpacing = 0;
                                spaceAfterChar = 30;
                            }
                            float charSpacingCurrent = 0;
                            // textString must be non-null for this event; every AddString entry in
                            // the table supplies one.
                            foreach (char character in creditsEvent.textString)
                            {
                                // Create the character
                                Screens.SplashScreen.CreditsObject tempChar = null;
                                float characterWidth;
                                if (character != ' ')
                                {
                                    tempChar = new Screens.SplashScreen.CreditsObject();
                                    tempChar.InitializeGraphics(content, Screens.SplashScreen.CreditsObject.Type.Glyph, creditsEvent.objectSize, character, creditsEvent.p4);
                                    // The glyph's width is read from its graphics before any
                                    // physics exists for it.
                                    characterWidth = tempChar.GetWidth();
                                    this.creditsObjectList.Add(tempChar);
                                }
                                else
                                {
                                    characterWidth = spaceAfterChar;
                                }
                                // List it
                                characterList.Add(tempChar);
                                characterWidthList.Add(characterWidth);
                                // Get width of string
                                stringWidth += characterWidth + charSpacingCurrent;
                                charSpacingCurrent = charSpacing;
                            }   // foreach character in the list

                            // Draw each character at proper location
                            float charPosition = creditsEvent.p1;
                            if (creditsEvent.p4 == 0)  // Center the string on the given position; a negative p4 keeps the string starting there
                            {
                                charPosition -= stringWidth / 2;
                            }
                            else if (creditsEvent.p4 > 0)    // The string will end at the given position
                            {
                                charPosition -= stringWidth;
                            }
                            float charWidthPrev = 0;
                            charSpacingCurrent = 0;
                            for (int i = 0; i < characterList.Count; i++)
                            {
                                // Positions are character centers: each step adds half the
                                // previous width and half the current one. Continuing the example,
                                // the centers land at 220, 235 (the space, skipped) and 255, so
                                // the last glyph ends at 270, which is 30 past the center point.
                                float charWidthCurrent = characterWidthList[i] / 2;
                                charPosition += charWidthPrev + charWidthCurrent + charSpacingCurrent;
                                
                                // Move the character
                                if (characterList[i] != null)
                                {
                                    // Every glyph receives the same y and angle p3. The x
                                    // positions above are laid out horizontally whatever p3 is.
                                    characterList[i].InitializePhysics(world, new Vector2(charPosition, creditsEvent.p2), creditsEvent.p3);
                                }
                                charWidthPrev = charWidthCurrent;
                                charSpacingCurrent = charSpacing;
                            }
                            // Only the temporary lists are cleared; the glyphs remain in
                            // creditsObjectList.
                            characterList.Clear();
                            characterWidthList.Clear();

                            break;
                    }   // Switch event

                    // The increment runs after every event, which is why the Rewind offset of -4
                    // lands three entries back.
                    this.nextEventIndex++;
                }   // Go through events
            }   // IsActive?

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Any of three triggers ends the credits: a fresh Back press, the release of the first
        /// touch point, or an Exit event set earlier by Update. Only the first touch in the
        /// collection is checked, so releasing any other finger does not exit.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            if (menuCancel.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                OnCancel();
            }

            // Process Touch Input
            if (input.TouchState.Count > 0)
            {
                if (input.TouchState[0].State == TouchLocationState.Released)
                {
                    exitScreen = true;
                }
            }

            if (exitScreen)
            {
                ExitCreditsScreen();
            }
        }

        /// <summary>
        /// Handles the cancel ui action.
        /// </summary>
        protected void OnCancel()
        {
            // Sets the flag only; HandleInput runs the teardown right after this call returns.
            exitScreen = true;
        }

        /// <summary>
        /// Exit this game screen and go back to title screen.
        /// </summary>
        private void ExitCreditsScreen()
        {
            // Clear all remaining credit objects
            foreach (Screens.SplashScreen.CreditsObject co in this.creditsObjectList)
            {
                // Each object gets Remove before the list is cleared, matching the out-of-sight
                // pruning in Update.
                co.Remove();
            }
            this.creditsObjectList.Clear();
            // bottom is still null if the exit comes before the AddBottom event has fired.
            if (this.bottom != null)
            {
                this.bottom.Remove();      // Remove box
            }
            gameScreen.creditExit();                    // Ask the game screen to reinitialize or start
            // Close the screen
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Draws everything in a single BackToFront batch, so layer depth rather than call order
        /// decides what covers what. The background at depth 1.0 sits behind everything and the
        /// banner at 0.2 sits near the front; the floor and objects use the depths their own Draw
        /// methods pass.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // The background is stretched to fill the whole viewport.
            Rectangle rectangle = new Rectangle(0, 0, viewport.Width, viewport.Height);
            
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            // Background
            spriteBatch.Draw(backgroundTexture, rectangle, backgroundTexture.Bounds, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1.0f);
            
            // Bottom
            if (this.bottom != null)
            {
                this.bottom.Draw(spriteBatch);
            }

            // Everything else
            foreach (Screens.SplashScreen.CreditsObject co in this.creditsObjectList)
            {
                co.Draw(spriteBatch);
            }

            // Banner
            if (this.bannerTexture != null)
            {
                // Using the texture's centroid as origin centers the banner on (240, 774), the
                // same point the script gives the floor.
                spriteBatch.Draw(bannerTexture, new Vector2(240, 774), bannerTexture.Bounds, Color.White, 0, Global.GetTextureCentroid(bannerTexture), 1.0f, SpriteEffects.None, 0.2f);
            }
            
            spriteBatch.End(); 

            base.Draw(gameTime);
        }

        /// <summary>
        /// Used for event handling
        /// </summary>
        enum CreditsEventType
        {
            AddObject,
            /// <summary>
            /// Rewritten to AddObject in Update, with a random type and, where p1 or p3 is zero, a
            /// random x and angle.
            /// </summary>
            AddRandomObject,
            AddString,
            /// <summary>
            /// Creates the floor body from p1 to p3.
            /// </summary>
            AddBottom,
            /// <summary>
            /// SlowDown starts the ramp toward a frozen world; SpeedUp restores full speed at once.
            /// </summary>
            SlowDown,
            SpeedUp,
            /// <summary>
            /// The two banner events choose which texture is drawn; ClearBanner hides the banner.
            /// </summary>
            ShowBannerWWW,
            ShowBannerCopyright,
            ClearBanner,
            PlayMusic,
            /// <summary>
            /// Sets the clock to p1 and shifts the event index by p2.
            /// </summary>
            Rewind,
            /// <summary>
            /// Requests the same exit as Back or a touch release.
            /// </summary>
            Exit
        }

        /// <summary>
        /// This class is spawned on given events
        /// </summary>
        class CreditsEvent
        {
            /// <summary>
            /// Milliseconds on the script clock after which the event fires.
            /// </summary>
            public int time;
            public CreditsEventType creditsEventType;
            public Screens.SplashScreen.CreditsObject.Type objectType;
            public Screens.SplashScreen.CreditsObject.Size objectSize;
            /// <summary>
            /// p1 to p4 take their meaning from the event type, as read by the handlers in Update.
            /// </summary>
            public float p1;
            public float p2;
            public float p3;
            public float p4;
            /// <summary>
            /// Text for AddString; null for the other events in the table.
            /// </summary>
            public string textString;

            public CreditsEvent(int time, CreditsEventType creditsEventType, Screens.SplashScreen.CreditsObject.Type objectType, Screens.SplashScreen.CreditsObject.Size objectSize, float p1, float p2, float p3, float p4, string textString)
            {
                this.time = time;
                this.creditsEventType = creditsEventType;
                this.objectType = objectType;
                this.objectSize = objectSize;
                this.p1 = p1;
                this.p2 = p2;
                this.p3 = p3;
                this.p4 = p4;
                this.textString = textString;
            }

            /// <summary>
            /// Field-by-field copy. The text reference is shared, and strings are immutable.
            /// </summary>
            public CreditsEvent Clone()
            {
                return new CreditsEvent(this.time, this.creditsEventType, this.objectType, this.objectSize, this.p1, this.p2, this.p3, this.p4, this.textString);
            }
        }

        #endregion
    }
}
