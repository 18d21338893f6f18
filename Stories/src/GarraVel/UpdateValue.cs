using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Moves a float from one value to another over the duration and reports it every step.
	/// </summary>
	public class UpdateValue : ActionInterval
	{
		public delegate void Delegate (float value);

		public float from { get; private set; }
		public float to { get; private set; }

		private Delegate onUpdate;
		/// <summary>
		/// When set, the start value is reported as soon as the action is entered.
		/// </summary>
		private bool updateOnEnter;

		protected UpdateValue (float from, float to, float duration, Delegate onUpdate, bool updateOnEnter)
			: base (duration)
		{
			this.from = from;
			this.to = to;
			this.onUpdate = onUpdate;
			this.updateOnEnter = updateOnEnter;
		}

		// Pooling
		static PooledQueue<UpdateValue> _pool = new PooledQueue<UpdateValue> ();

		public static UpdateValue Get (float from, float to, float duration, Delegate onUpdate, bool updateOnEnter = false)
		{
			UpdateValue res;

			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (from, to, duration, onUpdate, updateOnEnter);
			} else {
				res = new UpdateValue (from, to, duration, onUpdate, updateOnEnter);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();

			onUpdate = null;
			from = 0f;
			to = 0f;
			updateOnEnter = false;
		}

		public override bool GiveBack ()
		{
			if (base.GiveBack ()) {
				_pool.Enqueue (this);
				return true;
			}
			return false;
		}

		protected void Init (float from, float to, float duration, Delegate onUpdate, bool updateOnEnter)
		{
			base.Init (duration);
			this.from = from;
			this.to = to;
			this.onUpdate = onUpdate;
			this.updateOnEnter = updateOnEnter;
		}

		public override void OnEnter (GameObject newTarget)
		{
			base.OnEnter (newTarget);
			if (updateOnEnter && onUpdate != null)
				onUpdate (from);
		}

		/// <summary>
		/// The last step reports exactly the end value.
		/// </summary>
		public override void Update (float timeRate)
		{
			base.Update (timeRate);
			if (onUpdate != null)
				onUpdate (timeRate >= 1f ? to : from + (to - from) * timeRate);
		}
	}
}
