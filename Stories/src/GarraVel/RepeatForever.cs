/*
 * Restarts one wrapped interval action whenever it finishes. Get reuses a pooled instance or
 * builds one; Clean gives the inner action back to its pool, so the action passed in belongs to
 * this repeat.
 */
using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Repeats an action endlessly; it only ends when aborted.
	/// </summary>
	public class RepeatForever : ActionInterval
	{
		private ActionInterval innerAction;

		protected RepeatForever (ActionInterval action)
			: base (action != null ? action.duration : 0f)
		{
			this.innerAction = action;
		}

		// Pooling
		static PooledQueue<RepeatForever> _pool = new PooledQueue<RepeatForever> ();

		public static RepeatForever Get (ActionInterval action)
		{
			RepeatForever res;

			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (action);
			} else {
				res = new RepeatForever (action);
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

		protected void Init (ActionInterval action)
		{
			base.Init (action.duration);
			innerAction = action;
		}

		public override bool isDone {
			get {
				// Never done, so whatever runs it keeps stepping it until it is stopped or
				// aborted.
				return false;
			}
		}

		public override void Step (float dt)
		{
			if (pause)
				return;

			float before = innerAction.interval;
			innerAction.Step (dt);

			while (innerAction.isDone) {

				// The inner step may have stopped or aborted this repeat; then the inner action
				// must not restart.
				if (!active || aborted)
					return;

				// Leftover time goes to the next cycle.
				dt -= innerAction.interval - before;

				// E.g. a one-second inner action at 0.9 with dt 0.3: 0.1 ends it, leaving 0.2 for
				// the restarted cycle.
				innerAction.OnExit ();
				innerAction.OnEnter (target);

				// A zero-length inner action restarts once per step, so the loop cannot spin.
				if (dt <= 0f || innerAction.duration <= 0f)
					break;

				before = innerAction.interval;
				innerAction.Step (dt);
			}
		}

		public override void OnEnter (GameObject newTarget)
		{
			base.OnEnter (newTarget);
			innerAction.OnEnter (target);
		}

		public override void OnExit ()
		{
			base.OnExit ();
			// Exits the inner action only while it is active, so it is never exited twice.
			if (innerAction.active)
				innerAction.OnExit ();
		}
	}
}
