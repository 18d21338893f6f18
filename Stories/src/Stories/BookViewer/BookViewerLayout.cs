/*
 * Shared base for book viewer layouts. Initialize activates the GameObject, stores the config,
 * player data and event dispatcher that ShowBooks implementations read, and returns any category
 * rows shown earlier to the category pool. Subclasses create the pools and fill
 * displayedCatrgories in ShowBooks.
 */
using UnityEngine;
using System.Collections.Generic;
using GarraVel;
using Utils;

namespace Stories.BookViewer
{
	public abstract class BookViewerLayout : MonoBehaviour
	{
		protected const string BOOK_CATEGORY_OTHER = "BOOK_CATEGORY_OTHER";

		public Transform categoryContainer;

		protected PrefabPool<UICategorySlot> categoryPrefabPool;

		protected PrefabPool<UIBookSlot> bookSlotPrefabPool;

		protected GameConfig gameConfig;

		protected GameStateDataSynchronizer playerData;

		protected IEventDispatcher eventDispatcher;

		public UICategorySlot categorySlotPrefab;

		public UIBookSlot bookSlotPrefab;

		protected List<UICategorySlot> displayedCatrgories = new List<UICategorySlot>();

		public abstract void ShowBooks();

		public abstract void Clean();

		public void Initialize(GameConfig gameConfig, GameStateDataSynchronizer playerData, IEventDispatcher eventDispatcher)
		{
			this.gameObject.SetActive(true);
			this.gameConfig = gameConfig;
			this.playerData = playerData;
			this.eventDispatcher = eventDispatcher;

			// On the first call the list is empty, so the pool, which stays null until a ShowBooks
			// creates it, is not touched.
			foreach (UICategorySlot category in this.displayedCatrgories)
			{
				category.Clean();
				this.categoryPrefabPool.Push(category);
				// The slot is detached only after it is pushed back, so it no longer sits under
				// categoryContainer while pooled.
				category.transform.SetParent(null, false);
			}
			this.displayedCatrgories.Clear();
		}
	}
}
