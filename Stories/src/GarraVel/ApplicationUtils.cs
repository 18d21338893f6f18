using System;
using UnityEngine;

namespace GarraVel
{
    /// <summary>
    /// Static relay of application callbacks. A hidden component on the shared game object raises
    /// them; it is added on the first subscription.
    /// </summary>
    public static class ApplicationUtils
    {
        private static Action<bool> _onApplicationFocus;
        private static Action _onEscapeButtonClick;
        private static Action _onUpdate;
        private static Relay relay;

        /// <summary> Raised with true when the application gains focus, false when it loses it. </summary>
        public static event Action<bool> onApplicationFocus
        {
            add { RequireRelay(); _onApplicationFocus += value; }
            remove { _onApplicationFocus -= value; }
        }

        /// <summary> Raised when the escape key (the Android back button) is pressed. </summary>
        public static event Action onEscapeButtonClick
        {
            add { RequireRelay(); _onEscapeButtonClick += value; }
            remove { _onEscapeButtonClick -= value; }
        }

        /// <summary> Raised once per frame. </summary>
        public static event Action onUpdate
        {
            add { RequireRelay(); _onUpdate += value; }
            remove { _onUpdate -= value; }
        }

        private static void RequireRelay()
        {
            if (relay == null)
            {
                // Null while the application quits; nothing is raised then.
                GameObject host = SharedGameObject.Instance;
                if (host != null)
                {
                    relay = host.GetComponent<Relay>();
                    if (relay == null)
                    {
                        relay = host.AddComponent<Relay>();
                    }
                }
            }
        }

        private sealed class Relay : MonoBehaviour
        {
            private void Update()
            {
                if (_onEscapeButtonClick != null && Input.GetKeyDown(KeyCode.Escape))
                {
                    _onEscapeButtonClick();
                }
                if (_onUpdate != null)
                {
                    _onUpdate();
                }
            }

            private void OnApplicationFocus(bool hasFocus)
            {
                if (_onApplicationFocus != null)
                {
                    _onApplicationFocus(hasFocus);
                }
            }
        }
    }
}
