/*
 * A two-page tutorial popup. Each time it is prepared to show, it resets to page 1 and wires the
 * pagination dots and swipe gestures to the same two page switches. ShowPage1 and ShowPage2 each
 * set both pages and both dots, so exactly one page and one dot are active.
 */
using UnityEngine;

namespace Stories {
    public class SnippetTutorialPopup : StoriesBasePopup
    {

	    public GameObject page1;
        public GameObject page2;

        public UICustomizationPaginationDot pagination1;
        public UICustomizationPaginationDot pagination2;

        public UISwipeImage swipeImage;

        public override void OnPrepareToShow()
        {
            base.OnPrepareToShow();
            ShowPage1();
            // Handlers are assigned with =, so repeated showings replace them instead of stacking
            // them.
            pagination1.onClicked = (pagination) => {
                ShowPage1();
            };
            pagination2.onClicked = (pagination) => {
                ShowPage2();
            };

            // Swiping left moves to page 2; swiping right returns to page 1.
            swipeImage.swipeLeft = delegate(){
                                                ShowPage2();
                                             };
            swipeImage.swipeRight = delegate () {
                                                    ShowPage1();
                                                 };
        }

        public void ShowPage1()
        {
            page1.SetActive(true);
            page2.SetActive(false);
            pagination1.SetSelected(true);
            pagination2.SetSelected(false);
        }

        public void ShowPage2()
        {
            page1.SetActive(false);
            page2.SetActive(true);
            pagination1.SetSelected(false);
            pagination2.SetSelected(true);
        }

    }
}
