/*
 * Builds small levels in code with NewLevel, NewMatch and NewFloor, opens them in a chosen pack
 * through game.OpenLevel, and checks one mechanic per test. The mechanics are a sulphur pile
 * burning a match, the explosion timer starting the shaking and the bullets, the gauge failing the
 * level, a shipped level's bug pausing at a match, and a dropped diamond failing the level. Moving
 * objects are located through their private physics body converted to pixels. Matches are taken by
 * DragToTheBox, a press, move and release over the box at 420,70. A rotation of 1.5708 is about a
 * quarter turn in radians, which lays a match on its side.
 */
using System;
using System.Linq;
using System.Diagnostics;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens;
using MatchRemoveGame2NameSpace.Screens.GamePlayScreen;
using Xunit;

namespace Collapsticks.Tests
{
    [Collection("Game")]
    public class PackMechanicsTests
    {
        readonly GameFixture game;

        public PackMechanicsTests(GameFixture game)
        {
            this.game = game;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AMatchHeadTouchingTheSulphurPileBurnsTheMatchOnce(bool replayFirst)
        {
            // A match falls on its side, its head end (the right one) over the pile; another lies on a floor.
            GameplayScreen screen = game.OpenLevel(2, 3, NewLevel(1, 0, new[] { NewMatch(240, 100, 1.5708f), NewMatch(100, 485, 1.5708f) },
                new[] { NewFloor(100, 500, 160) }, objects: new[] { new StaticObject { x = 300, y = 600, width = 90, type = 5 } }));
            // With replayFirst, Back brings up a screen that is waited on until it is active, and
            // the tap at 340,535 replays the level. The burn must then work the same in the
            // replayed level.
            if (replayFirst)
            {
                game.Back();
                game.Until(() => game.TopScreen.ScreenState == ScreenState.Active, 100, 1);
                game.Tap(340, 535);    // Replay
            }
            Match match = game.Do(() => screen.level.matches[0]);
            // The counter is read before the burn, so the check is relative to whatever earlier
            // tests left in the score list.
            int burned = game.Do(() => screen.levelHandler.getScoreList().matchesBurned);

            game.Until(() => match.IsBurned(), 200, 1);
            // The match starts at y 100 and must burn only after falling to between 500 and 640,
            // near the pile at y 600.
            Assert.InRange(game.Do(() => match.GetPosition().Y), 500, 640);
            game.Frames(90);    // the burning takes a second

            // The count must rise by exactly one after 90 frames, so a match that keeps touching
            // the pile is counted only once.
            Assert.Equal(burned + 1, game.Do(() => screen.levelHandler.getScoreList().matchesBurned));
            Assert.Empty(game.Screens.OfType<LevelFailedScreen>());    // the other match is still there
        }

        [Fact]
        public void TheExplosionTimerStartsTheShakingAndTheBulletsMove()
        {
            // The bullet mover has type 2, and the timer is 500.
            GameplayScreen screen = game.OpenLevel(3, 3, NewLevel(1, 500, new[] { NewMatch(240, 285, 1.5708f) }, new[] { NewFloor(240, 300, 300) },
                movers: new[] { new MovingObject { type = 2, x = 240, y = 500, width = 84 } }));
            MovingObject bullet = game.Do(() => screen.level.movingObjects[0]);
            Vector2 start = game.Do(() => Position(bullet));

            bool shaking = false;
            // Frames are stepped one at a time, for up to 300, so the bullet is checked on every
            // frame before the shaking flag turns on. Once the flag is on, the bullet must have
            // moved within 10 more frames.
            for (int i = 0; i < 300 && !shaking; i++)
            {
                game.Frames(1);
                shaking = game.Do(() => GameFixture.Field<bool>(screen, "shaking"));
                if (!shaking)
                    Assert.Equal(start, game.Do(() => Position(bullet)));
            }
            Assert.True(shaking);
            game.Frames(10);
            Assert.NotEqual(start, game.Do(() => Position(bullet)));
        }

        [Fact]
        public void TheGaugeRunningFullFailsTheLevel()
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The timer is 3000 and the match stays on its floor. The stopwatch starts before the
            // level opens, so the failure must come no sooner than 3000 ms of wall time.
            game.OpenLevel(4, 3, NewLevel(1, 3000, new[] { NewMatch(240, 285, 1.5708f) }, new[] { NewFloor(240, 300, 300) }));
            Assert.Empty(game.Screens.OfType<LevelFailedScreen>());

            game.Until(() => game.ScreenManager.GetScreens().OfType<LevelFailedScreen>().Any(), 300, 1);
            Assert.InRange(watch.ElapsedMilliseconds, 3000, long.MaxValue);
            game.Frames(5);
            // Five more frames must not add a second failed popup.
            Assert.Single(game.Screens.OfType<LevelFailedScreen>());
        }

        [Fact]
        public void TheBugOfAShippedLevelWalksAndPausesWhenItsSensorTouchesAMatch()
        {
            // Level 5-2 as it ships: the bug walks down from under the floor towards the matches standing below it.
            GameplayScreen screen = game.OpenLevel(5, 2);
            // The bug is the mover of type 0. Single fails the test if the level holds none or
            // more than one.
            MovingObject bug = game.Do(() => screen.level.movingObjects.Single(o => o.type == 0));
            // start comes from the level data's x and y, while the later positions come from
            // Position in pixels, so the first wait ends once they differ.
            Vector2 start = game.Do(() => new Vector2(bug.x, bug.y)), before, stop = start;
            game.Until(() => Position(bug) != start, 30, 1);
            int frames = 0;
            do
            {
                before = stop;
                game.Frames(1);
                stop = game.Do(() => Position(bug));
            } while (stop != before && ++frames < 200);
            // The match nearest to where the bug stopped is taken to be the one its sensor
            // touches.
            Match match = game.Do(() => screen.level.matches.OrderBy(m => Vector2.Distance(m.GetPosition(), stop)).First());
            Vector2 matchAt = game.Do(() => match.GetPosition());
            game.Frames(30);
            Assert.Equal(stop, game.Do(() => Position(bug)));
            // The bug must have walked 10 to 100 pixels down before pausing, and the match must
            // have moved less than 1 pixel.
            Assert.InRange(stop.Y - start.Y, 10, 100);
            Assert.InRange(Vector2.Distance(matchAt, game.Do(() => match.GetPosition())), 0, 1);    // not pushed

            // Once the player takes the match away, the bug walks on.
            DragToTheBox(matchAt);
            // After the match is dragged away, the bug must move again within 200 frames.
            game.Until(() => Position(bug) != stop, 200, 1);
        }

        [Fact]
        public void ADroppedDiamondFailsTheLevel()
        {
            // A diamond lies on a match that bridges a gap between two floors; a second match lies on a shelf.
            GameplayScreen screen = game.OpenLevel(6, 3, NewLevel(1, 0, new[] { NewMatch(240, 485, 1.5708f), NewMatch(120, 235, 1.5708f) },
                new[] { NewFloor(140, 500, 100), NewFloor(340, 500, 100), NewFloor(120, 250, 200) },
                diamonds: new[] { new Diamond { x = 240, y = 460 } }));
            // Ten frames let the level settle; it must not fail while the diamond rests on the
            // bridging match.
            game.Frames(10);
            Assert.Empty(game.Screens.OfType<LevelFailedScreen>());
            int dropped = game.Do(() => screen.levelHandler.getScoreList().diamondsDropped);

            // Taking the bridging match leaves the diamond with nothing under it between the two
            // floors.
            DragToTheBox(new Vector2(240, 485));
            game.Until(() => game.ScreenManager.GetScreens().OfType<LevelFailedScreen>().Any(), 150, 1);

            Assert.Single(game.Screens.OfType<LevelFailedScreen>());
            Assert.Equal(dropped + 1, game.Do(() => screen.levelHandler.getScoreList().diamondsDropped));
        }

        // Presses a match and lets it go over the matchbox.
        void DragToTheBox(Vector2 match)
        {
            game.Touch(TouchLocationState.Pressed, match.X, match.Y);
            game.Touch(TouchLocationState.Moved, 420, 70);
            game.Touch(TouchLocationState.Released, 420, 70);
        }

        static Match NewMatch(float x, float y, float rotation)
        {
            return new Match { x = x, y = y, rotation = rotation };
        }

        static Floor NewFloor(float x, float y, float width)
        {
            return new Floor { x = x, y = y, width = width };
        }

        static Level NewLevel(int bronze, int timer, Match[] matches, Floor[] floors, StaticObject[] objects = null,
            MovingObject[] movers = null, Diamond[] diamonds = null)
        {
            // Absent object lists become empty lists rather than null. The silver and gold targets
            // follow bronze by one and two, so bronze 1 gives 2 and 3.
            return new Level
            {
                matches = matches.ToList(), floors = floors.ToList(),
                objects = (objects ?? new StaticObject[0]).ToList(), movingObjects = (movers ?? new MovingObject[0]).ToList(),
                diamonds = (diamonds ?? new Diamond[0]).ToList(),
                name = "test", bronzeTarget = bronze, silverTarget = bronze + 1, goldTarget = bronze + 2, timer = timer
            };
        }

        static Vector2 Position(MovingObject o)
        {
            // Reads the private body field and converts its position with Global.ToPixel, so it
            // can be compared with pixel positions.
            return Global.ToPixel(GameFixture.Field<FarseerPhysics.Dynamics.Body>(o, "body").Position);
        }
    }
}
