/*
 * Wraps an action and feeds it the time rate remapped by MathUtils.EaseBackOut over the same
 * duration. Instances are pooled, with Get reusing a queued one through Init.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseBackOut : ActionEase
	{
		protected EaseBackOut(ActionInterval action) : base(action)
		{
		}

		public static EaseBackOut Get(ActionInterval action)
		{
			EaseBackOut result;
			if (pool.Count > 0) {
				result = pool.Dequeue();
				result.Init(action);
			} else {
				result = new EaseBackOut(action);
			}
			return result;
		}

		protected override void Init(ActionInterval action)
		{
			base.Init(action);
		}

		public override bool GiveBack()
		{
			if (base.GiveBack()) {
				pool.Enqueue(this);
				return true;
			}
			return false;
		}

		public override void Update(float timeRate)
		{
			// The raw rate drives the base timing, and the eased rate drives the inner action.
			base.Update(timeRate);
			innerAction.Update(MathUtils.EaseBackOut(timeRate));
		}

		private static PooledQueue<EaseBackOut> pool = new PooledQueue<EaseBackOut>();
	}
}
