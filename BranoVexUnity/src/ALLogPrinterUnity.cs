using UnityEngine;

namespace BranoVex.Unity
{
	/// <summary>
	/// Prints the SDK's log lines to the Unity console.
	/// </summary>
	internal class ALLogPrinterUnity : IALLogPrinter
	{
		private const string PREFIX = "[Zallezo] ";

		public void Print (ALLog.Level level, string message)
		{
			switch (level) {
				case ALLog.Level.Error:
					Debug.LogError(PREFIX + message);
					break;
				case ALLog.Level.Warn:
					Debug.LogWarning(PREFIX + message);
					break;
				default:
					Debug.Log(PREFIX + message);
					break;
			}
		}
	}
}
