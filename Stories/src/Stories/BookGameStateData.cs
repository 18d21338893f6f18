/*
 * Holds one book's saved play state: per-chapter records, collected tokens, characters met, a
 * bookmark snapshot and pinned/rated flags. GetChapterData is the main lookup. When a chapter has
 * no currentNode yet, GetChapterData seeds that chapter's variables and customizations from the
 * nearest earlier chapter, so state carries forward. ResetToBookmark, ResetLastChapter and
 * ResetChapter prune the chapter list. ResetLastChapter and GetLastChapterData sort the list in
 * place by chapter id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Stories
{
    [Serializable]
    public class BookGameStateData
    {
        public string bookId;

        public List<ChapterGameStateData> chapters = new List<ChapterGameStateData>();
        public List<string> collectedTokens = new List<string>();
        public List<string> tokenCharactersMet = new List<string>();

        public ChapterGameStateData bookmark;

        public bool pinned = false;
        public bool rated;

        public BookGameStateData(string bookId)
        {
            this.bookId = bookId;
        }

        /// <summary>
        /// A found chapter with a non-empty currentNode is returned untouched. Otherwise, when
        /// copyVariables is true, its variables and customizations are overwritten from
        /// GetPreviousChapter. A missing chapter is created and added only when createIfNecessary
        /// is true; otherwise the result is null. Example: with chapters 1, 3 and 5 stored, asking
        /// for 4 with createIfNecessary adds a chapter 4 seeded from chapter 3.
        /// </summary>
        public ChapterGameStateData GetChapterData(int chapterId, bool createIfNecessary = false, bool copyVariables = true)
        {
            foreach (var chapter in chapters)
            {
                if (chapter.chapterId == chapterId)
                {
                    if (!string.IsNullOrEmpty(chapter.currentNode) || !copyVariables) return chapter;
                    ChapterGameStateData previousChapter = GetPreviousChapter(chapterId);
                    if (previousChapter != null)
                    {
                        CopyChapterPersistantData(previousChapter, chapter);
                    }
                    return chapter;
                }
            }

            if (createIfNecessary)
            {
                var newChapter = new ChapterGameStateData(chapterId);
                if (copyVariables)
                {
                    var previousChapter = GetPreviousChapter(chapterId);
                    if (previousChapter != null)
                    {
                        CopyChapterPersistantData(previousChapter, newChapter);
                    }
                }
                chapters.Add(newChapter);
                return newChapter;
            }

            return null;
        }

        /// <summary>
        /// Returns the stored chapter with the highest id below currentChapter, ignoring ids of 100
        /// or more, or null when none qualifies. Example: ids 1, 5 and 120 with a request for 150
        /// give chapter 5, because 120 is skipped.
        /// </summary>
        protected ChapterGameStateData GetPreviousChapter(int currentChapter)
        {
            ChapterGameStateData chapterResult = null;
            foreach (var chapter in chapters)
            {
                if (chapter.chapterId < currentChapter && chapter.chapterId < 100)
                {
                    if (chapterResult == null || chapterResult.chapterId < chapter.chapterId)
                    {
                        chapterResult = chapter;
                    }
                }
            }
            return chapterResult;
        }

        public int GetFinishedChaptersCount()
        {
            int result = 0;
            foreach (var chapter in chapters) if (chapter.isFinished) result++;
            return result;
        }

        public void ResetBook()
        {
            chapters.Clear();
            bookmark = null;
        }

        public bool HasBookmark()
        {
            // A null bookmark and a bookmark with chapterId -1 both count as no bookmark.
            return bookmark != null && bookmark.chapterId != -1;
        }

        public void ResetLastChapter()
        {
            if (chapters.Count == 0) return;
            //Get the last chapter available
            chapters.Sort((a, b) => a.chapterId.CompareTo(b.chapterId));
            // After the ascending sort, PopLast takes the highest-id chapter; a bookmark pointing
            // at that same chapter is cleared too.
            var lastChapter = chapters.PopLast();
            if (HasBookmark() && bookmark.chapterId == lastChapter.chapterId)
            {
                bookmark = null;
            }
        }

        public ChapterGameStateData GetLastChapterData()
        {
            if (chapters.Count == 0) return null;
            //Get the last chapter available
            chapters.Sort((a, b) => a.chapterId.CompareTo(b.chapterId));
            // The sort stays on the list itself, so later readers of chapters see them in id
            // order.
            return chapters.Last();
        }

        public void ResetChapter(int index)
        {
            // Passing copyVariables as false keeps the lookup from rewriting the chapter's data
            // just before it is removed.
            var chapterData = GetChapterData(index, false, false);
            if (chapterData != null) chapters.Remove(chapterData);
        }

        protected void CopyChapterPersistantData(ChapterGameStateData source, ChapterGameStateData to)
        {
            CopyVariablesFromChapter(source, to);
            CopyCustomization(source, to);
        }

        protected void CopyVariablesFromChapter(ChapterGameStateData source, ChapterGameStateData to)
        {
            // The target list is cleared first, so the copy replaces rather than appends. Each
            // entry is a new VariableGameStateData, so the two chapters never share a record
            // object.
            to.variables.Clear();
            foreach (var variable in source.variables)
            {
                to.variables.Add(new VariableGameStateData(variable.name, variable.value));
            }
        }

        protected void CopyCustomization(ChapterGameStateData source, ChapterGameStateData to)
        {
            // Follows the same replace-with-new-entries rule as the variables, carrying every
            // customization field across.
            to.customizationData.Clear();
            foreach (var customizationData in source.customizationData)
            {
                to.customizationData.Add(new CustomizationGameStateData(customizationData.character, customizationData.customizationType,
                    customizationData.headId, customizationData.hairId, customizationData.clothesId, customizationData.customName, customizationData.isAngled));
            }
        }

        public void ResetToBookmark()
        {
            if (!HasBookmark()) return;

            var chaptersToRemove = new List<ChapterGameStateData>();

            // Later chapters are collected here and removed in a second loop, because removing
            // from a List while a foreach enumerates it throws.
            foreach (var chapter in chapters)
            {
                // The chapter whose id matches the bookmark is handed the bookmark through
                // CloneData; earlier chapters are left as they are.
                if (chapter.chapterId > bookmark.chapterId)
                {
                    //Since we want to remove it we dont care about that chapter
                    chaptersToRemove.Add(chapter);
                }
                else if (chapter.chapterId == bookmark.chapterId)
                {
                    //Clone current state
                    chapter.CloneData(bookmark);
                }
            }

            foreach (var chapter in chaptersToRemove)
            {
                chapters.Remove(chapter);
            }
        }

        public bool MarkCharacterAsMet(string tokenId)
        {
            // Returns true only when the id is newly added. Null or empty ids and ids already
            // listed return false, so this method never adds a duplicate.
            if (string.IsNullOrEmpty(tokenId)) return false;
            if (tokenCharactersMet.Contains(tokenId)) return false;
            tokenCharactersMet.Add(tokenId);
            return true;
        }

        public bool IsCharacterMet(string tokenId)
        {
            return tokenCharactersMet.Contains(tokenId);
        }
    }
}
