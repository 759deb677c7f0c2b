#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;

using System.IO;
using FarseerPhysics.Common;
#endregion

namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// Helper class with static methods handling conversion from 
    /// pixels to meters and the opposite and some mathematics conversions
    /// </summary>
    public static class Global
    {
        //Number of pixels that corresponds with one meter
        const float pixelInMeter = 30;

        /// <summary>
        /// Converts float value in pixels to meters
        /// </summary>
        /// <param name="pixel">float value in pixels</param>
        /// <returns>float value in meters</returns>
        public static float ToMeter(float pixel)
        {
            // Pixel and meter conversions always use the same scale of 30 pixels per meter, so 60
            // pixels become 2 meters.
            return pixel / pixelInMeter;
        }

        /// <summary>
        /// Converts vector value in pixels to meters
        /// </summary>
        /// <param name="vector">Vector2 value in pixels</param>
        /// <returns>Vector2 value in meters</returns>
        public static Vector2 ToMeter(Vector2 vector)
        {
            // Both components are divided by the scale, so (90, 30) pixels become (3, 1) meters.
            return vector / pixelInMeter;
        }

        /// <summary>
        /// Converts float value in meters to pixels
        /// </summary>
        /// <param name="meter">float value in meters</param>
        /// <returns>float value in pixels</returns>
        public static float ToPixel(float meter)
        {
            // The inverse of ToMeter: 2 meters become 60 pixels.
            return meter * pixelInMeter;
        }

        /// <summary>
        /// Converts vector value in meters to pixels
        /// </summary>
        /// <param name="vector">Vector2 value in meters</param>
        /// <returns>Vector2 value in pixels</returns>
        public static Vector2 ToPixel(Vector2 vector)
        {
            return vector * pixelInMeter;
        }

        /// <summary>
        /// Gets vector value that can be used as drawing position when drawing
        /// a PolygonShape Texture2D object in game
        /// </summary>
        /// <param name="body">FarseerPhysics.Dynamics.Body</param>
        /// <returns>Vector2 value for drawing position</returns>
        public static Vector2 GetBodyDrawPosition(Body body)
        {
            // The result is the body's world position scaled to pixels, so (1.5, 2) meters give
            // (45, 60) pixels. Body rotation is not applied.
            Vector2 vector = new Vector2(0.0f);

            //This value is the center of the body
            vector = body.Position * Global.pixelInMeter;

            return vector;
        }

        /// <summary>
        /// Gets vector value that can be used as drawing position when drawing
        /// a PolygonShape Texture2D object in game
        /// </summary>
        /// <param name="shape">FarseerPhysics.Collision.Shapes.PolygonShape</param>
        /// <returns>Vector2 value for drawing position</returns>
        public static Vector2 GetShapeDrawPosition(PolygonShape shape)
        {
            Vector2 vector = new Vector2(0.0f);

            // The centroid is taken from the shape's own vertices, which are in body-local meters.
            // No body position or rotation is applied, so GetDrawPosition is needed for a shape
            // attached to a moved body.
            vector = shape.Vertices.GetCentroid() * Global.pixelInMeter;

            return vector;
        }

        /// <summary>
        /// Gets vector value that can be used as drawing position when drawing
        /// text in game
        /// </summary>
        /// <param name="text">String: text to be drawn</param>
        /// <param name="font">SpriteFont: font in which text is to be drawn</param>
        /// <returns>Vector2 offset that centers the text</returns>
        public static Vector2 GetStringDrawPosition(String text, SpriteFont font)
        {
            Vector2 vector = font.MeasureString(text);

            // Half the measured size, negated, is an offset that centers the text on a point when
            // added to it. A 100x20 string gives (-50, -10).
            vector.X = vector.X / -2f;
            vector.Y = vector.Y / -2f;

            return vector;
        }

        /// <summary>
        /// Gets vector value that can be used as drawing position when drawing
        /// a PolygonShape Texture2D object in game when there is a body that
        /// the PolygonShape is contained by
        /// </summary>
        /// <param name="shape">FarseerPhysics.Collision.Shapes.PolygonShape</param>
        /// <param name="body">FarseerPhysics.Collision.Body</param>
        /// <returns>Vector2 value for drawing position</returns>
        public static Vector2 GetDrawPosition(PolygonShape shape, Body body)
        {
            int vCount = shape.Vertices.Count;
            Vector2 vector = new Vector2(0.0f);
            Vector2[] rotatedVectors = new Vector2[vCount];
            Vertices rotatedVertices;

            Transform transform;
            // Each vertex is moved into world space with the body's rotation and translation
            // before the centroid is taken. This way the result follows the body as it moves and
            // turns.
            body.GetTransform(out transform);

            for (int i = 0; i < vCount; i++)
            {
                rotatedVectors[i] = MathUtils.Multiply(ref transform, shape.Vertices[i]);
            }

            rotatedVertices = new Vertices(rotatedVectors);

            vector = rotatedVertices.GetCentroid() * Global.pixelInMeter;

            return vector;
        }

        /// <summary>
        /// Gets vector value that can be used as drawing position when drawing
        /// a Texture2D object in game
        /// </summary>
        /// <param name="texture">Microsoft.Xna.Framework.Graphics.Texture2D</param>
        /// <returns>Vector2 value for drawing position</returns>
        public static Vector2 GetTextureCentroid(Texture2D texture)
        {
            Vector2 vector = new Vector2(0.0f);

            // Width and Height are ints, so the halving truncates before the value becomes a
            // float. A 65 pixel wide texture gives 32, not 32.5.
            vector.X = texture.Width / 2;
            vector.Y = texture.Height / 2;

            return vector;
        }

        /// <summary>
        /// Gets vector value that can be used as drawing position when drawing
        /// a Texture2D object in game when only Rectangle info about the object is available
        /// </summary>
        /// <param name="rectangle">Microsoft.Xna.Framework.Rectangle</param>
        /// <returns>Vector2 value for drawing position</returns>
        public static Vector2 GetRectangleCentroid(Rectangle rectangle)
        {
            Vector2 vector = new Vector2(0.0f);

            // Only the size is used, so the result is relative to the rectangle's top-left corner,
            // not to its X and Y. A 31x20 rectangle gives (15, 10).
            vector.X = rectangle.Width / 2;
            vector.Y = rectangle.Height / 2;

            return vector;
        }

        /// <summary>
        /// Converts a Vector2 into a Point
        /// </summary>
        /// <param name="vector">Vector2 value</param>
        /// <returns>Point value</returns>
        public static Point Vector2ToPoint(Vector2 vector)
        {
            Point point = new Point();

            // The casts truncate toward zero, so (2.9, -1.7) becomes (2, -1).
            point.X = (int)vector.X;
            point.Y = (int)vector.Y;

            return point;
        }

        /// <summary>
        /// Rotates a vector around the coordinate origin with given angle in radians
        /// </summary>
        /// <param name="vector">The Vector2 value to be rotated</param>
        /// <param name="origin">Not used</param>
        /// <param name="angle">The angle in radians to be used in rotation</param>
        /// <returns>The new rotated Vector2</returns>
        public static Vector2 RotateVector(Vector2 vector, Vector2 origin, float angle)
        {
            // The rotation is always about (0, 0), whatever origin is passed.
            Vector2 v = Vector2.Transform(vector, Matrix.CreateRotationZ(angle));

            return v;
        }

        /// <summary>
        /// Creates a vector with the length of the given vector pointing at the given angle in radians
        /// </summary>
        /// <param name="vector">The Vector2 value whose length is used</param>
        /// <param name="origin">Not used</param>
        /// <param name="angle">The angle in radians</param>
        /// <returns>The new rotated Vector2</returns>
        public static Vector2 Rotate(Vector2 vector, Vector2 origin, float angle)
        {
            // Only the vector's length is kept and its direction is discarded. The angle is
            // measured from the positive X axis, so (3, 4) at angle 0 gives (5, 0).
            double h = Math.Sqrt((Math.Pow(vector.X, 2) + Math.Pow(vector.Y, 2)));

            Vector2 v = new Vector2((float)(h * Math.Cos(angle)),
                (float)(h * Math.Sin(angle)));
            return v;
        }

        /// <summary>
        /// Convert degrees to radians - 1 degree is about 0.01745 radians
        /// </summary>
        /// <param name="degrees">Value in degrees</param>
        /// <returns>Value in radians</returns>
        public static float DegreesToRadians(float degrees)
        {
            // 180 degrees gives pi.
            return (float)(Math.PI * degrees / 180);
        }

        /// <summary>
        /// Convert radians to degrees - 1 radian is about 57.29576 degrees
        /// </summary>
        /// <param name="radians">Value in radians</param>
        /// <returns>Value in degrees</returns>
        public static float RadiansToDegrees(float radians)
        {
            return (float)(radians / Math.PI * 180);
        }

        public static Texture2D LoadTextureStream(GraphicsDevice graphicsDevice, string graphicsContent)
        {
            Texture2D tempTexture = null;
            // The name is appended as given to the Content\graphics\ folder, so it must include
            // the file extension. The stream is closed once FromStream has read it. The returned
            // texture is not owned by a ContentManager, so the caller must dispose it.
            using (Stream stream = TitleContainer.OpenStream("Content\\graphics\\" + graphicsContent))
            {
                tempTexture = Texture2D.FromStream(graphicsDevice, stream);
            }

            return tempTexture;
        }
    }
}
