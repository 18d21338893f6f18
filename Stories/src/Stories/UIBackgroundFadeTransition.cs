/*
 * Wraps one image-colour tween as a background transition with the directions swapped: StartIn
 * snaps the tween to its in state and plays it out, and StartOut does the reverse. In both cases
 * the tween's completion is forwarded to the inherited onComplete, and instant skips the
 * animation.
 */
namespace Stories {
    using UnityEngine;
    using DG.Tweening;

    /*
     *      A simple fade in - fade out versin
     */
    public class UIBackgroundFadeTransition : UIBackgroundTransition
    {

        public TweenImageColor backgroundTransitionEffect;

        public override void StartIn(bool instant = false)
        {
            // Reassigned on every call, replacing whatever handler the shared tween had before.
            backgroundTransitionEffect.onComplete = () => {
                            if(this.onComplete != null )
                            {
                                this.onComplete();
                            }
            };

            // The object is activated here. The manager deactivates it again once the reveal
            // completes.
            backgroundTransitionEffect.gameObject.SetActive(true);
            backgroundTransitionEffect.FastForwardIn();

            if (instant)
            {
                backgroundTransitionEffect.FastForwardOut(true);
            } else
            {
                backgroundTransitionEffect.StartOut();
            }
        }

        public override void StartOut(bool instant = false)
        {
            backgroundTransitionEffect.onComplete = () => {
                if (this.onComplete != null)
                {
                    this.onComplete();
                }
            };

            backgroundTransitionEffect.FastForwardOut();
            if (instant)
            {
                backgroundTransitionEffect.FastForwardIn(true);
            }
            else
            {
                backgroundTransitionEffect.StartIn();
            }
        }
    }
}
