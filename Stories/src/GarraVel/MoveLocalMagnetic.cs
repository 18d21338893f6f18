using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// This action works like chase, it follows target, but NOT equal target's local position.
	/// The motion slows down over time, making it suitable for things like tracking camera, or agent that want to move toward a target.
	/// Magnetic motion takes effect immediately, no matter the current progress of action.
	/// Stick to update target's positions on new list item / scroll / etc recalculations.
	/// </summary>
	public class MoveLocalMagnetic : ActionInterval
	{
		// Position to follow
		public Vector3 targetPosition;

		// The target is managed by NGUI.
		private bool ngui;

		/// <summary>
		/// The accumulated distance of how far the agent would've moved had it moved in a straight line from the start to the current time in the chasing, used for calculating the final location of the agent within this time step.
		/// </summary>
		private float accumulatedDistance;

		/// <summary>
		/// If true magnetic action will guarantee the final coordinates, if false target's local position will be kinda close to specified coordinates, like Mathf.Lerp, so you can mix ti with other actions without lose of smooth.
		/// </summary>
		private bool strict;

		private Transform targetTransform;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="pos">Position to follow.</param>
		/// <param name="_duration">Duration of the action, in seconds.</param>
		/// <param name="strict">If false target local orientation will be similar to position, if true target's orientation will be exactly as position, like MoveTo.</param>
		/// <param name="_ngui">Do recalculate ngui widgets if true.</param>
		protected MoveLocalMagnetic (Vector3 pos, float _duration, bool strict = false, bool _ngui = false)
			: base (_duration)
		{
			// The destination is public so callers can retarget it while the action runs.
			this.targetPosition = pos;
			this.ngui = _ngui;
			this.strict = strict;
		}

		static PooledQueue<MoveLocalMagnetic> _pool = new PooledQueue<MoveLocalMagnetic> ();

		/// <summary>
		/// Create instance with poll.
		/// </summary>
		/// <returns>New MoveLocalMagnetic instance.</returns>
		/// <param name="pos">Position to follow.</param>
		/// <param name="_duration">Duration of the action, in seconds.</param>
		/// <param name="strict">If false target local orientation will be similar to position, if true target's orientation will be exactly as position, like MoveTo.</param>
		/// <param name="_ngui">Do recalculate ngui widgets if true.</param>
		public static MoveLocalMagnetic Get (Vector3 pos, float _duration, bool strict = false, bool _ngui = false)
		{
			MoveLocalMagnetic res;
			
			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (pos, _duration, strict, _ngui);
			} else {
				res = new MoveLocalMagnetic (pos, _duration, strict, _ngui);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();
			this.targetPosition = Vector3.zero;
			this.ngui = false;
			this.accumulatedDistance = 0f;
			this.strict = false;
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
		protected void Init (Vector3 pos, float _duration, bool strict = false, bool _ngui = false)
		{
			base.Init (_duration);
			this.targetPosition = pos;
			this.ngui = _ngui;
			this.strict = strict;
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
					Debug.LogError ("MoveLocalMagnetic require game object target.");

				targetTransform = null;
			} else {

				targetTransform = this.target.transform;
				// Distance covered is reset on each enter; the step formula relies on it starting
				// at zero.
				accumulatedDistance = 0f;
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

			// Only strict mode snaps to the exact destination, and only when the time rate is
			// exactly 1.
			if (strict && timeRate == 1f) {

				// On last step do strict positioning
				Vector3 newTarget = targetPosition;

				if (targetTransform.localPosition != newTarget)
					targetTransform.localPosition = newTarget;
			} else {

				// Measured from the current local position, so a moved target or another action
				// changes the path.
				Vector3 diff = targetPosition - target.transform.localPosition;
				float gridDistance = diff.magnitude;

				// Treats distance already covered plus distance left as one whole trip.
				float totalDistance = accumulatedDistance + gridDistance;
				// Fraction of the trip already done. If the target already sits on the destination
				// with nothing covered yet, this is 0 divided by 0.
				float timeProgress = accumulatedDistance / totalDistance;
				// Clamped so the step never runs backwards when progress is ahead of time.
				float timeRemains = Mathf.Max (timeRate - timeProgress, 0f);
				// Example: 3 covered, 7 left, time rate 0.5: progress 0.3, remaining 0.2, step 10
				// * 0.2 = 2.
				float distanceToTraverse = totalDistance * timeRemains;

				// The direction is normalised, so only the computed step length moves the target.
				diff = diff.normalized * distanceToTraverse;
				Vector3 newTarget = targetTransform.localPosition + diff;

				if (targetTransform.localPosition != newTarget)
					targetTransform.localPosition = newTarget;

				// Adds what was just travelled so the next frame's progress includes it.
				accumulatedDistance += distanceToTraverse;
			}

			// Propagates the change to NGUI widgets under the target.
			if (ngui)
				ActionInterval.MarkAsChangedRecursive (target);
		}
	}
}
