/*
 * Builds one falling prop for the credits splash screen: a textured sprite backed by a Farseer
 * physics body, drawn wherever the physics world moves it. InitializeGraphics must run first,
 * since it stores the type and size, loads the texture and shadow arrays and sets width (and
 * height for glyphs). InitializePhysics then reads those values to shape the body's fixtures, tags
 * the body with this object and places it in the shared world. Draw, SetPosition,
 * SetAngularVelocity and IsOutOfSight all act through that body and draw nothing, change nothing
 * or return false once it is null. Remove takes the body out of the world and nulls it, which is
 * what IsRemoved reports.
 */
using System;

using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Microsoft.Phone;
using Microsoft.Phone.Shell;

using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;

namespace MatchRemoveGame2NameSpace.Screens.SplashScreen
{
    public class CreditsObject
    {
        /// <summary>
        /// Selects the textures in InitializeGraphics and the fixture layout in InitializePhysics;
        /// None matches no case in either switch.
        /// </summary>
        public enum Type
        {
            Match,
            Eraser,
            Pencil,
            Tube1,
            Tube2,
            Bullet,
            Bug,
            Dice,
            Chip1,
            Chip2,
            Diamond,
            FarseerLogo,
            Renlevan,
            Glyph,
            None,
        }

        /// <summary>
        /// Only Match (Big versus anything else) and Glyph (small, medium or large asset set) read
        /// the size; a Glyph with Size.None loads no texture at all.
        /// </summary>
        public enum Size
        {
            Small,
            Medium,
            Big,
            None,
        }

        // Physics
        private World world = null;
        /// <summary>
        /// Null until InitializePhysics runs and again after Remove; Draw, SetPosition,
        /// SetAngularVelocity and IsOutOfSight check it before touching it.
        /// </summary>
        private Body body = null;

        // Graphic
        private Texture2D[] texture = null;
        /// <summary>
        /// Index 0 holds the main sprite for most types; Pencil keeps three pieces in both arrays,
        /// while Diamond and Renlevan keep an overlay at texture index 1. Glyphs store a null
        /// shadow, which Draw skips.
        /// </summary>
        private Texture2D[] shadowTexture = null;

        // Noise
        private Random random = null;

        // Umlaut offset
        private float umlautHeight = 0.0f;

        // Position
        private float x
        {
            get;
            set;
        }

        // Position
        private float y
        {
            get;
            set;
        }

        // Dimensions
        private float width
        {
            get;
            set;
        }

        // Dimensions
        private float height
        {
            get;
            set;
        }

        // Rotation
        private float rotation
        {
            get;
            set;
        }

        private float bounce
        {
            get;
            set;
        }

        private float friction
        {
            get;
            set;
        }

        private float density
        {
            get;
            set;
        }

        private Type type
        {
            get;
            set;
        }

        private Size size
        {
            get;
            set;
        }

        /// <summary>
        /// The Random is used only to pick the dice face in InitializeGraphics.
        /// </summary>
        public CreditsObject()
        {
            random = new Random();
        }

        /// <summary>
        /// Must run before InitializePhysics, which reads type, size, width, height and texture[0]
        /// from here. glyph is read only for Type.Glyph and param only for Type.Pencil, where it is
        /// the wanted pencil length in the same units as texture widths.
        /// </summary>
        public void InitializeGraphics(ContentManager content, Type type, Size size, Char glyph, float param)
        {
            this.type = type;
            this.size = size;
            String glyphString;

            switch (type)
            {
                case Type.Match:
                    // Any size other than Big, including Small, Medium and None, falls through to
                    // the normal match sprite.
                    if (size == Size.Big)
                    {
                        texture = new Texture2D[1];
                        shadowTexture = new Texture2D[1];
                        texture[0] = content.Load<Texture2D>("graphics/match_large");
                        shadowTexture[0] = content.Load<Texture2D>("graphics/match_large_shadow");

                        width = texture[0].Width;
                    }
                    else
                    {
                        texture = new Texture2D[1];
                        shadowTexture = new Texture2D[1];
                        texture[0] = content.Load<Texture2D>("graphics/match_normal");
                        shadowTexture[0] = content.Load<Texture2D>("graphics/match_shadow");

                        width = texture[0].Width;
                    }
                    break;
                case Type.Eraser:
                    texture = new Texture2D[1];
                    shadowTexture = new Texture2D[1];
                    texture[0] = content.Load<Texture2D>("graphics/eraser");
                    shadowTexture[0] = content.Load<Texture2D>("graphics/eraser_shadow");

                    width = texture[0].Width;
                    break;
                case Type.Pencil:
                    // The piece order is tip, shaft, eraser end in both arrays; InitializePhysics
                    // and Draw both rely on it.
                    texture = new Texture2D[3];
                    shadowTexture = new Texture2D[3];
                    texture[0] = content.Load<Texture2D>("graphics/pencil_tip");
                    texture[1] = content.Load<Texture2D>("graphics/pencil");
                    texture[2] = content.Load<Texture2D>("graphics/pencil_eraser");
                    shadowTexture[0] = content.Load<Texture2D>("graphics/pencil_tip_shadow");
                    shadowTexture[1] = content.Load<Texture2D>("graphics/pencil_shadow");
                    shadowTexture[2] = content.Load<Texture2D>("graphics/pencil_eraser_shadow");

                    // Pencil length comes from param, not from a texture, and is clamped to at
                    // least 130. A param of 50 yields 130, so the shaft scale in
                    // InitializePhysics, (width - 115) / 250, stays at least 0.06 and the shaft
                    // slice in Draw stays at least 15 wide.
                    width = Math.Max(130.0f, param);
                    break;
                case Type.Tube1:
                    texture = new Texture2D[1];
                    shadowTexture = new Texture2D[1];
                    texture[0] = content.Load<Texture2D>("graphics/test_tube_red");
                    shadowTexture[0] = content.Load<Texture2D>("graphics/test_tube_shadow");

                    width = texture[0].Width;
                    break;
                case Type.Tube2:
                    texture = new Texture2D[1];
                    shadowTexture = new Texture2D[1];
                    texture[0] = content.Load<Texture2D>("graphics/test_tube_cyan");
                    shadowTexture[0] = content.Load<Texture2D>("graphics/test_tube_shadow");

                    width = texture[0].Width;
                    break;
                case Type.Bullet:
                    texture = new Texture2D[1];
                    shadowTexture = new Texture2D[1];
                    texture[0] = content.Load<Texture2D>("graphics/pistol_bullet");
                    shadowTexture[0] = content.Load<Texture2D>("graphics/pistol_bullet_shadow");

                    width = texture[0].Width;
                    break;
                case Type.Bug:
                    texture = new Texture2D[1];
                    shadowTexture = new Texture2D[1];
                    texture[0] = content.Load<Texture2D>("graphics/bug/bug_frame_001");
                    shadowTexture[0] = content.Load<Texture2D>("graphics/bug/bug_shadow");

                    width = texture[0].Width;
                    break;
                case Type.Dice:
                    texture = new Texture2D[1];
                    shadowTexture = new Texture2D[1];
                    // Random.Next(1, 7) excludes its upper bound, so the face asset suffix is 1
                    // through 6.
                    texture[0] = content.Load<Texture2D>("graphics/dice_" + random.Next(1, 7));
                    shadowTexture[0] = content.Load<Texture2D>("graphics/dice_shadow");

                    width = texture[0].Width;
                    break;
                case Type.Chip1:
                    texture = new Texture2D[1];
                    shadowTexture = new Texture2D[1];
                    texture[0] = content.Load<Texture2D>("graphics/token_blue");
                    shadowTexture[0] = content.Load<Texture2D>("graphics/token_shadow");

                    width = texture[0].Width;
                    break;
                case Type.Chip2:
                    texture = new Texture2D[1];
                    shadowTexture = new Texture2D[1];
                    texture[0] = content.Load<Texture2D>("graphics/token_yellow");
                    shadowTexture[0] = content.Load<Texture2D>("graphics/token_shadow");

                    width = texture[0].Width;
                    break;
                case Type.Diamond:
                    // Index 1 is an overlay that Draw paints without rotation, offset from the
                    // body.
                    texture = new Texture2D[2];
                    shadowTexture = new Texture2D[1];
                    texture[0] = content.Load<Texture2D>("graphics/diamond");
                    texture[1] = content.Load<Texture2D>("graphics/diamond_bling");
                    shadowTexture[0] = content.Load<Texture2D>("graphics/diamond_shadow");

                    width = texture[0].Width;
                    break;
                case Type.FarseerLogo:
                    // Two sprite slots are allocated but only index 0 is loaded, so texture[1]
                    // stays null and the overlay branch in Draw skips it.
                    texture = new Texture2D[2];
                    shadowTexture = new Texture2D[1];
                    texture[0] = content.Load<Texture2D>("graphics/farseer_logo");
                    shadowTexture[0] = content.Load<Texture2D>("graphics/farseer_logo_shadow");

                    width = texture[0].Width;
                    break;
                case Type.Renlevan:
                    texture = new Texture2D[2];
                    shadowTexture = new Texture2D[1];
                    texture[0] = content.Load<Texture2D>("graphics/renlevan_splash_screen");
                    texture[1] = content.Load<Texture2D>("graphics/renlevan_splash_screen_shine");
                    shadowTexture[0] = content.Load<Texture2D>("graphics/renlevan_splash_screen_shadow");

                    // Width is fixed at 156 rather than read from the texture; InitializePhysics
                    // uses it as the diameter of the circle body.
                    width = 156;
                    break;
                case Type.Glyph:
                    texture = new Texture2D[1];
                    shadowTexture = new Texture2D[1];
                    glyphString = glyph.ToString();
                    // Å, Ä and Ö are mapped to two-letter suffixes for the asset name; every other
                    // character is used as it is.
                    if (glyph == 'Å')
                    {
                        glyphString = "AO";
                    }
                    else if (glyph == 'Ä')
                    {
                        glyphString = "AE";
                    }
                    else if (glyph == 'Ö')
                    {
                        glyphString = "OE";
                    }
                    if (size == Size.Small)
                    {
                        texture[0] = content.Load<Texture2D>("graphics/glyphs/small_character_" + glyphString);
                        shadowTexture[0] = null;

                        // The collision size is the texture size less a margin that grows with the
                        // glyph size: 6, 12 or 20 across and 6, 10 or 16 down for small, medium
                        // and large.
                        width = texture[0].Width - 6;
                        height = texture[0].Height - 6;
                        // Ä and Ö get extra height for their dots while Å does not;
                        // InitializePhysics grows the collision box by this amount and Draw shifts
                        // the sprite origin by half of it so both stay aligned.
                        if (glyph == 'Ä' || glyph == 'Ö')
                        {
                            umlautHeight = 5;
                        }
                    }
                    else if (size == Size.Medium)
                    {
                        texture[0] = content.Load<Texture2D>("graphics/glyphs/medium_character_" + glyphString);
                        shadowTexture[0] = null;

                        width = texture[0].Width - 12;
                        height = texture[0].Height - 10;
                        if (glyph == 'Ä' || glyph == 'Ö')
                        {
                            umlautHeight = 9;
                        }
                    }
                    else if (size == Size.Big)
                    {
                        texture[0] = content.Load<Texture2D>("graphics/glyphs/large_character_" + glyphString);
                        shadowTexture[0] = null;

                        width = texture[0].Width - 20;
                        height = texture[0].Height - 16;
                        if (glyph == 'Ä' || glyph == 'Ö')
                        {
                            umlautHeight = 11;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the body for the type stored by InitializeGraphics, so that call must come first.
        /// position is in texture units and goes through Global.ToMeter; rotation is passed on
        /// unconverted. The world is kept so Remove can take the body out of it later.
        /// </summary>
        public void InitializePhysics(World world, Vector2 position, float rotation)
        {
            this.world = world;

            switch (type)
            {
                case Type.Match:
                    body = BodyFactory.CreateBody(world);
                    if (size == Size.Big)
                    {
                        // The stick is a rectangle 6 narrower and 20 shorter than the texture,
                        // shifted 4 along local y; a denser (2 versus 0.71), high-friction circle
                        // sits at the head end. With a texture height of 100 the head centre is at
                        // (100 - 8) / -2 + 5 = -41 before conversion, using integer division.
                        Vertices rectangle = PolygonTools.CreateRectangle(Global.ToMeter(width - 6.0f) / 2.0f, Global.ToMeter(texture[0].Height - 20) / 2.0f, Global.ToMeter(new Vector2(0, 4)));
                        PolygonShape polygonShape = new PolygonShape(rectangle, 0.71f);
                        CircleShape circle = new CircleShape(Global.ToMeter(width - 2) / 2.0f, 2f);
                        circle.Position = Global.ToMeter(new Vector2(0, (texture[0].Height - 8) / -2 + 5));
                        Fixture polygonFixture = body.CreateFixture(polygonShape);
                        polygonFixture.Restitution = 0.2f;
                        polygonFixture.Friction = 0.15f;
                        Fixture circleFixture = body.CreateFixture(circle);
                        circleFixture.Restitution = 0.1f;
                        circleFixture.Friction = 7.0f;
                    }
                    else
                    {
                        // Same layout as the large match with other margins: 10 across and 12 down
                        // for the stick, 8 off the head diameter.
                        Vertices rectangle = PolygonTools.CreateRectangle(Global.ToMeter(width - 10.0f) / 2.0f, Global.ToMeter(texture[0].Height - 12) / 2.0f, Global.ToMeter(new Vector2(0, 4)));
                        PolygonShape polygonShape = new PolygonShape(rectangle, 0.71f);
                        CircleShape circle = new CircleShape(Global.ToMeter(width - 8) / 2.0f, 2f);
                        circle.Position = Global.ToMeter(new Vector2(0, -((texture[0].Height - 8) / 2) + 5));
                        Fixture polygonFixture = body.CreateFixture(polygonShape);
                        polygonFixture.Restitution = 0.2f;
                        polygonFixture.Friction = 0.15f;
                        Fixture circleFixture = body.CreateFixture(circle);
                        circleFixture.Restitution = 0.1f;
                        circleFixture.Friction = 7.0f;
                    }
                    break;
                case Type.Eraser:
                    body = BodyFactory.CreateRectangle(world, Global.ToMeter(width), Global.ToMeter(texture[0].Height), 1.0f);
                    body.Restitution = 0.7f;
                    body.Friction = 8.0f;
                    break;
                case Type.Pencil:
                    {
                        body = BodyFactory.CreateBody(world);

                        // The fixtures are laid out for a 365-long pencil: tip triangle from -183
                        // to -125, shaft rectangle 250 long centred at 0, a 40-long band centred
                        // at 145 and a 14-long eraser centred at 170. The order of the
                        // CreateFixture calls gives them FixtureList indices 0 to 3, which the
                        // resizing below depends on.
                        Vector2[] triangleArray = new Vector2[3];
                        triangleArray[0] = Global.ToMeter(new Vector2(-183, 0));
                        triangleArray[1] = Global.ToMeter(new Vector2(-125, -10));
                        triangleArray[2] = Global.ToMeter(new Vector2(-125, 10));
                        Vertices triangle = new Vertices(triangleArray);

                        PolygonShape triangleShape = new PolygonShape(triangle, 0.7f);
                        Fixture triangleFixture = body.CreateFixture(triangleShape);
                        triangleFixture.Restitution = 0.2f;
                        triangleFixture.Friction = 0.3f;

                        Vertices rectangle = PolygonTools.CreateRectangle(Global.ToMeter(250) / 2.0f, Global.ToMeter(20) / 2.0f, Global.ToMeter(new Vector2(0f, 0f)));
                        PolygonShape rectangleShape = new PolygonShape(rectangle, 0.7f);
                        Fixture rectangleFixture = body.CreateFixture(rectangleShape);
                        rectangleFixture.Restitution = 0.2f;
                        rectangleFixture.Friction = 0.3f;

                        Vertices pitch = PolygonTools.CreateRectangle(Global.ToMeter(40) / 2.0f, Global.ToMeter(20) / 2.0f, Global.ToMeter(new Vector2(145f, 0f)));
                        PolygonShape pitchShape = new PolygonShape(pitch, 0.1f);
                        Fixture pitchFixture = body.CreateFixture(pitchShape);
                        pitchFixture.Restitution = 0.4f;
                        pitchFixture.Friction = 0.01f;

                        Vertices eraser = PolygonTools.CreateRectangle(Global.ToMeter(14) / 2.0f, Global.ToMeter(18) / 2.0f, Global.ToMeter(new Vector2(170f, 0f)));
                        PolygonShape eraserShape = new PolygonShape(eraser, 1f);
                        Fixture eraserFixture = body.CreateFixture(eraserShape);
                        eraserFixture.Restitution = 0.8f;
                        eraserFixture.Friction = 8.0f;

                        Vector2 vector = Vector2.Zero;

                        // A shorter pencil is made by moving the tip one way and the band and
                        // eraser the other by half the difference from 365. For width 200 that is
                        // (200 - 365) / -2 = 82.5 for the tip and -82.5 for the other two, before
                        // conversion.
                        vector.X = Global.ToMeter((width - 365.0f) / -2.0f);
                        PolygonShape shape = (PolygonShape)body.FixtureList[0].Shape;
                        shape.Vertices.Translate(ref vector);

                        vector.X = Global.ToMeter((width - 365.0f) / 2.0f);
                        shape = (PolygonShape)body.FixtureList[2].Shape;
                        shape.Vertices.Translate(ref vector);

                        vector.X = Global.ToMeter((width - 365.0f) / 2.0f);
                        shape = (PolygonShape)body.FixtureList[3].Shape;
                        shape.Vertices.Translate(ref vector);

                        // The shaft is scaled along x only. Width 200 gives (200 - 115) / 250 =
                        // 0.34, an 85-long shaft, matching the 85-wide slice Draw cuts from the
                        // shaft texture.
                        float relation = (width - 115.0f) / 250.0f;
                        Vector2 relationVector = new Vector2(relation, 1);
                        shape = (PolygonShape)body.FixtureList[1].Shape;
                        shape.Vertices.Scale(ref relationVector);
                    }
                    break;
                case Type.Tube1:
                    {
                        body = BodyFactory.CreateBody(world);

                        // A round tip at -100, a 196-long rectangle centred at -2, a 9 by 48 cap
                        // at 91 and a light four-point piece from 77 to 118 form one body, all
                        // with very low friction except that last piece. Tube2 below builds the
                        // same body; only the textures differ.
                        CircleShape tip = new CircleShape(Global.ToMeter(39) / 2.0f, 0.7f);
                        tip.Position = Global.ToMeter(new Vector2(-100.0f, 0f));
                        Fixture tipFixture = body.CreateFixture(tip);
                        tipFixture.Friction = 0.01f;
                        tipFixture.Restitution = 0.5f;

                        Vertices rectangle = PolygonTools.CreateRectangle(Global.ToMeter(196) / 2.0f, Global.ToMeter(39) / 2.0f, Global.ToMeter(new Vector2(-2f, 0f)));
                        PolygonShape rectangleShape = new PolygonShape(rectangle, 0.7f);
                        Fixture rectangleFixture = body.CreateFixture(rectangleShape);
                        rectangleFixture.Friction = 0.01f;
                        rectangleFixture.Restitution = 0.5f;

                        Vertices cap = PolygonTools.CreateRectangle(Global.ToMeter(9) / 2.0f, Global.ToMeter(48) / 2.0f, Global.ToMeter(new Vector2(91f, 0f)));
                        PolygonShape capShape = new PolygonShape(cap, 0.7f);
                        Fixture capFixture = body.CreateFixture(capShape);
                        capFixture.Friction = 0.01f;
                        capFixture.Restitution = 0.5f;

                        Vector2[] triangleArray = new Vector2[4];
                        triangleArray[0] = Global.ToMeter(new Vector2(77, -14));
                        triangleArray[1] = Global.ToMeter(new Vector2(118, -16));
                        triangleArray[2] = Global.ToMeter(new Vector2(118, 16));
                        triangleArray[3] = Global.ToMeter(new Vector2(77, 14));
                        Vertices triangle = new Vertices(triangleArray);

                        PolygonShape triangleShape = new PolygonShape(triangle, 0.05f);
                        Fixture triangleFixture = body.CreateFixture(triangleShape);
                        triangleFixture.Restitution = 0.2f;
                        triangleFixture.Friction = 0.5f;
                    }
                    break;
                case Type.Tube2:
                    {
                        body = BodyFactory.CreateBody(world);

                        CircleShape tip = new CircleShape(Global.ToMeter(39) / 2.0f, 0.7f);
                        tip.Position = Global.ToMeter(new Vector2(-100.0f, 0f));
                        Fixture tipFixture = body.CreateFixture(tip);
                        tipFixture.Friction = 0.01f;
                        tipFixture.Restitution = 0.5f;

                        Vertices rectangle = PolygonTools.CreateRectangle(Global.ToMeter(196) / 2.0f, Global.ToMeter(39) / 2.0f, Global.ToMeter(new Vector2(-2f, 0f)));
                        PolygonShape rectangleShape = new PolygonShape(rectangle, 0.7f);
                        Fixture rectangleFixture = body.CreateFixture(rectangleShape);
                        rectangleFixture.Friction = 0.01f;
                        rectangleFixture.Restitution = 0.5f;

                        Vertices cap = PolygonTools.CreateRectangle(Global.ToMeter(9) / 2.0f, Global.ToMeter(48) / 2.0f, Global.ToMeter(new Vector2(91f, 0f)));
                        PolygonShape capShape = new PolygonShape(cap, 0.7f);
                        Fixture capFixture = body.CreateFixture(capShape);
                        capFixture.Friction = 0.01f;
                        capFixture.Restitution = 0.5f;

                        Vector2[] triangleArray = new Vector2[4];
                        triangleArray[0] = Global.ToMeter(new Vector2(77, -14));
                        triangleArray[1] = Global.ToMeter(new Vector2(118, -16));
                        triangleArray[2] = Global.ToMeter(new Vector2(118, 16));
                        triangleArray[3] = Global.ToMeter(new Vector2(77, 14));
                        Vertices triangle = new Vertices(triangleArray);

                        PolygonShape triangleShape = new PolygonShape(triangle, 0.05f);
                        Fixture triangleFixture = body.CreateFixture(triangleShape);
                        triangleFixture.Restitution = 0.2f;
                        triangleFixture.Friction = 0.5f;
                    }
                    break;
                case Type.Bullet:
                    {
                        body = BodyFactory.CreateBody(world);

                        // Seven points trace the outline, from the narrow end at -41 to the flat
                        // end at 40; restitution and friction are set on the body after its single
                        // fixture exists.
                        Vector2[] triangleArray = new Vector2[7];
                        triangleArray[0] = Global.ToMeter(new Vector2(-41, 0));
                        triangleArray[1] = Global.ToMeter(new Vector2(-39, -6));
                        triangleArray[2] = Global.ToMeter(new Vector2(-22, -13));
                        triangleArray[3] = Global.ToMeter(new Vector2(40, -13));
                        triangleArray[4] = Global.ToMeter(new Vector2(40, 13));
                        triangleArray[5] = Global.ToMeter(new Vector2(-22, 13));
                        triangleArray[6] = Global.ToMeter(new Vector2(-39, 6));
                        Vertices triangle = new Vertices(triangleArray);

                        PolygonShape triangleShape = new PolygonShape(triangle, 0.8f);
                        Fixture triangleFixture = body.CreateFixture(triangleShape);
                        body.Restitution = 0.5f;
                        body.Friction = 0.1f;
                    }
                    break;
                case Type.Bug:
                    // Bug and both chips are plain circles whose diameter is the texture width;
                    // the bug is far lighter, density 0.05 against 0.2.
                    body = BodyFactory.CreateCircle(world, Global.ToMeter(width / 2), 0.05f);
                    body.Restitution = 0.2f;
                    body.Friction = 0.5f;
                    break;
                case Type.Dice:
                    // Eraser, dice and logo rectangles all match their texture size with density
                    // 1.
                    body = BodyFactory.CreateRectangle(world, Global.ToMeter(width), Global.ToMeter(texture[0].Height), 1.0f);
                    body.Restitution = 0.7f;
                    body.Friction = 8.0f;
                    break;
                case Type.Chip1:
                    body = BodyFactory.CreateCircle(world, Global.ToMeter(width / 2), 0.2f);
                    body.Restitution = 0.5f;
                    body.Friction = 0.1f;
                    break;
                case Type.Chip2:
                    body = BodyFactory.CreateCircle(world, Global.ToMeter(width / 2), 0.2f);
                    body.Restitution = 0.5f;
                    body.Friction = 0.1f;
                    break;
                case Type.Diamond:
                    {
                        body = BodyFactory.CreateBody(world);

                        float radius = Global.ToMeter(width / 2);

                        // An eight-sided polygon of radius half the texture width stands in for a
                        // circle.
                        Vertices octangle = PolygonTools.CreateCircle(radius, 8);

                        PolygonShape octangleShape = new PolygonShape(octangle, 0.35f);
                        Fixture triangleFixture = body.CreateFixture(octangleShape);
                        triangleFixture.Restitution = 0.2f;
                        triangleFixture.Friction = 0.15f;
                    }
                    break;
                case Type.FarseerLogo:
                    body = BodyFactory.CreateRectangle(world, Global.ToMeter(width), Global.ToMeter(texture[0].Height), 1.0f);
                    body.Restitution = 0.7f;
                    // Friction 0.001 is far below the 8.0 of the eraser and dice rectangles built
                    // the same way.
                    body.Friction = 0.001f;
                    break;
                case Type.Renlevan:
                    {
                        body = BodyFactory.CreateBody(world);

                        // The 156-wide circle has restitution 1.0, the highest of any fixture in
                        // this class.
                        CircleShape circle = new CircleShape(Global.ToMeter(width) / 2.0f, 0.71f);
                        Fixture circleFixture = body.CreateFixture(circle);
                        circleFixture.Restitution = 1.0f;
                        circleFixture.Friction = 0.15f;
                    }
                    break;
                case Type.Glyph:
                    body = BodyFactory.CreateBody(world);
                    {
                        // The box spans the letter plus the dot space, so it is centred
                        // umlautHeight / 2 off the origin. For a medium Ä the height h - 10 grows
                        // by 9 and the centre moves 4.5 before conversion.
                        Vertices rectangle = PolygonTools.CreateRectangle(Global.ToMeter(width) / 2.0f, Global.ToMeter(height + umlautHeight) / 2.0f, Global.ToMeter(new Vector2(0, umlautHeight / 2.0f)));
                        PolygonShape polygonShape = new PolygonShape(rectangle, 0.4f);
                        Fixture polygonFixture = body.CreateFixture(polygonShape);
                        polygonFixture.Restitution = 0.5f;
                        polygonFixture.Friction = 0.3f;
                    }
                    break;
            }
            // Each type other than None assigns body in its case, and these three lines
            // dereference it. UserData lets code holding only the Body reach this object; the body
            // is placed first and made dynamic last.
            body.UserData = this;
            body.SetTransform(Global.ToMeter(position), rotation);
            body.BodyType = BodyType.Dynamic;
        }

        /// <summary>
        /// Removes the body from the world it was built in and calls ProcessChanges on that world
        /// at once. Setting body to null afterwards makes IsRemoved true and turns the other calls
        /// into no-ops, so a second Remove does nothing.
        /// </summary>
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
            return (body == null);
        }

        /// <summary>
        /// Only the body's centre is tested: it counts as gone with X below ToMeter(-150) or above
        /// ToMeter(630), or Y above ToMeter(950). There is no lower bound on Y, and a removed
        /// object returns false.
        /// </summary>
        public bool IsOutOfSight()
        {
            bool outOfSight = false;
            if (body != null)
            {
                if (body.Position.X < Global.ToMeter(-150) || body.Position.X > Global.ToMeter(480 + 150) || body.Position.Y > Global.ToMeter(800 + 150))
                {
                    outOfSight = true;
                }
            }
            return outOfSight;
        }

        /// <summary>
        /// Ignored once the body is null.
        /// </summary>
        public void SetAngularVelocity(float velocity)
        {
            if (body != null)
            {
                body.AngularVelocity = velocity;
            }
        }

        /// <summary>
        /// Converts the given position with Global.ToMeter, as InitializePhysics does, and sets it
        /// on the body directly.
        /// </summary>
        public void SetPosition(Vector2 position)
        {
            if (body != null)
            {
                body.Position = Global.ToMeter(position);
            }
        }

        /// <summary>
        /// For Pencil this is the clamped param, for Glyph the texture width less its margin, for
        /// Renlevan 156, and for the rest the texture width.
        /// </summary>
        public float GetWidth()
        {
            return width;
        }

        /// <summary>
        /// Draws at the body's current position and rotation: shadows first at layer depth 0.6,
        /// then sprites at 0.59, then any overlay at its own depth. Nothing is drawn once the body
        /// is null.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (body != null)
            {
                if (type == Type.Pencil)
                {
                    // Each pencil piece is placed by shifting its texture origin by the same
                    // amounts InitializePhysics moved the fixtures, with shadows offset by (-6,
                    // 8). For width 200 the tip origin moves 155 - 82 = 73 from its centroid, and
                    // the shaft is drawn from a slice starting at x = 165 and 85 wide, so the
                    // shaft texture is cropped rather than stretched.
                    spriteBatch.Draw(shadowTexture[0], Global.GetBodyDrawPosition(body) + new Vector2(-6, 8), shadowTexture[0].Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(shadowTexture[0]) + new Vector2(155 - (int)((365 - width) / 2), 0), 1, 0, 0.6f);
                    spriteBatch.Draw(shadowTexture[1], Global.GetBodyDrawPosition(body) + new Vector2(-6, 8), new Rectangle((int)(365 - width), 0, (int)(width - 115), shadowTexture[1].Height), Color.White, body.Rotation, new Vector2(125 - (int)((365 - width) / 2), shadowTexture[1].Height / 2 + 0.5f), 1, 0, 0.6f);
                    spriteBatch.Draw(shadowTexture[2], Global.GetBodyDrawPosition(body) + new Vector2(-6, 8), shadowTexture[2].Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(shadowTexture[2]) + new Vector2(-151 + (int)((366 - width) / 2), 0), 1, 0, 0.6f);
                    spriteBatch.Draw(texture[0], Global.GetBodyDrawPosition(body), texture[0].Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(texture[0]) + new Vector2(155 - (int)((365 - width) / 2), 0), 1, 0, 0.59f);
                    spriteBatch.Draw(texture[1], Global.GetBodyDrawPosition(body), new Rectangle((int)(365 - width), 0, (int)(width - 115), texture[1].Height), Color.White, body.Rotation, new Vector2(125 - (int)((365 - width) / 2), texture[1].Height / 2), 1, 0, 0.59f);
                    spriteBatch.Draw(texture[2], Global.GetBodyDrawPosition(body), texture[2].Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(texture[2]) + new Vector2(-150 + (int)((365 - width) / 2), 0), 1, 0, 0.59f);
                }
                else
                {
                    // Glyphs store a null shadow and a Glyph with Size.None a null sprite, so both
                    // are checked. The sprite origin shift by umlautHeight / 2 is zero for every
                    // type but an Ä or Ö glyph.
                    if (shadowTexture[0] != null)
                    {
                        spriteBatch.Draw(shadowTexture[0], Global.GetBodyDrawPosition(body) + new Vector2(-2, 3), shadowTexture[0].Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(shadowTexture[0]), 1, 0, 0.6f);
                    }
                    if (texture[0] != null)
                    {
                        spriteBatch.Draw(texture[0], Global.GetBodyDrawPosition(body), texture[0].Bounds, Color.White, body.Rotation, Global.GetTextureCentroid(texture[0]) + new Vector2(0, umlautHeight / 2), 1, 0, 0.59f);
                    }
                    // Only Diamond and Renlevan paint an overlay, each with rotation 0 so it does
                    // not turn with the body. The diamond one sits offset by (10, -10) at depth
                    // 0.4, and the Renlevan one is centred at 0.69.
                    if (texture.Count() > 1 && texture[1] != null)
                    {
                        if (type == Type.Diamond)
                        {
                            spriteBatch.Draw(texture[1], Global.GetBodyDrawPosition(body) + new Vector2(10, -10), texture[1].Bounds, Color.White, 0, Global.GetTextureCentroid(texture[1]), 1, 0, 0.4f);
                        }
                        else if (type == Type.Renlevan)
                        {
                            spriteBatch.Draw(texture[1], Global.GetBodyDrawPosition(body), texture[1].Bounds, Color.White, 0, Global.GetTextureCentroid(texture[1]), 1, 0, 0.69f);
                        }
                    }
                }
            }
        }
    }
}
