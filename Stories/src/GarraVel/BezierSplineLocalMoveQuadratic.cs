/*
 * Moves a target's local position along a quadratic Bezier spline over the action's duration and,
 * if asked, turns it about Z to follow the spline tangent, with no offset. Instances are pooled:
 * Get dequeues and reinitialises one or constructs a new one, and GiveBack enqueues only when the
 * base accepts the return. OnEnter places the target at spline.Start, and Update then samples the
 * spline at each time rate.
 */
using UnityEngine;

namespace GarraVel
{
	public class BezierSplineLocalMoveQuadratic : ActionInterval
	{
		private Transform targetTransform;
		private BezierSplineQuadratic spline;
		private bool rotateToPath;

		protected BezierSplineLocalMoveQuadratic(BezierSplineQuadratic spline, float duration, bool rotateToPath = false) : base(duration)
		{
			this.spline = spline;
			this.rotateToPath = rotateToPath;
		}

		public static BezierSplineLocalMoveQuadratic Get(BezierSplineQuadratic spline, float duration, bool rotateToPath = false)
		{
			BezierSplineLocalMoveQuadratic result;
			// A queued instance is reinitialised through Init; otherwise the constructor sets the
			// same three fields.
			if (pool.Count > 0)
			{
				result = pool.Dequeue();
				result.Init(spline, duration, rotateToPath);
			}
			else
			{
				result = new BezierSplineLocalMoveQuadratic(spline, duration, rotateToPath);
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

		protected void Init(BezierSplineQuadratic spline, float duration, bool rotateToPath = false)
		{
			base.Init(duration);
			this.spline = spline;
			this.rotateToPath = rotateToPath;
		}

		public override void OnEnter(GameObject newTarget)
		{
			base.OnEnter(newTarget);
			// Without a target, targetTransform is cleared, so later Updates advance only the base
			// timing.
			if (target == null)
			{
				if (Debug.isDebugBuild) {
					Debug.LogError("BezierSplineLocalMoveQuadratic require game object target.");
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
				Vector3 position;
				// The tangent is needed only for the heading, so without rotateToPath the cheaper
				// value-only call is used.
				if (rotateToPath)
				{
					Vector3 tangent;
					MathUtils.GetBezierSplineValueAndDerivative(spline, timeRate, out position, out tangent);
					Quaternion newRotation = Quaternion.Euler(0,0, MathUtils.GetAngleFromUp(tangent));
					// This writes local rotation, as AdjustRotation does, so the heading follows
					// the local path.
					targetTransform.localRotation = newRotation;
				}
				else
				{
					position = MathUtils.BezierSplineValue(spline, timeRate);
				}

				targetTransform.localPosition = position;
			}
		}

		private void AdjustRotation()
		{
			// The heading is set from the derivative at 0, so the target faces along the path
			// before the first Update.
			Vector3 tangent = MathUtils.BezierSplineDerivative1(spline, 0f);
			targetTransform.localRotation = Quaternion.Euler(0,0, MathUtils.GetAngleFromUp(tangent));
		}

		private static PooledQueue<BezierSplineLocalMoveQuadratic> pool = new PooledQueue<BezierSplineLocalMoveQuadratic>();
	}
}
