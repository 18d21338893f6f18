// Stand-in for the Unity engine (UnityEngine.Screen, ScreenOrientation, Resolution, SystemInfo, DeviceType):
// a phone-sized screen whose values tests may set, and device facts taken from this machine.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 320f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool fullScreen { get; set; } = true;

		public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

		public static void SetResolution(int w, int h, bool fullscreen)
		{
			width = w;
			height = h;
			fullScreen = fullscreen;
		}
	}

	public static class SystemInfo
	{
		static string s_DeviceId;

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					s_DeviceId = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return s_DeviceId;
			}
			set { s_DeviceId = value; }
		}

		public static string deviceModel { get; set; } = "PC";
		public static string deviceName { get; set; } = Environment.MachineName;
		public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
		public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;
		public static int systemMemorySize { get; set; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int maxTextureSize { get; set; } = 8192;
		public static int graphicsMemorySize { get; set; } = 1024;
		public static string graphicsDeviceName { get; set; } = "Null Device";
	}
}
