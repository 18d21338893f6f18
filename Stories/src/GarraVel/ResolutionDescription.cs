/*
 * Describes one resolution variant: its prefix, target screen height, and minimum texture size and
 * memory. It also provides comparers for sorting variants.
 */
using System;

namespace GarraVel{

	[Serializable]
	public class ResolutionDescription
	{
		public string prefix;
		public int minMaxTextureSize;
		public int minDeviceMemory;
		public int targetScreenHeight;
		public string[] fallbackPrefixes;
		
		public static int CompareByTextureSizeLimitMemoryAndResolution(ResolutionDescription a, ResolutionDescription b)
		{
			// Orders ascending by targetScreenHeight, then minMaxTextureSize, then
			// minDeviceMemory. Heights 720 and 1080 give -1 before the other fields are examined.
			if (a.targetScreenHeight != b.targetScreenHeight)
			{
				return ((a.targetScreenHeight >= b.targetScreenHeight) ? 1 : -1);
			}
			if (a.minMaxTextureSize != b.minMaxTextureSize)
			{
				return ((a.minMaxTextureSize >= b.minMaxTextureSize) ? 1 : -1);
			}
			else if (a.minDeviceMemory != b.minDeviceMemory)
			{
				return ((a.minDeviceMemory >= b.minDeviceMemory) ? 1 : -1);
			}
			else
			{
				return 0;
			}
		}
		
		public static int CompareByTextureSizeLimitMemoryAndResolutionInverted(ResolutionDescription a, ResolutionDescription b)
		{
			// Negating the result reverses the order, giving a descending sort.
			return -CompareByTextureSizeLimitMemoryAndResolution(a ,b);
		}
	}
	
	[Serializable]
	public class ResolutionDescriptionSet
	{
		public GeneralPlatform platform;
		public ResolutionDescription[] descriptions;
	}
}
