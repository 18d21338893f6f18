/*
 * Builds the standard book viewer as a stack of category rows under a promo banner. Rows come in a
 * fixed order: the player's pinned started books, then books marked updated, then one row per
 * config category, with BOOK_CATEGORY_OTHER always last. Hidden books are left out of every row,
 * each row is sorted by bookViewerPosition, and one book can appear in several rows. Each row is
 * popped from the category pool and recorded in displayedCatrgories so the next Initialize can
 * return it.
 */
using UnityEngine;
using System.Collections.Generic;
using GarraVel;
using Utils;
using BranoVex.Unity;

namespace Stories.BookViewer
{
	public class UIBookViewerStandardLayout : BookViewerLayout
	{
        public UIPromoContainer promoContainer;

		#region implemented abstract members of BookViewerLayout

		public override void ShowBooks ()
		{
			// Both pools are created on the first ShowBooks and reused by later calls.
			if(this.categoryPrefabPool == null)
			{
				this.categoryPrefabPool = new PrefabPool<UICategorySlot>(this.categorySlotPrefab, 5, this.categoryContainer);
			}

			if(this.bookSlotPrefabPool == null)
			{
				this.bookSlotPrefabPool = new PrefabPool<UIBookSlot>(this.bookSlotPrefab, 15);
			}


            promoContainer.Init(this.gameConfig.promos, this.gameConfig.PROMO_CHANGE_TIME);
			
			
			List<GameConfigBookDefinition> myBooks = new List<GameConfigBookDefinition>();
			// Started books whose id is not in the config are skipped, as are unpinned ones.
			foreach (BookGameStateData bookData in this.playerData.data.startedBooks) {
				GameConfigBookDefinition book = this.gameConfig.GetBook(bookData.bookId);
				if(book != null && bookData.pinned && !book.hideInBookViewer)
				{

					myBooks.Add(book);
				}
			}

			// No row is created when no book qualifies; the same holds for the updated row below.
			if(myBooks.Count > 0)
			{
				myBooks.Sort( (GameConfigBookDefinition a, GameConfigBookDefinition b) => {
					return a.bookViewerPosition.CompareTo(b.bookViewerPosition);
				});

				UICategorySlot mybooksCategory = this.categoryPrefabPool.Pop();
				mybooksCategory.Init(Zallezo.GetString(LocalizationKeys.BOOKVIEWER_MYBOOK.ToString(), LocalizationKeys.BOOKVIEWER_MYBOOK.ToString()), myBooks, this.playerData.data, this.bookSlotPrefabPool);


                this.displayedCatrgories.Add(mybooksCategory);
			}
			
			
			List<GameConfigBookDefinition> updatedBooks = new List<GameConfigBookDefinition>();
			Dictionary<string, List<GameConfigBookDefinition>> categoryList = new Dictionary<string, List<GameConfigBookDefinition>>();
			
			foreach (GameConfigBookDefinition book in this.gameConfig.books) 
			{
                if (book.hideInBookViewer)
                    continue;

				if(book.updated)
				{
					updatedBooks.Add(book);
				}
				
				// Books are grouped by category key, and the key also serves as the localization
				// key for the row title.
				if(!categoryList.ContainsKey(book.category))
				{
					categoryList.Add(book.category, new List<GameConfigBookDefinition>());
				}
				
				categoryList[book.category].Add(book);	
			}
			
			if(updatedBooks.Count > 0)
			{
				updatedBooks.Sort( (GameConfigBookDefinition a, GameConfigBookDefinition b) => {
					return a.bookViewerPosition.CompareTo(b.bookViewerPosition);
				});

				UICategorySlot updatedCategory = this.categoryPrefabPool.Pop();
				updatedCategory.Init(Zallezo.GetString(LocalizationKeys.BOOKVIEWER_UPDATEDBOOK.ToString(), LocalizationKeys.BOOKVIEWER_UPDATEDBOOK.ToString()), updatedBooks, this.playerData.data, this.bookSlotPrefabPool);

                this.displayedCatrgories.Add(updatedCategory);
			}
			
			foreach (KeyValuePair<string, List<GameConfigBookDefinition>> category in categoryList)
			{
				// Skipped here and added after the loop, so this row comes last whatever its place
				// in the dictionary.
				if(category.Key == BOOK_CATEGORY_OTHER)
					continue;


				UICategorySlot categoryObj = this.categoryPrefabPool.Pop();
				category.Value.Sort( (GameConfigBookDefinition a, GameConfigBookDefinition b) => {
					return a.bookViewerPosition.CompareTo(b.bookViewerPosition);
				});

				categoryObj.Init(Zallezo.GetString(category.Key, category.Key), category.Value, this.playerData.data, this.bookSlotPrefabPool);

                this.displayedCatrgories.Add(categoryObj);
			}
			
			if(categoryList.ContainsKey(BOOK_CATEGORY_OTHER))
			{
				UICategorySlot categoryObj = this.categoryPrefabPool.Pop();

				categoryList[BOOK_CATEGORY_OTHER].Sort( (GameConfigBookDefinition a, GameConfigBookDefinition b) => {
					return a.bookViewerPosition.CompareTo(b.bookViewerPosition);
				});
				
                categoryObj.Init(Zallezo.GetString(BOOK_CATEGORY_OTHER, BOOK_CATEGORY_OTHER), categoryList[BOOK_CATEGORY_OTHER], this.playerData.data, this.bookSlotPrefabPool);
                this.displayedCatrgories.Add(categoryObj);
			}
			
		}
		#endregion

        /// <summary>
        /// Only the promo container is cleared; category rows go back to the pool in Initialize.
        /// </summary>
        public override void Clean()
        {
            promoContainer.Clean();
        }
    }
}
