/*
 * Button that switches one SoundManager volume channel between silent and full and shows the state
 * through an optional sprite and label. A click reads the channel's normalized volume, sets it to
 * 1 when it is 0 and to 0 otherwise, then refreshes the view. Any partial level therefore counts
 * as on, and clicking it turns the channel off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarraVel.SFX
{
	public class SoundToggleButton : MonoBehaviour
	{
		protected Button button;

		public Channel channel;

		public Image imageTarget;

		public Sprite onSprite;
		public Sprite offSprite;

		public Text textTarget;

		public string onText;
		public string offText;

		#region Init
		void Start()
		{
			button = GetComponent<Button>();

			if(button != null)
				button.onClick.AddListener(() =>
				{
					switch(channel)
					{
						// Setting normalized 0 yields volumeMinLevel, since Log(0 * 100 + 1) is 0;
						// setting 1 yields volumeMaxLevel.
						case Channel.MASTER: SoundManager.instance.masterVolumeNormalized = SoundManager.instance.masterVolumeNormalized == 0 ? 1 : 0;
							break;
						case Channel.MUSIC: SoundManager.instance.musicVolumeNormalized = SoundManager.instance.musicVolumeNormalized == 0 ? 1 : 0;
							break;
						case Channel.SOUNDS: SoundManager.instance.soundVolumeNormalized = SoundManager.instance.soundVolumeNormalized == 0 ? 1 : 0;
							break;
					}

					UpdateView();
				});

			UpdateView();
		}
		#endregion

		#region UpdateView
		public void UpdateView()
		{
			bool turnedOn = false;

			switch(channel)
			{
				case Channel.MUSIC:
					turnedOn = SoundManager.instance.musicVolumeNormalized > 0;
					break;
				case Channel.SOUNDS:
					turnedOn = SoundManager.instance.soundVolumeNormalized > 0;
					break;
				case Channel.MASTER:
					turnedOn = SoundManager.instance.masterVolumeNormalized > 0;
					break;
			}

			if(imageTarget != null)
				imageTarget.sprite = turnedOn ? onSprite : offSprite;

			if(textTarget != null)
				textTarget.text = turnedOn ? onText : offText;
		}

		/// <summary>
		/// Takes a float only so its signature matches the volume-changed events; the value itself
		/// is ignored.
		/// </summary>
		public void UpdateViewHandler(float value)
		{
			UpdateView();
		}
		#endregion

		#region Clean
		void OnDestroy()
		{
			if(SoundManager.exists)
			{
				SoundManager.instance.onMusicVolumeChanged -= UpdateViewHandler;
				SoundManager.instance.onSoundVolumeChanged -= UpdateViewHandler;
				SoundManager.instance.onMusicVolumeChanged -= UpdateViewHandler;
			}
		}
		#endregion

		public enum Channel
		{
			MASTER,
			MUSIC,
			SOUNDS
		}
	}
}
