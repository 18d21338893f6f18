/*
 * Turns deep-link rewards from the Spil SDK into UI updates and a reward popup. The constructor
 * subscribes to SDK callbacks: received reward tokens are claimed at once, and a player-data
 * update whose reason is "Deeplink From Client" is stored in updatedData. The claim and update
 * handlers dispatch key, diamond and key-timer events, with diamonds reduced by the first
 * currency's delta while an update is pending. The popup shows at once in four named states;
 * otherwise it shows when CheckForReward is called later. The pending update is cleared when the
 * popup prepares to close, or by DeeplinkHandled with the same object.
 */
using GarraVel;
using System.Collections.Generic;
using UnityEngine;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Base.Implementations;
using SpilGames.Unity.Json;
using SpilGames.Unity;

namespace Stories
{
public class DeepLinkingManager 
{
    private GameComponents gameComponents;
    private PopupManager popupManager;
    private PopupFactory popupFactory;
    private PlayerWallet playerWallet;

    private IEventDispatcher eventDispatcher;

    /// <summary>
    /// Holds the pending deep-link update; a non-null value means the reward popup has not yet been
    /// dealt with. All handlers share it, and only currencies[0] is ever read from it.
    /// </summary>
    private PlayerDataUpdatedData updatedData = null;
    private List<RewardObject> reward;
    private string rewardType;
    private string reason;


    public DeepLinkingManager(GameComponents gameComponents)
    {
        this.gameComponents = gameComponents;

        playerWallet = gameComponents.TryGet<PlayerWallet>();

        eventDispatcher = gameComponents.TryGet<IEventDispatcher>();

        SpilGames.Unity.Spil.Instance.OnRewardTokenReceived += OnRewardTokenReceived;
        SpilGames.Unity.Spil.Instance.OnRewardTokenClaimed += OnRewardTokenClaimed;
        SpilGames.Unity.Spil.Instance.OnRewardTokenClaimFailed += OnRewardTokenClaimFailed;
        SpilGames.Unity.Spil.Instance.OnPlayerDataUpdated += OnPlayerDataUpdated;
    }

    /// <summary>
    /// Clears the pending update only if it is the same object reference, so a different update
    /// stored in the meantime is kept.
    /// </summary>
    public void DeeplinkHandled(PlayerDataUpdatedData updatedData)
    {
        if (updatedData == this.updatedData)
            this.updatedData = null;
    }

    private void OnRewardTokenReceived(string token, List<RewardObject> reward, string rewardType)
    {
        Debug.Log("Received reward with token: " + token + "-- Rewards: " + JsonHelper.getJSONFromObject<List<RewardObject>>(reward) + "-- For Type: " + rewardType);
        // The token is claimed immediately with the same reward type; this handler stores nothing.
        Spil.Instance.ClaimToken(token, rewardType);

    }
    
    private void OnRewardTokenClaimed(List<RewardObject> reward, string rewardType)
    {
        // reward[0] is read here, so the claimed list must hold at least one entry.
        Debug.Log("Deeplink reward type: "+ rewardType + " Reward: "+ reward[0].id+" "+reward[0].amount);
        this.reward = reward;
        this.rewardType = rewardType;

        PlayerInventory playerInventory = gameComponents.TryGet<PlayerInventory>();
        PlayerWallet playerWallet = gameComponents.TryGet<PlayerWallet>();
        eventDispatcher.Dispatch(new KeysEvent("UPDATE_KEY_VALUE", 0, playerInventory.keys));
        // Subtracts the pending delta only when OnPlayerDataUpdated ran first; otherwise shows the balance as is.
        eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, updatedData != null ? playerWallet.diamonds-updatedData.currencies[0].delta : playerWallet.diamonds));

        eventDispatcher.Dispatch(new KeysEvent("UPDATE_NEXT_KEY_TIME", false, 0L));
    }

    private void OnPlayerDataUpdated(string reason, PlayerDataUpdatedData updatedData)
    {
        // Only updates tagged with this exact reason are handled; every other player-data update
        // is ignored.
        if (reason != "Deeplink From Client")
            return;

        Debug.Log("Deeplink reason: " + reason + " Reward: " + updatedData.currencies[0].name + " " + updatedData.currencies[0].delta);

        StateMachine stateMachine = gameComponents.TryGet<StateMachine>();
        this.updatedData = updatedData;
        this.reason = reason;

        PlayerInventory playerInventory = gameComponents.TryGet<PlayerInventory>();
        PlayerWallet playerWallet = gameComponents.TryGet<PlayerWallet>();
        eventDispatcher.Dispatch(new KeysEvent("UPDATE_KEY_VALUE", 0, playerInventory.keys));
        // Example: with a wallet of 50 diamonds after a reward delta of 10, the UI is told 40.
        eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, playerWallet.diamonds-updatedData.currencies[0].delta));

        eventDispatcher.Dispatch(new KeysEvent("UPDATE_NEXT_KEY_TIME", false, 0L));

        // The popup shows at once only in these four state names. In any other state, the update
        // stays pending for a later CheckForReward call.
        if (stateMachine.CurrentStateName == "Book Viewer" || 
            stateMachine.CurrentStateName == "ChapterViewer" || 
            stateMachine.CurrentStateName == "StoreViewer" || 
            stateMachine.CurrentStateName == "chapterOverview")
        {
            CheckForReward();
        }
    }

    /// <summary>
    /// Does nothing but log unless an update is pending with the deep-link reason. The popup
    /// manager and factory are fetched on each call, not in the constructor.
    /// </summary>
    public void CheckForReward()
    {
        if (updatedData != null && reason == "Deeplink From Client")
        {
            Debug.Log("DEEPLINK REWARD CHECK - reward is ready to show!");
            
            popupManager = gameComponents.TryGet<PopupManager>();
            popupFactory = gameComponents.TryGet<PopupFactory>();

            PlayerInventory playerInventory = gameComponents.TryGet<PlayerInventory>();
            PlayerWallet playerWallet = gameComponents.TryGet<PlayerWallet>();
            eventDispatcher.Dispatch(new KeysEvent("UPDATE_KEY_VALUE", 0, playerInventory.keys));
            eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, playerWallet.diamonds - updatedData.currencies[0].delta));

            eventDispatcher.Dispatch(new KeysEvent("UPDATE_NEXT_KEY_TIME", false, 0L));

            PushNotificationRewardPopup popup = popupFactory.Create(StoriesPopups.PushNotificationRewardPopup.ToString()) as PushNotificationRewardPopup;

            //Open Popup
            popup.Init(updatedData.currencies[0].delta,LocalizationKeys.DEEP_LINKING_REWARD_POPUP_TITLE, LocalizationKeys.DEEP_LINKING_REWARD_POPUP_DESCRIPTION);
            // When the popup starts to close, its diamond is hidden, the diamond animation
            // receives the delta, and the pending update is cleared so that a later CheckForReward
            // does not show the popup again.
            popup.onPrepareToClose += delegate {
                popup.HideDiamond();
                eventDispatcher.Dispatch(new GameplayUIEvent("START_POPUP_DIAMOND_ANIMATION", updatedData.currencies[0].delta));
                updatedData = null;
            };

            popup.Close(StoriesSounds.POPUP_CLOSE);

            popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
        }
        else
        {
            Debug.Log("PUSH NOTIFICATION REWARD CHECK - reward is null!");
        }
    }

    private void OnRewardTokenClaimFailed(string rewardType, SpilErrorMessage error)
    {
        Debug.Log("Error claiming reward for: " + rewardType + "-- With message: " + error.message);
    }
}
}
