/*
 * Loops a shader Vector4 property on the renderer's material between from and to, feeding a blend
 * rate from a repeating two-step sequence that begins partway through at startTimeRate.
 */
using UnityEngine;
using GarraVel;

[ExecuteInEditMode]
public class AnimateUniformVector4 : MonoBehaviour
{
	public Renderer renderer;
	public string propertyName = "_texcoordOffset";
	public Vector4 from;
	public Vector4 to;
	public float duration = 1f;
	public bool copyMaterial = true;
	
	private Material material;
	private int propertyId;
	
	private ActionHolder action;
	
	public float startTimeRate;
	
	void Awake ()
	{
		// With copyMaterial set, the renderer gets its own material copy, so other renderers
		// sharing the original material keep their values.
		if (copyMaterial)
		{
			material = new Material(renderer.sharedMaterial);
			renderer.sharedMaterial = material;
		}
		else
		{
			material = renderer.sharedMaterial;
		}
		
		propertyId = Shader.PropertyToID(propertyName);
	}
	
	void Start ()
	{
		// The two steps split one duration. For example, startTimeRate 0.25 and duration 1 give
		// timeOff 0.25 and timeOn 0.75, so each loop lasts one duration.
		var timeOff = startTimeRate * duration;
		var timeOn = duration - timeOff;
		var func = RepeatForever.Get
			(
				Sequence.Get
				(
					UpdateValue.Get(startTimeRate, 1f, timeOn, UpdateProperty),
					UpdateValue.Get(0f, startTimeRate, timeOff, UpdateProperty)
				)
			);
		
		action.StartAction(func, gameObject);
	}
	
	void OnDestroy ()
	{
		action.CancelAction();
	}
	
	private void UpdateProperty (float rate)
	{
		var newVec = Vector4.Lerp(from, to, rate);
		material.SetVector(propertyId, newVec);
	}
}
