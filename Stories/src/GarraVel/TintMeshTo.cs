/*
 * Animates the vertex colors of the target's mesh toward a target color, painting every vertex
 * with the same interpolated color. OnEnter takes the mesh from the target's MeshFilter and uses
 * the first vertex color as the start color, or black if the mesh has no colors. Update lerps from
 * that color by timeRate and writes the result back to all vertices. With noAlpha set, the first
 * vertex's current alpha is kept in both endpoints, so only RGB changes. Instances are pooled like
 * the other actions.
 */
using System.Diagnostics;

using Debug = UnityEngine.Debug;

namespace GarraVel
{
    // Animates mesh colors from current to the target.
    public class TintMeshTo : ActionInterval
    {
        protected TintMeshTo(UnityEngine.Color color, float _duration, bool noAlpha)
			: base(_duration)
		{
			targetColor = color;
            this.noAlpha = noAlpha;
        }
        
        public UnityEngine.Color targetColor { get; protected set; } // Color component an object tints to.
        public UnityEngine.Color originalColor { get; protected set; } // Original Color component of an object before tints.

        public static TintMeshTo Get(UnityEngine.Color color, float _duration, bool noAlpha)
        {
            TintMeshTo res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                res.Init(color, _duration, noAlpha);
            }
            else
            {
                res = new TintMeshTo(color, _duration, noAlpha);
            }

            return res;
        }

        public static TintMeshTo Get(UnityEngine.Color color, float _duration)
        {
            return Get(color, _duration, false);
        }

        public override void Clean()
        {
            base.Clean();

            UnityEngine.Color zero = UnityEngine.Color.black;

            originalColor = zero;
            targetColor = zero;

            // Drops the mesh reference. noAlpha is not reset here; Init sets it again.
            mesh = null;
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

        protected void Init(UnityEngine.Color color, float _duration, bool noAlpha)
        {
            base.Init(_duration);

            targetColor = color;
            this.noAlpha = noAlpha;
        }

        public override void OnEnter(UnityEngine.GameObject newTarget)
        {
            base.OnEnter(newTarget);

            if (target == null)
            {
                if (UnityEngine.Debug.isDebugBuild)
                {
                    UnityEngine.Debug.LogError("TintMeshTo require game object target.");
                }

                mesh = null;
                return;
            }

            UnityEngine.MeshFilter meshFilter = target.GetComponent<UnityEngine.MeshFilter>();
            
            // Unity's object bool check is false for a missing or destroyed component.
            if (meshFilter)
            {
                // MeshFilter.mesh gives this filter its own mesh instance on first access, so the
                // color writes do not alter the shared mesh asset.
                mesh = meshFilter.mesh;
            }

            UnityEngine.Color[] colors = mesh ? mesh.colors : null;
            // Only the first vertex color is sampled, so a mesh with varied vertex colors
            // collapses to one color as soon as Update runs.
            originalColor = (colors != null && colors.Length > 0) ? colors[0] :
                UnityEngine.Color.black;
        }
        
        public override void Update(float timeRate)
        {
            base.Update(timeRate);

            if (mesh)
            {
                // Mesh.colors returns a copy, which is why the modified array is assigned back
                // below.
                UnityEngine.Color[] colors = mesh.colors;
                // A mesh without vertex colors returns an empty array, and nothing is written in
                // that case.
                if (colors != null && colors.Length > 0)
                {
                    if (noAlpha)
                    {
                        float alpha = colors[0].a;

                        UnityEngine.Color col = originalColor;
                        col.a = alpha;
                        originalColor = col;

                        col = targetColor;
                        col.a = alpha;
                        targetColor = col;
                    }

                    UnityEngine.Color resultColor = UnityEngine.Color.Lerp(originalColor,
                        targetColor, timeRate);
                    
                    for (int i = 0, count = colors.Length; i < count; ++i)
                    {
                        colors[i] = resultColor;
                    }

                    mesh.colors = colors;
                }
            }
        }

        private bool noAlpha;
        private UnityEngine.Mesh mesh;

        private static PooledQueue<TintMeshTo> _pool = new PooledQueue<TintMeshTo>();
    }
}
