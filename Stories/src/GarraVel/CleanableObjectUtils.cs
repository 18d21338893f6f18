/*
 * Extension that calls Cleanup on an ICleanable, skipping null targets.
 */
using UnityEngine;
using GarraVel;


namespace GarraVel {
	public static class CleanableObjectUtils {
	
		
		public static void SafeCleanup(this ICleanable target) {
			if (target != null) {
				target.Cleanup();
			}
		}
	}

}
