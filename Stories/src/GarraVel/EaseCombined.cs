/*
 * Splits an action's time into an eased start, a linear middle and an eased end, whose sizes are
 * given as relative shares. InternalInit normalises the shares to fractions of 1 and stores where
 * the first two phases end. Update remaps the time rate by phase and passes it to the inner
 * action. Instances are pooled through Get and GiveBack.
 */
using UnityEngine;

namespace GarraVel
{
	public class EaseCombined : ActionEase
	{
		private float easeInPercent;
		private float easeOutPercent;
		private float easeInPercentEnd;
		private float linearPercentEnd;

		protected EaseCombined(ActionInterval action, float easeInPercent, float linearPercent, float easeOutPercent) : base(action)
		{
			InternalInit(action, easeInPercent, linearPercent, easeOutPercent);
		}

		public override void Clean()
		{
			base.Clean();
			this.easeInPercent = this.easeOutPercent = this.easeInPercentEnd = this.linearPercentEnd = 0f;
		}

		public override bool GiveBack()
		{
			if (base.GiveBack()) {
				pool.Enqueue(this);
				return true;
			}
			return false;
		}

		public static EaseCombined Get(ActionInterval action, float easeInPercent, float linearPercent, float easeOutPercent)
		{
			EaseCombined result;
			if (pool.Count > 0)
			{
				result = pool.Dequeue();
				result.Init(action, easeInPercent, linearPercent, easeOutPercent);
			}
			else
			{
				result = new EaseCombined(action, easeInPercent, linearPercent, easeOutPercent);
			}
			return result;
		}

		protected void Init(ActionInterval action, float easeInPercent, float linearPercent, float easeOutPercent)
		{
			base.Init(action);
			InternalInit(action, easeInPercent, linearPercent, easeOutPercent);
		}

		private void InternalInit(ActionInterval action, float easeInPercent, float linearPercent, float easeOutPercent)
		{
			// Shares below a tiny positive bound count as zero, and a negative ease-out share is
			// clamped to zero.
			if (easeInPercent < 1.435e-42f) {
				easeInPercent = 0f;

			}
			if (linearPercent < 1.435e-42f) {
				linearPercent = 0f;
			}
			if (easeOutPercent < 0f) {
				easeOutPercent = 0f;

			}
			// For example, shares 1, 2 and 1 sum to 4 and become 0.25, 0.5 and 0.25, so
			// easeInPercentEnd is 0.25 and linearPercentEnd is 0.75. If the sum is not above the
			// bound, the whole span is linear.
			float num = easeInPercent + linearPercent + easeOutPercent;
			if (num > 1.435e-42f)
			{
				float num2 = 1f / num;
				easeInPercent *= num2;
				linearPercent *= num2;
				easeOutPercent *= num2;
			}
			else
			{
				linearPercent = 1f;
				num = 1f;
			}
			this.easeInPercent = easeInPercent;
			this.easeOutPercent = easeOutPercent;
			this.easeInPercentEnd = easeInPercent;
			this.linearPercentEnd = easeInPercent + linearPercent;
		}

		public override void Update(float timeRate)
		{
			base.Update(timeRate);
			// With the shares above, timeRate 0.1 becomes EaseIn(0.4) * 0.25, timeRate 0.5 passes
			// unchanged, and timeRate 0.9 becomes 0.75 + EaseOut(0.6) * 0.25. Each phase is
			// rescaled to 0..1 before easing and then back to its own span.
			if (timeRate < this.easeInPercentEnd && this.easeInPercent > 0f) {
				timeRate = MathUtils.EaseIn(timeRate / easeInPercent) * easeInPercent;
			} else if (timeRate > this.linearPercentEnd && this.easeOutPercent > 0f) {
				timeRate = linearPercentEnd + MathUtils.EaseOut((timeRate - linearPercentEnd) / easeOutPercent) * easeOutPercent;
			}
			innerAction.Update(timeRate);
		}

		private static PooledQueue<EaseCombined> pool = new PooledQueue<EaseCombined>();
	}
}
