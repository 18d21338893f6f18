/*
 * Confirms a logout. Confirming dispatches "GOOGLE_PLAY_LOGOUT_START", then runs the OnLogOut
 * passed to Init, then closes, so event listeners hear about it before the callback runs. Init
 * must run first because the dispatcher is used directly.
 */
using System;
using UnityEngine;
using GarraVel;

namespace Stories
{
    public class GooglePlayLogoutPopup : StoriesBasePopup
    {
        public Action OnLogOut;
        private GarraVel.IEventDispatcher eventDispatcher;

        public void Init(GarraVel.IEventDispatcher eventDispatcher, Action OnLogOut)
        {
            this.eventDispatcher = eventDispatcher;
            this.OnLogOut = OnLogOut;
        }

        public void OnCancel()
        {
            Close(StoriesSounds.POPUP_CLOSE);
        }

        public void OnGoogleLogOut()
        {
            this.eventDispatcher.Dispatch("GOOGLE_PLAY_LOGOUT_START");

            if (OnLogOut != null)
                OnLogOut();

            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
