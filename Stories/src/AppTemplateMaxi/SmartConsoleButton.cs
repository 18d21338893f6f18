/*
 * Debug-build-only button that dispatches a TOGGLE_CONSOLE SmartConsoleEvent on click.
 */
using System;
using GarraVel;
using GarraVel.Debugging;
using UnityEngine;
using UnityEngine.UI;

namespace AppTemplateMaxi
{
    public class SmartConsoleButton : MonoBehaviour
    {
        public ComponentsProvider componentProvider;

        private IEventDispatcher eventDispatcher;

        private void Awake()
        {
            // Deactivating the object does not stop this Awake. In release builds the listener is
            // still wired even though the button is hidden.
            gameObject.SetActive(Debug.isDebugBuild);
            
            Button button = GetComponent<Button>();
            if (componentProvider == null)
                throw new ArgumentNullException("componentProvider");

            eventDispatcher = componentProvider.components.Get<IEventDispatcher>();
            
            if (button != null)
                button.onClick.AddListener(() =>
                {
                    if (eventDispatcher != null)
                        eventDispatcher.Dispatch(new SmartConsoleEvent("TOGGLE_CONSOLE"));
                });
            
        }
    }
}
