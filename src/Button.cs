using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// Base tappable element with a main and a secondary hit rectangle that raises Tapped on a hit.
    /// Both Draw overloads draw nothing here.
    /// </summary>
    class Button
    {
        public Rectangle TapArea; //!< Area for tap handling
        public Rectangle SecondaryTapArea;  //!< Secondary area for tap handling
        public float Alpha; //!< Item specific transition alpha blend
        public event EventHandler<EventArgs> Tapped;    //!< Tap event handler
        public Vector2 Position = Vector2.Zero; //!< position of button in pixels
        public Vector2 Size = new Vector2(250, 75); //!< button size in pixels

        /// <summary>
        /// Constructs a new button.
        /// </summary>
        public Button()
        {
            // Field initializers have already run, so the area starts at the origin with the
            // default 250x75 size.
            SetTapArea();
        }

        /// <summary>
        /// Set tap area corresponding to drawn size.
        /// </summary>
        public void SetTapArea()
        {
            // Position and Size are truncated to ints. Call this again after changing either, or
            // taps keep hitting the old area.
            TapArea = new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X, (int)Size.Y);
            // A zero-size rectangle contains no point, so the secondary area stays inactive until
            // a subclass sets it.
            SecondaryTapArea = new Rectangle(0, 0, 0, 0);
        }
        #region tap event handlers
        // Called when the menu entry is selected.
        protected virtual void OnTapped()
        {
            if (Tapped != null)
                Tapped(this, EventArgs.Empty);
        }

        public bool HandleTap(Point tap)
        {
            if (TapArea.Contains(tap) || SecondaryTapArea.Contains(tap)) 
            {
                OnTapped();
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Draw the menu entry
        /// </summary>
        public virtual void Draw(GameScreen screen)
        {
        }

        /// <summary>
        /// Draw the menu entry with a vertical offset from its anchor position
        /// </summary>
        public virtual void Draw(GameScreen screen, int verticalOffset)
        {
        }
    }
}
