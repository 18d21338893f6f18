/*
 * Drives automatic advancing through story text. A dispatcher event marks when a text has finished
 * typing. Update then waits the close-box delay configured for the current speed and simulates a
 * tap on the click area, while a newly shown UI box cancels the wait. It also mirrors the
 * auto-play flag into the screen sleep timeout and, on the first toggle, shows a one-time tutorial
 * popup. Setup finishes in Initialize, either at once or when the data synchronizer reports it is
 * ready.
 */
using AppTemplateMaxi;
using GarraVel;
using Stories;
using UnityEngine;

namespace Stories
{
    public class UIAutoPlayController : MonoBehaviour
    {
        public ComponentsProvider componentsProvider;
        
        private GameStateDataSynchronizer dataSynchronizer;
        private GameConfig gameConfig;

        private IEventDispatcher eventDispatcher;
        private PopupFactory popupFactory;
        private PopupManager popupManager;

        [SerializeField] private UIClickArea clickArea;

        [SerializeField] private UIAutoPlayButton autoPlayButton;

        /// <summary>
        /// Time.time when the last text finished; Update measures the delay from here.
        /// </summary>
        private float lastAutoForwardClick;
        /// <summary>
        /// Set when a text completes and cleared when the tap fires or a new box shows, so each
        /// completed text yields at most one automatic tap.
        /// </summary>
        private bool duringDelay;
        private bool gameHasFocus = true;

        private int baseSleepTime = 60;

        private void Awake()
        {
            dataSynchronizer = componentsProvider.components.TryGet<GameStateDataSynchronizer>();
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
            popupFactory = componentsProvider.components.TryGet<PopupFactory>();
            popupManager = componentsProvider.components.TryGet<PopupManager>();
            
            // These handlers are unregistered in OnDestroy with the same names and delegates.
            eventDispatcher.Register("AUTOPLAY_BUTTON_CLICKED", OnAutoPlayClicked);
            eventDispatcher.Register("AUTOPLAY_TEXT_COMPLETED", OnTextCompleted);
            eventDispatcher.Register("SHOW_UI_BOX", OnShowUIBox);

            if (dataSynchronizer.data != null)
            {
                // The device is kept awake while auto-play is on and falls back to the system
                // setting otherwise.
                Screen.sleepTimeout = !dataSynchronizer.data.autoPlayData.autoPlayEnabled
                    ? SleepTimeout.SystemSetting
                    : SleepTimeout.NeverSleep;
            }

            if (dataSynchronizer.isInitialized)
            {
                Initialize();
            }
            else
            {
                // Initialize needs loaded data and unsubscribes itself, so it runs once either
                // way.
                dataSynchronizer.onInitialized += Initialize;
            }
        }

        private void Initialize()
        {
            autoPlayButton.Init(dataSynchronizer.data.autoPlayData.autoPlayEnabled);
            gameConfig = componentsProvider.components.TryGet<GameConfig>();
            dataSynchronizer.onInitialized -= Initialize;
        }

        private void Update()
        {
            // The popup manager may not be registered yet at Awake, so it is looked up again until
            // found.
            if (popupManager == null)
            {
                popupManager = componentsProvider.components.TryGet<PopupManager>();
            }

            if (dataSynchronizer.isInitialized && dataSynchronizer.data != null &&
                dataSynchronizer.data.autoPlayData.autoPlayEnabled && duringDelay && gameHasFocus &&
                !popupManager.AnyPopupIsShowed)
            {
                // Example: with a close delay of 2 seconds and a text finished at time 10, the tap
                // fires on the first frame at or after 12. Popups or lost focus only postpone it,
                // since the timestamp is kept.
                if (Time.time - lastAutoForwardClick >= gameConfig.GetAutoPlaySpeed(dataSynchronizer.GetCurrentAutoPlaySpeed()).closeBoxDelayTime)
                {
                    duringDelay = false;
                    clickArea.OnClick();
                }
            }
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            gameHasFocus = hasFocus;
        }

        private void OnAutoPlayClicked(GarraVel.Event obj)
        {
            if (dataSynchronizer.data != null)
            {
                // The state is flipped first, so the sleep timeout and the dispatched event below
                // read the new value.
                dataSynchronizer.SetAutoPlayState(!dataSynchronizer.data.autoPlayData.autoPlayEnabled);
                
                Screen.sleepTimeout = !dataSynchronizer.data.autoPlayData.autoPlayEnabled
                    ? SleepTimeout.SystemSetting
                    : SleepTimeout.NeverSleep;
                
                eventDispatcher.Dispatch(
                    new AutoPlayEvent("AUTOPLAY_LEVEL_CHANGED", dataSynchronizer.data.autoPlayData.autoPlayEnabled,
                        gameConfig.GetAutoPlaySpeed(dataSynchronizer.data.autoPlayData.autoPlaySpeedLevel)
                            .charactersPerSecond, false, false));

                // The tutorial flag is saved before the popup is created, so the popup appears
                // only on the first toggle.
                if (dataSynchronizer.data.tutorialData.autoPlayScreen == false)
                {
                    dataSynchronizer.data.tutorialData.autoPlayScreen = true;
                    dataSynchronizer.SetDirty();

                    if (popupFactory == null)
                    {
                        popupFactory = componentsProvider.components.TryGet<PopupFactory>();
                    }
                    if (popupManager == null)
                    {
                        popupManager = componentsProvider.components.TryGet<PopupManager>();
                    }

                    var tutorialPopup =
                        popupFactory.Create(StoriesPopups.AutoPlayTutorialPopup.ToString()) as AutoPlayTutorialPopup;
                    tutorialPopup.Init(componentsProvider.components);
                    tutorialPopup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
                }
            }
        }

        private void OnShowUIBox(GarraVel.Event obj)
        {
            duringDelay = false;
        }

        private void OnTextCompleted(GarraVel.Event obj)
        {
            var data = obj as AutoPlayEvent;

            lastAutoForwardClick = Time.time;

            duringDelay = true;

            // A choice box waits for the player, so the system sleep setting is restored there
            // even during auto-play.
            if (data.dialogBox != null && data.dialogBox is UIOptionDialogBox)
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }
            else
            {
                Screen.sleepTimeout = !dataSynchronizer.data.autoPlayData.autoPlayEnabled
                    ? SleepTimeout.SystemSetting
                    : SleepTimeout.NeverSleep;
            }
        }

        private void OnDestroy()
        {
            if (eventDispatcher != null)
            {
                eventDispatcher.Unregister("AUTOPLAY_BUTTON_CLICKED", OnAutoPlayClicked);
                eventDispatcher.Unregister("AUTOPLAY_TEXT_COMPLETED", OnTextCompleted);
                eventDispatcher.Unregister("SHOW_UI_BOX", OnShowUIBox);
            }
        }
    }
}
