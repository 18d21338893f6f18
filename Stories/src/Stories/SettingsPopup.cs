/*
 * Drives the settings popup. Init pulls services from the component registry, paints each toggle
 * from current state, fills the version line and subscribes to the Facebook and social-platform
 * completion events. Button handlers either change state directly or start a login or logout whose
 * result comes back through those events, and the handlers then repaint the matching button and
 * description. Close removes both subscriptions, so Init and Close are meant to run in pairs for
 * each showing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GarraVel;
using BranoVex.Unity;

/// <summary>
/// Collections of methods used in the Settings popup
/// </summary>
namespace Stories
{
	public class SettingsPopup : StoriesBasePopup
	{
        public Text versionText;
        public Text userIDText;
        public GameObject processingScreen;

        public Text googleDescriptionText;
        public Text facebookDescriptionText;
        public GameObject googleContainer;

        public Button soundButton;
        public Sprite soundOnButton;
        public Sprite soundOffButton;
        public Slider autoPlaySlider;

        public Button achievementButton;
        public Material grayScaleMaterial;

        [Header("Facebook")]
        public Button fbButton;
        public Sprite loginButton;
        public Sprite logoutButton;
        public GameObject facebookContainer;

        [Header("Notifications")]
        public Button notificationButton;
        public Sprite notificationOnButton;
        public Sprite notificationOffButton;

        private GameComponents components;
        private IEventDispatcher eventDispatcher;
        private SocialPlatformManager socialManager;

        protected PushNotificationsManager  pushNotificationsManager;
        protected LocalNotificationManager  localNotificationManager;
        protected PopupFactory              popupFactory;
        protected GameConfig                config;
        protected GameStateDataSynchronizer dataSynchronizer;

        /// <summary>
        /// Starts from the session's Facebook flag in Init and changes only in OnFBConnect;
        /// OnFacebookButtonClick reads it to choose login or logout.
        /// </summary>
        private bool isConnectedToFB;
        
		public void Init(GameComponents components, bool isGameplay, long bundleTimestamp = 0)
        {
            this.components = components;
            eventDispatcher = this.components.Get<IEventDispatcher>();
            socialManager = this.components.Get<SocialPlatformManager>();
            pushNotificationsManager = this.components.Get<PushNotificationsManager>();
            // Fetched with TryGet and null-checked in OnNotificationButtonClick, so this service
            // may be absent.
            localNotificationManager = this.components.TryGet<LocalNotificationManager>();
            popupFactory = this.components.Get<PopupFactory>();
            isConnectedToFB = this.components.Get<AppTemplateMaxi.SessionData>().isFBLogged;
            config = this.components.Get<GameConfig>();
            dataSynchronizer = this.components.Get<GameStateDataSynchronizer>();

            if(!isGameplay)
            {
                (fbButton.targetGraphic as Image).sprite = isConnectedToFB ? logoutButton : loginButton;
            }
            else
            {
                //Can't be connected in gameplay - so close this container
                facebookContainer.SetActive(false);
            }

            (notificationButton.targetGraphic as Image).sprite = pushNotificationsManager.NotificationsEnabled ? notificationOnButton : notificationOffButton;
            // A null material gives the button its default look; players who are not authenticated
            // see it through the grayscale material.
            achievementButton.image.material = socialManager.IsUserAuthenticated() ? null : grayScaleMaterial;
            string devBuild = Debug.isDebugBuild ? "dev" : string.Empty;
            versionText.text = Zallezo.GetString(LocalizationKeys.SETTINGS_POPUP_VERSION.ToString(), LocalizationKeys.SETTINGS_POPUP_VERSION.ToString()) + " " + Application.version + " " + devBuild;

            // Debug builds append the config manifest timestamp and, in gameplay, the book bundle
            // timestamp, which defaults to 0. They also reveal the player ID text; release builds
            // leave that object as the scene sets it.
            if (Debug.isDebugBuild)
            {
                versionText.text += "\nConfig: " + config.manifestTimestamp.ToString();
                if (isGameplay)
                {
                    versionText.text += "\nBook Config: " + bundleTimestamp.ToString();
                }
                userIDText.gameObject.SetActive(true);
                userIDText.text = "Player ID: " + SpilGames.Unity.Spil.Instance.GetSpilUserId();
            }

            // In Unity, assigning Slider.value raises onValueChanged when the value differs, so
            // any listener such as OnAutoPlayChanged may run here with the stored speed.
            autoPlaySlider.value = Convert.ToInt32(dataSynchronizer.data.autoPlayData.autoPlaySpeedLevel);
            facebookDescriptionText.text = isConnectedToFB ? Zallezo.GetString(LocalizationKeys.SETTINGS_POPUP_FACEBOOK_DESCRIPTION_LOGGED.ToString(), LocalizationKeys.SETTINGS_POPUP_FACEBOOK_DESCRIPTION_LOGGED.ToString()) : Zallezo.GetString(LocalizationKeys.SETTINGS_POPUP_FACEBOOK_DESCRIPTION.ToString(), LocalizationKeys.SETTINGS_POPUP_FACEBOOK_DESCRIPTION.ToString());
            googleDescriptionText.text = socialManager.IsUserAuthenticated() ? Zallezo.GetString(LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION_LOGGED.ToString(), LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION_LOGGED.ToString()) : Zallezo.GetString(LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION.ToString(), LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION.ToString());
            // Paired with the Unregister calls in Close. From then on, the handlers below repaint
            // the UI whenever a login or authorization completes.
            eventDispatcher.Register(StoriesEvents.CONNECT_COMPLETE, OnFBConnect);
            eventDispatcher.Register(StoriesEvents.AUTHORIZATION_COMPLETE, OnSocialPlatformConnect);

        }
        /// <summary>
        /// Ignores the event payload and re-reads IsUserAuthenticated, so both successful and
        /// failed authorization repaint the same way.
        /// </summary>
        private void OnSocialPlatformConnect(GarraVel.Event obj)
        {
            SocialPlatformEvent evt = obj as SocialPlatformEvent;
            googleDescriptionText.text = socialManager.IsUserAuthenticated() ? Zallezo.GetString(LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION_LOGGED.ToString(), LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION_LOGGED.ToString()) : Zallezo.GetString(LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION.ToString(), LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION.ToString());
            achievementButton.image.material = socialManager.IsUserAuthenticated() ? null : grayScaleMaterial;
        }

        private void OnFBConnect(GarraVel.Event obj)
        {
            FBConnectEvent evt      = obj as FBConnectEvent;
            // One event covers both login and logout, because OnFacebookConnect and
            // OnFacebookDisconnect both dispatch CONNECT_COMPLETE with the command's result.
            isConnectedToFB         = evt.isLoggedToFB;
            (fbButton.targetGraphic as Image).sprite = isConnectedToFB ? logoutButton : loginButton;
            facebookDescriptionText.text = isConnectedToFB ?Zallezo.GetString(LocalizationKeys.SETTINGS_POPUP_FACEBOOK_DESCRIPTION_LOGGED.ToString(), LocalizationKeys.SETTINGS_POPUP_FACEBOOK_DESCRIPTION_LOGGED.ToString()) : Zallezo.GetString(LocalizationKeys.SETTINGS_POPUP_FACEBOOK_DESCRIPTION.ToString(), LocalizationKeys.SETTINGS_POPUP_FACEBOOK_DESCRIPTION.ToString());
            // Dismisses the overlay that OnFacebookConnect or OnFacebookDisconnect raised before
            // starting the command.
            processingScreen.SetActive(false);
            if (Debug.isDebugBuild)
            {
                userIDText.gameObject.SetActive(true);
                userIDText.text = "Player ID: " + SpilGames.Unity.Spil.Instance.GetSpilUserId();
            }
        }

        /// <summary>
        /// Unity passes false when the app resumes; hiding a still-visible processing overlay then
        /// keeps the popup usable even if OnFBConnect has not run yet.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if(!pauseStatus && processingScreen.activeSelf)
            {
                processingScreen.SetActive(false);
            }
        }

        #region UIEvents
        /// <summary>
        /// When clicking on the support button
        /// </summary>
        public void OnSupportButtonClick()
        {
            SupportPopup popup = popupFactory.Create(StoriesPopups.SupportPopup.ToString()) as SupportPopup;
            popup.Init(eventDispatcher, config);
            popup.Show(popupManager, this);
        }

        /// <summary>
        /// When clicking on Regulations
        /// </summary>
        public void OnRegulationsClick()
        {
            RegulationsPopup popup = popupFactory.Create(StoriesPopups.RegulationsPopup.ToString()) as RegulationsPopup;
            popup.Init(eventDispatcher);
            popup.Show(popupManager, this);
        }

        /// <summary>
        /// When clicking the ok button
        /// </summary>
        public void OnCancel()
        {
            // Does nothing while another popup, such as one opened from here, is on top; with no
            // popup manager it closes unconditionally.
            if (popupManager != null && popupManager.CurrentPopup != this)
            {
                return;
            }

            Close();
        }

        /// <summary>
        /// Declared without override, so it runs only through a SettingsPopup-typed reference such
        /// as from OnCancel; a call through a base-typed reference goes to the base Close and does
        /// not reach these Unregister calls.
        /// </summary>
        public void Close()
        {
            eventDispatcher.Unregister(StoriesEvents.CONNECT_COMPLETE, OnFBConnect);
            eventDispatcher.Unregister(StoriesEvents.AUTHORIZATION_COMPLETE, OnSocialPlatformConnect);
            Close(StoriesSounds.POPUP_CLOSE);
        }

        /// <summary>
        /// When changing the autoplay slider value
        /// </summary>
        /// <param name="value"></param>
        public void OnAutoPlayChanged(float value)
        {
            dataSynchronizer.SetAutoPlaySpeed(value);
        }

        /// <summary>
        /// Chooses by the cached flag rather than a fresh query, so the flag must be current when
        /// the button is pressed.
        /// </summary>
        public void OnFacebookButtonClick()
        {
            if(isConnectedToFB)
            {
                OnFacebookDisconnect();
            }
            else
            {
                OnFacebookConnect();
            }
        }

        void OnFacebookConnect()
        {
            // A new command is made for each click. Its completion callback turns the login result
            // into CONNECT_COMPLETE, which OnFBConnect handles, and that also hides the overlay
            // shown here.
            LoginProcessCommand loginProcessCommand = new LoginProcessCommand(components);
            processingScreen.SetActive(true);
            loginProcessCommand.onLoginCompleted += (isFBLogin)=>{
                                                                    eventDispatcher.Dispatch(new FBConnectEvent(StoriesEvents.CONNECT_COMPLETE, isFBLogin));
                                                                 };
            loginProcessCommand.LoginToFacebook();
        }

        void OnFacebookDisconnect()
        {
            // Logout follows the same path as login: the overlay goes up and the command's result
            // is re-broadcast as CONNECT_COMPLETE.
            LoginProcessCommand loginProcessCommand = new LoginProcessCommand(components);
            processingScreen.SetActive(true);
            loginProcessCommand.onLoginCompleted += (isFBLogin) =>
            {
                eventDispatcher.Dispatch(new FBConnectEvent(StoriesEvents.CONNECT_COMPLETE, isFBLogin));
            };
            loginProcessCommand.LogoutFromFacebook();
        }

        public void OnGoogleButtonClick()
        {         
            if (!socialManager.IsUserAuthenticated())
            {
                OnGoogleConnect();
            }
            else
            {
                OnGoogleDisconnect();
            }
        }

        void OnGoogleConnect()
        {
            // The outcome is not handled here; OnSocialPlatformConnect repaints when
            // AUTHORIZATION_COMPLETE arrives.
            socialManager.Autheniticate();
        }

        void OnGoogleDisconnect()
        {
            // Passes OnGoogleLogout as the popup's callback, which re-reads the authentication
            // state to repaint the Google text and the achievement tint.
            GooglePlayLogoutPopup popup = popupFactory.Create(StoriesPopups.GooglePlayLogoutPopup.ToString()) as GooglePlayLogoutPopup;
            popup.Init(eventDispatcher, OnGoogleLogout);
            popup.Show(popupManager, this);
        }

        private void OnGoogleLogout()
        {
            googleDescriptionText.text = socialManager.IsUserAuthenticated() ? Zallezo.GetString(LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION_LOGGED.ToString(), LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION_LOGGED.ToString()) : Zallezo.GetString(LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION.ToString(), LocalizationKeys.SETTINGS_POPUP_GOOGLE_DESCRIPTION.ToString());
            achievementButton.image.material = socialManager.IsUserAuthenticated() ? null : grayScaleMaterial;
        }

        public void OnAchievementButtonClick()
        {
            // Authenticated players go straight to the platform achievements view; everyone else
            // gets a popup whose login button starts authentication.
            if (socialManager.IsUserAuthenticated())
            {
                socialManager.ShowAchievements();
            }
            else
            {
                AchievementsPopup popup = popupFactory.Create(StoriesPopups.AchievementsPopup.ToString()) as AchievementsPopup;
                popup.Init(Application.platform, eventDispatcher);
                popup.onLoginButtonClick = delegate ()
                {
                    socialManager.Autheniticate();
                };
                popup.Show(popupManager, this);
            }
        }

        public void OnNotificationButtonClick()
        {
            // The checks below read NotificationsEnabled after the toggle. So once notifications
            // are off, already scheduled local notifications are cleared too, and the sprite shows
            // the new state.
            pushNotificationsManager.SetNotificationListening(!pushNotificationsManager.NotificationsEnabled);
            if(!pushNotificationsManager.NotificationsEnabled && localNotificationManager != null)
            {
                localNotificationManager.ClearScheduledNotifications();
            }
            (notificationButton.targetGraphic as Image).sprite = pushNotificationsManager.NotificationsEnabled ? notificationOnButton : notificationOffButton;
        }

        public void OnLikeUsButtonClick()
        {
            Application.OpenURL("https://www.facebook.com/StoryBeatsGame");
        }

        #endregion
    }
}
