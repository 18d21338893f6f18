// Stand-in for the Spine Unity runtime (Spine.Unity, Spine.Unity.Modules): SkeletonGraphic, SkeletonGraphicMultiObject
// and AnimationReferenceAsset. No mesh is built; the animation state is kept and advanced each frame, colour is
// kept by the UI graphic base.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>A skeleton drawn as a UI graphic.</summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        AnimationState state;

        public AnimationState AnimationState
        {
            get { return state ?? (state = new AnimationState()); }
        }

        /// <summary>Drops the animation state; a new one is built on next use.</summary>
        public void Clear()
        {
            state = null;
        }

        void Update()
        {
            if (state != null) state.Update(Time.deltaTime);
        }
    }

    /// <summary>Names one animation of a skeleton, usable where an Animation is expected.</summary>
    public class AnimationReferenceAsset : ScriptableObject
    {
        [SerializeField] protected string animationName;
        [SerializeField] protected float duration;

        Animation animation;

        public Animation Animation
        {
            get
            {
                if (animation == null)
                {
                    animation = new Animation(string.IsNullOrEmpty(animationName) ? name : animationName, duration);
                }
                return animation;
            }
        }

        public static implicit operator Animation(AnimationReferenceAsset asset)
        {
            return asset.Animation;
        }
    }
}

namespace Spine.Unity.Modules
{
    /// <summary>A skeleton drawn through several UI canvas renderers.</summary>
    public class SkeletonGraphicMultiObject : MonoBehaviour
    {
        readonly List<CanvasRenderer> renderers = new List<CanvasRenderer>();

        /// <summary>The renderers the skeleton's parts are drawn with.</summary>
        public List<CanvasRenderer> canvasRenderers
        {
            get { return renderers; }
        }

        AnimationState state;

        public AnimationState AnimationState
        {
            get { return state ?? (state = new AnimationState()); }
        }

        /// <summary>Drops the animation state; a new one is built on next use.</summary>
        public void Clear()
        {
            state = null;
        }

        void Update()
        {
            if (state != null) state.Update(Time.deltaTime);
        }
    }
}
