/*
 * Adapts a Unity legacy Animation component to the IBoxAnimation interface, so callers can play
 * it, poll whether it is still running, and check that a component is assigned before using it.
 */
using System;
using UnityEngine;

namespace Stories
{
    public class AnimationBoxAnimation : MonoBehaviour, IBoxAnimation
    {
        public Action onComplete { get; set; }

        public Animation animationComponent;

        public bool IsAnimating()
        {
            return animationComponent && animationComponent.isPlaying;
        }

        GameObject IBoxAnimation.gameObject => gameObject;
        Transform IBoxAnimation.transform => transform;

        public void Play()
        {
            if (animationComponent != null)
            {
                animationComponent.Play();
            }
        }

        public bool IsValid()
        {
            return animationComponent != null;
        }
    }
}
