/*
 * Moves a target's local position along one quadratic Bezier curve from a through control point c1
 * to b, optionally turning it about Z to face the direction of travel. Instances come from a
 * static pool through Get and return through GiveBack. OnEnter snaps the target to the start, and
 * Update places it at the curve point for each time rate.
 */
using UnityEngine;

namespace GarraVel
{
	public class BezierLocalMoveQuadratic : ActionInterval
	{
		private Transform targetTransform;
		private Vector3 a;
		private Vector3 c1;
		private Vector3 b;

		private Vector3 prevPosition;
		private bool rotateToPath;

		protected BezierLocalMoveQuadratic(Vector3 begin, Vector3 controlPoint1, Vector3 end, float duration, bool rotateToPath = false) : base(duration)
		{
			this.a = begin;
			this.c1 = controlPoint1;
			this.b = end;
			this.rotateToPath = rotateToPath;
		}

		public static BezierLocalMoveQuadratic Get(Vector3 begin, Vector3 controlPoint1, Vector3 end, float duration, bool rotateToPath = false)
		{
			BezierLocalMoveQuadratic result;
			// A reused instance is reset through Init, and a new one is set up by the constructor
			// with the same fields.
			if (pool.Count > 0)
			{
				result = pool.Dequeue();
				result.Init(begin, controlPoint1, end, duration, rotateToPath);
			}
			else
			{
				result = new BezierLocalMoveQuadratic(begin, controlPoint1, end, duration, rotateToPath);
			}
			return result;
		}

		public override void Clean()
		{
			base.Clean();
			this.targetTransform = null;
			this.a = this.b = this.c1 = this.prevPosition = Vector3.zero;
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

		protected void Init(Vector3 begin, Vector3 controlPoint1, Vector3 end, float duration, bool rotateToPath = false)
		{
			base.Init(duration);
			this.a = begin;
			this.c1 = controlPoint1;
			this.b = end;
			this.rotateToPath = rotateToPath;
		}

		public override void OnEnter(GameObject newTarget)
		{
			base.OnEnter(newTarget);
			// Without a target, the transform is cleared, so Update only advances the base timing
			// and moves nothing.
			if (target == null)
			{
				if (Debug.isDebugBuild) {
					Debug.LogError("BezierLocalMoveQuadratic require game object target.");
				}
				targetTransform = null;
				return;
			}
			targetTransform = target.transform;
			targetTransform.localPosition = a;
			if (rotateToPath)
			{
				// Seeding prevPosition with the start lets the first Update measure movement from
				// there.
				prevPosition = a;
				AdjustRotation();
			}
		}

		public override void Update(float timeRate)
		{
			base.Update(timeRate);

			if (targetTransform != null)
			{
				Vector3 newPosition = MathUtils.BezierQuadratic(a, c1, b, timeRate);

				if (rotateToPath)
				{
					Vector3 diff = newPosition - prevPosition;
					// Heading changes only after the point has moved more than float.Epsilon in
					// squared length since the last heading update. prevPosition advances only
					// here, so small steps add up until they count, and a zero-length direction
					// never yields an angle.
					if (diff.sqrMagnitude > float.Epsilon)
					{
						targetTransform.localRotation = Quaternion.Euler(0,0, diff.Angle2());
						prevPosition = newPosition;
					}
				}

				targetTransform.localPosition = newPosition;
			}
		}

		private void AdjustRotation()
		{
			// The initial heading points toward c1. If c1 coincides with a, it falls back to b -
			// a, and if all three coincide the rotation is left as it is.
			Vector3 diff = c1 - a;
			if (diff.sqrMagnitude <= float.Epsilon)
			{
				diff = b - a;
				if (diff.sqrMagnitude <= float.Epsilon) return;
			}

			targetTransform.localRotation = Quaternion.Euler(0,0, diff.Angle2());
		}

		private static PooledQueue<BezierLocalMoveQuadratic> pool = new PooledQueue<BezierLocalMoveQuadratic>();
	}
}
