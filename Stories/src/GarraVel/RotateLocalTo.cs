using UnityEngine;
using System;

namespace GarraVel
{
	/// <summary>
	///  Same as RotateTo, except that it uses the
	/// target's localRotation. The original RotateTo always used the transform's rotation,
	/// regardless of the transform's parent.
	/// </summary>
	public class RotateLocalTo : ActionInterval
	{
		// Target rotation in local coordinates
		public Vector3 targetRotation { get; protected set; }

		// Initial rotation of the target
		public Vector3 originalRotation { get; protected set; }
		private Transform targetTransform;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="rotation">Rotation to reach.</param>
		/// <param name="_duration">Action duration.</param>
		protected RotateLocalTo (Vector3 rotation, float _duration)
			: base (_duration)
		{
			// Local Euler angles are relative to the parent's rotation.
			this.targetRotation = rotation;
		}

		// Pooling
		static PooledQueue<RotateLocalTo> _pool = new PooledQueue<RotateLocalTo> ();
		
		/// <summary>
		/// Create instance with poll.
		/// </summary>
		/// <returns>RotateLocalTo instance.</returns>
		/// <param name="rotation">Degrees to rotate in local space.</param>
		/// <param name="_duration">Duration to complete.</param>
		public static RotateLocalTo Get (Vector3 rotation, float _duration)
		{
			RotateLocalTo res;
			
			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (rotation, _duration);
			} else {
				res = new RotateLocalTo (rotation, _duration);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();
			Vector3 zero = Vector3.zero;
			this.originalRotation = zero;
			this.targetRotation = zero;
		}

		public override bool GiveBack ()
		{
			if (base.GiveBack ()) {
				_pool.Enqueue (this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reset the specified action with new settings. Concrete subclasses should provide their own transform-specific Init method.
		/// </summary>
		/// <param name="rotation">New final rotation.</param>
		/// <param name="_duration">New duration.</param>
		protected void Init (Vector3 rotation, float _duration)
		{
			base.Init (_duration);
			this.targetRotation = rotation;
		}

		/// <summary>
		/// Enter the new target.
		/// </summary>
		/// <param name="newTarget">New target.</param>
		public override void OnEnter (GameObject newTarget)
		{
			base.OnEnter (newTarget);

			if (this.target == null) {

				if (Debug.isDebugBuild)
					Debug.LogError ("RotateLocalTo require game object target.");

				targetTransform = null;
			} else {

				targetTransform = this.target.transform;
				// Captured from local angles in their normalised form.
				originalRotation = targetTransform.localEulerAngles;
			}
		}

		/// <summary>
		/// Called once per frame.
		/// </summary>
		/// <param name="timeRate">Time rate.</param>
		public override void Update (float timeRate)
		{
			base.Update (timeRate);
			
			if (targetTransform == null)
				return;

			// Interpolated per component along the shorter arc.
			targetTransform.localEulerAngles = MathUtils.InterpolateAngles (originalRotation, targetRotation, timeRate);
		}
	}
}
