/*
 * Draws one square level tile: a plain or locked box, the centred level number with a light
 * shadow, and three score lights above it. The tap area is set once in the constructor from the
 * position and the 84x84 size.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
    class LevelButton : Button
    {
        // Storage containers
        public int Level; //!< Level number
        public int Score; //!< Achieved score
        public bool Locked; //!< Is level locked?

        /// <summary>
        /// Constructs a new button for use in the level selection screen.
        /// </summary>
        public LevelButton(Vector2 position, int level, int score, bool locked)
        {
            Position = position;
            Level = level;
            Score = score;
            Locked = locked;
            Size = new Vector2(84, 84);
            SetTapArea();
        }
        #region Draw
        /// <summary>
        /// Draw a level button
        /// </summary>
        /// <param name="screen">Current gameplay screen to draw to</param>
        public override void Draw(GameScreen screen)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;
            SpriteFont font = screen.ScreenManager.buttonFont;
            Texture2D levelBox = screen.ScreenManager.commonButton;
            Texture2D levelBoxLock = screen.ScreenManager.commonButtonLid;
            Texture2D greenLightTexture = screen.ScreenManager.greenLightOn;

            if (!Locked)
                spriteBatch.Draw(levelBox, Position, Color.White * Alpha);
            else
                spriteBatch.Draw(levelBoxLock, Position, Color.White * Alpha);

            // Draw the level number
            string levelString = Level.ToString();
            // The number is centred on the point (43,45) inside the tile by subtracting half its
            // measured size.
            Vector2 origin = new Vector2(Position.X + 43, Position.Y + 45);
            origin -= font.MeasureString(levelString) / 2;
            spriteBatch.DrawString(font, levelString,
                origin + new Vector2(-1, 1), new Color(220, 220, 220) * (float)Math.Pow(Alpha, 2));
            spriteBatch.DrawString(font, levelString,
                origin, new Color(57, 31, 39) * Alpha);

            // Draw score LEDs
            Vector2 greenLightPosition = new Vector2(Position.X + 50, Position.Y - 5);
            // Lights switch to off at index Score and stay off: Score 2 draws on, on, off; Score 0
            // draws all off; 3 or more draws all on.
            for (ushort i = 0; i < 3; i++)
            {
                if (Score == i)
                    greenLightTexture = screen.ScreenManager.greenLightOff;
                spriteBatch.Draw(greenLightTexture, greenLightPosition, Color.White * Alpha);
                // Lights are 40 px apart, the first 50 px right of the tile and 5 px above it.
                greenLightPosition.X += 40;
            }
        }
        #endregion
    }
}
