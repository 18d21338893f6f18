using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Smoothly matches target rotation, using euler angles.
	/// </summary>
	public class RotateTo : ActionInterval
	{
		// Rotation to reach in world coordinates
		public Vector3 targetRotation { get; protected set; }

		// Initial target rotation
		public Vector3 originalRotation { get; protected set; }
		private Transform targetTransform;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="rotation">Orientation to achieve in world coordinates.</param>
		/// <param name="_duration">Duration of the action, in seconds.</param>
		protected RotateTo (Vector3 rotation, float _duration)
			: base (_duration)
		{
			// World Euler angles; the start is read back normalised, and the blend takes the shorter
			// way round.
			this.targetRotation = rotation;
		}

		// Pooling
		static PooledQueue<RotateTo> _pool = new PooledQueue<RotateTo> ();
		
		/// <summary>
		/// Create instance with poll.
		/// </summary>
		/// <returns>New RotateTo instance.</returns>
		/// <param name="rotation">Rotation to achieve in world coordinates.</param>
		/// <param name="_duration">Duration of the action, in seconds.</param>
		public static RotateTo Get (Vector3 rotation, float _duration)
		{
			RotateTo res;
			
			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (rotation, _duration);
			} else {
				res = new RotateTo (rotation, _duration);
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
		/// <param name="rotation">New orientation in world coordinates.</param>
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
					Debug.LogError ("RotateTo require game object target.");

				targetTransform = null;
			} else {

				targetTransform = this.target.transform;
				// Euler angles read from the engine fall in 0..360.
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

			// Interpolated per component along the shorter arc.
			targetTransform.eulerAngles = MathUtils.InterpolateAngles (originalRotation, targetRotation, timeRate);
		}
	}
}
