/*
 * Builds a static Farseer rectangle body that acts as a floor and draws its texture stretched to
 * that body's width. The x, y, width and rotation properties must be set before initFloor, because
 * the body is created from them once; Draw needs initFloor to have run. Pixel sizes are converted
 * to meters through Global.ToMeter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

namespace MatchRemoveGame2NameSpace.Screens.GamePlayScreen
{
    public class Floor
    {
        #region field
        Body body;
        Texture2D texture;
        World world;
        #endregion

        #region properties
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float rotation { get; set; }
        #endregion

        #region methods
        public Floor() { }

        public void initFloor(World worldRef, Texture2D floorTexture)
        {
            world = worldRef;
            texture = floorTexture;

            // The body is as wide as width and as tall as the texture less 4 pixels, with density
            // 10, placed at (x, y).
            body = BodyFactory.CreateRectangle(
                    world,
                    Global.ToMeter(width),
                    Global.ToMeter((float)floorTexture.Height - 4),
                    10.0f,
                    Global.ToMeter(new Vector2(x, y))
                );

            body.Restitution = 0.1f;
            body.Friction = 0.2f;
            body.FixedRotation = true;
            body.IsStatic = true;
            body.Rotation = rotation;
            // UserData points back to this Floor so code holding the body can reach it.
            body.UserData = this;
            // Applies the pending body addition to the world now instead of waiting for the next
            // step.
            world.ProcessChanges();
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Vector2 position = Global.GetBodyDrawPosition(body);
            // Only the horizontal axis stretches: a width of 480 on a 120-pixel texture gives
            // scale (4, 1).
            Vector2 scale = new Vector2(width / (float)texture.Bounds.Width, 1);
            spriteBatch.Draw(
                texture,
                position,
                texture.Bounds,
                Color.White,
                body.Rotation,
                Global.GetTextureCentroid(texture),
                scale,
                SpriteEffects.None,
                0.8f
                );
        }
        #endregion
    }
}
