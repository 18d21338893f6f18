using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Animate transform position.
	/// </summary>
	public class MoveTo : ActionInterval
	{
		/// <summary>
		/// Final position in world space.
		/// </summary>
		public Vector3 targetPosition { get; protected set; }

		/// <summary>
		/// The target is managed by NGUI.
		/// </summary>
		private bool ngui;

		/// <summary>
		/// Keep start position in world space.
		/// </summary>
		public Vector3 originalPosition { get; protected set; }
		private Transform targetTransform;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="position">Position to move to.</param>
		/// <param name="_duration">Duration of the action, in seconds.</param>
		protected MoveTo (Vector3 position, float _duration, bool _ngui = false)
			: base (_duration)
		{
			// Fixed in world space; use SetTargetPosition to follow a transform's position as it
			// is now.
			this.targetPosition = position;
			this.ngui = _ngui;
		}

		static PooledQueue<MoveTo> _pool = new PooledQueue<MoveTo> ();

		/// <summary>
		/// Create instance with poll.
		/// </summary>
		/// <returns>New MoveTo instance.</returns>
		/// <param name="position">Position to move to.</param>
		/// <param name="_duration">Duration of the action, in seconds.</param>
		public static MoveTo Get (Vector3 position, float _duration, bool _ngui = false)
		{
			MoveTo res;
			
			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (position, _duration, _ngui);
			} else {
				res = new MoveTo (position, _duration, _ngui);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();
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
		/// <param name="position">New final position.</param>
		/// <param name="_duration">New duration.</param>
		/// <param name="_ngui">Do recalculate ngui widgets if true.</param>
		protected void Init (Vector3 position, float _duration, bool _ngui = false)
		{
			base.Init (_duration);
			this.targetPosition = position;
			this.ngui = _ngui;
		}

		/// <summary>
		/// Set the target position from the transform specified.
		/// </summary>
		/// <param name="target">Target.</param>
		public void SetTargetPosition (Transform target)
		{
			// Copies the transform's world position once; later movement of that transform is not
			// followed.
			targetPosition = target.position;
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
					Debug.LogError ("MoveTo action require game object target.");

				targetTransform = null;
			} else {

				targetTransform = this.target.transform;
				// Measured in world space, so a moving parent does not shift the start or end.
				originalPosition = targetTransform.position;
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

			// Uses MathUtils.Interpolate from the start captured on enter.
			Vector3 newTarget = MathUtils.Interpolate (originalPosition, targetPosition, timeRate);
			
			// Skips assigning a world position equal to the current one.
			if (targetTransform.position != newTarget)
				targetTransform.position = newTarget;

			// NGUI widgets under the target are told to refresh after each move.
			if (ngui)
				ActionInterval.MarkAsChangedRecursive (target);
		}
	}
}
