/*
 * Shows or hides a currency bar in response to "SHOW_CURRENCY_BAR" and "HIDE_CURRENCY_BAR" events,
 * and the bar starts hidden. The dispatcher is fetched with TryGet, so without one the bar simply
 * stays hidden, and OnDestroy unregisters only when a dispatcher was found.
 */
using GarraVel;
using UnityEngine;
using IEventDispatcher = GarraVel.IEventDispatcher;

namespace Stories
{
	public class UIGameplayCurrencyBarToggle : MonoBehaviour
	{
		public AppTemplateMaxi.ComponentsProvider componentsProvider;
		public GameObject currencyBar;

		protected IEventDispatcher eventDispatcher;
	
		void Awake()
		{
			eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();

			if (eventDispatcher != null)
			{
				eventDispatcher.Register("SHOW_CURRENCY_BAR", OnShowCurrencyBar);
				eventDispatcher.Register("HIDE_CURRENCY_BAR", OnHideCurrencyBar);
			}

			currencyBar.gameObject.SetActive(false);
		}

		private void OnHideCurrencyBar(GarraVel.Event obj)
		{
			currencyBar.gameObject.SetActive(false);
		}

		private void OnShowCurrencyBar(GarraVel.Event obj)
		{
			currencyBar.gameObject.SetActive(true);
		}

		private void OnDestroy()
		{
			if (eventDispatcher == null)
				return;

			eventDispatcher.Unregister("SHOW_CURRENCY_BAR", OnShowCurrencyBar);
			eventDispatcher.Unregister("HIDE_CURRENCY_BAR", OnHideCurrencyBar);
		}
	
	}
	
}
