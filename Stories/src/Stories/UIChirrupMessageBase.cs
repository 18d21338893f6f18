/*
 * Shared behaviour for one chat message: text goes into a typewriter label, the background and
 * layout size controllers are forced to refit, an icon is instantiated or a default one shown, and
 * Show plays a scale tween whose end calls onComplete. UIChirrup reads the LayoutElement height
 * after onComplete, so the size updates here have to run first.
 */
using System;
using GarraVel;
using GarraVel.UI;
using BranoVex.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	public abstract class UIChirrupMessageBase : MonoBehaviour
	{
		public Action onComplete;
		public TextTypewriteEffect boxText;
		public ContentSizeController bgSizeController;
		public LayoutElementSizeController layoutSizeController;

		public Text userName;
		public GameObject speakericon;
		public GameObject defaultSpeakerIcon;

		public TweenScale tweenScale;

		protected GameObject currentIcon;
		public float textCharsPerSecond = 25f;

		public void Init(float textCharsPerSecond)
		{
			this.textCharsPerSecond = textCharsPerSecond;
			if(boxText != null)
			{
				boxText.charsPerSecond = textCharsPerSecond;
			}
		}

		/// <summary>
		/// Forcing the fitter and both controllers right after setting the text makes the new size
		/// available in the same frame instead of after the next layout pass.
		/// </summary>
		public virtual void SetText(string text)
		{
			if (boxText != null)
			{
				boxText.SetText(text, false);
				boxText.label.GetComponent<ContentSizeFitter>().SetLayoutVertical();
			}

			if (bgSizeController != null)
			{
				bgSizeController.ForceUpdate();
			}

			if (layoutSizeController != null)
			{
				layoutSizeController.ForceUpdate();
			}
		}

		public virtual void ShowText(bool animate)
		{
			if (animate)
			{
				boxText.StartAnimate();
			}
			else
			{
				boxText.ForceFinish();
			}
		}

		/// <summary>
		/// Any earlier instantiated icon is destroyed; the default icon is shown only when icon is
		/// null.
		/// </summary>
		public virtual void SetIcon(GameObject icon)
		{
			if(defaultSpeakerIcon != null)
			{
				defaultSpeakerIcon.gameObject.SetActive(false);
			}

			if (currentIcon != null)
			{
				Destroy(currentIcon);
			}

			if (icon != null)
			{
				currentIcon = Instantiate(icon, speakericon.transform);
			}
			else if (defaultSpeakerIcon != null)
			{
				defaultSpeakerIcon.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Reset returns the tween to its start and the layout size is refreshed before the
		/// scale-in begins; onComplete fires when the tween ends.
		/// </summary>
		public virtual void Show()
		{
			tweenScale.onComplete += () =>
			{
				if(onComplete != null)
				{
					onComplete();
				}
			};

			tweenScale.Reset();

			if(layoutSizeController != null)
			{
				layoutSizeController.ForceUpdate();
			}

			tweenScale.StartIn();
		}

		/// <summary>
		/// Jumps the scale-in straight to its end and refreshes the layout size right away.
		/// </summary>
		public void SkipAnimation()
		{
			tweenScale.FastForwardIn(true);

			if(layoutSizeController != null)
			{
				layoutSizeController.ForceUpdate();
			}
		}

		/// <summary>
		/// A null speaker falls back to anonymousUserName; otherwise the name comes from
		/// Zallezo.GetString with the speaker's key and default name.
		/// </summary>
		public virtual void SetSpeaker(ArticyCharacter speaker, string anonymousUserName)
		{
			if(speaker != null)
			{
				userName.text = Zallezo.GetString(speaker.chirrupUserNameLocKey, speaker.defaultChirrupUserName);
			}
			else
			{
				userName.text = anonymousUserName;
			}
		}
	}
}
