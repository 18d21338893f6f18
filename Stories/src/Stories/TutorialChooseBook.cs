/*
 * Sets up the tutorial panel variant chosen by the game config and turns a later force-update
 * event into a popup. Awake hides every variant, then initializes the one whose list position
 * matches the configured panel type. The force-update handler unsubscribes itself first, then
 * resolves the popup services and shows a popup whose download button opens a store page.
 */
using System.Collections.Generic;
using UnityEngine;
using GarraVel;

namespace Stories
{
    public class TutorialChooseBook : MonoBehaviour
    {
        public AppTemplateMaxi.ComponentsProvider componentsProvider;

        protected IEventDispatcher eventDispatcher;
        protected GameConfig gameConfig;

        protected PopupFactory popupFactory;
        protected PopupManager popupManager;

        /// <summary>
        /// Positions matter: 0 Standard, 1 NoCoverGenre, 2 CoverGenre, 3 SkipAndPlay; the list
        /// needs four entries for every type to work.
        /// </summary>
        public List<TutorialPanel> tutorialVariants;

        void Awake()
        {
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
            gameConfig = componentsProvider.components.TryGet<GameConfig>();

            // All variants start inactive; this method does not reactivate the chosen one.
            foreach (var tutorialVariant in tutorialVariants)
            {
                tutorialVariant.gameObject.SetActive(false);
            }

            switch (gameConfig.GetTutorialPanelType())
            {
                case TutorialPanelType.Standard:
                    tutorialVariants[0].Initialize(componentsProvider.components);
                    break;
                case TutorialPanelType.NoCoverGenre:
                    tutorialVariants[1].Initialize(componentsProvider.components);
                    break;
                case TutorialPanelType.CoverGenre:
                    tutorialVariants[2].Initialize(componentsProvider.components);
                    break;
                case TutorialPanelType.SkipAndPlay:
                    tutorialVariants[3].Initialize(componentsProvider.components);
                    break;
                // Unknown types fall back to the Standard panel at index 0.
                default:
                    tutorialVariants[0].Initialize(componentsProvider.components);
                    break;
            }

            eventDispatcher.Register("TUTORIAL_FORCE_UPDATE", OnForceUpdate);
        }

        void OnForceUpdate(GarraVel.Event obj)
        {
            // Unsubscribing first means the popup is created at most once, even if the event is
            // dispatched again.
            eventDispatcher.Unregister("TUTORIAL_FORCE_UPDATE", OnForceUpdate);
            
            // The popup services are resolved only when needed, not in Awake.
            popupFactory = componentsProvider.components.TryGet<PopupFactory>();
            popupManager = componentsProvider.components.TryGet<PopupManager>();

            var popup = popupFactory.Create(StoriesPopups.ForceUpdatePopup.ToString()) as ForceUpdatePopup;
            popup.onDownloadButtonPressed += () => { Application.OpenURL("market://details?id=com.example.storyapp"); };
            popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
        }
    }
}
