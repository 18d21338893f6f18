/*
 * Drives a social sign-in through the Facebook SDK and the Spil backend, then brings the player's
 * saved data in. Execute makes sure Facebook is initialized and goes on to LoginToFacebook only
 * when Spil already reports a logged-in user. LoginToFacebook reuses a still-valid access token or
 * asks Facebook for a new one, and hands either to Spil's UserLogin. Each stage attaches the
 * handlers for the next Spil events and detaches them once they fire, so a handler only reacts
 * during its own stage. FinishLogin reports the outcome to SessionData, the event dispatcher and
 * onLoginCompleted.
 */
using AppTemplateMaxi;
using BranoVex.Unity;
using DG.Tweening;
using Facebook.Unity;
using GarraVel;
using SpilGames.Unity;
using SpilGames.Unity.Base;
using SpilGames.Unity.Base.Implementations;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Core.Interface;
using SpilGames.Unity.Json;
using System;
using System.Collections.Generic;

namespace Stories
{
    public class LoginProcessCommand
    {
        /// <summary>
        /// Called by FinishLogin with true when the user ended up signed in, false otherwise; it
        /// may be left null.
        /// </summary>
        public Action<bool> onLoginCompleted;

        /// <summary>
        /// Both copies from the last reported merge conflict, kept so OnUserDataHandleMerge can
        /// build the chosen payload when the dialog answers.
        /// </summary>
        protected MergeConflictData localData, remoteData;

        protected GameComponents gameComponents;

        public LoginProcessCommand(GameComponents gameComponents)
        {
            this.gameComponents = gameComponents;
        }

        /// <summary>
        /// FB.Init completes asynchronously and calls OnFBInit. When the SDK is already
        /// initialized, the callback is called directly, so both cases continue the same way.
        /// </summary>
        public void Execute()
        {
            if (!FB.IsInitialized)
            {
                FB.Init(OnFBInit);
            }
            else
            {
                OnFBInit();
            }
        }

        private void OnFBInit()
        {
            // Only a user whom Spil already counts as logged in goes through the Facebook step.
            // Otherwise the process ends at once with false and no login dialog opens.
            if (Spil.Instance.IsLoggedIn()) LoginToFacebook();
            else FinishLogin(false);
        }

        public void LoginToFacebook()
        {
            var at = AccessToken.CurrentAccessToken;
            // A new Facebook login is needed when the token is missing, its string is empty, or it
            // expires within one minute. Example: expiry at 12:00:30 UTC and now at 11:59:45 give
            // 11:59:30 <= 11:59:45, so the token is treated as expired.
            if (at == null || string.IsNullOrEmpty(at.TokenString) || at.ExpirationTime - TimeSpan.FromMinutes(1) <= DateTime.UtcNow)
            {
                // Read permissions requested from Facebook; the result arrives in OnFBLoginResult.
                var perms = new List<string>();
                perms.Add("public_profile");
                perms.Add("email");
                perms.Add("user_friends");
                FB.LogInWithReadPermissions(perms, OnFBLoginResult);
            }
            else
            {
                // Removing before adding keeps each handler attached at most once, since removing
                // an unattached handler does nothing in C#. Without this, repeated logins would
                // run OnLoginSuccessful several times.
                Spil.Instance.OnLoginSuccessful -= OnLoginSuccessful;
                Spil.Instance.OnLoginFailed -= OnLoginFailed;
                Spil.Instance.OnLoginSuccessful += OnLoginSuccessful;
                Spil.Instance.OnLoginFailed += OnLoginFailed;
                Spil.Instance.UserLogin(at.UserId, "facebook", at.TokenString);
            }
        }

        /// <summary>
        /// Asks Spil to log out; the outcome arrives in OnLogoutSuccessful or OnLogoutFailed, and
        /// each of them detaches both logout handlers.
        /// </summary>
        public void LogoutFromFacebook()
        {
            Spil.Instance.OnLogoutSuccessful += OnLogoutSuccessful;
            Spil.Instance.OnLogoutFailed += OnLogoutFailed;
            Spil.Instance.UserLogout(false);
        }

        void OnLogoutSuccessful()
        {
            // After Spil confirms the logout, the Facebook session is ended and play switches to
            // guest. The login handlers are reattached so the guest sign-in result is received,
            // and the command reports false.
            FB.LogOut();
            Spil.Instance.OnLogoutSuccessful -= OnLogoutSuccessful;
            Spil.Instance.OnLogoutFailed -= OnLogoutFailed;
            Spil.Instance.UserPlayAsGuest();
            Spil.Instance.OnLoginSuccessful -= OnLoginSuccessful;
            Spil.Instance.OnLoginFailed -= OnLoginFailed;
            Spil.Instance.OnLoginSuccessful += OnLoginSuccessful;
            Spil.Instance.OnLoginFailed += OnLoginFailed;
            FinishLogin(false);
        }

        void OnLogoutFailed(SpilErrorMessage errorMessage)
        {
            // Only shows Spil's error text. FinishLogin is not called, so onLoginCompleted is not
            // raised for a failed logout.
            Spil.Instance.OnLogoutSuccessful -= OnLogoutSuccessful;
            Spil.Instance.OnLogoutFailed -= OnLogoutFailed;
            Spil.Instance.ShowNativeDialog("Logout Error", errorMessage.message, "Ok");
        }

        void OnFBLoginResult(ILoginResult result)
        {
            // A cancelled dialog or any error text ends the process with false. Otherwise the new
            // token goes to Spil exactly as in the cached-token branch of LoginToFacebook.
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                FinishLogin(false);
            }
            else
            {
                Spil.Instance.OnLoginSuccessful -= OnLoginSuccessful;
                Spil.Instance.OnLoginFailed -= OnLoginFailed;
                Spil.Instance.OnLoginSuccessful += OnLoginSuccessful;
                Spil.Instance.OnLoginFailed += OnLoginFailed;
                Spil.Instance.UserLogin(result.AccessToken.UserId, "facebook", result.AccessToken.TokenString);
            }
        }

        void OnLoginFailed(SpilErrorMessage errorMessage)
        {
            // Detaches both login handlers so a later attempt starts clean, shows Spil's message
            // and reports false.
            Spil.Instance.OnLoginSuccessful -= OnLoginSuccessful;
            Spil.Instance.OnLoginFailed -= OnLoginFailed;
            UnityEngine.Debug.LogError("FAILED TO LOG USER AS SOCIAL USER!");
            Spil.Instance.ShowNativeDialog("Login Error", errorMessage.message, "Ok");
            FinishLogin(false);
        }

        void OnLoginSuccessful(bool resetData, string socialProvider, string socialId, bool isGuest)
        {
            Spil.Instance.OnLoginSuccessful -= OnLoginSuccessful;
            Spil.Instance.OnLoginFailed -= OnLoginFailed;

            // The login succeeded, so the data-stage handlers are attached, each removed first to
            // avoid doubles. One of data available, sync error or merge conflict is expected next.
            // The authentication-error handler is attached the same way.
            Spil.Instance.OnUserDataAvailable -= OnUserDataAvailable;
            Spil.Instance.OnUserDataSyncError -= OnUserDataSyncError;
            Spil.Instance.OnUserDataMergeConflict -= OnUserDataMergeConflict;
            Spil.Instance.OnUserDataAvailable += OnUserDataAvailable;
            Spil.Instance.OnUserDataSyncError += OnUserDataSyncError;
            Spil.Instance.OnUserDataMergeConflict += OnUserDataMergeConflict;

            Spil.Instance.OnAuthenticationError -= OnAuthenticationError;
            Spil.Instance.OnAuthenticationError += OnAuthenticationError;

            // When Spil signals resetData, the stored data is reset rather than fetched. Otherwise
            // RequestUserData is what leads to the data events attached above.
            if (resetData)
            {
                Spil.Instance.ResetData();
            }
            else
            {
                Spil.Instance.RequestUserData();
            }
        }

        void OnAuthenticationError(SpilErrorMessage errorMessage)
        {
            Spil.Instance.OnAuthenticationError -= OnAuthenticationError;
            // OnRequestLogin, raised through Spil after this dialog, restarts the flow at
            // LoginToFacebook.
            Spil.Instance.OnRequestLogin += OnRequesLogin;
            Spil.Instance.ShowUnauthorizedDialog("Unauthorized Login", "Your session has been expired, do you want to relog?", "Log In", "Play as Guest");
        }

        void OnRequesLogin()
        {
            Spil.Instance.OnRequestLogin -= OnRequesLogin;
            LoginToFacebook();
        }

        void OnUserDataMergeConflict(MergeConflictData localData, MergeConflictData remoteData)
        {
            this.localData = localData;
            this.remoteData = remoteData;

            // OnUserDataAvailable is detached so the plain sync path cannot also finish the login;
            // after a conflict, completion comes through OnMergeSuccessful. The dialog shows the
            // client time and device model of both copies.
            Spil.Instance.OnUserDataAvailable -= OnUserDataAvailable;
            Spil.Instance.OnUserDataMergeConflict -= OnUserDataMergeConflict;
            Spil.Instance.OnUserDataHandleMerge += OnUserDataHandleMerge;
            var message = "Local time: " + localData.metaData.clientTime + "\n" +
            "Local device model: " + localData.metaData.deviceModel + "\n\n" +
            "Remote time: " + remoteData.metaData.clientTime + "\n" +
            "Remote device model: " + remoteData.metaData.deviceModel;
            Spil.Instance.ShowMergeConflictDialog("Merge Conflict", message, "Local", "Remote", "Merge");
        }

        void OnUserDataHandleMerge(string mergeType)
        {
            Spil.Instance.OnUserDataHandleMerge -= OnUserDataHandleMerge;
            Spil.Instance.OnUserDataMergeSuccessful += OnMergeSuccessful;
            Spil.Instance.OnUserDataMergeFailed += OnMergeFailed;
            string mergeData = null;
            // Local and Remote send that copy unchanged. Merge builds a new record with player
            // data and metadata from the local copy and game state from the remote one. A
            // mergeType that matches none of the three leaves mergeData null, and it is still
            // passed on.
            if (mergeType == MergeConflict.Local)
            {
                mergeData = JsonHelper.getJSONFromObject(localData);
            }
            else if (mergeType == MergeConflict.Remote)
            {
                mergeData = JsonHelper.getJSONFromObject(remoteData);
            }
            else if (mergeType == MergeConflict.Merge)
            {
                MergeConflictData data = new MergeConflictData();
                data.playerData = localData.playerData;
                data.gameState = remoteData.gameState;
                data.metaData = localData.metaData;
                mergeData = JsonHelper.getJSONFromObject(data);
            }
            Spil.Instance.MergeUserData(mergeData, mergeType);
        }

        void OnMergeFailed(string mergeData, string mergeType)
        {
            Spil.Instance.OnUserDataMergeSuccessful -= OnMergeSuccessful;
            Spil.Instance.OnUserDataMergeFailed -= OnMergeFailed;
            // The handlers are reattached so the retry from the merge-failed dialog, which
            // receives the same mergeData and mergeType, reports back here again.
            Spil.Instance.OnUserDataMergeSuccessful += OnMergeSuccessful;
            Spil.Instance.OnUserDataMergeFailed += OnMergeFailed;
            UnityEngine.Debug.LogError("Merge Failed!");
            Spil.Instance.ShowMergeFailedDialog("Merge Failed", "User Data could not be merged. Please try again!", "Try Again", mergeData, mergeType);
        }

        void OnMergeSuccessful()
        {
            Spil.Instance.OnUserDataMergeSuccessful -= OnMergeSuccessful;
            Spil.Instance.OnUserDataMergeFailed -= OnMergeFailed;
            UnityEngine.Debug.Log("Merge Successful");

            // The synchronizer is initialized only after the merged data is in place, and then the
            // login is reported as successful.
            var dataSynchronizer = gameComponents.Get<GameStateDataSynchronizer>();
            dataSynchronizer.Init(gameComponents);
            FinishLogin(true);
        }

        void OnUserDataSyncError()
        {
            // Detaches the sync-error and conflict handlers, then shows a popup whose texts come
            // from Zallezo.GetString for LocalizationKeys entries. The description key differs on
            // Android, and closing the popup quits the application.
            Spil.Instance.OnUserDataSyncError -= OnUserDataSyncError;
            Spil.Instance.OnUserDataMergeConflict -= OnUserDataMergeConflict;
            var factory = gameComponents.Get<PopupFactory>();
            var popupManager = gameComponents.Get<PopupManager>();
            var eventDispatcher = gameComponents.Get<IEventDispatcher>();
            var title = Zallezo.GetString(LocalizationKeys.FB_CONNECTION_POPUP_TITLE.ToString(), LocalizationKeys.FB_CONNECTION_POPUP_TITLE.ToString());
            var desc = UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android ?
                    Zallezo.GetString(LocalizationKeys.FB_CONNECTION_POPUP_DESCRIPTION.ToString(), LocalizationKeys.FB_CONNECTION_POPUP_DESCRIPTION.ToString()) :
                    Zallezo.GetString(LocalizationKeys.FB_CONNECTION_POPUP_DESCRIPTION_IOS.ToString(), LocalizationKeys.FB_CONNECTION_POPUP_DESCRIPTION_IOS.ToString());
            var closeButtonText = Zallezo.GetString(LocalizationKeys.FB_CONNECTION_POPUP_BUTTON.ToString(), LocalizationKeys.FB_CONNECTION_POPUP_BUTTON.ToString());

            var popup = factory.Create(StoriesPopups.FBConnectResultPopup.ToString()) as FBConnectResultPopup;
            popup.Init(title, desc, closeButtonText, eventDispatcher, UnityEngine.Application.platform);
            popup.OnClose += () =>
            {
                UnityEngine.Application.Quit();
                popup.Close(StoriesSounds.POPUP_CLOSE);
            };
            popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
        }

        void OnUserDataAvailable()
        {
            UnityEngine.Debug.Log("OnUserDataAvailable");
            Spil.Instance.OnUserDataAvailable -= OnUserDataAvailable;

            // Starts the same synchronizer as after a merge. The reported result is Spil's
            // IsLoggedIn at this moment, not a fixed true.
            var dataSynchronizer = gameComponents.Get<GameStateDataSynchronizer>();
            dataSynchronizer.Init(gameComponents);
            FinishLogin(Spil.Instance.IsLoggedIn());
        }

        protected void FinishLogin(bool isFBLogged)
        {
            UnityEngine.Debug.Log("FB LOGIN PROCESS FINISHED " + (isFBLogged ? " SUCCESSFULY" : " UNSUCCESSFULY"));

            // FACEBOOK_LOGIN is dispatched only on success. SessionData.isFBLogged is set before
            // onLoginCompleted runs, so listeners read the updated flag.
            if (isFBLogged)
            {
                var eventDispatcher = gameComponents.Get<IEventDispatcher>();
                eventDispatcher.Dispatch("FACEBOOK_LOGIN");
            }


            gameComponents.Get<SessionData>().isFBLogged = isFBLogged;
            if (onLoginCompleted != null) onLoginCompleted(isFBLogged);
        }
    }
}
