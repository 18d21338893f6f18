/*
 * Drives a social-feed style chat panel: Show and Hide run a position tween on the panel, Init
 * resets it for one character and binds the followers counter, and ShowDialog or ShowPictureDialog
 * build message objects from prefabs inside a vertical layout. Each message is created, sized and
 * then scaled in, and its completion handler adds its height to totalHeight, which with minHeight
 * sets how tall the container is. While a message animates, Update grows the container each frame
 * and marks the layout for rebuild. A fade overlay and a picture preview sit on top and are
 * tracked by isOverlayShown and isPictureShown.
 */
using System;
using System.Collections.Generic;
using GarraVel;
using GarraVel.Equations;
using GarraVel.UI;
using UnityEngine;
using UnityEngine.UI;
using BranoVex.Unity;

namespace Stories
{
	public class UIChirrup : MonoBehaviour
	{
		public Action onShowComplete;
		public Action onHideComplete;
		public Action onMessageShown;
	
		public UIChirrupPost tweetPrefab;
		public UIChirrupReply tweetFirstReplyPrefab;
		public UIChirrupReply tweetReplyPrefab;
		public UIChirrupPicturePost tweetPicturePostPrefab;
		
		public TweenPosition showAnimation;
		public Text chatCharacterName;
		public Text chatCharacterUserName;
		public Text followersCount;
		public RectTransform iconContainer;
		public VerticalLayoutGroup messagesContainer;

		public TweenImageColor fadeOverlay;
		public UIChirrupPicturePreview picturePreview;

		protected GameObject currentIcon;
		protected List<GameObject> messages = new List<GameObject>();
		/// <summary>
		/// Sum of padding.top, the heights of finished messages and the spacing between them; Clear
		/// resets it to padding.top.
		/// </summary>
		protected float totalHeight;
		/// <summary>
		/// Only a starting value: Awake replaces it with the container's offsetMax.y, which becomes
		/// the floor for every container height set later.
		/// </summary>
		protected float minHeight = 828.52f;

		/// <summary>
		/// The message whose scale-in is running; Update reads its preferred height and
		/// SkipBoxAnimation fast-forwards it. Null when no message is animating.
		/// </summary>
		protected UIChirrupMessageBase animatedPost;

		/// <summary>
		/// True from the start of a message, or of the size tween before it, until that message
		/// completes; it drives the per-frame layout rebuild and makes IsBoxAutoclosable return
		/// false.
		/// </summary>
		protected bool refreshLayout;

		public TweenRectTransformSize tweenSize;

		public bool isShown { get; protected set; }
		public bool isPictureShown { get; protected set; }
		public bool isOverlayShown { get; protected set; }

		protected ArticyVariable followersVariable;
		/// <summary>
		/// Picks the reply prefab in ExecuteShowDialog: false after a post or Clear, so the next
		/// reply uses tweetFirstReplyPrefab.
		/// </summary>
		protected bool firstReplySent = false;
		public float textCharsPerSecond;
		string msg = "TEST";
		public void Awake()
		{
			minHeight = (messagesContainer.transform as RectTransform).offsetMax.y;
			totalHeight = messagesContainer.padding.top;
			// Preview and overlay start inactive; ShowPicturePreview and ShowOverlay activate
			// them.
			picturePreview.gameObject.SetActive(false);
			fadeOverlay.gameObject.SetActive(false);
		}

		public void Show()
		{
			fadeOverlay.gameObject.SetActive(false);
			isOverlayShown = false;

			// isShown flips as soon as the animation starts, so a second Show during the slide-in
			// calls onShowComplete at once instead of waiting for the tween.
			if (isShown)
			{
				if (onShowComplete != null)
				{
					onShowComplete();
				}
			}
			else
			{
				// onComplete is assigned, not added, so a later Show or Hide replaces this
				// callback.
				showAnimation.onComplete = () =>
				{
					if (onShowComplete != null)
					{
						onShowComplete();
					}
				};

				showAnimation.FastForwardOut(false);
				showAnimation.StartIn();

				isShown = true;
			}
		}

		public void Hide()
		{
			// The followers handler is removed even when the panel is already hidden, so counter
			// updates stop with any Hide call.
			if(followersVariable != null)
			{
				followersVariable.onValueChanged -= OnFollowersValueChanged;
			}

			if (!isShown)
			{
				if (onHideComplete != null)
				{
					onHideComplete();
				}
			}
			else
			{
				showAnimation.onComplete = () =>
				{
					if (onHideComplete != null)
					{
						onHideComplete();
					}
				};

				showAnimation.FastForwardIn(false);
				showAnimation.StartOut();

				isShown = false;
			}
		}


		/// <summary>
		/// Clear destroys the previous thread first; then the old header icon is replaced by a
		/// fresh instance of icon under iconContainer, or left empty when icon is null.
		/// </summary>
		public void Init(ArticyCharacter character, string characterName, GameObject icon, IVariable variable, float textCharsPerSecond)
		{
			Clear();

			this.textCharsPerSecond = textCharsPerSecond;

			if (currentIcon != null)
			{
				Destroy(currentIcon);
			}

			if (icon != null)
			{
				currentIcon = Instantiate(icon, iconContainer.transform);
			}

			chatCharacterName.text = characterName;

            if (character != null)
            {
                chatCharacterUserName.text = Zallezo.GetString(character.chirrupUserNameLocKey, character.defaultChirrupUserName);
            }

			if(variable != null)
			{
				followersCount.text = variable.GetIntValue().ToString();

				// Only when this cast succeeds does the counter follow later changes; otherwise it
				// keeps the value read above.
				followersVariable = variable as ArticyVariable;

				if (followersVariable != null)
				{
					followersVariable.onValueChanged += OnFollowersValueChanged;
				}
			}
			else
			{
				followersCount.text = "0";
			}

			messages.Clear();
		}

		/// <summary>
		/// Rewrites the counter from the bound variable and replays the scale tween on the counter
		/// text when it has one.
		/// </summary>
		private void OnFollowersValueChanged()
		{
			followersCount.text = followersVariable.GetIntValue().ToString();

			TweenScale tween = followersCount.GetComponent<TweenScale>();

			if(tween != null)
			{
				tween.StartIn();
			}
		}

		/// <summary>
		/// A new post starts a fresh thread: existing messages are cleared, which also resets
		/// totalHeight and firstReplySent, so a post and its replies share one column.
		/// </summary>
		public void ShowDialog(BoxType boxType, ArticyCharacter speaker, string localizedText, GameObject userIcon, string anonymousUserName, string characterName)
		{
			if (boxType == BoxType.CHIRRUP_POST && messages.Count > 0)
			{
				Clear();
			}

			if (isOverlayShown)
			{
				HideOverlay();
			}

			// When the next spacing would pass minHeight, tweenSize first animates the spacing
			// from totalHeight to totalHeight + spacing and the message is built on completion.
			// Example: totalHeight 830, spacing 20 and minHeight 800 give 850 > 800, so the tween
			// runs; with totalHeight 400 the message is built at once.
			if(totalHeight + messagesContainer.spacing > minHeight)
			{
				tweenSize.startTop = totalHeight;
				tweenSize.endTop = totalHeight + messagesContainer.spacing;
				tweenSize.onComplete = () =>
				{
					ExecuteShowDialog(boxType, speaker, localizedText, userIcon, anonymousUserName, characterName);
				};
			
				tweenSize.StartIn();

				refreshLayout = true;
			}
			else
			{
				ExecuteShowDialog(boxType, speaker, localizedText, userIcon, anonymousUserName, characterName);
			}
		}

		/// <summary>
		/// Unlike ShowDialog this always clears first, so a picture post stands alone; the sizing
		/// steps match ExecuteShowDialog, but Init is not called and there is no size tween.
		/// </summary>
		public void ShowPictureDialog(ArticyCharacter speaker, GameObject image, GameObject userIcon, string localizedText, string characterName)
		{
			Clear();

			UIChirrupPicturePost message = Instantiate(tweetPicturePostPrefab, messagesContainer.transform);
			message.SetSpeaker(speaker, string.Empty);
			message.SetIcon(userIcon);
			message.SetText(localizedText);
			message.ShowText(false);
			message.SetImage(image);
			message.SetRealName(characterName);

			messages.Add(message.gameObject);
			(messagesContainer.transform as RectTransform).offsetMax = new Vector2(0f, Math.Max(minHeight, totalHeight));

			if (messages.Count > 1)
			{
				totalHeight += messagesContainer.spacing;
			}

			animatedPost = message;
			refreshLayout = true;

			message.onComplete += () =>
			{
				totalHeight += message.GetComponent<LayoutElement>().preferredHeight;
				(messagesContainer.transform as RectTransform).offsetMax = new Vector2(0f, Math.Max(minHeight, totalHeight));

				animatedPost = null;
				refreshLayout = false;

				if(onMessageShown != null)
				{
					onMessageShown();
				}
			};

			message.Show();
		}

		protected void Clear()
		{
			foreach (GameObject message in messages)
			{
				GameObject.Destroy(message);
			}

			messages.Clear();
			totalHeight = messagesContainer.padding.top;
			firstReplySent = false;
		}

		/// <summary>
		/// CHIRRUP_POST uses tweetPrefab and resets firstReplySent; CHIRRUP_REPLY uses
		/// tweetFirstReplyPrefab for the first reply and tweetReplyPrefab after that. Example:
		/// post, reply, reply builds tweetPrefab, tweetFirstReplyPrefab, tweetReplyPrefab.
		/// </summary>
		protected void ExecuteShowDialog(BoxType boxType, ArticyCharacter speaker, string localizedText, GameObject userIcon, string anonymousUserName, string characterName)
		{
			UIChirrupMessageBase messageObject = null;

			switch (boxType)
			{
				case BoxType.CHIRRUP_POST:
					messageObject = tweetPrefab;
					firstReplySent = false;
					break;
				case BoxType.CHIRRUP_REPLY:
					messageObject = !firstReplySent ? tweetFirstReplyPrefab : tweetReplyPrefab;
					firstReplySent = true;
					break;
			}

			UIChirrupMessageBase message = Instantiate(messageObject, messagesContainer.transform);
			message.Init(textCharsPerSecond);
			message.SetSpeaker(speaker, anonymousUserName);
			message.SetIcon(userIcon);
			message.SetText(localizedText);
			// The text is finished instantly so the message has its full size before it appears;
			// the visible entrance is the scale tween started by Show.
			message.ShowText(false);
			if(message is UIChirrupPost)
			{
				(message as UIChirrupPost).SetRealName(characterName);
			}
			messages.Add(message.gameObject);
			(messagesContainer.transform as RectTransform).offsetMax = new Vector2(0f, Math.Max(minHeight, totalHeight));

			// Spacing is added only between messages, never before the first one.
			if (messages.Count > 1)
			{
				totalHeight += messagesContainer.spacing;
			}

			animatedPost = message;
			refreshLayout = true;

			// On completion the final height is added and the container's offsetMax.y becomes
			// max(minHeight, totalHeight). Example: padding.top 10 and a first message of 300 give
			// 310; a second message with spacing 20 and height 500 gives 830, so with minHeight
			// 800 the container becomes 830.
			message.onComplete += () =>
			{
				totalHeight += message.GetComponent<LayoutElement>().preferredHeight;
				(messagesContainer.transform as RectTransform).offsetMax = new Vector2(0f, Math.Max(minHeight, totalHeight));

				animatedPost = null;
				refreshLayout = false;

				if (onMessageShown != null)
				{
					onMessageShown();
				}
			};

			message.Show();
		}

		/// <summary>
		/// Reflects only the panel's slide tween, not message or overlay tweens.
		/// </summary>
		public bool IsAnimating()
		{
			return showAnimation.currentState != TweenBase.TweenState.STOPPED;
		}

		/// <summary>
		/// Fast-forwards whichever phase is running; a stopped tween is left as it is.
		/// </summary>
		public void SkipAnimation()
		{
			if (showAnimation.currentState == TweenBase.TweenState.IN)
			{
				showAnimation.FastForwardIn(true);
			}
			else if(showAnimation.currentState == TweenBase.TweenState.OUT)
			{
				showAnimation.FastForwardOut(true);
			}
		}

		public void SkipBoxAnimation()
		{
			if(animatedPost != null)
			{
				animatedPost.SkipAnimation();
			}
		}

		public bool IsBoxAutoclosable()
		{
			return !refreshLayout;
		}

		/// <summary>
		/// While a message animates, the container tracks totalHeight plus that message's current
		/// preferred height, so the column grows with the message instead of jumping at the end.
		/// </summary>
		private void Update()
		{
			if(animatedPost != null)
			{
				float maxUpdate = totalHeight + animatedPost.GetComponent<LayoutElement>().preferredHeight;
				(messagesContainer.transform as RectTransform).offsetMax = new Vector2(0f, Math.Max(minHeight, maxUpdate));
			}

			if(refreshLayout)
			{
				LayoutRebuilder.MarkLayoutForRebuild(messagesContainer.transform as RectTransform);
			}
		}

		public void ShowPicturePreview(GameObject image, string speakerName, string speakerNick, GameObject speakerIcon, string pcitureMessage)
		{
			picturePreview.Init(image, speakerName, speakerNick, speakerIcon, pcitureMessage);
			picturePreview.Show();
			ShowOverlay();

			isPictureShown = true;
		}

		/// <summary>
		/// Clearing onComplete before restarting stops a pending fade-out from deactivating the
		/// overlay; HideOverlay sets isOverlayShown false at once, so ShowOverlay can run while
		/// that fade is still going.
		/// </summary>
		public void ShowOverlay()
		{
			if(isOverlayShown)
			{
				return;
			}

			fadeOverlay.gameObject.SetActive(true);
			fadeOverlay.onComplete = null;
			fadeOverlay.Reset();
			fadeOverlay.StartIn();

			isOverlayShown = true;
		}

		public void HideOverlay()
		{
			if (!isOverlayShown)
			{
				return;
			}

			// The overlay object is deactivated only after the fade-out ends.
			fadeOverlay.onComplete = () =>
			{
				fadeOverlay.gameObject.SetActive(false);
			};

			fadeOverlay.StartOut();

			isOverlayShown = false;
		}

		public void HidePicturePreview()
		{
			// Hide runs only on an active preview; the preview deactivates itself when its own
			// scale-out ends.
			if (picturePreview.isActiveAndEnabled)
			{
				picturePreview.Hide();
			}

			HideOverlay();
			isPictureShown = false;
		}
	}
}
