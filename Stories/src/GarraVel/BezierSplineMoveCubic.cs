/*
 * Moves a target in world space along a cubic Bezier spline over the action's duration, while the
 * optional heading (tangent angle plus rotateOffset) is written as local Z rotation. Pooling works
 * through Get, Init and GiveBack. OnEnter snaps the target to spline.Start, and Update samples
 * position and, if needed, tangent at each time rate. GetStartingRotation gives the initial
 * heading without running the action.
 */
using UnityEngine;

namespace GarraVel
{
	public class BezierSplineMoveCubic : ActionInterval
	{
		private Transform targetTransform;
		private BezierSplineCubic spline;
		private bool rotateToPath;
		private float rotateOffset;

		protected BezierSplineMoveCubic(BezierSplineCubic spline, float duration, bool rotateToPath = false, float rotateOffset = 0f) : base(duration)
		{
			this.spline = spline;
			this.rotateToPath = rotateToPath;
			this.rotateOffset = rotateOffset;
		}

		public static BezierSplineMoveCubic Get(BezierSplineCubic spline, float duration, bool rotateToPath = false, float rotateOffset = 0f)
		{
			BezierSplineMoveCubic result;
			if (pool.Count > 0)
			{
				result = pool.Dequeue();
				result.Init(spline, duration, rotateToPath, rotateOffset);
			}
			else
			{
				result = new BezierSplineMoveCubic(spline, duration, rotateToPath, rotateOffset);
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
			// Without a target, targetTransform is cleared, so Update advances only the base
			// timing.
			if (target == null)
			{
				if (Debug.isDebugBuild) {
					Debug.LogError("BezierSplineMoveCubic require game object target.");
				}
				targetTransform = null;
				return;
			}

			targetTransform = target.transform;
			// Spline points are applied as world positions, independent of the target's parent.
			targetTransform.position = spline.Start;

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

				// The sampled point is written as a world position, matching the start set in
				// OnEnter.
				targetTransform.position = newPosition;
			}
		}

		private void AdjustRotation()
		{
			Vector3 tangent = MathUtils.BezierSplineDerivative1(spline, 0f);
			targetTransform.localRotation = Quaternion.Euler(0,0, MathUtils.GetAngleFromUp(tangent) + rotateOffset);
		}

		/// <summary>
		/// Uses only spline and rotateOffset, so it needs the spline set by Get and not yet
		/// cleared.
		/// </summary>
		public Quaternion GetStartingRotation()
		{
			// tiny value to avoid nan value from getting zero length vector normalized
			Vector3 sp, tangent;
			MathUtils.GetBezierSplineValueAndDerivative(spline, 0.001f, out sp, out tangent);
			return Quaternion.Euler(0,0, MathUtils.GetAngleFromUp(tangent) + rotateOffset);
		}

		private static PooledQueue<BezierSplineMoveCubic> pool = new PooledQueue<BezierSplineMoveCubic>();
	}
}
