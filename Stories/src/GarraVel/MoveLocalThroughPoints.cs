using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Animate transform position to pass through specified points in local coordinates.
	/// </summary>
	public class MoveLocalThroughPoints : ActionInterval
	{
		public Vector3[] positions { get; protected set; }

		// Points amount - 1
		private float amount;
		private Transform targetTransform;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="positions">Sequence of positions to apply.</param>
		/// <param name="_duration">Duration, in seconds.</param>
		protected MoveLocalThroughPoints (Vector3[] positions, float _duration)
			: base (_duration)
		{
			this.positions = positions;
			// The number of segments between points; a null array gives 0.
			this.amount = positions != null ? positions.Length - 1f : 0f;
		}

		static PooledQueue<MoveLocalThroughPoints> _pool = new PooledQueue<MoveLocalThroughPoints> ();

		/// <summary>
		/// Create instance with poll.
		/// </summary>
		/// <returns>MoveLocalThroughPoints instance.</returns>
		/// <param name="positions">Positions to interpolate through.</param>
		/// <param name="_duration">Duration, in seconds.</param>
		public static MoveLocalThroughPoints Get (Vector3[] positions, float _duration)
		{
			MoveLocalThroughPoints res;
			
			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (positions, _duration);
			} else {
				res = new MoveLocalThroughPoints (positions, _duration);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();
			this.positions = null;
			this.amount = 0f;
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
		/// Reset the specified action with new settings.
		/// </summary>
		/// <param name="positions">Positions to copy.</param>
		/// <param name="_duration">New duration.</param>
		protected void Init (Vector3[] positions, float _duration)
		{
			base.Init (_duration);
			this.positions = positions;
			// Unlike the constructor, this reads positions.Length without a null check, so a null
			// array throws here.
			this.amount = positions.Length - 1f;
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
					Debug.LogError ("MoveLocalTroughPoints require game object target.");

				targetTransform = null;
			} else {

				targetTransform = this.target.transform;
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

			// Scales time across the segments. Example: 5 points, time rate 0.6: val 2.4, between
			// points 2 and 3 at 0.4.
			float val = timeRate * amount;

			int previousIdx = (int)Mathf.Floor (val);
			int nextIdx = (int)Mathf.Ceil (val);

			// The fractional part becomes the blend within the current segment.
			timeRate = val - Mathf.Floor (val);

			// Clamped so a time rate at or beyond 1 stays on the last point.
			previousIdx = Mathf.Clamp (previousIdx, 0, positions.Length - 1);
			nextIdx = Mathf.Clamp (nextIdx, 0, positions.Length - 1);

			// A single point gives both indices 0, so the target holds that point; an empty array
			// throws here.
			Vector3 targetPosition = Vector3.Lerp (positions [previousIdx], positions [nextIdx], timeRate);

			if (targetTransform.localPosition != targetPosition)
				targetTransform.localPosition = targetPosition;
		}
	}
}
