/*
 * A popup whose GoToLibrary makes the close call first and only then runs onGoToLibrary, if one is
 * set.
 */
using System;
using UnityEngine;
using GarraVel;

namespace Stories
{
    public class VisitLibraryPopup : StoriesBasePopup
    {
        public Action onGoToLibrary;

        public VisitLibraryPopup()
        {
        }

        public void GoToLibrary()
        {
            Close(StoriesSounds.POPUP_CLOSE);

            if(onGoToLibrary != null)
            {
                onGoToLibrary();
            }
        }
    }
}
