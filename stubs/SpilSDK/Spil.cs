// Stand-in for the publisher SDK (SpilGames.Unity.Spil): the scene component that starts the SDK and
// delivers its answers. The publisher's servers can't be had, so the answers come from this machine:
// config and game data from the data file shipped with the game, player data from a local file.
using System;
using System.IO;
using System.Reflection;
using SpilGames.Unity.Base.Implementations;
using SpilGames.Unity.Helpers.GameData;
using SpilGames.Unity.Helpers.PlayerData;
using UnityEngine;

namespace SpilGames.Unity
{
	public class Spil : MonoBehaviour
	{
		/// <summary>The data file shipped with the game (remote config, game data, IAP packages, promotions).</summary>
		public static string DataFilePath = Path.Combine(AppContext.BaseDirectory, "Data", "SpilGameData.json");

		static SpilUnityImplementationBase instance;

		public static SpilUnityImplementationBase Instance
		{
			get { return instance ?? (instance = new SpilUnityImplementationBase()); }
		}

		public static PlayerDataHelper PlayerData { get { return Instance.PlayerData; } }

		public static SpilGameDataHelper GameData { get { return Instance.GameData; } }

		void Awake()
		{
			Initialize();
		}

		/// <summary>Starts the SDK: its start-up events follow on the next frames.</summary>
		public void Initialize()
		{
			Instance.StartSession();
		}

		/// <summary>Delivers a message as the native side would (e.g. "PrivacyPolicyStatus", "true").</summary>
		public void Invoke(string methodName, object[] args)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null)
			{
				Debug.LogError("Spil: no message " + methodName);
				return;
			}
			method.Invoke(this, args);
		}

		void PrivacyPolicyStatus(string accepted)
		{
			Instance.SetPrivacyPolicyStatus(bool.Parse(accepted));
		}

		void Update()
		{
			Instance.RunPending();
		}

		void OnDestroy()
		{
			// A new SDK object starts with a fresh instance (its data stays in the files).
			instance = null;
		}
	}
}
