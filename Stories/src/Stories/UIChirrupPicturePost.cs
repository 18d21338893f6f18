/*
 * Message variant that shows an image with a plain caption: the text skips the typewriter, and
 * SetImage fits the background around the instantiated picture.
 */
using GarraVel;
using GarraVel.UI;
using BranoVex.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	public class UIChirrupPicturePost : UIChirrupMessageBase
	{
		public Transform iconContainer;
		public Text messageText; 
		public GameObject currentImage; 
		public Text userAcutalName;

		/// <summary>
		/// Writes straight to messageText, so neither the typewriter nor the size controllers run.
		/// </summary>
		public override void SetText(string text)
		{
			messageText.text = text;
		}

		/// <summary>
		/// Does nothing: SetText has already put the full caption in place.
		/// </summary>
		public override void ShowText(bool animate)
		{
		}

		/// <summary>
		/// A null picture keeps any earlier image; a new one replaces it with zero anchored
		/// position and unit scale, and the background then refits to it.
		/// </summary>
		public void SetImage(GameObject picture)
		{
			if (picture != null)
			{
				if (currentImage != null)
				{
					Destroy(currentImage);
				}

				currentImage = Instantiate(picture, iconContainer.transform);
				(currentImage.transform as RectTransform).anchoredPosition = Vector2.zero;
				currentImage.transform.localScale = Vector3.one;
			}

			// With a null picture and no earlier image, currentImage stays null and there is
			// nothing to follow.
			if (currentImage != null)
			{
				bgSizeController.followTransform = currentImage.transform as RectTransform;
			}
			bgSizeController.ForceUpdate();

			if (layoutSizeController != null)
			{
				layoutSizeController.ForceUpdate();
			}
		}

		public override void SetSpeaker(ArticyCharacter speaker, string anonymousUserName)
		{
			base.SetSpeaker(speaker, anonymousUserName);
		}

		/// <summary>
		/// A name equal to UNSET is shown as empty.
		/// </summary>
		public void SetRealName(string name)
		{
			userAcutalName.text = name != "UNSET" ? name : string.Empty;
		}
	}
}
