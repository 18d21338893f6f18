/*
 * Runs the top bar of the gameplay screen: the chapter name, a tap-revealed bar that hides itself
 * two seconds after the last tap, a contextual currency box, and hiding or showing of the whole
 * bar. Most input arrives through dispatcher events registered in Awake and removed in OnDestroy.
 * OnTopClicked is the exception and is public. An animated currency update dispatches a start
 * event, then listens for count and completion events only until completion arrives. It reads the
 * currency name and value stored by earlier events.
 */
using AppTemplateMaxi;
using GarraVel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Event = GarraVel.Event;

namespace Stories
{
    public class UIGameplayTopHUD : MonoBehaviour
    {
        public ComponentsProvider componentsProvider;

        public Text bookNameText;

        public TweenBase[] clickTweens;
        public TweenBase[] contextualTweens;
        [SerializeField] private TweenPosition hidePositionTween;

        public RectTransform contextualCurrencyContainer;
        public Image contextualCurrencyImage;
        public Text contextualCurrencyText;

        /// <summary>
        /// Name stored when the box is first shown; it is sent with each animation start event.
        /// </summary>
        protected string contextualCurrencyName;

        /// <summary>
        /// Target value. Count events display it minus the event's parameter.
        /// </summary>
        protected int contextualCurrencyValue;

        protected IEventDispatcher eventDispatcher;

        /// <summary>
        /// Pending auto-hide call. It is non-null from the first tap until the first click tween
        /// completes its out playback, so it also marks the bar as shown.
        /// </summary>
        protected Sequence delayedData;
        /// <summary>
        /// Token passed to Abort to cancel that pending call.
        /// </summary>
        protected ulong delayedDataToken;

        private void Awake()
        {
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
            eventDispatcher.Register("UPDATE_CHAPTER_NAME", OnUpdateChapterName);
            eventDispatcher.Register("SHOW_CONTEXTUAL_CURRENCY_UI", OnContextualCurrencyEnable);
            eventDispatcher.Register("UPDATE_CONTEXTUAL_CURRENCY_UI", OnContextualCurrencyUpdate);
            eventDispatcher.Register("HIDE_UI_TOGGLE", OnHideUIToggle);
        }

        private void Start()
        {
            // Resetting the click tweens lets the first tap find them STOPPED and start them in.
            foreach (var tween in clickTweens)
            {
                tween.Reset();
            }
        }

        private void OnUpdateChapterName(Event e)
        {
            var evt = e as GameplayUIEvent;
            bookNameText.text = evt.chapterName;
        }

        public void OnTopClicked()
        {
            // Only a tap while no auto-hide is pending plays the tweens in. A later tap cancels
            // the pending hide. Either way the two-second timer is re-armed, so taps at 0 and 1.5
            // seconds hide the bar at 3.5.
            if (delayedData == null)
            {
                foreach (var tween in clickTweens)
                {
                    if (tween.currentState == TweenBase.TweenState.STOPPED)
                    {
                        tween.StartIn();
                    }
                }
            }
            else
            {
                delayedData.Abort(delayedDataToken);
            }

            delayedData = Delayed.Call(2f, OnAutoHideTopBar);
            delayedDataToken = delayedData.token;
        }

        private void OnAutoHideTopBar()
        {
            // Unity's overloaded null check is true once the object is destroyed, which stops a
            // late delayed call from touching dead tweens.
            if (this == null)
                return;
            foreach (var tween in clickTweens)
            {
                tween.StartOut();
            }

            // The first tween's completion stands for the whole group. Clearing delayedData there
            // lets the next tap play the tweens in again, and the handler removes itself so it
            // runs once.
            if (clickTweens.Length > 0)
            {
                clickTweens[0].onComplete = () =>
                {
                    delayedData = null;
                    clickTweens[0].onComplete = null;
                };
            }
        }

        private void OnContextualCurrencyEnable(Event e)
        {
            var evt = e as GameplayUIEvent;
            contextualCurrencyValue = evt.contextualCurrencyValue;
            DisplayContextualCurrency(evt.contextualCurrencyName, evt.contextualCurrencyValue, evt.contextualCurrencyIcon);
        }

        private void OnContextualCurrencyUpdate(Event e)
        {
            var evt = e as GameplayUIEvent;
            // An instant update rewrites only the text. contextualCurrencyValue keeps its earlier
            // value.
            if (evt.instant)
            {
                contextualCurrencyText.text = evt.contextualCurrencyValue.ToString();
            }
            else
            {
                // The event's parameter is forwarded as the amount to animate, together with the
                // stored name and the current icon.
                eventDispatcher.Dispatch(new GameplayUIEvent("START_CONTEXTUAL_CURRENCY_ANIMATION", contextualCurrencyName, evt.parameter, contextualCurrencyImage.sprite, false, false));
                eventDispatcher.Register("CONTEXTUAL_CURRENCY_COUNT", OnContextualCurrencyCount);

                eventDispatcher.Register("CONTEXTUAL_CURRENCY_COUNT_COMPLETE", OnContextualCurrencyCountComplete);

                contextualCurrencyValue = evt.contextualCurrencyValue;

                ShowContextualBox();
            }
        }

        private void OnContextualCurrencyCount(Event obj)
        {
            var evt = obj as GameplayUIEvent;
            // Example: with a value of 50, a count event with parameter 10 shows 40, and one with
            // parameter 0 shows the full 50.
            contextualCurrencyText.text = (contextualCurrencyValue - evt.parameter).ToString();
        }

        private void OnContextualCurrencyCountComplete(Event obj)
        {
            var evt = obj as GameplayUIEvent;
            // Both listeners are removed here, so the next animated update registers them afresh.
            eventDispatcher.Unregister("CONTEXTUAL_CURRENCY_COUNT", OnContextualCurrencyCount);
            eventDispatcher.Unregister("CONTEXTUAL_CURRENCY_COUNT_COMPLETE", OnContextualCurrencyCountComplete);
            HideContextualBox();
        }

        private void DisplayContextualCurrency(string contextualCurrencyName, int contextualCurrencyValue, Sprite contextualCurrencyIcon)
        {
            contextualCurrencyContainer.gameObject.SetActive(true);
            contextualCurrencyText.text = contextualCurrencyValue.ToString();
            contextualCurrencyImage.sprite = contextualCurrencyIcon;
            this.contextualCurrencyName = contextualCurrencyName;
        }

        private void ShowContextualBox()
        {
            foreach (var contextualTween in contextualTweens)
            {
                // A tween still playing out is finished at once. If that leaves it STOPPED, the
                // next check starts it in.
                if (contextualTween.currentState == TweenBase.TweenState.OUT)
                {
                    contextualTween.FastForwardOut(false);
                }

                if (contextualTween.currentState == TweenBase.TweenState.STOPPED)
                {
                    contextualTween.StartIn();
                }
            }
        }

        private void HideContextualBox()
        {
            foreach (var contextualTween in contextualTweens)
            {
                // Each tween starts out one second after the count finishes, and only if it has
                // not been moved out of STOPPED in the meantime.
                Delayed.Call(1, () =>
                {
                    // `this` converts to false after destruction, so a call that fires after
                    // teardown does nothing.
                    if (this && contextualTween.currentState == TweenBase.TweenState.STOPPED)
                    {
                        contextualTween.StartOut();
                    }
                });
            }
        }

        private void OnHideUIToggle(Event obj)
        {
            var evt = obj as HideUIEvent;
            hidePositionTween.inDuration = evt.hideSpeed;
            hidePositionTween.outDuration = evt.hideSpeed;

            // Hiding enabled plays the tween in, and any out playback still running is finished
            // first. The else branch mirrors this.
            if (evt.hideUIEnabled)
            {
                if (hidePositionTween.isPlaying && (hidePositionTween.currentState == TweenBase.TweenState.OUT))
                {
                    hidePositionTween.FastForwardOut(false);
                }

                hidePositionTween.StartIn();
            }
            else
            {
                if (hidePositionTween.isPlaying && (hidePositionTween.currentState == TweenBase.TweenState.IN))
                {
                    hidePositionTween.FastForwardIn(false);
                }

                hidePositionTween.StartOut();
            }
        }

        private void OnDestroy()
        {
            eventDispatcher.Unregister("UPDATE_CHAPTER_NAME", OnUpdateChapterName);
            eventDispatcher.Unregister("SHOW_CONTEXTUAL_CURRENCY_UI", OnContextualCurrencyEnable);
            eventDispatcher.Unregister("UPDATE_CONTEXTUAL_CURRENCY_UI", OnContextualCurrencyUpdate);
            eventDispatcher.Unregister("HIDE_UI_TOGGLE", OnHideUIToggle);

            // Cancels a pending auto-hide so it does not run after the object is gone.
            if (delayedData != null)
            {
                delayedData.Abort(delayedDataToken);
            }
        }
    }
}
