using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Stories.Tests
{
	/// <summary>
	/// Base of tests that run the game's code on the engine stand-in: a fresh engine and fresh
	/// data folders for every test, removed afterwards.
	/// </summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string dataFolder;

		protected EngineTest()
		{
			EngineHost.Reset();
			dataFolder = Path.Combine(Path.GetTempPath(), "stories-tests", Guid.NewGuid().ToString("N"));
			Application.persistentDataPath = Path.Combine(dataFolder, "persistent");
			Application.temporaryCachePath = Path.Combine(dataFolder, "cache");
			Application.dataPath = Path.Combine(dataFolder, "data");
			Application.streamingAssetsPath = Path.Combine(dataFolder, "streaming");
		}

		public virtual void Dispose()
		{
			EngineHost.Reset();
			try { Directory.Delete(dataFolder, true); }
			catch (IOException) { }
		}
	}
}
