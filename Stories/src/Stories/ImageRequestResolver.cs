/*
 * Builds an aspect-specific image URL by inserting a suffix before the file extension. Each helper
 * turns the canvas pixel rect into a width/height ratio and picks a suffix using the 0.5 and 0.65
 * thresholds. It then splits the URL on dots, rejoins everything but the last segment, and appends
 * the suffix, a dot and that last segment. IsWideDevice applies the same ratio as a yes/no test.
 */
using System;
using UnityEngine;

namespace Stories
{
    public static class ScreenAspectBannerHelper
    {
        static float NARROW_DEVICE_TRESHOLD = 0.5F;
        static float WIDE_DEVICE_THRESHOLD = 0.65F;

        public static string ProcessURLForAspect(Canvas canvas, string url)
        {
            Rect screenRect = canvas.pixelRect;
            int width = Mathf.RoundToInt(screenRect.width);
            int height = Mathf.RoundToInt(screenRect.height);

            // Example: a 1080x1920 canvas gives 0.5625, which falls in the standard band. A zero
            // height yields infinity, which counts as wide, or NaN for a 0x0 rect, which fails
            // every test and ends up narrow.
            float aspectRatio = Convert.ToSingle(width) / Convert.ToSingle(height);

            string finalURL = "_";

            // A ratio of exactly 0.65 fails both this test and the next strict test, so it gets
            // the narrow suffix.
            if (aspectRatio > WIDE_DEVICE_THRESHOLD)
            {
                finalURL += "wide";
            }
            else if (aspectRatio < WIDE_DEVICE_THRESHOLD && aspectRatio > NARROW_DEVICE_TRESHOLD)
            {
                finalURL += "standard";
            }
            else
            {
                finalURL += "narrow";
            }

            string pathWithoutFormat = string.Empty;
            // Example: "img/cover.v2.png" splits into img/cover, v2 and png, and becomes
            // "img/cover.v2_standard.png". With no dot at all, the whole url is taken as the
            // format, and the result is the suffix, a dot and the url.
            string[] urlSplit = url.Split('.');
            string format = urlSplit[urlSplit.Length - 1];
            
            for(int i = 0; i < urlSplit.Length - 1; i++)
            {
                pathWithoutFormat += urlSplit[i];

                if(i == urlSplit.Length - 2)
                {
                    pathWithoutFormat += string.Empty;
                }
                else
                {
                    pathWithoutFormat += ".";
                }
            }

            pathWithoutFormat += finalURL + "." + format;

            return pathWithoutFormat;
        }
    }

    public static class ScreenAspectCoverHelper
    {
        static float NARROW_DEVICE_TRESHOLD = 0.5F;
        static float WIDE_DEVICE_THRESHOLD = 0.65F;

        public static string ProcessURLForAspect(Canvas canvas, string url)
        {
            Rect screenRect = canvas.pixelRect;
            int width = Mathf.RoundToInt(screenRect.width);
            int height = Mathf.RoundToInt(screenRect.height);

            float aspectRatio = Convert.ToSingle(width) / Convert.ToSingle(height);

            string finalURL = "_";

            // Wide and standard ratios map to the same resolution string; only the narrow band
            // gets a different one.
            if (aspectRatio > WIDE_DEVICE_THRESHOLD)
            {
                finalURL += "2048x1688";
            }
            else if (aspectRatio < WIDE_DEVICE_THRESHOLD && aspectRatio > NARROW_DEVICE_TRESHOLD)
            {
                finalURL += "2048x1688";
            }
            else
            {
                finalURL += "1080x1370";
            }

            string pathWithoutFormat = string.Empty;
            string[] urlSplit = url.Split('.');
            string format = urlSplit[urlSplit.Length - 1];

            for (int i = 0; i < urlSplit.Length - 1; i++)
            {
                pathWithoutFormat += urlSplit[i];

                if (i == urlSplit.Length - 2)
                {
                    pathWithoutFormat += string.Empty;
                }
                else
                {
                    pathWithoutFormat += ".";
                }
            }

            pathWithoutFormat += finalURL + "." + format;

            return pathWithoutFormat;
        }

        public static bool IsWideDevice(Canvas canvas)
        {
            Rect screenRect = canvas.pixelRect;
            int width = Mathf.RoundToInt(screenRect.width);
            int height = Mathf.RoundToInt(screenRect.height);
            float aspectRatio = Convert.ToSingle(width) / Convert.ToSingle(height);
            // True only for ratios at or below 0.5, which is the band the URL methods treat as
            // narrow.
            return aspectRatio <= NARROW_DEVICE_TRESHOLD;
        }
    } 
}
