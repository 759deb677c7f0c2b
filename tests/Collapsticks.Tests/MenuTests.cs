/*
 * Drives the main menu and the level selection screen by tapping their buttons through
 * ScreenSteps. The menu test checks the sound switch both in the audio policy and in a freshly
 * read score list, which screen each button opens, and that Back raises the game's Exiting event.
 * The selection test sets scores so that only levels 1 to 3 are open, then checks which buttons
 * are locked and what a tap on each one opens.
 */
using System.Collections.Generic;
using System.Linq;
using GameStateManagement;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens;
using Xunit;

namespace Collapsticks.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture game;

        public MenuTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void MainMenuSwitchesTheSoundOpensPacksAndAwardsAndBackExits()
        {
            GameFixture.ClearStorage();
            game.Restart();
            PhoneMainMenuScreen menu = new PhoneMainMenuScreen();
            ScreenSteps.Show(game, menu);
            IList<Button> buttons = game.Do(() => ScreenSteps.Buttons(menu));   // play, awards, sounds

            ScreenSteps.Tap(game, buttons[2]);
            Assert.False(game.Do(() => game.AudioPolicy.GetSoundState()));
            Assert.False(game.Do(() => new LevelHandler().getScoreList().soundsOn));   // as highscores.xml has it
            ScreenSteps.Tap(game, buttons[2]);
            Assert.True(game.Do(() => new LevelHandler().getScoreList().soundsOn));

            ScreenSteps.Tap(game, buttons[0]);
            game.UntilOnlyScreen<LevelPackSelectionScreen>(150);

            menu = new PhoneMainMenuScreen();
            ScreenSteps.Show(game, menu);
            ScreenSteps.Tap(game, game.Do(() => ScreenSteps.Buttons(menu))[1]);
            game.UntilOnlyScreen<AwardScreen>(150);

            ScreenSteps.Show(game, new PhoneMainMenuScreen());
            bool exiting = false;
            // The handler is attached inside game.Do. Back on a lone main menu must raise Exiting
            // within one frame.
            game.Do(() => game.Game.Exiting += (s, e) => exiting = true);
            game.Back();
            game.Frames(1);
            Assert.True(exiting);
            // The restart gives the later tests of the collection a running game again after the
            // exit.
            game.Restart();
        }

        [Fact]
        public void LevelSelectionOpensScoredLevelsAndTheNextThroughLoadingAndBackGoesToPacks()
        {
            game.Do(() =>
            {
                // Clearing first makes the lock pattern depend only on the two scores set here:
                // levels 1 and 2 are scored, so level 3 is open and levels 4 to 20 are locked.
                game.LevelHandler.clearScores();
                game.LevelHandler.setScore(1, 1, 1);
                game.LevelHandler.setScore(1, 2, 3);
            });
            LevelSelectionScreen select = new LevelSelectionScreen(1);
            ScreenSteps.Show(game, select);
            List<LevelButton> buttons = game.Do(() => ScreenSteps.Buttons(select)).Cast<LevelButton>().ToList();
            Assert.Equal(20, buttons.Count);
            // Each level number maps to whether it is above 3, so levels 1-3 expect false and
            // levels 4-20 expect true.
            Assert.Equal(Enumerable.Range(1, 20).Select(level => level > 3), game.Do(() => buttons.Select(b => b.Locked).ToList()));
            Assert.Equal(3, game.Do(() => buttons[1].Score));

            // buttons[3] is the locked level 4: two frames later the selection screen is still the
            // only screen. buttons[2] is level 3, which goes through a LoadingScreen.
            ScreenSteps.Tap(game, buttons[3]);
            game.Frames(2);
            Assert.Same(select, Assert.Single(game.Screens));
            ScreenSteps.Tap(game, buttons[2]);
            Assert.IsType<LoadingScreen>(game.Screens.Last());
            GameplayScreen play = game.UntilOnlyScreen<GameplayScreen>(150);
            Assert.Equal(new[] { 1, 3 }, game.Do(() => new[] { play.packNum, play.levelNum }));

            // Pack 0 (levels saved on the phone) has no label.
            ScreenSteps.Show(game, new LevelSelectionScreen(0));
            // Every level button on the pack 0 screen reads as locked.
            Assert.All(game.Do(() => ScreenSteps.Buttons(game.TopScreen)).Cast<LevelButton>(), b => Assert.True(b.Locked));

            ScreenSteps.Show(game, new LevelSelectionScreen(1));
            // Back on level selection must leave the pack selection screen as the only screen.
            game.Back();
            game.UntilOnlyScreen<LevelPackSelectionScreen>(150);
        }
    }
}
