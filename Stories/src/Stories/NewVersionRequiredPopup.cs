/*
 * Passes the required version string as the only localization parameter of the ZallezoLocalization
 * text component.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;
namespace Stories
{
    public class NewVersionRequiredPopup : StoriesBasePopup
    {
        public ZallezoLocalization text;

        public void Init(string requiredVersion)
        {
            this.text.localizationParameters = new string[] { requiredVersion };
        }
    }
}
