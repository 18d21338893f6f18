namespace BranoVex.Unity
{
	/// <summary>
	/// Where the SDK's log lines go.
	/// </summary>
	internal interface IALLogPrinter
	{
		void Print(ALLog.Level level, string message);
	}
}
