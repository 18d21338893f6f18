/*
 * Animates the effectColor of a UI Shadow component found on the target, from its color at entry
 * toward a target color, and pools its instances. OnEnter looks up the Shadow and captures its
 * current color. Each Update lerps between the captured color and the target color by timeRate,
 * and does nothing when no Shadow was found. With noAlpha set, only the RGB channels change and
 * the effect keeps its current alpha.
 */
using System.Diagnostics;

using Debug = UnityEngine.Debug;

namespace GarraVel
{
    // Apply tint effect for target.
    public class TintEffect : ActionInterval
    {
        protected TintEffect(UnityEngine.Color color, float _duration, bool noAlpha)
            : base(_duration)
        {
            targetColor = color;
            this.noAlpha = noAlpha;
        }

        public UnityEngine.Color targetColor { get; protected set; }
        public UnityEngine.Color originalColor { get; protected set; }

        public static TintEffect Get(UnityEngine.Color color, float _duration, bool noAlpha)
        {
            TintEffect res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                res.Init(color, _duration, noAlpha);
            }
            else
            {
                res = new TintEffect(color, _duration, noAlpha);
            }

            return res;
        }

        public static TintEffect Get(UnityEngine.Color color, float _duration)
        {
            return Get(color, _duration, false);
        }

        public override void Clean()
        {
            base.Clean();

            // Both colors are reset to black. noAlpha is left as it is, and the next Init
            // overwrites it.
            UnityEngine.Color zero = UnityEngine.Color.black;

            originalColor = zero;
            targetColor = zero;

            effect = null;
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
                    UnityEngine.Debug.LogError("TintEffect require game object target.");
                }

                effect = null;
                return;
            }

            effect = target.GetComponentByInterface<UnityEngine.UI.Shadow>();

            // Falls back to transparent black when the target has no Shadow; Update then skips all
            // writes because effect is null.
            originalColor = UnityEngine.Color.clear;

            if (effect != null)
            {
                originalColor = effect.effectColor;
            }
        }

        public override void Update(float timeRate)
        {
            base.Update(timeRate);

            if (effect != null)
            {
                UpdateEffect(timeRate);
            }
        }

        private void UpdateEffect(float timeRate)
        {
            // Each call copies the effect's current alpha into both endpoints, so the lerp leaves
            // alpha unchanged. For example, with alpha 0.4 both colors get a = 0.4, and the result
            // keeps a = 0.4.
            if (noAlpha)
            {
                float alpha = effect.effectColor.a;

                UnityEngine.Color col = originalColor;
                col.a = alpha;
                originalColor = col;

                col = targetColor;
                col.a = alpha;
                targetColor = col;
            }

            // Color.Lerp clamps timeRate to [0, 1], so values outside that range give the start
            // color or the target color.
            effect.effectColor = UnityEngine.Color.Lerp(originalColor, targetColor, timeRate);
        }

        private bool noAlpha;
        private UnityEngine.UI.Shadow effect;

        private static PooledQueue<TintEffect> _pool = new PooledQueue<TintEffect>();
    }
}
