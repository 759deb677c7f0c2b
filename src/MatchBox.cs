/*
 * Draws a matchbox whose inner tray slides relative to the outer sleeve and holds a number of
 * matches, and records touches on the box. The constructor builds one static physics body with
 * three fixtures: a touch rectangle, the sleeve and the tray. It then precomputes the match slot
 * positions from that body's transform and caches draw positions for sleeve and tray. OpenBox and
 * CloseBox either snap the tray or start a transition, and Update advances that transition each
 * frame from elapsed time. Draw turns the resulting pixel offset into tray, shadow and match
 * positions. TouchEvent latches a touch state that lasts until ResetTouchState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework.Input.Touch;

namespace MatchRemoveGame2NameSpace
{
    public class MatchBox
    {
        /// <summary>
        /// Direction of the tray animation Update is running; with None, transitionPosition stays
        /// wherever the last transition or snap left it.
        /// </summary>
        private enum TransitionType
        {
            None,
            Opening,
            Closing
        }

        #region Fields

        private Texture2D matchBoxTexture;
        private Texture2D matchBoxShadowTexture;
        private Texture2D matchBoxInsideTexture;
        private Texture2D matchBoxInsideShadowTexture;
        private Texture2D matchBoxInsideShadowSmallTexture;
        private Texture2D matchTexture;
        private Texture2D matchShadowTexture;
        private Vector2 position;
        private float rotation;
        private World world;
        /// <summary>
        /// Static body with three fixtures in creation order: index 0 is the touch rectangle, 1 the
        /// sleeve, 2 the tray. Its transform places the matches, and its Rotation is used by every
        /// Draw call.
        /// </summary>
        private Body areaBody;
        /// <summary>
        /// Tray offsets below the body origin in pixels: the open value is half the sleeve height,
        /// the closed one is one tray height less, e.g. sleeve 100 and tray 60 give 50 and -10.
        /// </summary>
        private int insideBoxClosedY;
        private int insideBoxOpenY;
        private Vector2 outsideBoxPosition;		// The final outside box position on screen
        private Vector2 insideBoxPosition;		// The final inside box position on screen
        /// <summary>
        /// Number of matches to draw, with no upper limit; Draw reuses the 13 preset slots once it
        /// passes that count.
        /// </summary>
        private uint matchCount;
        private TouchLocationState touchState;
        /// <summary>
        /// These three arrays describe the 13 match slots in parallel: pixel X and Y relative to
        /// the body origin, plus a tilt in degrees. Index i of each belongs to the same match, so
        /// all three must keep the same length.
        /// </summary>
        private int[] predefMatchPosX = new int[] { -10, 15, -25, 00, -30, 30, 05, 25, 10, -05, -20, -15, 20 };	// Position of a match inside the box
        private int[] predefMatchPosY = new int[] { 15, 18, 19, 15, 18, 14, 20, 16, 14, 18, 20, 15, 18 };		// Position of a match inside the box
        private int[] predefMatchRota = new int[] { 1, 0, -4, 6, 0, 0, -2, 1, 0, 8, 2, -1, 0 };					// Rotation of a match inside the box
        /// <summary>
        /// Pixel positions of the slots after the body transform, computed once in the constructor
        /// from the body's position and rotation at that time.
        /// </summary>
        private List<Vector2> transformedMatchPosition;
        private TransitionType ongoingTransition;
        /// <summary>
        /// 0 means fully open and 1 fully closed; Update moves it linearly and clamps it at either
        /// end.
        /// </summary>
        private float transitionPosition;
        /// <summary>
        /// A full 0-to-1 sweep takes this many milliseconds, e.g. a 16 ms frame moves
        /// transitionPosition by about 0.0107.
        /// </summary>
        private int transitionDuration = 1500;		// Miliseconds
        /// <summary>
        /// Pixel shift derived from transitionPosition: 40 when closed and 0 when open. It is added
        /// to the tray's origin and subtracted from the matches' origin.
        /// </summary>
        private Vector2 boxOpenOffset;

        #endregion

        #region Initialization

        public MatchBox(Texture2D matchBoxTexture, Texture2D matchBoxShadowTexture, Texture2D matchBoxInsideTexture,
            Texture2D matchBoxInsideShadowTexture, Texture2D matchBoxInsideShadowSmallTexture, Texture2D matchTexture, Texture2D matchShadowTexture,  World world, Vector2 position, float rotation)
        {
            this.matchBoxTexture = matchBoxTexture;
            this.matchBoxShadowTexture = matchBoxShadowTexture;
            this.matchBoxInsideTexture = matchBoxInsideTexture;
            this.matchBoxInsideShadowTexture = matchBoxInsideShadowTexture;
            this.matchBoxInsideShadowSmallTexture = matchBoxInsideShadowSmallTexture;
            this.matchTexture = matchTexture;
            this.matchShadowTexture = matchShadowTexture;
            this.world = world;
            this.position = position;
            this.rotation = rotation;
            touchState = TouchLocationState.Invalid;
            insideBoxOpenY = matchBoxTexture.Height / 2;
            insideBoxClosedY = insideBoxOpenY - matchBoxInsideTexture.Height;
            ongoingTransition = TransitionType.None;
            transitionPosition = 1.0f;	// [0,1]
            // Starts at 40 because transitionPosition starts at 1, so a new box is closed until
            // OpenBox is called.
            boxOpenOffset = new Vector2(0.0f, 40.0f * transitionPosition);   // y-Axis from 40 [closed] to 0 [open]

            // Create a static physics body serving as a sensor area
            areaBody = BodyFactory.CreateRectangle(world, Global.ToMeter(matchBoxTexture.Width), Global.ToMeter(matchBoxTexture.Height + matchBoxInsideTexture.Height), 0.0f, Global.ToMeter(position));  //nième arg en radian
            areaBody.Restitution = 0.1f;
            areaBody.Friction = 0.4f;
            // Static, so the physics step never moves the box and the cached draw and match
            // positions stay valid.
            areaBody.IsStatic = true;
            areaBody.UserData = this;		// UserData lets us keep a reference to its owning object
            float width = matchBoxTexture.Width;
            float height = matchBoxTexture.Height;
            // Fixture 1, the sleeve, is centred half a tray height above the body origin. The
            // halving is integer division, so a 61 px tray gives -30.
            Vector2 centroid = new Vector2(0.0f, -(matchBoxInsideTexture.Height / 2));
            Vertices boundingVertices = PolygonTools.CreateRectangle(Global.ToMeter(width) / 2.0f, Global.ToMeter(height) / 2.0f, Global.ToMeter(centroid), 0.0f);  // shape's initial orientation in radian (area, density not used)
            PolygonShape shape = new PolygonShape(boundingVertices, 0.0f);
            areaBody.CreateFixture(shape);

            width = matchBoxInsideTexture.Width;
            height = matchBoxInsideTexture.Height;
            // Fixture 2, the tray, is centred insideBoxOpenY below the origin, which is half the
            // sleeve's height.
            centroid = new Vector2(0.0f, insideBoxOpenY);
            Vertices boundingVertices2 = PolygonTools.CreateRectangle(Global.ToMeter(width) / 2.0f, Global.ToMeter(height) / 2.0f, Global.ToMeter(centroid), 0.0f);
            PolygonShape shape2 = new PolygonShape(boundingVertices2, 0.0f);
            areaBody.CreateFixture(shape2);

            // Rotation is set after the fixtures are added, so both local rectangles turn with the
            // body; FixedRotation stops the body from spinning.
            areaBody.Rotation = rotation;
            areaBody.FixedRotation = true;

            // Precalculate transformed match positions
            transformedMatchPosition = new List<Vector2>();
            // Each slot's local pixel offset is converted to meters, moved by the body's position
            // and rotation, and converted back to pixels. The transform is read inside the loop
            // but is the same for every slot.
            for (short i = 0; i < predefMatchPosX.Count(); i++)
            {
                Vector2 currentMatchPosition = new Vector2(0.0f, 0.0f);
                currentMatchPosition.X += Global.ToMeter(predefMatchPosX[i]);
                currentMatchPosition.Y += Global.ToMeter(predefMatchPosY[i]);
                Transform t;
                areaBody.GetTransform(out t);
                Vector2 transformedMatchPos = Global.ToPixel(FarseerPhysics.Common.MathUtils.Multiply(ref t, currentMatchPosition));
                transformedMatchPosition.Add(transformedMatchPos);
            }

            matchCount = 0;
            // Indices 1 and 2 follow from the creation order above, where BodyFactory adds fixture
            // 0. Adding or reordering fixtures would change which shape each position comes from.
            outsideBoxPosition = Global.GetDrawPosition((PolygonShape)areaBody.FixtureList[1].Shape, areaBody);
            insideBoxPosition = Global.GetDrawPosition((PolygonShape)areaBody.FixtureList[2].Shape, areaBody);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Open box. Skip transition if not explicitly requested.
        /// </summary>
        public void OpenBox(bool transition)
        {
            // Only sets the direction, so the tray starts from its current transitionPosition;
            // calling this during a close reverses the motion from where it stands.
            if (transition)
            {
                ongoingTransition = TransitionType.Opening;
            }
            else
            {
                // Snapping sets both values directly. Update leaves them as they are while no
                // transition runs.
                transitionPosition = 0.0f;
                boxOpenOffset.Y = 0.0f;
            }
        }


        /// <summary>
        /// Close box. Skip transition if not explicitly requested.
        /// </summary>
        public void CloseBox(bool transition)
        {
            if (transition)
            {
                ongoingTransition = TransitionType.Closing;
            }
            else
            {
                transitionPosition = 1.0f;
                boxOpenOffset.Y = 40.0f;
            }
        }


        /// <summary>
        /// Adds one match to the box.
        /// </summary>
        public void AddMatch(Random random)
        {
            // Only raises the count; Draw chooses the slot as the match index modulo 13.
            matchCount++;
        }


        /// <summary>
        /// Remove all matches from box, empty box.
        /// </summary>
        public void EmptyBox()
        {
            matchCount = 0;
        }

        #endregion

        #region Loop

        /// <summary>
        /// Takes the passed state only when the point lies inside fixture 0. Touches outside the
        /// box leave the earlier state in place, so callers see the last state received inside the
        /// box until ResetTouchState sets Invalid.
        /// </summary>
        public TouchLocationState TouchEvent(Vector2 touchPosition, TouchLocationState touchState)
        {
            Vector2 g = Global.ToMeter(touchPosition);
            // Points are converted to meters because the fixture is in physics units. TestPoint
            // applies the body's transform, so the rotation is taken into account.
            if (areaBody.FixtureList[0].TestPoint(ref g))
            {
                this.touchState = touchState;
            }
            return this.touchState;
        }

        public TouchLocationState GetTouchState()
        {
            return touchState;
        }

        public void ResetTouchState()
        {
            touchState = TouchLocationState.Invalid;
        }


        /// <summary>
        /// Update (lid) transition.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // TimeSpan.Milliseconds is only the millisecond part (0–999), not the total time, so a
            // frame of 1.2 s counts as 200 ms. A 16 ms frame gives 16 / 1500 ≈ 0.0107, about 94
            // frames for a full move.
            float transitionIncrement = (float)gameTime.ElapsedGameTime.Milliseconds / (float)transitionDuration;

            switch (ongoingTransition)
            {
                case TransitionType.Opening:    // Transition opening ongoing..
                    // Opening counts down toward 0, and closing below counts up toward 1. Each end
                    // clamps the value and sets the exact final offset, because the eased formula
                    // further down runs only while a transition is still going.
                    transitionPosition -= transitionIncrement;      // [0,1]
                    if (transitionPosition <= 0.0f)                 // Transition opening ended..
                    {
                        ongoingTransition = TransitionType.None;
                        transitionPosition = 0.0f;
                        boxOpenOffset.Y = 0.0f;
                    }
                    break;

                case TransitionType.Closing:		// Transition closing ongoing..
                    transitionPosition += transitionIncrement;		// [0,1]
                    if (transitionPosition >= 1.0f)				// Transition closing ended..
                    {
                        ongoingTransition = TransitionType.None;
                        transitionPosition = 1.0f;
                        boxOpenOffset.Y = 40.0f;
                    }
                    break;
            }

            // SmoothStep eases the linear position into pixels. For example, 0.25 becomes 0.25² ×
            // (3 − 0.5) = 0.15625, which is about 6.25 px, and 0.5 stays 0.5, which is 20 px.
            if (ongoingTransition != TransitionType.None)  // Calculate offset [0,40] for drawing
            {
                boxOpenOffset.Y = MathHelper.SmoothStep(0.0f, 1.0f, transitionPosition) * 40.0f;
            }
        }
        #endregion

        #region Draw

        /// <summary>
        /// Each sprite gets a layer depth between 0.34 and 0.39. These depths decide which sprite
        /// covers which only when the caller's SpriteBatch.Begin uses a depth-sorting mode.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {

            // Draw shadow behind box and interior
            Rectangle shortShadowBounds = matchBoxShadowTexture.Bounds;
            // The source rectangle starts 94 px plus the offset into the shadow texture, so less
            // of it shows as the tray closes. At offset 40, 134 rows are skipped, so the texture
            // must be taller than that for the height below to stay positive.
            shortShadowBounds.Y += matchBoxShadowTexture.Bounds.Y + (int)boxOpenOffset.Y + 94;  // Lower rectangle top
            shortShadowBounds.Height = matchBoxShadowTexture.Height - (int)boxOpenOffset.Y - 94;  // Compensate for lower top
            // The origin is raised by 54 px so that the cropped shadow lines up under the tray
            // instead of around the texture's centre.
            spriteBatch.Draw(matchBoxShadowTexture, insideBoxPosition + new Vector2(-2.0f, 3.0f), shortShadowBounds, Color.White, areaBody.Rotation, Global.GetTextureCentroid(matchBoxShadowTexture) - new Vector2(0.0f, 54.0f), 1.0f, SpriteEffects.None, 0.38f);

            // Draw box interior
            spriteBatch.Draw(matchBoxInsideTexture, insideBoxPosition, matchBoxInsideTexture.Bounds, Color.White, areaBody.Rotation, Global.GetTextureCentroid(matchBoxInsideTexture) + boxOpenOffset, 1.0f, SpriteEffects.None, 0.37f);

            // Draw shadow on interior
            Rectangle smallShadowBounds = matchBoxInsideShadowSmallTexture.Bounds;
            // The visible height of the small tray shadow shrinks from 37 rows when open to 0 from
            // offset 37 onward. Math.Max stops it going negative at offsets 38–40.
            smallShadowBounds.Height = Math.Max(0, 37 - (int)boxOpenOffset.Y);
            spriteBatch.Draw(matchBoxInsideShadowSmallTexture, insideBoxPosition, smallShadowBounds, Color.White, areaBody.Rotation, Global.GetTextureCentroid(matchBoxInsideShadowSmallTexture) + new Vector2(0.0f, 12.0f), 1.0f, SpriteEffects.None, 0.351f);

            // Draw matches in box
            for (int i = 0; i < matchCount; i++)
            {
                // Counts above 13 wrap onto the same slots, so the 14th match is drawn over the
                // first. Matches are turned by π plus their slot tilt, so subtracting
                // boxOpenOffset from their origin moves them the same way as the tray, which adds
                // it under the unflipped rotation.
                int matchPosIndex = i % predefMatchPosX.Count();	// predefMatchPos.Count() = # elements in array

                // Draw match shadow
                spriteBatch.Draw(matchShadowTexture, transformedMatchPosition[matchPosIndex] + new Vector2(-2.0f, 3.0f), matchShadowTexture.Bounds,
                    Color.White, areaBody.Rotation - (float)Math.PI + Global.DegreesToRadians(predefMatchRota[matchPosIndex]),
                    Global.GetTextureCentroid(matchShadowTexture) - boxOpenOffset, 1.0f, SpriteEffects.None, 0.361f);

                // Draw match
                spriteBatch.Draw(matchTexture, transformedMatchPosition[matchPosIndex], matchTexture.Bounds,
                    Color.White, areaBody.Rotation - (float)Math.PI + Global.DegreesToRadians(predefMatchRota[matchPosIndex]),
                    Global.GetTextureCentroid(matchTexture) - boxOpenOffset, 1.0f, SpriteEffects.None, 0.36f);
            }

            // Draw shadow behind lower part
            Rectangle lowerShadowBounds = matchBoxShadowTexture.Bounds;
            lowerShadowBounds.Height -= 17;		// Shorten shadow at top only 
            spriteBatch.Draw(matchBoxShadowTexture, outsideBoxPosition + new Vector2(-2.0f, 3.0f), lowerShadowBounds, Color.White, areaBody.Rotation, Global.GetTextureCentroid(matchBoxShadowTexture), 1.0f, SpriteEffects.None, 0.39f);

            // Draw box lower part (matchBoxTexture)
            spriteBatch.Draw(matchBoxTexture, outsideBoxPosition, matchBoxTexture.Bounds, Color.White, areaBody.Rotation, Global.GetTextureCentroid(matchBoxTexture), 1.0f, SpriteEffects.None, 0.34f);
        }

        #endregion
    }
}
