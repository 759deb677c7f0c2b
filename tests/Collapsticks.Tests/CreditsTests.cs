using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens;
using Xunit;

namespace Collapsticks.Tests
{
    [Collection("Game")]
    public class CreditsTests
    {
        readonly GameFixture game;

        public CreditsTests(GameFixture game)
        {
            this.game = game;
        }

        // Scores the given packs' levels as clearing them does (setScore), except the last level of lastPack.
        void Clear(int lastPack, params int[] packs)
        {
            game.Do(() =>
            {
                ILevelHandler handler = game.LevelHandler;
                handler.clearScores();
                foreach (int pack in packs)
                    for (int level = 1; level <= 20; level++)
                        if (pack != lastPack || level != 20)
                            handler.setScore(pack, level, 1);
            });
        }

        // Takes the bridging match of a level standing in for the last level; the match on it falls.
        GameplayScreen Play(int pack, int gold)
        {
            // The bridge is saved as the pack's level 20, which loadLevel then prefers over the
            // shipped one.
            GameplayScreen screen = AwardPlay.Open(game, pack, 20, AwardPlay.Bridge(gold));
            game.Take(screen, 0);
            // The wait stops at whichever screen comes first. The credits, when they come, come
            // before the cleared popup.
            game.Until(() => game.ScreenManager.GetScreens().Any(s => s is CreditsScreen || s is LevelClearedScreen), 200);
            return screen;
        }

        // A tap or Back ends the credits.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ClearingTheLastLevelWithAllOthersClearedRunsTheCreditsThenTheLevelClearedPopup(bool back)
        {
            // The trial holds packs 1 and 6: 39 of their levels are cleared, 1-20 is left.
            Clear(1, 1, 6);
            Play(1, 3);

            Assert.IsType<CreditsScreen>(game.Screens.Last());
            Assert.Empty(game.Screens.OfType<LevelClearedScreen>());
            game.Frames(60);
            CreditsScreen credits = Assert.IsType<CreditsScreen>(game.Screens.Last());
            Assert.NotEmpty(GameFixture.Field<System.Collections.IList>(credits, "creditsObjectList"));

            if (back)
                game.Back();
            else
                game.Tap(240, 400);
            game.Frames(5);
            Assert.Empty(game.Screens.OfType<CreditsScreen>());
            Assert.IsType<LevelClearedScreen>(game.Screens.Last());
            // Index 19 is level 20; its score is kept although the credits ran first.
            Assert.Equal(1, game.Do(() => game.LevelHandler.packScores(1)[19]));
            game.Do(() => game.LevelHandler.clearScores());
        }

        // Trial: a level still open elsewhere, or a replay of the cleared last level for fewer than three LEDs,
        // gives no credits; a three-LED replay of 6-20 with all 40 cleared runs them again.
        // Full version: the credits wait for all 120 levels, and come after pack 5 too.
        [Theory]
        [InlineData(true, 1, new[] { 1 }, 3, false)]
        [InlineData(true, 6, new[] { 1, 6, 0 }, 1, true)]
        [InlineData(true, 6, new[] { 1, 6, 0 }, 3, false)]
        [InlineData(false, 5, new[] { 1, 2, 3, 4, 5, 6 }, 3, true)]
        [InlineData(false, 6, new[] { 1, 6 }, 3, false)]
        public void TheCreditsComeOnlyAfterTheLastOfAllLevels(bool trial, int pack, int[] packs, int gold, bool credits)
        {
            try
            {
                // Guide.SimulateTrialMode is static, so it is set back to trial in finally. The
                // other tests run in trial mode.
                Guide.SimulateTrialMode = trial;
                // A 0 in the list means the last level itself is cleared already (a replay).
                Clear(packs.Contains(0) ? 0 : pack, packs.Where(p => p > 0).ToArray());
                Play(pack, gold);

                Assert.Equal(credits, game.Screens.Last() is CreditsScreen);
                Assert.Equal(!credits, game.Screens.Last() is LevelClearedScreen);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                game.Do(() => game.LevelHandler.clearScores());
            }
        }
    }
}
