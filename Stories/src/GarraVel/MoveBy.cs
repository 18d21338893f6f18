/*
 * Moves a target's world position away from where it stood on entry by a fixed offset, scaled each
 * frame by the time rate, with an optional easing function per axis. Instances come from a static
 * pool through Get and go back into it through GiveBack, and Clean resets every setting to zero or
 * null. OnEnter must run before Update, because it captures the transform and start position that
 * Update builds on.
 */
using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Add offset position to target's position.
	/// </summary>
	public class MoveBy : ActionInterval
	{
		/// <summary>
		/// Maps a time rate to the fraction of the offset covered on one axis.
		/// </summary>
		public delegate float EaseDelegate (float timeRate);

		// Base offset
		public Vector3 totalOffset { get; protected set; }

		// Optional easing per axis
		private EaseDelegate xDelegate;
		private EaseDelegate yDelegate;
		private EaseDelegate zDelegate;
		/// <summary>
		/// Cached so that Update can take the plain linear path without testing three delegates
		/// every frame.
		/// </summary>
		private bool anyDelegate;

		public Vector3 originalPosition { get; protected set; }
		private Transform targetTransform;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="offset">Offset.</param>
		/// <param name="_duration">Duration.</param>
		protected MoveBy (Vector3 offset, float _duration, EaseDelegate xEase = null, EaseDelegate yEase = null, EaseDelegate zEase = null)
			: base (_duration)
		{
			totalOffset = offset;
			xDelegate = xEase;
			yDelegate = yEase;
			zDelegate = zEase;

			anyDelegate = (xDelegate != null) || (yDelegate != null) || (zDelegate != null);
		}

		// Pooling
		static PooledQueue<MoveBy> _pool = new PooledQueue<MoveBy> ();

		/// <summary>
		/// Create instance with poll.
		/// </summary>
		/// <returns>MoveBy instance.</returns>
		public static MoveBy Get (Vector3 offset, float _duration, EaseDelegate xEase = null, EaseDelegate yEase = null, EaseDelegate zEase = null)
		{
			MoveBy res;

			// A pooled instance skips the constructor, so Init must reapply every setting.
			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (offset, _duration, xEase, yEase, zEase);
			} else {
				res = new MoveBy (offset, _duration, xEase, yEase, zEase);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();
			Vector3 zero = Vector3.zero;
			this.originalPosition = zero;
			totalOffset = zero;

			anyDelegate = false;
			xDelegate = yDelegate = zDelegate = null;
		}

		public override bool GiveBack ()
		{
			if (base.GiveBack ()) {
				// The instance joins the pool only when the base call returns true; otherwise it
				// stays out.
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
		protected void Init (Vector3 offset, float _duration, EaseDelegate xEase = null, EaseDelegate yEase = null, EaseDelegate zEase = null)
		{
			base.Init (_duration);
			totalOffset = offset;
			xDelegate = xEase;
			yDelegate = yEase;
			zDelegate = zEase;

			anyDelegate = (xDelegate != null) || (yDelegate != null) || (zDelegate != null);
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
					Debug.LogError ("MoveBy require game object target.");

				// A null transform makes every later Update return without moving anything.
				targetTransform = null;
			} else {
				
				targetTransform = this.target.transform;
				// Captured once per entry, so re-entering starts the offset from wherever the
				// target stands then.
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

			if (anyDelegate) {

				// Axes without a delegate stay linear. With offset (4,2,0), a time rate of 0.5 and
				// an x ease returning 0.25, x moves 1 and y moves 1.
				Vector3 percents = new Vector3 (timeRate, timeRate, timeRate);

				if (xDelegate != null)
					percents.x = xDelegate (timeRate);

				if (yDelegate != null)
					percents.y = yDelegate (timeRate);

				if (zDelegate != null)
					percents.z = zDelegate (timeRate);

				Vector3 newTarget = originalPosition + new Vector3 (totalOffset.x * percents.x, totalOffset.y * percents.y, totalOffset.z * percents.z);

				if (targetTransform.position != newTarget)
					targetTransform.position = newTarget;
			} else {

				// With offset (2,0,0) at a time rate of 0.5, the target sits at start + (1,0,0).
				Vector3 newTarget = originalPosition + totalOffset * timeRate;

				if (targetTransform.position != newTarget)
					targetTransform.position = newTarget;
			}
		}
	}
}
