/*
 * Checks that progress survives a restart: the synchronizer writes state to the publisher SDK's
 * private game state, by its flush loop or by ForceFlush, and a new synchronizer reads it back.
 * Other tests cover ticket regeneration from a saved time stamp and the obscured key-value store.
 */
using System;
using GarraVel;
using SpilGames.Unity;
using Stories.Tests.Story;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Economy
{
	public class SaveTests : StoryTest
	{
		/// <summary>Quits and starts again: a fresh engine and publisher SDK over the same data folder.</summary>
		void Restart()
		{
			// Reset comes first so only the new Spil object and synchronizer run from here; the
			// data folder stays, so the new synchronizer loads what the old one wrote.
			EngineHost.Reset();
			new GameObject("Spil").AddComponent<Spil>();
			sync = new GameStateDataSynchronizer();
			var again = new GameComponents();
			again.Register(config);
			again.Register(sync);
			again.Register(events, typeof(IEventDispatcher));
			sync.Init(again);
		}

		[Fact]
		public void ProgressIsSavedByTheFlushLoopAndReadBackAfterARestart()
		{
			StartServices();
			sync.SetCurrentChapter("book1", 1);
			sync.currentChapter.SetVariable("C001trust", "2");
			sync.MarkChapterAsFinished();
			// There is no ForceFlush here, so the state written within these eighty frames comes
			// from the synchronizer's own flush loop.
			EngineHost.Run(80);
			Assert.Contains("C001trust", Spil.Instance.GetPrivateGameState());

			Restart();

			var chapter = sync.data.GetBook("book1").GetChapterData(1);
			Assert.True(chapter.isFinished);
			Assert.Equal(2, chapter.GetVariableInt("C001trust"));
			Assert.Equal(7, chapter.contentVersion);
			Assert.True(sync.data.GetBook("book1").pinned);
		}

		[Fact]
		public void SaveFromAnOlderContentVersionIsPatchedAndWrittenBack()
		{
			StartServices();
			sync.SetCurrentChapter("book5", 2);
			sync.SetCurrentChapter("book5", 3);
			sync.ForceFlush();

			Restart();

			var book = sync.data.GetBook("book5");
			// After the restart, book5 keeps only chapter 3, and the state written back to the
			// publisher no longer lists chapter 2.
			Assert.Null(book.GetChapterData(2, false, false));
			Assert.NotNull(book.GetChapterData(3, false, false));
			Assert.DoesNotContain("\"chapterId\":2,", Spil.Instance.GetPrivateGameState());
		}

		[Fact]
		public void TicketsRegenerateOverTheServerTimeElapsedSinceTheSavedStamp()
		{
			StartServices();
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			sync.data.lastKeyTimeStamp = (now - 1250 * 1000L).ToString();
			KeysGenerator.instance.InitGenerator(components);

			EngineHost.Run(3);

			// 1250 s at one ticket per 600 s: two tickets, and 50 s into the next one.
			Assert.Equal(4, inventory.keys);
			Assert.Equal(4, Spil.PlayerData.GetItemAmount(100284));
			// 600 s per ticket minus the 50 s already run leaves 550 s; the range allows for the
			// clock moving during the test.
			Assert.InRange(KeysGenerator.instance.GetNextKeyTimeLeft(), 548, 551);
		}

		[Fact]
		public void FirstStartStampsTheServerTimeAndAFullCounterStopsRegenerating()
		{
			StartServices();
			inventory.AddKeys(3, PlayerInventory.AddItemReason.IAP, "", "");
			KeysGenerator.instance.InitGenerator(components);

			EngineHost.Run(3);

			Assert.True(KeysGenerator.instance.IsMaxKeys());
			// No stamp was saved, so the generator writes the current time, which must fall within
			// the last five seconds.
			Assert.InRange(sync.data.GetLastKeyTimeStamp(), DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 5000, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			Assert.Equal(5, inventory.keys);
		}

		[Fact]
		public void ObscuredStoreReadsValuesBackAfterARestartAndKeepsNoPlainText()
		{
			byte[] entropy = { 3, 141, 59, 26 };
			IDataStore store = new ObscuredDataStore(new PlayerPrefsDataStore(), "secret", entropy);
			store.SetString("LAST_PLAYED_LEVEL", "chapter seven");
			store.SetInt("WIN_COUNT", 12);
			store.Synchronize();
			string file = System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));

			EngineHost.Reset();
			IDataStore reopened = new ObscuredDataStore(new PlayerPrefsDataStore(), "secret", entropy);
			// A store with another secret cannot read the entry, so GetInt returns the given
			// default of -1.
			IDataStore otherSecret = new ObscuredDataStore(new PlayerPrefsDataStore(), "other", entropy);

			Assert.DoesNotContain("chapter seven", file);
			Assert.DoesNotContain("LAST_PLAYED_LEVEL", file);
			Assert.Equal("chapter seven", reopened.GetString("LAST_PLAYED_LEVEL", null));
			Assert.Equal(12, reopened.GetInt("WIN_COUNT", 0));
			Assert.Equal(-1, otherSecret.GetInt("WIN_COUNT", -1));
		}
	}
}
