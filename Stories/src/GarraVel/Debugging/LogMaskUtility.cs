/*
 * Maps a Unity LogType to its single LogMask flag by using the enum's integer value as an index
 * into a table, and defines preset mask combinations.
 */
using UnityEngine;

namespace GarraVel.Debugging
{
	public static class LogMaskUtility
	{
		private static readonly LogMask[] _logTypeToMask = new LogMask[] { LogMask.Error, LogMask.Assert, LogMask.Warning, LogMask.Log, LogMask.Exception };

		public const LogMask NoLogs = (LogMask)0;
		public const LogMask AllLogs = LogMask.Error | LogMask.Assert | LogMask.Warning | LogMask.Log | LogMask.Exception;
		public const LogMask ErrorLogs = LogMask.Error | LogMask.Assert | LogMask.Exception;
		public const LogMask WarningAndErrorLogs = LogMask.Error | LogMask.Assert | LogMask.Warning | LogMask.Exception;

		public static LogMask ToMask(this LogType value)
		{
			int intIndex = (int)value;
			// Values outside the table's five slots map to no flags, so such messages pass no
			// filter.
			if(intIndex >= 0 && intIndex < _logTypeToMask.Length)
			{
				return _logTypeToMask[intIndex];
			}

			return (LogMask)0;
		}
	}
}
