/*
 * Wraps one diamond as a Farseer physics body. initDiamond stores the world, the textures and the
 * audio service, then builds the first body. Reset rebuilds the body at a pixel position, and
 * Remove takes it out of the world. The state field records whether a body is present, and Reset,
 * Remove, Awake and SetStatic check it before touching the body. A collision plays a sound when
 * the impact is hard enough, and a flag keeps two diamonds that hit each other from both playing
 * it.
 */
using System;
using System.Linq;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common.Decomposition;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace MatchRemoveGame2NameSpace.Screens.GamePlayScreen
{
    public class Diamond
    {
        Texture2D diamondTexture, blingTexture, shadowTexture;
        /// <summary>
        /// Replaced on each Reset; its UserData is this diamond, and the collision handler relies
        /// on that to find the other object.
        /// </summary>
        private Body body;
        private float width;

        /// <summary>
        /// Pixel coordinates and rotation that initDiamond passes to its Reset call; later calls to
        /// Reset take their position as arguments instead.
        /// </summary>
        public float x { get; set; }
        public float y { get; set; }
        public float rotation { get; set; }

        DiamondStates state;

        /// <summary>
        /// Removed and Dropped both count as having no body in the world (see IsRemoved); Normal
        /// means a live body exists.
        /// </summary>
        private enum DiamondStates
        {
            Normal,
            Dropped,
            Removed
        }

        World world;
        /// <summary>
        /// Set by another diamond's collision handler so this diamond skips its sound for the same
        /// contact; it is cleared again when the sound is skipped.
        /// </summary>
        bool collisionSound;
        int diamondSoundID;
        IAudioPolicy audioPolicy;
        public Diamond()
        { }
        public void initDiamond(Microsoft.Xna.Framework.Game game, FarseerPhysics.Dynamics.World worldRef, Texture2D diamondTexture, Texture2D blingTexture, Texture2D shadowTexture)
        {
            world = worldRef;
            this.diamondTexture = diamondTexture;
            this.blingTexture = blingTexture;
            this.shadowTexture = shadowTexture;
            // Marked Removed first so the Reset below does not try to remove a body that was never
            // created.
            state = DiamondStates.Removed;
            this.audioPolicy = (IAudioPolicy)game.Services.GetService(typeof(IAudioPolicy));
            diamondSoundID = audioPolicy.LoadSound("Matches_collision_test_tube");

            // Uses the current x, y and rotation properties, which are zero unless they were set
            // before this call.
            Reset(x, y, rotation);
        }
        public void Reset(float x, float y, float rotation)
        {
            // remove body if it has one.
            if (!IsRemoved())
            {
                // ProcessChanges applies the removal now rather than at the next world step.
                world.RemoveBody(body);
                world.ProcessChanges();
            }

            // Create a new body where data of the old one were stored.
            body = BodyFactory.CreateBody(world, this);

            width = diamondTexture.Width;
            // The shape is an 8-sided polygon approximating a circle whose radius is half the
            // texture width converted to meters, so a 40-pixel texture gives radius ToMeter(20); h
            // is the density given to the shape.
            float hw = Global.ToMeter(width / 2); // half width
            float h = 0.35f;
            Vertices relativeVertices = PolygonTools.CreateCircle(hw, 8);
            PolygonShape shape = new PolygonShape(relativeVertices,h);

            Fixture fixture = body.CreateFixture(shape);

            fixture.Restitution = 0.2f;
            fixture.Friction = 0.15f;
            // The body starts asleep until Awake is called, and its mass is recomputed from the
            // fixture just added.
            body.Awake = false;
            body.ResetMassData();

            // The position is converted from pixels to meters; the rotation is used as given.
            body.SetTransform(Global.ToMeter(new Vector2(x, y)), rotation);
            body.BodyType = BodyType.Dynamic;
            body.OnCollision += new OnCollisionEventHandler(OnCollisionBegin);
            state = DiamondStates.Normal;
            world.ProcessChanges();
        }

        public void Remove()
        {
            if (!IsRemoved())
            {
                // The handler is detached before the body leaves the world; the state becomes
                // Removed even when no body was present.
                body.OnCollision -= new OnCollisionEventHandler(OnCollisionBegin);
                world.RemoveBody(body);
                world.ProcessChanges();
            }
            state = DiamondStates.Removed;
        }

        public bool IsDropped()
        {
            bool result = false;
            if (state == DiamondStates.Dropped)
                result = true;
            return result;
        }

        public bool IsRemoved()
        {
            bool result = false;
            if (state == DiamondStates.Removed || state == DiamondStates.Dropped)
                result = true;
            return result;
        }

        public void Awake()
        {
            if (!IsRemoved())
                body.Awake = true;
        }

        public Vector2 GetPosition()
        {
            // The body's position is in meters and is converted back to pixels here.
            Vector2 pos = Global.ToPixel(body.Position);
            return pos;
        }

        public float GetRotation()
        {
            return body.Rotation;
        }

        public Vector2 GetLinearVelocity()
        {
            return body.LinearVelocity;
        }

        public float GetAngularVelocity()
        {
            return body.AngularVelocity;
        }

        /// <summary>
        /// Set StaticMode to false when Match is gonne be playd.
        /// Set StaticMode to true after Match has been played so the player says where the match shall be placed.
        /// </summary>
        /// <param name="staticMode"></param>
        public void SetStatic(bool staticMode)
        {
            // Has no effect on a removed or dropped diamond.
            if (!IsRemoved())
            {
                if (staticMode == true)
                {
                    body.IsStatic = true;
                    body.BodyType = BodyType.Static;
                }
                else
                {
                    body.IsStatic = false;
                    body.BodyType = BodyType.Dynamic;
                }
            }
        }

        private bool OnCollisionBegin(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            // Do not play collision sound if flag is set from other diamond
            if (!collisionSound)
            {
                Diamond a = (Diamond)fixtureA.Body.UserData;
                object b = fixtureB.Body.UserData;

                // Make sure every collidable thing is shared, since we apply the flag
                // to the diamonds, and we need to be sure that the flag is used in its collision (loop) method.
                if (fixtureB.Body.UserData == this)
                {
                    // Do the switch from before.
                    Diamond t = (Diamond)fixtureB.Body.UserData;
                    // After this swap, b holds the user data of the other body in the contact,
                    // whichever of the two fixtures belongs to this diamond.
                    b = fixtureA.Body.UserData;
                }

                float impactVelocity = 0;

                // Calculate speed between collided objects
                Manifold m;
                contact.GetManifold(out m);
                FixedArray2<ManifoldPoint> p = m.Points;
                ManifoldPoint myPoint = p[0];
                // Impact speed is the length of the relative velocity of both bodies at the first
                // contact point. For velocities (0,-5) and (0,0) it is 5, which is above the
                // threshold of 4, so the sound plays.
                Vector2 velocity_a = fixtureA.Body.GetLinearVelocityFromLocalPoint(myPoint.LocalPoint);
                Vector2 velocity_b = fixtureB.Body.GetLinearVelocityFromLocalPoint(myPoint.LocalPoint);
                impactVelocity = System.Math.Abs((velocity_b - velocity_a).Length());

                // Consider pretty heavy because of the diamonds fitting so tight inside the box.
                float HardCollisionVelocity = 4;

                int soundID = 0;

                bool loop = false;
                bool isMenuSound = false;

                soundID = diamondSoundID;

                // Flagging the other diamond makes its own handler for this contact skip the sound
                // and clear the flag, so a hit between two diamonds plays the sound once.
                if (b.GetType() == typeof(Diamond))
                {
                    Diamond d = (Diamond)b;
                    d.collisionSound = true;
                }
                float volume = 1;
                float balance = 0;
                if (impactVelocity > HardCollisionVelocity && soundID != 0)
                {
                    //Play sounds only if the collision is strong enough 
                    audioPolicy.PlaySound(soundID, volume, balance, loop, isMenuSound);
                }
            }
            else
            {
                collisionSound = false;
            }

            // Returning true keeps the contact enabled, so the bodies still collide physically.
            return true;
        }

        public void Update(GameTime gameTime)
        {
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The shadow sits 2 pixels left of and 3 below the body and turns with it; the three
            // sprites use distinct layer depths.
            spriteBatch.Draw(shadowTexture, Global.GetBodyDrawPosition(body) + new Vector2(-2,3), shadowTexture.Bounds, Color.White,
                            body.Rotation, Global.GetTextureCentroid(shadowTexture), 1.0f, SpriteEffects.None, 0.71f);
            spriteBatch.Draw(diamondTexture, Global.GetBodyDrawPosition(body), diamondTexture.Bounds, Color.White,
                            body.Rotation, Global.GetTextureCentroid(diamondTexture), 1.0f, SpriteEffects.None, 0.7f);

            // Bling!
            spriteBatch.Draw(blingTexture, Global.GetBodyDrawPosition(body) + new Vector2(10,-10),
                blingTexture.Bounds, Color.White, 0.0f,
                Global.GetTextureCentroid(blingTexture), 1.0f, SpriteEffects.None, 0.4f);
        }
    }
}
