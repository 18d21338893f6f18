/*
 * Shows the chapters tied to one character token in a book and offers play, continue or buy for
 * the chosen chapter. Init reads the token from the first chapter. It fills the book, character
 * and token count texts, swaps in the character banner and fills one info slot per chapter, then
 * selects chapter 0. ChapterSelected moves the highlight and picks which action button to show
 * from the slot's playability, saved progress, release state and price. The play and buy handlers
 * dispatch navigation events for the selected chapter. Close clears the selection so the next Init
 * selects chapter 0 again.
 */
using System;
using System.Collections.Generic;
using BranoVex.Unity;
using GarraVel;
using UnityEngine;
using UnityEngine.UI;


namespace Stories
{
    public class TokenChaptersScreen : MonoBehaviour
    {
        public AppTemplateMaxi.ComponentsProvider componentProvider;
        public Text bookNameText;
        public Text characterNameText;
        public Text totalTokensText;
        public Text chapterDescriptionText;
        public GameObject redToken;
        public GameObject greenToken;
        public GameObject blueToken;
        public Transform characterImageContainer;
        public TokenChapterPopupChapterInfo[] chapterInfos;
        public GameObject playButton;
        public GameObject buyButton;
        public GameObject continueButton;
        public Text buyButtonCostText;

        protected PlayerInventory playerInventory;
        protected BasicLoadedAssetsProvider assetProvider;
        protected StoriesShop shop;
        protected IEventDispatcher eventDispatcher;

        /// <summary>
        /// Same order as the chapterInfos slots; an index means the same chapter in both.
        /// </summary>
        protected List<GameConfigCharacterChapterDefinition> chapters;

        /// <summary>
        /// -1 means no selection, the state before the first ChapterSelected and after Close.
        /// </summary>
        protected int currentChapterId = -1;
        /// <summary>
        /// May be null when the player has no saved data for the book; ChapterSelected treats that
        /// as no progress.
        /// </summary>
        protected BookGameStateData bookData;
        private GameObject bannerInstance;
        
        public void Init(GameConfigBookDefinition bookConfig, List<GameConfigCharacterChapterDefinition> chapters, TokenColor tokenColor)
        {
            // Requires at least one chapter; the token is taken from the first chapter alone.
            var token = bookConfig.GetToken(chapters[0].associatedToken);
            this.chapters = chapters;

            playerInventory = componentProvider.components.Get<PlayerInventory>();
            assetProvider = componentProvider.components.Get<BasicLoadedAssetsProvider>();
            shop = componentProvider.components.Get<StoriesShop>();
            eventDispatcher = componentProvider.components.Get<IEventDispatcher>();
            bookData = componentProvider.components.Get<GameStateDataSynchronizer>().data.GetBook(bookConfig.bookId);

            bookNameText.text = Zallezo.GetString(bookConfig.bookName, bookConfig.bookName);
            characterNameText.text = Zallezo.GetString(token.characterFullName, token.characterFullName);
            // Shown as owned over required, for example 3 of 5 tokens gives "3/5".
            totalTokensText.text = playerInventory.GetTokenCount(token.tokenItemName) + "/" + token.tokenCount;

            // Exactly one of the three markers is active, matching tokenColor.
            redToken.SetActive(tokenColor == TokenColor.RED);

            blueToken.SetActive(tokenColor == TokenColor.BLUE);

            greenToken.SetActive(tokenColor == TokenColor.GREEN);

            // The banner from an earlier Init is removed before a new one is created, so repeated
            // calls keep a single banner.
            if (bannerInstance != null)
            {
                Destroy(bannerInstance);
                bannerInstance = null;
            }
            var bannerPrefab = assetProvider.GetObject<GameObject>(token.bannerId);
            // A missing banner asset leaves the container empty.
            if (bannerPrefab != null)
            {
                bannerInstance = Instantiate(bannerPrefab, characterImageContainer);
                (bannerInstance.transform as RectTransform).anchoredPosition = Vector3.zero;
            }

            // Slots past the chapter count are hidden: with 4 slots and 3 chapters, slot 3 is
            // turned off.
            for (int i = 0; i < chapterInfos.Length; i++)
            {
                if (i >= chapters.Count)
                {
                    chapterInfos[i].gameObject.SetActive(false);
                    continue;
                }
                chapterInfos[i].gameObject.SetActive(true);
                chapterInfos[i].Init(chapters[i], playerInventory.GetTokenCount(token.tokenItemName), tokenColor, componentProvider.components);
            }

            // If chapter 0 is still selected from an earlier Init without Close, this call returns
            // early and the buttons are not refreshed.
            ChapterSelected(0);
        }

        public void ChapterSelected(int id)
        {
            // Selecting the current chapter again does nothing, so the button state stays as is.
            if (id == currentChapterId)
            {
                return;
            }
            if (currentChapterId != -1)
            {
                chapterInfos[currentChapterId].SetSelected(false);
            }

            currentChapterId = id;

            chapterInfos[currentChapterId].SetSelected(true);

            // Playable chapters show play when no saved chapter data exists and continue when it
            // does.
            if (chapterInfos[currentChapterId].CanPlay())
            {
                buyButton.gameObject.SetActive(false);
                if (bookData == null || bookData.GetChapterData(chapters[id].chapterNumber, false, true) == null)
                {
                    playButton.gameObject.SetActive(true);
                    continueButton.gameObject.SetActive(false);
                }
                else
                {
                    playButton.gameObject.SetActive(false);
                    continueButton.gameObject.SetActive(true);
                }
            }
            else
            {
                // Released but not playable chapters show buy with the shop price; unreleased ones
                // show no action.
                if (chapters[id].isReleased)
                {
                    playButton.gameObject.SetActive(false);
                    continueButton.gameObject.SetActive(false);
                    buyButton.gameObject.SetActive(true);
                    buyButtonCostText.text = shop.GetItemPrice(chapters[id].chapterBuyItem).ToString();
                }
                else
                {
                    playButton.gameObject.SetActive(false);
                    continueButton.gameObject.SetActive(false);
                    buyButton.gameObject.SetActive(false);
                }
            }

            // The description is updated in every branch.
            chapterDescriptionText.text = Zallezo.GetString(chapters[id].chapterDescription, chapters[id].chapterDescription);
        }

        public void PlayChapterClicked()
        {
            // Both click handlers use the selected chapter and must run only after ChapterSelected
            // has set a valid index.
            eventDispatcher.Dispatch(new NavigationEvents("CHAPTER_START", chapters[currentChapterId].chapterNumber.ToString()));
        }

        public void BuyChapterClicked()
        {
            eventDispatcher.Dispatch(new NavigationEvents("BUY_CHAPTER", chapters[currentChapterId].chapterNumber.ToString()));
        }
        
        public void Close()
        {
            // Resets the selection so the next ChapterSelected(0) is not skipped as a repeat.
            if (currentChapterId != -1)
            {
                chapterInfos[currentChapterId].SetSelected(false, false);
                currentChapterId = -1;
            }
        }

        public void ShowInfo()
        {
            eventDispatcher.Dispatch(new NavigationEvents("SHOW_SNIPPET_TUTORIAL"));
        }
    }
}
