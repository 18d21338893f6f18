/*
 * Shows one chapter dot in a paginator: one of four state images, a number label styled for
 * selection, and an optional bookmark. Clicks play a button sound and then go to onSlotClicked.
 * SetSelected reads currentState and isBookmarked, so SetState and SetBookmark should come before
 * it for the label and bookmark images to match.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using GarraVel.SFX;
using GarraVel;

namespace Stories
{
	public class UIChapterPaginatorDot : MonoBehaviour, IPointerClickHandler {

		public Action <UIChapterPaginatorDot> onSlotClicked;

		public Image available;
		public Image completed;
		public Image locked;
		public Image commingSoon;
		public Image bookmark;
		public Image bookmarkSelected;

		public Text chapterLabel;

		public Color selectedLabelColor;
		public Color normalLabelColor;
		public Color commingSoonLabelColor;

		public int normalSize;
		public int selectedSize;

		private bool isBookmarked = false;

		public Image selected;

		public int chapterNumber ;

		protected bool isUnlocked = false;
		/// <summary>
		/// Number shown on the label, which may differ from chapterNumber.
		/// </summary>
		public int displayNumber { get; private set; }

		public State currentState { get; protected set; }

		public enum State {
			COMPLETED,
			UNLOCKED,
			LOCKED,
			COMMING_SOON
		}

        public void Init(int chapterNumber, int displayNumber)
        {
			this.chapterNumber = chapterNumber;
            chapterLabel.text = displayNumber.ToString();

            selected.gameObject.SetActive(false);
            this.displayNumber = displayNumber;
        }

		/// <summary>
		/// A bookmarked dot keeps the selected label colour even when deselected, and swaps its
		/// plain and selected bookmark images as the selection changes. The coming soon colour
		/// applies only to unselected dots.
		/// </summary>
		public void SetSelected(bool value)
		{
			selected.gameObject.SetActive(value);

			if (value) {
				chapterLabel.color = selectedLabelColor;
				chapterLabel.fontSize = selectedSize;
			} else {
				chapterLabel.color = currentState != State.COMMING_SOON ? normalLabelColor : commingSoonLabelColor ;
				chapterLabel.fontSize = normalSize;
			}

			if (isBookmarked) {
				chapterLabel.color = selectedLabelColor;
				bookmark.gameObject.SetActive(!value);
				bookmarkSelected.gameObject.SetActive(value);
			}


		}

        /// <summary>
        /// Exactly one of the four state images is active after each call.
        /// </summary>
        public void SetState(State state)
        {
			currentState = state;

			completed.gameObject.SetActive(state == State.COMPLETED);
			available.gameObject.SetActive(state == State.UNLOCKED);
			locked.gameObject.SetActive(state == State.LOCKED);
			commingSoon.gameObject.SetActive(state == State.COMMING_SOON);
        }

		public void OnPointerClick (PointerEventData eventData)
		{
			MonoSingleton<SoundManager>.instance.PlaySound(StoriesSounds.BUTTON_GENERAL);
			if (onSlotClicked != null) { onSlotClicked(this); }

		}

		/// <summary>
		/// Setting isBookmarked only takes effect on the next SetSelected call, since the selected
		/// bookmark image is only hidden here, never shown.
		/// </summary>
		public void SetBookmark(bool value) {
			bookmark.gameObject.SetActive(value);
			if (!value) { bookmarkSelected.gameObject.SetActive(false); }
			isBookmarked = value;

		}

	}

}
