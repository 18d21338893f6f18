/*
 * Moves a target's local position along a cubic Bezier spline over the action's duration,
 * optionally rotating it about Z to match the spline tangent plus a fixed angle offset. Get reuses
 * pooled instances through Init, and GiveBack returns them. OnEnter places the target at the
 * spline start, and Update samples the spline at each time rate. GetStartingRotation lets callers
 * read the initial heading without running the action.
 */
using UnityEngine;

namespace GarraVel
{
	public class BezierSplineLocalMoveCubic : ActionInterval
	{
		private Transform targetTransform;
		private BezierSplineCubic spline;
		private bool rotateToPath;
		/// <summary>
		/// Added in degrees to the tangent angle before Quaternion.Euler. For example, a tangent
		/// angle of 90 with an offset of -90 gives a Z rotation of 0.
		/// </summary>
		private float rotateOffset;

		protected BezierSplineLocalMoveCubic(BezierSplineCubic spline, float duration, bool rotateToPath = false, float rotateOffset = 0f) : base(duration)
		{
			this.spline = spline;
			this.rotateToPath = rotateToPath;
			this.rotateOffset = rotateOffset;
		}

		public static BezierSplineLocalMoveCubic Get(BezierSplineCubic spline, float duration, bool rotateToPath = false, float rotateOffset = 0f)
		{
			BezierSplineLocalMoveCubic result;
			if (pool.Count > 0)
			{
				result = pool.Dequeue();
				result.Init(spline, duration, rotateToPath, rotateOffset);
			}
			else
			{
				result = new BezierSplineLocalMoveCubic(spline, duration, rotateToPath, rotateOffset);
			}
			return result;
		}

		public override void Clean()
		{
			base.Clean();
			this.targetTransform = null;
			this.spline = null;
			this.rotateToPath = false;
		}

		public override bool GiveBack()
		{
			if (base.GiveBack()) {
				pool.Enqueue(this);
				return true;
			}
			return false;
		}

		protected void Init(BezierSplineCubic spline, float duration, bool rotateToPath = false, float rotateOffset = 0f)
		{
			base.Init(duration);
			this.spline = spline;
			this.rotateToPath = rotateToPath;
			this.rotateOffset = rotateOffset;
		}

		public override void OnEnter(GameObject newTarget)
		{
			base.OnEnter(newTarget);
			// Without a target, targetTransform stays null and Update moves nothing.
			if (target == null)
			{
				if (Debug.isDebugBuild) {
					Debug.LogError("BezierSplineLocalMoveCubic require game object target.");
				}
				targetTransform = null;
				return;
			}
			targetTransform = target.transform;
			targetTransform.localPosition = spline.Start;
			if (rotateToPath)
			{
				AdjustRotation();
			}
		}

		public override void Update(float timeRate)
		{
			base.Update(timeRate);

			if (targetTransform != null)
			{
				Vector3 newPosition;
				// When a heading is needed, position and tangent come from one call; otherwise
				// only the position is computed.
				if (rotateToPath)
				{
					Vector3 tangent;
					MathUtils.GetBezierSplineValueAndDerivative(spline, timeRate, out newPosition, out tangent);
					Quaternion newRotation = Quaternion.Euler(0,0, MathUtils.GetAngleFromUp(tangent) + rotateOffset);
					targetTransform.localRotation = newRotation;
				}
				else
				{
					newPosition = MathUtils.BezierSplineValue(spline, timeRate);
				}

				targetTransform.localPosition = newPosition;
			}
		}

		private void AdjustRotation()
		{
			// The start heading uses the tangent at exactly 0, while GetStartingRotation samples
			// slightly later.
			Vector3 tangent = MathUtils.BezierSplineDerivative1(spline, 0f);
			targetTransform.localRotation = Quaternion.Euler(0,0, MathUtils.GetAngleFromUp(tangent) + rotateOffset);
		}

		/// <summary>
		/// Reads only spline and rotateOffset, so it works before OnEnter, but not after Clean has
		/// set spline to null.
		/// </summary>
		public Quaternion GetStartingRotation()
		{
			Vector3 sp;
			Vector3 tangent;
			// tiny value to avoid nan value from getting zero length vector normalized
			MathUtils.GetBezierSplineValueAndDerivative(spline, 0.001f, out sp, out tangent);
			return Quaternion.Euler(0,0, MathUtils.GetAngleFromUp(tangent) + rotateOffset);
		}

		private static PooledQueue<BezierSplineLocalMoveCubic> pool = new PooledQueue<BezierSplineLocalMoveCubic>();
	}
}
