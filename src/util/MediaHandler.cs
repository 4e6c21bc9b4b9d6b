/*
 * Keeps named sound effects and looping music instances in static dictionaries so callers play
 * audio by name. Each SoundPlay creates a new instance tracked in soundsplaying and soundnames,
 * and update must run regularly to dispose finished ones. Songs are single stored instances, and
 * SongPlay starts one at a time. Clear drops tracking without disposing, and Unload disposes
 * without clearing.
 */
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;

namespace Pizzarian.util {
	static class MediaHandler {
		private static Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
		private static Dictionary<string, SoundEffectInstance> songs = new Dictionary<string, SoundEffectInstance>();
		private static List<SoundEffectInstance> soundsplaying = new List<SoundEffectInstance>();
		/// <summary>
		/// A scratch list lets stopped instances be removed after enumerating soundsplaying instead
		/// of during it.
		/// </summary>
		private static List<SoundEffectInstance> deadpool = new List<SoundEffectInstance>();
		private static Dictionary<SoundEffectInstance, string> soundnames = new Dictionary<SoundEffectInstance, string>();
		private static float mvolume;
		private static float svolume;
		private static int tick = 0;

		/// <summary>
		/// Loaded songs change volume at once; sound effects read svolume only when started, so
		/// ones already playing keep their old volume.
		/// </summary>
		public static float MusicVolume {
			get { return mvolume; }
			set {
				mvolume = value;
				foreach (SoundEffectInstance s in songs.Values) {
					s.Volume = mvolume;
				}
			}
		}

		public static float SoundVolume {
			get { return svolume; }
			set { svolume = value; }
		}

		public static bool LoadSound(string name, SoundEffect sound) {
			if (!sounds.ContainsKey(name)) {
				sounds.Add(name, sound);
				return true;
			} else {
				return false;
			}
		}

		public static bool UnloadSound(string name) {
			if (sounds.ContainsKey(name)) {
				sounds.Remove(name);
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Songs are forced to loop and take the current music volume. A duplicate name leaves the
		/// given instance untouched and returns false.
		/// </summary>
		public static bool LoadSong(string name, SoundEffectInstance song) {
			if (!songs.ContainsKey(name)) {
				song.IsLooped = true;
				song.Volume = MusicVolume;
				songs.Add(name, song);
				return true;
			} else {
				return false;
			}
		}

		public static bool LoadSong(string name, SoundEffect song) {
			return LoadSong(name, song.CreateInstance());
		}

		public static bool UnloadSong(string name) {
			if (songs.ContainsKey(name)) {
				songs[name].Dispose();
				songs.Remove(name);
				return true;
			} else {
				return false;
			}
		}

		public static SoundEffectInstance GetSound(string name) {
			if (!sounds.ContainsKey(name)) { return null; }
			// Returns a fresh instance that the caller owns; update never tracks or disposes it.
			return sounds[name].CreateInstance();
		}

		public static bool SoundPlay(string name) {
			return SoundPlay(name, false);
		}

		public static bool SoundPlay(string name, bool loop) {
			if (sounds.ContainsKey(name)) {
				SoundEffectInstance ji = sounds[name].CreateInstance();
				if (loop) { ji.IsLooped = loop; }
				ji.Volume = svolume;
				ji.Play();
				soundsplaying.Add(ji);
				soundnames.Add(ji, name);
				return true;
			} else {
				return false;
			}
		}

		public static void SoundStop(string name) {
			foreach (SoundEffectInstance s in soundsplaying) {
				// Only looped instances stop, and one-shot sounds with the same name play out.
				// Stopped loops are disposed by a later update.
				if (s.IsLooped && soundnames[s] == name) { s.Stop(); }
			}
		}

		public static bool SongPlay(string name) {
			if (songs.ContainsKey(name)) {
				// A repeat call for the song already playing does nothing; otherwise every song is
				// stopped first so only one plays.
				if (songs[name].State != SoundState.Playing) {
					SongStop();
					songs[name].Play();
				}

				return true;
			} else {
				return false;
			}
		}

		public static void SongStop() {
			foreach (SoundEffectInstance s in songs.Values) { s.Stop(); }
		}

		public static bool SongStop(string name) {
			if (songs.ContainsKey(name)) {
				songs[name].Stop();
				return true;
			} else {
				return false;
			}
		}

		public static bool SongPause(string name) {
			if (songs.ContainsKey(name)) {
				songs[name].Pause();
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Pauses only the first playing song found, and returns false if none is playing.
		/// </summary>
		public static bool SongPause() {
			foreach (SoundEffectInstance s in songs.Values) {
				if (s.State == SoundState.Playing) {
					s.Pause();
					return true;
				}
			}

			return false;
		}

		public static bool SongResume() {
			foreach (SoundEffectInstance s in songs.Values) {
				if (s.State == SoundState.Paused) {
					s.Resume();
					return true;
				}
			}

			return false;
		}

		public static void Clear() {
			sounds.Clear();
			songs.Clear();
			soundsplaying.Clear();
			soundnames.Clear();
		}

		public static void Unload() {
			foreach (SoundEffect s in sounds.Values) {
				s.Dispose();
			}

			foreach (SoundEffectInstance s in songs.Values) {
				s.Dispose();
			}

			foreach (SoundEffectInstance s in soundsplaying) {
				s.Dispose();
			}
		}

		public static void update(double time) {
			// Cleanup runs on every 64th call, starting with the first, so a finished sound can
			// linger for up to 63 calls.
			if (tick % 64 == 0) {
				foreach (SoundEffectInstance s in soundsplaying) {
					if (s.State == SoundState.Stopped) { deadpool.Add(s); }
				}

				foreach (SoundEffectInstance s in deadpool) {
					soundsplaying.Remove(s);
					soundnames.Remove(s);
					s.Dispose();
				}

				deadpool.Clear();
			}

			tick++;
		}
	}
}
