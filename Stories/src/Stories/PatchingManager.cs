/*
 * Applies one-off corrections to the loaded save before play, for chapters whose stored content is
 * older than a patch. PatchingManager reads the synchronizer's data through GameComponents, hands
 * it to every patch in its fixed list and runs each patch that reports it is needed.
 * RemoveChapterPatch removes an unfinished chapter's progress, or marks a finished one as patched,
 * so the same patch is not needed again on a later start.
 */
using System.Collections.Generic;
using GarraVel;
using UnityEngine;

namespace Stories 
{ 
	public abstract class ChapterPatch
	{
		protected string bookId;
		protected int chapter;
		protected GameConfig gameConfig;
		protected PlayerGameStateData playerData;
		protected long patchVersion;
		protected string patchName;

		public ChapterPatch(string bookId, int chapter, long patchVersion, string patchName)
		{
			this.bookId = bookId;
			this.chapter = chapter;
			this.patchVersion = patchVersion;
			this.patchName = patchName;
		}

		public void Init(GameConfig gameConfig, PlayerGameStateData playerData)
		{
			this.gameConfig = gameConfig;
			this.playerData = playerData;
		}

		/// <summary>
		/// Needed only when the player has saved data for this book and chapter and its
		/// contentVersion, set from the bundle timestamp in SetCurrentChapter, is lower than
		/// patchVersion.
		/// </summary>
		public bool IsNeeded()
		{
			if (playerData == null)
			{
				return false;
			}

			BookGameStateData playerBook = playerData.GetBook(bookId, false);
			if (playerBook == null)
			{
				return false;
			}

			ChapterGameStateData playerChapter  = playerBook.GetChapterData(chapter, false, true);
			if (playerChapter == null)
			{
				return false;
			}

			return playerChapter.contentVersion < patchVersion;
		}

		public virtual void Apply()
		{
			Debug.Log("APPLYING PATCH " + patchName);
		}
	}

	public class PatchingManager
	{
		protected GameConfig gameConfig;
		protected PlayerGameStateData playerData;
		/// <summary>
		/// Each entry names a book, a chapter, the content version below which it applies and a log
		/// name; all entries are checked on every start.
		/// </summary>
		protected ChapterPatch[] chapterPatches = new ChapterPatch[]{
			new RemoveChapterPatch("book5", 2, 5645846122637156L, "REMOVE BOOK 5 CHAPTER 2"),
			new RemoveChapterPatch("book5", 1, 5645846122637156L, "REMOVE BOOK 5 CHAPTER 1"),
			new RemoveChapterPatch("book3", 0, 5645903964082220L, "REMOVE BOOK 3 CHAPTER 0"),
		};

		public void Init(GameComponents components)
		{
			gameConfig = components.Get<GameConfig>();
			playerData = components.Get<GameStateDataSynchronizer>().data;
		}

		/// <summary>
		/// Every patch is checked even after one has applied. The result is true if at least one
		/// applied, which makes the caller save at once.
		/// </summary>
		public bool ApplyPatches()
		{
			bool result = false;
			foreach(ChapterPatch patch in chapterPatches)
			{
				patch.Init(gameConfig, playerData);
				if (patch.IsNeeded())
				{
					result = true;
					patch.Apply();
				}
			}

			return result;
		}
	}

	public class RemoveChapterPatch : ChapterPatch
	{
		public RemoveChapterPatch(string bookId, int chapter, long patchVersion, string patchName) : base(bookId, chapter, patchVersion, patchName) { }

		/// <summary>
		/// Runs only after IsNeeded returned true, so the book and chapter are both present here.
		/// </summary>
		public override void Apply()
		{
			base.Apply();

			BookGameStateData playerBook = playerData.GetBook(bookId, false);
			ChapterGameStateData playerChapter  = playerBook.GetChapterData(chapter, false, true);

			// Unfinished progress is dropped, so the chapter starts again. A finished chapter is
			// kept and raised to patchVersion, so IsNeeded is false for it next time.
			if (!playerChapter.isFinished)
			{
				playerBook.chapters.Remove(playerChapter);
			}
			else
			{
				playerChapter.contentVersion = patchVersion;
			}

			// A bookmark that points into the patched chapter is removed as well.
			if (playerBook.bookmark != null && playerBook.bookmark.chapterId == playerChapter.chapterId)
			{
				playerBook.bookmark = null;
			}
		}
	}
}
