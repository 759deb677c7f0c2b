/*
 * Plays shipped levels by touch and checks how a level ends: the best score and unlocked levels
 * stored after the cleared popup, the pack award after level 20, and the hint offered once a day
 * on the failed popup. Each test starts with game.Play and moves between screens by tapping popup
 * rows and waiting for the next screen. Glowing finds the matches the hint points at by reading
 * every match's private hintGlow field one frame apart.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input.Touch;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens;
using Xunit;

namespace Collapsticks.Tests
{
    // Level 1-3: match 1 (hint 1) holds match 0 over the floor's left edge, match 3 (hint 2) holds
    // match 2 over the right edge; level 1-20: hints 1, 2, 3 are matches 0, 4 and 7. The popups'
    // buttons are tapped by row (LevelPlayer.TapButton).
    [Collection("Game")]
    public class LevelEndTests
    {
        readonly GameFixture game;

        public LevelEndTests(GameFixture game)
        {
            this.game = game;
        }

        int[] Glows(GameplayScreen screen)
        {
            // Reflection reads hintGlow from each match in list order, so each array index is that
            // match's number.
            return game.Do(() => screen.level.matches.Select(m => GameFixture.Field<int>(m, "hintGlow")).ToArray());
        }

        /// <summary>The matches drawn glowing: their glow changes from one frame to the next.</summary>
        int[] Glowing(GameplayScreen screen)
        {
            int[] before = Glows(screen);
            game.Frames(1);
            int[] after = Glows(screen);
            // A match counts as glowing when its value changed over the frame; for example,
            // {0,5,0} followed by {0,6,0} gives {1}.
            return Enumerable.Range(0, before.Length).Where(i => before[i] != after[i]).ToArray();
        }

        GameplayScreen FailAndTakeTheHint(GameplayScreen screen)
        {
            // Tapping the box with matches left makes the level fail, and row 1 of the failed
            // popup takes the hint. The method then waits until the restarted level accepts input.
            game.TapBox();
            game.Until<LevelFailedScreen>(150);
            game.TapButton(1);
            return game.UntilLevelTakesInput(120);
        }

        [Fact]
        public void ClearingALevelKeepsItsScoreAndOpensTheNextLevel()
        {
            GameplayScreen screen = game.Play(1, 3);

            game.Take(screen, 1, 3);
            game.Until<LevelClearedScreen>(150);
            // Taking hint matches 1 and 3 stores a best of 3 for 1-3.
            Assert.Equal(3, game.Best(1, 3));
            Assert.Equal(1, game.Scores().unlockedLevels);

            game.TapButton(2);
            game.Until<LevelSelectionScreen>(120);
            game.Tap(60, 285);
            game.Frames(30);
            Assert.IsType<LevelSelectionScreen>(game.Screens.Last());
            game.Tap(290, 220);
            Assert.Equal(4, game.UntilLevelTakesInput(150).levelNum);
        }

        [Fact]
        public void ReplayingALevelWorseKeepsTheBestScore()
        {
            GameplayScreen screen = game.Play(1, 3);
            game.Take(screen, 1, 3);
            game.Until<LevelClearedScreen>(150);

            game.TapButton(1);
            game.UntilLevelTakesInput(120);
            // Replay puts every match back. Taking three matches this time must leave the stored
            // best at 3.
            Assert.False(game.Do(() => screen.level.matches.Any(m => m.IsRemoved())));
            game.Take(screen, 1, 2, 3);
            game.Until<LevelClearedScreen>(150);

            Assert.Equal(3, game.Best(1, 3));
            Assert.Equal(1, game.Scores().unlockedLevels);
            game.TapButton(0);
            Assert.Equal(4, game.UntilLevelTakesInput(150).levelNum);
        }

        [Fact]
        public void ClearingLevelTwentyGivesThePackAwardAndOffersTheNextPack()
        {
            GameplayScreen screen = game.Play(1, 20);

            game.Take(screen, 0, 4, 7);
            game.Until<LevelClearedScreen>(150);
            AwardPopupScreen award = game.Until<AwardPopupScreen>(240);
            // The award type is read from the popup's private field. The release at 240,400 leads
            // back to the cleared popup.
            Assert.Equal(11, game.Do(() => GameFixture.Field<int>(award, "type")));

            game.Touch(TouchLocationState.Released, 240, 400);
            game.Until<LevelClearedScreen>(120);
            game.TapButton(0);
            game.Until<LevelPackSelectionScreen>(150);
        }

        [Fact]
        public void TheHintIsOfferedOnceADayAndTheMatchToTakeGlows()
        {
            GameplayScreen screen = game.Play(1, 3);

            FailAndTakeTheHint(screen);
            // The hint is stamped with today's day of the year. It restarts the level with nothing
            // removed and lights only match 1.
            Assert.Equal(DateTime.Now.DayOfYear, game.Scores().hintUsed);
            Assert.False(game.Do(() => screen.level.matches.Any(m => m.IsRemoved())));
            Assert.Equal(new[] { 1 }, Glowing(screen));

            // With today's hint already used, row 1 of the second failure goes to level selection.
            game.TapBox();
            game.Until<LevelFailedScreen>(150);
            game.TapButton(1);
            game.Until<LevelSelectionScreen>(120);
        }

        [Fact]
        public void TakingTheHintedMatchMovesTheGlowOnAndAnotherMatchEndsIt()
        {
            GameplayScreen screen = FailAndTakeTheHint(game.Play(1, 3));

            game.Take(screen, 1);
            // Taking the glowing match 1 moves the glow to match 3. Taking match 2, which no hint
            // names, ends the glow.
            Assert.Equal(new[] { 3 }, Glowing(screen));

            game.Take(screen, 2);
            Assert.Empty(Glowing(screen));
        }
    }
}
