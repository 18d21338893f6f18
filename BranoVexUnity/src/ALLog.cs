using System;

namespace BranoVex.Unity
{
	/// <summary>
	/// The SDK logger: formats a line and hands it to the log printer when its level reaches
	/// ALSettings.LogLevel (info until the settings are known).
	/// </summary>
	internal static class ALLog
	{
		internal enum Level
		{
			Verbose,
			Debug,
			Info,
			Warn,
			Error,
			None
		}

		/// <summary>
		/// The settings whose LogLevel filters the output.
		/// </summary>
		internal static ALSettings Settings;

		public static void Verbose (string format, params object[] args)
		{
			Print(Level.Verbose, format, args);
		}

		public static void Debug (string format, params object[] args)
		{
			Print(Level.Debug, format, args);
		}

		public static void Info (string format, params object[] args)
		{
			Print(Level.Info, format, args);
		}

		public static void Warn (string format, params object[] args)
		{
			Print(Level.Warn, format, args);
		}

		public static void Error (string format, params object[] args)
		{
			Print(Level.Error, format, args);
		}

		private static Level Threshold ()
		{
			string name = Settings != null ? Settings.LogLevel : null;
			switch (name == null ? string.Empty : name.Trim().ToLowerInvariant()) {
				case "verbose": return Level.Verbose;
				case "debug": return Level.Debug;
				case "warn":
				case "warning": return Level.Warn;
				case "error": return Level.Error;
				case "none":
				case "off": return Level.None;
				default: return Level.Info;
			}
		}

		private static void Print (Level level, string format, params object[] args)
		{
			if(level < Threshold() || format == null) {
				return;
			}
			string message = format;
			// Callers pass a null array or extra arguments; only a call with arguments is formatted.
			if(args != null && args.Length > 0) {
				try {
					message = string.Format(format, args);
				} catch(FormatException) {
					message = format + " " + string.Join(", ", args);
				}
			}
			IALLogPrinter printer = ALConfigUnity.alLogPrinter;
			if(printer == null) {
				printer = ALConfigUnity.alLogPrinter = new ALLogPrinterUnity();
			}
			printer.Print(level, message);
		}
	}
}
