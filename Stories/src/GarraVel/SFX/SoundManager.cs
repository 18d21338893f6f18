/*
 * Singleton that owns the audio setup. It reads and writes three exposed parameters on one
 * AudioMixer and offers them on a 0..1 slider scale. It resolves music and sound ids through the
 * SoundList and hands them to a music channel and a sound channel. Init must run first, because it
 * builds the channels and their shared AudioSource pool and loads the starting volumes. Volume
 * setters and Pause raise events for subscribers such as SoundSource, and LateUpdate keeps two
 * clocks, one of which stops while paused.
 */
using UnityEngine;
using System;
using UnityEngine.Audio;

namespace GarraVel.SFX
{
	public class SoundManager : MonoSingleton<SoundManager>
	{
		public AudioMixer masterMixer;
		public AudioMixerGroup soundGroup;
		public AudioMixerGroup musicGroup;

		public SoundList soundList;             //Link to the included SoundList ScriptableObject instance
		public SoundVolumeMixer soundMixer;
		public SoundLimitationPolicy limitationPolicy;

		public Action onLateUpdate;
		public Action<float> onMusicVolumeChanged;
		public Action<float> onSoundVolumeChanged;
		public Action<float> onMasterVolumeChanged;

		/// <summary>
		/// When set, Init works on a runtime clone of the assigned SoundList made with Instantiate,
		/// so changes made while playing do not touch the asset itself.
		/// </summary>
		public bool workOnSoundListCopy;

		public Action<bool> onPaused;

		//When value is true, Music Channel and Sount Channel will work as paused
		protected bool isPaused = false;

		public enum SoundLimitationCondition
		{
			NONE,
			PLAY_TIME,
			INSTANCE_COUNT
		}

		public enum SoundLimitationPolicy
		{
			NONE,
			SKIP_PLAYING,
			PLAY_MUTED,
		}

		public struct TimeData
		{
			#region RunTime
			public float runTime { get; internal set; }
			#endregion
			#region PausableRunTime
			public float pausableRunTime { get; internal set; }
			#endregion
		}

		#region Time
		public SoundManager.TimeData time { get; private set; }
		#endregion

		protected float _musicVolume = 0;
		protected float _soundVolume = 0;
		protected float _masterVolume = 0;

		/// <summary>
		/// These bound the mixer value range used by the normalized properties and logBase, so
		/// changing either one reshapes the whole slider curve.
		/// </summary>
		public float volumeMinLevel = -70f;
		public float volumeMaxLevel = 2f;

		#region MusicVolume
		public float musicVolume
		{
			get
			{
				return _musicVolume;
			}
			set
			{
				_musicVolume = value;
				// Writes the mixer's exposed parameter by name, then notifies listeners. The
				// backing field is set first, so a handler that reads musicVolume sees the new
				// value.
				masterMixer.SetFloat("musicVolume", _musicVolume);

				if(onMusicVolumeChanged != null)
					onMusicVolumeChanged(_musicVolume);
			}
		}
		#endregion

		#region MusicVolumeNormalized
		/// <summary>
		/// Slider view of musicVolume: 0 at volumeMinLevel, 1 at volumeMaxLevel, logarithmic in
		/// between. For example, setting 0.5 gives -70 + log(51) in base 101^(1/72), about -70 +
		/// 61.3 = -8.7. Setting 0 gives Log(1) = 0, which is exactly volumeMinLevel.
		/// </summary>
		public float musicVolumeNormalized
		{
			get
			{
				if(musicVolume == volumeMinLevel)
					return 0f;
				if(musicVolume == volumeMaxLevel)
					return 1f;

				return (Mathf.Pow(logBase, musicVolume - volumeMinLevel) - 1f) * .01f;
			}
			set
			{
				// 1 is mapped straight to volumeMaxLevel so float rounding in the log cannot leave
				// the value just below the maximum, which the getter's exact comparison would then
				// miss.
				if(value == 1f)
					musicVolume = volumeMaxLevel;
				else
					musicVolume = volumeMinLevel + Mathf.Log(value * 100f + 1f, logBase);
			}
		}
		#endregion

		#region SoundVolume
		public float soundVolume
		{
			get
			{
				return _soundVolume;
			}
			set
			{
				_soundVolume = value;
				masterMixer.SetFloat("soundVolume", _soundVolume);

				if(onSoundVolumeChanged != null)
					onSoundVolumeChanged(_soundVolume);
			}
		}
		#endregion

		#region SoundVolumeNormalized
		public float soundVolumeNormalized
		{
			get
			{
				if(soundVolume == volumeMinLevel)
					return 0f;
				if(soundVolume == volumeMaxLevel)
					return 1f;

				return (Mathf.Pow(logBase, soundVolume - volumeMinLevel) - 1f) * .01f;
			}
			set
			{
				if(value == 1f)
					soundVolume = volumeMaxLevel;
				else
					soundVolume = volumeMinLevel + Mathf.Log(value * 100f + 1f, logBase);
			}
		}
		#endregion

		#region MasterVolume
		public float masterVolume
		{
			get
			{
				return _masterVolume;
			}
			set
			{
				_masterVolume = value;
				masterMixer.SetFloat("masterVolume", _masterVolume);

				if(onMasterVolumeChanged != null)
					onMasterVolumeChanged(_masterVolume);
			}
		}
		#endregion

		#region MasterVolumeNormalized
		public float masterVolumeNormalized
		{
			get
			{
				if(masterVolume == volumeMinLevel)
					return 0f;
				if(masterVolume == volumeMaxLevel)
					return 1f;

				return (Mathf.Pow(logBase, masterVolume - volumeMinLevel) - 1f) * .01f;
			}
			set
			{
				if(value == 1f)
					masterVolume = volumeMaxLevel;
				else
					masterVolume = volumeMinLevel + Mathf.Log(value * 100f + 1f, logBase);
			}
		}
		#endregion

		/// <summary>
		/// Chosen so that raising it to the full range gives 101, matching 1 * 100 + 1 in the
		/// setters; with the defaults it is 101^(1/72), about 1.066. It is recomputed on each
		/// access, so edits to the level fields apply at once.
		/// </summary>
		protected float logBase
		{
			get
			{
				return Mathf.Pow(101f, 1f / (volumeMaxLevel - volumeMinLevel));
			}
		}

		protected Transform attachedTo;                                     //Component
		protected MusicChannel musicChannel;                                //Music Channel
		protected SoundChannel soundChannel;                                //Sounds Channel
		protected Utils.MonoBehaviourPool<AudioSource> audioSourcePool;     //AudioSource Pool

		protected void LateUpdate()
		{
			if(onLateUpdate != null)
				onLateUpdate();

			// TimeData is a struct returned by a property, so it is copied, changed and assigned
			// back; assigning time.runTime directly would not compile.
			TimeData timeDataTemp = time;

			timeDataTemp.runTime += Time.deltaTime;
			if(!isPaused)
				timeDataTemp.pausableRunTime += Time.deltaTime;

			time = timeDataTemp;
		}

		public override void Init()
		{
			base.Init();

			musicChannel = new MusicChannel();
			soundChannel = new SoundChannel();

			audioSourcePool = new Utils.MonoBehaviourPool<AudioSource>();
			// Ten disabled AudioSources are added to this GameObject up front. Music takes two
			// right away, leaving eight idle for the sound channel before the pool has to grow.
			audioSourcePool.Init(gameObject, 10);

			musicChannel.Init(audioSourcePool.Pop(), audioSourcePool.Pop(), musicGroup);
			soundChannel.Init(audioSourcePool, soundGroup);

			if(soundList == null)
			{
				soundList = new SoundList();
			}
			else if(soundList != null && workOnSoundListCopy)
			{
				soundList = Instantiate(soundList);
			}

			soundList.Init();

			float volumeTemp;

			// The backing fields are filled directly rather than through the properties, so
			// startup neither writes the mixer back nor raises the change events.
			masterMixer.GetFloat("masterVolume", out volumeTemp);
			_masterVolume = volumeTemp;

			masterMixer.GetFloat("soundVolume", out volumeTemp);
			_soundVolume = volumeTemp;

			masterMixer.GetFloat("musicVolume", out volumeTemp);
			_musicVolume = volumeTemp;

			DontDestroyOnLoad(gameObject);
		}

		#region PlayMusic
		public void PLayMusic(string musicId, bool skipIfSame = true, bool loop = true)
		{
			musicChannel.PlayMusic(soundList.GetSounds(musicId), skipIfSame, 3f, 1f, loop);
		}
		public void PlayMusic<T>(T musicId, bool skipIfSame = true, bool loop = true) where T : struct, IConvertible
		{
			PLayMusic(SFXUtils.EnumToString(musicId), skipIfSame, loop);
		}
		#endregion

		#region StopMusic
		public void StopMusic(float fade = 0f)
		{
			musicChannel.StopMusic(fade);
		}
		#endregion

		#region PlaySound
		public PlayedSound PlaySound(string soundId, bool loop = false, bool isPausable = false, float startDelayMin = 0f, float startDelayMax = 0f, float loopDelayMin = 0f, float loopDelayMax = 0f, float fadeInTime = 0f)
		{
			return soundChannel.PlaySound(soundList.GetSounds(soundId), loop, isPausable, startDelayMin, startDelayMax, loopDelayMin, loopDelayMax, fadeInTime);
		}
		public PlayedSound PlaySound<T>(T soundId, bool loop = false, bool isPausable = false, float startDelayMin = 0f, float startDelayMax = 0f, float loopDelayMin = 0f, float loopDelayMax = 0f, float fadeInTime = 0f) where T : struct, IConvertible
		{
			return PlaySound(SFXUtils.EnumToString(soundId), loop, isPausable, startDelayMin, startDelayMax, loopDelayMin, loopDelayMax, fadeInTime);
		}
		#endregion

		#region Pause
		/// <summary>
		/// When value is true, Music Channel and Sount Channel will work as paused
		/// </summary>
		/// <param name="value"></param>
		public void Pause(bool value)
		{
			// Only stores the flag and raises onPaused. LateUpdate reads the flag for the pausable
			// clock, and subscribers such as SoundSource decide their own reaction.
			isPaused = value;

			if(onPaused != null)
				onPaused(value);
		}
		#endregion
	}
}
