/*
 * Checks which level packs open from the pack selection screen in the trial and in the full
 * version. In the trial, a pack other than the first goes to the marketplace, seen only as a
 * Guide.ShowMarketplace line on the console. In the full version, pack 2 shows a purchase screen
 * until level 20 of pack 1 has a score, and pack 6 stays locked. The nested Packs class opens the
 * screen through LoadingScreen and finds, taps and reads pack boxes by their place in the top
 * screen's button list.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens;
using Xunit;

namespace Collapsticks.Tests
{
    [Collection("Game")]
    public class PackSelectionTests
    {
        readonly GameFixture game;

        public PackSelectionTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void InTheTrialPackOneOpensAndAnotherPackGoesToTheMarketplaceEvenWithThePreviousPackCleared()
        {
            GameFixture.ClearStorage();
            game.Restart();
            // Packs 1 and 2 cleared (the full version would open pack 3): the trial still sells it.
            game.Do(() => { game.LevelHandler.setScore(1, 20, 1); game.LevelHandler.setScore(2, 20, 1); });
            Packs.Open(game);
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            // The console is captured only around the tap and restored in finally, so a failing
            // tap still puts it back.
            Console.SetOut(printed);
            try
            {
                Packs.TapBox(game, 3);
                game.Frames(30);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("Guide.ShowMarketplace", printed.ToString());
            // The marketplace leaves the pack screen as the only screen, and pack 1 still opens
            // afterwards.
            Assert.IsType<LevelPackSelectionScreen>(Assert.Single(game.Screens));

            Packs.TapBox(game, 1);
            Assert.Equal(1, Packs.OpenedLevelSelection(game));
        }

        [Fact]
        public void InTheFullVersionPackTwoIsLockedUntilLevelTwentyOfPackOneHasAScoreAndTheFacebookPackStaysLocked()
        {
            // The test switches trial mode off for the full version. The finally block sets it
            // back to true, the mode the trial test runs in without setting it.
            Guide.SimulateTrialMode = false;
            try
            {
                GameFixture.ClearStorage();
                game.Restart();
                Packs.Open(game);

                Packs.TapBox(game, 2);
                game.Frames(30);
                Assert.IsType<PurchaseScreen>(game.Screens.Last());

                // The player clears the pack's last level; the purchase screen's Back returns to the packs.
                game.Do(() => game.LevelHandler.setScore(1, 20, 2));
                game.Back();
                game.Until<LevelPackSelectionScreen>(120);

                // Tapping pack 6 without a like leaves the pack screen alone and locked, and
                // records fb_like as 1.
                Packs.TapBox(game, 6);
                game.Frames(30);
                Assert.IsType<LevelPackSelectionScreen>(Assert.Single(game.Screens));
                Assert.True(game.Do(() => Packs.Box(game, 6).Locked));
                Assert.Equal(1, game.Do(() => game.LevelHandler.getScoreList().fb_like));

                Packs.TapBox(game, 2);
                Assert.Equal(2, Packs.OpenedLevelSelection(game));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        /// <summary>The level pack selection screen as the player reaches it (Play on the main menu).</summary>
        internal static class Packs
        {
            public static void Open(GameFixture game)
            {
                game.Do(() => LoadingScreen.Load(game.ScreenManager, false, null, 0, 0, new LevelPackSelectionScreen()));
                game.Until<LevelPackSelectionScreen>(120);
            }

            /// <summary>The matchbox of the pack (1-6) on the topmost screen (on the game's thread).</summary>
            public static LevelPackButton Box(GameFixture game, int pack)
            {
                // Boxes sit in the button list in pack order, so pack 6 is index 5.
                return (LevelPackButton)ScreenSteps.Buttons(game.TopScreen)[pack - 1];
            }

            public static void TapBox(GameFixture game, int pack)
            {
                // Box reads the screen's buttons, so it runs inside game.Do; the box it returns is
                // then tapped.
                ScreenSteps.Tap(game, game.Do(() => Box(game, pack)));
            }

            /// <summary>Waits for the level selection screen and returns the pack it shows.</summary>
            public static int OpenedLevelSelection(GameFixture game)
            {
                game.Until(() => game.TopScreen is LevelSelectionScreen, 120);
                // The pack is read from the screen's private levelPack field.
                return game.Do(() => GameFixture.Field<int>(game.TopScreen, "levelPack"));
            }
        }
    }
}
