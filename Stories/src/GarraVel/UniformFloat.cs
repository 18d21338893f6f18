/*
 * Animates a float property of the target renderer's material from a given start value to a given
 * end value, and pools its instances. The property name becomes a shader property id in the
 * constructor or in Init. OnEnter picks up the renderer's material, copying it first if
 * copyMaterial is set. Each Update writes the lerp between source and target by timeRate into that
 * property.
 */
using System.Diagnostics;

using Debug = UnityEngine.Debug;

namespace GarraVel
{
    // Animates float uniform of a shader for every change.
    public class UniformFloat : ActionInterval
    {
        protected UniformFloat(float from, float to, float _duration, string propertyName,
            bool copyMaterial)
            : base(_duration)
        {
            sourceValue = from;
            targetValue = to;
            
            this.copyMaterial = copyMaterial;
            // Resolved once, so each SetFloat call uses the integer id instead of the name.
            propertyId = UnityEngine.Shader.PropertyToID(propertyName);
        }

        public float targetValue { get; private set; }
        public float sourceValue { get; private set; }

        public static UniformFloat Get(float from, float to, float _duration, string propertyName,
            bool copyMaterial)
        {
            UniformFloat res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                res.Init(from, to, _duration, propertyName, copyMaterial);
            }
            else
            {
                res = new UniformFloat(from, to, _duration, propertyName, copyMaterial);
            }

            return res;
        }
                
        public override void Clean()
        {
            base.Clean();

            // Resets only the two values. material, the property id and copyMaterial stay until
            // the next Init and OnEnter set them.
            float zero = 0f;

            sourceValue = zero;
            targetValue = zero;
        }

        public override bool GiveBack()
        {
            if (base.GiveBack())
            {
                _pool.Enqueue(this);
                return true;
            }
            return false;
        }

        protected void Init(float from, float to, float _duration, string propertyName,
            bool copyMaterial)
        {
            base.Init(_duration);

            sourceValue = from;
            targetValue = to;
            
            this.copyMaterial = copyMaterial;
            propertyId = UnityEngine.Shader.PropertyToID(propertyName);
        }

        public override void OnEnter(UnityEngine.GameObject newTarget)
        {
            base.OnEnter(newTarget);

            if (target == null)
            {
                if (UnityEngine.Debug.isDebugBuild)
                {
                    UnityEngine.Debug.LogError("UniformFloat action require game object target.");
                }

                // Without a target, both endpoints are zeroed and no material is looked up.
                float zero = 0f;

                sourceValue = zero;
                targetValue = zero;

                return;
            }

            GetMaterial();
        }

        public override void Update(float timeRate)
        {
            base.Update(timeRate);

            if (material == null)
            {
                return;
            }

            // Mathf.Lerp clamps timeRate to [0, 1]. From 2 to 6, a timeRate of 0.25 gives 3, and
            // any timeRate above 1 gives 6.
            float currentValue = UnityEngine.Mathf.Lerp(sourceValue, targetValue, timeRate);

            material.SetFloat(propertyId, currentValue);
        }

        private void GetMaterial()
        {
            UnityEngine.Renderer renderer = target.GetComponent<UnityEngine.Renderer>();
            if (copyMaterial)
            {
                // The copy becomes this renderer's shared material, so only this renderer is
                // affected. Every OnEnter with copying makes a fresh copy.
                material = new UnityEngine.Material(renderer.sharedMaterial);
                renderer.sharedMaterial = material;
            }
            else
            {
                // Otherwise the shared material is changed in place, which also changes every
                // other renderer that uses it.
                material = renderer.sharedMaterial;
            }
        }

        private bool copyMaterial;
        private UnityEngine.Material material;
        private int propertyId;

        private static PooledQueue<UniformFloat> _pool = new PooledQueue<UniformFloat>();
    }
}
