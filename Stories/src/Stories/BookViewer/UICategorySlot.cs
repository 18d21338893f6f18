/*
 * Fills one category row with book slots taken from a shared pool. Each slot shows the book's new
 * flag and, when saved progress exists, a progress fraction and a completed tag. After a 0.1
 * second delay, it widens the row's content fitter to the row width minus 30. Clean returns every
 * slot to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GarraVel;
using Utils;

namespace Stories.BookViewer
{
    public class UICategorySlot : MonoBehaviour
    {
        public Transform booksContainer;
        public Text categoryName;

        protected PrefabPool<UIBookSlot> booksPool;
        private List<UIBookSlot> currentSlots = new List<UIBookSlot>();
        public List<UIBookSlot> CurrentSlots { get { return currentSlots; } }

        public void Init(string categoryName, List<GameConfigBookDefinition> books, PlayerGameStateData playerData, PrefabPool<UIBookSlot> booksPool, bool focusInseadOfClick = false)
        {
            this.categoryName.text = categoryName;
            this.booksPool = booksPool;

            foreach (GameConfigBookDefinition bookDef in books)
            {
                UIBookSlot uiBook = booksPool.Pop();
                uiBook.transform.SetParent(booksContainer, false);
                uiBook.transform.localScale = Vector3.one;
                uiBook.Init(bookDef, focusInseadOfClick);
                uiBook.SetNew(bookDef.isNew);

                BookGameStateData book = playerData.GetBook(bookDef.bookId, false);
                // Progress is shown only when the saved book has at least one chapter entry. The
                // fraction is finished chapters over the definition's chapter count, so 3 of 5
                // gives 0.6.
                if (book != null && book.chapters.Count > 0)
                {
                    uiBook.SetProgress((float)book.GetFinishedChaptersCount() / (float)bookDef.chapters.Length);
                    if (book.GetFinishedChaptersCount() == bookDef.chapters.Length)
                    {
                        uiBook.SetCompleted(true);
                    }
                }

                // The label is raised whenever the progress slider is shown.
                uiBook.AlignBookName((book != null && book.chapters.Count > 0));

                currentSlots.Add(uiBook);
            }

            Delayed.Call(0.1f, () =>
            {
                // A destroyed Unity object compares equal to null, so the delayed call does
                // nothing if the row was destroyed in the meantime.
                if (this == null)
                {
                    return;
                }

                var scaleFitter = booksContainer.GetComponent<ExtendedContentSizeFitter>();

                // Keeps the scrolling content at least as wide as the row minus 30, presumably
                // after layout has settled.
                scaleFitter.minHorizontalSize = (transform as RectTransform).sizeDelta.x - 30;
                scaleFitter.UpdateView();
            });
        }

        public void Clean()
        {
            foreach (UIBookSlot uiBook in currentSlots)
            {
                // Slots are returned rather than destroyed, so their per-book state carries over
                // unless the next Init resets it.
                booksPool.Push(uiBook);
            }
            currentSlots.Clear();
        }
    }
}
