/*
 * Confirms quitting. Exit calls Application.Quit and then closes, which still dismisses the popup
 * in the editor, where Quit has no effect; cancel just closes.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;

namespace Stories
{
    public class GameExitPopup : StoriesBasePopup
    {
        public void OnCancel()
        {
            Close(StoriesSounds.POPUP_CLOSE);
        }

        public void OnGameExit()
        {
            Application.Quit();
            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
