/*
 * Keeps one static Farseer platform, a 960x52 box, and draws its texture at the body's position.
 * Initialize stores the world and texture, then builds the body through Reset. Reset can be called
 * again to move the platform, replacing the old body. After Remove, IsRemoved is true and Awake
 * and Draw do nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
namespace MatchRemoveGame2NameSpace.Screens.SplashScreen
{
    public class Bottom
    {
        Body body;
        World world;
        Texture2D imageTexture;

        float x { get; set; }
        float y { get; set; }
        float rotation { get; set; }
		
    	public Bottom()
        {
        }

        public void Initialize(Game game, World worldRef, Texture2D imageTexture, float x, float y, float rotation)
        {
            world = worldRef;
            // Clearing body first stops Reset from removing a body from the world.
            body = null;
            this.imageTexture = imageTexture;
            Reset(x, y, rotation);
        }

        public void Reset(float x, float y, float rotation)
        {
            if (body != null)
            {
                world.RemoveBody(body);
                world.ProcessChanges();
            }
            // The body is built at the origin and moved by SetTransform afterwards; its density is
            // 0.
            body = BodyFactory.CreateBody(world, this);

            float objectWidth = 960;
            float objectHeight = 52;
            Vector2 centerPosition = new Vector2(0, 0);
            float objectDensity = 0;
            Vertices vertices;

            vertices = PolygonTools.CreateRectangle(Global.ToMeter(objectWidth) / 2, Global.ToMeter(objectHeight) / 2, Global.ToMeter(centerPosition), 0);
            PolygonShape shape = new PolygonShape(vertices, objectDensity);
            Fixture fixture = body.CreateFixture(shape);
            fixture.Restitution = 0.3f;
            fixture.Friction = 0.15f;

            // Starts asleep; Awake wakes it if the body still exists.
            body.Awake = false;
            body.ResetMassData();

            // x and y are pixels converted to meters; rotation is passed to Farseer unchanged.
            body.SetTransform(Global.ToMeter(new Vector2(x, y)), rotation);
            body.BodyType = BodyType.Static;
            body.IsStatic = true;
            world.ProcessChanges();
        }

        public void Remove()
        {
            if (body != null)
            {
                world.RemoveBody(body);
                world.ProcessChanges();
            }
            body = null;
        }

        public bool IsRemoved()
        {
            if (body == null)
                return true;
            return false;
        }

        public void Awake()
        {
            if (!IsRemoved())
                body.Awake = true;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (body != null)
                spriteBatch.Draw(imageTexture, Global.GetBodyDrawPosition(body), imageTexture.Bounds, Color.White, body.Rotation, new Vector2(240, 114), 1f, SpriteEffects.None, 0.8f);
        }
    }
}
