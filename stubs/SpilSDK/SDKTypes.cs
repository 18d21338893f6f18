// Stand-in for the publisher SDK's message and data classes (SpilGames.Unity.Base.SDK) and its JSON
// helper (SpilGames.Unity.Json.JsonHelper): plain holders of what the SDK's events carry.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SpilGames.Unity.Base.SDK
{
	public class SpilErrorMessage
	{
		public string message;
	}

	public class PlayerDataUpdatedData
	{
		public List<PlayerCurrencyData> currencies = new List<PlayerCurrencyData>();
	}

	public class PlayerCurrencyData
	{
		public int id;
		public string name;
		public int delta;
	}

	public static class MergeConflict
	{
		public const string Local = "local";
		public const string Remote = "remote";
		public const string Merge = "merge";
	}

	public class MergeConflictData
	{
		public object playerData;
		public object gameState;
		public MergeConflictMetaData metaData;
	}

	public class MergeConflictMetaData
	{
		public long clientTime;
		public string deviceModel;
	}

	public class RewardObject
	{
		public string id;
		public int amount;
	}

	public class PushNotificationRewardResponse
	{
		public Data data;

		public class Data
		{
			public EventData eventData;

			public class EventData
			{
				public int currencyId;
				public string currencyName;
				public int reward;
			}
		}
	}

	public class SpilAdFinishedResponse
	{
		public string reason;
	}

	public enum enumAdType
	{
		RewardVideo
	}
}

namespace SpilGames.Unity.Json
{
	public static class JsonHelper
	{
		public static string getJSONFromObject<T>(T obj)
		{
			return JsonConvert.SerializeObject(obj);
		}
	}
}
