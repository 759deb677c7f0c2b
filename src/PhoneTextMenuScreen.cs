/*
 * Lays out a column of text buttons centred on the screen and draws them shifted by a vertical
 * scroll value; popups also get a title that fades and slides with the screen transition. Activate
 * places every button before the base activation runs, and Draw renders the buttons and the popup
 * title in one sprite batch before handing over to the base draw.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
    class PhoneTextMenuScreen : PhoneMenuScreen
    {
        #region Fields
        public int verticalOffset;
        #endregion

        public PhoneTextMenuScreen(string title)
            : base(title)
        {
            // The |= keeps any gestures the base constructor already enabled and adds flick and
            // vertical drag.
            EnabledGestures |= GestureType.Flick | GestureType.VerticalDrag;
            verticalOffset = 0;
        }

        public override void Activate(bool instancePreserved)
        {
            Vector2 position;
            // The start Y is raised 40 per button so the column sits about the centre; with centre
            // Y 400 and three buttons a popup starts at 250 and a full screen at 280, so popups
            // sit 30 higher.
            if (IsPopup)
                position = new Vector2(0, ScreenManager.GraphicsDevice.Viewport.Bounds.Center.Y - 30 - 40 * MenuButtons.Count);
            else
                position = new Vector2(0, ScreenManager.GraphicsDevice.Viewport.Bounds.Center.Y - 40 * MenuButtons.Count);

            float x = ScreenManager.GraphicsDevice.Viewport.Bounds.Center.X;

            for (int i = 0; i < MenuButtons.Count; i++)
            {
                Button b = MenuButtons[i];
                // Each button is centred on x, and SetTapArea runs after Position changes so its
                // touch area matches the new spot.
                b.Position = new Vector2(x - b.Size.X / 2, position.Y);
                b.SetTapArea();

                // move down for next entry
                position.Y += b.Size.Y * 1;
            }

            base.Activate(instancePreserved);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Handle base level input actions
            base.HandleInput(gameTime, input);
        }

        #region Drawing

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice gc = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont spriteFont = ScreenManager.Font;

            spriteBatch.Begin();

            // The foreach casts every entry to TextButton, so any other Button type in MenuButtons
            // would throw InvalidCastException; verticalOffset shifts every button by the same
            // amount.
            foreach (TextButton b in MenuButtons)
            {
                b.Draw(this, verticalOffset);
            }

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Draw the menu title
            if (IsPopup)
            {
                Vector2 titlePosition = new Vector2(gc.Viewport.Width / 2, 140);
                Vector2 titleOrigin = spriteFont.MeasureString(menuTitle) / 2;
                Color titleColor = new Color(255, 255, 255) * TransitionAlpha;
                float titleScale = 1.25f;

                // At TransitionPosition 0.5 the offset is 0.25, so the title rises 25 pixels above
                // its resting Y of 140 and reaches it when the transition ends.
                titlePosition.Y -= transitionOffset * 100;

                spriteBatch.DrawString(spriteFont, menuTitle, titlePosition, titleColor, 0,
                titleOrigin, titleScale, SpriteEffects.None, 0);
            }

            spriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion
    }
}
