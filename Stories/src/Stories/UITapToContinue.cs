/*
 * Shows a "tap to continue" prompt once a dialog box with no options has been on screen longer
 * than delayTime. The countdown is skipped for customization boxes and when autoplay is enabled,
 * and the prompt is not shown for tutorial boxes. Init fetches the services and subscribes, and
 * Clean undoes those subscriptions. SHOW_UI_BOX stores the box event and UI_BOX_SHOWN starts the
 * countdown. Taps on UIClickArea hide the prompt and stop and reset the countdown. Update advances
 * the timer and shows the prompt once it has passed.
 */
using AppTemplateMaxi;
using GarraVel;
using UnityEngine;
using Event = GarraVel.Event;

namespace Stories
{
    public class UITapToContinue : MonoBehaviour
    {
        public float delayTime;
        [SerializeField] private ComponentsProvider componentsProvider;
        [SerializeField] private GameObject tapToContinueGO;
        private TweenScale scaleTween;
        private TweenCanvasGroupAlpha alphaTween;
        private CanvasGroup canvasGroup;

        protected IEventDispatcher eventDispatcher;
        protected UIDialogBoxesManager uiDialogBoxManager;
        protected GameStateDataSynchronizer dataSynchronizer;
        protected UIClickArea clickArea;

        /// <summary>
        /// Seconds counted since the countdown started. Only a tap resets it.
        /// </summary>
        private float currentTime;
        /// <summary>
        /// Last box event received; Update checks it once the timer has passed.
        /// </summary>
        private UIBoxEvent boxEvent;
        /// <summary>
        /// True from a qualifying UI_BOX_SHOWN until the next tap.
        /// </summary>
        private bool count;

        public void Init()
        {
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
            uiDialogBoxManager = componentsProvider.components.TryGet<UIDialogBoxesManager>();
            clickArea = componentsProvider.components.TryGet<UIClickArea>();
            dataSynchronizer = componentsProvider.components.TryGet<GameStateDataSynchronizer>();

            scaleTween = tapToContinueGO.GetComponent<TweenScale>();
            canvasGroup = tapToContinueGO.GetComponent<CanvasGroup>();
            alphaTween = tapToContinueGO.GetComponent<TweenCanvasGroupAlpha>();

            eventDispatcher.Register("SHOW_UI_BOX", OnShowUIBox);
            eventDispatcher.Register("UI_BOX_SHOWN", OnUIBoxShown);
            eventDispatcher.Register("HIDE_UI_TOGGLE", OnHideUIToggle);

            clickArea.onClick += OnGameplayAreaClicked;
        }

        private void OnUIBoxShown(Event obj)
        {
            // Customization and confirm-customization boxes never start the countdown, and neither
            // does a missing synchronizer.
            if (!(uiDialogBoxManager.CurrentDialogBox is UICustomizationBox) && !(uiDialogBoxManager.CurrentDialogBox is UIConfirmCustomizationBox) && dataSynchronizer != null)
            {
                if (!dataSynchronizer.data.autoPlayData.autoPlayEnabled)
                {
                    count = true;
                }
            }
        }

        private void OnShowUIBox(Event e)
        {
            boxEvent = e as UIBoxEvent;
        }

        private void Update()
        {
            if (count)
            {
                // The comparison is strict, and the timer stops growing once past delayTime. From
                // then on the prompt check runs every frame, and activeSelf keeps it from being
                // shown twice.
                if (currentTime > delayTime)
                {
                    // A null option list, a non-empty one, or a tutorial box keeps the prompt
                    // hidden even after the timer has passed.
                    if (boxEvent != null && boxEvent.dialogOptions != null && boxEvent.dialogOptions.Count == 0
                        && boxEvent.boxType != BoxType.TUTORIAL
                        && !tapToContinueGO.activeSelf)
                    {
                        ShowTapMessage();
                    }
                }
                else
                {
                    currentTime += Time.deltaTime;
                }
            }
        }

        private void OnGameplayAreaClicked()
        {
            HideTapMessage();
            // Resetting the timer makes the next box count from zero.
            currentTime = 0;
            count = false;
        }

        private void ShowTapMessage()
        {
            tapToContinueGO.SetActive(true);
            alphaTween.StartIn();
            scaleTween.StartIn(); 
        }

        private void HideTapMessage()
        {
            // Alpha and scale are set directly rather than tweened out, so the prompt disappears
            // on the same frame as the tap.
            canvasGroup.alpha = 0;
            scaleTween.Reset();
            tapToContinueGO.SetActive(false);
        }

        private void OnHideUIToggle(Event obj)
        {
            var evt = obj as HideUIEvent;
            alphaTween.inDuration = evt.hideSpeed;
            alphaTween.outDuration = evt.hideSpeed;

            // Unlike the top bars, hideUIEnabled false plays this alpha tween in and true plays it
            // out.
            if (!evt.hideUIEnabled)
            {
                if (alphaTween.isPlaying && (alphaTween.currentState == TweenBase.TweenState.OUT))
                {
                    alphaTween.FastForwardOut(false);
                }

                alphaTween.StartIn();
            }
            else
            {
                if (alphaTween.isPlaying && (alphaTween.currentState == TweenBase.TweenState.IN))
                {
                    alphaTween.FastForwardIn(false);
                }

                alphaTween.StartOut();
            }
        }

        public void Clean()
        {
            clickArea.onClick -= OnGameplayAreaClicked;
            eventDispatcher.Unregister("SHOW_UI_BOX", OnShowUIBox);
            eventDispatcher.Unregister("UI_BOX_SHOWN", OnUIBoxShown);
            eventDispatcher.Unregister("HIDE_UI_TOGGLE", OnHideUIToggle);
        }
    }
}
