/*
 * Shows a bookmark button whose position tween carries it to a destination anchor provided by
 * REGISTER_BOOKMARK_DESTINATION. SHOW_BOOKMARK_BUTTON sets the count label and either places the
 * button instantly or leaves it at its start, and BOOKMARK_PLACED animates it to the anchor.
 * Clicks ask for placement only while the button is not placed. DISABLE_BOOKMARKS drops all
 * listeners and hides the button.
 */
using AppTemplateMaxi;

namespace Stories
{
	using UnityEngine;
	using UnityEngine.UI;
	using GarraVel;

	public class UIBookmarkButton : MonoBehaviour
	{
		public ComponentsProvider componentsProvider;
		public Text bookmarkCount;

		public TweenPosition tweenPosition;
		public Camera cam;
		protected IEventDispatcher eventDispatcher;
		protected RectTransform destination;
		protected bool isPlaced;

		protected void Awake()
		{
			// Listeners are registered in Awake, so they exist before any show event arrives.
			this.eventDispatcher = componentsProvider.components.Get<IEventDispatcher>();
			this.eventDispatcher.Register("HIDE_BOOKMARK_BUTTON", this.OnHideBookmarkButton);
			this.eventDispatcher.Register("BOOKMARK_PLACED", this.OnBookmarkPlaced);
			this.eventDispatcher.Register("SHOW_BOOKMARK_BUTTON", this.OnShowBookmarkButton);
			this.eventDispatcher.Register("REGISTER_BOOKMARK_DESTINATION", this.OnRegisterBookmarkDestination);
			this.eventDispatcher.Register("DISABLE_BOOKMARKS", this.OnDisableBookmarks);
		}

		private void OnDisableBookmarks(GarraVel.Event obj)
		{
			// OnDestroy later unregisters the same listeners again.
			this.CleanListeners();
			this.gameObject.SetActive(false);
		}

		private void OnRegisterBookmarkDestination(GarraVel.Event obj)
		{
			this.destination = (obj as GameplayUIEvent).tokenAnchor;
		}

		private void OnBookmarkPlaced(GarraVel.Event obj)
		{
			this.UpdateDestination();
			this.SetPlaced(true);
			this.tweenPosition.StartIn();
		}

		/// <summary>
		/// Requires a registered destination. The anchor is moved under this button's parent, the
		/// layout is rebuilt, and its anchoredPosition is read in that space as the tween's end;
		/// then its original parent is restored.
		/// </summary>
		void UpdateDestination()
		{
			Transform oldParent = destination.parent;
			destination.transform.parent = (this.transform.parent);
            LayoutRebuilder.ForceRebuildLayoutImmediate(this.transform.parent as RectTransform);
			tweenPosition.endPosition = (Vector3)destination.anchoredPosition;
			destination.transform.parent = oldParent;
		}

		private void SetPlaced(bool value)
		{
			isPlaced = value;
			// The count label is visible only while the button is not placed.
			bookmarkCount.gameObject.SetActive(!isPlaced);
		}

		private void OnShowBookmarkButton(GarraVel.Event obj)
		{
			GameplayUIEvent evt = obj as GameplayUIEvent;
			this.gameObject.SetActive(true);
			
			this.bookmarkCount.text = evt.parameter.ToString();
			UpdateDestination();

			// An instant show means the bookmark is already placed, so the button jumps straight
			// to the destination.
			SetPlaced(evt.instant);
			

			if (isPlaced)
			{
				
				tweenPosition.FastForwardIn();
			}
			else
			{
				// Not placed: the tween is reset to its start position.
				tweenPosition.Reset();
			}

		}

		public void OnClick()
		{
			// Clicks on a placed button are ignored.
			if (!this.isPlaced)
			{
				this.eventDispatcher.Dispatch("PLACE_BOOKMARK_CLICKED");
			}
		}

		private void OnHideBookmarkButton(GarraVel.Event obj)
		{
			this.gameObject.SetActive(false);
		}

		void OnDestroy()
		{
			CleanListeners();
		}

		void CleanListeners()
		{
			this.eventDispatcher.Unregister("HIDE_BOOKMARK_BUTTON", this.OnHideBookmarkButton);
			this.eventDispatcher.Unregister("SHOW_BOOKMARK_BUTTON", this.OnShowBookmarkButton);
			this.eventDispatcher.Unregister("BOOKMARK_PLACED", this.OnBookmarkPlaced);
			this.eventDispatcher.Unregister("REGISTER_BOOKMARK_DESTINATION", this.OnRegisterBookmarkDestination);
			this.eventDispatcher.Unregister("DISABLE_BOOKMARKS", this.OnDisableBookmarks);
		}
	}
}
