/*
 * Forwards every Unity log message, including ones raised on worker threads, to a multicast
 * delegate of registered callbacks. The first Register hooks HandleLog into
 * Application.logMessageReceivedThreaded once, and later calls only extend the chain.
 */
using System;
using UnityEngine;

public static class ConsoleLogPropagator{
	private static Application.LogCallback callbacks;
	
	public static void Register (Application.LogCallback logCallback)
	{
		if (logCallback == null)
		{
			throw new ArgumentNullException();
		}
		callbacks += logCallback;
		Register();
	}
	
	public static void Unregister (Application.LogCallback logCallback)
	{
		callbacks -= logCallback;
	}

	private static bool registered;
	private static void Register()
	{
		if (registered)
		{
			return;
		}
		registered = true;
		
		Application.logMessageReceivedThreaded += HandleLog;
	}

	private static void HandleLog(string condition, string stackTrace, LogType logType)
	{
		// Callbacks run on whichever thread logged the message, because the threaded event is
		// used.
		if (callbacks != null)
		{
			callbacks(condition, stackTrace, logType);
		}
	}
}
