/*
 * Text message with an icon row placed beneath its background; Update re-places the row every
 * frame and after each SetText.
 */
using GarraVel;
using GarraVel.UI;
using BranoVex.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	public class UIChirrupPost : UIChirrupMessageBase
	{
		public RectTransform iconsContainer;
		public Text posterName;

		public override void SetText(string text)
		{
			base.SetText(text);
			Update();
		}

		/// <summary>
		/// Keeps the row's height and moves its top to the background's bottom edge. Example:
		/// offsetMax.y -10 and offsetMin.y -50 give a margin of 40; with a background height of 200
		/// the row spans -200 to -240.
		/// </summary>
		public void Update()
		{
			float iconsMargin;

			Vector2 offsetMax = (iconsContainer.transform as RectTransform).offsetMax;
			iconsMargin = Mathf.Abs(offsetMax.y - (iconsContainer.transform as RectTransform).offsetMin.y);

			(iconsContainer.transform as RectTransform).offsetMax = new Vector2((iconsContainer.transform as RectTransform).offsetMax.x,
				-bgSizeController.ownTransform.sizeDelta.y);

			(iconsContainer.transform as RectTransform).offsetMin = new Vector2((iconsContainer.transform as RectTransform).offsetMin.x,
				 -bgSizeController.ownTransform.sizeDelta.y - iconsMargin);
		}

		public override void SetSpeaker(ArticyCharacter speaker, string anonymousUserName)
		{
			base.SetSpeaker(speaker, anonymousUserName);
		}

		public void SetRealName(string name)
		{
			posterName.text = name != "UNSET" ? name : string.Empty;
		}
	}
}
