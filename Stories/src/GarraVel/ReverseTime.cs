using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// ReverseTime executes an action in reverse order, from time=duration to time=0.
	/// </summary>
	public class ReverseTime : ActionInterval
	{
		/// <summary>
		/// Owned by this wrapper and returned to its pool in Clean.
		/// </summary>
		private ActionInterval innerAction;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="action">Action to reverse.</param>
		protected ReverseTime (ActionInterval action)
			: base (action.duration)
		{
			this.innerAction = action;
		}

		// Pooling
		static PooledQueue<ReverseTime> _pool = new PooledQueue<ReverseTime> ();
		
		/// <summary>
		/// Create instance with poll.
		/// </summary>
		public static ReverseTime Get (ActionInterval action)
		{
			ReverseTime res;
			
			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (action);
			} else {
				res = new ReverseTime (action);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();
			
			if (innerAction != null)
				innerAction.GiveBack ();
			innerAction = null;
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
		/// <param name="action">Action.</param>
		protected void Init (ActionInterval action)
		{
			// Duration matches the inner action, so reversal changes direction, not length.
			base.Init (action.duration);
			innerAction = action;
		}

		public override void Update (float timeRate)
		{
			base.Update (timeRate);
			// Example: time rate 0.25 drives the inner action at 0.75, so its end state is shown
			// first.
			innerAction.Update (1f - timeRate);	// Reverse
		}

		/// <summary>
		/// Enter the new target.
		/// </summary>
		/// <param name="newTarget">New target.</param>
		public override void OnEnter (GameObject newTarget)
		{
			base.OnEnter (newTarget);
			// The inner action captures its start values from the current target state here.
			innerAction.OnEnter (target);
		}

		/// <summary>
		/// Exit the current target.
		/// </summary>
		public override void OnExit ()
		{
			base.OnExit ();
			// Exit always reaches the inner action, keeping enter and exit paired.
			innerAction.OnExit ();
		}
	}
}
