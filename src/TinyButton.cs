#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;
#endregion

namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// Helper class represents a Tap-able button with a texture in the game
    /// </summary>
    class TinyButton : Button
    {
        #region Properties
        /// <summary>
        /// Texture
        /// </summary>
        public Texture2D buttonTexture;
        #endregion

        #region General
        /// <summary>
        /// Constructor
        /// </summary>
        public TinyButton(Vector2 position, Texture2D texture)
        {
            //Set buttons position
            Position = position;

            // The tap area is a fixed 56x56 whatever the texture's size.
            this.buttonTexture = texture;

            //Set the button size - as small as their texture is, but to bigger tap areas
            Size = new Vector2(56, 56);

            //Set the tap area center to correspond with the position coordinates
            SetTapArea();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Method for handling taps on the button
        /// </summary>
        protected override void OnTapped()
        {
            // Adds nothing to the base tap handling.
            base.OnTapped();
        }

        /// <summary>
        /// Method for drawing the button
        /// </summary>
        /// <param name="screen">The screen that this object belong to</param>
        public override void Draw(GameScreen screen)
        {
            //Get screenmanager and spritebatch
            ScreenManager screenManager = screen.ScreenManager;
            // Alpha tints all three color channels while the color stays fully opaque. The button
            // therefore darkens toward black during transitions rather than turning transparent.
            SpriteBatch spriteBatch = screenManager.SpriteBatch;

            //Draw the button on transition alpha amount
            spriteBatch.Draw(buttonTexture, Position, new Color(Alpha, Alpha, Alpha));
        }

        #endregion
    }
}
