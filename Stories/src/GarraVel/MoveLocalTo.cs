using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Animate transform position.
	/// </summary>
	public class MoveLocalTo : ActionInterval
	{
		/// <summary>
		/// Final position in local coordinates.
		/// </summary>
		public Vector3 targetPosition;

		/// <summary>
		/// The target is managed by NGUI.
		/// </summary>
		private bool ngui;

		/// <summary>
		/// Keep start position in local space.
		/// </summary>
		public Vector3 originalPosition { get; protected set; }
		private Transform targetTransform;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="pos">Position to move to.</param>
		/// <param name="_duration">Duration of the action, in seconds.</param>
		protected MoveLocalTo (Vector3 pos, float _duration, bool _ngui = false)
			: base (_duration)
		{
			// The destination is a public field, so callers may change it while the action runs.
			this.targetPosition = pos;
			this.ngui = _ngui;
		}

		static PooledQueue<MoveLocalTo> _pool = new PooledQueue<MoveLocalTo> ();

		/// <summary>
		/// Create instance with poll.
		/// </summary>
		/// <returns>New MoveLocalTo instance.</returns>
		/// <param name="pos">Position to move to.</param>
		/// <param name="_duration">Duration of the action, in seconds.</param>
		public static MoveLocalTo Get (Vector3 pos, float _duration, bool _ngui = false)
		{
			MoveLocalTo res;

			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (pos, _duration, _ngui);
			} else {
				res = new MoveLocalTo (pos, _duration, _ngui);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();
			// Both positions reset together so a pooled instance keeps no state from its last
			// target.
			this.targetPosition = this.originalPosition = Vector3.zero;
			this.ngui = false;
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
		/// <param name="pos">Position to move to.</param>
		/// <param name="_duration">Duration of action, in seconds.</param>
		/// <param name="_ngui">Do recalculate ngui widgets if true.</param>
		protected void Init (Vector3 pos, float _duration, bool _ngui = false)
		{
			base.Init (_duration);
			this.targetPosition = pos;
			this.ngui = _ngui;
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
					Debug.LogError ("MoveLocalTo action require game object target.");

				targetTransform = null;
			} else {
				
				targetTransform = this.target.transform;
				// The start is read on enter in the parent's space; later changes to the parent
				// alter the world path.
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
			if (targetTransform == null)
				return;

			// The blend curve comes from MathUtils.Interpolate, which this class only forwards
			// time to.
			Vector3 targetPosition = MathUtils.Interpolate (originalPosition, this.targetPosition, timeRate);

			if (targetTransform.localPosition != targetPosition)
				targetTransform.localPosition = targetPosition;

			// Runs every update while active, even when the position did not change.
			if (ngui)
				ActionInterval.MarkAsChangedRecursive (target);
		}
	}
}
