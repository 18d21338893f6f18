/*
 * Opens the settings popup when its button is pressed. Start resolves the dispatcher, popup
 * manager and popup factory in that order and stops at the first missing one with a logged error.
 * OnButtonPressed creates the popup from the factory, initializes it with the shared components
 * and shows it through the manager.
 */
using UnityEngine;
using GarraVel;
using UnityEngine.Events;
using Stories;

namespace Stories
{
    public class UISettingsButton : MonoBehaviour
    {
        public AppTemplateMaxi.ComponentsProvider componentsProvider;
        
        protected IEventDispatcher eventDispatcher;

        protected PopupManager popupManager;
        protected PopupFactory popupFactory;
        
        public void Start()
        {
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
            if(eventDispatcher == null)
            {
                Debug.LogError("Event Dispatcher is missing!");
                return;
            }
            
            popupManager = componentsProvider.components.TryGet<GarraVel.PopupManager>();
            if (popupManager == null)
            {
                Debug.LogError("Popup Manager not found!");
                return;
            }

            popupFactory = componentsProvider.components.TryGet<GarraVel.PopupFactory>();
            if (popupFactory == null)
            {
                Debug.LogError("Popup Factory not found!");
                return;
            }
        }

        /// <summary>
        /// Needs Start to have resolved both popupFactory and popupManager.
        /// </summary>
        public void OnButtonPressed()
        {
            var settingsPopup = popupFactory.Create(StoriesPopups.SettingsPopup.ToString()) as SettingsPopup;

            var gameState = componentsProvider.components.TryGet<StateMachine>();
            // The popup is initialized before Show so its content is ready when it opens.
            settingsPopup.Init(componentsProvider.components, false);
            settingsPopup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
        }
    }
}
