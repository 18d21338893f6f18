/*
 * Swaps a button's sprite to match the hide-UI state. A click only dispatches
 * HIDE_UI_BUTTON_CLICK; the sprite changes when a HIDE_UI_TOGGLE event arrives.
 */
using AppTemplateMaxi;
using GarraVel;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	public class UIHideUIButton : MonoBehaviour
	{
		public ComponentsProvider componentsProvider;

		private IEventDispatcher eventDispatcher;

		[SerializeField]
		private Image buttonImage;

		[SerializeField]
		private Sprite hideSprite;

		[SerializeField]
		private Sprite showSprite;

		public void Awake()
		{
			eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
			eventDispatcher.Register("HIDE_UI_TOGGLE", OnHideUIToggle);
			buttonImage.sprite = hideSprite;
		}

		public void OnButtonClick()
		{
			eventDispatcher.Dispatch("HIDE_UI_BUTTON_CLICK");
		}

		public void OnHideUIToggle(GarraVel.Event obj)
		{
			HideUIEvent hideUIEvent = obj as HideUIEvent;
			// The event's hideUIEnabled flag picks showSprite when true and hideSprite when false,
			// so the button follows the dispatched state rather than the click.
			buttonImage.sprite = ((!hideUIEvent.hideUIEnabled) ? hideSprite : showSprite);
		}

		private void OnDestroy()
		{
			if (eventDispatcher != null)
			{
				eventDispatcher.Unregister("HIDE_UI_TOGGLE", OnHideUIToggle);
			}
		}
	}
}
