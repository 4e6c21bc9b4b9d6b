/*
 * Plays a song as a chain of sound patterns. tracks lists pattern indexes in playing order, and
 * each call to update starts the next entry once the current sound has stopped, jumping to
 * restarttrack after the last entry.
 */
using Microsoft.Xna.Framework.Audio;

namespace Pizzarian.util
{
	class Music
	{
		SoundEffectInstance[] patterns;
		int[] tracks;
		int restarttrack;

		int currenttrack;
		bool playing;

		public Music(int songid)
		{
			switch (songid)
			{
				case 0:
					patterns = new SoundEffectInstance[]
					{
							MediaHandler.GetSound("OnStage-0"),
							MediaHandler.GetSound("OnStage-1"),
							MediaHandler.GetSound("OnStage-2"),
							MediaHandler.GetSound("OnStage-3"),
							MediaHandler.GetSound("OnStage-4"),
							MediaHandler.GetSound("OnStage-5"),
					};
					tracks = new int[] { 0, 0, 1, 2, 3, 3, 4, 5 };
					restarttrack = 4; // Repeat 3, 4, 5
					break;
				case 1:

					break;
				case 2:

					break;
				default:
					patterns = new SoundEffectInstance[0];
					tracks = new int[0];
					restarttrack = 0;
					break;
			}
			currenttrack = 0;
			playing = false;
		}

		SoundEffectInstance CurrentTrack
		{ get { return patterns[tracks[currenttrack]]; } }
		public void update()
		{
			if (playing && CurrentTrack.State == SoundState.Stopped)
			{
				// Example for song 0: after index 7, playback continues from index 4 and loops
				// from there.
				currenttrack = currenttrack == tracks.Length - 1 ? restarttrack : currenttrack + 1;
				Play();
			}

			// Continuous volume adjustment to allow for live music/SFX volume changing
			CurrentTrack.Volume = MediaHandler.MusicVolume;
		}

		public void Play()
		{
			playing = true;
			CurrentTrack.Volume = MediaHandler.MusicVolume;
			CurrentTrack.Play();
		}
		public void Play(int track)
		{
			playing = true;
			currenttrack = track;
			CurrentTrack.Volume = MediaHandler.MusicVolume;
			CurrentTrack.Play();
		}
		/// <summary>
		/// Stop rewinds to the first entry, while Pause keeps currenttrack so that Play resumes the
		/// same entry.
		/// </summary>
		public void Stop()
		{
			playing = false;
			CurrentTrack.Stop();
			currenttrack = 0;
		}
		public void Pause()
		{
			playing = false;
			CurrentTrack.Pause();
		}
	}
}
