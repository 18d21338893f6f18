/*
 * Keeps an auto-play button in step with dispatcher events. Init must run first: it fetches the
 * dispatcher, subscribes to two events and picks the starting sprite. After that, autoplay changes
 * swap between the play and pause sprites, hide-UI toggles slide the button with its position
 * tween, and clicks are sent on as AUTOPLAY_BUTTON_CLICKED.
 */
using AppTemplateMaxi;

namespace Stories
{
	using UnityEngine;
	using UnityEngine.UI;
	using GarraVel;

	public class UIAutoPlayButton : MonoBehaviour
	{
		public ComponentsProvider componentsProvider;

		IEventDispatcher eventDispatcher;

		[SerializeField] private Image buttonImage;

		[SerializeField] private Sprite playSprite;

		[SerializeField] private Sprite pauseSprite;

		[SerializeField] private TweenPosition positionTween;

		
		/// <summary>
		/// Must be called before any click, because OnButtonClick uses the dispatcher fetched here.
		/// The sprite shows pause while autoplay is on and play otherwise, as in OnAutoPlayChange.
		/// </summary>
		public void Init(bool autoPlayEnabled)
		{
			this.eventDispatcher = this.componentsProvider.components.TryGet<GarraVel.IEventDispatcher>();
			eventDispatcher.Register("AUTOPLAY_LEVEL_CHANGED", OnAutoPlayChange);
			eventDispatcher.Register("HIDE_UI_TOGGLE", this.OnHideUIToggle);

			this.buttonImage.sprite = autoPlayEnabled ? this.pauseSprite: this.playSprite;
		}

		private void OnHideUIToggle(GarraVel.Event obj)
		{
			HideUIEvent evt = obj as HideUIEvent;
            // Both directions take the event's hideSpeed, so showing and hiding last equally long.
            positionTween.inDuration = evt.hideSpeed;
			positionTween.outDuration = evt.hideSpeed;

			if (evt.hideUIEnabled)
			{
				
				//if currently being hidden in animation, reverse the animation 
				if (this.positionTween.isPlaying && this.positionTween.currentState == TweenBase.TweenState.OUT)
				{
					this.positionTween.FastForwardOut();
				}

				// A running OUT animation is finished first with FastForwardOut, so StartIn begins
				// from its end state and not from mid-motion.
				this.positionTween.StartIn();
			} else
			{
				//if currently animating vissibility reverse the animation
				if (this.positionTween.isPlaying && this.positionTween.currentState == TweenBase.TweenState.IN)
				{
					this.positionTween.FastForwardIn();
				}

				this.positionTween.StartOut();
			}

		}

		public void OnButtonClick()
		{
			eventDispatcher.Dispatch("AUTOPLAY_BUTTON_CLICKED");
		}

		public void OnAutoPlayChange(GarraVel.Event obj)
		{
			var evt = obj as AutoPlayEvent;
			
			this.buttonImage.sprite = evt.autoPlayEnabled ? this.pauseSprite : this.playSprite;
		}

		private void OnDestroy()
		{
			// Init may never have run, which leaves the dispatcher null.
			if (eventDispatcher != null)
			{
				eventDispatcher.Unregister("AUTOPLAY_LEVEL_CHANGED", OnAutoPlayChange);
				eventDispatcher.Unregister("HIDE_UI_TOGGLE", this.OnHideUIToggle);
			}
		}
	}
}
