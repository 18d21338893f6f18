/*
 * Result popup shown after a round. Init fills in a localized won or lost title and the win and
 * loss counts, then hooks up the two buttons. Each button reports back through its callback and
 * then closes the popup.
 */
using System;
using GarraVel;
using GarraVel.Debugging;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace AppTemplateMaxi
{
    public class SampleResultPopup : Popup
    {
        /// <summary>
        /// Localization term keys passed to the title's Localize component.
        /// </summary>
        protected const string YOU_WON_TEXT = "POPUPS/RESULT/TITLE_WON";
        protected const string YOU_LOST_TEXT = "POPUPS/RESULT/TITLE_LOST";

        /// <summary>
        /// Both count texts use a parameter named VALUE, each set on its own
        /// LocalizationParamsManager.
        /// </summary>
        protected const string WINS_VALUE_PARAM = "VALUE";

        protected const string LOOSES_VALUE_PARAM = "VALUE";

        public Button finishButton;
        public Button restartButton;
        public Text messageText;
        public Text winsCountText;
        public Text loosesCountText;

        protected Localize messageTextLocalize;

        public Action<SampleResultPopup> onRestart;
        public Action<SampleResultPopup> onFinish;

        public void Init(bool isWon, int winsCount, int loosesCount)
        {
            // Init must be called before the popup is used, since the buttons have no listeners
            // until it runs.
            messageTextLocalize = messageText.GetComponent<Localize>();

            // A win shows the TITLE_WON term in green; a loss shows TITLE_LOST in red.
            if (isWon)
            {
                messageTextLocalize.SetTerm(YOU_WON_TEXT);
                messageText.color = Color.green;
            }
            else
            {
                messageTextLocalize.SetTerm(YOU_LOST_TEXT);
                messageText.color = Color.red;
            }

            LocalizationParamsManager winLocalizeParameters = winsCountText.GetComponent<LocalizationParamsManager>();
            winLocalizeParameters.SetParameterValue(WINS_VALUE_PARAM, winsCount.ToString());

            LocalizationParamsManager loosesLocalizeParameters = loosesCountText.GetComponent<LocalizationParamsManager>();
            loosesLocalizeParameters.SetParameterValue(LOOSES_VALUE_PARAM, loosesCount.ToString());

            finishButton.onClick.AddListener(OnFinishButton);
            restartButton.onClick.AddListener(OnRestartButton);
        }

        private void OnFinishButton()
        {
            // The callback runs before Close is called.
            if (onFinish != null)
                onFinish.Invoke(this);

            Close();
        }

        private void OnRestartButton()
        {
            if (onRestart != null)
                onRestart.Invoke(this);

            Close();
        }
    }
}
