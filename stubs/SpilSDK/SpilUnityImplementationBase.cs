// Stand-in for the publisher SDK (SpilGames.Unity.Base.Implementations.SpilUnityImplementationBase):
// the client of the publisher's game server, ad, billing and sign-in services. None of them can be
// had, so: config and game data come from the data file shipped with the game, player data and the
// private game state are kept in a local file, the server time is this machine's clock, ads never
// fill, daily bonus and splash screens are not available, sign-in refuses and dialogs are logged.
// Reward tokens are listed in the data file ("rewardTokens": token -> the currencies and items it
// grants); a claim credits a known token once per player. Answers arrive on later frames, as the
// real SDK's would, through the events below (delivered by the Spil component's Update).
// The device's part (the phone is not rebuilt): OpenDeepLink(url) is a deep link that opened the
// game and ReceivePushNotification(payload) a push notification that arrived; each runs the SDK's
// own handling of it. Tests call them as the device would.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Helpers.GameData;
using SpilGames.Unity.Helpers.IAPPackages;
using SpilGames.Unity.Helpers.PlayerData;
using SpilGames.Unity.Helpers.Promotions;
using UnityEngine;
using UnityEngine.Networking;

namespace SpilGames.Unity.Base.Implementations
{
	public class SpilUnityImplementationBase
	{
		public event Action OnConfigUpdated, OnUserDataAvailable, OnSpilGameDataAvailable, OnPackagesAvailable,
			OnPackagesNotAvailable, OnPromotionsAvailable, OnDailyBonusAvailable, OnDailyBonusNotAvailable,
			OnDailyBonusOpen, OnDailyBonusClosed, OnSplashScreenOpen, OnSplashScreenClosed, OnSplashScreenNotAvailable,
			OnSplashScreenOpenShop, OnLogoutSuccessful, OnRequestLogin, OnUserDataMergeSuccessful, OnUserDataSyncError;
		public event Action<SpilErrorMessage> OnConfigError, OnUserDataError, OnSpilGameDataError, OnServerTimeRequestFailed,
			OnDailyBonusError, OnSplashScreenError, OnLoginFailed, OnLogoutFailed, OnAuthenticationError;
		public event Action<string> OnSplashScreenData, OnIAPRequestPurchase, OnUserDataHandleMerge;
		public event Action<bool> OnPrivacyPolicyStatus;
		public event Action<long> OnServerTimeRequestSuccess;
		public event Action<Texture2D, string> OnImageLoaded;
		public event Action<bool, string, string, bool> OnLoginSuccessful;
		public event Action<string, PlayerDataUpdatedData> OnPlayerDataUpdated;
		public event Action<PushNotificationRewardResponse> OnReward;
		public event Action<string, SpilErrorMessage> OnRewardTokenClaimFailed;
		public event Action<List<RewardObject>, string> OnRewardTokenClaimed;
		public event Action<string, List<RewardObject>, string> OnRewardTokenReceived;
		public event Action<MergeConflictData, MergeConflictData> OnUserDataMergeConflict;
		public event Action<string, string> OnUserDataMergeFailed;
		public event Action<enumAdType> OnAdAvailable, OnAdNotAvailable;
		public event Action<SpilAdFinishedResponse> OnAdFinished;

		List<Action> pending = new List<Action>();
		DataFile data;
		string dataPath;
		PlayerDataHelper playerData;
		bool pushEnabled;

		class DataFile
		{
			public Dictionary<string, JToken> config = new Dictionary<string, JToken>();
			public SpilGameDataHelper gameData = new SpilGameDataHelper();
			public List<Package> packages = new List<Package>();
			public List<Promotion> promotions = new List<Promotion>();
			public Dictionary<string, List<RewardObject>> rewardTokens = new Dictionary<string, List<RewardObject>>();
			public string error;
		}

		DataFile Data
		{
			get
			{
				if (data == null || dataPath != Spil.DataFilePath)
				{
					dataPath = Spil.DataFilePath;
					try
					{
						data = JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(dataPath));
					}
					catch (Exception e)
					{
						data = new DataFile { error = "Spil data file " + dataPath + ": " + e.Message };
						Debug.LogError(data.error);
					}
				}
				return data;
			}
		}

		internal SpilGameDataHelper GameData { get { return Data.gameData; } }

		internal PlayerDataHelper PlayerData
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "SpilPlayerData.json");
				if (playerData == null || playerData.FilePath != path)
				{
					playerData = new PlayerDataHelper(this, path);
				}
				return playerData;
			}
		}

		#region Delivery on later frames

		/// <summary>Queues an answer for the next frame (safe from any thread).</summary>
		internal void Later(Action answer)
		{
			lock (pending)
			{
				pending.Add(answer);
			}
		}

		internal void RunPending()
		{
			List<Action> now;
			lock (pending)
			{
				if (pending.Count == 0)
				{
					return;
				}
				now = pending;
				pending = new List<Action>();
			}
			foreach (Action answer in now)
			{
				try
				{
					answer();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}
		}

		/// <summary>The start-up answers, one per frame, in the order the SDK gives them.</summary>
		internal void StartSession()
		{
			Queue<Action> steps = new Queue<Action>(new Action[] {
				() => { if (Data.error == null) Raise(OnConfigUpdated); else Raise(OnConfigError, Error(Data.error)); },
				() => { if (OnPrivacyPolicyStatus != null) OnPrivacyPolicyStatus(true); },
				() => { if (PlayerData != null) Raise(OnUserDataAvailable); },
				() => { if (Data.error == null) Raise(OnSpilGameDataAvailable); else Raise(OnSpilGameDataError, Error(Data.error)); },
				() => Raise(Data.packages.Count > 0 ? OnPackagesAvailable : OnPackagesNotAvailable),
				() => Raise(OnPromotionsAvailable)
			});
			Action next = null;
			next = () =>
			{
				try
				{
					steps.Dequeue()();
				}
				finally
				{
					if (steps.Count > 0)
					{
						Later(next);
					}
				}
			};
			Later(next);
		}

		internal void SetPrivacyPolicyStatus(bool accepted)
		{
			Later(() => { if (OnPrivacyPolicyStatus != null) OnPrivacyPolicyStatus(accepted); });
		}

		internal void PlayerDataUpdated(string reason, PlayerDataUpdatedData updated)
		{
			Later(() => { if (OnPlayerDataUpdated != null) OnPlayerDataUpdated(reason, updated); });
		}

		internal void PlayerDataError(SpilErrorMessage error)
		{
			Debug.LogWarning("Spil player data: " + error.message);
		}

		static void Raise(Action e)
		{
			if (e != null) e();
		}

		static void Raise(Action<SpilErrorMessage> e, SpilErrorMessage error)
		{
			if (e != null) e(error);
		}

		internal static SpilErrorMessage Error(string message)
		{
			return new SpilErrorMessage { message = message };
		}

		void Refuse(Action<SpilErrorMessage> e, string message)
		{
			Later(() => { if (e != null) e(Error(message)); });
		}

		#endregion

		#region Config, game data, packages, server time

		public string GetConfigValue(string key)
		{
			JToken value;
			if (!Data.config.TryGetValue(key, out value) || value == null)
			{
				return null;
			}
			return value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
		}

		public void RequestGameConfig()
		{
			Later(() => { if (Data.error == null) Raise(OnConfigUpdated); else Raise(OnConfigError, Error(Data.error)); });
		}

		public PackagesHelper GetPackages()
		{
			return new PackagesHelper(Data.packages);
		}

		public PromotionsHelper GetPromotions()
		{
			return new PromotionsHelper(Data.promotions);
		}

		public void RequestServerTime()
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			Later(() => { if (OnServerTimeRequestSuccess != null) OnServerTimeRequestSuccess(now); });
		}

		#endregion

		#region User data and game state

		public void RequestUserData()
		{
			Later(() => Raise(OnUserDataAvailable));
		}

		public void ResetData()
		{
			PlayerData.Reset();
			Later(() => Raise(OnUserDataAvailable));
		}

		public string GetSpilUserId()
		{
			return PlayerData.UserId;
		}

		public string GetDeviceId()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		public string GetPrivateGameState()
		{
			return PlayerData.PrivateGameState;
		}

		public void SetPrivateGameState(string privateData)
		{
			PlayerData.PrivateGameState = privateData;
		}

		public void MergeUserData(string mergeData, string mergeType)
		{
			// No server copy exists to merge with.
			Later(() => { if (OnUserDataMergeFailed != null) OnUserDataMergeFailed(mergeData, mergeType); });
		}

		/// <summary>Credits a known token's reward once ("Deeplink From Client" player data update); else the claim fails.</summary>
		public void ClaimToken(string token, string rewardType)
		{
			List<RewardObject> reward;
			if (Data.rewardTokens.TryGetValue(token, out reward) && PlayerData.ClaimToken(token, reward, "Deeplink From Client"))
			{
				return;
			}
			SpilErrorMessage error = Error("Reward token " + token + (reward == null ? " is not known" : " was already claimed"));
			Later(() => { if (OnRewardTokenClaimFailed != null) OnRewardTokenClaimFailed(rewardType, error); });
		}

		#endregion

		#region Sign-in

		public bool IsLoggedIn()
		{
			return false;
		}

		public void UserLogin(string socialId, string socialProvider, string socialToken)
		{
			Refuse(OnLoginFailed, "Sign-in with " + socialProvider + " is not available");
		}

		public void UserLogout(bool global)
		{
			Later(() => Raise(OnLogoutSuccessful));
		}

		public void UserPlayAsGuest()
		{
			Later(() => { if (OnLoginSuccessful != null) OnLoginSuccessful(false, null, null, true); });
		}

		#endregion

		#region Daily bonus, splash screens, ads

		public void RequestDailyBonus()
		{
			Later(() => Raise(OnDailyBonusNotAvailable));
		}

		public void ShowDailyBonus()
		{
			Refuse(OnDailyBonusError, "Daily bonus not available");
		}

		public void RequestSplashScreen(string type = null)
		{
			Later(() => Raise(OnSplashScreenNotAvailable));
		}

		public void RequestRewardVideo(string location = null, string rewardType = null)
		{
			Later(() => { if (OnAdNotAvailable != null) OnAdNotAvailable(enumAdType.RewardVideo); });
		}

		public void PlayVideo(string location = null, string rewardType = null)
		{
			Later(() => { if (OnAdNotAvailable != null) OnAdNotAvailable(enumAdType.RewardVideo); });
		}

		#endregion

		#region Push notifications and deep links (the device's part: OpenDeepLink, ReceivePushNotification)

		public void EnablePushNotifications()
		{
			pushEnabled = true;
			Debug.Log("Spil: push notifications enabled");
		}

		public void DisablePushNotifications()
		{
			pushEnabled = false;
			Debug.Log("Spil: push notifications disabled");
		}

		/// <summary>A deep link opened the game (e.g. "stories://reward?token=gift1"): its reward token, if the data file
		/// knows it, is announced with its reward through OnRewardTokenReceived.</summary>
		public void OpenDeepLink(string url)
		{
			string token = null;
			foreach (string part in new Uri(url).Query.TrimStart('?').Split('&'))
			{
				if (part.StartsWith("token="))
				{
					token = Uri.UnescapeDataString(part.Substring("token=".Length));
				}
			}
			List<RewardObject> reward;
			if (token == null || !Data.rewardTokens.TryGetValue(token, out reward))
			{
				Debug.LogWarning("Spil: deep link " + url + " holds no known reward token");
				return;
			}
			Later(() => { if (OnRewardTokenReceived != null) OnRewardTokenReceived(token, reward, "deeplink"); });
		}

		/// <summary>A push notification arrived with the publisher's JSON payload; one with a reward
		/// ({"data":{"eventData":{"currencyId":..,"currencyName":..,"reward":..}}}) reaches the game through OnReward
		/// while push notifications are enabled.</summary>
		public void ReceivePushNotification(string payload)
		{
			Debug.Log("Spil: push notification " + payload + (pushEnabled ? "" : " (push notifications disabled)"));
			PushNotificationRewardResponse push = JsonConvert.DeserializeObject<PushNotificationRewardResponse>(payload);
			if (pushEnabled && push.data != null && push.data.eventData != null)
			{
				Later(() => { if (OnReward != null) OnReward(push); });
			}
		}

		#endregion

		#region Images

		public void LoadImage(MonoBehaviour gameObject, string imageUrl, int width = 512, int height = 512, TextureFormat format = TextureFormat.RGBA32)
		{
			// Fetched by the engine stand-in's web request (file:// or this machine's http://).
			UnityWebRequest request = UnityWebRequest.Get(imageUrl);
			request.SendWebRequest().completed += operation =>
			{
				if (request.isNetworkError || request.isHttpError)
				{
					Debug.LogWarning("Spil: image " + imageUrl + " could not be loaded: " + request.error);
				}
				else if (OnImageLoaded != null)
				{
					OnImageLoaded(new Texture2D(width, height), imageUrl);
				}
				request.Dispose();
			};
		}

		#endregion

		#region Dialogs (logged)

		public void ShowNativeDialog(string title, string message, string buttonText)
		{
			Debug.Log("Spil dialog: " + title + " - " + message + " [" + buttonText + "]");
		}

		public void ShowMergeConflictDialog(string title, string message, string localButtonText, string remoteButtonText, string mergeButtonText = null)
		{
			Debug.Log("Spil dialog: " + title + " - " + message + " [" + localButtonText + "|" + remoteButtonText + "|" + mergeButtonText + "]");
		}

		public void ShowMergeFailedDialog(string title, string message, string retryButtonText, string mergeData, string mergeType)
		{
			Debug.Log("Spil dialog: " + title + " - " + message + " [" + retryButtonText + "] " + mergeType);
		}

		public void ShowUnauthorizedDialog(string title, string message, string loginText, string playAsGuestText)
		{
			Debug.Log("Spil dialog: " + title + " - " + message + " [" + loginText + "|" + playAsGuestText + "]");
		}

		public void ShowPrivacyPolicySettings()
		{
			Debug.Log("Spil dialog: privacy policy settings");
		}

		#endregion
	}
}
