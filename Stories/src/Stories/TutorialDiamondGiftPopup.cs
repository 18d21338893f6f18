/*
 * A tutorial gift popup whose AddGift passes onGetGift to DataUtils.SafeCall at most once per
 * instance, guarded by the notified flag.
 */
using System;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class TutorialDiamondGiftPopup : StoriesBasePopup
    {
        public Action onGetGift;
        protected bool notified;

        public TutorialDiamondGiftPopup()
        {
        }

        public void AddGift()
        {
            if (notified) return;
            notified = true;
            DataUtils.SafeCall(onGetGift);
        }
    }

}
