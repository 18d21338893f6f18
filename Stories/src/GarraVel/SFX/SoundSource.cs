/*
 * Plays positional sounds from its own GameObject. Sounds are looked up by id in SoundManager's
 * SoundList and played on AudioSources drawn from a private pool that is built lazily. Each
 * started sound stays in playedSounds until its completion callback returns the AudioSource to the
 * pool, which is what lets the duplicate check and StopSound find it by id. While SoundManager is
 * paused, tracked sounds are muted through a flag rather than stopped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GarraVel.SFX
{
	public class SoundSource : MonoBehaviour
	{
		protected Utils.MonoBehaviourPool<AudioSource> _audioSourcePool;
		protected bool inited;

		public int startAudioSources = 1;
		public float fullVolumeDistance = 5f;
		public float noVolumeDistance = 25f;
		/// <summary>
		/// The default curve falls smoothly from full volume to silence and is applied as the
		/// custom rolloff between fullVolumeDistance and noVolumeDistance.
		/// </summary>
		public AnimationCurve volumeCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);

		protected List<PlayedSound> playedSounds = new List<PlayedSound>();

		protected Utils.MonoBehaviourPool<AudioSource> audioSourcePool
		{
			get
			{
				// Lazy creation lets the play methods work even when Init was never called
				// beforehand.
				if(_audioSourcePool == null)
					Init();

				return _audioSourcePool;
			}
		}

		public void Init()
		{
			if(inited)
				return;

			_audioSourcePool = new Utils.MonoBehaviourPool<AudioSource>();
			_audioSourcePool.Init(gameObject, startAudioSources);

			inited = true;

			SoundManager.instance.onPaused += OnPaused;
		}

		private void OnPaused(bool isPaused)
		{
			foreach(var playedSound in playedSounds)
			{
				// Pause is applied as a mute flag on each tracked sound followed by a volume
				// recompute; playback itself is not stopped here.
				playedSound.menuMuted = isPaused;
				playedSound.UpdateAudioVolume();
			}
		}

		#region RegularSound
		public void PlaySound(string id, bool skipIfIsPlayed = true)
		{
			// With skipIfIsPlayed, an id that is already tracked is not started again; a missing
			// or empty sound entry returns without playing anything.
			if(skipIfIsPlayed && IsPlayed(id))
				return;

			var sound = SoundManager.instance.soundList.GetSounds(id);

			if(sound == null || sound.sounds.Count == 0)
				return;

			PreapeareSound().PlaySound(sound, 0f, 0f, false, 0f, 0f, 0f);
		}
		public void PlaySound<T>(T id, bool skipIfIsPlayed = true) where T : struct, IConvertible
		{
			PlaySound(SFXUtils.EnumToString(id), skipIfIsPlayed);
		}

		public void PlaySound<T>(T id, float startDelay, bool skipIfIsPlayed = true) where T : struct, IConvertible
		{
			PlaySound(SFXUtils.EnumToString(id), startDelay, skipIfIsPlayed);
		}
		public void PlaySound(string id, float startDelay, bool skipIfIsPlayed = true)
		{
			if(skipIfIsPlayed && IsPlayed(id))
				return;

			var sound = SoundManager.instance.soundList.GetSounds(id);

			if(sound == null || sound.sounds.Count == 0)
				return;

			// The single delay is passed as both the minimum and the maximum, giving a fixed start
			// delay.
			PreapeareSound().PlaySound(sound, startDelay, startDelay, false, 0f, 0f, 0f);
		}

		public void PlaySound<T>(T id, float startDelayMin, float startDelayMax, bool skipIfIsPlayed = true) where T : struct, IConvertible
		{
			PlaySound(SFXUtils.EnumToString(id), startDelayMin, startDelayMax, skipIfIsPlayed);
		}
		public void PlaySound(string id, float startDelayMin, float startDelayMax, bool skipIfIsPlayed = true)
		{
			if(skipIfIsPlayed && IsPlayed(id))
				return;

			var sound = SoundManager.instance.soundList.GetSounds(id);

			if(sound == null || sound.sounds.Count == 0)
				return;

			PreapeareSound().PlaySound(sound, startDelayMin, startDelayMax, false, 0f, 0f, 0f);
		}
		#endregion

		#region LoopedSound
		public void PlayLoopedSound<T>(T id, bool skipIfIsPlayed = true) where T : struct, IConvertible
		{
			PlayLoopedSound(SFXUtils.EnumToString(id), skipIfIsPlayed);
		}
		public void PlayLoopedSound(string id, bool skipIfIsPlayed = true)
		{
			if(skipIfIsPlayed && IsPlayed(id))
				return;

			var sound = SoundManager.instance.soundList.GetSounds(id);

			if(sound == null || sound.sounds.Count == 0)
				return;

			// Here true is the loop flag, the only difference from the matching PlaySound
			// overload.
			PreapeareSound().PlaySound(sound, 0f, 0f, true, 0f, 0f, 0f);
		}

		public void PlayLoopedSound<T>(T id, float startDelayMin, float startDelayMax, float loopDelayMin, float loopDelayMax, bool skipIfIsPlayed = true) where T : struct, IConvertible
		{
			PlayLoopedSound(SFXUtils.EnumToString(id), startDelayMin, startDelayMax, loopDelayMin, loopDelayMax, skipIfIsPlayed);
		}
		public void PlayLoopedSound(string id, float startDelayMin, float startDelayMax, float loopDelayMin, float loopDelayMax, bool skipIfIsPlayed = true)
		{
			if(skipIfIsPlayed && IsPlayed(id))
				return;

			var sound = SoundManager.instance.soundList.GetSounds(id);

			if(sound == null || sound.sounds.Count == 0)
				return;

			PreapeareSound().PlaySound(sound, startDelayMin, startDelayMax, true, loopDelayMin, loopDelayMax, 0f);
		}
		#endregion

		public void StopSound<T>(T id) where T : struct, IConvertible
		{
			StopSound(SFXUtils.EnumToString(id));
		}
		public void StopSound(string id)
		{
			// Stops only the first tracked sound with this id. Breaking right after Stop also
			// keeps the enumerator from advancing if completion handling has removed the entry
			// from the list.
			foreach(var playedSound in playedSounds)
			{
				if(playedSound.sound.id == id)
				{
					playedSound.Stop();
					break;
				}
			}
		}

		protected bool IsPlayed(string id)
		{
			foreach(var playedSound in playedSounds)
			{
				if(playedSound.sound.id == id)
					return true;
			}

			return false;
		}

		protected PlayedSound PreapeareSound()
		{
			// Pooled sources may be new or reused, so each property is reset here before every
			// play.
			AudioSource audioSource = audioSourcePool.Pop();

			audioSource.outputAudioMixerGroup = SoundManager.instance.soundGroup;
			audioSource.spatialBlend = 1f;
			audioSource.minDistance = fullVolumeDistance;
			audioSource.maxDistance = noVolumeDistance;
			audioSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, volumeCurve);
			audioSource.rolloffMode = AudioRolloffMode.Custom;
			audioSource.playOnAwake = false;

			var playedSound = new PlayedSound(audioSource);
			playedSound.isPausable = true;

			playedSounds.Add(playedSound);

			playedSound.onComplete += OnSoundCompleted;

			return playedSound;
		}

		protected void OnSoundCompleted(PlayedSound sound)
		{
			// Reverses PreapeareSound: detaches this handler, cleans the sound, returns its
			// AudioSource to the pool (where it is disabled) and stops tracking it, so IsPlayed no
			// longer reports the id.
			sound.onComplete -= OnSoundCompleted;

			sound.Clean();

			audioSourcePool.Push(sound.audioSource);
			playedSounds.Remove(sound);
		}

		protected void OnDestroy()
		{
			// Sounds still tracked are cleaned. The onPaused unsubscribe is skipped when no
			// SoundManager exists, so teardown does not reach for a missing instance.
			foreach(var sound in playedSounds)
			{
				sound.Clean();
			}

			if(SoundManager.exists)
				SoundManager.instance.onPaused -= OnPaused;
		}
	}
}
