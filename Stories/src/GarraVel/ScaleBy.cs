using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Scales target by specified offset.
	/// </summary>
	/// <remarks>
	/// Popular use: Tile scales up on selection.
	/// </remarks>
	public class ScaleBy : ActionInterval
	{	
		// Offset to add or multiply scale
		public Vector3 offsetScale { get; protected set; }

		// If true multiplication, if false addition
		private bool mult;

		// Base state
		public Vector3 originalScale { get; protected set; }
		private Transform targetTransform;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="scale">Specify scale multiple or offset amount to add to origin.</param>
		/// <param name="_duration">Duration of action in seconds.</param>
		/// <param name="_mult">Multiply the original scale if true, add the offset otherwise (default is false).</param>
		protected ScaleBy (Vector3 scale, float _duration, bool _mult = false)
			: base (_duration)
		{
			this.offsetScale = scale;
			this.mult = _mult;
		}

		// Pooling
		static PooledQueue<ScaleBy> _pool = new PooledQueue<ScaleBy> ();

		/// <summary>
		/// Create instance with poll.
		/// </summary>
		/// <param name="scale">Specify scale multiple or offset amount to add to origin.</param>
		/// <param name="_duration">Duration of action in seconds.</param>
		/// <param name="_mult">Multiply the original scale if true, add the offset otherwise (default is false).</param>
		public static ScaleBy Get (Vector3 scale, float _duration, bool _mult = false)
		{
			ScaleBy res;

			if (_pool.Count > 0) {
				res = _pool.Dequeue ();
				res.Init (scale, _duration, _mult);
			} else {
				res = new ScaleBy (scale, _duration, _mult);
			}
			return res;
		}

		public override void Clean ()
		{
			base.Clean ();
			Vector3 zero = Vector3.zero;
			this.originalScale = zero;
			this.offsetScale = zero;
			// Resets to additive mode so a pooled instance does not keep the previous mode.
			this.mult = false;
		}

		public override bool GiveBack ()
		{
			if (base.GiveBack ()) {
				_pool.Enqueue (this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reset the specified action with new settings. Concrete subclasses should provide their own transform-specific Init method.
		/// </summary>
		/// <param name="scale">Specify scale amount multiple or add to original.</param>
		/// <param name="_duration">New duration.</param>
		/// <param name="_mult">Multiply the original scale if true, add the offset otherwise.</param>
		protected void Init (Vector3 scale, float _duration, bool _mult = false)
		{
			base.Init (_duration);
			this.offsetScale = scale;
			this.mult = _mult;
		}

		/// <summary>
		/// Enter the new target.
		/// </summary>
		/// <param name="newTarget">New target.</param>
		public override void OnEnter (GameObject newTarget)
		{
			base.OnEnter (newTarget);

			if (this.target == null) {

				if (Debug.isDebugBuild)
					Debug.LogError ("ScaleBy require game object target.");

				targetTransform = null;
			} else {

				targetTransform = this.target.transform;
				originalScale = targetTransform.localScale;
			}
		}

		/// <summary>
		/// Called once per frame.
		/// </summary>
		/// <param name="timeRate">Time rate.</param>
		public override void Update (float timeRate)
		{
			base.Update (timeRate);
			if (targetTransform == null)
				return;

			if (mult) {
				
				Vector3 tmp = originalScale;
				// Multiplies each component, not a matrix scale.
				tmp.Scale (offsetScale);
				targetTransform.localScale = MathUtils.Interpolate (originalScale, tmp, timeRate);
			} else {
				
				// Additive mode. Example: original (1, 1, 1) plus offset (0.5, 0.5, 0) at 0.5
				// gives (1.25, 1.25, 1).
				targetTransform.localScale = originalScale + offsetScale * timeRate;
			}
		}
	}
}
