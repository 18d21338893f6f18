using System;
using System.Collections.Generic;
using GarraVel;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	/// <summary>
	/// Phone chat ("messenger mode"): lines appear as bubbles, the player's on one side and the
	/// contact's on the other, emoji reactions as bubbles holding the emoji, and choices in the
	/// options panel at the bottom of the phone.
	/// </summary>
	public class UIMessanger : MonoBehaviour
	{
		public Action onShowComplete;
		public Action onHideComplete;
		public Action onMessageShown;

		public UIMessangerOptions options;

		public UIChirrupMessageBase playerMessagePrefab;
		public UIChirrupMessageBase npcMessagePrefab;

		/// <summary>
		/// Emoji objects matched by name against the exported emoji id.
		/// </summary>
		public List<GameObject> emojiPrefabs;

		public TweenBase showAnimation;
		public Text chatCharacterName;
		public RectTransform iconContainer;
		public RectTransform messagesContainer;
		public ScrollRect scrollRect;
		public TweenImageColor fadeOverlay;

		public bool isShown { get; protected set; }
		private bool isOverlayShown { get; set; }

		protected float textCharsPerSecond;
		protected GameObject currentIcon;
		protected List<GameObject> messages = new List<GameObject>();
		protected UIChirrupMessageBase animatedMessage;
		protected bool optionsShown;

		public void Awake()
		{
			fadeOverlay.gameObject.SetActive(false);
			options.onOptionSelected += OnOptionSelected;
		}

		/// <summary>
		/// Clears the previous conversation and shows the contact's name and phone picture.
		/// </summary>
		public void Init(ArticyCharacter character, string speakerName, GameObject phoneAssetPrefab, float textCharsPerSecond)
		{
			Clear();

			this.textCharsPerSecond = textCharsPerSecond;
			chatCharacterName.text = speakerName;

			if (currentIcon != null)
			{
				Destroy(currentIcon);
			}

			if (phoneAssetPrefab != null)
			{
				currentIcon = Instantiate(phoneAssetPrefab, iconContainer);
			}
		}

		public void Show()
		{
			fadeOverlay.gameObject.SetActive(false);
			isOverlayShown = false;

			if (isShown)
			{
				DataUtils.SafeCall(onShowComplete);
				return;
			}

			isShown = true;
			showAnimation.onComplete = () => { DataUtils.SafeCall(onShowComplete); };
			// Rewinds to the hidden state so the show always plays from the start.
			showAnimation.FastForwardOut(false);
			showAnimation.StartIn();
		}

		public void Hide()
		{
			if (!isShown)
			{
				DataUtils.SafeCall(onHideComplete);
				return;
			}

			isShown = false;
			showAnimation.onComplete = () => { DataUtils.SafeCall(onHideComplete); };
			showAnimation.FastForwardIn(false);
			showAnimation.StartOut();
		}

		/// <summary>
		/// Adds one chat bubble; onMessageShown follows once it has appeared.
		/// </summary>
		public void ShowDialog(BoxType boxType, bool isPlayer, string text)
		{
			HideOverlay();

			UIChirrupMessageBase message = CreateMessage(isPlayer);
			message.SetText(text);
			message.ShowText(false);
			ShowMessage(message);
		}

		/// <summary>
		/// The chat shows its choices without a timer or quiz effect; the traverser still applies
		/// the timed default choice.
		/// </summary>
		public void ShowOptionDialog(List<BoxDialogOption> options, bool isTimed, bool isQuiz)
		{
			HideOverlay();

			optionsShown = true;
			this.options.AddOptions(options, this.options.optionsGroup);
		}

		/// <summary>
		/// An unknown emoji id is logged and shown as an empty bubble.
		/// </summary>
		public void ShowEmoji(ArticyCharacter speaker, string emojiId)
		{
			HideOverlay();

			GameObject emoji = null;
			if (emojiPrefabs != null)
			{
				emoji = emojiPrefabs.Find(prefab => prefab != null && prefab.name == emojiId);
			}
			if (emoji == null)
			{
				Debug.LogError("Emoji not found: " + emojiId);
			}

			UIChirrupMessageBase message = CreateMessage(speaker != null && speaker.cType == CharacterType.PLAYER);
			message.SetText(string.Empty);
			message.ShowText(false);
			message.SetIcon(emoji);
			ShowMessage(message);
		}

		public void ShowOverlay()
		{
			if (isOverlayShown)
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

			fadeOverlay.onComplete = () => { fadeOverlay.gameObject.SetActive(false); };
			fadeOverlay.StartOut();

			isOverlayShown = false;
		}

		public bool IsAnimating()
		{
			return showAnimation.isPlaying || animatedMessage != null;
		}

		/// <summary>
		/// Finishes the phone's slide first, then the bubble still appearing.
		/// </summary>
		public void SkipAnimation()
		{
			if (showAnimation.currentState == TweenBase.TweenState.IN)
			{
				showAnimation.FastForwardIn(true);
			}
			else if (showAnimation.currentState == TweenBase.TweenState.OUT)
			{
				showAnimation.FastForwardOut(true);
			}
			else if (animatedMessage != null)
			{
				animatedMessage.SkipAnimation();
			}
		}

		/// <summary>
		/// A tap may continue the story only when no bubble is appearing and no choice is waiting.
		/// </summary>
		public bool IsBoxAutoclosable()
		{
			return animatedMessage == null && !optionsShown;
		}

		public void SetBookmark(bool isPlaced, bool animate)
		{
			options.SetBookmark(isPlaced, animate);
		}

		protected UIChirrupMessageBase CreateMessage(bool isPlayer)
		{
			UIChirrupMessageBase message = Instantiate(isPlayer ? playerMessagePrefab : npcMessagePrefab, messagesContainer);
			message.Init(textCharsPerSecond);
			messages.Add(message.gameObject);
			return message;
		}

		protected void ShowMessage(UIChirrupMessageBase message)
		{
			animatedMessage = message;
			message.onComplete += () =>
			{
				if (animatedMessage == message)
				{
					animatedMessage = null;
				}
				ScrollToLatest();
				DataUtils.SafeCall(onMessageShown);
			};
			message.Show();
			ScrollToLatest();
		}

		protected void ScrollToLatest()
		{
			if (scrollRect != null)
			{
				scrollRect.verticalNormalizedPosition = 0f;
			}
		}

		protected void OnOptionSelected(BoxDialogOption option)
		{
			optionsShown = false;
		}

		protected void Clear()
		{
			foreach (GameObject message in messages)
			{
				Destroy(message);
			}

			messages.Clear();
			animatedMessage = null;
			optionsShown = false;
		}
	}
}
