/*
 * Implements an on-screen reset control that is drawn as two sprites and also sits in the physics
 * world as a static body. The body's first fixture is the touch target: TouchEvent hit-tests
 * touches against it and steps a three-state machine. The game polls IsResetPending and calls
 * SetIdle once it has handled the reset. The second fixture is a rectangle that other bodies can
 * collide with.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;

namespace MatchRemoveGame2NameSpace
{
    class ResetButton
    {
        /// <summary>
        /// Idle until pressed inside, Pending while held, Resetting after release inside; only
        /// SetIdle leaves Resetting.
        /// </summary>
        enum buttonStates
        {
            Idle,
            Pending,
            Resetting,
        };
        private buttonStates buttonState;
        private Vector2 position;
        private Rectangle buttonArea;
        private Texture2D texture;
        private Texture2D redTexture;
        private Texture2D greenTexture;
        private Texture2D activeTexture;
        Body body;
        public ResetButton(Texture2D buttonTexture, Texture2D redButtonTexture, Texture2D greenButtonTexture, Vector2 buttonPosition, World world)
        {
            texture = buttonTexture;
            redTexture = redButtonTexture;
            greenTexture = greenButtonTexture;
            // Starts with the red texture; callers swap it through SetActiveButtonTexture.
            activeTexture = redButtonTexture;
            position = new Vector2(texture.Width / 2, texture.Height / 2);
            buttonArea = new Rectangle(0, 0, 140, 120);
            buttonState = buttonStates.Idle;

            // The body is placed at buttonPosition converted from pixels to physics units, with
            // this button as its user data.
            body = BodyFactory.CreateBody(world, Global.ToMeter(buttonPosition), this);
            // Four-sided touch shape in pixels relative to the body, converted to meters; as the
            // first fixture created it is the one TouchEvent tests.
            Vertices verts = new Vertices(new Vector2[] { Global.ToMeter(new Vector2(77, 1)), Global.ToMeter(new Vector2(131, 67)), Global.ToMeter(new Vector2(65, 119)), Global.ToMeter(new Vector2(11, 53)) });
            PolygonShape poly = new PolygonShape(verts, 0);
            body.CreateFixture(poly);

            Vertices verts2 = new Vertices(new Vector2[] { Global.ToMeter(new Vector2(158, 6)), Global.ToMeter(new Vector2(279, 6)), Global.ToMeter(new Vector2(279, 63)), Global.ToMeter(new Vector2(158, 63)) });
            PolygonShape poly2 = new PolygonShape(verts2, 0);
            // Rectangle fixture with low restitution and moderate friction, so objects landing on
            // it barely bounce.
            Fixture BouncingFixture = body.CreateFixture(poly2);
            BouncingFixture.Restitution = 0.1f;
            BouncingFixture.Friction = 0.4f;
            body.IsStatic = true;
            body.BodyType = BodyType.Static;
            body.UserData = this;
        }

        public bool IsResetPending()
        {
            bool resetPending = false;
            if (buttonState == buttonStates.Resetting)
            {
                resetPending = true;
            }
            return resetPending;
        }

        public void SetIdle()
        {
            buttonState = buttonStates.Idle;
        }

        public void SetActiveButtonTexture(Texture2D texture)
        {
            activeTexture = texture;
        }

        public void TouchEvent(Point touchPoint, TouchLocationState touchState)
        {
            // Touch pixels are converted to meters so the test uses the same units as the fixture.
            Vector2 testPoint = new Vector2(Global.ToMeter(touchPoint.X), Global.ToMeter(touchPoint.Y));
            if (body.FixtureList[0].TestPoint(ref testPoint))
            {
                if (touchState == TouchLocationState.Released && buttonState == buttonStates.Pending)
                {
                    buttonState = buttonStates.Resetting;
                }
                if (touchState == TouchLocationState.Pressed && buttonState == buttonStates.Idle)
                {
                    buttonState = buttonStates.Pending;
                }
            }
            else
            {
                // Sliding off the button while pressed cancels the press, so a release outside
                // then does nothing.
                if (buttonState == buttonStates.Pending)
                {
                    buttonState = buttonStates.Idle;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Base texture at layer depth 0.39 and the active overlay offset by (16, 5) at 0.38,
            // so a depth-sorted batch keeps them in a fixed order.
            spriteBatch.Draw(texture, Vector2.Zero, texture.Bounds, Color.White, 0, Vector2.Zero, 1f,
               SpriteEffects.None, 0.39f);

            spriteBatch.Draw(activeTexture, new Vector2(16, 5), activeTexture.Bounds, Color.White, 0, Vector2.Zero, 1f,
               SpriteEffects.None, 0.38f);
        }

    }
}
