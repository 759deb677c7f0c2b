// Small stand-in for the Farseer Physics 3.x library, written for this project from the game's
// callers (no Farseer code). This file: contacts and their sequential-impulse solver.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// Two fixtures whose bounding boxes overlap; they touch while the manifold has points.
    /// </summary>
    public class Contact
    {
        private Manifold manifold;
        private float friction, restitution;
        private Vector2 tangent;
        private readonly Vector2[] rA = new Vector2[2], rB = new Vector2[2];
        private readonly float[] normalMass = new float[2], tangentMass = new float[2], target = new float[2];
        private Body bodyA, bodyB;
        private float imA, iiA, imB, iiB;

        internal bool IsTouching;
        internal bool Enabled = true;     // false while a collision handler refused this touch
        internal bool Destroyed;

        internal Contact(Fixture fixtureA, Fixture fixtureB)
        {
            FixtureA = fixtureA;
            FixtureB = fixtureB;
        }

        public Fixture FixtureA { get; private set; }
        public Fixture FixtureB { get; private set; }

        public void GetManifold(out Manifold manifold)
        {
            manifold = this.manifold;
        }

        internal bool IsSensor
        {
            get { return FixtureA.IsSensor || FixtureB.IsSensor; }
        }

        internal Body Other(Body body)
        {
            return FixtureA.Body == body ? FixtureB.Body : FixtureA.Body;
        }

        /// <summary>
        /// Recomputes the manifold; when the fixtures start to touch, both bodies' handlers decide
        /// (own fixture first) whether the touch is solved.
        /// </summary>
        internal void Update()
        {
            Manifold old = manifold;
            Narrowphase.Collide(FixtureA.Proxy, FixtureB.Proxy, ref manifold);
            Transform t;
            FixtureA.Body.GetTransform(out t);
            for (int i = 0; i < manifold.PointCount; i++)
            {
                ManifoldPoint p = manifold.Points[i];
                p.LocalPoint = MathUtils.MultiplyT(ref t, p.WorldPoint);
                for (int j = 0; j < old.PointCount; j++)
                {
                    if (old.Points[j].Id == p.Id && Vector2.Dot(old.Normal, manifold.Normal) > 0.95f)
                    {
                        p.NormalImpulse = old.Points[j].NormalImpulse;
                        p.TangentImpulse = old.Points[j].TangentImpulse;
                    }
                }
                manifold.Points[i] = p;
            }

            bool wasTouching = IsTouching;
            IsTouching = manifold.PointCount > 0;
            if (IsTouching && !wasTouching)
            {
                bool acceptedByA = FixtureA.Body.RaiseCollision(FixtureA, FixtureB, this);
                bool acceptedByB = FixtureB.Body.RaiseCollision(FixtureB, FixtureA, this);
                Enabled = acceptedByA && acceptedByB;
            }
            else if (!IsTouching)
            {
                Enabled = true;
            }
        }

        /// <summary>
        /// Sets up the velocity constraints; last step's impulses are scaled by dtRatio.
        /// </summary>
        internal void PrepareSolve(float dt, float dtRatio)
        {
            bodyA = FixtureA.Body;
            bodyB = FixtureB.Body;
            bodyA.GetSolverMass(out imA, out iiA);
            bodyB.GetSolverMass(out imB, out iiB);
            friction = (float)Math.Sqrt(FixtureA.Friction * FixtureB.Friction);
            restitution = Math.Max(FixtureA.Restitution, FixtureB.Restitution);
            Vector2 n = manifold.Normal;
            tangent = new Vector2(n.Y, -n.X);

            for (int i = 0; i < manifold.PointCount; i++)
            {
                ManifoldPoint p = manifold.Points[i];
                rA[i] = p.WorldPoint - bodyA.Center;
                rB[i] = p.WorldPoint - bodyB.Center;
                normalMass[i] = InverseOf(EffectiveMass(i, n));
                tangentMass[i] = InverseOf(EffectiveMass(i, tangent));

                // Approach no faster than closes the gap; bounce off hard impacts (only where the point
                // did not already push last step, so that jammed shapes gain no energy).
                float vn = Vector2.Dot(RelativeVelocity(i), n);
                target[i] = p.Separation > 0 ? -p.Separation / dt : 0;
                if (vn < -Settings.VelocityThreshold && p.NormalImpulse == 0)
                    target[i] = Math.Max(target[i], -restitution * vn);

                p.NormalImpulse *= dtRatio;
                p.TangentImpulse *= dtRatio;
                manifold.Points[i] = p;
            }
        }

        /// <summary>
        /// Applies last step's impulses again (after every contact has been prepared).
        /// </summary>
        internal void WarmStart()
        {
            for (int i = 0; i < manifold.PointCount; i++)
                ApplyImpulse(i, manifold.Normal * manifold.Points[i].NormalImpulse + tangent * manifold.Points[i].TangentImpulse);
        }

        internal void SolveVelocity()
        {
            Vector2 n = manifold.Normal;
            for (int i = 0; i < manifold.PointCount; i++)
            {
                ManifoldPoint p = manifold.Points[i];

                float maxFriction = friction * p.NormalImpulse;
                float vt = Vector2.Dot(RelativeVelocity(i), tangent);
                float newTangent = MathHelper.Clamp(p.TangentImpulse - tangentMass[i] * vt, -maxFriction, maxFriction);
                ApplyImpulse(i, tangent * (newTangent - p.TangentImpulse));
                p.TangentImpulse = newTangent;

                float vn = Vector2.Dot(RelativeVelocity(i), n);
                float newNormal = Math.Max(p.NormalImpulse - normalMass[i] * (vn - target[i]), 0);
                ApplyImpulse(i, n * (newNormal - p.NormalImpulse));
                p.NormalImpulse = newNormal;

                manifold.Points[i] = p;
            }
        }

        /// <summary>
        /// Pushes overlapping bodies apart, with the separation followed linearly from the step's start.
        /// </summary>
        internal void SolvePosition()
        {
            Vector2 n = manifold.Normal;
            for (int i = 0; i < manifold.PointCount; i++)
            {
                Vector2 moveA = bodyA.Center - bodyA.Center0 + MathUtils.Cross(bodyA.Angle - bodyA.Angle0, rA[i]);
                Vector2 moveB = bodyB.Center - bodyB.Center0 + MathUtils.Cross(bodyB.Angle - bodyB.Angle0, rB[i]);
                float separation = manifold.Points[i].Separation + Vector2.Dot(n, moveB - moveA);
                float correction = MathHelper.Clamp(Settings.Baumgarte * (separation + Settings.LinearSlop), -Settings.MaxCorrection, 0);
                if (correction == 0)
                    continue;
                Vector2 push = n * (-correction * normalMass[i]);
                bodyA.Center -= imA * push;
                bodyA.Angle -= iiA * MathUtils.Cross(rA[i], push);
                bodyB.Center += imB * push;
                bodyB.Angle += iiB * MathUtils.Cross(rB[i], push);
            }
        }

        private float EffectiveMass(int i, Vector2 direction)
        {
            float ra = MathUtils.Cross(rA[i], direction), rb = MathUtils.Cross(rB[i], direction);
            return imA + imB + iiA * ra * ra + iiB * rb * rb;
        }

        private static float InverseOf(float k)
        {
            return k > 0 ? 1 / k : 0;
        }

        private Vector2 RelativeVelocity(int i)
        {
            return bodyB.V + MathUtils.Cross(bodyB.W, rB[i]) - bodyA.V - MathUtils.Cross(bodyA.W, rA[i]);
        }

        private void ApplyImpulse(int i, Vector2 impulse)
        {
            bodyA.V -= imA * impulse;
            bodyA.W -= iiA * MathUtils.Cross(rA[i], impulse);
            bodyB.V += imB * impulse;
            bodyB.W += iiB * MathUtils.Cross(rB[i], impulse);
        }
    }

    /// <summary>
    /// One link of a body's contact list.
    /// </summary>
    public class ContactEdge
    {
        public Contact Contact { get; internal set; }
        public ContactEdge Next { get; internal set; }
    }
}
