/*
 * Tests the Zallezo localization facade. It is started either from the repository's shipped
 * Resources or from resources that point to a LocalServer backend. Its static state is reset with
 * MediaScene.RestartZallezo before each start. ResourcesPath and systemLanguage are process-wide,
 * so the field initializers save them when the test is constructed and Dispose puts them back,
 * then resets the facade again.
 */
using System.IO;
using System.Linq;
using BranoVex.Unity;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Media
{
	public class LocalizationTests : EngineTest
	{
		readonly string resourcesPath = EngineHost.ResourcesPath;
		readonly SystemLanguage language = Application.systemLanguage;

		public override void Dispose()
		{
			EngineHost.ResourcesPath = resourcesPath;
			Application.systemLanguage = language;
			// The reset comes after the restore so that the next test does not inherit this test's
			// strings or language.
			MediaScene.RestartZallezo();
			base.Dispose();
		}

		void StartWithShippedSettings(SystemLanguage deviceLanguage)
		{
			EngineHost.ResourcesPath = Path.Combine(MediaScene.RepoRoot(), "Stories", "Resources");
			Application.systemLanguage = deviceLanguage;
			MediaScene.RestartZallezo();
		}

		[Theory]
		[InlineData(SystemLanguage.German, "Wird geladen... 50%")]
		[InlineData(SystemLanguage.English, "Loading... 50%")]
		[InlineData(SystemLanguage.Japanese, "Loading... 50%")]
		public void ShippedArchiveGivesStringsInTheDeviceLanguage(SystemLanguage deviceLanguage, string expected)
		{
			StartWithShippedSettings(deviceLanguage);

			Assert.True(Zallezo.Initialized);
			// Starting the facade unpacks the shipped archive into
			// persistentDataPath/Zallezo/app.zallezo.
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Zallezo", "app.zallezo")));
			// Japanese has no strings of its own here and gets the English text. A missing key
			// formats the fallback with the arguments: "fallback {0}" with 7 gives "fallback 7".
			Assert.Equal(expected, Zallezo.GetString("LOADING_PROGRESS", "fallback", 50));
			Assert.Equal("fallback 7", Zallezo.GetString("NO_SUCH_KEY", "fallback {0}", 7));
		}

		[Fact]
		public void UpdateWithoutBackendAnswersFalseAndKeepsStrings()
		{
			StartWithShippedSettings(SystemLanguage.German);
			Assert.True(Zallezo.Initialized);
			bool? answer = null;

			Zallezo.Update(ok => answer = ok);

			// Update answers asynchronously, so frames are stepped until the callback has run.
			Assert.True(MediaScene.StepUntil(() => answer != null));
			Assert.False(answer.Value);
			Assert.Equal("Wird geladen... 1%", Zallezo.GetString("LOADING_PROGRESS", "fallback", 1));
		}

		/// <summary>The shipped settings with the backend host at the replacement server (stubs/LocalServer) serving the
		/// given folder, which checks the request's signature.</summary>
		LocalServer.Server StartWithBackend(string serverFolder, SystemLanguage deviceLanguage)
		{
			LocalServer.Server server = LocalServer.Server.Start(serverFolder, 0);
			string resources = Path.Combine(Application.dataPath, "Resources");
			string shipped = Path.Combine(MediaScene.RepoRoot(), "Stories", "Resources");
			Directory.CreateDirectory(resources);
			File.Copy(Path.Combine(shipped, "ZallezoSettings.bytes"), Path.Combine(resources, "ZallezoSettings.bytes"));
			// The settings file is copied unchanged. The config's fixed local address is rewritten
			// to the port the started server reports.
			File.WriteAllText(Path.Combine(resources, "ZallezoConfig.json"), File.ReadAllText(Path.Combine(shipped, "ZallezoConfig.json")).Replace("127.0.0.1:8789", "127.0.0.1:" + server.Port));
			EngineHost.ResourcesPath = resources;
			Application.systemLanguage = deviceLanguage;
			MediaScene.RestartZallezo();
			return server;
		}

		[Fact]
		public void UpdateFromTheBackendKeepsItsNewStrings()
		{
			using LocalServer.Server server = StartWithBackend(Path.Combine(System.AppContext.BaseDirectory, "LocalServer"), SystemLanguage.German);
			bool? answer = null;

			Zallezo.Update(ok => answer = ok);

			Assert.True(MediaScene.StepUntil(() => answer != null));
			Assert.True(answer.Value);
			// LOADING_TIP3 gets its new text from the backend, while LOADING_PROGRESS keeps its
			// archive text.
			Assert.Equal("Tipp: Jede Woche erscheinen neue Kapitel. Schau bald wieder vorbei!", Zallezo.GetString("LOADING_TIP3", "fallback"));
			Assert.Equal("Wird geladen... 1%", Zallezo.GetString("LOADING_PROGRESS", "fallback", 1));
		}

		[Fact]
		public void LanguageWithAnUpdatedRowStillGetsItsArchiveStrings()
		{
			string backend = Path.Combine(dataFolder, "backend");
			Directory.CreateDirectory(Path.Combine(backend, "strings"));
			// The backend holds only a German row for LOADING_PROGRESS.
			File.WriteAllText(Path.Combine(backend, "strings", "stories.json"), "{\"apiSecret\": \"\", \"groups\": {\"app\": {\"de\": {\"LOADING_PROGRESS\": \"Neu: {0}%\"}}}}");
			// The update runs while the device language is English, and the server is stopped
			// before the restart below.
			using (StartWithBackend(backend, SystemLanguage.English))
			{
				bool? updated = null;
				Zallezo.Update(ok => updated = ok);
				Assert.True(MediaScene.StepUntil(() => updated != null));
				Assert.True(updated.Value);
			}

			Application.systemLanguage = SystemLanguage.German;
			MediaScene.RestartZallezo();

			// After restarting in German, the updated row supplies LOADING_PROGRESS, while
			// LOADING_DOWNLOAD still comes from the archive. An updated row does not replace the
			// rest of the language.
			Assert.Equal("Neu: 5%", Zallezo.GetString("LOADING_PROGRESS", "fallback", 5));
			Assert.Equal("Geschichte wird heruntergeladen... 5%", Zallezo.GetString("LOADING_DOWNLOAD", "fallback", 5));
		}

		[Fact]
		public void MissingSettingsLeaveTheFacadeUninitializedWithDefaults()
		{
			// This folder has no settings, so the facade stays uninitialized and GetString returns
			// the fallback unchanged.
			EngineHost.ResourcesPath = Path.Combine(Application.dataPath, "NoResources");
			MediaScene.RestartZallezo();

			Assert.False(Zallezo.Initialized);
			Assert.Equal("fallback", Zallezo.GetString("LOADING_PROGRESS", "fallback"));
		}

		[Theory]
		[InlineData("garbage")]
		[InlineData("truncated")]
		[InlineData("missing")]
		public void ArchiveRefusesABrokenSettingsFile(string kind)
		{
			string resources = Path.Combine(Application.dataPath, "Resources");
			Directory.CreateDirectory(resources);
			byte[] shipped = File.ReadAllBytes(Path.Combine(MediaScene.RepoRoot(), "Stories", "Resources", "ZallezoSettings.bytes"));
			// There are three kinds of broken file: 1024 filler bytes, the shipped file cut to its
			// first 3000 bytes, and no file at all. Each must make CreateFilesAndDirectories
			// return false.
			if (kind == "garbage")
			{
				File.WriteAllBytes(Path.Combine(resources, "Broken.bytes"), Enumerable.Repeat((byte)'Z', 1024).ToArray());
			}
			else if (kind == "truncated")
			{
				File.WriteAllBytes(Path.Combine(resources, "Broken.bytes"), shipped.Take(3000).ToArray());
			}
			EngineHost.ResourcesPath = resources;

			var archive = new ALArchiveUnity();

			Assert.False(archive.CreateFilesAndDirectories(Application.persistentDataPath, null, "Broken", true));
		}
	}
}
