#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
#endregion

namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// Class created to load and play sounds while controlling their play order.
    /// Long sounds can be played using the playingMusic member.
    /// </summary>
    class AudioPolicy : GameComponent, IAudioPolicy
    {
        //Loaded sounds have an ID
        class SoundItem
        {
            public int ID;
            public string content;
            public SoundEffect sound;
            public int duration; //Ms

            public SoundItem(int ID, string content, SoundEffect sound)
            {
                this.ID = ID;
                this.content = content;
                this.sound = sound;
                // Truncated to whole milliseconds. This is used to compute when a fire-and-forget
                // sound leaves the active list.
                this.duration = (int)sound.Duration.TotalMilliseconds;
            }
        }

        //Loaded songs have an ID
        class SongItem
        {
            public int ID;
            public string content;
            public Song song;

            public SongItem(int ID, string content, Song song)
            {
                this.ID = ID;
                this.content = content;
                this.song = song;
            }
        }

        /// <summary>
        /// Active sounds have an ID, a start time and an end time, and can either
        /// be unplayable with an end time, or playable with a sound instance.
        /// </summary>
        public class ActiveSound
        {
            /// <summary>
            /// A null instance marks a sound played by the private PlaySound, removed once endTime
            /// passes. A non-null instance comes from CreateSoundInstance with start and end 0 and
            /// is removed only after it is disposed.
            /// </summary>
            public int startTime;
            public int endTime;
            public int soundID;
            public SoundEffectInstance instance;

            public ActiveSound(int startTime, int endTime, int soundID, SoundEffectInstance instance)
            {
                this.startTime = startTime;
                this.endTime = endTime;
                this.soundID = soundID;
                this.instance = instance;
            }
        }

        ContentManager contentManager;

        //Policy:
        int maxNumberOfSimultanousSounds = 14;
        /// <summary>
        /// Cap on starts of one sound ID within one 500 ms slot, checked in SoundAllowed.
        /// </summary>
        int maxNumberOfSoundsPerTimeSlot = 4;
        int millisecondsInTimeSlot = 500;
        /// <summary>
        /// Minimum gap between starts of the same sound ID. It is also the offset used for the
        /// queue-check threshold.
        /// </summary>
        int minMillisecondsBetweenSounds = 50;

        int updateFilter;

        //Policy variables:
        int nextID;
        int currentSongID;
        int currentMilliseconds;
        bool soundState;
        bool songState;

        float songVolume;
        float songFadeStep;

        List<SongItem> loadedSongList;
        List<SoundItem> loadedSoundList;
        List<SoundItem> queuedSoundList;
        List<ActiveSound> activeSoundList;
        ILevelHandler levelhandler;
        /// <summary>
        /// Game time at which to force a queue check; 0 means none is pending.
        /// </summary>
        int checkQueueIfTimeExceeded;

        //MediaPlayer properties:
        float mpVolume;
        bool mpIsMuted;
        bool mpIsRepeating;
        bool mpActive;

        /// <summary>
        /// AudioPolicy constructor
        /// </summary>
        /// <param name="game"></param>
        public AudioPolicy(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Initialize this AudioPolicy component
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //Reset all variables
            this.contentManager = this.Game.Content;

            this.loadedSoundList = new List<SoundItem>();
            this.loadedSongList = new List<SongItem>();
            this.activeSoundList = new List<ActiveSound>();
            this.queuedSoundList = new List<SoundItem>();

            // Sounds and songs share one ID counter that starts at 1. So 0 means "not loaded" and,
            // for currentSongID, "no song".
            this.nextID = 1;
            this.currentSongID = 0;
            this.currentMilliseconds = 0;

            //Sound flags
            this.soundState = true;
            this.songState = true;

            //Song volume variables
            this.songVolume = 1.0f;
            this.songFadeStep = 0.0f;

            //Save media player settings
            this.mpVolume = MediaPlayer.Volume;
            this.mpIsMuted = MediaPlayer.IsMuted;
            this.mpIsRepeating = MediaPlayer.IsRepeating;

            //Ensures that GameHasControl is up to date
            FrameworkDispatcher.Update();
            //Save game active state
            this.mpActive = !MediaPlayer.GameHasControl;

            //Set initial sound state, and update the media player
            //Get settings
            if (levelhandler == null)
            {
                // ILevelHandler must be registered as a service before Initialize, because the
                // next line uses it without a null check.
                levelhandler = Game.Services.GetService(typeof(ILevelHandler)) as ILevelHandler;
            }
            this.soundState = levelhandler.getScoreList().soundsOn;
            MediaPlayer.IsMuted = !this.soundState;

            //Add event listener
            MediaPlayer.MediaStateChanged += new EventHandler<EventArgs>(this.MediaPlayer_MediaStateChanged);

            if (!this.mpActive)
            {
                //Set initial song volume
                MediaPlayer.Volume = this.songVolume;
            }

            updateFilter = 0;
        }

        /// <summary>
        /// Update this AudioPolicy component
        /// </summary>
        /// <param name="gameTime">Game time snapshot</param>
        public override void Update(GameTime gameTime)
        {
            //Update current time
            currentMilliseconds += gameTime.ElapsedGameTime.Milliseconds;

            //Only update every third time
            if (++updateFilter % 3 == 0)
            {
                bool checkQueue;
                //Too expensive to check the queue in all update cycles: control flag
                checkQueue = false;

                //Clean up sound lists if there are sounds
                if (activeSoundList.Count > 0)
                {
                    //Update the sound queue if we have passed the checkQueue threshold
                    if (checkQueueIfTimeExceeded > 0 && currentMilliseconds >= checkQueueIfTimeExceeded)
                    {
                        checkQueue = true;
                        checkQueueIfTimeExceeded = 0;
                    }

                    //Iterate backwards
                    for (int i = activeSoundList.Count - 1; i >= 0; i--)
                    {
                        ActiveSound sound = activeSoundList[i];
                        if (sound.instance != null)
                        {
                            if (sound.instance.IsDisposed)
                            {
                                //Remove unplayable ones
                                activeSoundList.RemoveAt(i);
                                sound.instance = null;
                                sound = null;
                                checkQueue = true;
                            }
                            else if (sound.instance.State == SoundState.Stopped)
                            {
                                //Endtime could be updated for instances too
                                checkQueue = true;
                            }
                        }
                        else if (currentMilliseconds >= sound.endTime)
                        {
                            //Remove playable ones that should already be finished
                            activeSoundList.RemoveAt(i);
                            checkQueue = true;
                        }
                    }
                }

                //Check if we can play any queued sounds
                if (checkQueue && queuedSoundList.Count > 0)
                {
                    if (SoundAllowed(queuedSoundList[0].ID))
                    {
                        // Queued sounds always play at full volume and centre pan, because the
                        // volume and pan given when queuing are not kept. The item is dequeued
                        // even if PlaySound then refuses it because sound is off or the list is
                        // full.
                        PlaySound(queuedSoundList[0], 1.0f, 0.0f);
                        queuedSoundList.RemoveAt(0);
                    }
                }

                // Each pass moves the volume by songFadeStep toward songVolume. Example: from 0.2
                // to 1.0 with step 0.05 takes about 16 passes, about 48 Update calls. An overshoot
                // lands in the opposite branch, which snaps to songVolume because the step has the
                // other sign there.
                if (!this.mpActive && MediaPlayer.Volume < songVolume && songState)
                {
                    //Fade in slowly
                    if (songFadeStep > 0)
                    {
                        MediaPlayer.Volume += songFadeStep;
                    }
                    else
                    {
                        //If no fade-in wanted, simply set
                        MediaPlayer.Volume = songVolume;
                    }

                    // Below 0.1 the player is muted. It is unmuted again only if sound is on, so a
                    // user's mute is never lifted by fading.
                    if (MediaPlayer.Volume < 0.1f)
                    {
                        MediaPlayer.IsMuted = true;
                    }
                    else if (soundState)
                    {
                        MediaPlayer.IsMuted = false;
                    }
                }
                else if (!this.mpActive && MediaPlayer.Volume > songVolume)
                {
                    //Fade out slowly
                    if (songFadeStep < 0)
                    {
                        MediaPlayer.Volume += (songFadeStep);
                    }
                    else
                    {
                        //If no fade-out wanted, simply set
                        MediaPlayer.Volume = songVolume;
                    }

                    if (MediaPlayer.Volume < 0.1f)
                    {
                        MediaPlayer.IsMuted = true;
                    }
                    else if (soundState)
                    {
                        MediaPlayer.IsMuted = false;
                    }
                }
            }
        }

        /// <summary>
        /// Defines content manager to use when loading sounds
        /// </summary>
        /// <param name="content">A ContentManager, a Memory content manager can also be sent</param>
        public void SetContentManager(ContentManager content)
        {
            contentManager = content;
        }

        /// <summary>
        /// Gets current sounds' state 
        /// </summary>
        /// <returns>True if sound is on, false if not</returns>
        public bool GetSoundState()
        {
            return soundState;
        }

        /// <summary>
        /// Sets current sounds' state
        /// </summary>
        /// <param name="state">Sound state to set</param>
        public void SetSoundState(bool state)
        {
            if (levelhandler == null)
            {
                levelhandler = Game.Services.GetService(typeof(ILevelHandler)) as ILevelHandler;
            }

            this.soundState = state;

            if (state == false)
            {
                MediaPlayer.IsMuted = true;
                levelhandler.setSoundsOn(false);
            }
            else
            {
                MediaPlayer.IsMuted = false;
                levelhandler.setSoundsOn(true);
            }
        }

        /// <summary>
        /// Prepare a sound resource
        /// </summary>
        /// <param name="soundContent">XNA name</param>
        /// <returns>Sound ID</returns>
        public int LoadSound(string soundContent)
        {
            int soundID = 0;

            //Check existing ones
            foreach (SoundItem item in loadedSoundList)
            {
                if (item.content == soundContent)
                {
                    soundID = item.ID;
                }
            }

            //Create new one
            if (soundID == 0 && contentManager != null)
            {
                SoundEffect sound = contentManager.Load<SoundEffect>("sounds/" + soundContent);
                soundID = nextID;

                loadedSoundList.Add(new SoundItem(soundID, soundContent, sound));

                nextID++;
            }

            return soundID;
        }

        /// <summary>
        /// Prepare a song resource
        /// </summary>
        /// <param name="songContent">Name of the file without extension, the file must be in the Content/sounds folder and must be a .mp3 file</param>
        /// <returns>Song ID</returns>
        public int LoadSong(string songContent)
        {
            int songID = 0;

            //Check existing ones
            foreach (SongItem item in loadedSongList)
            {
                if (item.content == songContent)
                {
                    songID = item.ID;
                }
            }

            //Create new one
            if (songID == 0 && contentManager != null)
            {
                //This will look in the Content/sounds folder for a file called the same as is given as parameter in the songContent variable
                Song song = Song.FromUri(songContent, new Uri("Content/sounds/" + songContent + ".mp3", UriKind.Relative));
                songID = nextID;

                loadedSongList.Add(new SongItem(songID, songContent, song));

                nextID++;
            }

            return songID;
        }

        /// <summary>
        /// Play a sound matching the given ID
        /// </summary>
        /// <param name="soundID">The SoundID</param>
        /// <param name="volume">A float between 0.0(silent) and 1.0(full volume)</param>
        /// <param name="pan">A float between -1.0(left) and 1.0(right)</param>
        /// <param name="allowQueue">Queue the sound to be played later if current policy prevents this</param>
        /// <param name="mustPlayNow">Sounds that were queued are sent with this boolean set to true, don't send this as a parameter</param>
        public void PlaySound(int soundID, float volume, float pan, bool allowQueue, bool mustPlayNow)
        {
            if (this.soundState)
            {
                bool tryToPlay = true;

                // mustPlayNow skips only SoundAllowed. The private PlaySound still needs sound to
                // be on and fewer than 14 active entries.
                if (!mustPlayNow)
                {
                    tryToPlay = this.SoundAllowed(soundID);
                }

                // A refused sound without allowQueue, or an unknown ID, drops the call silently.
                if (tryToPlay || allowQueue)
                {
                    SoundItem soundItem = null;

                    //Retrieve sound
                    soundItem = this.FindSoundInLoadedSounds(soundID);

                    if (soundItem != null)
                    {
                        if (tryToPlay)
                        {
                            this.PlaySound(soundItem, volume, pan);
                        }
                        else
                        {
                            if (allowQueue)
                            {
                                this.queuedSoundList.Add(soundItem);

                                //If we have a waiting sound, set check if current time has exceeded threshold
                                if (this.activeSoundList.Count > 0)
                                {
                                    // Example: if the last active entry started at 1200, the queue
                                    // is checked at the first filtered Update from 1250 on.
                                    int checkThreshold = this.activeSoundList[this.activeSoundList.Count - 1].startTime + this.minMillisecondsBetweenSounds;

                                    //Only set it if not already set to a higher value
                                    if (checkThreshold > this.checkQueueIfTimeExceeded)
                                    {
                                        this.checkQueueIfTimeExceeded = checkThreshold;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Send a song to play
        /// </summary>
        /// <param name="songID">A SongID</param>
        /// <param name="repeating">If the song should be looped</param>
        /// <param name="restart">Force a restart if the song is already playing</param>
        public void PlaySong(int songID, bool repeating, bool restart)
        {
            if (!this.mpActive)
            {
                // The same ID without restart is ignored while it is current. The
                // MediaStateChanged handler clears currentSongID on stop or pause, so the song can
                // then start again.
                if (songID != currentSongID || restart)
                {
                    Song song = null;

                    //Send song to player
                    foreach (SongItem item in this.loadedSongList)
                    {
                        if (item.ID == songID)
                        {
                            song = item.song;
                        }
                    }

                    if (song != null)
                    {
                        //Restart song if wanted/required
                        if (restart)
                        {
                            // Stop first so the song starts again from the beginning.
                            MediaPlayer.Stop();
                        }

                        MediaPlayer.IsRepeating = repeating;

                        //Don't play the song if music is disabled
                        if (this.songState)
                        {
                            //Hack, could be optimized to an existing Song instance
                            
                            String name = song.Name;
                            // A new Song is built from the stored name on every play, using the
                            // same path rule as LoadSong.
                            song = Song.FromUri(name, new Uri("Content/sounds/" + name + ".mp3", UriKind.Relative));
                            MediaPlayer.Play(song);
                            // Updated only when the song actually starts.
                            currentSongID = songID;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Call this method before returning from game to restore media settings
        /// </summary>
        public void ResumeMediaPlayerSettings()
        {
            //Restore if game is inactive
            if (!this.mpActive)
            {
                // Acts only if the game had control at Initialize, and restores the values saved
                // there.
                MediaPlayer.Stop();
                MediaPlayer.Volume = this.mpVolume;
                MediaPlayer.IsRepeating = this.mpIsRepeating;
                MediaPlayer.IsMuted = this.mpIsMuted;
            }
        }

        /// <summary>
        /// Set song volume, and fade-in/fade-out step amount
        /// </summary>
        /// <param name="volume">Song volume from 0.0f to 1.0f</param>
        /// <param name="fadeStep">Song fade step amount, low negative values like -0.02f will allow fade out</param>
        public void SetSongVolume(float volume, float fadeStep)
        {
            // The sign of fadeStep must match the direction: positive fades up, negative fades
            // down. Otherwise Update sets the volume in one step.
            this.songVolume = volume;
            this.songFadeStep = fadeStep;
        }

        /// <summary>
        /// Get song volume for fading purposes
        /// </summary>
        /// <returns>Song volume from 0.0f to 1.0f</returns>
        public float GetSongVolume()
        {
            return this.songVolume;
        }

        /// <summary>
        /// Get the duration (in milliseconds) of the specified SoundEffect
        /// </summary>
        /// <param name="soundID">The SoundID</param>
        /// <returns>Duration</returns>
        public int GetSoundDuration(int soundID)
        {
            SoundItem item = null;
            int duration = 0;

            //Retrieve sound data
            item = FindSoundInLoadedSounds(soundID);

            if (item != null)
            {
                // 0 for an unknown ID.
                duration = item.duration;
            }

            return duration;
        }

        /// <summary>
        /// Create an instance of the sound effect, needed if using loops and sending looped
        /// sounds to Update, otherwise the sounds are becoming disposed by Update immediately
        /// </summary>
        /// <param name="soundID">The SoundID</param>
        /// <returns>Instance</returns>
        public SoundEffectInstance CreateSoundInstance(int soundID)
        {
            SoundEffectInstance instance = null;
            SoundItem item = null;

            item = FindSoundInLoadedSounds(soundID);

            if (item != null)
            {
                instance = item.sound.CreateInstance();
                // Registered with start and end 0 and not played; the caller plays it. The entry
                // counts toward the simultaneous limit until the instance is disposed.
                activeSoundList.Add(new ActiveSound(0, 0, soundID, instance));
            }

            return instance;
        }

        /// <summary>
        /// Dispose a sound instance that was created with CreateSoundInstance,
        /// also needed if using loops and sending looped sounds to Update,
        /// otherwise the sounds will be left playing when the game ends
        /// </summary>
        /// <param name="soundInstance">The instance to dispose</param>
        public void DisposeSoundInstance(SoundEffectInstance soundInstance)
        {
            for (int i = activeSoundList.Count - 1; i >= 0; i--)
            {
                if (activeSoundList[i].instance == soundInstance)
                {
                    activeSoundList.RemoveAt(i);

                    // Only an instance found in the active list is disposed; any other is left as
                    // it is.
                    if (!soundInstance.IsDisposed)
                    {
                        soundInstance.Dispose();
                        soundInstance = null;
                    }

                    break;
                }
            }
        }

        //Private methods:

        /// <summary>
        /// Checks if the current policy allows a new sound to be played
        /// </summary>
        /// <param name="soundID">The SoundID</param>
        /// <returns>True or false</returns>
        private bool SoundAllowed(int soundID)
        {
            // Rules, in order: an empty active list always allows; 14 or more active entries
            // always refuse; otherwise the latest entry with this ID must have started more than
            // 50 ms ago, and fewer than 4 entries with this ID may have started in the last 500
            // ms. Entries from CreateSoundInstance count too, with start time 0.
            bool allowed = false;

            if (activeSoundList.Count == 0)
            {
                //Base case: no active sounds
                allowed = true;
            }
            else if (activeSoundList.Count < maxNumberOfSimultanousSounds)
            {
                int ownSoundStartTimeLimit = 0;

                //Flag other sounds of the same ID
                for (int i = activeSoundList.Count - 1; i >= 0; i--)
                {
                    if (activeSoundList[i].soundID == soundID)
                    {
                        ownSoundStartTimeLimit = activeSoundList[i].startTime;
                        break;
                    }
                }

                //Check minimum delay between same sound ID
                if (ownSoundStartTimeLimit < currentMilliseconds - minMillisecondsBetweenSounds)
                {
                    //Earliest start time in the slot (true time - slot length)
                    int timeSlotLimit = currentMilliseconds - millisecondsInTimeSlot;
                    int countSoundsInSlot = 0;

                    //Flag sounds in time slot
                    foreach (ActiveSound sound in activeSoundList)
                    {
                        // Only entries with this ID are counted, so the per-slot cap applies to
                        // each sound separately, not across all sounds.
                        if (sound.soundID == soundID)
                        {
                            if (sound.startTime > timeSlotLimit)
                            {
                                countSoundsInSlot++;
                            }
                        }
                    }

                    if (countSoundsInSlot < maxNumberOfSoundsPerTimeSlot)
                    {
                        allowed = true;
                    }
                }
            }

            return allowed;
        }

        /// <summary>
        /// Gets a SoundItem from the list of loaded sounds
        /// </summary>
        /// <param name="soundID">The SoundID</param>
        /// <returns>SoundItem</returns>
        private SoundItem FindSoundInLoadedSounds(int soundID)
        {
            SoundItem itemFound = null;

            foreach (SoundItem item in this.loadedSoundList)
            {
                if (item.ID == soundID)
                {
                    itemFound = item;
                    break;
                }
            }

            return itemFound;
        }

        /// <summary>
        /// Play a sound without checking...
        /// </summary>
        /// <param name="soundItem">A SoundItem retrieved from one of the loaded sounds</param>
        /// <param name="volume">A float between 0.0(silent) and 1.0(full volume)</param>
        /// <param name="pan">A float between -1.0(left) and 1.0(right)</param>
        private void PlaySound(SoundItem soundItem, float volume, float pan)
        {
            bool added = false;

            try
            {
                // Checked again here because queued and mustPlayNow calls reach this method
                // without SoundAllowed.
                if (soundState && activeSoundList.Count < maxNumberOfSimultanousSounds)
                {
                    //Play
                    soundItem.sound.Play(volume, 0.0f, pan);
                    added = true;
                }
            }

            catch (InstancePlayLimitException)
            {
                added = false;
            }


            //To file within policy
            if (added)
            {
                // Example: a 350 ms sound started at clock 1000 gets end time 1350. It is dropped
                // at the first filtered Update at or after that.
                activeSoundList.Add(new ActiveSound(currentMilliseconds, currentMilliseconds + soundItem.duration, soundItem.ID, null));
            }
        }

        /// <summary>
        /// Clear cached song ID as soon as the song ends
        /// </summary>
        /// <param name="sender">Song</param>
        /// <param name="e">EventArgs</param>
        private void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
        {
            // Paused also clears the ID, so a later PlaySong of the same song starts it again.
            if (MediaPlayer.State == MediaState.Stopped || MediaPlayer.State == MediaState.Paused)
            {
                this.currentSongID = 0;
            }
        }
    }
}
