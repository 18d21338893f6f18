/*
 * Displays one chapter tile with its icon, number, state circle, optional bookmark, highlight and
 * progress bar, and forwards clicks to onSlotClicked. Init first hides every indicator and clears
 * the icon material, then turns on what the state needs, so a reused slot can be set up again.
 * ShowBookmark and SetHighlight must be called after Init, because Init hides the bookmark and the
 * highlight. SetProgress must also come after Init, because Init resets progress to 0 on unlocked
 * slots.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using BranoVex.Unity;

namespace Stories
{
    public class UIChapterSlot : MonoBehaviour, IPointerClickHandler
    {
        public Action<UIChapterSlot> onSlotClicked;

        public Image chapterIcon;

        public Image chapterSelectedHighlight;

        public Material chapterLockedMaterial;

        public Image bookmark;

        public Image lockedChapterCircle;

        public Image completedChapterCircle;

        public Image unlockedChapterCircle;

        public Text chapterNumberText;

        public Color nextChapterTextColor;

        public Color otherChapterTextColor;

        public Slider chapterProgress;

        public int chapterNumber;

        public State currentState;

        public enum State
        {
            COMPLETED, UNLOCKED, LOCKED
        }

        public void Init(int chapterNumber, State state)
        {
            this.chapterNumber = chapterNumber;
            currentState = state;

            chapterSelectedHighlight.gameObject.SetActive(false);
            bookmark.gameObject.SetActive(false);
            lockedChapterCircle.gameObject.SetActive(false);
            completedChapterCircle.gameObject.SetActive(false);
            unlockedChapterCircle.gameObject.SetActive(false);
            chapterProgress.gameObject.SetActive(false);
            chapterIcon.material = null;

            // Only UNLOCKED shows the progress bar, starting at 0. LOCKED swaps the locked
            // material onto the icon, and COMPLETED and LOCKED share the other text colour.
            switch (state)
            {
                case State.COMPLETED:
                    completedChapterCircle.gameObject.SetActive(true);
                    chapterNumberText.color = otherChapterTextColor;
                    break;
                case State.UNLOCKED:
                    unlockedChapterCircle.gameObject.SetActive(true);
                    chapterNumberText.color = nextChapterTextColor;
                    chapterProgress.gameObject.SetActive(true);
                    chapterProgress.value = 0;
                    break;
                case State.LOCKED:
                    lockedChapterCircle.gameObject.SetActive(true);
                    chapterNumberText.color = otherChapterTextColor;
                    chapterIcon.material = chapterLockedMaterial;
                    break;

            }

            chapterNumberText.text = chapterNumber.ToString();
        }

        public void SetSprite(Sprite sprite)
        {
            chapterIcon.sprite = sprite;
        }

        public void ShowBookmark()
        {
            bookmark.gameObject.SetActive(true);
        }

        /// <summary>
        /// The bar is visible only on unlocked slots, and Slider clamps the value to its min and
        /// max.
        /// </summary>
        public void SetProgress(float progress)
        {
            chapterProgress.value = progress;
        }

        public void SetHighlight(bool value)
        {
            chapterSelectedHighlight.gameObject.SetActive(value);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onSlotClicked != null) { onSlotClicked(this); }
        }
    }

}
