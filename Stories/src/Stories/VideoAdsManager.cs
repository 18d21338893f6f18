using GarraVel;
using SpilGames.Unity.Base.SDK;
using UnityEngine;

namespace Stories
{
    /// <summary>
    /// Rewarded videos through the publisher SDK. After ShowAds the result is sent on the event bus
    /// as AD_FINISHED_SUCCESS or AD_FINISHED_FAIL.
    /// </summary>
    public class VideoAdsManager
    {
        private IEventDispatcher eventDispatcher;

        /// <summary>
        /// True while a started video has not reported its result yet.
        /// </summary>
        private bool adPending;

        /// <summary>
        /// True once the SDK reports a rewarded video ready to play.
        /// </summary>
        public bool AdsAvaialble { get; private set; }

        public VideoAdsManager(GameComponents gameComponents)
        {
            eventDispatcher = gameComponents.TryGet<IEventDispatcher>();

            SpilGames.Unity.Spil.Instance.OnAdAvailable += OnAdAvailable;
            SpilGames.Unity.Spil.Instance.OnAdNotAvailable += OnAdNotAvailable;
            SpilGames.Unity.Spil.Instance.OnAdFinished += OnAdFinished;
        }

        public void RequestRewardVideos()
        {
            SpilGames.Unity.Spil.Instance.RequestRewardVideo();
        }

        /// <summary>
        /// Plays a rewarded video for the given placement and reward type.
        /// </summary>
        public void ShowAds(string placementName, string rewardType)
        {
            adPending = true;
            AdsAvaialble = false;
            SpilGames.Unity.Spil.Instance.PlayVideo(placementName, rewardType);
        }

        private void OnAdAvailable(enumAdType adType)
        {
            if (adType == enumAdType.RewardVideo)
            {
                AdsAvaialble = true;
            }
        }

        /// <summary>
        /// A video asked for but not available ends the pending show as failed.
        /// </summary>
        private void OnAdNotAvailable(enumAdType adType)
        {
            if (adType != enumAdType.RewardVideo)
            {
                return;
            }

            AdsAvaialble = false;
            if (adPending)
            {
                FinishAd(false);
            }
        }

        /// <summary>
        /// Only a video watched to the end ("close") counts as success; a dismissed one fails.
        /// </summary>
        private void OnAdFinished(SpilAdFinishedResponse response)
        {
            if (!adPending)
            {
                return;
            }

            FinishAd(response != null && response.reason == "close");
        }

        private void FinishAd(bool success)
        {
            adPending = false;
            Debug.Log("VIDEO AD FINISHED, success: " + success);

            eventDispatcher.Dispatch(new VideoAdsEvent(success ? VideoAdsEvent.AD_FINISHED_SUCCESS : VideoAdsEvent.AD_FINISHED_FAIL));

            // Asks for the next video so it is ready for the next reward.
            RequestRewardVideos();
        }
    }
}
