using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Serialization;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens;
using MatchRemoveGame2NameSpace.Screens.GamePlayScreen;
using Xunit;

namespace Collapsticks.Tests
{
    /// <summary>Small helpers of the award and credits tests.</summary>
    static class AwardPlay
    {
        /// <summary>A level of one match bridging two floors under another match (the layout of level 1-1).</summary>
        public static Level Bridge(int gold)
        {
            // With one match taken the bronze target of 1 is met. A gold of 1 lets the level end
            // with three LEDs; 3 gives fewer.
            return new Level
            {
                matches = new[] { new Match { x = 240, y = 514, rotation = 1.5708f }, new Match { x = 240, y = 441 } }.ToList(),
                floors = new[] { new Floor { x = 130, y = 530, width = 120 }, new Floor { x = 350, y = 530, width = 120 } }.ToList(),
                objects = new System.Collections.Generic.List<StaticObject>(), movingObjects = new System.Collections.Generic.List<MovingObject>(),
                diamonds = new System.Collections.Generic.List<Diamond>(), name = "test", bronzeTarget = 1, silverTarget = gold, goldTarget = gold
            };
        }

        /// <summary>Opens a level (see GameFixture.OpenLevel) and lets it run a moment.</summary>
        public static GameplayScreen Open(GameFixture game, int pack, int levelNum, Level custom = null)
        {
            GameplayScreen screen = game.OpenLevel(pack, levelNum, custom);
            game.Frames(10);
            return screen;
        }
    }

    [Collection("Game")]
    public class AwardTests
    {
        readonly GameFixture game;

        public AwardTests(GameFixture game)
        {
            this.game = game;
        }

        // Runs frames until a certificate is on the stack (under a later popup too) and returns the only one.
        AwardPopupScreen UntilCertificate(int frames)
        {
            // The condition is read on the game's thread inside Until. A popup opened later may
            // lie above the certificate.
            game.Until(() => game.ScreenManager.GetScreens().OfType<AwardPopupScreen>().Any(), frames);
            // The test fails if more than one certificate came up.
            return Assert.Single(game.Screens.OfType<AwardPopupScreen>());
        }

        // Sets the counters as the game does (on its score list, then saved) and opens the awards screen as the menu does.
        AwardScreen OpenAwards(Action<LevelScoreList> counters)
        {
            AwardScreen awards = new AwardScreen();
            game.Do(() =>
            {
                // Scores are cleared first so counters left by earlier tests earn no extra medals.
                game.LevelHandler.clearScores();
                counters(game.LevelHandler.getScoreList());
                game.LevelHandler.updateHighscores(0, 0, 0);
                LoadingScreen.Load(game.ScreenManager, false, null, 0, 0, awards);
            });
            // The screen must be Active, not just on the stack, before the medals are tapped.
            game.Until(() => game.TopScreen == awards && awards.ScreenState == ScreenState.Active, 200);
            return awards;
        }

        // Medals lie in a 3x3 grid, each about 124 pixels square; a tap on each medal's middle.
        static readonly Vector2[] Medals = { new Vector2(107, 232), new Vector2(251, 232), new Vector2(387, 232),
            new Vector2(111, 411), new Vector2(244, 411), new Vector2(384, 411),
            new Vector2(105, 621), new Vector2(244, 606), new Vector2(365, 623) };

        [Fact]
        public void TheAwardsScreenShowsExactlyTheEarnedMedalsAndATapOpensTheirCertificate()
        {
            try
            {
                // 99 burned stays one short of medal 7, while 100 diamonds reaches medal 8. The
                // milestone tests take each 99 to a certificate.
                OpenAwards(s => { s.matchesDropped = 999; s.totalPlayed = 500; s.matchesBurned = 99; s.diamondsDropped = 100; s.persistencyAward = true; });

                game.Input(input =>
                {
                    foreach (Vector2 at in Medals)
                        input.Gestures.Add(new GestureSample(GestureType.Tap, TimeSpan.Zero, at, Vector2.Zero, Vector2.Zero, Vector2.Zero));
                });

                int[] shown = game.Screens.OfType<AwardPopupScreen>().Select(p => GameFixture.Field<int>(p, "medalID")).ToArray();
                Assert.Equal(new[] { 1, 4, 5, 8, 9 }, shown);
                // Type 0 marks a certificate opened from the awards screen. Earned in play gives
                // 1, and the repeated milestones past the last medal give 2 or 3.
                Assert.All(game.Screens.OfType<AwardPopupScreen>(), p => Assert.Equal(0, GameFixture.Field<int>(p, "type")));
                game.Frames(5);
            }
            finally
            {
                // The saved counters are cleared even on failure, so later tests do not open
                // certificates.
                game.Do(() => game.LevelHandler.clearScores());
            }
        }

        // The certificate ignores a touch while it slides in, and closes on the next one once it is there.
        [Fact]
        public void TheCertificateClosesOnATouchOnceItHasSlidIn()
        {
            AwardScreen awards = OpenAwards(s => s.persistencyAward = true);

            // Medal 9 is earned by the persistency award alone.
            game.Tap(Medals[8].X, Medals[8].Y);
            AwardPopupScreen popup = Assert.IsType<AwardPopupScreen>(game.Screens.Last());
            // This touch comes while the certificate is still sliding in, so it must be ignored.
            game.Touch(TouchLocationState.Released, 240, 400);
            Assert.Contains(popup, game.Screens);

            game.Frames(40);
            game.Touch(TouchLocationState.Released, 240, 400);
            game.Frames(40);
            Assert.DoesNotContain(popup, game.Screens);
            Assert.Same(awards, game.Screens.Last());
        }

        // Clearing a pack without a badge (pack 0, levels saved on the phone) gives a certificate with no medal.
        [Fact]
        public void ACertificateWithoutABadgeComesUp()
        {
            AwardPopupScreen popup = new AwardPopupScreen(0, 10);
            ScreenSteps.Show(game, popup);
            game.Frames(20);
            Assert.Same(popup, game.Screens.Last());
            // A certificate saves the score list, so the scores are cleared for later tests.
            game.Do(() => game.LevelHandler.clearScores());
        }

        [Fact]
        public void DroppingThe500thMatchOpensItsCertificateDuringPlay()
        {
            try
            {
                // At 499, the one match dropped below brings the count to exactly 500.
                game.Do(() => { game.LevelHandler.clearScores(); game.LevelHandler.getScoreList().matchesDropped = 499; });
                GameplayScreen screen = AwardPlay.Open(game, 1, 1);

                // Match 0 is the bridging one; taking it lets the match on it fall.
                game.Take(screen, 0);
                AwardPopupScreen popup = UntilCertificate(150);

                Assert.Equal(1, GameFixture.Field<int>(popup, "medalID"));
                Assert.Equal(1, GameFixture.Field<int>(popup, "type"));
                // The certificate saves the counters it was earned by.
                using (var file = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("highscores.xml", System.IO.FileMode.Open))
                    Assert.True(((LevelScoreList)new XmlSerializer(typeof(LevelScoreList)).Deserialize(file)).matchesDropped >= 500);
            }
            finally
            {
                game.Do(() => game.LevelHandler.clearScores());
            }
        }

        // Each milestone is reached on its own path: opening level 1-1 (games played, plays of one level),
        // a match burning on sulphur, a diamond falling, and the repeated milestones past the last medal.
        [Theory]
        [InlineData("played", 4, 1)]
        [InlineData("level", 9, 1)]
        [InlineData("burned", 7, 1)]
        [InlineData("diamond", 8, 1)]
        [InlineData("played2000", 2000, 3)]
        [InlineData("dropped10000", 10000, 2)]
        public void EachMilestoneOpensItsCertificate(string milestone, int medal, int type)
        {
            try
            {
                game.Do(() =>
                {
                    game.LevelHandler.clearScores();
                    LevelScoreList s = game.LevelHandler.getScoreList();
                    // Games played and plays of level 1-1 are one short only for their own
                    // milestone. Burned, diamonds and dropped are always one short, so each path
                    // must move only its own counter.
                    s.totalPlayed = milestone == "played" ? 99 : milestone == "played2000" ? 1999 : 10;
                    // scores[0] holds the plays of level 1-1, the level opened below.
                    s.scores[0].played = milestone == "level" ? 99 : 0;
                    s.matchesBurned = 99;
                    s.diamondsDropped = 99;
                    s.matchesDropped = 9999;
                });
                GameplayScreen screen;
                if (milestone == "burned") // a match falls head first on a sulphur pile
                    screen = AwardPlay.Open(game, 2, 3, new Level
                    {
                        matches = new[] { new Match { x = 240, y = 300, rotation = 1.5708f } }.ToList(), floors = new Floor[0].ToList(),
                        objects = new[] { new StaticObject { x = 300, y = 600, width = 90, type = 5 } }.ToList(),
                        movingObjects = new MovingObject[0].ToList(), diamonds = new Diamond[0].ToList(), bronzeTarget = 1, silverTarget = 2, goldTarget = 3
                    });
                else if (milestone == "diamond") // a diamond lies on the bridging match
                {
                    Level level = AwardPlay.Bridge(3);
                    // The second match is laid flat on a floor of its own, up out of the way. The
                    // diamond rests on the bridging match and falls when that match is taken.
                    level.matches[1].y = 235;
                    level.matches[1].rotation = 1.5708f;
                    level.floors.Add(new Floor { x = 240, y = 250, width = 200 });
                    level.diamonds.Add(new Diamond { x = 240, y = 490 });
                    screen = AwardPlay.Open(game, 6, 3, level);
                    game.Take(screen, 0);
                }
                else
                {
                    screen = AwardPlay.Open(game, 1, 1);
                    if (milestone == "dropped10000")
                        game.Take(screen, 0);
                }

                AwardPopupScreen popup = UntilCertificate(200);
                Assert.Equal(medal, GameFixture.Field<int>(popup, "medalID"));
                Assert.Equal(type, GameFixture.Field<int>(popup, "type"));
                // Only the plays-of-one-level milestone sets the persistency award.
                Assert.Equal(milestone == "level", game.Do(() => game.LevelHandler.getScoreList().persistencyAward));
                game.Frames(5);
            }
            finally
            {
                game.Do(() => game.LevelHandler.clearScores());
            }
        }
    }
}
