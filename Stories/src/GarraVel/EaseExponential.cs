/*
 * Two pooled exponential easing wrappers. EaseExponentialIn starts slow and rises steeply near the
 * end. EaseExponentialOut rises fast and then flattens; from a threshold on it closes the
 * remaining gap linearly so it reaches exactly 1, and an optional scale mixes the curve with plain
 * linear time.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseExponentialIn : ActionEase
	{
		protected EaseExponentialIn(ActionInterval action) : base(action)
		{
		}

		public static EaseExponentialIn Get(ActionInterval action)
		{
			EaseExponentialIn result;
			if (pool.Count > 0) {
				result = pool.Dequeue();
				result.Init(action);
			} else {
				result = new EaseExponentialIn(action);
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
			// At and below 0.1, a straight line replaces the exponential. Both give 2^-9 at 0.1,
			// so the curve is continuous; the line gives 0 at 0, and the exponential gives 1 at 1.
			innerAction.Update((!(timeRate <= 0.1f)) ? Mathf.Pow(2f, 10f * (timeRate / 1f - 1f)) : (timeRate * (5f / 2560f) / 0.1f));
		}

		private static PooledQueue<EaseExponentialIn> pool = new PooledQueue<EaseExponentialIn>();
	}

	public class EaseExponentialOut : ActionEase
	{
		/// <summary>
		/// These defaults are restored by Clean. A scale_ of 1 or more leaves the curve unmixed.
		/// </summary>
		private float scale_ = 1f;
		private float threshold = 0.7f;

		protected EaseExponentialOut(ActionInterval action) : base(action)
		{
		}

		protected EaseExponentialOut(ActionInterval action, float scale) : base(action)
		{
			this.scale_ = scale;
		}

		protected EaseExponentialOut(float threshold, ActionInterval action) : base(action)
		{
			this.threshold = threshold;
		}

		protected override void Init(ActionInterval action)
		{
			base.Init(action);
		}

		protected void Init(ActionInterval action, float scale)
		{
			base.Init(action);
			this.scale_ = scale;
		}

		public override void Clean()
		{
			this.scale_ = 1f;
			this.threshold = 0.7f;
			base.Clean();
		}

		public override bool GiveBack()
		{
			if (base.GiveBack()) {
				pool.Enqueue(this);
				return true;
			}
			return false;
		}

		public static EaseExponentialOut Get(ActionInterval action)
		{
			EaseExponentialOut result;
			if (pool.Count > 0) {
				result = pool.Dequeue();
				result.Init(action);
			} else {
				result = new EaseExponentialOut(action);
			}
			return result;
		}

		/// <summary>
		/// Each overload sets only one of threshold or scale, leaving the other at its current
		/// field value.
		/// </summary>
		public static EaseExponentialOut Get(float threshold, ActionInterval action)
		{
			EaseExponentialOut result;
			if (pool.Count > 0) {
				result = pool.Dequeue();
				result.Init(threshold, action);
			} else {
				result = new EaseExponentialOut(threshold, action);
			}
			return result;
		}

		public static EaseExponentialOut Get(ActionInterval action, float scale)
		{
			EaseExponentialOut result;
			if (pool.Count > 0) {
				result = pool.Dequeue();
				result.Init(action, scale);
			} else {
				result = new EaseExponentialOut(action, scale);
			}
			return result;
		}

		protected void Init(float threshold, ActionInterval action)
		{
			base.Init(action);
			this.threshold = threshold;
		}

		public override void Update(float timeRate)
		{
			base.Update(timeRate);
			// This computes 1 - 2^(-10t); for example, t = 0.5 gives 0.96875.
			float num = -Mathf.Pow(2f, -10f * timeRate / 1f) + 1f;
			// With threshold 0.7, t = 1 now gives exactly 1 instead of about 0.999. t = 0.85
			// closes half of the remaining gap.
			if (timeRate >= threshold)
			{
				num = (timeRate - threshold) / (1f - threshold) * (1f - num) + num;
			}
			// With scale 0.5 and t = 0.1, num 0.5 becomes 0.5 * 0.5 + 0.1 * 0.5 = 0.3.
			if (scale_ < 1f)
			{
				num *= scale_;
				num += timeRate * (1f - scale_);
			}
			innerAction.Update(num);
		}

		private static PooledQueue<EaseExponentialOut> pool = new PooledQueue<EaseExponentialOut>();
	}
}
