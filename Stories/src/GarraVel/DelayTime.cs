/*
 * A pooled interval action with no effect of its own beyond taking up its duration, for example as
 * the first step of a sequence. Get reuses a queued instance through Init or constructs a new one.
 */
using UnityEngine;

namespace GarraVel
{
	public class DelayTime : ActionInterval
	{
		protected DelayTime(float _duration) : base(_duration)
		{
		}

		public static DelayTime Get(float duration)
		{
			DelayTime result;
			if (pool.Count > 0)
			{
				result = pool.Dequeue();
				result.Init(duration);
			}
			else
			{
				result = new DelayTime(duration);
			}
			return result;
		}

		public override void Clean()
		{
			base.Clean();
		}

		/// <summary>
		/// The instance goes back into the pool only when the base GiveBack returns true.
		/// </summary>
		public override bool GiveBack()
		{
			if (base.GiveBack()) {
				pool.Enqueue(this);
				return true;
			}
			return false;
		}

		protected override void Init(float _duration)
		{
			base.Init(_duration);
		}

		private static PooledQueue<DelayTime> pool = new PooledQueue<DelayTime>();
	}
}
