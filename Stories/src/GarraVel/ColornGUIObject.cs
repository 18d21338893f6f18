/*
 * Fades a color from the target's current value to targetColor over the action's duration. OnEnter
 * picks one color source, in this order: an IColorWidget on the target, its Renderer's material, a
 * Light, and then an IColorWidget in its children. The first one found is stored, with its current
 * color as originalColor. Update interpolates between the two colors by the time rate and writes
 * the result to that single source.
 */
using UnityEngine;

namespace GarraVel
{
	public class ColornGUIObject : ActionInterval
	{
		public Color targetColor { get; protected set; }

		public Color originalColor { get; protected set; }

		private IColorWidget targetWidget;
		private Material targetMaterial;
		private Light targetLight;

		protected ColornGUIObject(Color color, float duration) : base(duration)
		{
			this.targetColor = color;
		}

		public static ColornGUIObject Get(Color color, float duration)
		{
			ColornGUIObject result;
			if (pool.Count > 0)
			{
				result = pool.Dequeue();
				result.Init(color, duration);
			}
			else
			{
				result = new ColornGUIObject(color, duration);
			}
			return result;
		}

		public override void Clean()
		{
			// Both colors are reset to white before the base clean runs.
			Color white = Color.white;
			this.originalColor = white;
			this.targetColor = white;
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

		protected void Init(Color color, float _duration)
		{
			base.Init(_duration);
			targetColor = color;
		}

		public override void OnEnter(GameObject newTarget)
		{
			base.OnEnter(newTarget);

			if (target == null)
			{
				if (Debug.isDebugBuild)
				{
					Debug.LogError("ColornGUIObject require game object target.");
				}
				targetWidget = null;
				targetMaterial = null;
				targetLight = null;
				return;
			}

			// The cached sources are cleared first, so a reused instance never writes to a source
			// found on an earlier target.
			targetWidget = null;
			targetMaterial = null;
			targetLight = null;
			IColorWidget colorWidget = target.GetComponentByInterface<IColorWidget>();
			if (colorWidget != null)
			{
				this.targetWidget = colorWidget;
				this.originalColor = colorWidget.color;
				return;
			}

			Material material;
			Renderer renderer = target.GetComponent<Renderer>();
			if (renderer != null && (material = renderer.material) != null)
			{
				this.targetMaterial = material;
				this.originalColor = material.color;
				return;
			}

			Light light_ = target.GetComponent<Light>();
			if (light_ != null)
			{
				this.targetLight = light_;
				this.originalColor = light_.color;
				return;
			}
			colorWidget = target.GetComponentByInterfaceInChildren<IColorWidget>();
			if (colorWidget != null)
			{
				this.targetWidget = colorWidget;
				this.originalColor = colorWidget.color;
				return;
			}

			OnEnterDebug();
		}

		/// <summary>
		/// The Conditional attributes make the compiler drop calls to this method unless
		/// UNITY_EDITOR or DEBUG is defined.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
		private void OnEnterDebug()
		{
			Debug.LogError("Target game object doesn't have UIWidget, Renderer with material or light component.");
		}

		public override void Update(float timeRate)
		{
			base.Update(timeRate);

			// For example, originalColor black (0,0,0,1), targetColor white and timeRate 0.25 give
			// (0.25,0.25,0.25,1).
			Color newColor = Color.Lerp(originalColor, targetColor, timeRate);

			// OnEnter sets at most one of these fields, so only one source is written. If none was
			// found, the frame only advances the base timing.
			if (targetWidget != null)
			{
				targetWidget.color = newColor;
			}
			else if (targetMaterial != null)
			{
				targetMaterial.color = newColor;
			}
			else if (targetLight != null)
			{
				targetLight.color = newColor;
			}
		}

		private static PooledQueue<ColornGUIObject> pool = new PooledQueue<ColornGUIObject>();
	}
}
