using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using BranoVex.Unity;
using GarraVel.SFX;
using Stories.Tests.Framework;
using UnityEngine;
using UnityEngine.Audio;

namespace Stories.Tests.Media
{
	/// <summary>
	/// Scene pieces the media jobs need, built as a scene would hold them, and waits for work that
	/// finishes on other threads.
	/// </summary>
	public static class MediaScene
	{
		/// <summary>The repository's root folder (this file sits in tests/Stories.Tests/Media).</summary>
		public static string RepoRoot([CallerFilePath] string file = null)
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", ".."));
		}

		/// <summary>A SoundManager on its own object with mixer, volume table and sound list set before it wakes.</summary>
		public static SoundManager Sounds(params SoundListEntry[] entries)
		{
			var go = new GameObject("SoundManager");
			go.SetActive(false);
			var manager = go.AddComponent<SoundManager>();
			manager.masterMixer = new AudioMixer();
			manager.soundMixer = ScriptableObject.CreateInstance<SoundVolumeMixer>();
			manager.soundList = ScriptableObject.CreateInstance<SoundList>();
			manager.soundList.sounds.AddRange(entries);
			go.SetActive(true);
			return manager;
		}

		public static SoundListEntry Sound(string id, float seconds)
		{
			return new SoundListEntry { id = id, sounds = new List<AudioClip> { AudioClip.Create(id, (int)(44100 * seconds), 1, 44100, false) } };
		}

		/// <summary>Forgets everything the localization facade started with, as a new run of the program would.</summary>
		public static void RestartZallezo()
		{
			Type type = typeof(Zallezo);
			Fields.SetStatic(type, "started", false);
			Fields.SetStatic(type, "initialized", false);
			Fields.SetStatic(type, "currentLanguage", null);
			Fields.SetStatic(type, "strings", new Dictionary<string, string>());
		}

		/// <summary>Steps frames until cond holds, giving other threads wall time between frames.</summary>
		public static bool StepUntil(Func<bool> cond, double seconds = 10)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			while (!cond())
			{
				if (DateTime.UtcNow > end)
				{
					return false;
				}
				EngineHost.Step();
				Thread.Sleep(2);
			}
			return true;
		}
	}
}
