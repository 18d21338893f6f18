/*
 * Keeps a text label in step with the player's diamond total. The label starts at 0, and each of
 * the three diamond events replaces it with the event's total. The label therefore shows the total
 * from the latest event, whichever kind it was. Subscriptions are made in Awake and removed in
 * OnDestroy.
 */
using UnityEngine;
using GarraVel;
using UnityEngine.UI;
using Stories;

namespace Stories
{
    public class UIDiamondCounter : MonoBehaviour
    {
        public AppTemplateMaxi.ComponentsProvider componentsProvider;
        public Text amountText;
        
        protected IEventDispatcher eventDispatcher;

        public void Awake()
        {
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();

            // Without a dispatcher nothing is registered and the label keeps its prefab text.
            if (eventDispatcher == null)
            {
                Debug.LogError("Event Dispatcher is missing!");
                return;
            }

            eventDispatcher.Register("DIAMONDS_ADDED", OnDiamondsAdded);
            eventDispatcher.Register("DIAMONDS_SPENT", OnDiamondsSpent);
            eventDispatcher.Register("DIAMONDS_UPDATED", OnDiamondsUpdated);
            amountText.text = 0.ToString();
        }

        void OnDiamondsUpdated(GarraVel.Event e)
        {
            // The event is expected to be a DiamondsEvent; the label uses the total it carries,
            // not a delta.
            DiamondsEvent currentEvent = e as DiamondsEvent;
            amountText.text = currentEvent.total.ToString();
        }

        void OnDiamondsAdded(GarraVel.Event e)
        {
            DiamondsEvent currentEvent = e as DiamondsEvent;
            amountText.text = currentEvent.total.ToString();
        }

        void OnDiamondsSpent(GarraVel.Event e)
        {
            DiamondsEvent currentEvent = e as DiamondsEvent;
            amountText.text = currentEvent.total.ToString();
        }
        
        private void OnDestroy()
        {
            eventDispatcher.Unregister("DIAMONDS_ADDED", OnDiamondsAdded);
            eventDispatcher.Unregister("DIAMONDS_SPENT", OnDiamondsSpent);
            eventDispatcher.Unregister("DIAMONDS_UPDATED", OnDiamondsUpdated);
        }
    }
}
