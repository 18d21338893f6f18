/*
 * Fades an overlay image in and out on FADE_IN and FADE_OUT events, and reports completion with
 * FADE_IN_COMPLETE and FADE_OUT_COMPLETE. The overlay object starts inactive, is activated before
 * fading in, and is deactivated after fading out.
 */
using AppTemplateMaxi;
using GarraVel;
using UnityEngine;
using Event = GarraVel.Event;

namespace Stories
{
    public class UIViewTransitionManager : MonoBehaviour
    {
        public ComponentsProvider componentProvider;
        public TweenImageColor tweenImageColor;

        protected IEventDispatcher eventDispatcher;

        private void Awake()
        {
            eventDispatcher = componentProvider.components.TryGet<IEventDispatcher>();
            eventDispatcher.Register("FADE_IN", OnFadeInHandler);
            eventDispatcher.Register("FADE_OUT", OnFadeOutHandler);

            tweenImageColor.gameObject.SetActive(false);
        }

        private void OnFadeOutHandler(Event obj)
        {
            // Fast-forwarding in first makes the fade out start from the fully faded-in state,
            // even if a fade in is still running.
            tweenImageColor.FastForwardIn(false);
            tweenImageColor.StartOut();
            // Each handler replaces onComplete, so only the latest fade reports completion.
            tweenImageColor.onComplete = () =>
            {
                tweenImageColor.gameObject.SetActive(false);
                eventDispatcher.Dispatch(new GameplayOverlayFadeEvent("FADE_OUT_COMPLETE"));
            };
        }

        private void OnFadeInHandler(Event obj)
        {
            tweenImageColor.gameObject.SetActive(true);
            tweenImageColor.Reset();
            tweenImageColor.StartIn();
            tweenImageColor.onComplete = () =>
            {
                eventDispatcher.Dispatch(new GameplayOverlayFadeEvent("FADE_IN_COMPLETE"));
            };
        }

        private void OnDestroy()
        {
            eventDispatcher.Unregister("FADE_IN", OnFadeInHandler);
            eventDispatcher.Unregister("FADE_OUT", OnFadeOutHandler);
        }
    }
}
