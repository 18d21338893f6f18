// Stand-in for the Unity engine (UnityEngine.Audio: AudioMixer, AudioMixerGroup): the mixer keeps
// the parameter values set on it; no sound is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}

		/// <summary>False (and 0) for a parameter never set.</summary>
		public bool GetFloat(string name, out float value)
		{
			return parameters.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; set; }
	}
}
