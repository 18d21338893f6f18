/*
 * A pooled interval action that does nothing but take up its duration, built the same way as
 * DelayTime: Get reuses a queued instance through Init or constructs a new one.
 */
using UnityEngine;

namespace GarraVel
{
	public class Wait : ActionInterval
	{
		protected Wait(float _duration) : base(_duration)
		{
		}

		public static Wait Get(float duration)
		{
			Wait result;
			if (pool.Count > 0)
			{
				result = pool.Dequeue();
				result.Init(duration);
			}
			else
			{
				result = new Wait(duration);
			}
			return result;
		}

		public override void Clean()
		{
			base.Clean();
		}

		/// <summary>
		/// Returns itself to the pool only when the base GiveBack returns true.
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

		private static PooledQueue<Wait> pool = new PooledQueue<Wait>();
	}
}
