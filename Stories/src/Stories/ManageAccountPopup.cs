/*
 * Offers a Facebook connect button that only raises onFacebookConnect; the popup closes itself
 * when the dispatcher raises "CONNECT_COMPLETE", which it registers for in Init. Init must run
 * before either exit, since the completion handler and cancel both use the stored dispatcher.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using GarraVel;

namespace Stories
{
    public class ManageAccountPopup : StoriesBasePopup
    {
        public Action onFacebookConnect;

        public Button fbButton;

        private IEventDispatcher eventDispatcher;

        public void Init(IEventDispatcher eventDispatcher)
        {
            this.eventDispatcher = eventDispatcher;

            this.eventDispatcher.Register("CONNECT_COMPLETE", OnFBConnect);
        }

        private void OnFBConnect(GarraVel.Event obj)
        {
            // Unregisters here because this popup has no OnClosed cleanup; OnCancel also
            // unregisters the handler.
            eventDispatcher.Unregister("CONNECT_COMPLETE", OnFBConnect);
            Close(StoriesSounds.POPUP_CLOSE);
        }

        public void OnCancel()
        {
            eventDispatcher.Unregister("CONNECT_COMPLETE", OnFBConnect);
            Close(StoriesSounds.POPUP_CLOSE);
        }

        public void OnFacebookConnect()
        {
            if (onFacebookConnect != null) onFacebookConnect();
        }
    }
}
