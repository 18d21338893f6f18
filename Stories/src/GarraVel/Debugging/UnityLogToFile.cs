/*
 * Copies Unity log messages that pass a LogMask filter into a text file, one JSON object per line,
 * on a background thread. The constructor renames the previous file to a timestamped backup, opens
 * a new file, starts the worker and only then subscribes to
 * Application.logMessageReceivedThreaded. Log queues pooled entries under a lock, and Save wakes
 * the worker. The worker drains the queue, writes and flushes, then hands entries back for reuse.
 * Dispose unsubscribes and lets the worker drain and exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

namespace GarraVel.Debugging
{
	public sealed class UnityLogToFile : IDisposable
	{
		#region FINALS

		private const string DATE_TIME_FORMAT = "yyyy.MM.dd_HH.mm.ss";
		private const int LOG_FILES_MAX_BACKUPS_COUNT = 30;
		private const int LOG_INITIAL_SIZE = 128;
		/// <summary>
		/// Queue length at which Log requests a save; below it, entries wait for Flush, Synchronize
		/// or Dispose.
		/// </summary>
		private const int LOG_SIZE_TO_SYNC_POINT = 64;
		private const int LOG_POOL_INCREASE_COUNT = 16;

		#endregion FINALS

		#region PRIVATE

		private readonly string	_directoryPath;
		private readonly string	_logFileName;
		private readonly string	_logFileExtension;
		private readonly string	_sharedLogPath;
		private readonly LogMask _logMask;

		#endregion PRIVATE

		public UnityLogToFile(LogMask logMask = LogMask.Error | LogMask.Assert | LogMask.Exception, string directory = null, string logFileName = null, string logFileExtension = null)
		{
			_directoryPath = !string.IsNullOrEmpty(directory) ? directory : Application.persistentDataPath;
			_logFileName = string.IsNullOrEmpty(logFileName) ? "gameLog" : logFileName;
			_logFileExtension = string.IsNullOrEmpty(logFileExtension) ? ".txt" : logFileExtension;
			_logMask = logMask;

			_sharedLogPath = Path.Combine(_directoryPath, $"{_logFileName}{_logFileExtension}");

			BackupLatestLogFile();

			for(int i = 0; i < LOG_INITIAL_SIZE; ++i)
			{
				_pool.Add(new LogEntry());
			}

			OpenLogFile();

			_newLogPushedToSave = new ManualResetEvent(false);
			// Starts signalled so Synchronize returns at once when nothing has been queued yet.
			_processingLogSaveCompleted = new ManualResetEvent(true);

			_saveThread = new Thread(SaveWorker);
			_saveThread.IsBackground = true;
			_saveThread.Start();

			// These entries go through the same mask filter, so with the default error-only mask
			// they are dropped.
			Log($"Log Start: {DateTime.UtcNow.ToString(DATE_TIME_FORMAT)}.", null, LogType.Log);
			Log($"Application name: '{Application.productName}', bundle id: '{Application.identifier}', version: {Application.version}.", null, LogType.Log);

			// Subscribed last, once the file, pool and worker exist; handlers may arrive on any
			// thread, hence the locking in Log.
			Application.logMessageReceivedThreaded += Log;
		}

		public void Dispose()
		{
			if(_closeThread)
			{
				return;
			}

			Application.logMessageReceivedThreaded -= Log;

			//closing thread loop
			_closeThread = true;

			Flush();

			// Wakes the worker even when nothing was queued, so its loop sees _closeThread and
			// runs the final drain.
			_newLogPushedToSave.Set();
		}

		public string GetCurrentLogPath() => _sharedLogPath;

		public string[] GetAllLogsPaths() => IOUtils.SafeGetDirectoryFiles(_directoryPath, $"{_logFileName}_*{_logFileExtension}", false);

		public void Synchronize()
		{
			Save(true);
		}

		public void Flush()
		{
			Save(false);
		}

		#region Log backup

		private void BackupLatestLogFile()
		{
			var path = GetCurrentLogPath();
			if(!File.Exists(path))
			{
				return;
			}

			try
			{
				var fileInfo = new FileInfo(path);
				// Backups are named from the old file's UTC creation time plus a counter starting
				// at 1, e.g. gameLog_<time>_1.txt, then _2 if that name exists.
				var backupLogFileBasePath = Path.Combine(_directoryPath, $"{_logFileName}_{fileInfo.CreationTimeUtc.ToString(DATE_TIME_FORMAT)}");

				int suffix = 1;
				string backupLogFilePath;
				do
				{
					backupLogFilePath = $"{backupLogFileBasePath}_{suffix++}{_logFileExtension}";
				}
				while(File.Exists(backupLogFilePath));

				File.Move(path, backupLogFilePath);
			}
			catch(Exception ex)
			{
				Debug.LogException(ex);
			}

			// Runs even when the move failed, passing every matching backup and the cap of 30 to
			// IOUtils.
			IOUtils.LimitFilesToLatest(GetAllLogsPaths(), LOG_FILES_MAX_BACKUPS_COUNT, true);
		}

		private void OpenLogFile()
		{
			if(_logFile != null)
			{
				_logFile.Close();
				_logFile = null;
			}

			try
			{
				// FileShare.Read lets others read the file while it is written; on failure
				// _logFile stays null and the worker skips writing.
				_logFile = new StreamWriter(new FileStream(GetCurrentLogPath(), FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read));
			}
			catch(Exception e)
			{
				// Do not rethrow
				Debug.LogException(new Exception("Can't initialize log file.", e));
			}
		}

		#endregion Log backup

		#region Multi-threading

		private void Save(bool sync)
		{
			lock(_log)
			{
				if(_log.Count > 0)
				{
					// Reset before signalling so a synchronous caller waits for this pass, not an
					// earlier completion.
					_processingLogSaveCompleted.Reset();
					_newLogPushedToSave.Set();
				}
			}

			if(sync)
			{
				// Returns once the worker has found the queue empty and flushed the file.
				_processingLogSaveCompleted.WaitOne();
			}
		}

		private void SaveWorker()
		{
			var processingLog = new List<LogEntry>(LOG_INITIAL_SIZE);

			do
			{
				lock(_log)
				{
					// Reset under the same lock as the drain, so an entry added afterwards sets
					// the event again and is not missed.
					_newLogPushedToSave.Reset();
					if(_log.Count > 0)
					{
						processingLog.AddRange(_log);
						_log.Clear();
					}
				}

				if(processingLog.Count > 0)
				{
					if(_logFile != null)
					{
						WriteLogs(_logFile, processingLog);
					}

					lock(_threadPool)
					{
						// Written entries go to _threadPool, not _pool, so the worker never takes
						// the _pool lock; GetLogEntry reclaims them.
						_threadPool.AddRange(processingLog);
					}

					processingLog.Clear();
				}
				else
				{
					try
					{
						if(_logFile != null)
						{
							_logFile.Flush();
						}
					}
					catch(Exception)
					{
						// Do not rethrow
					}

					// Completion is signalled only on a pass that found nothing queued, after the
					// flush.
					_processingLogSaveCompleted.Set();

					_newLogPushedToSave.WaitOne();
				}
			}
			while(!_closeThread);

			// Entries still queued at Dispose are written, and all written entries flushed, before
			// the thread ends.
			lock(_log)
			{
				processingLog.AddRange(_log);
				_log.Clear();
			}

			try
			{
				if(_logFile != null)
				{
					WriteLogs(_logFile, processingLog);
					_logFile.Flush();
				}
			}
			catch(Exception)
			{
				// Do not rethrow
			}

			//finishing thread
			_saveThread = null;
		}

		private void WriteLogs(StreamWriter stream, List<LogEntry> log)
		{
			// One dictionary is reused for the batch; "s" is removed when an entry has no stack
			// trace so the previous entry's trace is not repeated.
			var data = new Dictionary<string, object>();

			for(int i = 0, iMax = log.Count; i < iMax; ++i)
			{
				var entry = log[i];

				data["time"] = entry.timestamp;
				data["msg"] = entry.message;
				data["type"] = entry.logType.ToString();

				if(!string.IsNullOrEmpty(entry.stackTrace))
				{
					data["s"] = entry.stackTrace;
				}
				else
				{
					data.Remove("s");
				}

				try
				{
					stream.WriteLine(JSON.Encode(data, false, false, int.MaxValue, "\t"));
				}
				catch(Exception)
				{
					//do not rethrow
				}
			}
		}

		private void Log(string message, string stackTrace, LogType logType)
		{
			var logMask = logType.ToMask();
			if((logMask & _logMask) == 0)
			{
				return;
			}

			var logEntry = GetLogEntry();
			logEntry.timestamp = TimeUtils.DateTimeToTimestampInMiliseconds(DateTime.UtcNow);
			logEntry.message = message;
			logEntry.stackTrace = stackTrace;
			logEntry.logType = logType;

			bool needToSave = false;
			lock(_log)
			{
				_log.Add(logEntry);
				// For example, the 64th entry queued since the last drain requests an asynchronous
				// save.
				needToSave = _log.Count >= LOG_SIZE_TO_SYNC_POINT;
			}

			if(needToSave)
			{
				Save(false);
			}
		}

		private LogEntry GetLogEntry()
		{
			lock(_pool)
			{
				int poolSize = _pool.Count;
				// Lock order is _pool then _threadPool; the worker takes _threadPool alone, so
				// keep this order when changing either.
				if(poolSize <= 0)
				{
					lock(_threadPool)
					{
						_pool.AddRange(_threadPool);
						_threadPool.Clear();

						poolSize = _pool.Count;
					}
				}

				LogEntry entry;
				if(poolSize > 0)
				{
					var newSize = poolSize - 1;
					entry = _pool[newSize];
					_pool.RemoveAt(newSize);
				}
				else
				{
					entry = new LogEntry();

					// Starts at 1 because the returned entry counts as one, so the pool grows by
					// 16 in total.
					for(int i = 1; i < LOG_POOL_INCREASE_COUNT; ++i)
					{
						_pool.Add(new LogEntry());
					}
				}

				return entry;
			}
		}

		/// <summary>
		/// Pooled and reused; Log overwrites every field before queueing.
		/// </summary>
		private class LogEntry
		{
			public double timestamp;
			public string message;
			public string stackTrace;
			public LogType logType;
		};

		private StreamWriter				_logFile;
		private Thread						_saveThread;
		private bool						_closeThread;

		private readonly List<LogEntry>		_log = new List<LogEntry>(LOG_INITIAL_SIZE);
		private readonly List<LogEntry>		_pool = new List<LogEntry>(LOG_INITIAL_SIZE);
		private readonly List<LogEntry>		_threadPool = new List<LogEntry>(LOG_INITIAL_SIZE);

		private readonly ManualResetEvent	_newLogPushedToSave;
		private readonly ManualResetEvent	_processingLogSaveCompleted;

		#endregion Multi-threading
	}
}
