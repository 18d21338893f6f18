// Stand-in for the Unity engine (UnityEngine.Debug, ILogger, ILogHandler, Logger, LogType): every log line is
// printed to the console (stdout) and raised through Application.logMessageReceived(Threaded).
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public interface ILogHandler
	{
		void LogFormat(LogType logType, Object context, string format, params object[] args);
		void LogException(Exception exception, Object context);
	}

	public interface ILogger : ILogHandler
	{
		void Log(LogType logType, object message);
		void LogFormat(LogType logType, string format, params object[] args);
		void LogException(Exception exception);
	}

	public class Logger : ILogger
	{
		public Logger(ILogHandler logHandler)
		{
			this.logHandler = logHandler;
			logEnabled = true;
			filterLogType = LogType.Log;
		}

		public ILogHandler logHandler { get; set; }
		public bool logEnabled { get; set; }
		public LogType filterLogType { get; set; }

		public bool IsLogTypeAllowed(LogType logType)
		{
			if (!logEnabled) return false;
			if (logType == LogType.Exception) return true;
			if (filterLogType == LogType.Exception) return false;
			return logType <= filterLogType;
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public void Log(LogType logType, object message)
		{
			if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, "{0}", Text(message));
		}

		public void LogFormat(LogType logType, string format, params object[] args)
		{
			if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, format, args);
		}

		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, format, args);
		}

		public void LogException(Exception exception)
		{
			if (logEnabled) logHandler.LogException(exception, null);
		}

		public void LogException(Exception exception, Object context)
		{
			if (logEnabled) logHandler.LogException(exception, context);
		}
	}

	/// <summary>Writes to stdout and raises the Application log events.</summary>
	internal sealed class ConsoleLogHandler : ILogHandler
	{
		static readonly object s_Lock = new object();

		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			string message = args == null || args.Length == 0 ? format : string.Format(format, args);
			string stack = logType == LogType.Log ? "" : new StackTrace(3, true).ToString();
			Write(logType, message, stack);
		}

		public void LogException(Exception exception, Object context)
		{
			if (exception == null) exception = new ArgumentNullException("exception");
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		internal static void Write(LogType type, string message, string stack)
		{
			lock (s_Lock)
			{
				string prefix = type == LogType.Log ? "" : "[" + type + "] ";
				Console.Out.WriteLine(prefix + message);
				if (type == LogType.Exception && stack.Length > 0) Console.Out.WriteLine(stack);
				Console.Out.Flush();
			}
			Application.RaiseLog(message, stack, type);
		}
	}

	public static class Debug
	{
		static ILogger s_Logger = new Logger(new ConsoleLogHandler());

		public static ILogger unityLogger { get { return s_Logger; } }

		/// <summary>True in development builds; this is a player build.</summary>
		public static bool isDebugBuild { get; }

		internal static void Reset()
		{
			s_Logger = new Logger(new ConsoleLogHandler());
		}

		public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
		public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
		public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
		public static void LogException(Exception exception) { s_Logger.LogException(exception); }
	}
}
