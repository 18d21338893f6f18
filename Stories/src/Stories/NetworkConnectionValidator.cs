/*
 * A persistent singleton polls an external URL every three seconds to decide whether the device is
 * online. Each poll runs a coroutine that sets isOnline and then either opens a single
 * connection-error popup or closes it on success. The isOnline setter raises onInternetRestored
 * when a completed earlier check had left it offline and a new check succeeds. Polling starts only
 * once BeginInternetChecks supplies the GameComponents that the popup code needs.
 */
using GarraVel;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Stories
{
    public class NetworkConnectionValidator : MonoSingleton<NetworkConnectionValidator>
    {
        protected IEventDispatcher eventDispatcher;
        protected GameComponents gameComponents;

        private const string testUrl = "https://clients3.google.com/generate_204";

        public bool initialized { get; protected set; }

        public event Action onInternetRestored;

        private bool _isOnline, checkedOnce;

        public bool isOnline
        {
            get { return _isOnline; }
            protected set
            {
                // The event fires only on a change from false to true after at least one check has
                // finished. Example: fail, fail, succeed raises it on the third check; a first
                // check that succeeds raises nothing.
                bool callEvent = false; if (checkedOnce && !isOnline) { if (value) { callEvent = true; } }
                _isOnline = value;
                if (callEvent) onInternetRestored.SafeCall();
            }
        }

        ConnectionErrorPopup popup;

        public override void Init()
        {
            dontDestroyOnLoad = true;
            base.Init();
        }

        public void BeginInternetChecks(GameComponents gameComponents)
        {
            this.gameComponents = gameComponents;
            // The first test runs after 3 seconds and then every 3 seconds; InvokeRepeating finds
            // TestConnection by its name string.
            InvokeRepeating("TestConnection", 3, 3);
        }


        IEnumerator TestConnectionInternal()
        {
            var call = new WWW(testUrl);
            yield return call;
            if (!string.IsNullOrEmpty(call.error))
            {
                isOnline = false;
                Debug.LogWarning("Internet Failed!");
                ShowErrorPopup();
            }
            else
            {
                isOnline = true;
                if (popup ) popup.Close(StoriesSounds.POPUP_CLOSE);
            }
            // Set after isOnline is assigned, so the very first result can never count as a
            // restore.
            checkedOnce = true;
        }

        void TestConnection()
        {
            StartCoroutine(TestConnectionInternal());
        }

        void ShowErrorPopup()
        {
            // Creation is skipped while a popup is tracked, or when the manager is already showing
            // a ConnectionErrorPopup. Retry runs an immediate test, and onHiden clears the field
            // so a later failure can show a new popup.
            if (popup == null)
            {
                var factory = gameComponents.TryGet<PopupFactory>();
                var popupManager = gameComponents.TryGet<PopupManager>();
                if (popupManager.CurrentPopup is ConnectionErrorPopup)
                {
                    Debug.LogWarning(popupManager.CurrentPopup.popupState);
                    if (popupManager.CurrentPopup.popupState == PopupState.Showed)
                        return;
                }
                popup = factory.Create(StoriesPopups.ConnectionErrorPopup.ToString()) as ConnectionErrorPopup;
                popup.Init("The game was unable to connect to our server. Please make sure you have a good connection and try again.");
                popup.onRetry += (pop) =>
                {
                    TestConnection();
                    pop.Close();
                };
                popupManager.CloseAllPopups(true);
                popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
                popup.onHiden += (p) => { popup = null; };
            }
        }

        protected bool CheckInited()
        {
            if (!initialized)
            {
                Debug.LogError("Trying to use Player Data before it was inited");
            }
            return initialized;
        }
    }
}
