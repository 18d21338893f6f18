using System;
using UnityEngine;

namespace GarraVel
{
	public class ResolutionDetector : MonoBehaviour {

		public static string resolutionPrefix { get; private set; }
		public static string resolutionPrefixWithSeparator { get; private set; }
		public static string[] fallbackPrefixes { get; private set; }
		public static string[] fallbackPrefixesWithSeparator
		{
			get { 
				if (_fallbackPrefixesWithSeparator == null)
				{
					// Built lazily from fallbackPrefixes, so it is valid only after Awake has run;
					// before that the Length access throws.
					var size = fallbackPrefixes.Length;
					_fallbackPrefixesWithSeparator = new string[size];
					for (int i = 0; i < size; i ++)
					{
						_fallbackPrefixesWithSeparator[i] = SEPARATOR + fallbackPrefixes[i];
					}
				}
				return _fallbackPrefixesWithSeparator;
			}
			private set {
				_fallbackPrefixesWithSeparator = value;
			}
		}
		
		private static string[] _fallbackPrefixesWithSeparator;
		
		private const string SEPARATOR = "-";
		
		/// <summary>
		/// editorForcePrefix is not read in Awake.
		/// </summary>
		public string editorForcePrefix;
		public MatchStrategy matchStrategy;
		public ResolutionDescriptionSet[] setList;
		
		void Awake()
		{
			// Determine platform.
			var platform = GeneralPlatformUtils.GetActivePlatform();
			
			
			// Select the right set.
			ResolutionDescriptionSet set = null;
			// A null setList throws here.
			foreach (var s in setList) {
				if (s.platform == platform) {
					set = s;
					break;
				}
			}
			if (set == null)
			{
				Debug.LogError("Missing resolution set for current platform '"+ platform + "'.");
				this.enabled = false;
				return;
			}
			else if (set.descriptions == null || set.descriptions.Length <= 0)
			{
				Debug.LogError("Missing resolution descriptions for currrent platform.");
				this.enabled = false;
				return;
			}
			
			// Determine settings used by the detector:
			
			/// Texture size limitations.
			var textureSizeLimit = SystemInfo.maxTextureSize;
			
			/// Minimum device memory.
			var deviceMemory = SystemInfo.systemMemorySize;
			
			/// Screen size. Prefer smaller dimension.
			float screenMinFloat = (Screen.width >= Screen.height) ? Screen.height : Screen.width;
			
			// Identify the one that suits the player's device capabilities the most.
			
			// First, sort the descriptions by target resolution, texture size limitation and minimum memory.
			var descriptions = set.descriptions;
			// Sorts the serialized array in place, so later readers see it reordered.
			System.Array.Sort(descriptions, ResolutionDescription.CompareByTextureSizeLimitMemoryAndResolution);
			
			// pick first as fallback
			var bestDescription = set.descriptions[0];
					
			// Then pick the one with preferred resolution.
			for (int i = 0, size = set.descriptions.Length; i < size; ++i) 
			{
				var currDescription = set.descriptions[i];
				var replace = false;
				
				// Make sure device capabilities support this option.
				if (textureSizeLimit >= currDescription.minMaxTextureSize 
					&& deviceMemory >= currDescription.minDeviceMemory)
				{
					// Positive distance means the description exceeds the screen; for example
					// target 1080 on a 720 screen gives 360.
					var bestDistance = bestDescription.targetScreenHeight - screenMinFloat;
					var currDistance = currDescription.targetScreenHeight - screenMinFloat;
					var bestDistanceAbs = Mathf.Abs(bestDistance);
					var currDistanceAbs = Mathf.Abs(currDistance);
						
					if (matchStrategy == MatchStrategy.PreferClosest)
					{
						// when current has smaller distance - always replace
						replace = (bestDistanceAbs > currDistanceAbs);
					}
					// when both resolutions are bigger or smaller than the device resolution
					else if ((bestDistance >= 0 && currDistance >= 0) || (bestDistance < 0 && currDistance < 0))
					{
						replace = (bestDistanceAbs > currDistanceAbs);	
					}
					
					// When target distances are positive (we prefer this one)
					else
					{
						// Opposite sides: a target at or above screen size replaces one below it,
						// even if farther away.
						replace = (currDistance >= 0); 	
					}
					
					if (replace)
					{
						bestDescription = currDescription;
					}
				}
			}
			
			resolutionPrefix = bestDescription.prefix;
			resolutionPrefixWithSeparator = SEPARATOR + bestDescription.prefix;
			fallbackPrefixes = bestDescription.fallbackPrefixes;
			// Without fallbacks, the chosen prefix itself becomes the only fallback.
			if (fallbackPrefixes == null)
			{
				fallbackPrefixes = new string[1];
				fallbackPrefixes[0] = bestDescription.prefix;
			}
			
			// Detection runs once; results live in the static properties.
			this.enabled = false;
		}
	}
}
