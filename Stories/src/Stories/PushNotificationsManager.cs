/*
 * Turns push notifications on or off from a stored player preference and handles rewards delivered
 * through the Spil SDK. A received reward is credited to the wallet at once and kept in
 * rewardResponse. Its popup is shown straight away only in four named screen states; otherwise it
 * waits until a caller runs CheckForReward. CheckForReward refreshes the currency displays, shows
 * the popup and clears the pending reward when the popup starts to close.
 */
using GarraVel;
using SpilGames.Unity.Base.Implementations;
using SpilGames.Unity.Base.SDK;
using UnityEngine;

namespace Stories
{
    public class PushNotificationsManager
    {
        /// <summary>
        /// PlayerPrefs key that holds 1 for enabled and 0 for disabled.
        /// </summary>
        public static string PUSH_NOTIFICATIONS = "pushNotificationsEnabled";

        private GameComponents gameComponents;
        private PopupManager popupManager;
        private PopupFactory popupFactory;
        private PlayerWallet playerWallet;
        private GameStateDataSynchronizer dataSynchronizer;
        private IEventDispatcher eventDispatcher;

        /// <summary>
        /// Reward waiting for its popup; null when nothing is waiting.
        /// </summary>
        private PushNotificationRewardResponse rewardResponse;

        /// <summary>
        /// Subscribes to the SDK reward callback and applies the saved preference right away, so
        /// the SDK state matches it on every start.
        /// </summary>
        public PushNotificationsManager(GameComponents gameComponents)
        {
            this.gameComponents = gameComponents;
            playerWallet = gameComponents.TryGet<PlayerWallet>();
            eventDispatcher = gameComponents.TryGet<IEventDispatcher>();
            dataSynchronizer = gameComponents.TryGet<GameStateDataSynchronizer>();

            SpilGames.Unity.Spil.Instance.OnReward += OnRewardReceived;

            SetNotificationStatus();
        }

        public bool NotificationsEnabled
        {
            get
            {
                // A missing key counts as enabled, so notifications stay on until the player turns
                // them off.
                return PlayerPrefs.GetInt(PUSH_NOTIFICATIONS, 1) == 1;
            }
        }

        private void OnRewardReceived(PushNotificationRewardResponse rewardResponse)
        {
            Debug.Log("PUSH NOTIFICATION REWARD " + rewardResponse.data.eventData.currencyId + "_" + rewardResponse.data.eventData.currencyName + " value: " + rewardResponse.data.eventData.reward);

            StateMachine stateMachine = gameComponents.TryGet<StateMachine>();

            // Currency is credited at once in every state, through the game's wallet. Only the popup
            // depends on the current screen.
            playerWallet.AddDiamonds((int)rewardResponse.data.eventData.reward, PlayerWallet.AddCurrencyReason.PushNotificationReward,
                    stateMachine.CurrentStateName, "PushReward");

            // Kept so CheckForReward can show the popup later. A second reward arriving before
            // then replaces this one's popup data, though both amounts were credited.
            this.rewardResponse = rewardResponse;

            // Only these exact state names trigger the popup at once; any other state leaves the
            // reward pending.
            if (stateMachine.CurrentStateName == "Book Viewer" || stateMachine.CurrentStateName == "ChapterViewer" || stateMachine.CurrentStateName == "StoreViewer" || stateMachine.CurrentStateName == "chapterOverview")
            {
                CheckForReward();
            }
        }

        public void CheckForReward()
        {
            if (rewardResponse != null)
            {
                Debug.Log("PUSH NOTIFICATION REWARD CHECK - reward is ready to show!");
                popupManager = gameComponents.TryGet<PopupManager>();
                popupFactory = gameComponents.TryGet<PopupFactory>();

                PlayerInventory inventory = gameComponents.TryGet<PlayerInventory>();
                PlayerWallet playerWallet = gameComponents.TryGet<PlayerWallet>();
                // The diamond display is set to the balance minus the reward, because the wallet
                // was already credited. With 150 diamonds after a reward of 50 it shows 100, and
                // the closing animation then plays the 50.
                eventDispatcher.Dispatch(new KeysEvent(StoriesEvents.UPDATE_KEY_VALUE, 0, inventory.keys));
                eventDispatcher.Dispatch(new DiamondsEvent(StoriesEvents.DIAMONDS_UPDATED, 0,
                    playerWallet.diamonds - rewardResponse.data.eventData.reward));

                eventDispatcher.Dispatch(new KeysEvent(StoriesEvents.UPDATE_NEXT_KEY_TIME, false, 0L));
                
                PushNotificationRewardPopup popup = popupFactory.Create(StoriesPopups.PushNotificationRewardPopup.ToString()) as PushNotificationRewardPopup;
                popup.Init((int)rewardResponse.data.eventData.reward, LocalizationKeys.PUSH_NOTIFICATION_REWARD_POPUP_TITLE,LocalizationKeys.PUSH_NOTIFICATION_REWARD_POPUP_DESCRIPTION);

                // The pending reward is cleared only when the popup starts closing, so calling
                // CheckForReward again before then shows a second popup for the same reward.
                popup.onPrepareToClose += (me) =>
                {
                    popup.HideDiamond();
                    eventDispatcher.Dispatch(new GameplayUIEvent(StoriesEvents.START_POPUP_DIAMOND_ANIMATION, rewardResponse.data.eventData.reward));
                    rewardResponse = null;
                };
                popup.Close(StoriesSounds.POPUP_CLOSE);
                popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
            }
            else
            {
                Debug.Log("PUSH NOTIFICATION REWARD CHECK - reward is null!");
            }
        }

        /// <summary>
        /// Stores the choice first, then applies it to the SDK through SetNotificationStatus.
        /// </summary>
        public void SetNotificationListening(bool enabled)
        {
            PlayerPrefs.SetInt(PUSH_NOTIFICATIONS, enabled ? 1 : 0);
            SetNotificationStatus();
        }

        private void SetNotificationStatus()
        {
            if (NotificationsEnabled)
            {
                SpilGames.Unity.Spil.Instance.EnablePushNotifications();
            }
            else
            {
                SpilGames.Unity.Spil.Instance.DisablePushNotifications();
            }
        }


    }
}
