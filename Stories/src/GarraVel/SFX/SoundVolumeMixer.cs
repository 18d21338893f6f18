/*
 * Asset that lists per-clip volumes. GetVolume serves them from a dictionary built on first use,
 * and returns 0.5 for null or for a clip without an entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel.SFX
{

	[Serializable]
	public class SoundVolumeData
	{
		public AudioClip clip;
		public float volume;
	}

	[CreateAssetMenu(fileName = "SoundVolumeMixer", menuName = "Sounds/Sound Volume Mixer", order = 1)]
	public class SoundVolumeMixer : ScriptableObject
	{
		[NonSerialized]
		protected bool inited;

		[SerializeField]
		public List<SoundVolumeData> mixerData = new List<SoundVolumeData>();

		protected Dictionary<AudioClip, float> volumeList = new Dictionary<AudioClip, float>();

		protected void Init()
		{
			if(inited)
				return;

			foreach(var data in mixerData)
			{
				// SetElement overwrites an existing key, so for a clip listed twice the later
				// entry wins.
				volumeList.SetElement(data.clip, data.volume);
			}

			inited = true;
		}

		/// <summary>
		/// Call this after changing mixerData, since the dictionary is otherwise built only once.
		/// </summary>
		public void ReInit()
		{
			inited = false;
			volumeList.Clear();

			Init();
		}

		public float GetVolume(AudioClip clip)
		{
			if(!inited)
				Init();

			if(clip == null)
				return .5f;

			if(volumeList.ContainsKey(clip))
				return volumeList[clip];

			return .5f;
		}
	}
}
