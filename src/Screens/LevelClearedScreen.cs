/*
 * Popup shown when a level is cleared. The constructor passes the score to the level handler
 * through setScore, keeps the returned value as highscore, and adds three buttons. Activate loads
 * the LED sounds and decides whether an award popup should follow. The first button either goes to
 * the next level in the pack or, on the pack's last level, to pack selection. Replay and cancel
 * reset the parent gameplay screen, while the other buttons leave through the loading screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace.Screens
{
    /// <summary>
    /// The popup screen when a level is cleared, showing options for advancing or picking levels
    /// </summary>
    class LevelClearedScreen : PhonePopupScreen
    {
        int currentLevel;
        int currentPack;
        int currentScore;
        int highscore;
        ILevelHandler levelHandler;

        public LevelClearedScreen(GameplayScreen screen, int level, int pack, int score) : 
            base(screen, pack, level, score,
                "level_cleared", Localization.String_Transponder_Cleared, new Color(1, 216, 19))
        {
            levelHandler = screen.ScreenManager.Game.Services.GetService(typeof(ILevelHandler)) as ILevelHandler;
            List<GamePlayScreen.LevelInfo> levelInfoList = levelHandler.levelNames(pack);
            // The value returned by setScore is compared with the current score in Activate to
            // decide on the pack completion award.
            highscore = levelHandler.setScore(pack, level, score);

            currentPack = pack;
            currentLevel = level;
            currentScore = score;

            // If level is below the pack's level count, a next-level button is shown. Otherwise,
            // for example level 20 of a 20-level pack, a next-pack button takes the same position.
            if (level < levelInfoList.Count)
            {
                LabelButton nextButton = new LabelButton(new Vector2(105, 450), Localization.String_Button_NextLevel.ToUpper());
                nextButton.Tapped += nextButton_Tapped;
                MenuButtons.Add(nextButton);
            }
            else
            {
                LabelButton nextButton = new LabelButton(new Vector2(105, 450), Localization.String_Button_NextPack.ToUpper());
                nextButton.Tapped += packButton_Tapped;
                MenuButtons.Add(nextButton);
            }

            // The buttons are stacked 90 pixels apart, starting from the first button at y 450.
            LabelButton replayButton = new LabelButton(new Vector2(105, 540), Localization.String_Button_Replay.ToUpper());
            replayButton.Tapped += replayButton_Tapped;
            MenuButtons.Add(replayButton);

            LabelButton exitButton = new LabelButton(new Vector2(105, 630), Localization.String_Button_ExitLevel.ToUpper());
            exitButton.Tapped += exitButton_Tapped;
            MenuButtons.Add(exitButton);
        }

        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);
            
            fanfareDuration = 0;
            
            ledSoundID = audioPolicy.LoadSound("Matches_led");
            led2SoundID = audioPolicy.LoadSound("Matches_led_2nd");
            led3SoundID = audioPolicy.LoadSound("Matches_led_3rd");
            ledDuration = 800;
            
            // Clearing level 20 with a score equal to the returned highscore queues a completion
            // award coded as 10 plus the pack number, so pack 2 gives 12.
            if (currentLevel == 20 && highscore == currentScore)
            {
                awardPopup = 10 + currentPack;
            }

            // A score of 3 starts a scan of the pack's scores. If the first 20 are all at least 3,
            // awardPopup becomes 20 plus the pack, replacing any value set just above.
            if (highscore > 0 && currentScore == 3)
            {
                    List<int> tempScore = levelHandler.packScores(currentPack);
                    bool tempAll = true;

                    // Reads indexes 0 to 19, so packScores must return at least 20 entries.
                    for (int i = 0; i < 20; i++)
                    {
                        if (tempScore[i] < 3)
                        {
                            tempAll = false;
                            break;
                        }
                    }

                    if (tempAll)
                        awardPopup = 20 + currentPack;
            }
        }

        void replayButton_Tapped(object sender, EventArgs e)
        {
            // Replay resets the parent gameplay screen and closes this popup, without going
            // through the loading screen.
            screenParent.Reset(false);
            ExitScreen();
        }

        void exitButton_Tapped(object sender, EventArgs e)
        {
            // Each of these leaving handlers sets the song volume and the parent's hint before
            // loading the next screen.
            audioPolicy.SetSongVolume(1.0f, 0.05f);
            screenParent.setHint(0);
            LoadingScreen.Load(ScreenManager, false, PlayerIndex.One, currentPack, 0, new LevelSelectionScreen(currentPack));
        }

        void nextButton_Tapped(object sender, EventArgs e)
        {
            audioPolicy.SetSongVolume(1.0f, 0.05f);
            screenParent.setHint(0);
            // Starts a new gameplay screen for the following level of the same pack.
            LoadingScreen.Load(ScreenManager, true, PlayerIndex.One, currentPack, currentLevel + 1, new GameplayScreen(currentPack, currentLevel + 1));
        }

        void packButton_Tapped(object sender, EventArgs e)
        {
            audioPolicy.SetSongVolume(1.0f, 0.05f);
            screenParent.setHint(0);
            LoadingScreen.Load(ScreenManager, false, PlayerIndex.One, 0, 0, new LevelPackSelectionScreen());
        }

        /// <summary>
        /// Event handler for when the Cancel entry is selected.
        /// </summary>
        protected override void OnCancel()
        {
            // Cancelling behaves like replay: the parent level is reset before the base cancel
            // closes the popup.
            screenParent.Reset(false);
            base.OnCancel();
            
        }
    }
}
