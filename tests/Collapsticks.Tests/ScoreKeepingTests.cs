/*
 * Checks that the score list kept in highscores.xml in isolated storage is read back after
 * game.Restart, covering scores, play counters, the Facebook status, the player id and the sound
 * switch. It also checks that a cut-short file is moved aside and that clearScores resets the list
 * for good. xUnit builds a new instance for each test, so the constructor's clear and restart give
 * every test an empty score list.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using MatchRemoveGame2NameSpace;
using Xunit;

namespace Collapsticks.Tests
{
    [Collection("Game")]
    public class ScoreKeepingTests
    {
        readonly GameFixture game;

        public ScoreKeepingTests(GameFixture game)
        {
            this.game = game;
            GameFixture.ClearStorage();
            game.Restart();
        }

        [Fact]
        public void ScoresAndCountersSurviveARestart()
        {
            string player = game.Do(() =>
            {
                ILevelHandler handler = game.LevelHandler;
                // Two levels are scored here, and after the restart packScores(1) starts 2, 3, 0
                // and unlockedLevels reads 2.
                handler.setScore(1, 1, 2);
                handler.setScore(1, 2, 3);
                // Two calls for 1-1 must read back as played 2 on the first entry and as
                // totalPlayed 2.
                handler.addPlayTime(1, 1);
                handler.addPlayTime(1, 1);
                // matchesDropped is changed directly on the list and updateHighscores is called
                // afterwards; the value must still read 7 after the restart.
                handler.getScoreList().matchesDropped += 7;
                handler.updateHighscores(1, 1, 0);
                handler.setFBstatus(1);
                return handler.getScoreList().playerid;
            });

            game.Restart();

            game.Do(() =>
            {
                LevelScoreList list = game.LevelHandler.getScoreList();
                Assert.Equal(new[] { 2, 3, 0 }, game.LevelHandler.packScores(1).Take(3));
                Assert.Equal(2, list.scores[0].played);
                Assert.Equal(2, list.totalPlayed);
                Assert.Equal(2, list.unlockedLevels);
                Assert.Equal(7, list.matchesDropped);
                Assert.Equal(1, list.fb_like);
                Assert.Equal(player, list.playerid);
                // The read-back list holds 120 level entries.
                Assert.Equal(120, list.scores.Count);
            });
        }

        // A score file cut short can't be read: the game starts over, and keeps the file aside.
        [Fact]
        public void AnUnreadableScoreFileIsKeptAsideNotOverwritten()
        {
            game.Do(() => game.LevelHandler.setScore(1, 1, 3));
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            string saved;
            using (StreamReader reader = new StreamReader(store.OpenFile("highscores.xml", FileMode.Open)))
                saved = reader.ReadToEnd();
            // FileMode.Create truncates the file, so writing back half of the saved text leaves
            // XML that ends part way through.
            string cut = saved.Substring(0, saved.Length / 2);
            using (StreamWriter writer = new StreamWriter(store.OpenFile("highscores.xml", FileMode.Create)))
                writer.Write(cut);

            game.Restart();

            // After the restart 1-1 reads 0, and highscores_unreadable.xml holds exactly the cut
            // text.
            Assert.Equal(0, game.Do(() => game.LevelHandler.packScores(1)[0]));
            using (StreamReader reader = new StreamReader(store.OpenFile("highscores_unreadable.xml", FileMode.Open)))
                Assert.Equal(cut, reader.ReadToEnd());
        }

        [Fact]
        public void ClearScoresStartsOverAndStaysCleared()
        {
            game.Do(() =>
            {
                game.LevelHandler.setScore(1, 1, 3);
                game.LevelHandler.setFBstatus(1);
                game.LevelHandler.setSoundsOn(false);
                game.LevelHandler.clearScores();
            });

            // The same checks run before and after a restart, so the cleared state must hold both
            // in memory and in the stored file.
            System.Action cleared = () => game.Do(() =>
            {
                LevelScoreList list = game.LevelHandler.getScoreList();
                Assert.All(list.scores, s => Assert.Equal(0, s.score));
                Assert.Equal(120, list.scores.Count);
                Assert.Equal(0, list.unlockedLevels);
                Assert.Equal(0, list.fb_like);
                // clearScores turns the sound switch back on as well as zeroing the scores and
                // fb_like.
                Assert.True(list.soundsOn);
            });
            cleared();
            game.Restart();
            cleared();
        }

        // soundsOn false -> true writes a shorter file over a longer one: nothing of the old may stay.
        [Fact]
        public void TheSoundSwitchIsKeptAndAShorterRewriteKeepsTheScores()
        {
            game.Do(() =>
            {
                game.LevelHandler.setScore(2, 5, 3);
                game.LevelHandler.setSoundsOn(false);
            });
            game.Restart();
            Assert.False(game.Do(() => game.LevelHandler.getScoreList().soundsOn));
            // After the restart, both the stored switch and the audio policy must be off.
            Assert.False(game.Do(() => game.AudioPolicy.GetSoundState()));

            game.Do(() => game.LevelHandler.setSoundsOn(true));
            game.Restart();

            game.Do(() =>
            {
                Assert.True(game.LevelHandler.getScoreList().soundsOn);
                Assert.True(game.AudioPolicy.GetSoundState());
                // Pack 2 level 5 is index 4 of packScores(2), so the 3 set earlier must survive
                // the shorter rewrite.
                Assert.Equal(3, game.LevelHandler.packScores(2)[4]);
            });
        }
    }
}
