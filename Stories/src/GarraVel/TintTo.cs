/*
 * Animates the color of whichever color-bearing components the target has: an ISprite found by
 * interface, a SpriteRenderer, a UI Graphic, or, for a CanvasGroup, only its alpha. OnEnter caches
 * all four lookups and takes the start color from the first one present, in that order. Update
 * lerps from that color toward the target by timeRate. The ISprite is updated on its own, followed
 * by at most one of the SpriteRenderer, Graphic and CanvasGroup, in that priority. noAlpha keeps
 * each component's current alpha, so only RGB changes.
 */
using System.Diagnostics;

using Debug = UnityEngine.Debug;

namespace GarraVel
{
    // Color/Alpha animation action. Animates the color property of a renderer or UI.Graphic component.
    public class TintTo : ActionInterval
    {
        protected TintTo(UnityEngine.Color color, float _duration, bool noAlpha)
            : base(_duration)
        {
            targetColor = color;
            this.noAlpha = noAlpha;
        }
        
        public UnityEngine.Color targetColor { get; protected set; } // Color component an object tints to.
        public UnityEngine.Color originalColor { get; protected set; } // Original Color component of an object before tints.

        public static TintTo Get(UnityEngine.Color color, float _duration, bool noAlpha)
        {
            TintTo res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                res.Init(color, _duration, noAlpha);
            }
            else
            {
                res = new TintTo(color, _duration, noAlpha);
            }

            return res;
        }

        public static TintTo Get(UnityEngine.Color color, float _duration)
        {
            return Get(color, _duration, false);
        }

        public override void Clean()
        {
            base.Clean();

            UnityEngine.Color zero = UnityEngine.Color.black;

            originalColor = zero;
            targetColor = zero;

            // Clearing the cached components leaves a pooled instance with no references to
            // components of its previous target.
            widget = null;
            spriteRenderer = null;
            graphic = null;
            canvasGroup = null;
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
                    UnityEngine.Debug.LogError("TintTo require game object target.");
                }
                // Unlike the other cases, this leaves the cached components as they were. After
                // Clean they are all null, so Update writes nothing.
                return;
            }

            widget = target.GetComponentByInterface<ISprite>();
            spriteRenderer = target.GetComponent<UnityEngine.SpriteRenderer>();
            graphic = target.GetComponent<UnityEngine.UI.Graphic>();
            canvasGroup = target.GetComponent<UnityEngine.CanvasGroup>();

            // Transparent black is used when none of the four components exists.
            originalColor = UnityEngine.Color.clear;

            if (widget != null)
            {
                originalColor = widget.color;
            }
            else if (spriteRenderer != null)
            {
                originalColor = spriteRenderer.color;
            }
            else if (graphic)
            {
                originalColor = graphic.color;
            }
            else if (canvasGroup)
            {
                // A CanvasGroup has only alpha, so that alpha is spread into all four channels:
                // alpha 0.5 gives (0.5, 0.5, 0.5, 0.5).
                originalColor = UnityEngine.Color.white * canvasGroup.alpha;
            }
        }

        public override void Update(float timeRate)
        {
            base.Update(timeRate);

            // Checked separately from the chain below. A target with both an ISprite and, say, a
            // Graphic gets both tinted, with the start color taken from the ISprite.
            if (widget != null)
            {
                UpdateWidget(timeRate);
            }

            // Only one of these three is tinted, even if the target has several of them.
            if (spriteRenderer != null)
            {
                UpdateSpriteRenderer(timeRate);
            }
            else if (graphic)
            {
                UpdateGraphic(timeRate);
            }
            else if (canvasGroup)
            {
                UpdateCanvasGroup(timeRate);
            }
        }

        private void UpdateGraphic(float timeRate)
        {
            if (noAlpha)
            {
                // The current alpha is copied into both stored endpoints on every call, so it
                // survives the lerp, and later calls keep using the rewritten endpoints.
                float alpha = graphic.color.a;

                UnityEngine.Color col = originalColor;
                col.a = alpha;
                originalColor = col;

                col = targetColor;
                col.a = alpha;
                targetColor = col;
            }

            graphic.color = UnityEngine.Color.Lerp(originalColor, targetColor, timeRate);
        }

        private void UpdateCanvasGroup(float timeRate)
        {
             // Only alpha is animated, and noAlpha has no effect here. For example, a start alpha
             // of 0.5, a target alpha of 0 and a timeRate of 0.5 give 0.25.
             canvasGroup.alpha = UnityEngine.Mathf.Lerp(originalColor.a, targetColor.a, timeRate);
        }

        private void UpdateSpriteRenderer(float timeRate)
        {
            if (noAlpha)
            {
                float alpha = spriteRenderer.color.a;

                UnityEngine.Color col = originalColor;
                col.a = alpha;
                originalColor = col;

                col = targetColor;
                col.a = alpha;
                targetColor = col;
            }

            spriteRenderer.color = UnityEngine.Color.Lerp(originalColor, targetColor, timeRate);
        }

        private void UpdateWidget(float timeRate)
        {
            if (noAlpha)
            {
                float alpha = widget.color.a;

                UnityEngine.Color col = originalColor;
                col.a = alpha;
                originalColor = col;

                col = targetColor;
                col.a = alpha;
                targetColor = col;
            }

            widget.color = UnityEngine.Color.Lerp(originalColor, targetColor, timeRate);
        }

        private bool noAlpha;
        private ISprite widget;
        private UnityEngine.SpriteRenderer spriteRenderer;
        private UnityEngine.UI.Graphic graphic;
        private UnityEngine.CanvasGroup canvasGroup;

        private static PooledQueue<TintTo> _pool = new PooledQueue<TintTo>();
    }
}
