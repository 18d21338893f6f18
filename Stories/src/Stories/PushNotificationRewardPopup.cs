/*
 * Shows a reward, with header and description resolved from the given LocalizationKeys (each key
 * name is passed twice to Zallezo.GetString) and the amount as plain digits. HideDiamond lets
 * callers remove the diamond icon.
 */
using UnityEngine;
using UnityEngine.UI;
using BranoVex.Unity;

namespace Stories
{
    public class PushNotificationRewardPopup : StoriesBasePopup
    {
        public Text headerText;
        public Text rewardAmountText;
        public Text descriptionText;
        public GameObject diamond;

        public void Init(int rewardAmount, LocalizationKeys headerKey, LocalizationKeys descriptionKey)
        {
            headerText.text = Zallezo.GetString(headerKey.ToString(), headerKey.ToString());
            descriptionText.text = Zallezo.GetString(descriptionKey.ToString(), descriptionKey.ToString());
            rewardAmountText.text = rewardAmount.ToString();
        }

        public void HideDiamond()
        {
            diamond.gameObject.SetActive(false);
        }
    }
}
