// Stand-in for the Unity engine (AudioSource, AudioClip, AudioListener and audio enums): no sound
// is made. A source keeps its settings and its play state; a clip that does not loop stops by
// itself once its length has passed on the engine clock (Time.realtimeSinceStartup), pauses held.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Custom = 2
	}

	public enum AudioSourceCurveType
	{
		CustomRolloff = 0
	}

	public sealed class AudioClip : Object
	{
		private AudioClip() { }

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (channels <= 0) throw new ArgumentException("Number of channels must be greater than zero.", "channels");
			if (frequency <= 0) throw new ArgumentException("Frequency must be greater than zero.", "frequency");
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			return clip;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		private float m_Volume = 1f;
		/// <summary>
		/// Pitch stays 1 because this stub has no pitch property, unlike Unity's AudioSource, where
		/// it can be set; so the Abs(m_Pitch) scaling of play time never changes anything here.
		/// </summary>
		private float m_Pitch = 1f;
		private float m_MaxDistance = 500f;
		private float m_MinDistance = 1f;
		private bool m_PlayOnAwake = true;
		private readonly Dictionary<AudioSourceCurveType, AnimationCurve> m_Curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();

		private bool m_Started;     // Play was called and Stop was not
		private bool m_Paused;
		private float m_StartClock; // engine clock when playback position 0 was
		private float m_PausedAt;   // playback seconds when paused

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float spatialBlend { get; set; }
		public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
		public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }
		public AudioRolloffMode rolloffMode { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		private static float Clock { get { return Time.realtimeSinceStartup; } }

		public bool isPlaying
		{
			get
			{
				if (!m_Started || m_Paused || clip == null) return false;
				if (loop) return true;
				if ((Clock - m_StartClock) * Math.Abs(m_Pitch) < clip.length) return true;
				m_Started = false;
				return false;
			}
		}

		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			if (clip == null) return;
			m_Started = true;
			m_Paused = false;
			m_StartClock = Clock;
		}

		public void Stop() { m_Started = false; m_Paused = false; }

		public void Pause()
		{
			if (!m_Started || m_Paused) return;
			m_PausedAt = (Clock - m_StartClock) * Math.Abs(m_Pitch);
			m_Paused = true;
		}

		public void UnPause()
		{
			if (!m_Paused) return;
			m_Paused = false;
			m_StartClock = Clock - (m_Pitch != 0f ? m_PausedAt / Math.Abs(m_Pitch) : 0f);
		}

		public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { m_Curves[type] = curve; }
	}

	public sealed class AudioListener : Behaviour
	{
	}
}
