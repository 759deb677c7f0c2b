/*
 * Checks that a level written with saveLevel replaces the shipped one when that level is opened
 * for play. The test edits level 1-1, saves it twice, then opens it through LoadingScreen and
 * reads the level held by the GameplayScreen. Storage is cleared again in a finally block as soon
 * as the screen appears, so the edited copy is removed even if the wait fails.
 */
using System.Linq;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens.GamePlayScreen;
using Microsoft.Xna.Framework;
using Xunit;

namespace Collapsticks.Tests
{
    [Collection("Game")]
    public class LevelDataTests
    {
        readonly GameFixture game;

        public LevelDataTests(GameFixture game)
        {
            this.game = game;
        }

        // The second save is shorter than the first: the copy read back must be the second one whole.
        [Fact]
        public void ALevelSavedBySaveLevelIsPlayedInsteadOfTheShippedOne()
        {
            GameFixture.ClearStorage();
            game.Restart();
            game.Do(() =>
            {
                ILevelHandler handler = game.LevelHandler;
                Level level = handler.loadLevel(1, 1);
                Assert.Equal("1-1", level.name);
                Assert.Equal(5, level.matches.Count);

                level.name = "edited";
                level.matches.RemoveAt(0);
                handler.saveLevel(1, 1, level);
                // After this second removal three of the five shipped matches remain, which is the
                // count the opened screen must show.
                level.matches.RemoveAt(0);
                handler.saveLevel(1, 1, level);

                // Level 1-2 still loads with its shipped name, so the saves changed only 1-1.
                Assert.Equal("1-2", handler.loadLevel(1, 2).name);
                LoadingScreen.Load(game.ScreenManager, true, PlayerIndex.One, 1, 1, new GameplayScreen(1, 1));
            });

            try
            {
                game.Until(() => game.ScreenManager.GetScreens().OfType<GameplayScreen>().Any(), 150);
            }
            finally
            {
                GameFixture.ClearStorage(); // the edited level must not reach other tests
            }
            GameplayScreen screen = game.Screens.OfType<GameplayScreen>().First();
            game.Do(() =>
            {
                Assert.Equal("edited", screen.level.name);
                Assert.Equal(3, screen.level.matches.Count);
            });
        }
    }
}
