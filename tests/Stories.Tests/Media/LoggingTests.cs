/*
 * Checks UnityLogToFile and the log priority checks in GameLogConstants. A log is created in
 * persistentDataPath, messages are logged, and the file it wrote is read back. Each log is
 * disposed before its files are inspected. ReadShared opens files with shared write access so they
 * can be read even while the logger may still hold them. The backup test seeds timestamped old
 * logs and checks which ones survive when a new log starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GarraVel;
using GarraVel.Debugging;
using Stories.Tests.Framework;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Media
{
	public class LoggingTests : EngineTest
	{
		static string ReadShared(string path)
		{
			// FileShare.ReadWrite allows the read while another handle has the file open for
			// writing.
			using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				return reader.ReadToEnd();
			}
		}

		[Fact]
		public void ErrorsAndExceptionsAreWrittenAsJsonLines()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			var log = new UnityLogToFile();

			Debug.Log("plain note");
			Debug.LogWarning("a warning");
			Debug.LogError("chapter broken");
			Debug.LogException(new InvalidOperationException("bad save"));
			log.Synchronize();
			log.Dispose();

			// Each non-empty line is decoded as one JSON object.
			var entries = ReadShared(log.GetCurrentLogPath()).Split('\n', StringSplitOptions.RemoveEmptyEntries)
				.Select(line => (Dictionary<object, object>)JSON.Decode(line)).ToList();

			Assert.Equal(Path.Combine(Application.persistentDataPath, "gameLog.txt"), log.GetCurrentLogPath());
			// Only the error and the exception are expected as lines. The plain note and the
			// warning are not written.
			Assert.Equal(new[] { "Error", "Exception" }, entries.Select(e => (string)e["type"]));
			Assert.Equal("chapter broken", entries[0]["msg"]);
			Assert.Contains("bad save", (string)entries[1]["msg"]);
			Assert.IsType<double>(entries[0]["time"]);
		}

		[Fact]
		public void StartMovesTheLastLogAsideAndKeepsTheLatestThirtyBackups()
		{
			string folder = Application.persistentDataPath;
			Directory.CreateDirectory(folder);
			// The 31 backups get write times i - 100 minutes ago, so indexes 00 and 01 are the
			// oldest. When the last log is moved aside there are 32 backups, and keeping 30 should
			// drop those two.
			for (int i = 0; i < 31; i++)
			{
				string backup = Path.Combine(folder, "gameLog_2020.01.01_00.00." + i.ToString("00") + "_1.txt");
				File.WriteAllText(backup, "old " + i);
				File.SetLastWriteTimeUtc(backup, DateTime.UtcNow.AddMinutes(i - 100));
				Thread.Sleep(2);
			}
			File.WriteAllText(Path.Combine(folder, "gameLog.txt"), "previous session");

			var log = new UnityLogToFile();
			log.Synchronize();
			log.Dispose();

			string[] backups = log.GetAllLogsPaths();
			Assert.Equal(30, backups.Length);
			Assert.DoesNotContain(backups, p => p.Contains("00.00.00_1") || p.Contains("00.00.01_1"));
			Assert.Contains(backups, p => File.ReadAllText(p) == "previous session");
			// The previous session's text must end up in a backup, not in the new current log.
			Assert.DoesNotContain("previous session", ReadShared(log.GetCurrentLogPath()));
		}

		[Fact]
		public void TheWriterThreadDoesNotKeepAQuittingAppAlive()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			var log = new UnityLogToFile();

			// A background thread does not keep a .NET process running once its foreground threads
			// have ended.
			Assert.True(Fields.Get<Thread>(log, "_saveThread").IsBackground);
			log.Dispose();
		}

		[Fact]
		public void PriorityChecksAnswerAsTheIgnoreMaskDrops()
		{
			// Debug and Verbose are expected to be dropped by the ignore mask, and Error kept.
			Assert.False(GameLogConstants.IsLogPriorityEnabled(LogPriority.Debug));
			Assert.True(GameLogConstants.IsLogPriorityEnabled(LogPriority.Error));
			Assert.True(GameLogConstants.IsLogPriorityDisabled(LogPriority.Verbose));
			Assert.False(GameLogConstants.IsLogPriorityDisabled(LogPriority.Error));
		}
	}
}
