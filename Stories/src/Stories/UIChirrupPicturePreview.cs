/*
 * Full-size picture view: Init replaces the image and speaker icon with fresh instances and fills
 * in the texts, Show activates the object and scales it in, and Hide scales it out and then
 * deactivates it. The background follows the image through contentSizeController.
 */
using GarraVel;
using GarraVel.UI;
using BranoVex.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	public class UIChirrupPicturePreview : MonoBehaviour
	{
		public Text speakerUserName;
		public Text speakerUserNick;
		public GameObject picture;
		public RectTransform iconContainer;
		public Text pictureMessage;
		public ContentSizeController contentSizeController;

		public TweenScale tweenScale;

		public GameObject currentImage;

		protected GameObject currentIcon;

		public void Init(GameObject image, string speakerName, string speakerNick, GameObject speakerIcon, string pcitureMessage)
		{
			if (currentImage != null)
			{
				Destroy(currentImage);
			}

			if (currentIcon != null)
			{
				Destroy(currentIcon);
			}

			// Zero anchored position and unit scale stop the copy from keeping the prefab's own
			// offset or scale.
			currentImage = Instantiate(image, picture.transform);
			(currentImage.transform as RectTransform).anchoredPosition = Vector2.zero;
			currentImage.transform.localScale = Vector3.one;
			contentSizeController.followTransform = currentImage.transform as RectTransform;
			contentSizeController.ForceUpdate();

			if (currentIcon != null)
			{
				Destroy(currentIcon);
			}

			currentIcon = Instantiate(speakerIcon, iconContainer);

			speakerUserName.text = speakerName;
			speakerUserNick.text = speakerNick;
			pictureMessage.text = pcitureMessage;
		}

		public void Show()
		{
			gameObject.SetActive(true);
			// Clearing onComplete stops a still-pending Hide from deactivating the preview after
			// it is shown again.
			tweenScale.onComplete = null;
			tweenScale.Reset();
			tweenScale.StartIn();
		}

		public void Hide()
		{
			tweenScale.onComplete = () =>
			{
				gameObject.SetActive(false);
			};

			tweenScale.StartOut();
		}
	}
}
