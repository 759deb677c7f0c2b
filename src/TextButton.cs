/*
 * Two buttons drawn with the screen manager's sprite batch, font and blank texture. TextButton
 * fills its rectangle, outlines it with four strips and centres its upper-cased text, all scaled
 * by the inherited Alpha and shifted down by verticalOffset. BooleanTextButton keeps a flag, flips
 * it on each tap and rewrites its label as "option: On/Off" before handing the tap to the base
 * class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
    class TextButton : Button
    {
        public string Text = "Button";

        public Color BorderColor = Color.Transparent;
        public Color FillColor = Color.Transparent;
        public int BorderThickness;

        /// <summary>
        /// Multiplying an XNA Color by 0.8 scales all four channels, alpha included, so the grey
        /// text is drawn at 80% strength.
        /// </summary>
        public Color TextColor = new Color(60, 60, 60) * 0.8f;

        public TextButton(string text)
        {
            Text = text;
        }

        public override void Draw(GameScreen screen, int verticalOffset)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;
            SpriteFont font = screen.ScreenManager.Font;
            Texture2D blank = screen.ScreenManager.BlankTexture;
            // Position and Size are truncated to whole pixels; verticalOffset is added to each Y
            // below and is not part of this rectangle.
            Rectangle rect = new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X,
                                          (int)Size.Y);

            // The blank texture is stretched over the rectangle. With the default Transparent
            // colours, nothing visible is drawn until FillColor or BorderColor is set.
            spriteBatch.Draw(blank, new Rectangle(rect.Left, rect.Top + verticalOffset, rect.Width, rect.Height), FillColor * Alpha);

            // Draw the 4 different borders
            spriteBatch.Draw(blank, new Rectangle(rect.Left, rect.Top + verticalOffset,
                                rect.Width, BorderThickness), BorderColor * Alpha);
            // Each border strip lies inside the rectangle and is BorderThickness wide, so the
            // corners overlap; a thickness of 0 draws no border.
            spriteBatch.Draw(blank, new Rectangle(rect.Left, rect.Top + verticalOffset,
                                BorderThickness, rect.Height), BorderColor * Alpha);

            spriteBatch.Draw(blank, new Rectangle(rect.Right - BorderThickness, rect.Top + verticalOffset,
                                BorderThickness, rect.Height), BorderColor * Alpha);
            spriteBatch.Draw(blank, new Rectangle(rect.Left, rect.Bottom - BorderThickness + verticalOffset,
                                rect.Width, BorderThickness), BorderColor * Alpha);

            // Draw text
            Vector2 size = font.MeasureString(Text.ToUpper());
            // The string is measured upper-cased because it is drawn that way. For example, a
            // 200×50 rectangle at the origin with 80×20 text gives the position (60, 15).
            Vector2 pos = new Vector2(rect.Center.X, rect.Center.Y) - size / 2;

            // The position is snapped to whole pixels so the glyphs land on pixel boundaries.
            pos.X = (int)pos.X;
            pos.Y = (int)pos.Y + verticalOffset;

            spriteBatch.DrawString(font, Text.ToUpper(), pos, TextColor * Alpha);
        }
    }

    class BooleanTextButton : TextButton
    {
        string option;
        bool value;

        public BooleanTextButton(string option, bool value)
            : base(option)
        {
            this.option = option;
            this.value = value;

            // Overwrites the plain option text passed to the base constructor, so the label shows
            // the state from the start, e.g. "Sound: On".
            GenerateText();
        }

        protected override void OnTapped()
        {
            // The flag and label change before base.OnTapped, so whatever that call triggers
            // already sees the new value and text.
            value = !value;
            GenerateText();

            base.OnTapped();
        }

        private void GenerateText()
        {
            Text = string.Format("{0}: {1}", option, value ? "On" : "Off");
        }
    }
}
