/*
 * Represents one physics-driven match: it builds the match's body in a Farseer world, plays
 * collision sounds chosen by what it hits, and runs timed dropped, flicked and burned animations.
 * initMatch must run first; it loads textures, sounds and a tint, then calls Reset to create the
 * body. After that, the game calls Update once per frame to advance timers and raise the
 * end-of-animation handler, and Draw to render the sprite for the current state. Select,
 * PrepareFlicked, Flicked, Dropped, Burn and Remove move the match between states, and Remove,
 * Flicked and Dropped take the body out of the world. matchState decides which body operations are
 * allowed.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;

using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using FarseerPhysics.Controllers;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Common.ConvexHull;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common.PhysicsLogic;

namespace MatchRemoveGame2NameSpace.Screens.GamePlayScreen
{
    public class Match
    {
        // Enumerated type for match states.
        private enum MatchStates
        {
            /// <summary>
            /// Removed, Dropped, Flicked and Burned all count as removed for IsRemoved. Only
            /// Dropped and Flicked take the body out of the world when they are entered, and Burned
            /// keeps its body until Remove is called.
            /// </summary>
            UnSelected,
            Selected,
            Removed,
            Dropped,
            Flicked,
            PrepareFlicked,
            Burned
        }

        // Animation type variables.
        private int anim_elapsed;           // Animation elapsed time.
        /// <summary>
        /// Durations and elapsed times are in milliseconds of game time, and anim_elapsed is
        /// negative while a flick's initial delay is still running.
        /// </summary>
        private int anim_duration;          // Animation duration.
        private Vector2 anim_position;      // Animation position of match.
        private float anim_rotation_start;  // Animation start rotation.
        private float anim_rotation_end;    // Animation end rotation.
        private float anim_rotation;        // Animation  current rotation.
        private Vector2 anim_path_start;    // Animation: Start path bezier curve.
        private Vector2 anim_path_waypoint1;// Animation: 1st way point.
        private Vector2 anim_path_waypoint2;// Animation: 2nd way point.
        private Vector2 anim_path_end;      // Animation: End path bezier curve.
        /// <summary>
        /// Frames for a flick, picked in proportion to elapsed time; when null, the normal texture
        /// is drawn for the whole flick.
        /// </summary>
        private Texture2D[] anim_texture;   //Alternating animation textures.
        // Event for animations completed.
        private event EventHandler<EventArgs> anim_end_event;

        // Game world.
        private World world;

        // Textures for match state rendering.
        private Texture2D normalTexture;
        private Texture2D selectedTexture;
        private Texture2D shadowTexture;
        /// <summary>
        /// Burn frames, indexed in proportion to the burn timer.
        /// </summary>
        private Texture2D[] burnTexture;
        /// <summary>
        /// Advances by 0.34 each time Draw runs while dropped, and wraps to 0 once past 13.9.
        /// </summary>
        float awardAnim;

        // Match position and rotation.
        public float x { get; set; }
        public float y { get; set; }
        public float rotation { get; set; }

        // Variable for match collision audio.
        private bool collisionSound;
        // Level pack number.
        int levelPack;

        /// <summary>
        /// Refreshed by Update each frame from the body. The collision handler reads
        /// angularVelocity from this match and from the other match, so it sees the values cached
        /// in the last Update, not the values at the instant of contact.
        /// </summary>
        public float linearVelocity;
        public float angularVelocity;

        // Award Anim Color
        Color awardTextureColor;
        /// <summary>
        /// Its UserData is set to this match when it is created, which is how the collision handler
        /// tells which fixture belongs to which match.
        /// </summary>
        Body matchBody;		// Body: Primitives that have a Transform, are affected by physics and can collide.
        /// <summary>
        /// Drives both Update and Draw, and decides whether the body can still be touched through
        /// Select, Awake or Remove.
        /// </summary>
        MatchStates matchState;
        IAudioPolicy audioPolicy;
        int matchSoundID;
        int floorSoundID;
        int glassSoundID;
        int woodSoundID;
        int corkSoundID;
        int cigaretSoundID;
        int metalSoundID;
        int rubberSoundID;
        int burnSound;
        int diceSoundID;
        int tokenSoundID;
        int slimeSoundID;

        /// <summary>
        /// Compared against GameplayScreen.showHint in Draw, and only values above zero can light
        /// the hint.
        /// </summary>
        public int type { get; set; }
        bool hint;
        /// <summary>
        /// Green and blue tint used for the hint pulse, cycling between 200 and about 100.
        /// </summary>
        int hintGlow=200;

        /// <summary>
        /// Leaves every field unset, so initMatch must be called before Reset, Update or Draw.
        /// </summary>
        public Match()
        {
        }

        /// <summary>
        /// Stores the shared world, textures and burn handler, loads every collision sound, picks
        /// the award tint for the pack, then builds the body at the current x, y and rotation
        /// properties.
        /// </summary>
        public void initMatch(Game game, World worldRef, int packNum, Texture2D matchNormalTexture, Texture2D matchSelectedTexture, Texture2D matchShadowTexture, Texture2D[] burnedTexture, EventHandler<EventArgs> burnedEventHandler, bool hint)
        {
            this.world = worldRef;
            this.levelPack = packNum;
            this.normalTexture = matchNormalTexture;
            this.selectedTexture = matchSelectedTexture;
            this.shadowTexture = matchShadowTexture;
            this.burnTexture = burnedTexture;
            // Drops any handler left from an earlier use of this instance, so the burn handler is
            // the only one registered.
            ClearAnimEndEvent();
            this.anim_end_event += burnedEventHandler;
            this.hint = hint;

            // Init and load sounds.
            matchState = MatchStates.Removed;
            // Looks up the audio service from the game's services. Each LoadSound result is an ID
            // that is later passed to PlaySound.
            audioPolicy = (IAudioPolicy)game.Services.GetService(typeof(IAudioPolicy));
            matchSoundID = audioPolicy.LoadSound("Matches_collision");
            floorSoundID = audioPolicy.LoadSound("Matches_collision_floor");
            // Wood collisions reuse the same sound asset as match-on-match collisions.
            woodSoundID = audioPolicy.LoadSound("Matches_collision");
            corkSoundID = audioPolicy.LoadSound("Matches_collision_cork");
            cigaretSoundID = audioPolicy.LoadSound("Matches_collision_cigarette");
            rubberSoundID = audioPolicy.LoadSound("Matches_collision_eraser");
            metalSoundID = audioPolicy.LoadSound("Matches_collision_metal");
            glassSoundID = audioPolicy.LoadSound("Matches_collision_test_tube");
            diceSoundID = audioPolicy.LoadSound("Matches_collision_dice");
            tokenSoundID = audioPolicy.LoadSound("Matches_collision_chip");
            slimeSoundID = audioPolicy.LoadSound("Matches_collision_slime");
            burnSound = audioPolicy.LoadSound("Matches_collision_fire");
            // Init the award anim color tints.
            switch(levelPack)
            {
                // Each pack number from 1 to 6 gets its own tint for the award animation, and any
                // other pack number falls back to white.
                case 1:
                    awardTextureColor = new Color(116,177,171);
                    break;
                case 2:
                    awardTextureColor = new Color(150, 121, 72);
                    break;
                case 3:
                    awardTextureColor = new Color(210,196, 59);
                    break;
                case 4:
                    awardTextureColor = new Color(101,220, 28);
                    break;
                case 5:
                    awardTextureColor = new Color(192,218, 82);
                    break;
                case 6:
                    awardTextureColor = new Color(113,161, 64);
                    break;
                default:
                    awardTextureColor = Color.White;
                    break;
            }

            // matchState was set to Removed just above, so Reset skips removing a body that does
            // not exist yet. The x, y and rotation properties are used as they stand, and they are
            // 0 unless set beforehand.
            Reset(x, y, rotation);
        }

        /// <summary>
        /// Rebuilds the body from scratch: it drops any live body, adds a rectangle shaft and a
        /// heavier, high-friction circle at one end, places the body at pixel position (x, y) and
        /// leaves the match unselected.
        /// </summary>
        public void Reset(float x, float y, float rotation)
        {
            // A body still in the world must be removed and flushed first; otherwise the old body
            // would stay behind next to the new one.
            if (IsRemoved() == false)
            {
                world.RemoveBody(this.matchBody);
                world.ProcessChanges();
            }
            matchBody = BodyFactory.CreateBody(world, this);	// Create the match body.
            // Shaft size comes from the texture. A 20 by 100 texture gives a 10 by 88 pixel
            // rectangle whose center sits 4 pixels down from the body origin.
            float width = normalTexture.Width - 10;				// Get the width.
            float height = normalTexture.Height-8-4;			// Get the height.
            Vector2 centroid = new Vector2(0, 4); // Rectangular centroid.
            float matchDensity = 0.71f;					// Set the match density.
            Vertices bodyVerts = PolygonTools.CreateRectangle(
                Global.ToMeter(width) / 2,
                Global.ToMeter(height) / 2,
                Global.ToMeter(centroid),
                0.0f);	// Create 4 corner vertices, rotated by 0.
            PolygonShape shape = new PolygonShape(bodyVerts, matchDensity);	// Create the match body polygon shape.
            Fixture matchTopFixture = matchBody.CreateFixture(shape);
            matchTopFixture.Restitution = 0.2f;				// Set the match restitution.
            matchTopFixture.Friction = 0.15f;					// Set the match friction.

            width += 2;
            height = 14;
            // The circle sits near the other end of the match. For a 100 pixel high texture, (100
            // - 8) / 2 is integer division giving 46, so the center is at y = -46 + 5 = -41. The
            // radius is (width - 8) / 2 of the texture, which is 6 pixels for a 20 pixel wide one.
            centroid = new Vector2(0, -1f * (((normalTexture.Height-8) / 2))+5);
            // About 2.8 times the shaft's density, so the mass gathers at the circle end.
            matchDensity = 2.002f;
            // Matchbox collider
            CircleShape circleShape = new CircleShape(Global.ToMeter(width) / 2, matchDensity);
            circleShape.Position = Global.ToMeter(centroid);
            Fixture matchBottomFixture = matchBody.CreateFixture(circleShape);// Create the match body polygon shape.
            matchBottomFixture.Restitution = .1f;				// Set the match restitution.
            matchBottomFixture.Friction = 7f;					// Set the match friction.

            // The body is created asleep and stays still until Awake is called or a contact wakes
            // it.
            matchBody.Awake = false;
            // Mass and center of mass are recomputed from both fixtures.
            matchBody.ResetMassData();							// Must force call this after updating the mass data.
            
            // Set local to global units.
            matchBody.SetTransform(Global.ToMeter(new Vector2(x, y)), rotation); // Set the match transform.
            matchBody.BodyType = BodyType.Dynamic;				// Set match body type dynamic.
            matchBody.OnCollision += OnCollisionBegin;
            matchState = MatchStates.UnSelected;
            // Clears any pending skip flag left from a match-to-match contact before the rebuild.
            collisionSound = false;

            // Flushes the queued body changes so the new body takes part in the next step.
            world.ProcessChanges();
        }

        /// <summary>
        /// Only switches between Selected and UnSelected. A match that is removed, dropped, flicked
        /// or burned keeps its state, and a PrepareFlicked match becomes Selected or UnSelected.
        /// </summary>
        public void Select(bool selected)
        {
            if(IsRemoved()==false)
            {
                if(selected==true)
                {
                    matchState = MatchStates.Selected;
                }
                else
                    matchState = MatchStates.UnSelected;
            }
        }

        /// <summary>
        /// Takes the body out of the world if it is still there and marks the match Removed.
        /// Calling it twice is harmless.
        /// </summary>
        public void Remove()
        {
            // Burned counts as removed, but the body is still in the world, so it is taken out
            // here as well. Dropped and Flicked already took their bodies out, so this block is
            // skipped for them.
            if (IsRemoved() == false || matchState == MatchStates.Burned)
            {
                // The collision handler is unhooked before removal so the body no longer calls
                // back into this match.
                matchBody.OnCollision -= OnCollisionBegin;
                world.RemoveBody(matchBody);
                world.ProcessChanges();
            }
            matchState = MatchStates.Removed;
        }

        public bool IsDropped()
        {
            bool dropped = false;
            if (matchState == MatchStates.Dropped)
                dropped = true;
            return dropped;
        }

        /// <summary>
        /// True for every state except UnSelected, Selected and PrepareFlicked.
        /// </summary>
        public bool IsRemoved()
        {
            bool removed = false;
            if (matchState == MatchStates.Removed || matchState == MatchStates.Dropped ||
                matchState == MatchStates.Flicked || matchState == MatchStates.Burned)
                removed = true;
            return removed;
        }

        /// <summary>
        /// A burned match still has a body in the world, so it can be woken like a live one.
        /// </summary>
        public void Awake()
        {
            if (IsRemoved() == false || IsBurned() == true)
            {
                matchBody.Awake = true;
            }
        }

        /// <summary>
        /// Converts the body's position from meters back to pixels. The velocity getters below
        /// return the body's own values with no conversion.
        /// </summary>
        public Vector2 GetPosition()
        {
            Vector2 pos = new Vector2();
            Vector2 posLocal = Global.ToPixel(matchBody.Position); // Set local to global units.
            pos.X = posLocal.X;
            pos.Y = posLocal.Y;
            return pos;
        }

        public float GetRotation()
        {
            return matchBody.Rotation;
        }

        public Vector2 GetLinearVelocity()
        {
            return matchBody.LinearVelocity;
        }

        public float GetAngularVelocity()
        {
            return matchBody.AngularVelocity;
        }

        public bool GetBullet()
        {
            return matchBody.IsBullet;
        }

        public void SetBullet(bool bullet)
        {
            matchBody.IsBullet = bullet;
        }

        /* Collision event handlers. */
        private bool OnCollisionBegin(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Returning false turns off the physics response for this contact; only the pipe case
            // does that, and every other contact collides normally.
            bool continueCollision = true; // Collide normally.

            // A match-to-match contact raises this handler on both matches. The first one to run
            // plays the sound and sets the other's flag, so the second one only clears the flag
            // and the sound plays once.
            if (collisionSound == false)
            {
                Match match = (Match)fixtureA.Body.UserData;  // Match a.
                object objectB = fixtureB.Body.UserData; // Object b.
                // fixtureW ends up as the fixture of whatever this match hit. It is swapped with
                // fixtureA when fixtureB turns out to be this match's own.
                Fixture fixtureW = fixtureB;
                if (fixtureB.Body.UserData == this)
                {
                    match = (Match)fixtureB.Body.UserData;  // Match a.
                    objectB = fixtureA.Body.UserData;
                    fixtureW = fixtureA;
                }

                float linearVelocity = 0;
        
                Manifold manifold;
                contact.GetManifold(out manifold);
                // Only the first manifold point is used. Relative speed is the length of the
                // difference between the two bodies' velocities at that point.
                ManifoldPoint point = manifold.Points[0];
                Vector2 fa = fixtureA.Body.GetLinearVelocityFromLocalPoint(point.LocalPoint);
                Vector2 fb = fixtureB.Body.GetLinearVelocityFromLocalPoint(point.LocalPoint);
                linearVelocity = Math.Abs((fb - fa).Length()); 
                float soundVelocityThreshold = 4f;

                int sound = 0;
                bool loop = false;
                bool doNotQueue = false;
                // Spin makes the sound louder. With a relative speed of 3 and a cached angular
                // velocity of 2, the speed becomes 6, which passes the threshold of 4 and gives a
                // volume of 0.6. At 0.5 or below, the scale is 1.
                float velocityScale = angularVelocity > .5 ? angularVelocity : 1f;
                if (objectB.GetType() == typeof(Match))
                {
                    sound = matchSoundID;
                    Match match2 = (Match)objectB;
                    match2.collisionSound = true;
                    // Against another match, the difference of the two spins replaces this match's
                    // own spin as the scale when it exceeds 0.5.
                    float angularVelocityDifference = Math.Abs(angularVelocity-match2.angularVelocity);
                    if (angularVelocityDifference > .5)
                        velocityScale = angularVelocityDifference;
                }
                else if (objectB.GetType() == typeof(Floor))
                {
                    sound = floorSoundID;
                }
                else if (objectB.GetType() == typeof(StaticObject))
                {
                    StaticObject staticObject = (StaticObject)objectB;
                    switch(staticObject.type)
                    {
                        case 0:
                            sound = rubberSoundID;
                            break;
                        case 1:// Wood
                            // The wooden object's sound depends on which of its fixtures was hit:
                            // index 0 or 1 gives wood, 2 gives metal and 3 gives rubber. Any other
                            // index leaves sound at 0, so that contact stays silent.
                            if (fixtureW.Body.FixtureList[0] == fixtureW)
                            {
                                sound = woodSoundID;
                            }
                            else if (fixtureW.Body.FixtureList[1] == fixtureW)
                            {
                                sound = woodSoundID;
                            }
                            else if (fixtureW.Body.FixtureList[2] == fixtureW)
                            {
                                sound = metalSoundID;
                            }
                            else if (fixtureW.Body.FixtureList[3] == fixtureW)
                            {
                                sound = rubberSoundID;
                            }
                            break;
                        case 2:// Metal
                            // In pack 5, metal objects play the wood sound.
                            if (levelPack == 5)
                                sound = woodSoundID;
                            else
                                sound = metalSoundID;
                            break;
                        case 3:
                        case 4:// Bottle/Tube
                            // The fourth fixture of a bottle or tube plays cork. Any other fixture
                            // plays glass, which needs a relative speed above 10 instead of 4.
                            if (fixtureW.Body.FixtureList[3] == fixtureW)
                            {
                                sound = corkSoundID;
                            }
                            else
                            {
                                sound = glassSoundID;
                                soundVelocityThreshold = 10f;
                            }
                            break;
                        case 5:// Pipe
                            // The match passes through pipes, and no sound is set.
                            continueCollision = false;
                            break;
                        case 6:// Dynamite
                            sound = cigaretSoundID;
                            break;
                        case 7:// Dice
                            sound = diceSoundID;
                            break;
                        case 8:
                        case 9:
                            sound = tokenSoundID;
                            break;
                        case 10:// Climb Dice
                            sound = diceSoundID;
                            break;
                    }
                }
                else if (objectB.GetType() == typeof(MovingObject))
                {
                    MovingObject movingObject = (MovingObject)objectB;
                    switch (movingObject.type)
                    {
                        case 0:// Spinning Wheel
                            sound = cigaretSoundID;
                            break;
                        case 1:// Swing Bar
                            sound = woodSoundID;
                            break;
                        case 2:// Weight Swing
                            soundVelocityThreshold = 4f;
                            sound = metalSoundID;
                            break;
                    }

                }
                else if (objectB.GetType() == typeof(SlimeObject))
                {
                    sound = slimeSoundID;
                    // Slime makes the match stick: gravity is switched off when its downward speed
                    // is under 1, rotation is locked, and ResetDynamics clears its motion.
                    matchBody.LinearVelocity /= 1.000001f;
                    if (matchBody.LinearVelocity.Y < 1)
                    {
                        matchBody.IgnoreGravity = true;
                    }
                    matchBody.FixedRotation = true;
                    matchBody.ResetDynamics();
                }

                linearVelocity *= velocityScale; // Scale by angular velocity.
                // Play only when a minimum speed is established.
                float volume = MathHelper.Clamp(linearVelocity / 10f, 0f, 1f);
                float pitch = 0f;
                if (linearVelocity > soundVelocityThreshold)
                {
                    // sound stays 0 when no branch matched an ID, and in that case nothing is
                    // played.
                    if (sound != 0) // Only play when a valid sound is found.
                        audioPolicy.PlaySound(sound, volume, pitch, doNotQueue, loop);
                }
            }
            else
            {
                // Consumes the flag set by the other match, so that match's later contacts with
                // this one play again.
                collisionSound = false;
            }

            return continueCollision;
        }

        /* Public animation sequence event handlers. */
        public void Flicked(Vector2 start, Vector2 wayPoint1, Vector2 wayPoint2, Vector2 end, int initialDelay, int duration, float startRotation, float endRotation, EventHandler<EventArgs> eventHandler, Texture2D[] animTexture)
        {
            // Clearing first means only the handler passed in here will fire at the end of the
            // flick. A match that is already removed keeps no handler at all.
            ClearAnimEndEvent();
            if (IsRemoved() == false)
            {
                matchState = MatchStates.Flicked;
                world.RemoveBody(this.matchBody);
                world.ProcessChanges();
                // A negative start makes Update wait out the delay before the path begins. A delay
                // of 300 gives -300, and the curve starts once the accumulated frame times reach
                // 0.
                anim_elapsed = -1 * initialDelay;
                anim_duration = duration;
                anim_path_start = start;
                anim_path_waypoint1 = wayPoint1;
                anim_path_waypoint2 = wayPoint2;
                anim_path_end = end;
                // The body leaves the world here, so from now on Draw uses anim_position and
                // anim_rotation instead of the body.
                anim_position = start;
                anim_rotation_start = startRotation;
                anim_rotation_end = endRotation;
                anim_rotation = startRotation;
                this.anim_end_event += eventHandler;
                anim_texture = animTexture;
            }
        }

        /// <summary>
        /// Only toggles between UnSelected and PrepareFlicked. Any other state ignores the call.
        /// </summary>
        public void PrepareFlicked(bool prepare)
        {
            if (matchState == MatchStates.UnSelected)
            {
                if (prepare)
                {
                    matchState = MatchStates.PrepareFlicked;
                }
            }
            else if (matchState == MatchStates.PrepareFlicked && !prepare)
            {
                matchState = MatchStates.UnSelected;
            }
        }

        /// <summary>
        /// Ends physics for the match and starts a 1000 ms award animation at a fixed spot taken
        /// from the body's last draw position.
        /// </summary>
        public void Dropped()
        {
            ClearAnimEndEvent();
            if (IsRemoved() == false)
            {
                // The position is read before the body is removed from the world.
                anim_position = Global.GetBodyDrawPosition(matchBody);
                anim_elapsed = 0;
                anim_duration = 1000;
                matchState = MatchStates.Dropped;
                world.RemoveBody(matchBody);
                world.ProcessChanges();
                // Y is pinned to 780, and X is clamped to the range 0 to 480.
                anim_position.Y = 20 * 39;
                if (anim_position.X < 0)
                    anim_position.X = 0;
                else if (anim_position.X > 20 * 24)
                    anim_position.X = 20 * 24;
            }
        }

        /// <summary>
        /// Starts a 1000 ms burn with a looping fire sound. The body stays in the world, so the
        /// burning match keeps being simulated until Remove is called.
        /// </summary>
        public void Burn()
        {
            if (IsRemoved() == false)
            {
                anim_elapsed = 0;
                anim_duration = 1000;
                matchState = MatchStates.Burned;
                audioPolicy.PlaySound(burnSound, 1, 0, false, true);
            }
        }

        public bool IsBurned()
        {
            return (matchState == MatchStates.Burned);
        }

        /// <summary>
        /// Subtracting a delegate from itself removes its whole invocation list, which leaves the
        /// event null.
        /// </summary>
        private void ClearAnimEndEvent()
        {
            if (anim_end_event != null)
                anim_end_event -= anim_end_event;
        }

        private Vector2 GetBezierPathPoint(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
        {
            /* These are called Bezier coefficients.
             * They are generated by factoring out
             * a cubic polynomial using the Binomial theorem.
             * Please see http://en.wikipedia.org/wiki/Cubic_function#Bernstein_form_2
             * and http://en.wikipedia.org/wiki/Bezier_curve#Component_curves.
             */
            float cX = 3.0f * (p1.X - p0.X);
            float cY = 3.0f * (p1.Y - p0.Y);

            float bX = 3.0f * (p2.X - p1.X) - cX;
            float bY = 3.0f * (p2.Y - p1.Y) - cY;

            float aX = (p3.X - p0.X) - cX - bX;
            float aY = (p3.Y - p0.Y) - cY - bY;

            // At t = 0 the result is p0. At t = 1 the coefficients a, b and c add up to p3 - p0,
            // so the result is p3, and the two waypoints only shape the path in between.
            float tCubed = t * t * t;
            float tSquared = t * t;

            float resultX = (aX * tCubed) + (bX * tSquared) + (cX * t) + p0.X;
            float resultY = (aY * tCubed) + (bY * tSquared) + (cY * t) + p0.Y;

            return new Vector2(resultX, resultY);
        }

        /// <summary>
        /// Advances the timers of the current animation and ends it once its duration has passed.
        /// It raises the end handler for Flicked and Burned, but not for Dropped.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Cached every frame for the collision handler, even while the match sits still.
            linearVelocity = matchBody.LinearVelocity.Length();
            angularVelocity = matchBody.AngularVelocity;
            if (matchState == MatchStates.Dropped)
            {
                // When the drop finishes, Remove sets the state to Removed; the body was already
                // taken out, so only the state changes.
                if (anim_elapsed >= anim_duration)
                {
                    Remove();
                    ClearAnimEndEvent();
                }
                else
                    anim_elapsed = Math.Min(anim_elapsed + gameTime.ElapsedGameTime.Milliseconds, anim_duration);
            }
            else if (matchState == MatchStates.Flicked)
            {
                if (anim_elapsed >= anim_duration)
                {
                    Remove();
                    // Raises the handler registered in Flicked and then clears it, so it fires
                    // once.
                    this.anim_end_event(this, null);
                    ClearAnimEndEvent();
                }
                else
                {
                    if (anim_elapsed >= 0)
                    {
                        // Elapsed time is capped at the duration, so t never exceeds 1.
                        anim_elapsed = Math.Min(anim_elapsed + gameTime.ElapsedGameTime.Milliseconds, anim_duration);
                        float t = (float)anim_elapsed / (float)anim_duration;
                        anim_position = GetBezierPathPoint(t, anim_path_start, anim_path_waypoint1, anim_path_waypoint2, anim_path_end);
                        // Rotation eases out through t to the power 0.7. At t = 0.5 it has already
                        // covered about 62 percent of the turn.
                        anim_rotation = anim_rotation_start + (float)Math.Pow(t, .7) * (anim_rotation_end - anim_rotation_start);
                    }
                    else
                    {
                        // The delay is still counting up, so position and rotation stay at their
                        // starting values.
                        anim_elapsed+=gameTime.ElapsedGameTime.Milliseconds;
                    }

                }
            }
            else if (matchState == MatchStates.Burned)
            {
                if (anim_elapsed < anim_duration)
                {
                    // Not capped, so the last frame may carry elapsed time past the duration.
                    anim_elapsed += gameTime.ElapsedGameTime.Milliseconds;
                }
                else
                {
                    // The null check plus the clear right after it make the handler fire only
                    // once, even though Update keeps landing in this branch on later frames.
                    if(anim_end_event!=null)
                    {
                        this.anim_end_event(this, null);
                        ClearAnimEndEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Picks sprites by state. Resting, selected, prepared and burning matches are drawn at the
        /// body's position and rotation, while dropped and flicked ones use the stored animation
        /// position.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (matchState == MatchStates.UnSelected)
            {
                spriteBatch.Draw(
                            shadowTexture,
                            Global.GetBodyDrawPosition(matchBody) + new Vector2(-2, 3),
                            shadowTexture.Bounds,
                            Color.White,
                            matchBody.Rotation,
                            Global.GetTextureCentroid(shadowTexture),
                            1,
                            SpriteEffects.None,
                            0.71f);
                // The hint pulse shows only when hints are on for this match and its type matches
                // the hint type currently chosen by the gameplay screen.
                if (hint == true && type > 0 && type == GameplayScreen.showHint)
                {
                    // Drops by 2 on each draw: starting from 200, it reaches 98 after 51 draws and
                    // jumps back to 200, so the match pulses toward red.
                    hintGlow-=2;
                    if (hintGlow < 100)
                        hintGlow = 200;
                    spriteBatch.Draw(
                            normalTexture,
                            Global.GetBodyDrawPosition(matchBody),
                            normalTexture.Bounds,
                            new Color(255,hintGlow, hintGlow),
                            matchBody.Rotation,
                            Global.GetTextureCentroid(normalTexture),
                            1,
                            SpriteEffects.None,
                            0.7f);
                
                }
                else
                {
                spriteBatch.Draw(
                            normalTexture,
                            Global.GetBodyDrawPosition(matchBody),
                            normalTexture.Bounds,
                            Color.White,
                            matchBody.Rotation,
                            Global.GetTextureCentroid(normalTexture),
                            1,
                            SpriteEffects.None,
                            0.7f);
            }
            }
            else if (matchState == MatchStates.Selected)
            {
                // Selected matches swap to the selected texture and are drawn without a shadow.
                spriteBatch.Draw(
                            selectedTexture,
                            Global.GetBodyDrawPosition(matchBody),
                            selectedTexture.Bounds,
                            Color.White,
                            matchBody.Rotation,
                            Global.GetTextureCentroid(selectedTexture),
                            1,
                            SpriteEffects.None,
                            0.7f);
            }
            else if (matchState == MatchStates.Dropped)
            {
                awardAnim += 0.34f;
                if (awardAnim > 13.9)
                    awardAnim = 0;
                // The frame index follows the share of time elapsed. With 15 frames and 500 of
                // 1000 ms gone, it is (15 - 1) times 0.5, which is frame 7.
                Texture2D texture = GameplayScreen.awardTexture[(int)((GameplayScreen.awardTexture.Count() - 1) * ((float)anim_elapsed / (float)anim_duration))];
                if (texture != null)
                {
                    spriteBatch.Draw(
                            texture,
                            anim_position - new Vector2(0,44),
                            texture.Bounds,
                            awardTextureColor,
                            0,
                            Global.GetTextureCentroid(texture),
                            1,
                            SpriteEffects.None,
                            0.7f);
                }
            }
            else if (matchState == MatchStates.PrepareFlicked)
            {
                // A prepared match keeps its normal texture, but its shadow is drawn with a larger
                // offset than a resting match's.
                spriteBatch.Draw(
                            shadowTexture,
                            Global.GetBodyDrawPosition(matchBody) + new Vector2(-5, 8),
                            shadowTexture.Bounds,
                            Color.White,
                            matchBody.Rotation,
                            Global.GetTextureCentroid(shadowTexture),
                            1,
                            SpriteEffects.None,
                            0.71f);
                spriteBatch.Draw(
                            normalTexture,
                            Global.GetBodyDrawPosition(matchBody),
                            normalTexture.Bounds,
                            Color.White,
                            matchBody.Rotation,
                            Global.GetTextureCentroid(normalTexture),
                            1,
                            SpriteEffects.None,
                            0.7f);
            }
            else if (matchState == MatchStates.Flicked)
            {
                Vector2 shadowOffset = new Vector2(-5, 8);
                Texture2D drawnTexture = normalTexture;
                // During the initial delay elapsed time is negative, so the normal texture is kept
                // instead of indexing a frame.
                if (anim_elapsed >= 0)
                {
                    if (anim_texture != null)
                    {
                        drawnTexture = anim_texture[(int)((anim_texture.Count() - 1) * ((float)anim_elapsed / (float)anim_duration))];
                    }
                }
                // Flicked sprites use depths of 0.11 and 0.1 instead of 0.71 and 0.7, so they sort
                // apart from the resting matches.
                spriteBatch.Draw(
                            shadowTexture,
                            anim_position + shadowOffset,
                            shadowTexture.Bounds,
                            Color.White,
                            anim_rotation,
                            Global.GetTextureCentroid(shadowTexture),
                            1,
                            SpriteEffects.None,
                            .11f);
                spriteBatch.Draw(
                            drawnTexture,
                            anim_position,
                            drawnTexture.Bounds,
                            Color.White,
                            anim_rotation,
                            Global.GetTextureCentroid(drawnTexture),
                            1,
                            SpriteEffects.None,
                            0.1f);
            }
            else if (matchState == MatchStates.Burned)
            {
                // Picks the burn frame in proportion to the burn timer, the same way as the award
                // frames.
                Texture2D drawnTexture = burnTexture[(int)((burnTexture.Count() - 1) * ((float)anim_elapsed / (float)anim_duration))];
                // The origin's Y is measured up from the frame's bottom by the normal texture's
                // centroid height, so the frame's bottom edge lands that distance below the body
                // position, whatever the frame's height.
                Vector2 centroid = new Vector2(Global.GetTextureCentroid(drawnTexture).X,drawnTexture.Height - Global.GetTextureCentroid(normalTexture).Y);
                spriteBatch.Draw(
                        shadowTexture,
                        Global.GetBodyDrawPosition(matchBody) + new Vector2(-2, 3),
                        shadowTexture.Bounds,
                        Color.White,
                        matchBody.Rotation,
                        Global.GetTextureCentroid(shadowTexture),
                        1,
                        SpriteEffects.None,
                        0.71f);
                spriteBatch.Draw(
                        drawnTexture,
                        Global.GetBodyDrawPosition(matchBody),
                        drawnTexture.Bounds,
                        Color.White,
                        matchBody.Rotation,
                        centroid,
                        1,
                        SpriteEffects.None,
                        0.7f);
            }
        }
    }
}
