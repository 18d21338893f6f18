/*
 * Plays a layered background transition in which each layer pairs an image-colour fade with a
 * rotation, started together after a per-layer delay. fadeAnimations, rotateAnimations and
 * fadeDelays are read as parallel arrays by index, so the last two need at least as many entries
 * as fadeAnimations. The inherited onComplete is raised through a one-shot hook on layer 0: on its
 * rotation when going in, and on its fade when going out.
 */
namespace Stories {
    using UnityEngine;
    using DG.Tweening;
    using GarraVel;

    public class UIBackgroundDreamEffectTransition : UIBackgroundTransition
    {

        public TweenImageColor[] fadeAnimations;
        public TweenTransformRotation[] rotateAnimations;

        public float[] fadeDelays;

        public override void StartIn(bool instant = false)
        {
            for (int i = 0; i < fadeAnimations.Length; ++i)
            {
                TweenImageColor fadeIn = fadeAnimations[i];
                TweenTransformRotation rotate = rotateAnimations[i];

                fadeIn.Reset();
                rotate.Reset();

                // A delay of zero or less starts the pair at once. A positive delay defers both
                // tweens through Delayed.Call.
                if(fadeDelays[i] > 0)
                {
                    Delayed.Call(fadeDelays[i], () => {
                        fadeIn.StartIn();
                        rotate.StartIn();
                    });
                
                }
                else
                {
                    fadeIn.StartIn();
                    rotate.StartIn();
                }

                // Only layer 0 reports completion. The hook clears itself so onComplete fires once
                // per StartIn.
                if(i == 0)
                {
                    rotate.onComplete = () => {
                        rotate.onComplete = null;
                        if(this.onComplete != null )
                        {
                            this.onComplete();
                        }
                    };
                }
            }
        }

        public override void StartOut(bool instant = false)
        {

            for (int i = 0; i < fadeAnimations.Length; ++i)
            {
                // Layers are taken in reverse, but delays are still read by i. With three layers
                // and delays 0, 0.5 and 1, layer 2 starts at once, layer 1 after 0.5 and layer 0
                // after 1.
                var index = fadeAnimations.Length - i - 1;

                var fadeOut = fadeAnimations[index];
                var rotate = rotateAnimations[index];

                // Each layer is first snapped to its in state, so the out animation starts from
                // the same place every time.
                fadeOut.FastForwardIn(false);
                rotate.FastForwardIn(false);

                if (fadeDelays[i] > 0f)
                {
                    Delayed.Call(fadeDelays[i], () => {
                        fadeOut.StartOut();
                        rotate.StartOut();
                    });

                }
                else
                {
                    fadeOut.StartOut();
                    rotate.StartOut();
                }

                // The last loop pass handles index 0, so completion follows layer 0's fade-out.
                if (i == fadeAnimations.Length - 1)
                {
                    fadeOut.onComplete = () => {
                        fadeOut.onComplete = null;

                        if (this.onComplete != null)
                        {
                            this.onComplete();
                        }
                    };
                }
            }
        }
    }
}
