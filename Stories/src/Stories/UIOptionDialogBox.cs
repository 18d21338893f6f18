/*
 * Shows one dialog step with a typewriter text, a speaker name and a stack of choice buttons, and
 * reports the chosen BoxDialogOption through onOptionSelected. AddOptions builds the buttons from
 * three prefabs and wires their press and click callbacks, and a shared pressLock lets only one
 * press through until the next AddOptions. RegisterPriceChecker, SetContextualData and SetTimeMode
 * set state that AddOptions reads, so they come before it. Show starts the text animation, while
 * IsAnimating and SkipAnimations look at the show tween, the exit animation and the typewriter.
 * Hide destroys the buttons and puts any framed character back where it was.
 */
using GarraVel;
using GarraVel.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public class UIOptionDialogBox : UIDialogBoxBase, IUIFrameBox, IExitAnimationBox
    {
        /// <summary>
        /// Raised with the option's data when a button's click handler runs; for regular and
        /// premium buttons that click comes after the press animation.
        /// </summary>
        public Action<BoxDialogOption> onOptionSelected;
        /// <summary>
        /// Raised instead of the press animation when a premium option with a nonzero cost fails
        /// priceChecker.CanAfford; pressLock stays open, so another option can still be chosen.
        /// </summary>
        public Action<BoxDialogOption> onUnaffordableOptionSelected;
        public Action onExitAnimationComplete { get; set; }
        public Action onTextAnimationComplete { get; set; }
        public UIOptionDialogBoxOption regularOptionPrefab;
        public UIOptionDialogBoxOptionPremium premiumOptionPrefab;
        public UIOptionDialogBoxOptionContextualCurrency contextualCurrencyPrefab;
        public GameObject tokenFloater;
        public RectTransform container;
        public RectTransform optionsGroup;
        /// <summary>
        /// Vertical step between stacked option buttons, and the unit AddOptions uses to shift
        /// container.
        /// </summary>
        public float elementHeight;
        public RectTransform boxContent;
        public RectTransform bookmarkContainer;
        public Text speakerName;
        public TextTypewriteEffect boxText;
        public ContentSizeController bgSizeController;
        public GameObject timeIcon;
        public Image timeIconFill;
        public Text timeText;
        public GameObject currencyIcon;
        public Image currencyDiamond;
        public Text currencyText;
        /// <summary>
        /// Currency icon x used while the time icon is hidden; currencyAndTimePosition is used
        /// while the time icon is active.
        /// </summary>
        public float currencyPosition;
        public float currencyAndTimePosition;
        public TweenBase showAnimation;
        /// <summary>
        /// Raised at press time by regular and premium buttons, before their click raises
        /// onOptionSelected.
        /// </summary>
        public Action onOptionClicked;
        /// <summary>
        /// Seconds a premium button with a cost counts in its Update between press and click.
        /// </summary>
        public float premiumButtonPressTime;
        public Transform frameCharacterContainer;
        public RectTransform framedCharacterView;
        public GameObject header;
        public RectTransform transitionAnimationContainer;
        public Image bg;
        public Sprite diamondIcon;
        public UICharacter currentFramedCharacter { get; protected set; }

        /// <summary>
        /// Anchored position of framedCharacterView taken in Init; SetFramedCharacter adds offsets
        /// to this origin rather than to the current position, so repeated calls do not accumulate.
        /// </summary>
        protected Vector2  framedContainerInitPosition;

        protected UIOptionDialogBoxOption option;
        protected List<UIOptionDialogBoxOption> currentOptions = new List<UIOptionDialogBoxOption>();
        protected IPriceChecker priceChecker;
        /// <summary>
        /// Set by the first accepted press and checked by the press handlers and the contextual
        /// click handler, so later taps on any option are ignored; only AddOptions clears it.
        /// </summary>
        protected bool pressLock = false;
        /// <summary>
        /// bg color saved by SetExitAnimation; PlayExitAnimation forces its alpha to 1 and
        /// CleanExitAnimation restores this value.
        /// </summary>
        protected Color originalBgColor;

        protected IBoxAnimation hideAnimation;
        /// <summary>
        /// Balance, icon and switch set by SetContextualData; Init turns the switch off, so
        /// contextual buttons appear only when SetContextualData runs after Init and before
        /// AddOptions.
        /// </summary>
        protected int contextualCurrencyAmount;
        protected Sprite contextualCurrencyIcon;
        protected bool isContextualEnabled;

        /// <summary>
        /// Snapshot of a framed character's parent, position, scale and active state, which Hide
        /// uses to put the character back.
        /// </summary>
        protected struct FramedData
        {
            public Transform prevParent;
            public Vector2 prevPosition;
            public Vector3 prevScale;
            public bool prevIsActive;

            public FramedData(Transform prevParent, Vector2 prevPosition, Vector3 prevScale, bool prevIsActive)
            {
                this.prevParent = prevParent;
                this.prevScale = prevScale;
                this.prevIsActive = prevIsActive;
                this.prevPosition = prevPosition;
            }
        }

        protected FramedData prevFramedData;

        public override void Init(float textCharsPerSecond)
        {
            base.Init(textCharsPerSecond);

            if (framedCharacterView != null)
            {
                framedContainerInitPosition = framedCharacterView.anchoredPosition;
            }

            if (boxText != null)
            {
                this.boxText.charsPerSecond = textCharsPerSecond;
                // Forwards the typewriter's completion to onTextAnimationComplete through
                // OnTextComplete.
                this.boxText.onComplete += OnTextComplete;
            }

            isContextualEnabled = false;
        }

        public override void SetBookmark(bool isPlaced, bool animate)
        {
            // The currency icon must carry a TweenPosition because its tween is used without a
            // null check; the time icon's tween is optional.
            TweenPosition tweenCurrencyPos = currencyIcon.GetComponent<TweenPosition>();
            TweenPosition tweenTimePos = timeIcon.GetComponent<TweenPosition>();

            base.SetBookmark(isPlaced, animate);
            // Placing the bookmark slides the icons in, or jumps them to their end state when
            // animate is false; removing it resets the tweens.
            if (isPlaced)
            {
                if (animate)
                {
                    tweenCurrencyPos.StartIn();
                    if (tweenTimePos != null)
                    {
                        tweenTimePos.StartIn();
                    }
                }
                else
                {
                    tweenCurrencyPos.FastForwardIn(false);
                    if (tweenTimePos != null)
                    {
                        tweenTimePos.FastForwardIn(false);
                    }
                }
            }
            else
            {
                tweenCurrencyPos.Reset();
                if (tweenTimePos != null)
                {
                    tweenTimePos.Reset();
                }
            }
        }

        public override void SetCharactersPerSecond(float charactersPerSecond)
        {
            base.SetCharactersPerSecond(charactersPerSecond);
            // Reads textCharsPerSecond after the base call, so the typewriter gets whatever value
            // the base class now keeps.
            boxText.charsPerSecond = this.textCharsPerSecond;
        }

        void OnTextComplete()
        {
            DataUtils.SafeCall(onTextAnimationComplete);
        }

        public void RegisterPriceChecker(IPriceChecker priceChecker)
        {
            this.priceChecker = priceChecker;
        }

        public override void SetSpeakerName(string locKey)
        {
            // The argument is written to the label as is, with no lookup.
            if (speakerName != null)
            {
                speakerName.text = locKey;
            }
        }

        public override void SetText(string text)
        {
            if (boxText != null)
            {
                boxText.SetText(text, false);
                // Makes the fitter resize the label now instead of at the next layout pass, so the
                // ForceUpdate below sizes the background from the new text height.
                boxText.label.GetComponent<ContentSizeFitter>().SetLayoutVertical();

            }
            if (bgSizeController != null)
            {
                bgSizeController.ForceUpdate();
            }
        }

        /// <summary>
        /// Replaces all current buttons. Non-premium options are laid out first in list order, then
        /// premium ones, each elementHeight below the last; with elementHeight 100 and options
        /// [regular, premium, regular] the y positions are 0 and -100 for the regulars and -200 for
        /// the premium.
        /// </summary>
        public void AddOptions(List<BoxDialogOption> options)
        {
            ClearOptions();
            float yPosition = 0;
            var hasPremiumOption = false;
            var hasContextualOption = false;
            pressLock = false;
            foreach (var option in options)
            {
                if (!option.isPremium)
                {
                    // A non-premium option becomes a regular button when it has no contextual cost
                    // or contextual mode is off; the branch below builds a contextual button when
                    // it has a positive cost and the mode is on.
                    if (option.contextualCurrency == 0 || isContextualEnabled == false)
                    {
                        var optionBox = Instantiate(regularOptionPrefab, optionsGroup.transform);
                        var optionData = option;
                        optionBox.Init(option.localizedText);
                        optionData.tokenAnchor = optionBox.tokenAnchorContainer;
                        optionBox.choiceAction = optionData.choiceAction;
                        // The click only reports the selection; the lock, dimming and press
                        // animation happen on press, and StartPressAnimation leads to this click.
                        optionBox.onClick += target => { OptionSelected(optionData); };

                        optionBox.onPressed += target =>
                        {
                            if (pressLock)
                            {
                                return;
                            }
                            // Dims the box and every other option, leaving the pressed one at full
                            // color while it animates.
                            DimBoxAndChoices(optionBox);
                            DataUtils.SafeCall(onOptionClicked);
                            pressLock = true;
                            target.StartPressAnimation();
                        };


                        (optionBox.transform as RectTransform).anchoredPosition = new Vector2((optionBox.transform as RectTransform).anchoredPosition.x, yPosition);
                        currentOptions.Add(optionBox);
                        yPosition -= elementHeight;
                    }
                }
                // The last Init argument marks the button locked when its cost exceeds the
                // balance, e.g. cost 8 against balance 5, and a locked button's OnClick never
                // reaches the handler below.
                if (!option.isPremium && option.contextualCurrency > 0 && isContextualEnabled)
                {
                    var optionBox = Instantiate(contextualCurrencyPrefab, optionsGroup.transform);
                    var optionData = option;
                    optionBox.Init(option.localizedText, option.contextualCurrency, this.contextualCurrencyIcon, option.contextualCurrency > this.contextualCurrencyAmount);
                    optionData.tokenAnchor = optionBox.tokenAnchorContainer;
                    optionBox.choiceAction = optionData.choiceAction;
                    // Subscribes to the contextual button's own onClick field, which hides the
                    // base one; its OnClick override raises it, and lock, dimming and selection
                    // all happen here at click time, with no press step.
                    optionBox.onClick += target =>
                    {
                        if (pressLock)
                        {
                            return;
                        }
                        DimBoxAndChoices(optionBox);
                        pressLock = true;
                        OptionSelected(optionData);
                    };
                    (optionBox.transform as RectTransform).anchoredPosition = new Vector2((optionBox.transform as RectTransform).anchoredPosition.x, yPosition);
                    currentOptions.Add(optionBox);
                    yPosition -= elementHeight;
                    hasContextualOption = true;

                }
            }

            // A second pass, so premium options always follow every non-premium one, whatever
            // their order in the list.
            foreach (var option in options)
            {
                if (option.isPremium)
                {
                    var optionBox = Instantiate(premiumOptionPrefab, optionsGroup.transform);
                    var optionData = option;
                    // Premium buttons get option.text and the cost, while the other kinds get
                    // localizedText.
                    optionBox.Init(option.text, option.cost, premiumButtonPressTime);
                    optionData.tokenAnchor = optionBox.tokenAnchorContainer;
                    optionBox.choiceAction = optionData.choiceAction;
                    optionBox.onClick += target =>{ OptionSelected(optionData); };
                    optionBox.onPressed += target =>
                    {
                        if (pressLock)
                        {
                            return;
                        }
                        // Zero-cost premium options skip the price check; any other cost needs
                        // priceChecker to be registered.
                        if (optionData.cost == 0 || (priceChecker.CanAfford(optionData.cost)))
                        {
                            target.StartPressAnimation();
                            pressLock = true;
                            DimBoxAndChoices(optionBox);
                            DataUtils.SafeCall(onOptionClicked);
                        }
                        else if (onUnaffordableOptionSelected != null)
                        {
                            onUnaffordableOptionSelected(optionData);
                        }
                    };
                    (optionBox.transform as RectTransform).anchoredPosition = new Vector2((optionBox.transform as RectTransform).anchoredPosition.x, yPosition);
                    currentOptions.Add(optionBox);
                    yPosition -= elementHeight;
                    hasPremiumOption = true;
                }
            }

            foreach (var optionBox in currentOptions)
            {
                var transform = optionBox.transform as RectTransform;
                // Stretches each button's right anchor to the right edge of the group.
                transform.anchorMax = new Vector2(1, transform.anchorMax.y);
            }

            // Moves the container up one elementHeight per option after the first, e.g. 3 options
            // at 100 give 200, offsetting the downward stack; the count comes from the input list,
            // not from the buttons built.
            var containerAnchor = (options.Count - 1) * elementHeight;
            if (container != null)
            {
                container.anchoredPosition = new Vector2(container.anchoredPosition.x, containerAnchor);
            }

            // SetPremiumMode always runs and reads priceChecker; with no premium option the
            // contextual mode then sets the currency icon, turning it off when there is no
            // contextual option either.
            SetPremiumMode(hasPremiumOption);
            if (!(hasPremiumOption))
            {
                SetContextCurrencyMode(hasContextualOption);
            }
        }

        public void SetTimeMode(bool value)
        {
            timeIcon.SetActive(value);
            // Leaves the countdown label empty until SetOptionTime fills it.
            timeText.text = string.Empty;
        }

        protected void DimBoxAndChoices(UIOptionDialogBoxOption excludedOption)
        {
            SetDim(true);
            foreach (var option in currentOptions)
            {
                if (option != excludedOption)
                {
                    option.SetDim(true);
                }
            }
        }

        protected void HideBookmark() { }

        protected void SetDim(bool isDim)
        {
            var graphics = boxContent.GetComponentsInChildren<Graphic>();
            foreach (var graph in graphics)
            {
                // Gray when dimmed, white when not, with a half-second fade either way.
                graph.CrossFadeColor(!isDim ? Color.white : Color.gray, 0.5f, false, false);
            }
        }

        public void SetContextualData(int amount, Sprite contextualCurrencyIcon)
        {
            this.contextualCurrencyAmount = amount;
            this.contextualCurrencyIcon = contextualCurrencyIcon;
            this.isContextualEnabled = true;
        }

        public void SetPremiumMode(bool value)
        {
            currencyIcon.SetActive(value);
            Vector2 anchoredPosition = (currencyIcon.transform as RectTransform).anchoredPosition;

            // Depends on the time icon's current state, so SetTimeMode should come first.
            anchoredPosition.x = !timeIcon.activeSelf ? currencyPosition : currencyAndTimePosition;
            (currencyIcon.transform as RectTransform).anchoredPosition = anchoredPosition;
            currencyDiamond.sprite = diamondIcon;
            // Shows the priceChecker total next to the diamond sprite.
            currencyText.text = priceChecker.GetTotalCurrency().ToString();
        }

        public void SetContextCurrencyMode(bool value)
        {
            currencyIcon.SetActive(value);            
            Vector2 anchoredPosition = (currencyIcon.transform as RectTransform).anchoredPosition;
            anchoredPosition.x = !timeIcon.activeSelf ? currencyPosition : currencyAndTimePosition;
            (currencyIcon.transform as RectTransform).anchoredPosition = anchoredPosition;
            // Shows the balance given to SetContextualData, with its icon, instead of the
            // priceChecker total.
            currencyDiamond.sprite = this.contextualCurrencyIcon;
            currencyText.text = contextualCurrencyAmount.ToString();
        }

        public void UpdateCurrency()
        {
            if (priceChecker != null)
            {
                // In contextual mode this overwrites the contextual balance with the priceChecker
                // total.
                currencyText.text = priceChecker.GetTotalCurrency().ToString();
            }
        }

        public void SetQuizMode(bool value)
        {
            // Only true has an effect; false leaves any running effects alone.
            if (value)
            {
                foreach (var option in currentOptions)
                {
                    option.StartQuizEffect();
                }
            }
        }

        public void SetOptionTime(float percent, int timeLeft)
        {
            // fillAmount is clamped by Unity to the range 0 to 1.
            timeIconFill.fillAmount = percent;
            timeText.text = timeLeft.ToString();
        }

        protected void OptionSelected(BoxDialogOption option)
        {
            onOptionSelected?.Invoke(option);
        }

        /// <summary>
        /// Matches buttons by choiceAction and runs their press handler as if tapped, so the same
        /// lock, dimming and, for premium options, cost check apply; contextual buttons get no
        /// press handler in AddOptions, so they are not pressed here.
        /// </summary>
        public void SelectDefaultOption(BoxDialogOption option)
        {
            foreach(var op in currentOptions)
            {
                if(op.choiceAction == option.choiceAction)
                {
                    op.OnPressStart();
                }
            }
        }

        public override void Show(bool useLongAnimation)
        {
            this.gameObject.SetActive(true);
            // Undims the box first, since an earlier press may have left it gray.
            SetDim(false);

            if (useLongAnimation)
            {
                showAnimation.Reset();
                showAnimation.StartIn();
                // The typewriter and onShowComplete wait until the show tween finishes.
                showAnimation.onComplete = () =>
                {
                    boxText.StartAnimate();
                    onShowComplete?.Invoke(this);
                };
            }
            else
            {
                boxText.StartAnimate();
                onShowComplete?.Invoke(this);
            }
        }

        public override void Hide()
        {
            base.Hide();
            // Destroys all option buttons, so AddOptions is needed again before the box can offer
            // choices.
            Clean();
            this.gameObject.SetActive(false);

            // Unmasks the framed character, returns it to the parent, active state, position and
            // scale in prevFramedData, then clears the reference.
            if (currentFramedCharacter != null)
            {
                currentFramedCharacter.SetAsMasked(false);              
                currentFramedCharacter.transform.SetParent(prevFramedData.prevParent);
                currentFramedCharacter.gameObject.SetActive(prevFramedData.prevIsActive);
                (currentFramedCharacter.transform as RectTransform).anchoredPosition = prevFramedData.prevPosition;
                currentFramedCharacter.transform.localScale = prevFramedData.prevScale;
                currentFramedCharacter = null;
            }
        }      

        protected void ClearOptions()
        {
            foreach (var currentOption in currentOptions)
            {
                // Detaches click handlers before each button is destroyed.
                currentOption.Clean();
                Destroy(currentOption.gameObject);
            }
            currentOptions.Clear();
        }

        public void Clean()
        {
            ClearOptions();
        }

        public override bool IsAnimating()
        {
            // The show tween counts as animating until its state returns to STOPPED.
            return boxText.isAnimating || (showAnimation.currentState != TweenBase.TweenState.STOPPED) || ((hideAnimation != null && hideAnimation.IsAnimating()));
        }

        /// <summary>
        /// Skips one layer per call, in order: show tween, then exit animation, then text. While an
        /// exit animation runs it only raises onExitAnimationComplete and leaves the animation
        /// playing.
        /// </summary>
        public override void SkipAnimations()
        {
            if (showAnimation.currentState != TweenBase.TweenState.STOPPED)
            {
                showAnimation.FastForwardIn(true);
            }
            else if (hideAnimation != null && hideAnimation.IsAnimating())
            {
                DataUtils.SafeCall(onExitAnimationComplete);
            }
            else
            {
                boxText.ForceFinish();
            }
        }

        public void SetFramedCharacter(bool isFramed, Vector2 offset)
        {
            if (framedCharacterView != null)
            {
                frameCharacterContainer.gameObject.SetActive(isFramed);
                // The offset is scaled by the view's local scale, e.g. origin (10,20), offset
                // (5,-4) and scale 2 give (20,12).
                framedCharacterView.anchoredPosition = new Vector2(framedContainerInitPosition.x + offset.x * this.framedCharacterView.transform.localScale.x,
                    framedContainerInitPosition.y + offset.y * this.framedCharacterView.transform.localScale.y);
            }
        }

        public override void ShowHeader(bool value)
        {
            if (header != null)
            {
                header.SetActive(value);
            }
        }

        /// <summary>
        /// Saves the bg color for CleanExitAnimation and builds the exit animation inside
        /// transitionAnimationContainer, inactive until played; a null prefab clears the reference.
        /// </summary>
        public void SetExitAnimation(GameObject animationPrefab)
        {
            originalBgColor = bg.color;
            if (animationPrefab != null)
            {
                hideAnimation = Instantiate(animationPrefab.gameObject, transitionAnimationContainer).GetComponent<IBoxAnimation>();
                hideAnimation.gameObject.SetActive(false);
            }
            else
            {
                hideAnimation = null;
            }
        }

        protected void CleanExitAnimation()
        {
            if (hideAnimation != null)
            {
                // Destroys the instance built by SetExitAnimation, then puts bg back to its saved
                // color.
                Destroy(hideAnimation.gameObject);
                hideAnimation = null;
            }
            if (bg != null)
            {
                bg.color = originalBgColor;
            }
        }

        public void PlayExitAnimation()
        {
            if (hideAnimation != null)
            {
                // Keeps the saved color but makes bg fully opaque while the exit animation plays.
                this.bg.color = new Color(originalBgColor.r, originalBgColor.g, originalBgColor.b, 1);
                hideAnimation.onComplete = () =>
                {
                    DataUtils.SafeCall(onExitAnimationComplete);
                };
                hideAnimation.Play();
            }
            else
            {
                // Without an exit animation the completion fires at once, so
                // onExitAnimationComplete is raised either way.
                DataUtils.SafeCall(onExitAnimationComplete);
            }
        }
    }
}
