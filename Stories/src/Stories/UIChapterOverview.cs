/*
 * Fills a chapter summary panel with the chapter banner, the important choices the player made,
 * per-character token counts and an optional contextual currency result, and can play these in as
 * one chained animation. Init stores the book and chapter data, starts the banner download, and
 * calls ShowChoices and ShowTokens to set every label, pip and tween. With willAnimate set, each
 * tween is reset and given a completion callback, and StartAnimations starts the chain. The
 * collected label moves and then scales, the token row slides in, each token slot plays its pips,
 * the currency panel plays if shown, and then each visible choice slides in. The token and choice
 * steps share nextAnimationIndex, so only one chain can run at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BranoVex.Unity;
using System;
using GarraVel.AssetBundles;
using GarraVel;

namespace Stories
{
    public class UIChapterOverview : MonoBehaviour
    {
        public Text[] choiceTexts;

        public Image chapterImage;

        public Text tokensCollectedText;

        public GameObject chapterLoadingImage;

        /// <summary>
        /// Character Tokens in the chapter
        /// </summary>
        public UICharacterTokensSlot[] characterTokenSlots;

        public GameObject unlockedEffects;

        public GameObject lockedEffects;

        public TweenPosition characterTokensAnimation;

        public TweenPosition contextualCurrencyAnimation;

        public RectTransform chapterChoicesContainer;

        [Header("Contextual Currency")]
        public GameObject contextualCurrencyGO;
     
        public Text currencyText;

        public Text currencyValueText;

        public Image currencyImage;

        /// <summary>
        /// Written into the y of chapterChoicesContainer.offsetMin when the contextual currency
        /// panel is shown.
        /// </summary>
        public float choicesOffset;

        protected GameConfigChapterDefinition chapter;
        protected ChapterGameStateData chapterData;
        protected BookGameStateData bookData;
        protected ImageLoader imageLoader;
        protected GameConfigBookDefinition book;

        protected PlayerInventory playerInventoy;
        protected IAssetBundleManager assetBundleManager;
        protected BasicLoadedAssetsProvider assetProvider;
        /// <summary>
        /// Final banner URL after the variant folder and aspect processing; OnChapterImageLoaded
        /// compares against it to ignore other images the loader reports.
        /// </summary>
        protected string loadedChaperImgUrl;

        /// <summary>
        /// Cursor shared by both animation phases: TweenTokens uses it as the next token slot, then
        /// sets it to -1 so that the first increment in OnPlayNextAnimation lands on choice 0. It
        /// goes back to 0 when the chain ends and in Init.
        /// </summary>
        protected int nextAnimationIndex = 0;

        // where we only have to animate the CC and no choices were made
        protected bool animateContextual = false;

        /// <summary>
        /// TweenPosition on the tokens collected label, fetched in Init; when animating, its
        /// completion starts the scale step.
        /// </summary>
        protected TweenPosition tokensCollectedTween;

        /// <summary>
        /// Sets up the whole panel and must run before StartAnimations. The handler is removed
        /// before it is added, so repeated Init calls on one panel leave a single subscription. The
        /// currency panel is shown only when currencyName is non-empty and currencyTotalValue is 0
        /// or more; the default -1 skips it and leaves animateContextual as it was. The tween
        /// resets here come before ShowChoices and ShowTokens, which reset or fast-forward the
        /// choice and slot tweens themselves.
        /// </summary>
        public void Init(GameConfigBookDefinition bookDefinition, GameConfigChapterDefinition chapter, BookGameStateData bookData, ChapterGameStateData chapterData, GameComponents gameComponents, bool willAnimate,
            string currencyName = "", int currencyValue = 0,int currencyTotalValue = -1, Sprite currencyIcon = null)
        {
            this.chapter = chapter;
            this.chapterData = chapterData;
            imageLoader = gameComponents.TryGet<ImageLoader>();
            this.book = bookDefinition;
            this.bookData = bookData;
            assetProvider = gameComponents.TryGet<BasicLoadedAssetsProvider>();
            playerInventoy = gameComponents.TryGet<PlayerInventory>();
            assetBundleManager = gameComponents.TryGet<IAssetBundleManager>();
            tokensCollectedTween = tokensCollectedText.GetComponent<TweenPosition>();

            // The variant folder is inserted first, then the aspect processing is applied; the
            // result of both is what the load and the callback check use.
            loadedChaperImgUrl = ProcessChapterImageVariant(CommonURLs.GetChapterImageUrl(book.bookId, book.bookBannerId));
            imageLoader.onImageLoaded -= OnChapterImageLoaded;
            imageLoader.onImageLoaded += OnChapterImageLoaded;
            chapterLoadingImage.SetActive(false);
            loadedChaperImgUrl = ScreenAspectBannerHelper.ProcessURLForAspect(GetComponentInParent<Canvas>(), loadedChaperImgUrl);
            // The current sprite's pivot and pixels per unit are passed so the downloaded sprite
            // is built with the same pivot and scale as the one it replaces.
            imageLoader.LoadImage(loadedChaperImgUrl, chapterImage.sprite.pivot, chapterImage.sprite.pixelsPerUnit, ImageGroups.CHAPTER_IMAGES.ToString());

            nextAnimationIndex = 0;
            // animates and shows the contextual currency
            if (!string.IsNullOrEmpty(currencyName) )
            {
                // only used when the chapter has been already finished, so we just need the final result
                if (currencyTotalValue > -1)
                {
                    contextualCurrencyGO.SetActive(true);

                    // Only the bottom edge of the choices container moves; x keeps its current
                    // value.
                    chapterChoicesContainer.offsetMin = new Vector2(chapterChoicesContainer.offsetMin.x, choicesOffset);

                    // This line shows currencyValue with the currency name, while the separate
                    // value text shows currencyTotalValue.
                    currencyText.text = Zallezo.GetString(LocalizationKeys.CHAPTEROVERVIEW_CONTEXTUAL_CURRENCY_COLLECTED.ToString(), LocalizationKeys.CHAPTEROVERVIEW_CONTEXTUAL_CURRENCY_COLLECTED.ToString(),
                        currencyValue.ToString(), currencyName);
                    currencyValueText.text = currencyTotalValue.ToString();

                    currencyImage.sprite = currencyIcon;

                    // begin the animation
                    animateContextual = true;
                }
            }

            if (willAnimate)
            {
                characterTokensAnimation.Reset();
                contextualCurrencyAnimation.Reset();

                // Parking the label at its out position and pointing its completion at
                // OnTweenTokensSize lets StartAnimations play the whole chain from the first step.
                tokensCollectedTween.FastForwardOut(false);
                tokensCollectedTween.onComplete = OnTweenTokensSize;
            }
            else
            {
                // Without animation, each element jumps to its final shown position and Init sets
                // no completion callbacks.
                tokensCollectedTween.FastForwardIn(false);
                characterTokensAnimation.FastForwardIn(false);
            }

            ShowChoices(willAnimate);
            ShowTokens(willAnimate);
        }

        /// <summary>
        /// Advances the choice phase of the chain. It is called from TweenTokens and from each
        /// choice tween's completion. A pending currency animation runs first and calls back here;
        /// the flag is cleared before it starts, so that callback moves on to the choices. Choices
        /// whose parent is hidden are skipped by recursing. Example: after the tokens the index is
        /// -1, choice 0 is hidden and choice 1 is shown; the index becomes 0, the call recurses,
        /// the index becomes 1, and choice 1's tween starts.
        /// </summary>
        private void OnPlayNextAnimation()
        {
            if (animateContextual)
            {
                animateContextual = false;

                contextualCurrencyAnimation.StartIn();
                contextualCurrencyAnimation.onComplete = OnPlayNextAnimation;
            }
            else
            {
                nextAnimationIndex++;

                if (nextAnimationIndex < choiceTexts.Length )
                {
                    if (choiceTexts[nextAnimationIndex].transform.parent.gameObject.activeSelf)
                    {
                        TweenPosition tween = choiceTexts[nextAnimationIndex].transform.parent.gameObject.GetComponent<TweenPosition>();
                        if (tween != null)
                        {
                            tween.StartIn();
                        }
                    }
                    else
                    {
                        // skip it
                        OnPlayNextAnimation();
                    }
                }
                else
                {
                    // all animations are finished
                    nextAnimationIndex = 0;
                }
            }
        }

        /// <summary>
        /// Second step of the chain. Once the label has slid in, its TweenScale plays, and only
        /// when that finishes does the token row slide in and hand over to TweenTokens.
        /// </summary>
        private void OnTweenTokensSize()
        {
            TweenScale tween = tokensCollectedText.GetComponent<TweenScale>();
            tween.onComplete = () =>
            {
                characterTokensAnimation.onComplete = TweenTokens;
                characterTokensAnimation.StartIn();
            };

            tween.StartIn();
        }

        /// <summary>
        /// Plays one token slot at a time, from nextAnimationIndex 0, with each slot calling back
        /// here when its pips finish. Example with 3 slots: slots 0, 1 and 2 play in turn, then
        /// index 3 ends this phase and the choice phase begins.
        /// </summary>
        private void TweenTokens()
        {
            // character tokens
            if (nextAnimationIndex < characterTokenSlots.Length)
            {
                UICharacterTokensSlot slot = characterTokenSlots[nextAnimationIndex];
                nextAnimationIndex++;
                // play events until all are played
                slot.onComplete = TweenTokens;
                slot.StartAnimation();
            }
            else
            {
                nextAnimationIndex = -1;

                OnPlayNextAnimation();
            }
        }

        /// <summary>
        /// Images for other URLs, and images that arrive while the panel is inactive, are ignored.
        /// In those cases the handler stays subscribed until a later matching load or OnDestroy.
        /// </summary>
        private void OnChapterImageLoaded(Sprite texture, string url)
        {
            if (loadedChaperImgUrl == url)
            {
                // check that the object is active
                if (gameObject.activeInHierarchy == true)
                {
                    chapterLoadingImage.gameObject.SetActive(false);
                    chapterImage.sprite = texture;
                    imageLoader.onImageLoaded -= OnChapterImageLoaded;
                }
            }
        }

        /// <summary>
        /// Show the choices taken on that chapter
        /// </summary>
        protected void ShowChoices(bool willAnimate)
        {
            // Each label maps to the important choice at the same index. Labels beyond the
            // chapter's important choices, or whose choice variable is 0 or less, get an empty
            // key.
            for (int i = 0; i < choiceTexts.Length; i++) {
                string locKey = string.Empty;
                if (chapter.importantChoices != null && i < chapter.importantChoices.Length)
                {
                    string suffix = "A";
                    string id = chapter.importantChoices[i].choiceId;

                    int value = chapterData.GetVariableInt(id);
                    if (value > 0)
                    {
                        // Stored choice values are 1-based: 1 gives A through 5 for E, and any
                        // larger value keeps the default A. Example: bookId b1, choiceId c2 and
                        // value 2 give the key b1_c2_B.
                        switch (value - 1)
                        {
                            case 0:
                                suffix = "A";
                                break;
                            case 1:
                                suffix = "B";
                                break;
                            case 2:
                                suffix = "C";
                                break;
                            case 3:
                                suffix = "D";
                                break;
                            case 4:
                                suffix = "E";
                                break;
                        }

                        locKey = bookData.bookId + "_" + chapter.importantChoices[i].choiceId + "_" + suffix;
                    }
                }

                // The key is passed as both arguments; whether the looked-up text is empty decides
                // the visibility on the next line.
                choiceTexts[i].text = Zallezo.GetString(locKey, locKey);

                // set active or disable both the label and the dot
                choiceTexts[i].transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(choiceTexts[i].text));

                TweenPosition tween = choiceTexts[i].transform.parent.gameObject.GetComponent<TweenPosition>();
                if (tween != null)
                {
                    // When animating, each choice tween is reset and chained to
                    // OnPlayNextAnimation, which starts the next choice.
                    if (willAnimate)
                    {
                        tween.onComplete = OnPlayNextAnimation;
                        tween.Reset();
                    }
                    else
                    {
                        tween.FastForwardIn(false);
                    }
                }
            }
        }

        /// <summary>
        /// Show the character tokens in the chapter and the character tokens that build up the chapter and book status
        /// </summary>
        protected void ShowTokens(bool willAnimate)
        {
            // Keyed by item name: x counts the chapter tokens collected in the book, y counts the
            // chapter's tokens, and z counts those collected in this chapter session.
            Dictionary<string, Vector3> tokenState = new Dictionary<string, Vector3>();

            // total
            int collectedBookTokens = 0;
            int totalBookTokens = 0;

            if (chapter.chapterTokens != null)
            {
                foreach (var tokenid in chapter.chapterTokens)
                {
                    if (!string.IsNullOrEmpty(tokenid))
                    {
                        // get the chapter itemString
                        string itemString = tokenid.Substring(0, tokenid.LastIndexOf('_'));
                        Vector3 elemStatus = tokenState.GetElement(itemString);

                        elemStatus.y++;
                        totalBookTokens++;

                        if (bookData.collectedTokens.Contains(tokenid))
                        {
                            elemStatus.x++;
                            collectedBookTokens++;
                        }
                        if (chapterData.sessionTokens.Contains(tokenid))
                        {
                            elemStatus.z++;
                        }

                        // Vector3 is a struct, so the modified copy has to be written back.
                        tokenState.SetElement(itemString, elemStatus);
                    }
                }
            }

            // this is the total in the chapters
            for (int i = 0; i < characterTokenSlots.Length; i++)
            {
                // are there enough tokens?
                if (i < book.tokensConfig.Count)
                {
                    // get the book token config
                    var tokenConfig = book.tokensConfig[i];

                    // Slot i shows the book's token config at index i, with counts looked up by
                    // its tokenItemName; slots without a config are logged and hidden.
                    characterTokenSlots[i].gameObject.SetActive(true);
                    // The character is shown as unknown only when the book has not marked it met
                    // and the inventory holds none of its tokens.
                    characterTokenSlots[i].Init(assetProvider.GetObject<GameObject>(tokenConfig.characterIconId),
                        tokenConfig.characterName,
                        (int)tokenState.GetElement(tokenConfig.tokenItemName).x,
                        (int)tokenState.GetElement(tokenConfig.tokenItemName).y,
                        (int)tokenState.GetElement(tokenConfig.tokenItemName).z,
                        false,
                        (bookData.IsCharacterMet(tokenConfig.tokenItemName) == false && playerInventoy.GetTokenCount(tokenConfig.tokenItemName) == 0),
                        willAnimate,
                        false);
                }
                else
                {
                    Debug.LogError("Not enough tokens defined for book " + book.bookId + " (" + i + ")");
                    characterTokenSlots[i].gameObject.SetActive(false);
                }
            }

            // we translate the tokensCollectedText for each case
            if (totalBookTokens > 0)
            {
                // Compares book-collected chapter tokens with the chapter total, so tokens
                // collected in an earlier session also count toward all collected.
                if (collectedBookTokens >= totalBookTokens)
                {
                    tokensCollectedText.text = Zallezo.GetString(LocalizationKeys.CHAPTEROVERVIEW_ALL_TOKENS_COLLECTED.ToString(), LocalizationKeys.CHAPTEROVERVIEW_ALL_TOKENS_COLLECTED.ToString());
                }
                else
                {
                    tokensCollectedText.text = Zallezo.GetString(LocalizationKeys.CHAPTEROVERVIEW_TOKENS_COLLECTED.ToString(),
                        LocalizationKeys.CHAPTEROVERVIEW_TOKENS_COLLECTED.ToString(), collectedBookTokens, totalBookTokens);
                }
            }
            else
            {
                // Reached when the chapter has no token list or only empty token ids.
                tokensCollectedText.text = Zallezo.GetString(LocalizationKeys.CHAPTEROVERVIEW_NO_TOKENS_TO_COLLECT.ToString(), LocalizationKeys.CHAPTEROVERVIEW_NO_TOKENS_TO_COLLECT.ToString());
            }
        }

        /// <summary>
        /// Inserts the first configured asset bundle variant as a folder before the file name.
        /// Example: a/b/banner.png with variant hd gives a/b/hd/banner.png, and a URL without a
        /// slash gives hd/banner.png. The variants list must not be empty.
        /// </summary>
        private string ProcessChapterImageVariant(string url)
        {
            var chaperImgUrlComponents = url;

            var variants = assetBundleManager.config.variants;

            // We take the first variant in the array, as the variants list should be sorted based on the profilling
            string variantSelected = variants[0];

            // add VARIANT into URL
            // This is the correct way to add a variant in the correct possition in the URL
            var parts = chaperImgUrlComponents.Split('/');
            var file = parts[parts.Length - 1];
            var concatenatedUrl = string.Empty;
            for (var i = 0; i < parts.Length - 1; i++)
            {
                concatenatedUrl += parts[i] + "/";
            }
            concatenatedUrl += variantSelected + "/" + file;

            return concatenatedUrl;
        }

        /// <summary>
        /// Starts the chain that Init prepared when willAnimate was set; otherwise Init sets no
        /// completion on this tween.
        /// </summary>
        public void StartAnimations()
        {
            tokensCollectedTween.StartIn();
        }

        /// <summary>
        /// Removes the handler that OnChapterImageLoaded leaves in place when the panel was
        /// inactive or the image never arrived.
        /// </summary>
        protected void OnDestroy()
        {
            imageLoader.onImageLoaded -= OnChapterImageLoaded;
        }

    }
}
