/*
 * Shows or hides a transaction overlay in response to two dispatcher events. It subscribes in
 * Awake and unsubscribes in OnDestroy, so it reacts for as long as the object exists, even while
 * inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;
using SpilGames.Unity.IAP;

namespace Stories
{
    public class TransactionOverlayController : MonoBehaviour
    {
        public AppTemplateMaxi.ComponentsProvider compoenntProvider;
        public GameObject overlay;

        protected IEventDispatcher eventDispatcher;

        private void Awake()
        {
            // The dispatcher must be present; Register is called on it without a null check.
            eventDispatcher = compoenntProvider.components.TryGet<IEventDispatcher>();

            eventDispatcher.Register("IAP_SHOW_OVERLAY", OnShowOverlay);
            eventDispatcher.Register("IAP_HIDE_OVERLAY", OnHideOverlay);
        }

        void OnHideOverlay(GarraVel.Event obj)
        {
            overlay.SetActive(false);
        }

        void OnShowOverlay(GarraVel.Event obj)
        {
            overlay.SetActive(true);
        }

        private void OnDestroy()
        {
            eventDispatcher.Unregister("IAP_SHOW_OVERLAY", OnShowOverlay);
            eventDispatcher.Unregister("IAP_HIDE_OVERLAY", OnHideOverlay);
        }
    }
}
