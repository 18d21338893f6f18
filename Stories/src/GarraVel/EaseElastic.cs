/*
 * Three pooled easing wrappers, one each for MathUtils.EaseElasticIn, EaseElasticOut and
 * EaseElasticInOut. Each passes the raw time rate to the base Update and the curve's output to its
 * inner action. The inner action inherits the wrapper's duration and receives enter and exit from
 * ActionEase.
 */
using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Feeds the inner action MathUtils.EaseElasticIn of the time rate.
	/// </summary>
	public class EaseElasticIn : ActionEase
	{
		protected EaseElasticIn(ActionInterval action) : base(action)
		{
		}

		/// <summary>
		/// Reuses a queued instance through Init when one exists and otherwise constructs one.
		/// Either way, action must be non-null for the wrapper to run.
		/// </summary>
		public static EaseElasticIn Get(ActionInterval action)
		{
			EaseElasticIn result;
			if (pool.Count > 0)
			{
				result = pool.Dequeue();
				result.Init(action);
			}
			else
			{
				result = new EaseElasticIn(action);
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
			base.Update(timeRate);
			innerAction.Update(MathUtils.EaseElasticIn(timeRate));
		}

		private static PooledQueue<EaseElasticIn> pool = new PooledQueue<EaseElasticIn>();
	}

	/// <summary>
	/// Feeds the inner action MathUtils.EaseElasticOut of the time rate.
	/// </summary>
	public class EaseElasticOut : ActionEase
	{
		protected EaseElasticOut(ActionInterval action) : base(action)
		{
		}

		public static EaseElasticOut Get(ActionInterval action)
		{
			EaseElasticOut result;
			if (pool.Count > 0) {
				result = pool.Dequeue();
				result.Init(action);
			} else {
				result = new EaseElasticOut(action);
			}
			return result;
		}

		protected override void Init(ActionInterval action)
		{
			base.Init(action);
		}

		/// <summary>
		/// The instance is queued for reuse only when the base GiveBack returns true.
		/// </summary>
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
			base.Update(timeRate);
			innerAction.Update(MathUtils.EaseElasticOut(timeRate));
		}

		private static PooledQueue<EaseElasticOut> pool = new PooledQueue<EaseElasticOut>();
	}

	/// <summary>
	/// Feeds the inner action MathUtils.EaseElasticInOut of the time rate.
	/// </summary>
	public class EaseElasticInOut : ActionEase
	{
		protected EaseElasticInOut(ActionInterval action) : base(action)
		{
		}

		public static EaseElasticInOut Get(ActionInterval action)
		{
			EaseElasticInOut result;
			if (pool.Count > 0)
			{
				result = pool.Dequeue();
				result.Init(action);
			}
			else
			{
				result = new EaseElasticInOut(action);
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

		/// <summary>
		/// The base Update gets the raw rate, so its timing is unaffected by the curve.
		/// </summary>
		public override void Update(float timeRate)
		{
			base.Update(timeRate);
			innerAction.Update(MathUtils.EaseElasticInOut(timeRate));
		}

		private static PooledQueue<EaseElasticInOut> pool = new PooledQueue<EaseElasticInOut>();
	}
}
