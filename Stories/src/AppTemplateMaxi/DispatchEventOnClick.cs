/*
 * Turns clicks on the sibling Button into a named event on the shared IEventDispatcher.
 */
using GarraVel;
using UnityEngine;
using UnityEngine.UI;

namespace AppTemplateMaxi
{
    [RequireComponent(typeof(Button))]
    public sealed class DispatchEventOnClick : MonoBehaviour
    {
        public ComponentsProvider componentsProvider;
        public string eventName;

        private Button _button;
        private IEventDispatcher _eventDispatcher;

        private void Awake()
        {
            // Both settings are checked up front, so a misconfigured object fails in Awake rather
            // than on click.
            if (componentsProvider == null)
                throw new System.NullReferenceException("componentsProvider");

            if (string.IsNullOrEmpty(eventName))
                throw new System.NullReferenceException("eventName");

            _button = this.GetRequiredComponent<Button>();
            _eventDispatcher = componentsProvider.components.Get<IEventDispatcher>();
        }

        private void OnEnable()
        {
            // If Awake threw, _button stays null and no listener is added. Adding the listener in
            // OnEnable and removing it in OnDisable keeps exactly one listener across toggles.
            if (_button != null)
                _button.onClick.AddListener(OnClick);
        }

        private void OnDisable()
        {
            if (_button != null)
                _button.onClick.RemoveListener(OnClick);
        }

        private void OnClick()
        {
            if (_eventDispatcher != null)
                _eventDispatcher.Dispatch(eventName);
        }
    }
}
