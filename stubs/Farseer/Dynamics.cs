// Small stand-in for the Farseer Physics 3.x library, written for this project from the game's
// callers (no Farseer code). This file: world, bodies, fixtures and the body factory.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Has only Static and Dynamic, whereas Farseer's BodyType also has Kinematic.
    /// </summary>
    public enum BodyType
    {
        Static,
        Dynamic,
    }

    /// <summary>
    /// Called when two fixtures start to touch, with the handler's own fixture first;
    /// returning false lets them pass through each other for as long as they touch.
    /// </summary>
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public class Fixture
    {
        private static int nextId;

        internal readonly int Id = nextId++;               // creation order; the older fixture is a contact's FixtureA
        internal readonly WorldShape Proxy = new WorldShape();
        internal bool IsSensor;

        internal Fixture(Body body, Shape shape)
        {
            Body = body;
            Shape = shape;
            Friction = 0.2f;
        }

        public Body Body { get; private set; }
        public Shape Shape { get; private set; }
        public float Friction { get; set; }
        public float Restitution { get; set; }

        /// <summary>
        /// Whether a world point lies inside the shape.
        /// </summary>
        public bool TestPoint(ref Vector2 point)
        {
            Transform t;
            Body.GetTransform(out t);
            return Shape.TestPoint(MathUtils.MultiplyT(ref t, point));
        }
    }

    public class Body
    {
        private BodyType bodyType = BodyType.Static;
        private bool awake = true, enabled = true, fixedRotation;
        private float invMass, invI;
        private Vector2 localCenter;                        // centre of mass in body coordinates

        internal readonly World World;
        internal readonly List<Contact> Contacts = new List<Contact>();
        internal bool InWorld;
        internal Vector2 Origin, Center, Center0, V;        // Center0/Angle0: at the start of the sub-step
        internal float Angle, Angle0, W, SleepTime;
        internal float Thickness, Reach;                    // thinnest fixture, farthest point from the centre
        internal Vector2 Min, Max;                          // bounding box of all fixtures
        internal int IslandMark;

        internal Body(World world, Vector2 position, object userData)
        {
            World = world;
            UserData = userData;
            FixtureList = new List<Fixture>();
            SetTransform(position, 0);
            world.AddBody(this);
        }

        public event OnCollisionEventHandler OnCollision;

        public object UserData { get; set; }
        public List<Fixture> FixtureList { get; private set; }
        /// <summary>
        /// Only stored: nothing in this stub reads it, whereas Farseer gives a bullet body
        /// continuous collision against other dynamic bodies.
        /// </summary>
        public bool IsBullet { get; set; }
        public bool IgnoreGravity { get; set; }

        /// <summary>
        /// Origin of the body's coordinates in the world (not necessarily the centre of mass).
        /// </summary>
        public Vector2 Position
        {
            get { return Origin; }
            set { SetTransform(value, Angle); }
        }

        public float Rotation
        {
            get { return Angle; }
            set { SetTransform(Origin, value); }
        }

        /// <summary>
        /// Velocity of the centre of mass.
        /// </summary>
        public Vector2 LinearVelocity
        {
            get { return V; }
            set
            {
                if (bodyType == BodyType.Static)
                    return;
                V = value;
                if (value != Vector2.Zero)
                    Awake = true;
            }
        }

        public float AngularVelocity
        {
            get { return W; }
            set
            {
                if (bodyType == BodyType.Static)
                    return;
                W = value;
                if (value != 0)
                    Awake = true;
            }
        }

        public bool Awake
        {
            get { return awake; }
            set
            {
                if (value)
                {
                    if (!awake)
                        SleepTime = 0;
                    awake = true;
                }
                else
                {
                    awake = false;
                    SleepTime = 0;
                    V = Vector2.Zero;
                    W = 0;
                }
            }
        }

        public bool FixedRotation
        {
            get { return fixedRotation; }
            set
            {
                fixedRotation = value;
                if (value)
                    W = 0;
                ResetMassData();
            }
        }

        /// <summary>
        /// Changing the type recomputes the mass and wakes the body.
        /// </summary>
        public BodyType BodyType
        {
            get { return bodyType; }
            set
            {
                if (bodyType == value)
                    return;
                bodyType = value;
                if (value == BodyType.Static)
                {
                    V = Vector2.Zero;
                    W = 0;
                }
                ResetMassData();
                Awake = true;
            }
        }

        public bool IsStatic
        {
            get { return bodyType == BodyType.Static; }
            set { BodyType = value ? BodyType.Static : BodyType.Dynamic; }
        }

        /// <summary>
        /// A disabled body neither moves nor touches anything.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                if (!value)
                    World.DestroyContacts(this);
            }
        }

        // Set for all fixtures of the body.
        public bool IsSensor
        {
            set { foreach (Fixture fixture in FixtureList) fixture.IsSensor = value; }
        }

        public float Restitution
        {
            set { foreach (Fixture fixture in FixtureList) fixture.Restitution = value; }
        }

        public float Friction
        {
            set { foreach (Fixture fixture in FixtureList) fixture.Friction = value; }
        }

        /// <summary>
        /// Contacts of the body (fixtures whose bounding boxes overlap), oldest first.
        /// </summary>
        public ContactEdge ContactList
        {
            // A new chain of edges is built on each read, so edges are not kept between reads as
            // Farseer's are. Each edge carries only Contact and Next, without Farseer's Other and
            // Prev.
            get
            {
                ContactEdge head = null;
                for (int i = Contacts.Count - 1; i >= 0; i--)
                    head = new ContactEdge { Contact = Contacts[i], Next = head };
                return head;
            }
        }

        internal bool IsMoving
        {
            get { return enabled && awake && InWorld && bodyType == BodyType.Dynamic; }
        }

        public Fixture CreateFixture(Shape shape)
        {
            Fixture fixture = new Fixture(this, shape);
            FixtureList.Add(fixture);
            ResetMassData();
            return fixture;
        }

        public void SetTransform(Vector2 position, float rotation)
        {
            Origin = position;
            Angle = rotation;
            Transform t = new Transform(Origin, Angle);
            Center = MathUtils.Multiply(ref t, localCenter);
        }

        public void GetTransform(out Transform transform)
        {
            transform = new Transform(Origin, Angle);
        }

        public Vector2 GetLinearVelocityFromLocalPoint(Vector2 localPoint)
        {
            Transform t;
            GetTransform(out t);
            return V + MathUtils.Cross(W, MathUtils.Multiply(ref t, localPoint) - Center);
        }

        public void ResetDynamics()
        {
            V = Vector2.Zero;
            W = 0;
        }

        /// <summary>
        /// Mass and rotational inertia from the fixtures' areas and densities (a dynamic body without
        /// any gets mass 1 and does not turn); static bodies have none.
        /// </summary>
        public void ResetMassData()
        {
            float mass = 0, inertia = 0;
            Vector2 weighted = Vector2.Zero;
            foreach (Fixture fixture in FixtureList)
            {
                float m, i;
                Vector2 c;
                fixture.Shape.ComputeMass(out m, out c, out i);
                mass += m;
                weighted += m * c;
                inertia += i;
            }
            invMass = 0;
            invI = 0;
            localCenter = Vector2.Zero;
            if (bodyType == BodyType.Dynamic)
            {
                if (mass > 0)
                {
                    localCenter = weighted / mass;
                    inertia -= mass * localCenter.LengthSquared();
                }
                invMass = mass > 0 ? 1 / mass : 1;
                invI = inertia > 0 && !fixedRotation ? 1 / inertia : 0;
            }
            SetTransform(Origin, Angle);
            MeasureExtent();
        }

        private void MeasureExtent()
        {
            Thickness = float.MaxValue;
            Reach = 0;
            foreach (Fixture fixture in FixtureList)
            {
                CircleShape circle = fixture.Shape as CircleShape;
                if (circle != null)
                {
                    Thickness = Math.Min(Thickness, 2 * circle.Radius);
                    Reach = Math.Max(Reach, (circle.Position - localCenter).Length() + circle.Radius);
                    continue;
                }
                Vector2[] v = ((PolygonShape)fixture.Shape).Hull;
                for (int i = 0; i < v.Length; i++)
                {
                    Reach = Math.Max(Reach, (v[i] - localCenter).Length());
                    Vector2 edge = v[(i + 1) % v.Length] - v[i];
                    float width = 0;
                    foreach (Vector2 p in v)
                        width = Math.Max(width, Math.Abs(MathUtils.Cross(edge, p - v[i])) / Math.Max(edge.Length(), 1e-6f));
                    Thickness = Math.Min(Thickness, width);
                }
            }
        }

        internal void GetSolverMass(out float inverseMass, out float inverseInertia)
        {
            bool moving = IsMoving;
            inverseMass = moving ? invMass : 0;
            inverseInertia = moving ? invI : 0;
        }

        /// <summary>
        /// Places the fixtures' shapes in the world.
        /// </summary>
        internal void UpdateProxies()
        {
            Transform t;
            GetTransform(out t);
            Min = new Vector2(float.MaxValue);
            Max = new Vector2(float.MinValue);
            foreach (Fixture fixture in FixtureList)
            {
                fixture.Proxy.Update(fixture.Shape, ref t);
                Min = Vector2.Min(Min, fixture.Proxy.Min);
                Max = Vector2.Max(Max, fixture.Proxy.Max);
            }
        }

        /// <summary>
        /// Moves the origin after the centre of mass has been moved.
        /// </summary>
        internal void SyncOrigin()
        {
            Transform t = new Transform(Vector2.Zero, Angle);
            Origin = Center - MathUtils.Multiply(ref t, localCenter);
        }

        /// <summary>
        /// Asks every handler of OnCollision; the touch counts only if all accept it.
        /// </summary>
        internal bool RaiseCollision(Fixture own, Fixture other, Contact contact)
        {
            bool accepted = true;
            if (OnCollision != null)
                foreach (OnCollisionEventHandler handler in OnCollision.GetInvocationList())
                    accepted &= handler(own, other, contact);
            return accepted;
        }
    }

    public class World
    {
        /// <summary>
        /// This is internal here, so the game cannot read or change gravity after construction,
        /// whereas Farseer's World exposes Gravity publicly.
        /// </summary>
        internal Vector2 Gravity;
        internal readonly List<Body> Bodies = new List<Body>();
        private readonly List<Body> removals = new List<Body>();
        private readonly List<Contact> contacts = new List<Contact>();
        private readonly Dictionary<long, Contact> contactByPair = new Dictionary<long, Contact>();
        private readonly List<Contact> solving = new List<Contact>();
        private readonly Stack<Body> stack = new Stack<Body>();
        private readonly List<Body> island = new List<Body>();
        private bool stepping;
        private float lastSubStep;
        private int islandMark;

        public World(Vector2 gravity)
        {
            Gravity = gravity;
        }

        /// <summary>
        /// The body leaves the world at the next ProcessChanges (or Step).
        /// </summary>
        public void RemoveBody(Body body)
        {
            if (!removals.Contains(body))
                removals.Add(body);
        }

        public void ProcessChanges()
        {
            if (stepping)
                return;
            foreach (Body body in removals)
            {
                if (!body.InWorld)
                    continue;
                DestroyContacts(body);
                Bodies.Remove(body);
                body.InWorld = false;
            }
            removals.Clear();
        }

        /// <summary>
        /// Advances the world by dt seconds, in sub-steps short enough that fast bodies do not pass
        /// through thin ones.
        /// </summary>
        public void Step(float dt)
        {
            ProcessChanges();
            if (dt <= 0)
                return;

            // Farseer solves once per call and relies on continuous collision for fast bodies, but
            // this stub splits dt into sub-steps instead. It makes at least one per sixtieth of a
            // second, more for fast or thin moving bodies, and at most Settings.MaxSubSteps. For
            // example, dt = 1/30 gives ceiling(2 - 0.01) = 2 before the speed check.
            int subSteps = Math.Max(1, (int)Math.Ceiling(dt * 60 - 0.01f));
            foreach (Body body in Bodies)
            {
                // Farseer recomputes mass only when fixtures or the body type change, but this
                // recomputes it on every Step for each enabled dynamic body.
                if (body.BodyType == BodyType.Dynamic && body.Enabled)
                    body.ResetMassData();
                if (!body.IsMoving)
                    continue;
                float travel = (body.V.Length() + Math.Abs(body.W) * body.Reach) * dt;
                float allowed = Settings.MaxSubStepMove * Math.Max(body.Thickness, 0.02f);
                subSteps = Math.Max(subSteps, (int)Math.Ceiling(travel / allowed));
            }
            subSteps = Math.Min(subSteps, Settings.MaxSubSteps);

            stepping = true;
            try
            {
                for (int i = 0; i < subSteps; i++)
                    SubStep(dt / subSteps);
            }
            finally
            {
                stepping = false;
            }
            ProcessChanges();
        }

        private void SubStep(float dt)
        {
            foreach (Body body in Bodies)
            {
                if (body.Enabled)
                    body.UpdateProxies();
                body.Center0 = body.Center;
                body.Angle0 = body.Angle;
            }
            UpdateContacts();
            WakeTouchedBodies();

            foreach (Body body in Bodies)
                if (body.IsMoving && !body.IgnoreGravity)
                    body.V += Gravity * dt;

            solving.Clear();
            foreach (Contact contact in contacts)
                if (contact.IsTouching && contact.Enabled && !contact.IsSensor &&
                    (contact.FixtureA.Body.IsMoving || contact.FixtureB.Body.IsMoving))
                    solving.Add(contact);

            float dtRatio = lastSubStep > 0 ? dt / lastSubStep : 1;
            lastSubStep = dt;
            foreach (Contact contact in solving)
                contact.PrepareSolve(dt, dtRatio);
            foreach (Contact contact in solving)
                contact.WarmStart();
            for (int i = 0; i < Settings.VelocityIterations; i++)
                foreach (Contact contact in solving)
                    contact.SolveVelocity();

            foreach (Body body in Bodies)
            {
                if (!body.IsMoving)
                    continue;
                // Limit the motion of one sub-step so that nothing explodes.
                if (body.V.Length() * dt > 2)
                    body.V *= 2 / (body.V.Length() * dt);
                if (Math.Abs(body.W) * dt > MathHelper.PiOver2)
                    body.W *= MathHelper.PiOver2 / (Math.Abs(body.W) * dt);
                body.Center += body.V * dt;
                body.Angle += body.W * dt;
            }
            for (int i = 0; i < Settings.PositionIterations; i++)
                foreach (Contact contact in solving)
                    contact.SolvePosition();
            foreach (Body body in Bodies)
                if (body.IsMoving)
                    body.SyncOrigin();

            UpdateSleep(dt);
        }

        /// <summary>
        /// Drops contacts whose fixtures drifted apart, makes contacts for newly overlapping fixtures,
        /// and recomputes the manifolds of those that involve a moving body.
        /// </summary>
        private void UpdateContacts()
        {
            for (int i = contacts.Count - 1; i >= 0; i--)
            {
                Contact contact = contacts[i];
                Body a = contact.FixtureA.Body, b = contact.FixtureB.Body;
                if (!CanTouch(a, b))
                    DestroyContact(contact);
                else if ((a.IsMoving || b.IsMoving) && !contact.FixtureA.Proxy.Overlaps(contact.FixtureB.Proxy))
                    DestroyContact(contact);
            }

            // Candidate pairs come from testing every pair of bodies' bounding boxes, where
            // Farseer uses a dynamic-tree broadphase, so the cost here grows with the square of
            // the body count.
            for (int i = 0; i < Bodies.Count; i++)
            {
                Body a = Bodies[i];
                for (int j = i + 1; j < Bodies.Count; j++)
                {
                    Body b = Bodies[j];
                    if (!(a.IsMoving || b.IsMoving) || !CanTouch(a, b) ||
                        a.Min.X > b.Max.X || b.Min.X > a.Max.X || a.Min.Y > b.Max.Y || b.Min.Y > a.Max.Y)
                        continue;
                    foreach (Fixture fa in a.FixtureList)
                        foreach (Fixture fb in b.FixtureList)
                            if (fa.Proxy.Overlaps(fb.Proxy))
                                FindOrCreateContact(fa, fb);
                }
            }

            // Handlers run from here and may change the world: walk a copy.
            foreach (Contact contact in contacts.ToArray())
                if (!contact.Destroyed && (contact.FixtureA.Body.IsMoving || contact.FixtureB.Body.IsMoving))
                    contact.Update();
        }

        private static bool CanTouch(Body a, Body b)
        {
            return a != b && a.InWorld && b.InWorld && a.Enabled && b.Enabled &&
                (a.BodyType == BodyType.Dynamic || b.BodyType == BodyType.Dynamic);
        }

        private static long PairKey(Fixture a, Fixture b)
        {
            return (long)Math.Min(a.Id, b.Id) << 32 | (uint)Math.Max(a.Id, b.Id);
        }

        private void FindOrCreateContact(Fixture a, Fixture b)
        {
            long key = PairKey(a, b);
            if (contactByPair.ContainsKey(key))
                return;
            Contact contact = a.Id < b.Id ? new Contact(a, b) : new Contact(b, a);
            contactByPair.Add(key, contact);
            contacts.Add(contact);
            a.Body.Contacts.Add(contact);
            b.Body.Contacts.Add(contact);
        }

        private void DestroyContact(Contact contact)
        {
            contact.Destroyed = true;
            contacts.Remove(contact);
            contactByPair.Remove(PairKey(contact.FixtureA, contact.FixtureB));
            contact.FixtureA.Body.Contacts.Remove(contact);
            contact.FixtureB.Body.Contacts.Remove(contact);
        }

        internal void DestroyContacts(Body body)
        {
            foreach (Contact contact in body.Contacts.ToArray())
                DestroyContact(contact);
        }

        private static bool Pushes(Contact contact)
        {
            return contact.IsTouching && contact.Enabled && !contact.IsSensor;
        }

        /// <summary>
        /// A moving body wakes every sleeping body it touches, and those wake the ones they touch.
        /// </summary>
        private void WakeTouchedBodies()
        {
            foreach (Body body in Bodies)
                if (body.IsMoving)
                    stack.Push(body);
            while (stack.Count > 0)
            {
                Body body = stack.Pop();
                foreach (Contact contact in body.Contacts)
                {
                    Body other = contact.Other(body);
                    if (Pushes(contact) && !other.Awake && other.Enabled && other.BodyType == BodyType.Dynamic)
                    {
                        other.Awake = true;
                        stack.Push(other);
                    }
                }
            }
        }

        /// <summary>
        /// Bodies that touch each other fall asleep together, once all of them have been still long enough.
        /// </summary>
        private void UpdateSleep(float dt)
        {
            foreach (Body body in Bodies)
            {
                if (!body.IsMoving)
                    continue;
                if (body.V.LengthSquared() > Settings.LinearSleepTolerance * Settings.LinearSleepTolerance ||
                    body.W * body.W > Settings.AngularSleepTolerance * Settings.AngularSleepTolerance)
                    body.SleepTime = 0;
                else
                    body.SleepTime += dt;
            }

            islandMark++;
            foreach (Body seed in Bodies)
            {
                if (!seed.IsMoving || seed.IslandMark == islandMark)
                    continue;
                island.Clear();
                float stillFor = float.MaxValue;
                seed.IslandMark = islandMark;
                stack.Push(seed);
                while (stack.Count > 0)
                {
                    Body body = stack.Pop();
                    island.Add(body);
                    stillFor = Math.Min(stillFor, body.SleepTime);
                    foreach (Contact contact in body.Contacts)
                    {
                        Body other = contact.Other(body);
                        if (Pushes(contact) && other.IsMoving && other.IslandMark != islandMark)
                        {
                            other.IslandMark = islandMark;
                            stack.Push(other);
                        }
                    }
                }
                if (stillFor >= Settings.TimeToSleep)
                    foreach (Body body in island)
                        body.Awake = false;
            }
        }

        internal void AddBody(Body body)
        {
            Bodies.Add(body);
            body.InWorld = true;
        }
    }
}

namespace FarseerPhysics.Dynamics.Joints
{
    // Only makes the game's "using FarseerPhysics.Dynamics.Joints;" lines resolve (no joints are used).
    internal static class JointsPlaceholder
    {
    }
}

namespace FarseerPhysics.Controllers
{
    // Only makes the game's "using FarseerPhysics.Controllers;" line resolve (no controllers are used).
    internal static class ControllersPlaceholder
    {
    }
}

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        public static Body CreateBody(World world, object userData = null)
        {
            return new Body(world, Vector2.Zero, userData);
        }

        public static Body CreateBody(World world, Vector2 position, object userData = null)
        {
            return new Body(world, position, userData);
        }

        /// <summary>
        /// Static body with one width x height rectangle centred on its origin.
        /// </summary>
        public static Body CreateRectangle(World world, float width, float height, float density, Vector2 position = default(Vector2))
        {
            Body body = CreateBody(world, position);
            body.CreateFixture(new PolygonShape(PolygonTools.CreateRectangle(width / 2, height / 2, Vector2.Zero), density));
            return body;
        }

        /// <summary>
        /// Static body with one circle centred on its origin.
        /// </summary>
        public static Body CreateCircle(World world, float radius, float density, Vector2 position = default(Vector2), object userData = null)
        {
            Body body = CreateBody(world, position, userData);
            body.CreateFixture(new CircleShape(radius, density));
            return body;
        }
    }
}
