/*
 * Registers the three local notification triggers with the LocalNotificationManager on the same
 * GameObject, first waiting for KeysGenerator to finish its server time setup when needed.
 */
using UnityEngine;
using GarraVel;
using AppTemplateMaxi;

namespace Stories
{
    public class LocalNotificationInitializer : MonoBehaviour
    {
        public ComponentsProvider componentsProvider;

        protected KeysGenerator keysGenerator;
        protected LocalNotificationManager notificationManager;
        public void Initialize()
        {
            notificationManager = GetComponent<LocalNotificationManager>();

            // Without the manager, no trigger is registered.
            if(notificationManager==null)
            {
                Debug.LogError("LocalNotificationManager not found on object"+ gameObject.name);
                return;
            }

            keysGenerator = componentsProvider.components.Get<KeysGenerator>();

            // Registration is deferred to onInited because the tickets trigger schedules at once
            // and reads key timers that depend on the server time.
            if(!keysGenerator.isInited)
            {
                keysGenerator.onInited += RegisterTriggers;
            }
            else
            {
                RegisterTriggers();
            }
        }

        private void RegisterTriggers()
        {
            notificationManager.RegisterTrigger(new LocalNotificationTicketsFullTrigger(componentsProvider), true);
            notificationManager.RegisterTrigger(new LocalNotificationReturnToBookTrigger(componentsProvider), true);
            notificationManager.RegisterTrigger(new LocalNotificationTryBookTrigger(componentsProvider), true);
        }
    }
}
