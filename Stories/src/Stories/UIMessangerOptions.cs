/*
 * Builds a vertical list of dialog choices from BoxDialogOption data, animates the box open, and
 * reports the chosen option once the box has closed. AddOptions replaces any earlier buttons and
 * lays out regular options first, then premium ones, each one elementHeight lower than the last.
 * The press handlers share pressLock, so only one option per list starts its press animation.
 * Premium options ask the registered IPriceChecker whether they are affordable: affordable ones
 * animate, others raise onUnaffordableOptionSelected. OptionSelected destroys the buttons, plays
 * the open tweens in reverse and raises onOptionSelected from the size tween's completion, so
 * RegisterPriceChecker must come before any list that has premium options.
 */
using GarraVel;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public class UIMessangerOptions : MonoBehaviour
    {
        public Action onShown;
        public Action<BoxDialogOption> onOptionSelected;
        public Action<BoxDialogOption> onUnaffordableOptionSelected;
        public Action onPremiumAnimationStarted;

        public UIOptionDialogBoxOption regularOptionPrefab;
        public UIOptionDialogBoxOptionPremium premiumOptionPrefab;

        public RectTransform bookmarkContainer;
        public RectTransform optionsGroup;
        public TweenRectTransformSize tweenSize;
        public TweenPosition tweenPosition;

        public GameObject currencyContainer;
        public Text currencyText;

        /// <summary>
        /// Vertical step between rows; it also sets the box's final height and the group's slide
        /// distance in AddOptions.
        /// </summary>
        public float elementHeight;
        public float totalMargin = 50f;
        public float tweenExtraMargin = 16f;
        public float premiumButtonPressTime;

        protected List<UIOptionDialogBoxOption> currentOptions = new List<UIOptionDialogBoxOption>();

        /// <summary>
        /// Set by the first accepted press and reset only by AddOptions, so any later press on the
        /// same list is ignored.
        /// </summary>
        protected bool pressLock;

        protected IPriceChecker priceChecker;

        public virtual void Awake()
        {
            currencyContainer.gameObject.SetActive(false);
        }

        public void RegisterPriceChecker(IPriceChecker priceChecker)
        {
            this.priceChecker = priceChecker;
        }

        public void AddOptions(List<BoxDialogOption> options, RectTransform anchorRef)
        {
            // Clearing first makes a second AddOptions call replace the list instead of appending
            // to it.
            ClearOptions();

            var offset = 0f;
            var premiumFound = false;

            pressLock = false;

            // Two passes over the same list keep every regular option above every premium one,
            // whatever order the input has.
            foreach (var option in options)
            {
                if (!option.isPremium)
                {
                    var optionBox = Instantiate(regularOptionPrefab, optionsGroup.transform);
                    
                    var optionData = option;

                    optionBox.Init(option.text);
                    // All regular options share the caller's anchorRef as their token anchor.
                    optionData.tokenAnchor = anchorRef;
                    optionBox.choiceAction = optionData.choiceAction;
                    
                    // Clicks do not check pressLock; OptionSelected gates them on the size tween
                    // being stopped instead.
                    optionBox.onClick += target => { OptionSelected(optionData); };
                    optionBox.onPressed += target =>
                    {
                        if (pressLock) return;

                        // The pressed option stays bright while all the other options are dimmed.
                        DimChoices(optionBox);

                        pressLock = true;
                        target.StartPressAnimation();
                    };
                
                    var optionBoxTransform = optionBox.transform as RectTransform;

                    // offset starts at 0 and falls by elementHeight per row; for example, with a
                    // height of 80, three rows sit at y 0, -80 and -160.
                    optionBoxTransform.anchoredPosition = new Vector2(optionBoxTransform.anchoredPosition.x, offset);

                    currentOptions.Add(optionBox);

                    offset -= elementHeight;
                }
            }

            foreach (var option in options)
            {
                if (option.isPremium)
                {
                    var optionBox = Instantiate(premiumOptionPrefab, optionsGroup.transform);
                    
                    var optionData = option;

                    optionBox.Init(option.text, option.cost, premiumButtonPressTime);

                    // Each premium option gets its own anchor, a copy of its tokenAnchorContainer;
                    // reassigning anchorRef here does not affect the regular options, which were
                    // already set up.
                    anchorRef = Instantiate(optionBox.tokenAnchorContainer);

                    optionData.tokenAnchor = anchorRef;
                    optionBox.choiceAction = optionData.choiceAction;
                    
                    optionBox.onClick += target => { OptionSelected(optionData); };
                    optionBox.onPressed += target =>
                    {
                        if (pressLock) return;

                        // Affordability is checked on press, so an unaffordable press neither dims
                        // the other options nor takes pressLock.
                        if (priceChecker.CanAfford(optionData.cost))
                        {
                            DimChoices(optionBox);

                            pressLock = true;

                            target.StartPressAnimation();

                            GarraVel.DataUtils.SafeCall(onPremiumAnimationStarted);
                        }
                        else onUnaffordableOptionSelected?.Invoke(optionData);
                    };
                
                    var optionBoxTransform = optionBox.transform as RectTransform;

                    optionBoxTransform.anchoredPosition = new Vector2(optionBoxTransform.anchoredPosition.x, offset);

                    currentOptions.Add(optionBox);

                    offset -= elementHeight;
                    premiumFound = true;
                }
            }

            foreach (var o in currentOptions)
            {
                var rt = o.transform as RectTransform;
                // Setting anchorMax.x to 1 anchors each row's right edge to the right edge of
                // optionsGroup.
                rt.anchorMax = new Vector2(1f, rt.anchorMax.y);
            }

            // For three options with an elementHeight of 80, closedOffset is 160, so the group
            // slides from y -80 up to 160 + 50 = 210.
            var closedOffset = (currentOptions.Count - 1) * elementHeight;

            if (premiumFound)
            {
                // The currency total is shown only when the list has at least one premium option.
                currencyContainer.SetActive(true);
                currencyText.text = priceChecker.GetTotalCurrency().ToString();
            }
            
            // Final box height is rows times elementHeight plus both margins; for example, 3 × 80
            // + 50 + 16 = 306.
            tweenSize.endBottom = currentOptions.Count * elementHeight + totalMargin + tweenExtraMargin;
            // OptionSelected later replaces this handler, so onShown fires only when the box
            // opens.
            tweenSize.onComplete = () => { onShown?.Invoke(); };
            tweenSize.StartIn();

            tweenPosition.endPosition = new Vector2(optionsGroup.anchoredPosition.x, closedOffset + totalMargin);
            tweenPosition.startPosition = new Vector2(optionsGroup.anchoredPosition.x, -elementHeight);
            tweenPosition.StartIn();
        }

        protected void DimChoices(UIOptionDialogBoxOption excludedOption)
        {
            foreach (var option in currentOptions)
            {
                if (option != excludedOption)
                    option.SetDim(true);
            }
        }

        public void SetBookmark(bool isPlaced, bool animate)
        {
            // Placing the bookmark drives the TweenPosition on currencyContainer: placed plays it
            // in, animated or jumped to the end, and not placed resets it.
            var tween = currencyContainer.GetComponent<TweenPosition>();

            if (isPlaced)
            {
                if (animate)
                    tween.StartIn();
                else
                    tween.FastForwardIn(false);
            }
            else
                tween.Reset();
        }

        /// <summary>
        /// Clicks are ignored unless the open tween is STOPPED (fully open). onOptionSelected fires
        /// only after the box has finished closing.
        /// </summary>
        protected void OptionSelected(BoxDialogOption option)
        {
            // STOPPED here means the open tween has finished, so clicks made while the box is
            // still opening or closing are dropped.
            if (tweenSize.currentState != TweenBase.TweenState.STOPPED)
                return;

            currencyContainer.gameObject.SetActive(false);

            // Buttons are destroyed before the close animation starts, so no further presses can
            // reach them.
            ClearOptions();

            tweenSize.onComplete = () => { onOptionSelected?.Invoke(option); };

            tweenSize.StartOut();

            tweenPosition.StartOut();
        }
        
        protected void ClearOptions()
        {
            foreach (var opt in currentOptions)
            {
                opt.Clean();
                Destroy(opt.gameObject);
            }

            currentOptions.Clear();
        }
        
    }
    
}
