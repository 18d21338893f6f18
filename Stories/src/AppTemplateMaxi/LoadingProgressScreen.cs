/*
 * Drives the loading screen: progress text and slider, download size, a random background, a
 * rotating localized tip and a one-time tutorial panel. Awake makes this instance the registered
 * LoadingProgressScreen, resets the display and starts an endless wait-and-call sequence that
 * swaps the tip at the configured interval. OnDestroy aborts that sequence and unregisters the
 * screen. PrepareLoading resets the remembered progress so the next SetProgress calls are shown
 * again from zero. The tutorial flag is read from and written to the data held by
 * GameStateDataSynchronizer.
 */
using GarraVel;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Stories;
using BranoVex.Unity;
using System;

namespace AppTemplateMaxi
{

	public class LoadingProgressScreen : MonoBehaviour
	{
        public ComponentsProvider	componentProvider;

		public Stories.UISimpleDialogBox tutorialDialogBox;
		public Image				loadingImage;			/// Image Component of the icon.
		public Sprite[]				genericLoadingSprites;	/// Generic loading icons
		public Text					loadingText;			/// Text Component of the progress percentage. i.e 50%
		public Text					downloadingText;
        public Text                 tipText;                            // Text Component of the tip text
		public Slider				loadingSlider;			/// Loading progress from 0-1
        public int                  amountOfTips;

		protected const string		LOADING_PARAM_VALUE = "VALUE";

		protected const string		LOADING_PARAM_DOWNLOAD_VALUE = "DOWNLOAD_VALUE";

        protected const string		LOADING_TIP = "LOADING_TIP";

		/// <summary>
		/// This holds the last progress value shown. Starting below zero lets a first call with 0
		/// update the display.
		/// </summary>
		private float				previousProgress = -1f;

		private ActionInterval      randomizeTipSequence;

		protected GameStateDataSynchronizer dataSynchronizer;

		private void Awake()
		{
			if (componentProvider == null)
				throw new ArgumentNullException("componentProvider");

			// Any screen registered earlier is removed first, so this newest instance is the one
			// that other code gets.
			var existing = componentProvider.components.TryGet<LoadingProgressScreen>();
			if (existing != null)
			{
				componentProvider.components.Unregister(existing);
			}
			//Register as this class
			componentProvider.components.Register(this, typeof(LoadingProgressScreen));
			SetProgress(0, 0, 0);

            GameConfig gameConfig = componentProvider.components.Get<GameConfig>();
			dataSynchronizer = componentProvider.components.TryGet<GameStateDataSynchronizer>();

			// The sequence repeats int.MaxValue times, so in practice the tip keeps changing until
			// OnDestroy aborts it.
			randomizeTipSequence = Repeat.Get (
				Sequence.Get (
					Wait.Get (gameConfig.LOADING_TIP_CHANGE_TIME),
					Call.Get (RandomizeTip)),
				int.MaxValue);

			randomizeTipSequence.Start (gameObject);
        }

		public void CheckForTutorialPanel()
		{
			dataSynchronizer = componentProvider.components.TryGet<GameStateDataSynchronizer>();
			// The panel appears only while firstLoadingTutorial is still false; ShowTutorialPanel
			// sets it to true, so the panel is shown once.
			bool showDescription = !dataSynchronizer.data.tutorialData.firstLoadingTutorial;
			if(showDescription)
			{
				tipText.gameObject.SetActive(false);
				ShowTutorialPanel();
			}
		}

		public void PrepareLoading(Action callback)
		{
			previousProgress = -1;
			this.SetProgress(0);
			this.SetLoadingBackground();
            this.RandomizeTip();
			
			if (callback != null) {
				callback ();
			}
		}

		private void ShowTutorialPanel()
		{
			tutorialDialogBox.SetText(Zallezo.GetString(LocalizationKeys.LOADING_TUTORIAL_PANEL.ToString(), LocalizationKeys.LOADING_TUTORIAL_PANEL.ToString()));
			tutorialDialogBox.SetCharactersPerSecond(2147483647);

			Delayed.Call (2f, () =>
			{
				// The box may be destroyed during the 2f delay, so the callback checks it first.
				// The flag is saved only when the panel is actually shown.
				if(tutorialDialogBox != null)
				{
					tutorialDialogBox.Show(true);
					dataSynchronizer.data.tutorialData.firstLoadingTutorial = true;
					dataSynchronizer.SetDirty();
				}
			});
		}

		/// Sets the progress of the loading scene to represent the percentage and Sets the progress slider.
		public void SetProgress(float progress, long bytesDownloaded = 0, long totalBytes = 0)
		{
			// Values that are not above the last one shown are ignored, so the progress on screen
			// never goes backwards.
			if (progress > previousProgress)
			{
				previousProgress = progress;
				
				// Download mode is used only while a download is under way; once bytesDownloaded
				// equals totalBytes, the plain percentage is shown. For example, 5242880 of
				// 10485760 bytes at progress 0.5 shows "5.00 MB/10.00 MB" and passes 50 to the
				// download line.
				if (bytesDownloaded > 0 && totalBytes > 0 && bytesDownloaded != totalBytes)
				{
					float mbDownloaded = ((float)bytesDownloaded / 1024 / 1024);
					float mbTotalSize =  ((float)totalBytes / 1024 / 1024);

					downloadingText.gameObject.SetActive(true);
					downloadingText.text = Zallezo.GetString(
						LocalizationKeys.LOADING_DOWNLOAD.ToString(), LocalizationKeys.LOADING_DOWNLOAD.ToString(), Mathf.FloorToInt(progress * 100).ToString());
					
					loadingText.text = mbDownloaded.ToString ("0.00") + " MB/" + mbTotalSize.ToString ("0.00") + " MB";
				}
				else
				{
					downloadingText.gameObject.SetActive(false);
					loadingText.text = Zallezo.GetString(
						LocalizationKeys.LOADING_PROGRESS.ToString(), LocalizationKeys.LOADING_PROGRESS.ToString(), Mathf.FloorToInt(progress * 100).ToString());
				}
				// For example, a progress of 0.05 sets the slider to 0.1, while 0.6 stays 0.6.
				if (loadingSlider != null)
				{
				   //The slider already starts from 0, we should set a minimum hardcoded value so the user doesn't get bored waiting on the loadingscreen.
					loadingSlider.value = Mathf.Clamp(progress, 0.1f, 1f);
				}
			}
		}

		/// Sets a specific loading background.
		public void SetLoadingBackground(Sprite background)
		{
			this.loadingImage.sprite = background;
		}

		/// Sets a random background from the collection of backgrounds.
		public void SetLoadingBackground()
		{
			if (this.genericLoadingSprites != null && this.genericLoadingSprites.Length > 0)
			{
				int randomIndex = UnityEngine.Random.Range(0, this.genericLoadingSprites.Length);
				var loadingIcon = this.genericLoadingSprites[randomIndex];
				this.loadingImage.sprite = loadingIcon;
			}
        }

        public void RandomizeTip()
        {
            // Range with integers excludes the upper bound, so amountOfTips 5 picks 0 to 4 and
            // builds keys such as LOADING_TIP3. The current text is passed as the second argument.
            int randomSprite = UnityEngine.Random.Range(0, this.amountOfTips);
            this.tipText.text = Zallezo.GetString(LOADING_TIP + randomSprite.ToString(), this.tipText.text);
        }

		private void OnDestroy()
		{
            if (this.randomizeTipSequence != null)
            {
                this.randomizeTipSequence.Abort(this.randomizeTipSequence.token);
            }

			if (componentProvider != null)
				componentProvider.components.Unregister(this);
		}
	}

}
