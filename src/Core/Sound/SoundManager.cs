/*
 * Keeps loaded SoundEffects in one map for sounds and one for music, and the instances now playing
 * in two more maps under the same keys. Playing a name stops and disposes the instance tracked
 * under it before a new one starts, so each name has at most one tracked instance. Music volume is
 * moved by a fade that StartFade sets up and Update advances, so Update must be called every frame
 * for fades to progress. Every dictionary access is done under lock(this).
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Vellalia.Core.Logic;

namespace Vellalia.Core.Sound
{
	/// <summary>
	/// Sounds and music clips, loaded by asset path and played, stopped and removed
	/// by the last segment of that path. Music clips can play side by side.
	/// </summary>
	public class SoundManager
	{
		private Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
		private Dictionary<string, SoundEffect> music = new Dictionary<string, SoundEffect>();
		/// <summary>
		/// Instances started by PlaySoundNew are never stored here, so StopSound and switching
		/// SoundOn off do not reach them.
		/// </summary>
		private Dictionary<string, SoundEffectInstance> playingSounds = new Dictionary<string, SoundEffectInstance>();
		private Dictionary<string, SoundEffectInstance> playingMusic = new Dictionary<string, SoundEffectInstance>();

		/// <summary>
		/// New music starts at this volume, and Update interpolates it from fadeFrom to fadeTo.
		/// </summary>
		private float songVolume = 1.0f;
		private float fadeFrom = 1.0f;
		private float fadeTo = 1.0f;
		private TimeSpan fadeTime = TimeSpan.Zero;
		private TimeSpan fadePast = TimeSpan.Zero;
		private bool fadeStop;
		private bool fadePause;

		public bool SoundOn
		{
			get { return GameSettings.SoundOn; }
			set
			{
				GameSettings.SoundOn = value;
				// Turning off stops and disposes the tracked instances; turning on again does not
				// restart them.
				if (!value)
					StopAll(playingSounds);
			}
		}

		public bool MusicOn
		{
			get { return GameSettings.MusicOn; }
			set
			{
				GameSettings.MusicOn = value;
				if (!value)
					StopAll(playingMusic);
			}
		}

		public void LoadSound(ContentManager content, string assetName)
		{
			Load(sounds, content, assetName);
		}

		public void LoadMusic(ContentManager content, string assetName)
		{
			Load(music, content, assetName);
		}

		public void RemoveSound(string name)
		{
			Remove(sounds, playingSounds, name);
		}

		public void RemoveMusic(string name)
		{
			Remove(music, playingMusic, name);
		}

		/// <summary>
		/// Plays the sound, restarting it where it already plays.
		/// </summary>
		public void PlaySound(string name, bool loop)
		{
			if (SoundOn)
				Play(sounds, playingSounds, name, loop, 1.0f);
		}

		/// <summary>
		/// Plays the sound once more, beside any instance of it that still plays.
		/// </summary>
		public void PlaySoundNew(string name)
		{
			SoundEffect effect;
			if (SoundOn && TryGet(sounds, name, out effect))
				effect.Play();
		}

		public void StopSound(string name)
		{
			Stop(playingSounds, name);
		}

		public void PlayMusic(string name, bool loop)
		{
			if (MusicOn)
				Play(music, playingMusic, name, loop, songVolume);
		}

		public void StopMusic(string name)
		{
			Stop(playingMusic, name);
		}

		/// <summary>
		/// Resumes paused music and brings it back to full volume.
		/// </summary>
		public void FadeInSong(TimeSpan time)
		{
			lock (this)
			{
				// Paused instances are resumed first, so they can be heard while the volume rises.
				foreach (SoundEffectInstance instance in playingMusic.Values)
					if (instance.State == SoundState.Paused)
						instance.Resume();
			}
			StartFade(1.0f, time, false, false);
		}

		/// <summary>
		/// Lowers the music to the volume; stops or pauses it at the end where asked.
		/// </summary>
		public void FadeOutSong(bool stop, bool pause, float volume, TimeSpan time)
		{
			StartFade(volume, time, stop, pause);
		}

		public void Update(GameTime gameTime)
		{
			// Once the target is reached, later frames return here, so stop or pause takes effect
			// only on the frame the fade ends.
			if (songVolume == fadeTo)
				return;

			fadePast += gameTime.ElapsedGameTime;
			// A zero fade time jumps straight to the target. For example, a fade from 1.0 to 0.2
			// over 500 ms gives position 0.5 after 250 ms and a volume of 0.6; at 500 ms the
			// volume is 0.2.
			float position = fadeTime > TimeSpan.Zero ? (float)(fadePast.TotalMilliseconds / fadeTime.TotalMilliseconds) : 1.0f;
			songVolume = MathHelper.Lerp(fadeFrom, fadeTo, MathHelper.Clamp(position, 0f, 1f));

			lock (this)
			{
				foreach (SoundEffectInstance instance in playingMusic.Values)
				{
					instance.Volume = songVolume;
					if (songVolume == fadeTo && fadeStop)
						instance.Stop();
					else if (songVolume == fadeTo && fadePause)
						instance.Pause();
				}
			}
		}

		protected void StartFade(float volume, TimeSpan time, bool stop, bool pause)
		{
			// Starting from the volume reached so far lets a new fade continue smoothly from the
			// middle of an earlier one.
			fadeFrom = songVolume;
			fadeTo = volume;
			fadeTime = time;
			fadePast = TimeSpan.Zero;
			fadeStop = stop;
			fadePause = pause;
		}

		protected static string KeyOf(string assetName)
		{
			// "Moon/Sounds/reelstop" gives the key "reelstop"; assets in different folders with
			// the same last segment share one key.
			return Path.GetFileName(assetName);
		}

		protected void Load(Dictionary<string, SoundEffect> items, ContentManager content, string assetName)
		{
			string key = KeyOf(assetName);
			lock (this)
			{
				// A key that is already loaded is not read again, even if it came from a different
				// path.
				if (items.ContainsKey(key))
					return;
			}

			SoundEffect effect;
			// Reads a raw .wav file under the content root rather than going through the content
			// pipeline, and does this outside the lock.
			using (Stream stream = TitleContainer.OpenStream(Path.Combine(content.RootDirectory, assetName + ".wav")))
			{
				effect = SoundEffect.FromStream(stream);
			}

			lock (this)
			{
				items[key] = effect;
			}
		}

		protected bool TryGet(Dictionary<string, SoundEffect> items, string name, out SoundEffect effect)
		{
			lock (this)
			{
				return items.TryGetValue(name, out effect);
			}
		}

		protected void Play(Dictionary<string, SoundEffect> items, Dictionary<string, SoundEffectInstance> playing, string name, bool loop, float volume)
		{
			SoundEffect effect;
			if (!TryGet(items, name, out effect))
				return;

			lock (this)
			{
				// Stopping the earlier instance first makes a replay restart the sound instead of
				// layering it.
				Stop(playing, name);
				SoundEffectInstance instance = effect.CreateInstance();
				instance.IsLooped = loop;
				instance.Volume = volume;
				instance.Play();
				playing[name] = instance;
			}
		}

		protected void Stop(Dictionary<string, SoundEffectInstance> playing, string name)
		{
			lock (this)
			{
				SoundEffectInstance instance;
				if (playing.TryGetValue(name, out instance))
				{
					instance.Stop();
					instance.Dispose();
					playing.Remove(name);
				}
			}
		}

		protected void StopAll(Dictionary<string, SoundEffectInstance> playing)
		{
			lock (this)
			{
				// Copies the keys first, because Stop removes entries while the loop runs.
				foreach (string name in new List<string>(playing.Keys))
					Stop(playing, name);
			}
		}

		protected void Remove(Dictionary<string, SoundEffect> items, Dictionary<string, SoundEffectInstance> playing, string name)
		{
			lock (this)
			{
				// Stops and disposes the playing instance before its SoundEffect is disposed.
				Stop(playing, name);
				SoundEffect effect;
				if (items.TryGetValue(name, out effect))
				{
					effect.Dispose();
					items.Remove(name);
				}
			}
		}
	}
}
