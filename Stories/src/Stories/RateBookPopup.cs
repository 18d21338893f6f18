/*
 * Star-rating prompt. The first choice lights stars 0 to starId-1 (for example, starId 3 lights
 * three) and reports starId through onRated; later choices are ignored. Backing out before rating
 * raises onNotRate.
 */
using System;
using UnityEngine;

namespace Stories
{
    public class RateBookPopup : StoriesBasePopup
    {

        public Action<int> onRated;
        public Action onNotRate;
        public GameObject[] stars;

        protected bool rated;

        public void OnStarChosen(int starId)
        {
            if (rated) return;

            for (int i = 0; i < starId; i++) stars[i].SetActive(true);
            rated = true;

            if (onRated != null) onRated(starId);
        }

        public void OnBackChosen()
        {
            if (!rated)
            {
                if (onNotRate != null) onNotRate();
            }
            Close(StoriesSounds.POPUP_CLOSE);
        }

        public override void Close()
        {
            OnBackChosen();
            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
