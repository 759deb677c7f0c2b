/*
 * A popup saying a level pack is locked; its only button acts like cancel, loading the level pack
 * selection screen through a loading screen and removing this popup.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace.Screens
{
    class PurchaseScreen : PhoneTextMenuScreen
    {
        #region Constructor
        public PurchaseScreen()
            : base("LevelPack Locked")
        {
            IsPopup = true;

			Button lockedButton = new TextButton("Clear all levels\nin previous level pack\nto unlock this level pack");
			lockedButton.Tapped += cancelButton_Tapped;
			MenuButtons.Add(lockedButton);

			// Keeps this popup out of serialized screen state.
			IsSerializable = false;
        }
        #endregion

		void cancelButton_Tapped(object sender, EventArgs e)
		{
			OnCancel();
		}

		protected override void OnCancel()
		{
			// The selection screen is queued for loading before this popup removes itself.
			LoadingScreen.Load(ScreenManager, false, null, 0, 0, new GameScreen[] 
			{ 
				new LevelPackSelectionScreen() 
			});
			ScreenManager.RemoveScreen(this);
			base.OnCancel();
		}



    }

}
