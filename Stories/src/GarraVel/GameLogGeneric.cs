/*
 * Gives one class or module its own logging front end: a type T that derives from
 * GameLogGeneric<T> calls SetDefaultTags and SetDefaultPriority to set the tags and priority its
 * entries share. Because the static fields live in a generic class, each T holds its own defaults.
 * Every method carries Conditional("GF_GAME_LOG"), so calls to them are removed from builds
 * without that symbol.
 */
using System;
using System.Diagnostics;

namespace GarraVel
{
	/** 
	 * @important this interface provide a way to send logs for specific class or module 
	 * @see GameLog, if this interface is not enough
	 */
	[Obsolete]
	public class GameLogGeneric<T> where T: GameLogGeneric<T>, new()
	{
		/// <summary>
		/// Null until SetDefaultTags is called for this T.
		/// </summary>
		private static string[] defaultTags;
		/// <summary>
		/// Info for every T until SetDefaultPriority changes it.
		/// </summary>
		private static LogPriority defaultPriority = LogPriority.Info;

		[Conditional("GF_GAME_LOG")]
		private static void GameLogGeneric_Conditional()
		{
			new T();
		}

		// setup a default tags that will be shared across all logs
		[Conditional("GF_GAME_LOG")]
		protected static void SetDefaultTags(params string[] value)
		{
			// The array is kept by reference, so later changes to an array passed explicitly show
			// through.
			defaultTags = value;
		}

		[Conditional("GF_GAME_LOG")]
		protected static void SetDefaultPriority(LogPriority value)
		{
			defaultPriority = value;
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, string messageFormat, object formatArgument1) { }

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2) { }

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2, object formatArgument3) { }

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, string messageFormat, params object[] formatArguments) { }

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, string message) { }

		[Conditional("GF_GAME_LOG")]
		public static void Log(string messageFormat, object formatArgument1) { }

		[Conditional("GF_GAME_LOG")]
		public static void Log(string messageFormat, object formatArgument1, object formatArgument2) { }

		[Conditional("GF_GAME_LOG")]
		public static void Log(string messageFormat, object formatArgument1, object formatArgument2, object formatArgument3) { }

		[Conditional("GF_GAME_LOG")]
		public static void Log(string messageFormat, params object[] formatArguments) { }

		[Conditional("GF_GAME_LOG")]
		public static void Log(string message) { }

		[Conditional("GF_GAME_LOG")]
		public static void Log(Exception exception) { }

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, Exception exception) { }
	}
}
