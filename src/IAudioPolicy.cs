/*
 * Declares the audio operations the game calls: a sound on/off flag, loading sound effects and
 * songs by content name into integer IDs that the other methods take, creating and disposing sound
 * instances, and song playback with volume control.
 */
using Microsoft.Xna.Framework.Audio;

namespace MatchRemoveGame2NameSpace
{
	interface IAudioPolicy
	{
        bool GetSoundState();
        void SetSoundState(bool state);

        int LoadSound(string soundContent);
        int LoadSong(string songContent);
        int GetSoundDuration(int soundID);
		float GetSongVolume();

		SoundEffectInstance CreateSoundInstance(int soundID);
		void DisposeSoundInstance(SoundEffectInstance soundInstance);

        void PlaySound(int soundID, float volume, float pan, bool allowQueue, bool mustPlayNow);
		void PlaySong(int songID, bool repeating, bool restart);
		void ResumeMediaPlayerSettings();
		void SetSongVolume(float volume, float fadeStep);
	}
}
