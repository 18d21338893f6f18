/*
 * Collects log entries from game code and from Unity's console into an in-memory list, then hands
 * them in batches to a background thread that writes each entry as one JSON line to the shared log
 * file and, in the editor, to a second file. The static constructor archives the previous log,
 * prunes old backups, fills the entry pool, opens the files, hooks the console and starts the save
 * thread, unless logging is disabled. Log appends to `log` under its lock; Save moves `log` into
 * `threadLog` and signals the worker; SaveWorker writes the batch and returns the entries to
 * `threadPool`, which GetLogEntry draws from once `pool` runs dry. A save starts when 64 entries
 * wait, when InternalFlush runs through the scheduler, or on Flush and Synchronize, the latter
 * blocking until the worker finds nothing left.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading; // needed for 'SaveWorker'
using System.Text;

using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GarraVel
{
    // static game log that handles incoming logs from another threads
    // just like default UnityEngine log
    // all logs are performed with low cost - all heavy operations are invoked in another thread

    // Synchronize - method provides a way to do flush logs synchronously, but stops
    // all application processing
    [Obsolete]
    public static class GameLog
    {
		/// <summary>
		/// Stamps archive names with the previous log's UTC creation time.
		/// </summary>
		private const string DATE_TIME_FORMAT = "yyyy.MM.dd_HH.mm.ss";
		/// <summary>
		/// Count of archived logs kept by LimitFilesToLatest; the newest by creation time survive.
		/// </summary>
		private const int LOG_FILES_MAX_BACKUPS_COUNT = 30;

        // initial size of Synchronized Queues (list and threadLog)
        private const int LOG_INITIAL_SIZE = 128;
        // when log size is 64 - Save is performed
        // so real count of log entries is  64 * 2
        private const int LOG_SIZE_TO_SYNC_POINT = 64;
        // objects count to add to pool if it is empty
        private const int LOG_POOL_INCREASE_COUNT = 16;

        // predefined collection of gameLog tags
        private static readonly string[] UNITY_LOG_TAGS = new string[] { "unity" }; // used when unity logs something

        // list with log data
        private static readonly List<LogEntry> log = new List<LogEntry>(LOG_INITIAL_SIZE);
        // pool of log entires for saving some GC work
        private static readonly List<LogEntry> pool = new List<LogEntry>(LOG_INITIAL_SIZE);

        // logs that populated within another thread
        private static readonly List<LogEntry> threadLog = new List<LogEntry>(LOG_INITIAL_SIZE);
        // thread pool, when saved thread log will be dumped into main log pool
        private static readonly List<LogEntry> threadPool = new List<LogEntry>(LOG_INITIAL_SIZE);

        // writers
        private static StreamWriter logFile; // write operations in another thread
        /// <summary>
        /// Opened only in the editor, in append mode; it receives the same entries as logFile.
        /// </summary>
        private static StreamWriter editorLogFile;

        // thread that saves log in file
        private static Thread saveThread;
        // event that is called when new log was push and worker can start stream writings
        private static ManualResetEvent newLogPushedToSave;
        // event that is called when processing of all logs is completed
        private static ManualResetEvent processingLogSaveCompleted;

        // variable indicates whether unity log should be ignored
        private static bool ignoreUnityLog = false;

        /// <summary>
        /// Cached once in the static constructor, and Log reads this copy rather than Application.
        /// </summary>
        private static bool isEditor;

        /// <summary>
        /// Runs on first use of GameLog; until it sets isDisabled, GameLogConstants reports logging
        /// as disabled.
        /// </summary>
        static GameLog()
        {
            isEditor = Application.isEditor;
            var platform = Application.platform;
            // Disabled on web players and outside play mode; when disabled, Log only echoes to the
            // Unity console in the editor, and Save and HandleUnityLog return at once.
            GameLogConstants.isDisabled = (platform == RuntimePlatform.WebGLPlayer) ||
                (platform == RuntimePlatform.OSXWebPlayer) ||
                (platform == RuntimePlatform.WindowsWebPlayer) ||
                !Application.isPlaying;

            if (GameLogConstants.isDisabled)
            {
                // Leaves the pool empty, no files open and no save thread, so nothing below may be
                // relied on when disabled.
                return;
            }

            // debug log
            Debug.Log("Game Log initialised.");

			// check external storage exists and log file exists
			string sharedLogPath = GameLogConstants.SharedLogPath;
			// Archiving happens only when a log from an earlier run is still at the shared path.
			if (File.Exists(sharedLogPath))
			{
				try
				{
					// move shared log file to archive
					FileInfo logFileInfo = new FileInfo(sharedLogPath);
					// The base name is LOG_FILE_NAME, an underscore and the creation time; the
					// loop below adds "_1", "_2" and so on plus the extension, so if "_1" is taken
					// the move goes to "_2".
					string archiveFileName = Path.Combine(
						PathsHelper.ExternalStoragePersistentPath, // store archive near
						string.Format(
							"{0}_{1}",
							GameLogConstants.LOG_FILE_NAME,
							logFileInfo.CreationTimeUtc.ToString(DATE_TIME_FORMAT))); // add date
					// add sequence number until it is available
					int i = 1; 
					string fileToUseAsBackup = null;
					do 
					{
						fileToUseAsBackup = string.Format(
							"{0}_{1}.{2}",
							archiveFileName,
							i++,
							GameLogConstants.LOG_FILE_EXT);
					} while (File.Exists(fileToUseAsBackup));

					// Frees the shared path so OpenLogFile starts a new file there.
					File.Move(sharedLogPath, fileToUseAsBackup);
				}
				catch (Exception ex)
				{
					// A failed archive is only reported to the Unity console; start-up goes on.
					Debug.LogException(ex);
				}

				// delete old logs
				string[] backupLogPaths = GameLogConstants.AllSharedLogBackupPaths;
				// Pruning runs even when the move failed, over every file matching the backup
				// pattern in the storage folder.
				IOUtils.LimitFilesToLatest(
					backupLogPaths,
					LOG_FILES_MAX_BACKUPS_COUNT, 
					useCreationTimeInsteadOfLastModificationTime: true);
			}
				
            // Without a scheduler instance, entries reach disk only at the 64-entry threshold or
            // on Flush and Synchronize.
            if (Scheduler.Instance)
            {
                Scheduler.Instance.Schedule(InternalFlush, 0.5f);
            }

            // fill pool by initial objects
            for (int i = 0; i < LOG_INITIAL_SIZE; i++)
            {
                // Pre-fills 128 reusable entries so early logging allocates nothing.
                pool.Add(new LogEntry());
            }

            // Opened before the save thread starts, so the worker's first pass already sees the
            // writers.
            OpenLogFile();

            // register new unity thread, since this class uses UnityEngine.Application, this thread
            // will be optimal
            ConsoleLogPropagator.Register(HandleUnityLog);

            // prepare save thread
            newLogPushedToSave = new ManualResetEvent(false);
            // Starts signalled so Synchronize returns at once when nothing has been queued yet.
            processingLogSaveCompleted = new ManualResetEvent(true);
            saveThread = new Thread(SaveWorker);
            // A background thread does not keep the process alive when the game exits.
            saveThread.IsBackground = true;
            saveThread.Start();

            // Skips this constructor's own frame; the start entry is logged at Info, which the
            // default ignore mask lets through.
            var stackTrace = new StackTrace(1);
			Log(new string[0], LogPriority.Info, string.Format("Game Log Start: {0}", DateTime.UtcNow.ToString("yyyy.MM.dd hh:mm:ss")), stackTrace.ToString(), false);
        }

		/// <summary>
		/// Calls vanish at compile time unless GF_GAME_LOG is defined; Save(true) blocks the caller
		/// until the worker reports an empty queue.
		/// </summary>
		[Conditional("GF_GAME_LOG")]
		public static void Synchronize()
		{
			Save(true);
		}

		/// <summary>
		/// Queues pending entries for the worker without waiting.
		/// </summary>
		[Conditional("GF_GAME_LOG")]
		public static void Flush()
		{
			Save(false);
		}

        [Conditional("GF_GAME_LOG")]
        public static void Log(string[] tags, LogPriority priority, string messageFormat, object formatArgument1) { }

        [Conditional("GF_GAME_LOG")]
        public static void Log(string[] tags, LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2) { }

        [Conditional("GF_GAME_LOG")]
        public static void Log(string[] tags, LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2, object formatArgument3) { }

        [Conditional("GF_GAME_LOG")]
        public static void Log(string[] tags, LogPriority priority, string messageFormat, params object[] formatArguments) { }

        [Conditional("GF_GAME_LOG")]
        public static void Log(string[] tags, LogPriority priority, string message) { }

        /// <summary>
        /// A stack trace is captured only for priorities in keepStackTraceForPriority, by default
        /// Error, Assert and Warning; an Info entry gets null here and its JSON line carries no
        /// "stack" key.
        /// </summary>
        [Conditional("GF_GAME_LOG")]
        public static void Log(int stackFramesToSkip, string[] tags, LogPriority priority, string message)
        {
            string stackTrace = null;
            if ((priority & GameLogConstants.keepStackTraceForPriority) != 0)
            {
                StackTrace trace = new StackTrace(stackFramesToSkip);
                stackTrace = trace.ToString();
            }
            Log(tags, priority, message, stackTrace, false);
        }

        [Conditional("GF_GAME_LOG")]
        public static void Log(string[] tags, Exception exception) { }

        [Conditional("GF_GAME_LOG")]
        public static void Log(string[] tags, LogPriority priority, Exception exception) { }

        [Conditional("GF_GAME_LOG")]
        public static void Log(int stackFramesToSkip, string[] tags, Exception exception) { }

        [Conditional("GF_GAME_LOG")]
        public static void Log(int stackFramesToSkip, string[] tags, LogPriority priority, Exception exception)
        {
            // Each inner exception overwrites stackTrace, so the innermost cause's trace is kept;
            // an ArgumentException wrapping an IOException yields "ArgumentException: a\nCaused by
            // IOException: b" with the IOException's trace, logged at LogPriority.Exception.
            string stackTrace = exception.StackTrace;
            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.AppendFormat("{0}: {1}", exception.GetType().Name, exception.Message);

            // append all causes, the deepest stack trace is kept
            for (Exception cause = exception.InnerException; cause != null; cause = cause.InnerException)
            {
                stackTrace = cause.StackTrace;
                messageBuilder.AppendFormat("\nCaused by {0}: {1}", cause.GetType().Name, cause.Message);
            }

            string message = messageBuilder.ToString();
            Log(tags, LogPriority.Exception, message, stackTrace, false);
        }

        /// <summary>
        /// Callback handed to the scheduler; it never blocks.
        /// </summary>
        private static void InternalFlush()
        {
            Save(false);
        }

        /// <summary>
        /// Closes any open writer before reopening; FileShare.Read lets other readers open the file
        /// while it is written, and on failure logFile stays null so the worker skips it.
        /// </summary>
        private static void OpenLogFile()
        {
            if (logFile != null)
            {
                logFile.Close();
                logFile = null;
            }

            try
            {
                logFile = new StreamWriter(new FileStream(GameLogConstants.SharedLogPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read));
            }
            catch (Exception ex)
            {
                Debug.LogException(new Exception("Can't initialize log file.", ex));
            }

            if (Application.isEditor)
            {
                if (editorLogFile != null)
                {
                    editorLogFile.Flush();
                    editorLogFile = null;
                }

                try
                {
                    editorLogFile = new StreamWriter(new FileStream(GameLogConstants.EditorLogPath, FileMode.Append, FileAccess.Write, FileShare.Read));
                }
                catch (Exception ex)
                {
                    Debug.LogException(new Exception("Can't initialize editor log file.", ex));
                }
            }
        }

        /// <summary>
        /// Pops from the end of pool; when pool is empty it first reclaims entries the worker has
        /// written (lock order pool, then threadPool), and only if both are empty it returns a new
        /// entry and adds 15 more, so 16 are allocated at once.
        /// </summary>
        private static LogEntry GetLogEntry()
        {
            lock (pool)
            {
                LogEntry entry;
                int count = pool.Count;
                if (count <= 0)
                {
                    // take back entries that were already written by save thread
                    lock (threadPool)
                    {
                        pool.AddRange(threadPool);
                        threadPool.Clear();
                        count = pool.Count;
                    }
                }

                if (count > 0)
                {
                    int lastIndex = count - 1;
                    entry = pool[lastIndex];
                    pool.RemoveAt(lastIndex);
                }
                else
                {
                    entry = new LogEntry();
                    for (int i = 1; i < LOG_POOL_INCREASE_COUNT; i++)
                    {
                        pool.Add(new LogEntry());
                    }
                }

                return entry;
            }
        }

        /// <summary>
        /// Locks log then threadLog, the same order Log and SaveWorker use for these two;
        /// completion is reset before the worker is woken, so Synchronize cannot see the completion
        /// left by an earlier pass.
        /// </summary>
        private static void Save(bool sync)
        {
            if (GameLogConstants.isDisabled)
            {
                return;
            }

            lock (log)
            {
                lock (threadLog)
                {
                    if (log.Count > 0)
                    {
                        threadLog.AddRange(log);
                        log.Clear();
                        processingLogSaveCompleted.Reset();
                        newLogPushedToSave.Set();
                    }
                }
            }

            // If log was empty nothing is reset, so a synchronous call waits only for a batch
            // already in progress.
            if (sync)
            {
                processingLogSaveCompleted.WaitOne();
            }
        }

        /// <summary>
        /// Resetting newLogPushedToSave inside the threadLog lock means a Set from Save after this
        /// check is not lost and WaitOne returns at once; completion is signalled only on a pass
        /// that finds threadLog empty.
        /// </summary>
        private static void SaveWorker()
        {
            List<LogEntry> entriesToWrite = new List<LogEntry>(LOG_INITIAL_SIZE);
            while (true)
            {
                lock (threadLog)
                {
                    newLogPushedToSave.Reset();
                    if (threadLog.Count > 0)
                    {
                        entriesToWrite.AddRange(threadLog);
                        threadLog.Clear();
                    }
                    else
                    {
                        processingLogSaveCompleted.Set();
                    }
                }

                // Writing happens outside the threadLog lock so logging threads are not held up by
                // file I/O; after writing, entries go to threadPool for reuse.
                if (entriesToWrite.Count > 0)
                {
                    if (logFile != null)
                    {
                        WriteLogs(logFile, entriesToWrite);
                    }

                    if (editorLogFile != null)
                    {
                        WriteLogs(editorLogFile, entriesToWrite);
                    }

                    lock (threadPool)
                    {
                        threadPool.AddRange(entriesToWrite);
                    }
                    entriesToWrite.Clear();
                }
                else
                {
                    // Writers are flushed only once the queue has drained, and flush errors are
                    // swallowed so the worker keeps running.
                    try
                    {
                        if (logFile != null)
                        {
                            logFile.Flush();
                        }

                        if (editorLogFile != null)
                        {
                            editorLogFile.Flush();
                        }
                    }
                    catch (Exception)
                    {
                    }

                    newLogPushedToSave.WaitOne();
                }
            }
        }

        /// <summary>
        /// One dictionary is reused for every entry; "stack" is removed when an entry has none so
        /// the previous entry's trace is not written again, and a failing write skips just that
        /// entry.
        /// </summary>
        private static void WriteLogs(StreamWriter stream, List<LogEntry> log)
        {
            Dictionary<string, object> entryData = new Dictionary<string, object>();
            for (int i = 0, count = log.Count; i < count; i++)
            {
                LogEntry entry = log[i];
                entryData["time"] = entry.timestamp;
                entryData["tags"] = entry.tags;
                entryData["prio"] = (int)entry.priority;
                entryData["msg"] = entry.message;
                if (!string.IsNullOrEmpty(entry.stackTrace))
                {
                    entryData["stack"] = entry.stackTrace;
                }
                else
                {
                    entryData.Remove("stack");
                }

                try
                {
                    stream.WriteLine(JSON.Encode(entryData, false, false, int.MaxValue, "\t"));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Unity's plain Log type maps to Verbose, which the default ignore mask drops; isUnityLog
        /// is passed as true so these entries are not echoed back to the console.
        /// </summary>
        private static void HandleUnityLog(string message, string stacktrace, LogType logtype)
        {
            if (GameLogConstants.isDisabled)
            {
                return;
            }

            // Raised while Log echoes its own errors and warnings to the console, so the echo is
            // not recorded twice.
            if (ignoreUnityLog)
            {
                return;
            }

            LogPriority priority;
            switch (logtype)
            {
                case LogType.Error:
                    priority = LogPriority.Error;
                    break;
                case LogType.Assert:
                    priority = LogPriority.Exception;
                    break;
                case LogType.Warning:
                    priority = LogPriority.Warning;
                    break;
                case LogType.Exception:
                    priority = LogPriority.Exception;
                    break;
                default:
                    priority = LogPriority.Verbose;
                    break;
            }

            Log(UNITY_LOG_TAGS, priority, message, stacktrace, true);
        }

        /// <summary>
        /// Priority is filtered first, then the disabled case, then a pooled entry is filled with a
        /// UTC millisecond timestamp and queued.
        /// </summary>
        private static void Log(string[] tags, LogPriority priority, string message, string stackTrace, bool isUnityLog = false)
        {
            if ((priority & GameLogConstants.ignoreLogWithPriority) != 0)
            {
                return;
            }

            if (GameLogConstants.isDisabled)
            {
                if (isEditor)
                {
                    string text = string.Format("{0}\n\nStack trace:{1}", message, stackTrace);
                    switch (priority)
                    {
                        case LogPriority.Assert:
                        case LogPriority.Exception:
                        case LogPriority.Error:
                            Debug.LogError(text);
                            break;
                        case LogPriority.Warning:
                            Debug.LogWarning(text);
                            break;
                        default:
                            Debug.Log(text);
                            break;
                    }
                }
                return;
            }

            LogEntry entry = GetLogEntry();
            entry.tags = tags;
            entry.message = message;
            entry.priority = priority;
            entry.timestamp = TimeUtils.DateTimeToTimestampInMiliseconds(DateTime.UtcNow);
            entry.stackTrace = stackTrace;

            lock (log)
            {
                // Echoes game errors and warnings to the editor console; entries that came from
                // the console are skipped.
                if (isEditor && !isUnityLog)
                {
                    if ((priority & LogPriority.Error) != 0 || (priority & LogPriority.Assert) != 0 || (priority & LogPriority.Exception) != 0)
                    {
                        ignoreUnityLog = true;
                        Debug.LogError(string.Format("{0}\n\nStack trace:\n{1}\n", message, stackTrace));
                        ignoreUnityLog = false;
                    }
                    else if ((priority & LogPriority.Warning) != 0)
                    {
                        ignoreUnityLog = true;
                        Debug.LogWarning(string.Format("{0}\n\nStack trace:\n{1}\n", message, stackTrace));
                        ignoreUnityLog = false;
                    }
                }

                log.Add(entry);
            }

            // The count is read outside the lock, so the threshold is approximate when several
            // threads log at once.
            if (log.Count >= LOG_SIZE_TO_SYNC_POINT)
            {
                Save(false);
            }
        }

        /// <summary>
        /// Mutable and recycled through pool and threadPool; every field is overwritten when an
        /// entry is reused.
        /// </summary>
        private class LogEntry
        {
            public string[] tags;
            public string message;
            public LogPriority priority;
            public string stackTrace;
            public double timestamp;
        }
    }
}
