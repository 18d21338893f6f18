/*
 * Plays a box entrance made of two tweens, one resizing a rect and one moving an object. Awake
 * sizes both from the current layout, and Play activates the object and starts both tweens.
 * Completion is reported through onComplete when the position tween finishes.
 */
using System;
using Stories;
using UnityEngine;

namespace Stories
{
    public class HeartbeatAnimation : MonoBehaviour, IBoxAnimation
    {
        public Action onComplete { get; set; }

        public TweenRectTransformSize tweenSize;
        public TweenPosition tweenPosition;

        public bool IsAnimating()
        {
            return tweenSize.isPlaying;
        }

        public bool IsValid()
        {
            return tweenSize != null && tweenPosition != null;
        }

        private void Awake()
        {
            tweenSize.startRight = ((RectTransform) transform).rect.width;
            // The move ends at the box width plus the mover's own width, keeping the original y
            // and z; e.g. a 300-wide box and an 80-wide mover give an end x of 380.
            tweenPosition.endPosition = new Vector3(((RectTransform) transform).rect.width +
                                                    ((RectTransform) tweenPosition.transform).rect.width,
                tweenPosition.endPosition.y, tweenPosition.endPosition.z);
        }

        public void Play()
        {
            gameObject.SetActive(true);
            tweenSize.StartIn();
            tweenPosition.StartIn();
            tweenPosition.onComplete = () => { GarraVel.DataUtils.SafeCall(onComplete); };
        }

        GameObject IBoxAnimation.gameObject => gameObject;
        Transform IBoxAnimation.transform => transform;
    }
}
