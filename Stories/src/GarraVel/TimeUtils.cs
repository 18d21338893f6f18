using System;
using UnityEngine;

namespace GarraVel
{
    public static class TimeUtils
    {
        public enum Format
        {
            /// <summary> Hours, then two-digit minutes and seconds: 3725 gives "1:02:05". </summary>
            H_M_S,
        }

        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static DateTime currentFrameTime;
        private static int currentFrame = -1;

        /// <summary>
        /// UTC time read once per frame, so every caller in a frame sees the same time.
        /// </summary>
        public static DateTime CurrentFrameTime
        {
            get
            {
                int frame = Time.frameCount;
                if (frame != currentFrame)
                {
                    currentFrame = frame;
                    currentFrameTime = DateTime.UtcNow;
                }
                return currentFrameTime;
            }
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static double DateTimeToTimestampInMiliseconds(DateTime utc)
        {
            return (utc - epoch).TotalMilliseconds;
        }

        /// <summary>
        /// Negative values count as 0.
        /// </summary>
        public static string SecondsToTime(long seconds, string separator, Format format)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            long s = seconds % 60;
            return (seconds / 3600) + separator + (seconds / 60 % 60).ToString("00") + separator + s.ToString("00");
        }
    }
}
