/*
 * Presents a paged list of customization items one at a time, each as a single regular or premium
 * option. AddCustomizations builds one pagination dot per item and shows the first. Arrows and
 * dots call ShowItem, which rewires the option's callbacks, updates text, arrows and price header,
 * and raises onOptionPreview. Pressing an option sets pressLock, which blocks further presses and
 * arrow paging until another item is shown. A click raises onOptionSelected, and an unaffordable
 * premium press raises onUnaffordableOptionSelected instead. RegisterProviders must be called
 * before a premium item is shown.
 */
using System;
using System.Collections.Generic;
using GarraVel;
using GarraVel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public class UICustomizationBox : UIDialogBoxBase
    {
        public Action onTextAnimationComplete { get; set; }
        public Action<GameConfigCustomizationItem> onOptionSelected;
        public Action<GameConfigCustomizationItem> onUnaffordableOptionSelected;
        public Action<GameConfigCustomizationItem> onOptionPreview;

        public UIOptionDialogBoxOption regularOption;
        public UIOptionDialogBoxOptionPremium premiumOption;
        public UICustomizationPaginationDot paginationPrefab;
        public RectTransform paginationGroup;
        public TextTypewriteEffect boxText;
        public ContentSizeController bgSizeController;
        public GameObject arrowLeft;
        public GameObject arrowRight;
        public GameObject priceHeader;
        public Text currencyText;
        public Text categoryName;

        public TweenBase showAnimation;

        /// <summary>
        /// Passed to the premium option's Init along with the price.
        /// </summary>
        public float premiumButtonPressTime;

        /// <summary>
        /// Index into both customizationItems and paginationDots, which are built to the same
        /// length.
        /// </summary>
        protected int currentItemIndex;
        protected GameConfigCustomizationItem currentItem;
        protected UIOptionDialogBoxOption currentOption;
        protected IPriceChecker priceChecker;
        protected PremiumChoicesProvider premiumChoiceProvider;
        protected List<GameConfigCustomizationItem> customizationItems;
        protected List<UICustomizationPaginationDot> paginationDots = new List<UICustomizationPaginationDot>();
        protected UICustomizationPaginationDot currentPagination;
        /// <summary>
        /// Set once an option's press animation starts; cleared by ShowItem.
        /// </summary>
        protected bool pressLock;

        public override void Init(float textCharsPerSecond)
        {
            base.Init(textCharsPerSecond);

            if (boxText != null)
            {
                boxText.charsPerSecond = textCharsPerSecond;
                boxText.onComplete += OnTextComplete;
            }
        }

        public override void SetCharactersPerSecond(float charactersPerSecond)
        {
            base.SetCharactersPerSecond(charactersPerSecond);
            boxText.charsPerSecond = textCharsPerSecond;
        }

        private void OnTextComplete()
        {
            DataUtils.SafeCall(onTextAnimationComplete);
        }

        public void RegisterProviders(IPriceChecker priceChecker, PremiumChoicesProvider premiumChoiceProvider)
        {
            this.priceChecker = priceChecker;
            this.premiumChoiceProvider = premiumChoiceProvider;
        }

        public override void SetSpeakerName(string locKey)
        {
        }

        public void SetCatrgoryName(string name)
        {
            categoryName.text = name;
        }

        public override void SetText(string text)
        {
            if (boxText != null)
            {
                boxText.SetText(text, false);
                // The label's size fitter is refreshed right away so the background controller
                // below measures the new text height.
                var contentSizeFitter = boxText.label.GetComponent<ContentSizeFitter>();
                contentSizeFitter.SetLayoutVertical();
            }

            if (bgSizeController != null)
            {
                bgSizeController.ForceUpdate();
            }
        }

        public void AddCustomizations(List<GameConfigCustomizationItem> items)
        {
            customizationItems = items;
            // Reset to 0 because ShowItem first deselects the dot at the old index. An empty list
            // leaves no dot at 0, so items must hold at least one entry.
            currentItemIndex = 0;
            ClearPaginations();
            for (var i = 0; i < items.Count; i++)
            {
                // The loop variable is copied so each dot's handler captures its own index rather
                // than the final value of i.
                var index = i;
                var pagination = Instantiate(paginationPrefab, paginationGroup);
                pagination.SetSelected(false);
                pagination.onClicked += (dot) => { ShowItem(index); };
                paginationDots.Add(pagination);
            }

            ShowItem(currentItemIndex);
        }

        public void OnArrowLeftClicked()
        {
            if (pressLock)
            {
                return;
            }

            if (currentItemIndex > 0)
            {
                ShowItem(currentItemIndex - 1);
            }
        }

        public void OnArrowRightClicked()
        {
            if (pressLock)
            {
                return;
            }

            // With 3 items the right arrow works from index 0 and 1 and does nothing at 2. The
            // left arrow likewise stops at 0, so paging never wraps.
            if (currentItemIndex < customizationItems.Count - 1)
            {
                ShowItem(currentItemIndex + 1);
            }
        }

        protected void ShowItem(int index)
        {
            // Clearing first hides both options and drops the previous option's callbacks, so the
            // handlers added below do not stack across items.
            ClearOptions();
            paginationDots[currentItemIndex].SetSelected(false);
            currentItemIndex = index;
            currentItem = customizationItems[index];
            paginationDots[currentItemIndex].SetSelected(true);
            pressLock = false;
            // The item name serves as both localization key and fallback; the body text key
            // appends _CUSTOMIZATION_TEXT to it.
            SetCatrgoryName(BranoVex.Unity.Zallezo.GetString(currentItem.name, currentItem.name));
            SetText(BranoVex.Unity.Zallezo.GetString(currentItem.name + "_CUSTOMIZATION_TEXT",
                currentItem.name + "_CUSTOMIZATION_TEXT"));
            if (boxText)
            {
                boxText.StartAnimate();
            }

            if (string.IsNullOrEmpty(currentItem.premiumItemName))
            {
                currentOption = regularOption;
                currentOption.gameObject.SetActive(true);
                currentOption.Init(currentItem.name);
                currentOption.choiceAction = currentItem.name;
                // Handlers read currentItem when invoked, so they act on the item shown at that
                // time.
                currentOption.onClick += (target) => { OptionSelected(currentItem); };
                currentOption.onPressed += (target) =>
                {
                    // The first press locks the box; later presses are ignored until ShowItem
                    // unlocks it.
                    if (pressLock == true)
                    {
                        return;
                    }

                    pressLock = true;
                    target.StartPressAnimation();
                };
                var regularOptionTransform = (RectTransform) currentOption.transform;
                var position = ((RectTransform) currentOption.transform).anchoredPosition;
                // The option is snapped to y 0 while keeping its x position.
                regularOptionTransform.anchoredPosition = new Vector2(position.x, 0);
                priceHeader.gameObject.SetActive(false);
            }
            else
            {
                var premiumOption = this.premiumOption;
                currentOption = premiumOption;
                currentOption.gameObject.SetActive(true);
                currentOption.choiceAction = currentItem.name;
                premiumOption.Init(currentItem.name,
                    premiumChoiceProvider.GetPremiumChoicePrice(currentItem.premiumItemName), premiumButtonPressTime);
                premiumOption.onClick = (target) => { OptionSelected(currentItem); };
                premiumOption.onPressed = (target) =>
                {
                    if (pressLock == true)
                    {
                        return;
                    }

                    // Affordability is checked at press time against the current price, so
                    // currency changes after the item was shown are taken into account.
                    if (priceChecker.CanAfford(
                        premiumChoiceProvider.GetPremiumChoicePrice(currentItem.premiumItemName)))
                    {
                        target.StartPressAnimation();
                        pressLock = true;
                    }
                    else
                    {
                        // An unaffordable press does not lock, so the player can press again
                        // later.
                        onUnaffordableOptionSelected?.Invoke(currentItem);
                    }
                };
                var regularOptionTransform = (RectTransform) premiumOption.transform;
                var position = ((RectTransform) premiumOption.transform).anchoredPosition;
                regularOptionTransform.anchoredPosition = new Vector2(position.x, 0);

                priceHeader.gameObject.SetActive(true);
                currencyText.text = priceChecker.GetTotalCurrency().ToString();
            }


            var optionTransform = (RectTransform) currentOption.transform;
            // Setting the right anchor to 1 lets the option reach the box's right edge.
            optionTransform.anchorMax = new Vector2(1, optionTransform.anchorMax.y);

            arrowLeft.SetActive(index > 0);
            arrowRight.SetActive(index < customizationItems.Count - 1);
            // Preview fires on every page change, including the first item shown by
            // AddCustomizations.
            onOptionPreview?.Invoke(currentItem);
        }

        protected void OptionSelected(GameConfigCustomizationItem option)
        {
            onOptionSelected?.Invoke(option);
        }

        public void UpdateCurrency()
        {
            // Only updates once RegisterProviders has supplied a price checker.
            if (priceChecker != null)
            {
                currencyText.text = priceChecker.GetTotalCurrency().ToString();
            }
        }

        public override void Show(bool useLongAnimation)
        {
            gameObject.SetActive(true);

            if (useLongAnimation)
            {
                showAnimation.Reset();
                showAnimation.StartIn();
                showAnimation.onComplete = () => { onShowComplete?.Invoke(this); };
            }
            else
            {
                // Without the long animation the box is reported as shown immediately.
                onShowComplete?.Invoke(this);
            }
        }

        public override void Hide()
        {
            base.Hide();
            // Clean destroys the dots and unhooks the option callbacks, so AddCustomizations must
            // run again before the box is reused.
            Clean();

            gameObject.SetActive(false);
        }

        protected void ClearOptions()
        {
            regularOption.gameObject.SetActive(false);
            premiumOption.gameObject.SetActive(false);
            if (currentOption != null)
            {
                // Assigning null removes every handler, including those added with += for the
                // regular option.
                currentOption.onClick = null;
                currentOption.onPressed = null;
            }

            currentOption = null;
        }

        protected void ClearPaginations()
        {
            foreach (var dot in paginationDots)
            {
                Destroy(dot.gameObject);
            }

            paginationDots.Clear();
            currentPagination = null;
        }

        public void Clean()
        {
            ClearOptions();
            ClearPaginations();
        }

        public override bool IsAnimating()
        {
            // Reports only the typewriter, not the show tween.
            return boxText.isAnimating;
        }

        public override void SkipAnimations()
        {
            boxText.ForceFinish();
        }

        public override void ShowHeader(bool value)
        {
        }
    }
}
