/*
 * Wraps an action and feeds it the time rate remapped by MathUtils.EaseBackIn over the same
 * duration. Instances are pooled, with Get reusing a queued one through Init.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseBounceIn : ActionEase
	{
		protected EaseBounceIn(ActionInterval action) : base(action)
		{
		}

		public static EaseBounceIn Get(ActionInterval action)
		{
			EaseBounceIn result;
			if (pool.Count > 0) {
				result = pool.Dequeue();
				result.Init(action);
			} else {
				result = new EaseBounceIn(action);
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
			// The raw rate goes to the base and the remapped rate to the inner action.
			base.Update(timeRate);
			innerAction.Update(MathUtils.EaseBackIn(timeRate));
		}

		private static PooledQueue<EaseBounceIn> pool = new PooledQueue<EaseBounceIn>();
	}
}
