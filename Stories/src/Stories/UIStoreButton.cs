/*
 * Sends a navigation event that opens the shop when the button is pressed, using the dispatcher
 * resolved in Awake.
 */
using UnityEngine;
using GarraVel;
using UnityEngine.Events;
using Stories;

namespace Stories
{
    public class UIStoreButton : MonoBehaviour
    {
        public AppTemplateMaxi.ComponentsProvider componentsProvider;
        
        protected IEventDispatcher eventDispatcher;

        public void Awake()
        {
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();

            if(eventDispatcher == null)
            {
                Debug.LogError("Event Dispatcher is missing!");
                return;
            }
        }

        public void OnButtonPressed()
        {
            // The handler does not check whether Awake found a dispatcher.
            eventDispatcher.Dispatch(new NavigationEvents("GO_TO_SHOP"));
        }
    }
}
