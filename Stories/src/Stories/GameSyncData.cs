/*
 * Serializable save model that JsonUtility turns to and from the JSON stored in Spil's private
 * game state, with PlayerGameStateData as its root. Only public fields of [Serializable] types are
 * saved, so new saved state must follow that form. Default values apply to a new player and to
 * fields missing from older JSON.
 */
using System;
using System.Collections.Generic;
using GarraVel;
using GarraVel.Equations;
using UnityEngine;

namespace Stories
{
	[Serializable]
	public class PlayerGameStateData
	{
		public int loginCount;
		public bool unlockAllChapters;
		public bool wasAutomaticSocialLogin;
		public bool libraryPopupShown;
		public bool snippetPopupShown;

		public List<BookGameStateData> startedBooks = new List<BookGameStateData>();

		public TrackingGameStateData tracking = new TrackingGameStateData();
		public List<AchievementGameStateData> achievementProgress = new List<AchievementGameStateData>();
		/// <summary>
		/// Kept as a string and parsed on demand; a value that is not a valid number makes
		/// GetLastKeyTimeStamp throw.
		/// </summary>
		public string lastKeyTimeStamp = "0";

		public TutorialStateData tutorialData = new TutorialStateData();
		public AutoPlayStateData autoPlayData = new AutoPlayStateData();

		public ScreenData currentScreenData = new ScreenData();

		/// <summary>
		/// Linear search by id. With createIfMissing, a new book is added to startedBooks and
		/// returned; without it, null is returned.
		/// </summary>
		public BookGameStateData GetBook(string bookId, bool createIfMissing = false)
		{
			foreach (BookGameStateData book in startedBooks)
			{
				if (book.bookId == bookId)
				{
					return book;
				}
			}

			if (createIfMissing)
			{
				BookGameStateData book = new BookGameStateData(bookId);
				startedBooks.Add(book);
				return book;
			}

			return null;
		}

		public long GetLastKeyTimeStamp()
		{
			return long.Parse(lastKeyTimeStamp);
		}
	}

	[Serializable]
	public class ScreenData
	{
		public GameScreen currentScreen;
		public string bookId;
		public int chapter;
	}

	[Serializable]
	public class HiddenCharacterGameStateData
	{
		public string characterId;
		public CharacterSide side;

		/// <summary>
		/// Constructor used when rebuilding the hidden speaker list from the character manager.
		/// </summary>
		public HiddenCharacterGameStateData(string id, CharacterSide side)
		{
			this.characterId = id;
			this.side = side;
		}
	}
}
