// Stand-in for the publisher SDK's analytics event builders (SpilGames.Unity.Base.Implementations.Tracking:
// BaseTracking, SpilTracking; the story-beat events reached as Spilgames.Base.Tracking.StoryBeatsTracking
// and Selrinex.Base.Tracking.StoryBeatsTracking). There is no analytics server: Track() logs the event
// name and its parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SpilGames.Unity.Base.Implementations.Tracking
{
	public class BaseTracking
	{
		readonly string eventName;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public BaseTracking(string eventName, params object[] keysAndValues)
		{
			this.eventName = eventName;
			for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
			{
				Set((string)keysAndValues[i], keysAndValues[i + 1]);
			}
		}

		protected void Set(string key, object value)
		{
			parameters[key] = value is IEnumerable<string> list ? "[" + string.Join(", ", list) + "]" : value;
		}

		public void Track()
		{
			Debug.Log("Tracking " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}");
		}
	}

	public static class SpilTracking
	{
		public static BaseTracking IAPFailed(string skuId, string error)
		{
			return new BaseTracking("iapFailed", "skuId", skuId, "error", error);
		}

		public static BaseIAPPurchased IAPPurchased(string skuId, string transactionId)
		{
			return new BaseIAPPurchased(skuId, transactionId);
		}

		public static BaseTracking IAPRestored(string skuId, string originalTransactionId, string originalPurchaseTime)
		{
			return new BaseTracking("iapRestored", "skuId", skuId, "originalTransactionId", originalTransactionId, "originalPurchaseTime", originalPurchaseTime);
		}

		public static BaseLevelStart LevelStart(string level)
		{
			return new BaseLevelStart(level);
		}

		public static BaseLevelComplete LevelComplete(string level)
		{
			return new BaseLevelComplete(level);
		}

		public static BaseTimeElapLoad TimeElapLoad(int timeElapsed, string timeFromStart)
		{
			return new BaseTimeElapLoad(timeElapsed, timeFromStart);
		}

		public static BaseUIElementClicked UIElementClicked(string element = null)
		{
			return new BaseUIElementClicked(element);
		}

		public class BaseIAPPurchased : BaseTracking
		{
			public BaseIAPPurchased(string skuId, string transactionId) : base("iapPurchased", "skuId", skuId, "transactionId", transactionId) { }
			public BaseIAPPurchased AddLocation(string location) { Set("location", location); return this; }
			public BaseIAPPurchased AddReason(string reason) { Set("reason", reason); return this; }
			public BaseIAPPurchased AddToken(string token) { Set("token", token); return this; }
		}

		public class BaseLevelStart : BaseTracking
		{
			public BaseLevelStart(string level) : base("levelStart", "level", level) { }
			public BaseLevelStart AddLevelId(string levelId) { Set("levelId", levelId); return this; }
			public BaseLevelStart AddIteration(int iteration) { Set("iteration", iteration); return this; }
		}

		public class BaseLevelComplete : BaseTracking
		{
			public BaseLevelComplete(string level) : base("levelComplete", "level", level) { }
			public BaseLevelComplete AddLevelId(string levelId) { Set("levelId", levelId); return this; }
			public BaseLevelComplete AddIteration(int iteration) { Set("iteration", iteration); return this; }
		}

		public class BaseTimeElapLoad : BaseTracking
		{
			public BaseTimeElapLoad(int timeElapsed, string timeFromStart) : base("timeElapLoad", "timeElapsed", timeElapsed, "timeFromStart", timeFromStart) { }
			public BaseTimeElapLoad AddStartPoint(string startPoint) { Set("startPoint", startPoint); return this; }
		}

		public class BaseUIElementClicked : BaseTracking
		{
			public BaseUIElementClicked(string element) : base("uiElementClicked", "element", element) { }
			public BaseUIElementClicked AddScreenName(string screenName) { Set("screenName", screenName); return this; }
		}
	}
}

namespace Spilgames.Base.Tracking
{
	using SpilGames.Unity.Base.Implementations.Tracking;

	public class StoryBeatsTracking
	{
		protected StoryBeatsTracking() { }

		public static BaseTracking RatingDidDisplay(string levelType, string levelName)
		{
			return new BaseTracking("ratingDidDisplay", "levelType", levelType, "levelName", levelName);
		}

		public static BaseTracking RatingDidRate(string levelType, string levelName, int stars)
		{
			return new BaseTracking("ratingDidRate", "levelType", levelType, "levelName", levelName, "stars", stars);
		}

		public static BaseTracking RatingDidDismiss(string levelType, string levelName)
		{
			return new BaseTracking("ratingDidDismiss", "levelType", levelType, "levelName", levelName);
		}

		public static BaseDialogueChosen DialogueChosen(string storyBeat, string choice, string mood, bool premium, bool partOfPremiumPackage, bool quizChoice, bool forced, bool timedChoice)
		{
			return new BaseDialogueChosen(storyBeat, choice, mood, premium, partOfPremiumPackage, quizChoice, forced, timedChoice);
		}

		public class BaseDialogueChosen : BaseTracking
		{
			public BaseDialogueChosen(string storyBeat, string choice, string mood, bool premium, bool partOfPremiumPackage, bool quizChoice, bool forced, bool timedChoice)
				: base("dialogueChosen", "storyBeat", storyBeat, "choice", choice, "mood", mood, "premium", premium,
					"partOfPremiumPackage", partOfPremiumPackage, "quizChoice", quizChoice, "forced", forced, "timedChoice", timedChoice) { }
			public BaseDialogueChosen AddIteration(int i) { Set("iteration", i); return this; }
			public BaseDialogueChosen AddIterationReason(List<string> r) { Set("iterationReason", r); return this; }
			public BaseDialogueChosen AddTriggerName(string n) { Set("triggerName", n); return this; }
			public BaseDialogueChosen AddTriggerCategory(string c) { Set("triggerCategory", c); return this; }
			public BaseDialogueChosen AddTime(int t) { Set("time", t); return this; }
			public BaseDialogueChosen AddCurrencyName(string n) { Set("currencyName", n); return this; }
			public BaseDialogueChosen AddCurrencyDelta(int d) { Set("currencyDelta", d); return this; }
		}
	}
}

namespace Selrinex.Base.Tracking
{
	/// <summary>The same story-beat events under the name the story traverser uses.</summary>
	public class StoryBeatsTracking : Spilgames.Base.Tracking.StoryBeatsTracking { }
}
