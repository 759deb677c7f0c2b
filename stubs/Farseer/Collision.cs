// Small stand-in for the Farseer Physics 3.x library, written for this project from the game's
// callers (no Farseer code). This file: shapes, contact manifolds and the narrow phase.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Common.ConvexHull;

namespace FarseerPhysics.Collision.Shapes
{
    public abstract class Shape
    {
        /// <summary>
        /// Only stores the value. Farseer's setter also recomputes the shape's mass data; here
        /// ComputeMass works it out afresh on every call instead.
        /// </summary>
        public float Density { get; set; }

        /// <summary>
        /// Mass, centre of mass (local) and rotational inertia about the local origin.
        /// </summary>
        internal abstract void ComputeMass(out float mass, out Vector2 center, out float inertia);

        internal abstract bool TestPoint(Vector2 localPoint);
    }

    /// <summary>
    /// Convex polygon in body coordinates. Its Vertices may be changed in place at any time:
    /// the shape that collides is rebuilt from them when they differ.
    /// </summary>
    public class PolygonShape : Shape
    {
        private Vector2[] hullSource = new Vector2[0];
        private Vector2[] hull = new Vector2[0];

        /// <summary>
        /// The vertex count is not checked, whereas Farseer 3.x asserts a count between 3 and its
        /// polygon vertex limit. Here a hull of fewer than three points never contains a point and
        /// never collides.
        /// </summary>
        public PolygonShape(Vertices vertices, float density)
        {
            Vertices = new Vertices(vertices);
            Density = density;
        }

        public Vertices Vertices { get; private set; }

        /// <summary>
        /// Convex hull of the current vertices, positive winding.
        /// </summary>
        internal Vector2[] Hull
        {
            // The vertices are compared on every read, so changes made in place take effect at the
            // next use. Farseer 3.x computes normals only when vertices are assigned.
            get
            {
                bool changed = hullSource.Length != Vertices.Count;
                for (int i = 0; !changed && i < hullSource.Length; i++)
                    changed = hullSource[i] != Vertices[i];
                if (changed)
                {
                    hullSource = Vertices.ToArray();
                    hull = MonotoneChain.GetHull(Vertices);
                }
                return hull;
            }
        }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            Vector2[] v = Hull;
            float area = 0, polar = 0;
            Vector2 sum = Vector2.Zero;
            for (int i = 0; i < v.Length; i++)
            {
                Vector2 a = v[i], b = v[(i + 1) % v.Length];
                float cross = MathUtils.Cross(a, b);
                area += cross / 2;
                sum += (a + b) * cross / 6;
                polar += cross * (Vector2.Dot(a, a) + Vector2.Dot(a, b) + Vector2.Dot(b, b)) / 12;
            }
            mass = Density * area;
            center = area > 0 ? sum / area : Vector2.Zero;
            inertia = Density * polar;
        }

        internal override bool TestPoint(Vector2 localPoint)
        {
            Vector2[] v = Hull;
            if (v.Length < 3)
                return false;
            for (int i = 0; i < v.Length; i++)
                if (MathUtils.Cross(v[(i + 1) % v.Length] - v[i], localPoint - v[i]) < 0)
                    return false;
            return true;
        }
    }

    public class CircleShape : Shape
    {
        internal float Radius;

        public CircleShape(float radius, float density)
        {
            Radius = radius;
            Density = density;
        }

        /// <summary>
        /// Centre in body coordinates.
        /// </summary>
        public Vector2 Position { get; set; }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            mass = Density * MathHelper.Pi * Radius * Radius;
            center = Position;
            inertia = mass * (0.5f * Radius * Radius + Position.LengthSquared());
        }

        internal override bool TestPoint(Vector2 localPoint)
        {
            return (localPoint - Position).LengthSquared() <= Radius * Radius;
        }
    }
}

namespace FarseerPhysics.Collision
{
    public struct ManifoldPoint
    {
        /// <summary>
        /// Contact point in the coordinates of the contact's first body (FixtureA.Body).
        /// </summary>
        public Vector2 LocalPoint;

        internal Vector2 WorldPoint;
        internal float Separation;        // negative: penetration depth
        internal int Id;                  // identifies the same point from step to step
        internal float NormalImpulse, TangentImpulse;
    }

    /// <summary>
    /// Where two fixtures touch: up to two points and the normal pointing from A to B.
    /// </summary>
    public struct Manifold
    {
        public FixedArray2<ManifoldPoint> Points;

        internal int PointCount;
        internal Vector2 Normal;

        internal void Add(Vector2 worldPoint, float separation, int id)
        {
            ManifoldPoint p = new ManifoldPoint();
            p.WorldPoint = worldPoint;
            p.Separation = separation;
            p.Id = id;
            Points[PointCount++] = p;
        }
    }

    /// <summary>
    /// A fixture's shape placed in the world for one step, with its bounding box (grown by the contact margin).
    /// </summary>
    internal sealed class WorldShape
    {
        internal bool IsCircle;
        internal Vector2 Center;
        internal float Radius;
        internal Vector2[] V = new Vector2[0], N = new Vector2[0];
        internal int Count;
        internal Vector2 Min, Max;

        internal void Update(Shape shape, ref Transform t)
        {
            CircleShape circle = shape as CircleShape;
            IsCircle = circle != null;
            if (IsCircle)
            {
                Center = MathUtils.Multiply(ref t, circle.Position);
                Radius = circle.Radius;
                Min = Center - new Vector2(Radius);
                Max = Center + new Vector2(Radius);
            }
            else
            {
                Vector2[] hull = ((PolygonShape)shape).Hull;
                Count = hull.Length;
                if (V.Length < Count)
                {
                    V = new Vector2[Count];
                    N = new Vector2[Count];
                }
                Min = new Vector2(float.MaxValue);
                Max = new Vector2(float.MinValue);
                for (int i = 0; i < Count; i++)
                {
                    V[i] = MathUtils.Multiply(ref t, hull[i]);
                    Min = Vector2.Min(Min, V[i]);
                    Max = Vector2.Max(Max, V[i]);
                }
                for (int i = 0; i < Count; i++)
                {
                    Vector2 edge = V[(i + 1) % Count] - V[i];
                    N[i] = Vector2.Normalize(new Vector2(edge.Y, -edge.X));
                }
            }
            Min -= new Vector2(Settings.ContactMargin);
            Max += new Vector2(Settings.ContactMargin);
        }

        internal bool Overlaps(WorldShape other)
        {
            return Min.X <= other.Max.X && other.Min.X <= Max.X && Min.Y <= other.Max.Y && other.Min.Y <= Max.Y;
        }
    }

    /// <summary>
    /// Contact points of two shapes: polygons by separating axes and clipping, circles by distance.
    /// </summary>
    internal static class Narrowphase
    {
        internal static void Collide(WorldShape a, WorldShape b, ref Manifold m)
        {
            m = new Manifold();
            if (a.IsCircle && b.IsCircle)
                Circles(a, b, ref m);
            else if (a.IsCircle)
                PolygonCircle(b, a, true, ref m);
            else if (b.IsCircle)
                PolygonCircle(a, b, false, ref m);
            else
                Polygons(a, b, ref m);
        }

        private static void Circles(WorldShape a, WorldShape b, ref Manifold m)
        {
            Vector2 d = b.Center - a.Center;
            float distance = d.Length();
            float separation = distance - a.Radius - b.Radius;
            if (separation > Settings.ContactMargin)
                return;
            m.Normal = distance > 1e-6f ? d / distance : Vector2.UnitY;
            m.Add(a.Center + m.Normal * (a.Radius + separation / 2), separation, 0);
        }

        private static void PolygonCircle(WorldShape polygon, WorldShape circle, bool circleIsA, ref Manifold m)
        {
            if (polygon.Count < 3)
                return;
            Vector2 c = circle.Center;
            int edge = 0;
            float best = float.MinValue;
            for (int i = 0; i < polygon.Count; i++)
            {
                float s = Vector2.Dot(polygon.N[i], c - polygon.V[i]);
                if (s > best)
                {
                    best = s;
                    edge = i;
                }
            }
            if (best > circle.Radius + Settings.ContactMargin)
                return;

            Vector2 v1 = polygon.V[edge], v2 = polygon.V[(edge + 1) % polygon.Count];
            Vector2 normal = polygon.N[edge], surface = c - normal * best;
            float separation = best - circle.Radius;
            if (best > 0)
            {
                // Outside: the centre may lie beyond one end of the nearest face.
                Vector2 corner = v1;
                bool atCorner = Vector2.Dot(c - v1, v2 - v1) <= 0;
                if (!atCorner && Vector2.Dot(c - v2, v1 - v2) <= 0)
                {
                    corner = v2;
                    atCorner = true;
                }
                if (atCorner)
                {
                    float distance = Vector2.Distance(c, corner);
                    if (distance > circle.Radius + Settings.ContactMargin)
                        return;
                    if (distance > 1e-6f)
                        normal = (c - corner) / distance;
                    surface = corner;
                    separation = distance - circle.Radius;
                }
            }
            m.Normal = circleIsA ? -normal : normal;
            m.Add(surface + normal * (separation / 2), separation, 0);
        }

        /// <summary>
        /// Largest separation of b from one of a's faces, and that face.
        /// </summary>
        private static float MaxSeparation(WorldShape a, WorldShape b, out int edge)
        {
            edge = 0;
            float best = float.MinValue;
            for (int i = 0; i < a.Count; i++)
            {
                float deepest = float.MaxValue;
                for (int j = 0; j < b.Count; j++)
                    deepest = Math.Min(deepest, Vector2.Dot(a.N[i], b.V[j] - a.V[i]));
                if (deepest > best)
                {
                    best = deepest;
                    edge = i;
                }
            }
            return best;
        }

        private static void Polygons(WorldShape a, WorldShape b, ref Manifold m)
        {
            if (a.Count < 3 || b.Count < 3)
                return;
            int edgeA, edgeB;
            float separationA = MaxSeparation(a, b, out edgeA);
            if (separationA > Settings.ContactMargin)
                return;
            float separationB = MaxSeparation(b, a, out edgeB);
            if (separationB > Settings.ContactMargin)
                return;

            // The face of least penetration is the reference; prefer A when nearly equal so the choice stays put.
            bool flip = separationB > separationA + 0.1f * Settings.LinearSlop;
            WorldShape reference = flip ? b : a, incident = flip ? a : b;
            int edge = flip ? edgeB : edgeA;
            Vector2 normal = reference.N[edge];
            Vector2 v1 = reference.V[edge], v2 = reference.V[(edge + 1) % reference.Count];

            // Incident face: the one of the other polygon facing most against the reference normal.
            int incidentEdge = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < incident.Count; i++)
            {
                float dot = Vector2.Dot(normal, incident.N[i]);
                if (dot < minDot)
                {
                    minDot = dot;
                    incidentEdge = i;
                }
            }
            Vector2 p1 = incident.V[incidentEdge], p2 = incident.V[(incidentEdge + 1) % incident.Count];

            // Keep the part of the incident face that lies beside the reference face.
            Vector2 tangent = Vector2.Normalize(v2 - v1);
            if (!Clip(ref p1, ref p2, tangent, Vector2.Dot(tangent, v1)) ||
                !Clip(ref p1, ref p2, -tangent, -Vector2.Dot(tangent, v2)))
                return;

            m.Normal = flip ? -normal : normal;
            Vector2[] clipped = { p1, p2 };
            for (int k = 0; k < 2; k++)
            {
                float separation = Vector2.Dot(normal, clipped[k] - v1);
                if (separation <= Settings.ContactMargin)
                {
                    int id = (flip ? 1 : 0) | edge << 1 | incidentEdge << 9 | k << 17;
                    m.Add(clipped[k] - normal * (separation / 2), separation, id);
                }
            }
        }

        /// <summary>
        /// Cuts the segment p1-p2 to the side where Dot(direction, p) >= offset.
        /// </summary>
        private static bool Clip(ref Vector2 p1, ref Vector2 p2, Vector2 direction, float offset)
        {
            float d1 = Vector2.Dot(direction, p1) - offset, d2 = Vector2.Dot(direction, p2) - offset;
            if (d1 < 0 && d2 < 0)
                return false;
            if (d1 < 0 || d2 < 0)
            {
                Vector2 cut = p1 + (p2 - p1) * (d1 / (d1 - d2));
                if (d1 < 0)
                    p1 = cut;
                else
                    p2 = cut;
            }
            return true;
        }
    }
}
