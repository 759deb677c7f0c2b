using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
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
        public static ILevelHandler Handler(GameFixture game)
        {
            return (ILevelHandler)game.Game.Services.GetService(typeof(ILevelHandler));
        }

        /// <summary>A level of one match bridging two floors under another match (the layout of level 1-1).</summary>
        public static Level Bridge(int gold)
        {
            return new Level
            {
                matches = new[] { new Match { x = 240, y = 514, rotation = 1.5708f }, new Match { x = 240, y = 441 } }.ToList(),
                floors = new[] { new Floor { x = 130, y = 530, width = 120 }, new Floor { x = 350, y = 530, width = 120 } }.ToList(),
                objects = new System.Collections.Generic.List<StaticObject>(), movingObjects = new System.Collections.Generic.List<MovingObject>(),
                diamonds = new System.Collections.Generic.List<Diamond>(), name = "test", bronzeTarget = 1, silverTarget = gold, goldTarget = gold
            };
        }

        /// <summary>Opens a level as the level selection does; a given level is saved first with saveLevel
        /// (which loadLevel prefers) and forgotten once the screen has read it.</summary>
        public static GameplayScreen Open(GameFixture game, int pack, int levelNum, Level custom = null)
        {
            GameplayScreen screen = new GameplayScreen(pack, levelNum);
            game.Do(() =>
            {
                if (custom != null)
                    Handler(game).saveLevel(pack, levelNum, custom);
                LoadingScreen.Load(game.ScreenManager, true, PlayerIndex.One, pack, levelNum, screen);
            });
            try
            {
                for (int i = 0; i < 60 && !game.Screens.Contains(screen); i++)
                    game.Frames(5);
                Assert.Contains(screen, game.Screens);
            }
            finally
            {
                if (custom != null)
                    IsolatedStorageFile.GetUserStoreForApplication().DeleteFile("pack_" + pack + "_level_" + levelNum + ".xml");
            }
            game.Frames(10);
            return screen;
        }

        /// <summary>Presses the first match and lets it go over the matchbox.</summary>
        public static void TakeFirst(GameFixture game, GameplayScreen screen)
        {
            Vector2 at = game.Do(() => screen.level.matches[0].GetPosition());
            game.Touch(TouchLocationState.Pressed, at.X, at.Y);
            game.Frames(1);
            game.Touch(TouchLocationState.Moved, 420, 70);
            game.Touch(TouchLocationState.Released, 420, 70);
        }

        public static T Wait<T>(GameFixture game, int frames) where T : GameScreen
        {
            for (int i = 0; i < frames && !game.Screens.OfType<T>().Any(); i += 5)
                game.Frames(5);
            return Assert.Single(game.Screens.OfType<T>());
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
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

        ILevelHandler Handler()
        {
            return AwardPlay.Handler(game);
        }

        // Sets the counters as the game does (on its score list, then saved) and opens the awards screen as the menu does.
        AwardScreen OpenAwards(Action<LevelScoreList> counters)
        {
            AwardScreen awards = new AwardScreen();
            game.Do(() =>
            {
                Handler().clearScores();
                counters(Handler().getScoreList());
                Handler().updateHighscores(0, 0, 0);
                LoadingScreen.Load(game.ScreenManager, false, null, 0, 0, awards);
            });
            for (int i = 0; i < 40 && (game.Screens.Last() != awards || awards.ScreenState != ScreenState.Active); i++)
                game.Frames(5);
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
                OpenAwards(s => { s.matchesDropped = 999; s.totalPlayed = 500; s.matchesBurned = 99; s.diamondsDropped = 100; s.persistencyAward = true; });

                game.Input(input =>
                {
                    foreach (Vector2 at in Medals)
                        input.Gestures.Add(new GestureSample(GestureType.Tap, TimeSpan.Zero, at, Vector2.Zero, Vector2.Zero, Vector2.Zero));
                });

                int[] shown = game.Screens.OfType<AwardPopupScreen>().Select(p => AwardPlay.Field<int>(p, "medalID")).ToArray();
                Assert.Equal(new[] { 1, 4, 5, 8, 9 }, shown);
                Assert.All(game.Screens.OfType<AwardPopupScreen>(), p => Assert.Equal(0, AwardPlay.Field<int>(p, "type")));
                game.Frames(5);
            }
            finally
            {
                game.Do(() => Handler().clearScores());
            }
        }

        // The certificate ignores a touch while it slides in, and closes on the next one once it is there.
        [Fact]
        public void TheCertificateClosesOnATouchOnceItHasSlidIn()
        {
            AwardScreen awards = OpenAwards(s => s.persistencyAward = true);

            game.Tap(Medals[8].X, Medals[8].Y);
            AwardPopupScreen popup = Assert.IsType<AwardPopupScreen>(game.Screens.Last());
            game.Touch(TouchLocationState.Released, 240, 400);
            Assert.Contains(popup, game.Screens);

            game.Frames(40);
            game.Touch(TouchLocationState.Released, 240, 400);
            game.Frames(40);
            Assert.DoesNotContain(popup, game.Screens);
            Assert.Same(awards, game.Screens.Last());
        }

        [Fact]
        public void DroppingThe500thMatchOpensItsCertificateDuringPlay()
        {
            try
            {
                game.Do(() => { Handler().clearScores(); Handler().getScoreList().matchesDropped = 499; });
                GameplayScreen screen = AwardPlay.Open(game, 1, 1);

                AwardPlay.TakeFirst(game, screen);
                AwardPopupScreen popup = AwardPlay.Wait<AwardPopupScreen>(game, 150);

                Assert.Equal(1, AwardPlay.Field<int>(popup, "medalID"));
                Assert.Equal(1, AwardPlay.Field<int>(popup, "type"));
                // The certificate saves the counters it was earned by.
                using (var file = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("highscores.xml", System.IO.FileMode.Open))
                    Assert.True(((LevelScoreList)new XmlSerializer(typeof(LevelScoreList)).Deserialize(file)).matchesDropped >= 500);
            }
            finally
            {
                game.Do(() => Handler().clearScores());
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
                    Handler().clearScores();
                    LevelScoreList s = Handler().getScoreList();
                    s.totalPlayed = milestone == "played" ? 99 : milestone == "played2000" ? 1999 : 10;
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
                    level.matches[1].y = 235;
                    level.matches[1].rotation = 1.5708f;
                    level.floors.Add(new Floor { x = 240, y = 250, width = 200 });
                    level.diamonds.Add(new Diamond { x = 240, y = 490 });
                    screen = AwardPlay.Open(game, 6, 3, level);
                    AwardPlay.TakeFirst(game, screen);
                }
                else
                {
                    screen = AwardPlay.Open(game, 1, 1);
                    if (milestone == "dropped10000")
                        AwardPlay.TakeFirst(game, screen);
                }

                AwardPopupScreen popup = AwardPlay.Wait<AwardPopupScreen>(game, 200);
                Assert.Equal(medal, AwardPlay.Field<int>(popup, "medalID"));
                Assert.Equal(type, AwardPlay.Field<int>(popup, "type"));
                Assert.Equal(milestone == "level", game.Do(() => Handler().getScoreList().persistencyAward));
                game.Frames(5);
            }
            finally
            {
                game.Do(() => Handler().clearScores());
            }
        }
    }
}
