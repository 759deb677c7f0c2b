// Small stand-in for the Farseer Physics 3.x library, written for this project from the game's
// callers (no Farseer code). This file: solver settings, vertices, polygon helpers, transforms.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common.ConvexHull;

namespace FarseerPhysics
{
    /// <summary>
    /// Tuning values of the stand-in solver (units: meters, seconds). The game reads none of them;
    /// this type also makes the game's "using FarseerPhysics;" lines resolve.
    /// </summary>
    internal static class Settings
    {
        public const float ContactMargin = 0.01f;         // shapes closer than this count as touching
        public const float LinearSlop = 0.005f;           // penetration left alone (keeps contacts alive)
        public const float Baumgarte = 0.2f;              // share of the penetration removed per iteration
        public const float MaxCorrection = 0.05f;          // largest position correction per iteration
        public const float VelocityThreshold = 1.0f;      // slower impacts do not bounce
        public const int VelocityIterations = 10;
        public const int PositionIterations = 3;
        public const int MaxSubSteps = 10;
        public const float MaxSubStepMove = 0.25f;        // share of a body's thickness it may move per sub-step
        public const float TimeToSleep = 0.5f;
        public const float LinearSleepTolerance = 0.03f;
        public const float AngularSleepTolerance = 0.035f;
    }
}

namespace FarseerPhysics.Common
{
    /// <summary>
    /// A polygon outline: a list of points in either winding.
    /// </summary>
    public class Vertices : List<Vector2>
    {
        public Vertices()
        {
        }

        public Vertices(IEnumerable<Vector2> vertices)
            : base(vertices)
        {
        }

        /// <summary>
        /// Area centroid of the polygon (the mean of the points when it has no area).
        /// </summary>
        public Vector2 GetCentroid()
        {
            float area = 0;
            Vector2 sum = Vector2.Zero, mean = Vector2.Zero;
            for (int i = 0; i < Count; i++)
            {
                Vector2 a = this[i], b = this[(i + 1) % Count];
                float cross = MathUtils.Cross(a, b);
                area += cross / 2;
                sum += (a + b) * cross / 6;
                mean += a / Count;
            }
            return Math.Abs(area) > 1e-9f ? sum / area : mean;
        }

        public void Translate(ref Vector2 vector)
        {
            for (int i = 0; i < Count; i++)
                this[i] += vector;
        }

        public void Scale(ref Vector2 value)
        {
            for (int i = 0; i < Count; i++)
                this[i] *= value;
        }
    }

    public static class PolygonTools
    {
        /// <summary>
        /// Rectangle with half extents hx, hy around center, turned by angle (radians).
        /// </summary>
        public static Vertices CreateRectangle(float hx, float hy, Vector2 center, float angle = 0)
        {
            Transform t = new Transform(center, angle);
            Vertices vertices = new Vertices();
            vertices.Add(MathUtils.Multiply(ref t, new Vector2(-hx, -hy)));
            vertices.Add(MathUtils.Multiply(ref t, new Vector2(hx, -hy)));
            vertices.Add(MathUtils.Multiply(ref t, new Vector2(hx, hy)));
            vertices.Add(MathUtils.Multiply(ref t, new Vector2(-hx, hy)));
            return vertices;
        }

        public static Vertices CreateCircle(float radius, int numberOfEdges)
        {
            return CreateEllipse(radius, radius, numberOfEdges);
        }

        public static Vertices CreateEllipse(float xRadius, float yRadius, int numberOfEdges)
        {
            Vertices vertices = new Vertices();
            for (int i = 0; i < numberOfEdges; i++)
            {
                double angle = 2 * Math.PI * i / numberOfEdges;
                vertices.Add(new Vector2(xRadius * (float)Math.Cos(angle), yRadius * (float)Math.Sin(angle)));
            }
            return vertices;
        }
    }

    /// <summary>
    /// Position and rotation of a body.
    /// </summary>
    public struct Transform
    {
        internal Vector2 Position;
        internal float Cos, Sin;

        internal Transform(Vector2 position, float angle)
        {
            Position = position;
            Cos = (float)Math.Cos(angle);
            Sin = (float)Math.Sin(angle);
        }
    }

    public static class MathUtils
    {
        /// <summary>
        /// Local point to world point.
        /// </summary>
        public static Vector2 Multiply(ref Transform t, Vector2 v)
        {
            return new Vector2(t.Position.X + t.Cos * v.X - t.Sin * v.Y, t.Position.Y + t.Sin * v.X + t.Cos * v.Y);
        }

        /// <summary>
        /// World point to local point.
        /// </summary>
        internal static Vector2 MultiplyT(ref Transform t, Vector2 v)
        {
            Vector2 d = v - t.Position;
            return new Vector2(t.Cos * d.X + t.Sin * d.Y, -t.Sin * d.X + t.Cos * d.Y);
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        /// <summary>
        /// Velocity of the point r (relative to the centre) of a body turning at w.
        /// </summary>
        internal static Vector2 Cross(float w, Vector2 r)
        {
            return new Vector2(-w * r.Y, w * r.X);
        }
    }

    /// <summary>
    /// Two values held inline.
    /// </summary>
    public struct FixedArray2<T>
    {
        internal T Value0, Value1;

        public T this[int index]
        {
            get
            {
                if (index == 0) return Value0;
                if (index == 1) return Value1;
                throw new IndexOutOfRangeException();
            }
            set
            {
                if (index == 0) Value0 = value;
                else if (index == 1) Value1 = value;
                else throw new IndexOutOfRangeException();
            }
        }
    }
}

namespace FarseerPhysics.Common.ConvexHull
{
    /// <summary>
    /// Convex hull by Andrew's monotone chain; the shapes collide as the hull of their vertices.
    /// </summary>
    internal static class MonotoneChain
    {
        /// <summary>
        /// Hull with positive signed area (counter-clockwise with y up), collinear points dropped.
        /// </summary>
        internal static Vector2[] GetHull(IList<Vector2> points)
        {
            Vector2[] p = new Vector2[points.Count];
            points.CopyTo(p, 0);
            Array.Sort(p, (a, b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));
            if (p.Length < 3)
                return p;

            Vector2[] hull = new Vector2[2 * p.Length];
            int k = 0;
            for (int i = 0; i < p.Length; i++)
            {
                while (k >= 2 && MathUtils.Cross(hull[k - 1] - hull[k - 2], p[i] - hull[k - 2]) <= 0)
                    k--;
                hull[k++] = p[i];
            }
            for (int i = p.Length - 2, lower = k + 1; i >= 0; i--)
            {
                while (k >= lower && MathUtils.Cross(hull[k - 1] - hull[k - 2], p[i] - hull[k - 2]) <= 0)
                    k--;
                hull[k++] = p[i];
            }
            Array.Resize(ref hull, Math.Max(k - 1, 0));
            return hull;
        }
    }
}

namespace FarseerPhysics.Common.Decomposition
{
    // Only makes the game's "using FarseerPhysics.Common.Decomposition;" lines resolve (nothing there is called).
    internal static class DecompositionPlaceholder
    {
    }
}

namespace FarseerPhysics.Common.PhysicsLogic
{
    // Only makes the game's "using FarseerPhysics.Common.PhysicsLogic;" line resolve (nothing there is called).
    internal static class PhysicsLogicPlaceholder
    {
    }
}
