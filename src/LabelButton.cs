/*
 * A labelled button with two layouts: a press button whose image sits at the right end of a 275x80
 * area, and an on/off switch that flips on every tap. The constructor fixes the tap areas and
 * drawing positions once from Position, so moving the button later needs new rectangles. A tap
 * goes through the base HandleTap, which calls the overridden OnTapped to toggle the switch before
 * raising Tapped. Draw then picks the texture from Locked or the current setting.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
    class LabelButton : Button
    {
        public enum OnOffValue
        {
            On,
            Off
        }
        public enum LabelButtonType
        {
            PressButton,
            OnOffButton,
        }

        // Storage containers
        public bool Locked; //!< Is button locked
        public Texture2D buttonTexture;
        public Vector2 texturePosition;
        public Vector2 labelPosition;
        public LabelButtonType ButtonType;
        /// <summary>
        /// Defaults to On, the first enum member, until SetOnOffValue or a tap changes it.
        /// </summary>
        public OnOffValue OnOffSetting;

        /// <summary>
        /// Constructs a new button for use in the main and level selection screens.
        /// </summary>
        public LabelButton(Vector2 position, string labelText)
            : this(position, labelText, LabelButtonType.PressButton, 0)
        {
        }

        public string LabelText = "Button";  //!< Button label string

        /// <summary>
        /// Constructs a new button for use in the main and level selection screens.
        /// </summary>
        public LabelButton(Vector2 position, string labelText, LabelButtonType type, int imageOffset)
        {
            // The label is stored upper-cased, so callers may pass text in any case.
            LabelText = labelText.ToUpper();
            Position = position;
            
            Size = new Vector2(275, 80);
            ButtonType = type;

            if (ButtonType == LabelButtonType.PressButton)
            {
                // The image box is 80x70 at the right end, pulled left by imageOffset. For
                // example, position (105,450) with offset 0 gives a tap area at (300,458) and the
                // texture at (300,450).
                TapArea = new Rectangle((int)Position.X + (int)Size.X - 80 - imageOffset, (int)Position.Y + 8, 80, 70);
                texturePosition = new Vector2(TapArea.X, TapArea.Y - 8);
            }
            else if (ButtonType == LabelButtonType.OnOffButton)
            {
                // The switch tap area starts 10 px left of the right edge, and SetOnOffValue later
                // moves its X to match the switch side.
                TapArea = new Rectangle((int)Position.X + (int)Size.X - 10, (int)Position.Y + 5, 80, 70);
                texturePosition = new Vector2(Position.X + Size.X - 116, Position.Y + 10);
            }

            labelPosition = new Vector2(Position.X, Position.Y + 20);
            // Tapping the 170x35 area of the label text also counts as tapping the button.
            SecondaryTapArea = new Rectangle((int)labelPosition.X, (int)labelPosition.Y, 170, 35);
        }

        /// <summary>
        /// Only switch buttons react. For a button at X 105, the tap area moves to X 320 when On
        /// and to X 250 when Off. Press buttons ignore the call.
        /// </summary>
        public void SetOnOffValue(OnOffValue value)
        {
            if (ButtonType == LabelButtonType.OnOffButton)
            {
                OnOffSetting = value;
                if (OnOffSetting == OnOffValue.On)
                    TapArea.X = (int)Position.X + (int)Size.X - 60;
                else
                    TapArea.X = (int)Position.X + (int)Size.X - 130;
            }
        }

        /// <summary>
        /// The setting is toggled before Tapped is raised, so handlers already read the new value.
        /// </summary>
        protected override void OnTapped()
        {
            if (ButtonType == LabelButtonType.OnOffButton)
            {
                OnOffValue value;
                if (OnOffSetting == OnOffValue.Off)
                    value = OnOffValue.On;
                else
                    value = OnOffValue.Off;

                SetOnOffValue(value);
            }
            base.OnTapped();
        }
        #region Draw
        /// <summary>
        /// Draw a label button
        /// </summary>
        /// <param name="screen">Screen to draw on</param>
        /// <param name="verticalOffset">Vertical offset relative to the anchor position</param>
        public override void Draw(GameScreen screen, int verticalOffset)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;
            SpriteFont font = screen.ScreenManager.titleFont;
            Texture2D commonButtonTexture = screen.ScreenManager.commonButton;
            Texture2D commonButtonLockTexture = screen.ScreenManager.commonButtonLid;
            Texture2D onTexture = screen.ScreenManager.onButton;
            Texture2D offTexture = screen.ScreenManager.offButton;

            if (ButtonType == LabelButtonType.PressButton)
            {
                if (Locked)
                    buttonTexture = commonButtonLockTexture;
                else
                    buttonTexture = commonButtonTexture;
            }
            else if (ButtonType == LabelButtonType.OnOffButton)
            {
                if (OnOffSetting == OnOffValue.On)
                    buttonTexture = onTexture;
                else
                    buttonTexture = offTexture;
            }

            Vector2 verticalOffsetVector = new Vector2(0, verticalOffset);
            // Alpha scales the white tint, fading the texture with the screen transition.
            // verticalOffset moves texture and label together but not the tap areas.
            spriteBatch.Draw(buttonTexture, texturePosition + verticalOffsetVector, Color.White * Alpha);

            // A light shadow one pixel down-left is drawn only above 0.8 alpha, and with alpha
            // squared, so it drops out early during fades. The dark label is drawn on top of it.
            if (Alpha > 0.8)
                spriteBatch.DrawString(font, LabelText, labelPosition + new Vector2(-1, 1) + verticalOffsetVector, new Color(193, 193, 193) * (float)Math.Pow(Alpha, 2));
            spriteBatch.DrawString(font, LabelText, labelPosition + verticalOffsetVector, new Color(48, 48, 48) * Alpha);
        }
        #endregion
    }
}
