using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Moves a GameObject's local position by some offset amount over time.
	/// </summary>
	public class MoveLocalBy : ActionInterval
	{
		/// <summary>
		/// Offset to add to position.
		/// </summary>
		public Vector3 totalOffset { get; protected set; }

		/// <summary>
		/// Keep start position of target.
		/// </summary>
		public Vector3 originalPosition { get; protected set; }
		private Transform targetTransform;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="offset">Offset.</param>
		/// <param name="_duration">Duration.</param>
		protected MoveLocalBy (Vector3 offset, float _duration)
			: base (_duration)
		{
			// Same pattern as MoveBy but in local space and without per-axis easing.
			this.totalOffset = offset;
		}

		// Pooling
		static PooledQueue<MoveLocalBy> _pool = new PooledQueue<MoveLocalBy> ();

		/// <summary>
		/// Create instance with poll.
		/// </summary>
		/// <returns>MoveLocalBy instance.</returns>
		/// <param name="offset">Offset.</param>
		/// <param name="_duration">Duration.</param>
		public static MoveLocalBy Get (Vector3 offset, float _duration)
		{
			MoveLocalBy res;
			
			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				// Reused instances go through Init so they start from the new offset and duration.
				res.Init (offset, _duration);
			} else {
				res = new MoveLocalBy (offset, _duration);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();
			Vector3 zero = Vector3.zero;
			this.originalPosition = zero;
			this.totalOffset = zero;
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
		/// <param name="offset">Offset.</param>
		/// <param name="_duration">New duration.</param>
		protected void Init (Vector3 offset, float _duration)
		{
			base.Init (_duration);
			totalOffset = offset;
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
					Debug.LogError ("MoveLocalBy require game object target.");

				targetTransform = null;
			} else {

				targetTransform = this.target.transform;
				// Captured in the parent's space, so the offset is applied relative to the parent.
				originalPosition = targetTransform.localPosition;
			}
		}

		/// <summary>
		/// Called once per frame.
		/// </summary>
		/// <param name="timeRate">Time rate.</param>
		public override void Update (float timeRate)
		{
			base.Update (timeRate);
			// This checks target, not targetTransform; OnEnter leaves targetTransform null exactly
			// when target is null.
			if (target == null)
				return;

			// Example: offset (4, 0, 0) at time rate 0.25 gives start + (1, 0, 0).
			Vector3 newTarget = originalPosition + totalOffset * timeRate;
			
			// Skipping equal values avoids reassigning an unchanged local position.
			if (targetTransform.localPosition != newTarget)
				targetTransform.localPosition = newTarget;
		}
	}
}
