/*
 * Checks that the game's content loads for each screen. Each of the six packs gets its level
 * selection and its first level, which must come up with matches and a positive bronze target. The
 * level handler must report six packs of twenty level names. Every other full screen is then shown
 * alone, and each popup is pushed over a running level for three frames before it is taken off
 * again.
 */
using System;
using System.Linq;
using GameStateManagement;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens;
using Microsoft.Xna.Framework;
using Xunit;

namespace Collapsticks.Tests
{
    [Collection("Game")]
    public class ContentTests
    {
        readonly GameFixture game;

        public ContentTests(GameFixture game)
        {
            this.game = game;
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(5)]
        [InlineData(6)]
        public void EachPacksLevelSelectionAndFirstLevelComeUp(int pack)
        {
            // Show clears the stack first, so the level selection comes up alone and is then
            // replaced by the level.
            ScreenSteps.Show(game, new LevelSelectionScreen(pack));
            GameplayScreen play = new GameplayScreen(pack, 1);
            ScreenSteps.Show(game, play);
            // The level's fields are read inside Do, on the game's thread, after Show's frames
            // have let the level load.
            Assert.True(game.Do(() => play.level.matches.Count > 0 && play.level.bronzeTarget > 0));
        }

        [Fact]
        public void EveryOtherScreenComesUpAndTheLevelHandlerListsSixPacksOfTwenty()
        {
            ILevelHandler levels = game.Do(() => game.LevelHandler);
            Assert.Equal(6, game.Do(() => levels.packData().Count));
            Assert.All(Enumerable.Range(1, 6), pack => Assert.Equal(20, game.Do(() => levels.levelNames(pack).Count)));

            foreach (GameScreen screen in new GameScreen[] { new SplashScreen(game.Game), new PhoneMainMenuScreen(),
                new LevelPackSelectionScreen(), new AwardScreen(), new PurchaseScreen() })
                ScreenSteps.Show(game, screen);

            GameplayScreen play = new GameplayScreen(1, 1);
            ScreenSteps.Show(game, play);
            foreach (Func<GameScreen> popup in new Func<GameScreen>[] { () => new PhonePauseScreen(play, 1, 1),
                () => new LevelClearedScreen(play, 1, 1, 3), () => new LevelFailedScreen(play, 1, 1),
                () => new AwardPopupScreen(9, 1), () => new CreditsScreen(game.Game, play) })
            {
                // The factory runs inside Do, so each popup is built and added on the game's
                // thread, next to its level.
                GameScreen screen = game.Do(() =>
                {
                    GameScreen over = popup();
                    game.ScreenManager.AddScreen(over, PlayerIndex.One);
                    return over;
                });
                game.Frames(3);
                // Removing each popup after its frames keeps the level as the only screen under
                // the next one.
                game.Do(() => game.ScreenManager.RemoveScreen(screen));
            }
        }
    }
}
