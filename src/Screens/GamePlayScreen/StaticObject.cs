/*
 * Wraps one fixed Farseer body plus the textures that draw it, for props on the gameplay board
 * such as wood, pencil, can, oil, sulphur, cigaret, circles and the numbered button. A caller sets
 * type, x, y, width and rotation, then calls initObject. That method picks friction, restitution,
 * size and textures per type, builds a composite or plain body, and forces it static. Afterwards
 * SetWidth can stretch the pencil, uu_ChangeState toggles the button body on and off, Draw renders
 * from the body's transform, and Remove takes the body out of the world.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;

namespace MatchRemoveGame2NameSpace.Screens.GamePlayScreen
{
    public class StaticObject
    {
        /// <summary>
        /// Created by initObject; every other method reads it, so initObject must run first.
        /// </summary>
        Body body;
        Texture2D texture;
        Texture2D shadowTexture;
        /// <summary>
        /// Index 0 is the tip, 1 the stretchable shaft and 2 the eraser. Filled only for type 1;
        /// Draw uses the same order.
        /// </summary>
        Texture2D[] pencilTexture;
        Texture2D[] pencilShadowTexture;
        /// <summary>
        /// For type 7 this is the whole objectTexture array, indexed in Draw by the button state
        /// capped at 3.
        /// </summary>
        Texture2D[] uu_buttonTexture;

        Texture2D cigaretAshTexture;

        World world;

        Random random;
        /// <summary>
        /// Draw origin for the ash sprite, fixed once in initObject with a random offset.
        /// </summary>
        Vector2 cigaretAshPosition;

        /// <summary>
        /// Read by initObject to place the body and by the type 7 label in Draw; later body motion
        /// does not update them.
        /// </summary>
        public float x { get; set; }
        public float y { get; set; }
        /// <summary>
        /// For the pencil this is the current length kept by SetWidth. For can, sulphur, cigaret
        /// and circles, initObject overwrites it.
        /// </summary>
        public float width{ get; set; }
        public float rotation { get; set; }
        public float bounce { get; set; }
        /// <summary>
        /// Chooses the branch in initObject and Draw and indexes the texture arrays, so
        /// objectTexture needs more than type entries.
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// Runs through 0..5; see uu_ChangeState.
        /// </summary>
        int uu_buttonState { get; set; }

        public StaticObject()
        {

        }

		/// <summary>
		/// Reads type, x, y, width and rotation set beforehand; content is used only for the pencil
		/// and cigaret extras.
		/// </summary>
		public void initObject(World worldRef, Texture2D[] objectTexture, Texture2D[] objectShadowTexture, ContentManager content)
        {
            world = worldRef;

            //for standard rectangle/box shape object
            float objectHeight = 1;

            //default value
            float bounce = 0.5f;
            // These locals, not the bounce property, feed the sulphur body and the plain
            // rectangle.
            float friction = 0.5f;

            // The switch only settles numbers and textures; the collision shape is built
            // afterwards from type.
            switch (type)
            {
                case 0: // Wood1
                    //physic setting
                    friction = 8;
                    bounce = 0.7f;

                    shadowTexture = objectShadowTexture[type];
                    // The box is 4 units shorter than the texture, e.g. a 30-pixel-high image
                    // gives a 26-unit box.
                    objectHeight = objectTexture[type].Height - 4;
                    break;
                case 1: // Pencil
                    pencilTexture = new Texture2D[3];
                    pencilTexture[0] = content.Load<Texture2D>("graphics/pencil_tip");
                    pencilTexture[1] = content.Load<Texture2D>("graphics/pencil");
                    pencilTexture[2] = content.Load<Texture2D>("graphics/pencil_eraser");

                    pencilShadowTexture = new Texture2D[3];
                    pencilShadowTexture[0] = content.Load<Texture2D>("graphics/pencil_tip_shadow");
                    pencilShadowTexture[1] = content.Load<Texture2D>("graphics/pencil_shadow");
                    pencilShadowTexture[2] = content.Load<Texture2D>("graphics/pencil_eraser_shadow");

                    objectHeight = pencilTexture[1].Height - 4;
                    break;
                case 2: // Can
                    // Can shadow is optional; Draw checks for null and switches to a fixed origin.
                    if (objectShadowTexture[type] != null)
                        shadowTexture = objectShadowTexture[type];

                    //physic setting
                    friction = 0.2f;
                    bounce = 0.5f;

                    // With objectHeight left at its default 1, the can collides as a 1 by 1
                    // rectangle.
                    width = 1;
                    break;
                case 3: // Oil
                    shadowTexture = objectShadowTexture[type];
                    objectHeight = objectTexture[type].Height - 20;
                    break;
                case 4: // Oil
                    shadowTexture = objectShadowTexture[type];
                    objectHeight = objectTexture[type].Height - 20;
                    break;
                case 5: // Sulphur
                    //physic setting
                    friction = 50;
                    bounce = 0f;

                    shadowTexture = objectShadowTexture[type];
                    objectHeight = objectTexture[type].Height - 40;
                    // Box is the texture shrunk by 40 in both directions, e.g. 120x80 becomes
                    // 80x40.
                    width = objectTexture[type].Width - 40;
                    break;
                case 6: // Cigaret
                    //physic setting
                    friction = 10;
                    bounce = 0.05f;

                    shadowTexture = objectShadowTexture[type];
                    objectHeight = objectTexture[type].Height - 40;
                    width = objectTexture[type].Width - 40;

                    //load special texture
                    cigaretAshTexture = content.Load<Texture2D>("graphics/cigaret_ash");

                    //random
                    random = new Random();
                    // random.Next(30) yields 0..29, so the ash origin shifts 0..29 right and
                    // -14..15 vertically from the texture centre.
                    cigaretAshPosition = Global.GetTextureCentroid(objectTexture[type]) + new Vector2(random.Next(30), 15-random.Next(30));
                    break;
                case 7: // UU button
                    //physic setting
                    friction = 10;
                    bounce = 0.05f;

                    //object setting
                    objectHeight = width;

                    //uu setting
                    uu_buttonState = 0;
                    // Button starts in state 0; its body is disabled further down.
                    break;
                case 8: // circle_small
                    // Circles take their size from the texture; width later gives the radius.
                    objectHeight = objectTexture[type].Height;
                    width = objectTexture[type].Width;
                    shadowTexture = objectShadowTexture[type];
                    break;
                case 9: // circle_big
                    objectHeight = objectTexture[type].Height;
                    width = objectTexture[type].Width;
                    shadowTexture = objectShadowTexture[type];
                    break;
                case 10: // budget_warning
                    objectHeight = objectTexture[type].Height;
                    width = objectTexture[type].Width;
                    shadowTexture = objectShadowTexture[type];
                    break;
                default:
                    break;
            }

            if (type == 1) // Pencil
            {
                // The four fixtures are added in a set order: tip, shaft, eraser, cap. SetWidth
                // reaches them by FixtureList index 0..3 in that order.
                body = BodyFactory.CreateBody(world, Global.ToMeter(new Vector2(x, y)), this);

                //pencil need special shape
                Vector2[] vertices = new Vector2[] { Global.ToMeter(new Vector2(-183, 0)), Global.ToMeter(new Vector2(-125, -10)), Global.ToMeter(new Vector2(-125, 10)) };
                // Tip triangle spans x from -183 to -125, 20 units tall at its base.
                Vertices pencilTip = new Vertices(vertices);
                PolygonShape pencilTipShape = new PolygonShape(pencilTip, 0);
                Fixture pencilTipFixture = body.CreateFixture(pencilTipShape);
                pencilTipFixture.Restitution = 0.2f;
                pencilTipFixture.Friction = 0.3f;

                // Shaft is 250 long centred on the body, spanning -125..125; SetWidth scales it
                // about this centre.
                Vertices pencilMiddle = PolygonTools.CreateRectangle(Global.ToMeter(250) / 2, Global.ToMeter(20) / 2, Global.ToMeter(new Vector2(0, 0)), 0);
                PolygonShape pencilMiddleShape = new PolygonShape(pencilMiddle, 0);
                Fixture pencilMiddleFixture = body.CreateFixture(pencilMiddleShape);
                pencilMiddleFixture.Restitution = 0.2f;
                pencilMiddleFixture.Friction = 0.3f;

                // Eraser spans 125..165.
                Vertices pencilEraser = PolygonTools.CreateRectangle(Global.ToMeter(40) / 2, Global.ToMeter(20) / 2, Global.ToMeter(new Vector2(145, 0)), 0);
                PolygonShape pencilEraserShape = new PolygonShape(pencilEraser, 0);
                Fixture pencilEraserFixture = body.CreateFixture(pencilEraserShape);
                pencilEraserFixture.Restitution = 0.4f;
                pencilEraserFixture.Friction = 0.01f;

                // Eraser cap spans 163..177 with high friction and bounce.
                Vertices pencilEraser2 = PolygonTools.CreateRectangle(Global.ToMeter(14) / 2, Global.ToMeter(18) / 2, Global.ToMeter(new Vector2(170, 0)), 0);
                PolygonShape pencilEraser2Shape = new PolygonShape(pencilEraser2, 0);
                Fixture pencilEraser2Fixture = body.CreateFixture(pencilEraser2Shape);
                pencilEraser2Fixture.Restitution = 0.8f;
                pencilEraser2Fixture.Friction = 8;

                // The shapes are built at full length, so width is set to 365 before SetWidth
                // clamps the requested length and shifts or scales relative to 365.
                float objectWidth = width;
                width = 365;
                SetWidth(objectWidth);
            }
            else if (type == 3 || type == 4) // Oil
            {
                // Oil is a round end of diameter 39 at -100, a 196-long body around -2, a 9x48
                // collar at 91 and a cup flaring from 28 to 32 tall between 77 and 118.
                body = BodyFactory.CreateBody(world, Global.ToMeter(new Vector2(x, y)), this);

                FarseerPhysics.Collision.Shapes.CircleShape circleShape = new FarseerPhysics.Collision.Shapes.CircleShape(Global.ToMeter(39) / 2, 0);
                circleShape.Position = Global.ToMeter(new Vector2(-100, 0));
                Fixture circleFixture = body.CreateFixture(circleShape);
                circleFixture.Friction = 0.01f;
                circleFixture.Restitution = 0.5f;

                Vertices vertices1 = PolygonTools.CreateRectangle(Global.ToMeter(196) / 2, Global.ToMeter(39) / 2, Global.ToMeter(new Vector2(-2, 0)), 0);
                PolygonShape polygon1 = new PolygonShape(vertices1, 0);
                Fixture polygonFixture1 = body.CreateFixture(polygon1);
                polygonFixture1.Friction = 0.01f;
                polygonFixture1.Restitution = 0.5f;

                Vertices vertices2 = PolygonTools.CreateRectangle(Global.ToMeter(9) / 2, Global.ToMeter(48) / 2, Global.ToMeter(new Vector2(91, 0)), 0);
                PolygonShape polygon2 = new PolygonShape(vertices2, 0);
                Fixture polygonFixture2 = body.CreateFixture(polygon2);
                polygonFixture2.Friction = 0.01f;
                polygonFixture2.Restitution = 0.5f;

                Vector2[] vertices = new Vector2[] { Global.ToMeter(new Vector2(77, -14)), Global.ToMeter(new Vector2(118, -16)), Global.ToMeter(new Vector2(118, 16)), Global.ToMeter(new Vector2(77, 14)) };
                Vertices oilCup = new Vertices(vertices);
                PolygonShape cupShape = new PolygonShape(oilCup, 0);
                Fixture cupFixture = body.CreateFixture(cupShape);
                cupFixture.Restitution = 0.2f;
                cupFixture.Friction = 0.5f;
            }
            else if (type == 5)
            {
                // Ellipse with radii 45 and 30 approximated by 8 vertices.
                body = BodyFactory.CreateBody(world, Global.ToMeter(new Vector2(x, y)), this);

                Vertices ellipse = PolygonTools.CreateEllipse(Global.ToMeter(45), Global.ToMeter(30), 8);
                PolygonShape ellipseShape = new PolygonShape(ellipse, 0);
                body.CreateFixture(ellipseShape);
                // Remove detaches this handler again.
                body.OnCollision += new OnCollisionEventHandler(PileOfSulphur_OnCollision);
                // Body-wide restitution and friction are set after the fixture exists so they
                // reach it.
                body.Restitution = bounce;
                body.Friction = friction;
            }
            else if (type == 6)// Cigaret
            {
                // Cigaret outline is split into two convex polygons that overlap between x 38 and
                // 53.
                Vector2[] vertices = new Vector2[] { Global.ToMeter(new Vector2(-45, -3)), Global.ToMeter(new Vector2(-38, -9)), Global.ToMeter(new Vector2(0, -8)), Global.ToMeter(new Vector2(53, 5)), Global.ToMeter(new Vector2(-2, 17)), Global.ToMeter(new Vector2(-37, 16)), Global.ToMeter(new Vector2(-45, 11)) };
                body = BodyFactory.CreateBody(world, Global.ToMeter(new Vector2(x, y)), this);
                Vertices objectTip = new Vertices(vertices);
                PolygonShape objectTipShape = new PolygonShape(objectTip, 0);
                Fixture objectTipFixture = body.CreateFixture(objectTipShape);
                objectTipFixture.Restitution = 0.08f;
                objectTipFixture.Friction = 0.3f;

                Vector2[] vertices2 = new Vector2[] { Global.ToMeter(new Vector2(38, 5)), Global.ToMeter(new Vector2(51, -8)), Global.ToMeter(new Vector2(77, -8)),Global.ToMeter(new Vector2(77, 17)), Global.ToMeter(new Vector2(52, 18)) };
                Vertices objectMiddle = new Vertices(vertices2);
                PolygonShape objectMiddleShape = new PolygonShape(objectMiddle, 0);
                Fixture objectMiddleFixture = body.CreateFixture(objectMiddleShape);
                objectMiddleFixture.Restitution = 0.08f;
                objectMiddleFixture.Friction = 0.3f;
            }
            else if (type == 8 || type == 9)///for both Circle Small and Big
            {
                // Radius is half the texture width, e.g. 64 wide gives ToMeter(32); density is 0.
                float objectRadius = Global.ToMeter(width / 2);
                body = BodyFactory.CreateCircle(world, objectRadius, 0, Global.ToMeter(new Vector2(x, y)), this);

                body.Restitution = 0.5f;
                body.Friction = 0.1f;
            }
            else// standard type rectangle shape
            {
                // Density 10 has no effect once the body becomes static below.
                body = BodyFactory.CreateRectangle(world, Global.ToMeter(width), Global.ToMeter(objectHeight), 10, Global.ToMeter(new Vector2(x, y)));
                body.Restitution = bounce;
                body.Friction = friction;
            }

            // Every type ends up static, unrotatable and at the given rotation, with UserData
            // pointing back here so collision handlers can find this object.
            body.FixedRotation = true;
            body.BodyType = BodyType.Static;
            body.IsStatic = true;
            body.Rotation = rotation;
            body.UserData = this;

            // The button body starts disabled, so it collides only while uu_ChangeState has it
            // enabled.
            if (type == 7)// UU button
            {
                body.Enabled = false;
                uu_buttonState = 0;
                uu_buttonTexture = objectTexture;
            }
            else
            {
                texture = objectTexture[type];
            }
            // Applies the queued body changes to the world now, not at the next step.
            world.ProcessChanges();
        }

        /// <summary>
        /// Call once after initObject; the body is not recreated.
        /// </summary>
        public void Remove()
        {
            // A new delegate for the same method and target equals the subscribed one, so this
            // unsubscribes it.
            if (type == 5)//sulphur remove handler
                body.OnCollision -= new OnCollisionEventHandler(PileOfSulphur_OnCollision);

            world.RemoveBody(body);
            world.ProcessChanges();
        }

        //handler for collision between sulphur and match
        bool PileOfSulphur_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // The other fixture's body must carry UserData; only Match bodies are singled out.
            Type objType = fixtureB.Body.UserData.GetType();
            if (objType == typeof(Match))
            {
                // Each contact callback keeps 90% of the match's speed, so it slows while touching
                // the sulphur.
                fixtureB.Body.LinearVelocity *= 0.9f;
                fixtureB.Body.AngularVelocity *= 0.9f;

                // Only the match's second fixture lights it.
                if (fixtureB == fixtureB.Body.FixtureList[1])
                {
                    Match obj = (Match)fixtureB.Body.UserData;
                    obj.Burn();
                }
                // Returning false cancels the contact, so the match passes through instead of
                // bouncing off.
                return false;
            }
            return true;
        }

        //change uu button's state
        public int uu_ChangeState()
        {
            // Cycle: states 0 and 1 step up; 2 steps to 3 and enables the body; 3 and 4 step up; 5
            // resets to 0 and disables it. The body is solid in states 3..5, and the new state is
            // returned.
            if (uu_buttonState != 2 && uu_buttonState != 5)
            {
                //enter sleep state froze body
                uu_buttonState++;
            }
            else if (uu_buttonState == 2)
            {
                uu_buttonState++;
                //wake up body
                body.Enabled = true;
            }
            //exit sleep state
            else
            {
                uu_buttonState = 0;
                body.Enabled = false;
            }
                
            return uu_buttonState;
        }

        //call to change size of box for player
        public void SetWidth(float objectWidth)
        {
            // Length is clamped to 150..365, and 115 of it is tip plus erasers. From 365 to 250:
            // the tip moves +57.5, both erasers move -57.5, and the shaft scales by
            // (250-115)/(365-115)=0.54, from 250 to 135 units.
            if (type == 1) //only change for pencil object
            {
                if (objectWidth < 150.0f)
                    objectWidth = 150.0f;
                if (objectWidth > 365.0f)
                    objectWidth = 365.0f;

                if (width != objectWidth)
                {
                    Vector2 translateVec = Vector2.Zero;

                    //for back block
                    translateVec.X = Global.ToMeter((objectWidth - width) / -2);
                    PolygonShape pentip = (PolygonShape)body.FixtureList[0].Shape;
                    pentip.Vertices.Translate(ref translateVec);

                    //for eraser1 block
                    translateVec.X = Global.ToMeter((objectWidth - width) / 2);
                    pentip = (PolygonShape)body.FixtureList[2].Shape;
                    pentip.Vertices.Translate(ref translateVec);

                    //for eraser2 block
                    translateVec.X = Global.ToMeter((objectWidth - width) / 2);
                    pentip = (PolygonShape)body.FixtureList[3].Shape;
                    pentip.Vertices.Translate(ref translateVec);

                    float scaleX = (objectWidth - 115) / (width - 115);
                    Vector2 scaleXY = new Vector2(scaleX, 1);
                    pentip = (PolygonShape)body.FixtureList[1].Shape;
                    pentip.Vertices.Scale(ref scaleXY);

                    width = objectWidth;
                }
            }
            // Runs for every type, even when nothing changed.
            world.ProcessChanges();
        }
			
        /// <summary>
        /// Shadows use layer depth 0.6 and objects 0.59; how these stack depends on the sort mode
        /// the caller passes to Begin.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            Vector2 scale = new Vector2(1);
            if (type == 1)//draw pencil
            {
                //body connect along with 2ends
                //scale x only
                //texture shadow
                spriteBatch.Draw(pencilShadowTexture[0], Global.GetBodyDrawPosition(body) + new Vector2(-6, 8), pencilShadowTexture[0].Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(pencilShadowTexture[0]) + new Vector2(155 - (int)((365 - width) / 2), 0), 1, SpriteEffects.None, 0.6f);
                // Shadows sit at offset (-6,8). The shaft source starts at 365-width and is
                // width-115 long, e.g. width 250 crops from x 115 for 135 pixels.
                spriteBatch.Draw(pencilShadowTexture[1], Global.GetBodyDrawPosition(body) + new Vector2(-6, 8), new Rectangle((int)(365-width), 0, (int)(width-115), pencilShadowTexture[1].Height), Color.White, body.Rotation, new Vector2(125-(int)((365-width)/2), pencilShadowTexture[1].Height/2+0.5f), 1, SpriteEffects.None, 0.6f);
                spriteBatch.Draw(pencilShadowTexture[2], Global.GetBodyDrawPosition(body) + new Vector2(-6, 8), pencilShadowTexture[2].Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(pencilShadowTexture[2]) + new Vector2(-151 + (int)((366-width)/2), 0), 1, SpriteEffects.None, 0.6f);
                
                //--------------------------
                spriteBatch.Draw(pencilTexture[0], Global.GetBodyDrawPosition(body), pencilTexture[0].Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(pencilTexture[0]) + new Vector2(155-(int)((365-width)/2), 0), 1, SpriteEffects.None, 0.59f);
                // The origin keeps the shaft centred on the body: for width 250 it is 125-57=68,
                // since (int)57.5 is 57.
                spriteBatch.Draw(pencilTexture[1], Global.GetBodyDrawPosition(body), new Rectangle((int)(365-width), 0, (int)(width-115), pencilTexture[1].Height), Color.White, body.Rotation, new Vector2(125-(int)((365-width)/2), pencilTexture[1].Height/2), 1, SpriteEffects.None, 0.59f);
                spriteBatch.Draw(pencilTexture[2], Global.GetBodyDrawPosition(body), pencilTexture[2].Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(pencilTexture[2]) + new Vector2(-150 + (int)((365-width)/2), 0), 1, SpriteEffects.None, 0.59f);
            }
            else if (type == 2)//draw can
            {
                //Draw shadow
                if (shadowTexture != null)
                {
                    // With a shadow the can uses centred origins; without one it uses the fixed
                    // origin (24,9) at depth 0.6.
                    spriteBatch.Draw(shadowTexture, Global.GetBodyDrawPosition(body) + new Vector2(-6, 8), shadowTexture.Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(shadowTexture), scale, SpriteEffects.None, 0.6f);
                    //Draw texture
                    spriteBatch.Draw(texture, Global.GetBodyDrawPosition(body), texture.Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(texture), scale, SpriteEffects.None, 0.59f);
                }
                else
                    spriteBatch.Draw(texture, Global.GetBodyDrawPosition(body), texture.Bounds, Color.White, body.Rotation, new Vector2(24, 9), scale, SpriteEffects.None, 0.6f);
            }
            else if(type == 5)//draw sulphur
            {
                //Draw texture
                spriteBatch.Draw(texture,
                    Global.GetBodyDrawPosition(body), texture.Bounds,
                    Color.White, body.Rotation,
                    Global.GetTextureCentroid(texture),
                    scale, SpriteEffects.None, 0.8f);
            }
            else if (type == 6)//cigaret
            {
                //Draw shadow
                spriteBatch.Draw(shadowTexture,
                    Global.GetBodyDrawPosition(body) + new Vector2(-5, 5), shadowTexture.Bounds,
                    Color.White, body.Rotation,
                    Global.GetTextureCentroid(texture) - new Vector2(15, 10),
                    scale, SpriteEffects.None, 0.6f);

                //Draw texture
                spriteBatch.Draw(texture,
                    Global.GetBodyDrawPosition(body), texture.Bounds,
                    Color.White, body.Rotation,
                    Global.GetTextureCentroid(texture),
                    scale, SpriteEffects.None, 0.59f);
                // The ash uses the cigaret texture's bounds as source and the randomized origin,
                // at depth 0.81.
                spriteBatch.Draw(cigaretAshTexture,
                    Global.GetBodyDrawPosition(body), texture.Bounds,
                    Color.White, body.Rotation,
                    cigaretAshPosition,
                    scale, SpriteEffects.None, 0.81f);
            }
            else if (type == 7)//uu_button
            {
                // The label swaps the coordinates: posX comes from y and posY from x. For x 480
                // and y 102 it reads "52-31", since 102%5+50=52 and 480/48+21=31.
                SpriteFont objectFont = GameplayScreen.numberFont;
                float posX = y;
                float posY = x;
                posX = (posX % 5) + 50;
                posY = (posY / 48) + 21;

                //draw number position
                string posXY = ((int)posX) + "-" + ((int)posY);

                //set texture
                int buttonState = uu_buttonState;
                // States 3..5 share the fourth texture, so the array needs at least four entries.
                if (buttonState > 3)
                    buttonState = 3;
                texture = uu_buttonTexture[buttonState];

                // A null entry skips the sprite but the label is still drawn.
                if (texture != null)
                {
                    //Draw texture
                    spriteBatch.Draw(texture,
                        Global.GetBodyDrawPosition(body), new Rectangle(0, 0, texture.Width, texture.Height),
                        Color.White, body.Rotation,
                        Global.GetTextureCentroid(texture),
                        scale, SpriteEffects.None, 0.8f);
                }

                //Draw number position
                spriteBatch.DrawString(objectFont, posXY, Global.GetBodyDrawPosition(body) - new Vector2(20, 9), Color.Gray, 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0.79f);
            }
            else//draw all other objects with shadow
            {
                //Draw shadow
                spriteBatch.Draw(shadowTexture,
                    Global.GetBodyDrawPosition(body) + new Vector2(-2, 3), shadowTexture.Bounds,
                    Color.White, body.Rotation,
                    Global.GetTextureCentroid(shadowTexture),
                    scale, SpriteEffects.None, 0.6f);

                //Draw texture
                spriteBatch.Draw(texture,
                    Global.GetBodyDrawPosition(body), texture.Bounds,
                    Color.White, body.Rotation,
                    Global.GetTextureCentroid(texture),
                    scale, SpriteEffects.None, 0.59f);
            }
        }
    }
}
