using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameStateManagement;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Collapsticks.Tests
{
    /// <summary>Steps the framework, content and menu tests share.</summary>
    static class ScreenSteps
    {
        /// <summary>Puts the given screens in place of the whole stack and lets them come up.</summary>
        public static void Show(GameFixture game, params GameScreen[] screens)
        {
            game.Do(() =>
            {
                // The stack is replaced on the game's thread, between frames.
                foreach (GameScreen old in game.ScreenManager.GetScreens())
                    game.ScreenManager.RemoveScreen(old);
                foreach (GameScreen screen in screens)
                    game.ScreenManager.AddScreen(screen, PlayerIndex.One);
            });
            game.Frames(3);
        }

        /// <summary>The Escape key held for one frame, read by the ScreenManager as the phone's Back.</summary>
        public static void PressBack(GameFixture game)
        {
            // _keys is the private key list of the Keyboard class in use. It is changed only on
            // the game's thread, so no frame reads it mid-change.
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            game.Do(() => keys.Add(Keys.Escape));
            game.Frames(1);
            // Escape is removed after one frame so Back counts once.
            game.Do(() => keys.Remove(Keys.Escape));
        }

        /// <summary>The buttons of a menu screen (the list its HandleInput taps; on the game's thread).</summary>
        public static IList<MatchRemoveGame2NameSpace.Button> Buttons(GameScreen screen)
        {
            return (IList<MatchRemoveGame2NameSpace.Button>)typeof(PhoneMenuScreen)
                .GetProperty("MenuButtons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        }

        /// <summary>Taps the middle of the button's tap area where it is now.</summary>
        public static void Tap(GameFixture game, MatchRemoveGame2NameSpace.Button button)
        {
            // The centre is read on the game's thread, since a button's area can move while its
            // screen transitions.
            Point middle = game.Do(() => button.TapArea.Center);
            game.Tap(middle.X, middle.Y);
        }
    }

    [Collection("Game")]
    public class FrameworkTests
    {
        readonly GameFixture game;

        public FrameworkTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void PausePopupKeepsTheGameDrawnTakesTheBackKeyAndExitsAfterItsTransition()
        {
            GameplayScreen play = new GameplayScreen(1, 2);
            ScreenSteps.Show(game, play);

            ScreenSteps.PressBack(game);          // the game has the input: it pauses
            game.Frames(40);
            PhonePauseScreen pause = Assert.IsType<PhonePauseScreen>(game.Screens.Last());
            // The pause popup lies over the level instead of replacing it.
            Assert.Equal(2, game.Screens.Length);
            Assert.Equal(ScreenState.Active, game.Do(() => pause.ScreenState));
            Assert.NotEqual(ScreenState.Hidden, game.Do(() => play.ScreenState));   // drawn, and not darkened as under a full screen
            Assert.Equal(0f, game.Do(() => GameFixture.Field<float>(play, "pauseAlpha")));
            Assert.False(game.Do(() => play.IsActive));

            ScreenSteps.PressBack(game);          // the popup has it: its OnCancel resumes
            // Right after Back the popup is still on the stack, exiting; only its transition
            // removes it.
            Assert.Equal(new GameScreen[] { play, pause }, game.Screens);
            Assert.True(game.Do(() => pause.IsExiting));
            game.Frames(40);
            Assert.Same(play, Assert.Single(game.Screens));
            Assert.True(game.Do(() => play.IsActive));
        }

        [Fact]
        public void LoadingScreenReplacesTheWholeStack()
        {
            ScreenSteps.Show(game, new PhoneMainMenuScreen(), new AwardPopupScreen(1, 1));
            game.Do(() => LoadingScreen.Load(game.ScreenManager, true, PlayerIndex.Two, 2, 5, new LevelSelectionScreen(2)));
            // Right after Load, the two old screens are still on the stack beside the loading
            // screen.
            Assert.Equal(3, game.Screens.Length);

            LevelSelectionScreen next = game.UntilOnlyScreen<LevelSelectionScreen>(150);
            // The controlling player given to Load reaches the new screen.
            Assert.Equal(PlayerIndex.Two, game.Do(() => next.ControllingPlayer));
        }

        [Fact]
        public void ADeactivatedGameComesBackOnTheSameLevelSelection()
        {
            // Storage is cleared so the restart below finds only the tombstone this test leaves.
            GameFixture.ClearStorage();
            game.Restart();
            game.Do(() => LoadingScreen.Load(game.ScreenManager, false, null, 3, 0, new LevelSelectionScreen(3)));
            game.UntilOnlyScreen<LevelSelectionScreen>(150);

            // the phone sends the game away, then a new run of the program brings it back
            game.Do(() => typeof(Game).GetMethod("OnDeactivated", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(game.Game, new object[] { game.Game, EventArgs.Empty }));
            game.Restart();
            game.Frames(2);

            LevelSelectionScreen back = Assert.IsType<LevelSelectionScreen>(Assert.Single(game.Screens));
            Assert.Equal(3, game.Do(() => GameFixture.Field<int>(back, "levelPack")));
        }
    }
}
