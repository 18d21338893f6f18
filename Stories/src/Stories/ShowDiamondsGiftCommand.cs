/*
 * Shows a diamond gift popup and, when the player accepts, claims a reward token through the SDK
 * singleton. Success or failure arrives through SDK callbacks: failure logs and closes the popup;
 * success closes it, plays a diamond animation when currencies changed, and hands the update to
 * the deep-linking manager. The command completes after the animation, on failure, or straight
 * away when no currency changed.
 */
using System;
using GarraVel;
using UnityEngine;

using Object=UnityEngine.Object;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity;

namespace Stories
{
    public class ShowDiamondsGiftCommand : StoriesUICommand
    {
        private readonly string _tokenName;
        private readonly PopupFactory _popupFactory;
        private readonly PopupManager _popupManager;
        private readonly IEventDispatcher _eventDispatcher;
        private readonly DeepLinkingManager _deepLinkingManager;
        private readonly PlayerWallet _wallet;

        private TutorialDiamondGiftPopup popup;

        public ShowDiamondsGiftCommand(string tokenName, PopupFactory popupFactory, PopupManager popupManager, IEventDispatcher eventDispatcher, DeepLinkingManager deepLinkingManager, PlayerWallet wallet)
        {
            _tokenName = tokenName;
            _popupFactory = popupFactory;
            _popupManager = popupManager;
            _eventDispatcher = eventDispatcher;
            _deepLinkingManager = deepLinkingManager;
            _wallet = wallet;
        }

        override public void Execute()
        {
            popup = _popupFactory.Create(StoriesPopups.DiamondsGiftPopup.ToString()) as TutorialDiamondGiftPopup;
            popup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
            // SDK handlers are attached only when the player taps the gift, so no reply is handled
            // before then; CleanListeners detaches them.
            popup.onGetGift += () =>
            {
                Spil.Instance.OnPlayerDataUpdated += OnGiftAwarded;
                Spil.Instance.OnRewardTokenClaimFailed += OnGiftFailed;
                Spil.Instance.ClaimToken(_tokenName, "deeplink");
            };
        }

        private void OnGiftFailed(string a, SpilErrorMessage error)
        {
            Debug.LogError("Could not award diamonds for premium choice tutorial! " + error.message);
            popup.Close(StoriesSounds.POPUP_CLOSE);

            Complete();
        }

        private void OnGiftAwarded(string reason, PlayerDataUpdatedData updatedData)
        {
            // Player data updates with any other reason are ignored, so unrelated updates do not
            // close the popup.
            if (reason == "Deeplink From Client")
            {
                popup.Close(StoriesSounds.POPUP_CLOSE);

                if (updatedData.currencies.Count > 0)
                {
                    _eventDispatcher.Dispatch(new GameplayUIEvent("SHOW_CURRENCY_BAR"));
                    // Sends the wallet total minus the first currency's delta before the animation
                    // starts; e.g. a wallet of 150 and delta 50 send 100, and the animation is
                    // then given 50.
                    _eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, _wallet.diamonds - updatedData.currencies[0].delta));
                    // Registers for the animation end before starting it so an immediate end is
                    // caught.
                    _eventDispatcher.Register("POPUP_DIAMOND_ANIMATION_COMPLETE", OnDiamondAnimationComplete);
                    _eventDispatcher.Dispatch(new GameplayUIEvent("START_POPUP_DIAMOND_ANIMATION_2", updatedData.currencies[0].delta));
                }
                else
                {
                    Complete();
                }
                // Runs in both branches, after the popup closes.
                _deepLinkingManager.DeeplinkHandled(updatedData);
            }
        }

        private void OnDiamondAnimationComplete(GarraVel.Event obj)
        {
            _eventDispatcher.Dispatch(new GameplayUIEvent("HIDE_CURRENCY_BAR"));
            Complete();
        }

        public override void CleanListeners()
        {
            Spil.Instance.OnPlayerDataUpdated -= OnGiftAwarded;
            Spil.Instance.OnRewardTokenClaimFailed -= OnGiftFailed;
            _eventDispatcher.Unregister("POPUP_DIAMOND_ANIMATION_COMPLETE", OnDiamondAnimationComplete);
        }

        public override bool IsValid()
        {
            return true;
        }

        public override bool IsTrackedAsScreen()
        {
            return false;
        }
    }
}
