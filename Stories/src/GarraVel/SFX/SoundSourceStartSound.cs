/*
 * On Start, plays the configured sound once or looped through the sibling SoundSource, and skips
 * when there is no SoundSource, the id is empty, or it is NONE.
 */
using UnityEngine;

namespace GarraVel.SFX
{
	public class SoundSourceStartSound : MonoBehaviour
	{
		[SoundIDEnum]
		public string sound;

		public bool loop;

		private void Start()
		{
			var voiceSource = GetComponent<SoundSource>();

			if(voiceSource == null || string.IsNullOrEmpty(sound) || SFXUtils.EnumToString(SoundID.NONE) == sound)
				return;

			if(loop)
				voiceSource.PlayLoopedSound(sound);
			else
				voiceSource.PlaySound(sound);
		}
	}
}
