/*
 * Checks via the shared game fixture that a restarted game shows exactly one screen, a splash
 * screen.
 */
using MatchRemoveGame2NameSpace;
using Xunit;

namespace Collapsticks.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheGameStartsWithTheSplashScreen()
        {
            // Restart first, because the Game collection shares this fixture across test classes.
            game.Restart();
            game.Frames(5);

            Assert.IsType<SplashScreen>(Assert.Single(game.Screens));
        }
    }
}
