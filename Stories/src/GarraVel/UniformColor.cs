/*
 * Animates a color property of the target renderer's material from a given start color to a given
 * end color, and pools its instances. The constructor or Init turns the property name into a
 * shader property id once. OnEnter picks up the renderer's material, copying it first if
 * copyMaterial is set. Each Update writes the lerp between source and target by timeRate into that
 * property.
 */
using System.Diagnostics;

using Debug = UnityEngine.Debug;

namespace GarraVel
{
    // Animates color uniform of a shader for every change.
    public class UniformColor : ActionInterval
    {
        protected UniformColor(UnityEngine.Color from, UnityEngine.Color to,
            float _duration, string propertyName, bool copyMaterial)
            : base(_duration)
        {
            sourceValue = from;
            targetValue = to;

            this.copyMaterial = copyMaterial;
            // Converting the name to an id once avoids a string lookup on every SetColor call.
            propertyId = UnityEngine.Shader.PropertyToID(propertyName);
        }

        public UnityEngine.Color targetValue { get; private set; }
        public UnityEngine.Color sourceValue { get; private set; }

        public static UniformColor Get(UnityEngine.Color from, UnityEngine.Color to,
            float _duration, string propertyName, bool copyMaterial)
        {
            UniformColor res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                res.Init(from, to, _duration, propertyName, copyMaterial);
            }
            else
            {
                res = new UniformColor(from, to, _duration, propertyName, copyMaterial);
            }

            return res;
        }

        public override void Clean()
        {
            base.Clean();

            UnityEngine.Color zero = UnityEngine.Color.black;

            // Resets only the colors. material, propertyId and copyMaterial remain; Init sets the
            // last two again, and OnEnter reassigns the material when it has a target.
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
        
        protected void Init(UnityEngine.Color from, UnityEngine.Color to,
            float _duration, string propertyName, bool copyMaterial)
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
                    UnityEngine.Debug.LogError("UniformColor action require game object target.");
                }

                UnityEngine.Color zero = UnityEngine.Color.black;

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

            // Color.Lerp clamps timeRate to [0, 1]. From black to white with a timeRate of 0.25,
            // the property becomes (0.25, 0.25, 0.25, 1).
            UnityEngine.Color color = UnityEngine.Color.Lerp(sourceValue, targetValue, timeRate);
        
            material.SetColor(propertyId, color);
        }

        private void GetMaterial()
        {
            UnityEngine.Renderer renderer = target.GetComponent<UnityEngine.Renderer>();
            if (copyMaterial)
            {
                // The copy is assigned back as the renderer's shared material, so the animation
                // affects only this renderer. Each OnEnter with copying makes a new copy.
                material = new UnityEngine.Material(renderer.sharedMaterial);
                renderer.sharedMaterial = material;
            }
            else
            {
                // Without copying, the shared material is edited in place, so every renderer that
                // uses it changes too.
                material = renderer.sharedMaterial;
            }
        }

        private bool copyMaterial;
        private UnityEngine.Material material;
        private int propertyId;

        private static PooledQueue<UniformColor> _pool = new PooledQueue<UniformColor>();
    }
}
