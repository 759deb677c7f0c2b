/*
 * Tests the game's audio policy through the shared game fixture: each test resets storage and
 * restarts the game, then calls the policy's load, play, sound-state and song methods inside
 * game.Do. Results are read from the policy's private sound lists by reflection and from
 * MediaPlayer's state. Timed checks add a Watch component that records the game time at which a
 * condition first holds. Those times are game time, not wall-clock time, so they depend only on
 * how many updates run.
 */
using System;
using System.Collections;
using System.Linq;
using MatchRemoveGame2NameSpace;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Collapsticks.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another and gives them the same
    /// GameFixture, so every test here resets the game itself before relying on its state.
    /// </summary>
    [Collection("Game")]
    public class AudioPolicyTests
    {
        readonly GameFixture game;

        public AudioPolicyTests(GameFixture game)
        {
            this.game = game;
        }

        // A fresh game with the sound on, its clock past the first frames.
        void Fresh()
        {
            GameFixture.ClearStorage();
            game.Restart();
            game.Frames(10);
        }

        // The policy's playing and waiting sounds (private lists: nothing else shows them).
        int Count(string list)
        {
            return GameFixture.Field<ICollection>(game.AudioPolicy, list).Count;
        }

        // Game time (ms) from now until done holds, checked after every update of the game (at most 60 frames).
        double MillisecondsUntil(Func<bool> done)
        {
            Watch watch = new Watch(game.Game, done);
            game.Game.Components.Add(watch);
            // The loop ends as soon as the watch has a time. After 60 frames it gives up and
            // returns double.MaxValue, so both InRange and the "< 1000" checks fail rather than
            // hang.
            for (int i = 0; i < 60 && watch.At == null; i++)
                game.Game.RunOneFrame();
            game.Game.Components.Remove(watch);
            // The span is measured from the start of the first watched update. For example, if the
            // condition already holds in a first update of 16.7 ms, the result is 16.7, not 0.
            return watch.At == null ? double.MaxValue : (watch.At.Value - watch.Start.Value).TotalMilliseconds;
        }

        // Runs after the policy (UpdateOrder 1) in each update, however many updates a frame holds.
        class Watch : GameComponent
        {
            readonly Func<bool> done;
            public TimeSpan? Start, At;

            public Watch(Game game, Func<bool> done) : base(game)
            {
                this.done = done;
                UpdateOrder = 1;
            }

            public override void Update(GameTime time)
            {
                if (Start == null)
                    Start = time.TotalGameTime - time.ElapsedGameTime;
                if (At == null && done())
                    At = time.TotalGameTime;
            }
        }

        [Fact]
        public void ASoundLoadsOnceAndIsNotRepeatedWithin50MsButQueued()
        {
            Fresh();
            game.Do(() =>
            {
                int loaded = Count("loadedSoundList");
                int id = game.AudioPolicy.LoadSound("Matches_led");
                Assert.Equal(id, game.AudioPolicy.LoadSound("Matches_led"));
                Assert.NotEqual(id, game.AudioPolicy.LoadSound("Matches_fail"));
                // Loading the same name again returns the same id and adds nothing, so two
                // distinct names add exactly two entries.
                Assert.Equal(loaded + 2, Count("loadedSoundList"));

                game.AudioPolicy.PlaySound(id, 1f, 0f, false, false);
                // A second play of the same sound at once, without the queue flag, is dropped: the
                // active list stays at one and nothing is queued.
                game.AudioPolicy.PlaySound(id, 1f, 0f, false, false);
                Assert.Equal(1, Count("activeSoundList"));
                Assert.Equal(0, Count("queuedSoundList"));

                // With the queue flag set, the repeat waits instead. The test expects it to leave
                // the queue between 50 and 110 ms of game time later, which allows for whole
                // frames.
                game.AudioPolicy.PlaySound(id, 1f, 0f, true, false);
                Assert.Equal(1, Count("queuedSoundList"));
                Assert.InRange(MillisecondsUntil(() => Count("queuedSoundList") == 0), 50, 110);
            });
        }

        // 14 sounds at once at most; the 15th is refused, or queued until the others (100 ms) have ended.
        [Fact]
        public void MoreThan14SoundsAtOnceAreRefusedOrQueuedUntilOthersEnd()
        {
            Fresh();
            game.Do(() =>
            {
                string[] names = { "award_fanfare", "button_click_2", "collision", "collision_chip", "collision_cigarette",
                    "collision_cork", "collision_dice", "collision_eraser", "collision_fire", "collision_floor",
                    "collision_metal", "collision_slime", "collision_test_tube", "led_2nd", "fail" };
                int[] ids = names.Select(n => game.AudioPolicy.LoadSound("Matches_" + n)).ToArray();
                foreach (int id in ids.Take(14))
                    game.AudioPolicy.PlaySound(id, 1f, 0f, false, false);
                Assert.Equal(14, Count("activeSoundList"));

                // With 14 sounds playing, the 15th is neither started nor queued when the queue
                // flag is false.
                game.AudioPolicy.PlaySound(ids[14], 1f, 0f, false, false);
                Assert.Equal(14, Count("activeSoundList"));
                game.AudioPolicy.PlaySound(ids[14], 1f, 0f, true, false);
                Assert.Equal(1, Count("queuedSoundList"));

                Assert.InRange(MillisecondsUntil(() => Count("queuedSoundList") == 0), 100, 160);
            });
        }

        [Fact]
        public void SoundOffMutesPlaysNothingAndIsSaved()
        {
            Fresh();
            game.Do(() =>
            {
                ILevelHandler handler = game.LevelHandler;
                int id = game.AudioPolicy.LoadSound("Matches_led");

                game.AudioPolicy.SetSoundState(false);
                game.AudioPolicy.PlaySound(id, 1f, 0f, true, false);
                Assert.False(game.AudioPolicy.GetSoundState());
                // Turning sound off also mutes MediaPlayer and stores soundsOn = false in the
                // score list. A play request while off, even with the queue flag, lands in neither
                // list.
                Assert.True(MediaPlayer.IsMuted);
                Assert.False(handler.getScoreList().soundsOn);
                Assert.Equal(0, Count("activeSoundList") + Count("queuedSoundList"));

                game.AudioPolicy.SetSoundState(true);
                game.AudioPolicy.PlaySound(id, 1f, 0f, true, false);
                Assert.False(MediaPlayer.IsMuted);
                Assert.True(handler.getScoreList().soundsOn);
                Assert.Equal(1, Count("activeSoundList"));
            });
        }

        [Fact]
        public void SongsPlayAndFadeAndThePlayersSettingsComeBack()
        {
            game.Do(() =>
            {
                // These player settings are set before the restart so that
                // ResumeMediaPlayerSettings is expected to bring back exactly these values
                // afterwards.
                MediaPlayer.Volume = 0.3f;
                MediaPlayer.IsMuted = true;
                MediaPlayer.IsRepeating = false;
            });
            Fresh();
            game.Do(() =>
            {
                int id = game.AudioPolicy.LoadSong("Matches_menu");
                Assert.Equal(id, game.AudioPolicy.LoadSong("Matches_menu"));
                game.AudioPolicy.PlaySong(id, true, false);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Equal("Matches_menu", MediaPlayer.Queue.ActiveSong.Name);
                Assert.True(MediaPlayer.IsRepeating);
                Assert.False(MediaPlayer.IsMuted);
                Assert.Equal(1f, MediaPlayer.Volume);

                // A step of -0.125 moves the volume from 1 to 0.875 in the first update. From
                // there it takes seven more steps to reach 0, where the player must also be muted
                // within a second.
                game.AudioPolicy.SetSongVolume(0f, -0.125f);
                Assert.InRange(MillisecondsUntil(() => MediaPlayer.Volume == 0.875f), 1, 60);
                Assert.True(MillisecondsUntil(() => MediaPlayer.IsMuted) < 1000);
                Assert.Equal(0f, MediaPlayer.Volume);
                // The positive step brings the volume back to 1 and unmutes the player.
                game.AudioPolicy.SetSongVolume(1f, 0.125f);
                Assert.True(MillisecondsUntil(() => MediaPlayer.Volume == 1f) < 1000);
                Assert.False(MediaPlayer.IsMuted);

                game.AudioPolicy.ResumeMediaPlayerSettings();
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                Assert.Equal(0.3f, MediaPlayer.Volume);
                Assert.True(MediaPlayer.IsMuted);
                Assert.False(MediaPlayer.IsRepeating);

                // After the settings are restored, a song can still be started normally.
                game.AudioPolicy.PlaySong(id, true, false);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                MediaPlayer.IsMuted = false;
            });
        }
    }
}
