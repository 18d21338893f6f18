using UnityEngine;
using System;

namespace GarraVel
{
	/// <summary>
	/// Repeats an action a number of times.
	/// </summary>
	public class Repeat : ActionInterval
	{
		/// <summary>
		/// Repeat number of times.
		/// </summary>
		public int amount { get; private set; }

		/// <summary>
		/// This action owns the inner action and returns it to its pool in Clean.
		/// </summary>
		private ActionInterval innerAction;
		/// <summary>
		/// Interval the inner action had at its last restart; used to work out leftover time.
		/// </summary>
		private float previousInterval;
		private int count;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="action">Action to repeat.</param>
		/// <param name="num">Repeat amount.</param>
		protected Repeat (ActionInterval action, int num)
			: base (action != null ? action.duration * num :0f)
		{
			this.innerAction = action;
			this.amount = num;
		}

		// Pooling
		static PooledQueue<Repeat> _pool = new PooledQueue<Repeat> ();

		/// <summary>
		/// Create instance with poll.
		/// </summary>
		public static Repeat Get (ActionInterval action, int num)
		{
			Repeat res;

			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (action, num);
			} else {
				res = new Repeat (action, num);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();

			// The inner action is given back with the wrapper, so it must not be shared elsewhere.
			if (innerAction != null)
				innerAction.GiveBack ();
			innerAction = null;
			previousInterval = 0f;
			count = 0;
			amount = 0;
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
		/// <param name="num">Num.</param>
		protected void Init (ActionInterval action, int num)
		{
			// Unlike the constructor, this does not guard against a null action.
			base.Init (action.duration * num);
			innerAction = action;
			amount = num;
		}

		public override bool isDone {
			get {
				// Completion is counted by finished repeats, not by elapsed time.
				return (count >= amount);
			}
		}

		public override void Step (float dt)
		{
			// Update timer
			base.Step (dt);
			// Update inner action - mustn't be affected by fast forwarding
			innerAction.Step (dt);

			// Several repeats can finish in one step when dt is longer than one inner cycle.
			while (innerAction.isDone) {

				if (!active || aborted)
					return;
				
				// Overflow
				dt -= innerAction.interval - previousInterval;

				// Exit action as it over
				innerAction.OnExit ();
				count++;

				if (isDone == true)
					break;

				// Restart inner action
				innerAction.OnEnter (target);

				// Leftover time is applied to the fresh cycle so repeats stay in step with the
				// clock.
				if (dt > 0f)
					innerAction.Step (dt);
				else
					break;

				previousInterval = innerAction.interval;
			}
		}

		/// <summary>
		/// Enter the new target.
		/// </summary>
		/// <param name="newTarget">New target.</param>
		public override void OnEnter (GameObject newTarget)
		{
			base.OnEnter (newTarget);
			innerAction.OnEnter (target);
			// Set here so the first cycle's overflow is measured from a known interval.
			previousInterval = innerAction.interval;
			count = 0;
		}

		/// <summary>
		/// Exit the current target.
		/// </summary>
		public override void OnExit ()
		{
			base.OnExit ();
			// Avoids calling OnExit twice when the last repeat already exited the inner action.
			if (innerAction.active)
				innerAction.OnExit ();
		}
	}
}
