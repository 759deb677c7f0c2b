/*
 * The level-failed popup: it records a score of 0 for the level, then offers Replay, a once-a-day
 * Hint and Exit Level buttons stacked 90 px apart from Y 450. The hint counts as used when the
 * stored day of year equals today's; in that case the hint button is left out and a smaller
 * background is used. Activate uses the fail sound as the fanfare and its length as the fanfare
 * wait.
 */
using System;
using GameStateManagement;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace MatchRemoveGame2NameSpace.Screens
{
    internal class LevelFailedScreen : PhonePopupScreen
    {
        private ILevelHandler levelHandler;    //!< Content handler of overall leaderboards
        private LevelScoreList scorelist;   //!< Pack-wide leaderboards

        /* The constructor for level failed screens */
        public LevelFailedScreen(GameplayScreen screen, int levelPack, int level)
            : base(screen, levelPack, level, 0,"level_failed", Localization.String_Transponder_Failed, new Color(255, 30, 0))
        {
            levelHandler = screen.ScreenManager.Game.Services.GetService(typeof(ILevelHandler)) as ILevelHandler;
            levelHandler.updateHighscores(levelPack, level, 0);
            scorelist = levelHandler.getScoreList();
            // When the hint is already used today, the smaller background matches the two-button
            // layout.
            if (scorelist.hintUsed == System.DateTime.Now.DayOfYear)
                BackgroundContentString = "background_popup_small";

            // Next free Y offset below the first button. It grows by 90 only when the hint button
            // is added, so Exit sits at 540 or 630.
            int topEntry = 90;
            // Create our menu entries.
            LabelButton replayButton = new LabelButton(
                    new Vector2(105, 450),
                    Localization.String_Button_Replay.ToUpper());
            replayButton.Tapped += replayButton_Tapped;
            MenuButtons.Add(replayButton);

            LabelButton hintButton;
            if (scorelist.hintUsed != System.DateTime.Now.DayOfYear)
            {
                hintButton = new LabelButton(
                        new Vector2(105, 450+topEntry),
                        Localization.String_Button_Hint);
                hintButton.Tapped += hintButton_Tapped;
                MenuButtons.Add(hintButton);
                topEntry += 90;
            }

            LabelButton cancelButton = new LabelButton(
                    new Vector2(105, 450+topEntry),
                    Localization.String_Button_ExitLevel);
            cancelButton.Tapped += exitButton_Tapped;
            MenuButtons.Add(cancelButton);
        }

        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);
            // Runs after base Activate, which sets audioPolicy, and before the Fanfare step in
            // Update, which reads fanfareDuration.
            fanfareSoundID = audioPolicy.LoadSound("Matches_fail");					// load from audio
            fanfareDuration = audioPolicy.GetSoundDuration(fanfareSoundID);   // get sound duration
        }
        #region Handle Input
        /// <summary>
        /// Event handler for when the Hint entry is selected.
        /// </summary>
        private void hintButton_Tapped(object sender, EventArgs e)
        {
            // Stamps today so the hint button is not offered again on later failures today, then
            // restarts the level with the hint on.
            scorelist.hintUsed = DateTime.Now.DayOfYear;
            screenParent.Reset(true);
            ExitScreen();
        }

        private void replayButton_Tapped(object sender, EventArgs e)
        {
            screenParent.Reset(false);
            ExitScreen();
        }

        private void exitButton_Tapped(object sender, EventArgs e)
        {
            // Leaves through the loading screen to the pack's level selection rather than through
            // ExitScreen, so the volume is restored here directly.
            LoadingScreen.Load(ScreenManager, false, null, screenParent.packNum, screenParent.levelNum, new LevelSelectionScreen(screenParent.packNum));
            screenParent.setHint(0);
            audioPolicy.SetSongVolume(1f, 0.05f);
        }

        protected override void OnCancel()
        {
            // Back replays the level, and base OnCancel then closes the popup.
            screenParent.Reset(false);
            base.OnCancel();
        }
        #endregion
    }
}
