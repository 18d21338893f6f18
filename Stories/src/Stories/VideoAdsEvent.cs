/*
 * Reports video ad availability, an ad opening and whether it finished successfully, with an
 * optional integer reward.
 */
using GarraVel;

namespace Stories
{
    public class VideoAdsEvent : Event
    {
        public const string ADS_AVAILABLE = "ADS_AVAILABLE";
        public const string ADS_NOT_AVAILABLE = "ADS_NOT_AVAILABLE";
        public const string AD_OPENED = "AD_OPENED";
        public const string AD_FINISHED_SUCCESS = "AD_FINISHED_SUCCESS";
        public const string AD_FINISHED_FAIL = "AD_FINISHED_FAIL";
        /// <summary>
        /// Stays 0 unless the reward overload is used.
        /// </summary>
        public int reward;

        public VideoAdsEvent(string name, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
        }

        /// <summary>
        /// Use this overload when the finished ad grants a reward.
        /// </summary>
        public VideoAdsEvent(string name, int reward, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.reward = reward;
        }
    }
}
