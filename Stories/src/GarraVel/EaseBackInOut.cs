/*
 * Wraps an action and feeds it the time rate remapped by MathUtils.EaseBackInOut, so the inner
 * action follows that curve over the same duration. Instances are pooled through Get and GiveBack.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseBackInOut : ActionEase
	{
		protected EaseBackInOut(ActionInterval action) : base(action)
		{
		}

		public static EaseBackInOut Get(ActionInterval action)
		{
			EaseBackInOut result;
			if (pool.Count > 0)
			{
				result = pool.Dequeue();
				result.Init(action);
			}
			else
			{
				result = new EaseBackInOut(action);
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
			// The base gets the raw time rate, and only the inner action sees the eased one.
			base.Update(timeRate);
			innerAction.Update(MathUtils.EaseBackInOut(timeRate));
		}

		private static PooledQueue<EaseBackInOut> pool = new PooledQueue<EaseBackInOut>();
	}
}
