/*
 * Drives levels the way a player would, through the fixture's touch input: pressing, dragging or
 * flicking matches into the matchbox, and tapping the box or popup buttons. The tests then read
 * the screen's private counters through GameFixture.Field and the saved best scores to check
 * drops, removals and LEDs. Play clears the scores before each level, so Best only ever sees the
 * result of the current run.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens;
using Xunit;

namespace Collapsticks.Tests
{
    /// <summary>Plays a level the way a player does (used by GameplayTests and LevelEndTests).</summary>
    static class LevelPlayer
    {
        /// <summary>
        /// The point used as the matchbox. Drags released here, and taps pressed here, act on the
        /// box.
        /// </summary>
        public static readonly Vector2 Box = new Vector2(420, 70);

        /// <summary>Starts the level from fresh scores, as the level selection does, and lets it settle.</summary>
        public static GameplayScreen Play(this GameFixture game, int pack, int level)
        {
            game.Do(() =>
            {
                game.LevelHandler.clearScores();
                // Clearing the scores before the load means a score read later comes from this run
                // alone.
                LoadingScreen.Load(game.ScreenManager, true, PlayerIndex.One, pack, level, new GameplayScreen(pack, level));
            });
            // The level takes input while it is still transitioning on. The 20 frames after that
            // let its matches settle.
            GameplayScreen screen = game.UntilLevelTakesInput(120);
            game.Frames(20);
            return screen;
        }

        public static Vector2 At(this GameFixture game, GameplayScreen screen, int match)
        {
            // The position is read when it is needed, so a press lands on the match even after it
            // has moved or fallen.
            return game.Do(() => screen.level.matches[match].GetPosition());
        }

        /// <summary>Presses the match, drags it over the matchbox and lets go.</summary>
        public static void Take(this GameFixture game, GameplayScreen screen, params int[] matches)
        {
            foreach (int match in matches)
            {
                // Each match gets a fresh position. One frame runs between the press and the drag,
                // and one after the release, so each match's removal takes effect before the next
                // is taken.
                Vector2 at = game.At(screen, match);
                game.Touch(TouchLocationState.Pressed, at.X, at.Y);
                game.Frames(1);
                game.Touch(TouchLocationState.Moved, Box.X, Box.Y);
                game.Touch(TouchLocationState.Released, Box.X, Box.Y);
                game.Frames(1);
            }
        }

        /// <summary>A finger pressed on the matchbox and lifted a moment later.</summary>
        public static void TapBox(this GameFixture game)
        {
            game.Touch(TouchLocationState.Pressed, Box.X, Box.Y);
            game.Frames(2);
            // Two frames between the press and the lift make this a press on the box rather than a
            // drag.
            game.Touch(TouchLocationState.Released, Box.X, Box.Y);
        }

        public static LevelScoreList Scores(this GameFixture game)
        {
            return game.Do(() => game.LevelHandler.getScoreList());
        }

        /// <summary>The best score the level handler keeps for a level (the LEDs on its button).</summary>
        public static int Best(this GameFixture game, int pack, int level)
        {
            // Scores are kept from index 0, so level 4 is read at index 3.
            return game.Do(() => game.LevelHandler.packScores(pack)[level - 1]);
        }

        // Buttons of the popups, once they have slid in: first, second, third.
        public static void TapButton(this GameFixture game, int row)
        {
            // Row 0 taps y 447, row 1 taps 537 and row 2 taps 627, all at x 340.
            game.Tap(340, 447 + 90 * row);
        }
    }

    [Collection("Game")]
    public class GameplayTests
    {
        readonly GameFixture game;

        public GameplayTests(GameFixture game)
        {
            this.game = game;
        }

        // Level 1-4: match 1 holds match 0 over an edge; match 2 bridges a gap under matches 3 and 4.
        [Fact]
        public void TakingTheMatchesInHintOrderClearsTheLevelWithThreeLeds()
        {
            GameplayScreen screen = game.Play(1, 4);

            // Taking match 1 removes it at once and counts one removal. Match 0 loses its hold and
            // falls, becoming one drop with nothing left pending.
            game.Take(screen, 1);
            Assert.True(game.Do(() => screen.level.matches[1].IsRemoved()));
            Assert.Equal(1, game.Do(() => GameFixture.Field<int>(screen, "removedMatches")));
            game.Until(() => screen.level.matches[0].IsRemoved(), 150);
            Assert.Equal(1, game.Do(() => GameFixture.Field<int>(screen, "droppedMatches")));
            Assert.Equal(0, game.Do(() => GameFixture.Field<int>(screen, "matchesToDrop")));

            Vector2 at = game.At(screen, 2);
            // Two frames after the press, a fast upward flick with the finger lifted near the
            // match takes match 2 without any drag to the box.
            game.Touch(TouchLocationState.Pressed, at.X, at.Y);
            game.Frames(2);
            game.Input(input =>
            {
                input.Gestures.Add(new GestureSample(GestureType.Flick, TimeSpan.Zero, Vector2.Zero, Vector2.Zero, new Vector2(800, -1500), Vector2.Zero));
                input.TouchState = new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Released, at + new Vector2(20, -40)) });
            });
            Assert.True(game.Do(() => screen.level.matches[2].IsRemoved()));

            // Matches 3 and 4 fall through the bridged gap: 2 removed and 3 dropped, which gives
            // three LEDs.
            game.Until<LevelClearedScreen>(150);
            Assert.Equal(2, game.Do(() => GameFixture.Field<int>(screen, "removedMatches")));
            Assert.Equal(3, game.Do(() => GameFixture.Field<int>(screen, "droppedMatches")));
            Assert.Equal(3, game.Best(1, 4));
        }

        // Fewer drops than gold give fewer LEDs: 1-4 with only match 0 dropped is bronze (1 drop);
        // 1-3 with one of its two drops is silver (its silver target is 1, gold 2).
        [Theory]
        [InlineData(4, new[] { 1, 3, 4, 2 }, 1)]
        [InlineData(3, new[] { 1, 2, 3 }, 2)]
        public void FewerDropsThanGoldClearWithFewerLeds(int level, int[] order, int leds)
        {
            GameplayScreen screen = game.Play(1, level);

            // Take handles the matches in the given order, one frame after each, so the order
            // decides which matches fall and which are taken.
            game.Take(screen, order);

            game.Until<LevelClearedScreen>(150);
            Assert.Equal(leds, game.Best(1, level));
        }

        [Fact]
        public void TappingTheBoxFlicksAllMatchesInAndWithNothingDroppedTheLevelFails()
        {
            GameplayScreen screen = game.Play(1, 3);

            // A tap on the box takes every match at once, all four of level 1-3. With no drops the
            // level fails and the best score stays 0.
            game.TapBox();
            Assert.True(game.Do(() => screen.level.matches.All(m => m.IsRemoved())));

            game.Until<LevelFailedScreen>(150);
            Assert.Equal(4, game.Do(() => GameFixture.Field<int>(screen, "removedMatches")));
            Assert.Equal(0, game.Best(1, 3));
        }

        // A flick given animation frames ends on its last frame at the path's end, where the frames fall past its duration.
        [Fact]
        public void AFlickAnimationEndsOnItsLastFrameAtThePathsEnd()
        {
            GameplayScreen screen = game.Play(1, 3);
            MatchRemoveGame2NameSpace.Screens.GamePlayScreen.Match match = game.Do(() => screen.level.matches[0]);
            Vector2 start = game.At(screen, 0), end = new Vector2(420, 100);

            game.Do(() => match.Flicked(start, start, end, end, 0, 100, 0f, 0f, (s, e) => { }, GameplayScreen.burnTexture));
            // Checks every frame, for up to 20 frames, until the elapsed time reaches the duration
            // of 100 given above.
            game.Until(() => GameFixture.Field<int>(match, "anim_elapsed") >= 100, 20, 1);
            // At that point the animated position must be within 0.01 of the path's end.
            Assert.InRange(Vector2.Distance(end, game.Do(() => GameFixture.Field<Vector2>(match, "anim_position"))), 0f, 0.01f);
            // A few frames later the match counts as removed.
            game.Until(() => match.IsRemoved(), 5, 1);
        }

        [Fact]
        public void AMatchLetGoAwayFromTheBoxOrFlickedSlowlyStays()
        {
            GameplayScreen screen = game.Play(1, 3);
            Vector2 at = game.At(screen, 1);

            game.Touch(TouchLocationState.Pressed, at.X, at.Y);
            // A drag released at (240, 600) is far from the box, so the match stays.
            game.Touch(TouchLocationState.Moved, 240, 600);
            game.Touch(TouchLocationState.Released, 240, 600);
            game.Touch(TouchLocationState.Pressed, at.X, at.Y);
            // This flick is slower than the (800, -1500) flick that takes a match in level 1-4, so
            // nothing is taken.
            game.Input(input =>
            {
                input.Gestures.Add(new GestureSample(GestureType.Flick, TimeSpan.Zero, Vector2.Zero, Vector2.Zero, new Vector2(300, -600), Vector2.Zero));
                input.TouchState = new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Released, at) });
            });
            // Sixty frames give any removal time to show before the checks.
            game.Frames(60);

            Assert.False(game.Do(() => screen.level.matches.Any(m => m.IsRemoved())));
            Assert.Equal(0, game.Do(() => GameFixture.Field<int>(screen, "removedMatches")));
        }

        // Levels 1-1 and 1-2 teach the player: when all is gone the result waits for a tap on the box.
        [Fact]
        public void TheFirstLevelWaitsForATapOnTheBoxBeforeItEnds()
        {
            GameplayScreen screen = game.Play(1, 1);

            game.Take(screen, 0);
            // Taking match 0 of level 1-1 lets the other matches fall, four drops in all.
            game.Until(() => screen.level.matches.All(m => m.IsRemoved()), 150);
            game.Frames(20);
            Assert.Equal(4, game.Do(() => GameFixture.Field<int>(screen, "droppedMatches")));
            // After 20 more frames the level is still on top, waiting for the tap on the box.
            Assert.IsType<GameplayScreen>(game.Screens.Last());

            game.Tap(LevelPlayer.Box.X, LevelPlayer.Box.Y);
            game.Until<LevelClearedScreen>(120);
            Assert.Equal(3, game.Best(1, 1));
        }

        [Fact]
        public void BackPausesAndResumeReplayAndExitLevelDoWhatTheySay()
        {
            GameplayScreen screen = game.Play(1, 3);
            // Ten frames after taking match 1, match 0 is falling, so there is movement to freeze.
            game.Take(screen, 1);
            game.Frames(10);

            game.Back();
            game.Until<PhonePauseScreen>(120);
            Vector2 paused = game.At(screen, 0);
            game.Frames(30);
            // Match 0 keeps its position through thirty frames while the pause popup is up.
            Assert.Equal(paused, game.At(screen, 0));

            game.TapButton(0);
            game.Frames(10);
            // Resume lets the fall go on: within ten frames match 0 has moved down more than a
            // pixel.
            Assert.True(game.At(screen, 0).Y > paused.Y + 1);

            game.Back();
            game.Until<PhonePauseScreen>(120);
            game.TapButton(1);
            // Replay reloads the level with every match back and both counters at zero.
            game.UntilLevelTakesInput(120);
            Assert.False(game.Do(() => screen.level.matches.Any(m => m.IsRemoved())));
            Assert.Equal(0, game.Do(() => GameFixture.Field<int>(screen, "removedMatches")));
            Assert.Equal(0, game.Do(() => GameFixture.Field<int>(screen, "droppedMatches")));

            game.Back();
            game.Until<PhonePauseScreen>(120);
            // The exit button leaves the level selection as the only screen.
            game.TapButton(2);
            game.Until<LevelSelectionScreen>(120);
            Assert.Single(game.Screens);
        }
    }
}
