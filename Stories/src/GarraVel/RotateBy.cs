using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Adds some rotation over time.
	/// </summary>
	public class RotateBy : ActionInterval
	{
		// Euler angle delta offset to add
		public Vector3 totalRotation { get; protected set; }

		// Initial rotation of the target
		public Vector3 originalRotation { get; protected set; }
		private Transform targetTransform;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="rotation">Rotation.</param>
		/// <param name="_duration">Duration to complete.</param>
		protected RotateBy (Vector3 rotation, float _duration)
			: base (_duration)
		{
			this.totalRotation = rotation;
		}

		// Pooling
		static PooledQueue<RotateBy> _pool = new PooledQueue<RotateBy> ();
		
		/// <summary>
		/// Create instance with poll.
		/// </summary>
		/// <returns>RotateBy instance.</returns>
		/// <param name="rotation">Degrees to rotate in world space.</param>
		/// <param name="_duration">Duration to complete.</param>
		public static RotateBy Get (Vector3 rotation, float _duration)
		{
			RotateBy res;
			
			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (rotation, _duration);
			} else {
				res = new RotateBy (rotation, _duration);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();
			Vector3 zero = Vector3.zero;
			this.originalRotation = zero;
			this.totalRotation = zero;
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
		/// <param name="rotation">Vector with euler angles in degrees to add to the original rotation.</param>
		/// <param name="_duration">New duration.</param>
		protected void Init (Vector3 rotation, float _duration)
		{
			base.Init (_duration);
			this.totalRotation = rotation;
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
					Debug.LogError ("RotateBy require game object target.");

				targetTransform = null;
			} else {

				targetTransform = this.target.transform;
				// Read as Euler angles, which the engine returns normalised, so a start angle of
				// -30 degrees reads back as 330.
				originalRotation = targetTransform.eulerAngles;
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

			// Adds the delta directly on Euler angles. Example: from (0, 90, 0) by (0, 180, 0) at
			// 0.5 gives (0, 180, 0).
			targetTransform.eulerAngles = originalRotation + totalRotation * timeRate;
		}
	}
}
