using System;
using System.IO;

namespace GarraVel
{
    // just a bundle of constant
	[Obsolete]
    public static class GameLogConstants
    {
        /// <summary>
        /// Also the prefix that archive names and the backup search pattern rely on.
        /// </summary>
        public const string LOG_FILE_NAME = "game_log";
		public const string LOG_FILE_EXT = "txt";

        public const string LOG_FILE_NAME_WITH_EXT = LOG_FILE_NAME + "." + LOG_FILE_EXT;

        /// <summary>
        /// Verbose and Debug are dropped by default.
        /// </summary>
        internal static LogPriority ignoreLogWithPriority = LogPriority.Verbose | LogPriority.Debug;
        internal static LogPriority keepStackTraceForPriority = LogPriority.Error | LogPriority.Assert | LogPriority.Warning;
        /// <summary>
        /// Starts true and is set by the GameLog static constructor, so it is true until that
        /// constructor runs.
        /// </summary>
        internal static bool isDisabled = true;

        public static bool IsLoggerDisabled()
        {
            return isDisabled;
        }

        // user may check if priority should be ignored
        public static bool IsLogPriorityEnabled(LogPriority priority)
        {
            // This returns false when the priority is in the ignore mask, which is the same test
            // Log uses to drop entries.
            return (ignoreLogWithPriority & priority) == 0;
        }

        public static bool IsLogPriorityDisabled(LogPriority priority)
        {
            return (ignoreLogWithPriority & priority) != 0;
        }

		// a wrapper that construct path for log based on used platform
		public static string SharedLogPath
		{
			get 
			{
				return Path.Combine(
					PathsHelper.ExternalStoragePersistentPath, 
					LOG_FILE_NAME_WITH_EXT); 
			}
		}

		public static string[] AllSharedLogBackupPaths
		{
			get 
			{
				// The pattern matches archived files such as game_log_<date>_1.txt and not the
				// live game_log.txt.
				return IOUtils.SafeGetDirectoryFiles(
					PathsHelper.ExternalStoragePersistentPath, 
					string.Format("{0}_*.{1}", 
						LOG_FILE_NAME,
						LOG_FILE_EXT),
					false); 
			}
		}

        public static string EditorLogPath
        {
            get
            {
                if (UnityEngine.Application.isEditor)
                {
                    // this is a trick to extends log priorities based on unity log levels - create 2 logs - one for
                    // regular log and the second for log just like Unity is working with it, so in usual case it is 
                    // just copies of file
                    return Path.Combine(
                        Path.GetDirectoryName(UnityEngine.Application.persistentDataPath), 
                        LOG_FILE_NAME_WITH_EXT);
                }

                // Outside the editor there is no editor log path; OpenLogFile only reads this when
                // running in the editor.
                return null;
            }
        }

        // call once to enable/disable stack trace output in log entries for all log priorities
        public static void EnableStackTraceForAllPriorities()
        {
            keepStackTraceForPriority = LogPriority.All;
        }

        public static void EnableStackTraceForDefaultPriorities()
        {
            keepStackTraceForPriority = LogPriority.Error |
                LogPriority.Assert |
                LogPriority.Warning;
        }

        public static void DisableStackTraceForAllPriorities()
        {
            keepStackTraceForPriority = LogPriority.None;
        }

        // call once at init time to set the log priorities which won't be ignored
        public static void SetIgnoreLogWithPriority(LogPriority value)
        {
            ignoreLogWithPriority = value;
        }
    }
}
