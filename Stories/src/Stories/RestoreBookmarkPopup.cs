/*
 * Confirming calls onConfirm through DataUtils.SafeCall and then closes with the popup-close
 * sound.
 */
using System;
using GarraVel;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public class RestoreBookmarkPopup : StoriesBasePopup
    {
        public Action onConfirm;

        public void OnConfirm()
        {
            DataUtils.SafeCall(onConfirm);
            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
