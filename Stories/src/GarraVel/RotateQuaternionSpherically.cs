using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Smoothly rotate transform to match specified rotation.
	/// </summary>
	public class RotateQuaternionSpherically : ActionInterval
	{
		/// <summary>
		/// The rotation to reach, in world or local orientation.
		/// </summary>
		public Quaternion targetRotation { get; protected set; }

		/// <summary>
		/// If false matches world orientation otherwise local.
		/// </summary>
		private bool local;

		/// <summary>
		/// Keep original rotation of the target.
		/// </summary>
		public Quaternion originalRotation { get; protected set; }
		private Transform targetTransform;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="_duration">Duration of the action, in seconds.</param>
		/// <param name="rotation">The rotation to reach.</param>
		/// <param name="_local">Specify local orientation if true.</param>
		protected RotateQuaternionSpherically (Quaternion rotation, float _duration, bool _local = false)
			: base (_duration)
		{
			// The rotation is blended with Slerp, so it takes the shortest arc without Euler
			// wrap-around issues.
			this.targetRotation = rotation;
			this.local = _local;
		}

		// Pooling
		static PooledQueue<RotateQuaternionSpherically> _pool = new PooledQueue<RotateQuaternionSpherically> ();
		
		/// <summary>
		/// Create instance with poll.
		/// </summary>
		/// <param name="_duration">Duration of the action, in seconds.</param>
		public static RotateQuaternionSpherically Get (Quaternion rotation, float _duration, bool _local = false)
		{
			RotateQuaternionSpherically res;
			
			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (rotation, _duration, _local);
			} else {
				res = new RotateQuaternionSpherically (rotation, _duration, _local);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();
			Quaternion identity = Quaternion.identity;
			this.originalRotation = identity;
			this.targetRotation = identity;
			// Back to world space by default for the next use.
			this.local = false;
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
		/// Reset the action with new settings. 
		/// </summary>
		/// <param name="_duration">New duration.</param>
		/// <param name="_local">Work with local orientation if true.</param>
		/// <param name="rotation">Rotation to reach.</param>
		protected void Init (Quaternion rotation, float _duration, bool _local = false)
		{
			base.Init (_duration);
			this.targetRotation = rotation;
			this.local = _local;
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
					Debug.LogError ("RotateQuaternionSpherically require game object target.");

				targetTransform = null;
			} else {

				targetTransform = this.target.transform;
				// The start is read in the same space used by Update; changing local between enter
				// and update would mix spaces.
				originalRotation = local ? targetTransform.localRotation : targetTransform.rotation;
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

			if (local) {

				// Slerp clamps the time rate to 0..1, so overshooting values hold at the ends.
				targetTransform.localRotation = Quaternion.Slerp (originalRotation, targetRotation, timeRate);
			} else {

				targetTransform.rotation = Quaternion.Slerp (originalRotation, targetRotation, timeRate);
			}
		}
	}
}
