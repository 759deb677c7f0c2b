/*
 * Pause popup shown over a gameplay level, with three buttons stacked vertically. Resume closes
 * the popup, replay resets the level and then closes it, and exit goes through a loading screen to
 * the level selection for the current pack. The MenuButtons list, OnCancel and the parent gameplay
 * screen all come from the base popup.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;
#endregion


namespace MatchRemoveGame2NameSpace
{
	class PhonePauseScreen : PhonePopupScreen
	{
		#region Initialization
		public PhonePauseScreen(GameplayScreen screen, int levelPack, int level)
			: base(screen, levelPack, level, 0, "level_paused", Localization.String_Transponder_Paused, new Color(199, 197, 57))
		{
			// Vertical spacing between buttons, which puts them at y 450, 540 and 630 at the same
			// x of 105.
			const int gap = 90;
			
			LabelButton resumeButton = new LabelButton(
				new Vector2(105, 450),
				Localization.String_Button_Resume.ToUpper()
			);
			
			resumeButton.Tapped += resumeButton_Tapped;
			MenuButtons.Add(resumeButton);
			
			LabelButton replayButton = new LabelButton(
				new Vector2(105, 450 + gap),
				Localization.String_Button_Replay.ToUpper()
			);
			
			replayButton.Tapped += replayButton_Tapped;
			MenuButtons.Add(replayButton);
			
			LabelButton exitButton = new LabelButton(
				new Vector2(105, 450 + gap*2),
				
				"Exit Level"
			);
			
			exitButton.Tapped += exitButton_Tapped;
			MenuButtons.Add(exitButton);
		}
		#endregion

		#region Handle Input
		private void resumeButton_Tapped(object sender, EventArgs e)
		{
			// OnCancel is all resume needs, since dismissing the popup returns control to the
			// gameplay screen beneath it.
			OnCancel();
		}
		
		private void replayButton_Tapped(object sender, EventArgs e)
		{
			// Highscores are updated with 0 for this pack and level before the reset, then
			// OnCancel dismisses the popup so play continues on the reset level.
			screenParent.levelHandler.updateHighscores(LevelPack, Level, 0);
			screenParent.Reset(false);
			OnCancel();
		}
		
		private void exitButton_Tapped(object sender, EventArgs e)
		{
			audioPolicy.SetSongVolume(1, 0.05f);
			screenParent.setHint(0);
			
			// The level selection screen is built for the parent's current pack number, so exiting
			// returns to the same pack the player was in.
			LoadingScreen.Load(ScreenManager, false, null, screenParent.packNum, 0, new MatchRemoveGame2NameSpace.Screens.LevelSelectionScreen(screenParent.packNum));
		}
		#endregion
	}
}
