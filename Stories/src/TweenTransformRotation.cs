/*
 * Tweens the world rotation between two sets of Euler angles, which Init converts to quaternions
 * before playback.
 */
using UnityEngine;

public class TweenTransformRotation : TweenBase
{
	public Vector3 startRotation;
	
	public Vector3 endRotation;
	
	protected Quaternion cached;
	
	protected Quaternion startRotationQuaternion;
	
	protected Quaternion endRotationQuaternion;
	
	
	protected override void Init()
	{
		base.Init();
		this.startRotationQuaternion = Quaternion.Euler(this.startRotation);
		this.endRotationQuaternion = Quaternion.Euler(this.endRotation);
	}
	

	/// <summary>
	/// These actions do not call Init, so a newly cached angle reaches the quaternions only on the
	/// next Init.
	/// </summary>
	[ContextMenu("Cache Current Value as FINISH Value")]
	public override void CacheCurrentAsFinishValue()
	{
		this.endRotation = this.transform.rotation.eulerAngles;
	}
	
	
	[ContextMenu("Cache Current Value as START Value")]
	public override void CacheCurrentAsStartValue()
	{
		this.startRotation = this.transform.rotation.eulerAngles;
	}
	
	[ContextMenu("Cache Value for preview")]
	public override void CacheForPreview()
	{
		this.cached = this.transform.rotation;
	}
	
	[ContextMenu("Restore value after preview")]
	public override void RestoreAfterPreview()
	{
		this.transform.rotation = this.cached;
	}
	
	protected override void UpdateValue(float percent)
	{
		// Quaternion.Lerp takes the shorter arc, so start (0,0,0) and end (0,270,0) turn 90
		// degrees the other way rather than 270.
		this.transform.rotation = Quaternion.Lerp(this.startRotationQuaternion, this.endRotationQuaternion, percent);
	}
}
