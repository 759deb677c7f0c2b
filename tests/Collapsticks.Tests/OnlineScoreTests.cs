using System;
using System.Linq;
using Collapsticks.Stubs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens;
using Xunit;
using Packs = Collapsticks.Tests.PackSelectionTests.Packs;

namespace Collapsticks.Tests
{
    [Collection("Game")]
    public class OnlineScoreTests
    {
        readonly GameFixture game;

        public OnlineScoreTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>Runs the test with a fresh game whose score requests go to a stand-in server.</summary>
        void WithServer(Action<ScoreServer, string> test)
        {
            ScoreServer server = new ScoreServer();
            // Set before the restart, so the new game sends its score requests to this server.
            Environment.SetEnvironmentVariable(ScoreRequests.ServerVariable, server.Start());
            try
            {
                GameFixture.ClearStorage();
                game.Restart();
                // The player id is read after the restart, from the score list of the new game.
                test(server, game.Do(() => game.LevelHandler.getScoreList().playerid));
            }
            finally
            {
                // Cleared even when the test fails, so later tests run without a score server.
                Environment.SetEnvironmentVariable(ScoreRequests.ServerVariable, null);
                server.Stop();
            }
        }

        /// <summary>The finger in the given state for one frame.</summary>
        void Touch(TouchLocationState state, float x, float y)
        {
            game.Touch(state, x, y);
            game.Frames(1);
        }

        [Fact]
        public void ClearingALevelPostsThePlayersScore()
        {
            WithServer((server, player) =>
            {
                game.Do(() => LoadingScreen.Load(game.ScreenManager, true, PlayerIndex.One, 1, 3, new GameplayScreen(1, 3)));
                game.Until<GameplayScreen>(300);

                // Level 1-3: the match lying on the left one goes into the box, the left one falls; a tap on the box flicks the rest.
                Touch(TouchLocationState.Pressed, 130, 313);
                Touch(TouchLocationState.Moved, 420, 70);
                Touch(TouchLocationState.Released, 420, 70);
                // Waits for match 0 to fall below y 880 before the tap on the box.
                game.Until(() => ((GameplayScreen)game.TopScreen).level.matches[0].GetPosition().Y > 880, 300);
                Touch(TouchLocationState.Pressed, 420, 70);
                Touch(TouchLocationState.Released, 420, 70);
                game.Until(() => game.TopScreen is LevelClearedScreen, 300);
                // The score is posted after the cleared screen appears, so it is awaited
                // separately.
                game.Until(() => server.Scores.Any(s => s.Username == player), 120);

                Score score = server.Scores.Single(s => s.Username == player);
                // Difficulty holds the pack, Platform the level as text, and Value the best score
                // stored for 1-3 (index 2).
                Assert.Equal(new object[] { 1, "3", game.Do(() => game.LevelHandler.packScores(1)[2]) },
                    new object[] { score.Difficulty, score.Platform, score.Value });
                Assert.True(score.Value > 0);
            });
        }

        [Fact]
        public void TheFacebookCheckLocksThePackWithoutALikeAndUnlocksItAfterOne()
        {
            WithServer((server, player) =>
            {
                // A tap on the box earlier whose like never came: the check answers no.
                game.Do(() => game.LevelHandler.setFBstatus(1));
                Packs.Open(game);
                // fb_like stays 1 until the check answers; the answer replaces it with 0 here and
                // with 2 after the like.
                game.Until(() => game.LevelHandler.getScoreList().fb_like != 1, 120);
                Assert.Equal(0, game.Do(() => game.LevelHandler.getScoreList().fb_like));
                Assert.True(game.Do(() => Packs.Box(game, 6).Locked));

                // The tap opens the studio's page in the browser, where the player likes it.
                Packs.TapBox(game, 6);
                Assert.True(server.HasLiked(player));
                game.Until(() => game.LevelHandler.getScoreList().fb_like != 1, 120);
                Assert.Equal(2, game.Do(() => game.LevelHandler.getScoreList().fb_like));
                Assert.False(game.Do(() => Packs.Box(game, 6).Locked));

                Packs.TapBox(game, 6);
                // Once the pack is unlocked, a tap opens its level selection.
                Assert.Equal(6, Packs.OpenedLevelSelection(game));
            });
        }
    }
}
