/*
 * Shows the player's key total and, when the event asks for it, the countdown to the next key.
 * Count events replace the label with the total they carry. The timer event sets the countdown
 * text and moves the count label up or down to make room. All four subscriptions are made in Awake
 * and removed in OnDestroy, and the labels start at 0 and empty.
 */
using UnityEngine;
using GarraVel;
using UnityEngine.UI;
using Stories;

namespace Stories
{
    public class UIKeyCounter : MonoBehaviour
    {
        public AppTemplateMaxi.ComponentsProvider componentsProvider;
        public Text amountText;
        public Text nextKeyTime;

        /// <summary>
        /// Y position of the count label when no countdown is shown; it is 0 unless set in the
        /// inspector.
        /// </summary>
        public float heightWithoutTimer;
        /// <summary>
        /// Y position of the count label while the countdown is visible.
        /// </summary>
        public float heightWithTimer = 8f;
        
        protected IEventDispatcher eventDispatcher;
        private PlayerWallet playerWallet;

        public void Awake()
        {
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
            playerWallet = componentsProvider.components.Get<PlayerWallet>();

            // Without a dispatcher the method returns before subscribing or resetting the labels.
            if (eventDispatcher == null)
            {
                Debug.LogError("Event Dispatcher is missing!");
                return;
            }

            eventDispatcher.Register("KEYS_ADDED", OnKeysAdded);
            eventDispatcher.Register("KEYS_USED", OnKeysUsed);
            eventDispatcher.Register("UPDATE_KEY_VALUE", OnKeysUpdated);
            eventDispatcher.Register("UPDATE_NEXT_KEY_TIME", OnNextKeyTimeUpdated);

            amountText.text = 0.ToString();
            nextKeyTime.text = string.Empty;
        }

        void OnNextKeyTimeUpdated(GarraVel.Event e)
        {
            var currentEvent = e as KeysEvent;
            // The countdown is written by TimeUtils in the H_M_S format with ":" separators, and
            // only the label's y is changed, so its x stays as laid out.
            if (currentEvent.showTime)
            {
                nextKeyTime.text = TimeUtils.SecondsToTime(currentEvent.timeLeft, ":", TimeUtils.Format.H_M_S);
                
                var currentPos = (amountText.rectTransform).anchoredPosition;
                currentPos.y = heightWithTimer;
                (amountText.rectTransform).anchoredPosition = currentPos;
            }
            else
            {
                // Hiding the countdown also moves the count back to heightWithoutTimer.
                nextKeyTime.text = string.Empty;
                
                var currentPos = (amountText.rectTransform).anchoredPosition;
                currentPos.y = heightWithoutTimer;
                (amountText.rectTransform).anchoredPosition = currentPos;
            }
           
        }

        void OnKeysUpdated(GarraVel.Event e)
        {
            // All three count handlers show the total from the event, so the latest event wins.
            KeysEvent currentEvent = e as KeysEvent;
            amountText.text = currentEvent.total.ToString();
        }

        void OnKeysAdded(GarraVel.Event e)
        {
            KeysEvent currentEvent = e as KeysEvent;
            amountText.text = currentEvent.total.ToString();
        }

        void OnKeysUsed(GarraVel.Event e)
        {
            KeysEvent currentEvent = e as KeysEvent;
            amountText.text = currentEvent.total.ToString();
        }
        
        private void OnDestroy()
        {
            eventDispatcher.Unregister("KEYS_ADDED", OnKeysAdded);
            eventDispatcher.Unregister("KEYS_USED", OnKeysUsed);
            eventDispatcher.Unregister("UPDATE_KEY_VALUE", OnKeysUpdated);
            eventDispatcher.Unregister("UPDATE_NEXT_KEY_TIME", OnNextKeyTimeUpdated);
        }
    }
}
