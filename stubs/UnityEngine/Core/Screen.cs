// Stand-in for the Unity engine (UnityEngine.Screen, ScreenOrientation, Resolution, SystemInfo, DeviceType):
// a phone-sized screen (the size is a fact of the device, settable; default 1080x1920) and device facts taken from this machine.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Screen.width and height have setters here, unlike Unity, where they are read-only.
	/// currentResolution is built from them with a fixed 60 Hz, and deviceUniqueIdentifier is the
	/// lowercase hex SHA-1 of machine name and user name.
	/// </summary>
	public enum ScreenOrientation
	{
		Portrait = 1,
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
		Desktop = 3
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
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
		}

		public static string deviceModel { get; } = "PC";
		public static string deviceName { get; } = Environment.MachineName;
		public static DeviceType deviceType { get; } = DeviceType.Desktop;
		public static string operatingSystem { get; } = RuntimeInformation.OSDescription;
		public static int systemMemorySize { get; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static int maxTextureSize { get; } = 8192;
	}
}
