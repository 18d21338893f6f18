/*
 * Tweens the world rotation between two Euler angle triples; the capture methods read the current
 * rotation into the start, the end or a preview backup.
 */
using UnityEngine;

namespace Stories
{
	public class TweenRotation : TweenBase
	{
		public Vector3 startRotation;
		public Vector3 endRotation;
		protected Vector3 cachedValue;
		
		public override void CacheCurrentAsFinishValue()
		{
			endRotation = transform.rotation.eulerAngles;
		}
		
		public override void CacheCurrentAsStartValue()
		{
			startRotation = transform.rotation.eulerAngles;
		}
		
		public override void CacheForPreview()
		{
			cachedValue = transform.eulerAngles;
		}
		
		public override void RestoreAfterPreview()
		{
			transform.eulerAngles = cachedValue;
		}
		
		protected override void UpdateValue(float percent)
		{
			// Each angle is interpolated as a plain number, so going from 350 to 10 at 0.5 gives
			// 180 and turns the long way round.
			transform.eulerAngles = Lerp(startRotation, endRotation, percent);
		}
	}
}
