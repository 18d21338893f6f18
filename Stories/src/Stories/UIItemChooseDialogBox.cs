/*
 * Runs a screen where the player picks one of several item options, some of which cost premium
 * currency. Init must run first to supply the asset provider and price checker and to forward the
 * inner dialog box's show-complete event. AddOptions then picks the layout that matches the option
 * count and wires each option view. It must come before Show, IsAnimating, SkipAnimations and
 * Hide, because all of them iterate optionBoxes. An affordable press records the option and locks
 * further presses, and the option view then raises onSelected. The same option is reported again
 * through onHideComplete once the overlay has faded out.
 */
using GarraVel;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Stories
{
    public class UIItemChooseDialogBox : UIDialogBoxBase
    {
        /// <summary>
        /// Raised with the slot's option when that slot reports selection: at once for free
        /// options, after the press delay for paid ones.
        /// </summary>
        public System.Action <BoxDialogOption> onOptionSelected;
        /// <summary>
        /// Raised when a paid option is pressed but the price checker says it cannot be afforded;
        /// the lock is not set, so the player can press again.
        /// </summary>
        public System.Action <BoxDialogOption> onUnaffordableOptionSelected;
        /// <summary>
        /// Raised with optionChosen when the overlay's out tween completes after Hide.
        /// </summary>
        public System.Action <BoxDialogOption> onHideComplete;

        public Text speakerField;
        public TextTypewriteEffect bottomMessage;
        public TweenImageColor overlayTween;
        public TweenPosition currencyField;
        public Text diamondsText;
        public RectTransform bookmarkContainer;

        public UIDialogBoxBase dialogBox;

        /// <summary>
        /// Seconds each paid option waits after being selected before it raises its onSelected.
        /// </summary>
        public float premiumButtonPressTime;

        public GameObject option2Layout;
        public List <UIItemChooseDialogBoxOption> options2LayoutElements;
        public GameObject option3Layout;
        public List <UIItemChooseDialogBoxOption> options3LayoutElements;
        public GameObject option4Layout;
        public List <UIItemChooseDialogBoxOption> options4LayoutElements;

        protected GameplayLoadedAssetsProvider assetProvider;
        /// <summary>
        /// Refers to one of the three layout lists assigned in AddOptions; it is null until
        /// AddOptions runs.
        /// </summary>
        protected List <UIItemChooseDialogBoxOption> optionBoxes;
        protected BoxDialogOption optionChosen;
        protected IPriceChecker priceChecker;
        /// <summary>
        /// Set once an affordable option is pressed so that later presses are ignored; AddOptions
        /// clears it.
        /// </summary>
        protected bool isLocked;

        public void Init (GameplayLoadedAssetsProvider assetProvider, IPriceChecker priceChecker)
        {
            this.assetProvider = assetProvider;
            this.priceChecker = priceChecker;

            // Re-raises the inner box's show-complete as this dialog's own onShowComplete, passing
            // this dialog rather than the inner box.
            dialogBox.onShowComplete += (box) => DataUtils.SafeCall(onShowComplete, this);
        }

        public override void SetSpeakerName(string locKey)
        {
            if (speakerField != null)
            {
                speakerField.text = locKey;
            }
        }

        public void AddOptions(List <BoxDialogOption> options)
        {
            // Two, three or four options use the matching layout. A single option falls back to
            // the two-slot layout and any other count uses the four-slot layout; both of those
            // cases log an error.
            switch (options.Count)
            {
                case 1:
                    optionBoxes = options2LayoutElements;
                    Debug.LogError("Not enough options for item choose dialog (" + options.Count + ")");
                break;
                
                case 2:
                    optionBoxes = options2LayoutElements;
                    break;

                case 3:
                    optionBoxes = options3LayoutElements;
                    break;

                case 4:
                    optionBoxes = options4LayoutElements;
                    break;
                
                default:
                    optionBoxes = options4LayoutElements;
                    Debug.LogError("Not enough options for item choose dialog (" + options.Count + ")");
                    break;
            }

            // Only the layout whose element list was chosen stays active; for example, 3 options
            // activate option3Layout alone.
            option2Layout.SetActive(optionBoxes == options2LayoutElements);
            option3Layout.SetActive(optionBoxes == options3LayoutElements);
            option4Layout.SetActive(optionBoxes == options4LayoutElements);

            isLocked = false;

            bool anyOptionsArePremium = false;

            // The loop is bounded by both counts, so with 5 options only the first 4 slots are
            // wired.
            for (int i=0; i<options.Count && i<optionBoxes.Count; i++)
            {
                // This is a fresh local on each iteration, so every closure below captures its own
                // option rather than the last one.
                var dialogOption = options[i];
                optionBoxes[i].Init( assetProvider.GetObject <GameObject> (dialogOption.itemName) );
                optionBoxes[i].choiceAction = dialogOption.choiceAction;
                optionBoxes[i].SetPremium(dialogOption.isPremium, dialogOption.cost, premiumButtonPressTime);
                // Writes the slot's token anchor into the option object, so holders of the option
                // list can reach that slot's anchor.
                dialogOption.tokenAnchor = optionBoxes[i].tokenAnchorContainer;

                optionBoxes[i].onPressed = (item) =>
                {
                    if (isLocked)
                    {
                        return;
                    }

                    // Free options skip the price check. For example, cost 0 is always accepted,
                    // while cost 5 is accepted only if CanAfford(5) returns true.
                    if (dialogOption.cost == 0 || priceChecker.CanAfford(dialogOption.cost))
                    {
                        optionChosen = dialogOption;
                        // Selected either raises onSelected at once (free) or starts the timed
                        // premium sequence; the lock stops a second option from being chosen in
                        // the meantime.
                        item.Selected();
                        isLocked = true;
                    }
                    else
                    {
                        if (onUnaffordableOptionSelected != null)
                        {
                            onUnaffordableOptionSelected.Invoke(dialogOption);
                        }
                    }
                };

                optionBoxes[i].onSelected = () => DataUtils.SafeCall(onOptionSelected, dialogOption);
                anyOptionsArePremium |= dialogOption.isPremium;
            }

            // The currency display appears only if at least one option is premium.
            currencyField.gameObject.SetActive(anyOptionsArePremium);
            UpdateCurrency();
        }

        public void UpdateCurrency()
        {
            // Refreshes the shown total from the price checker; it needs calling again whenever
            // the balance changes.
            diamondsText.text = priceChecker.GetTotalCurrency().ToString();
        }

        public override void SetText(string text)
        {
            bottomMessage.SetText(text, true);
        }

        public override void Show(bool useLongAnimation)
        {
            gameObject.SetActive(true);

            // Clears the handler Hide attaches, so it is not left on the overlay while the fade-in
            // runs.
            overlayTween.onComplete = null;

            if (overlayTween != null)
            {
                overlayTween.StartIn();
            }

            // Only a UISimpleDialogBox has the framed-character toggle; other box types skip this
            // step.
            var simpleBox = dialogBox as UISimpleDialogBox;
            if (simpleBox != null)
            {
                simpleBox.SetFramedCharacter(false);
            }

            dialogBox.Show(true);

            foreach (var box in optionBoxes)
            {
                box.Show();
            }
        }

        public override void ShowHeader(bool value)
        {
        }

        /// <summary>
        /// Returns true while any part is still moving: the overlay, the inner box, or any option's
        /// tween.
        /// </summary>
        public override bool IsAnimating()
        {
            if (overlayTween != null && overlayTween.isPlaying)
            {
                return true;
            }

            if (dialogBox != null && dialogBox.IsAnimating())
            {
                return true;
            }

            foreach (var box in optionBoxes)
            {
                if (box.IsAnimating())
                {
                    return true;
                }
            }

            return false;
        }

        public override void SkipAnimations()
        {
            if (overlayTween != null && overlayTween.isPlaying)
            {
                overlayTween.Stop(true, false);
            }

            if (dialogBox != null && dialogBox.IsAnimating())
            {
                dialogBox.SkipAnimations();
            }

            // Each option is skipped unconditionally, whereas the overlay and inner box are
            // checked first.
            foreach (var box in optionBoxes)
            {
                box.Skip();
            }
        }

        /// <summary>
        /// Besides the base bookmark handling, this slides the currency field in (animated or
        /// jumped to its end) when the bookmark is placed, and resets it when removed.
        /// </summary>
        public override void SetBookmark(bool isPlaced, bool animate)
        {
            base.SetBookmark(isPlaced, animate);

            if (isPlaced)
            {
                if (animate)
                {
                    currencyField.StartIn();
                }
                else
                {
                    currencyField.FastForwardIn(false);
                }
            }
            else
            {
                currencyField.Reset();
            }
        }

        public override void Hide()
        {
            foreach (var box in optionBoxes)
            {
                box.Hide();
            }

            if (overlayTween != null)
            {
                overlayTween.StartOut();
            }

            // The handler is attached after the out tweens start. onHideComplete reports
            // optionChosen when the overlay's fade-out completes.
            overlayTween.onComplete = () => DataUtils.SafeCall(onHideComplete, optionChosen);

            base.Hide();
        }
    }
}
