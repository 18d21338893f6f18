/*
 * Middle slot that wraps two inner containers, one aimed at the left and one at the right: every
 * show, hide, mood and state call is forwarded to currentContainer, which falls back to
 * rightContainer until SetCharacter picks a side. Start works out where each inner container
 * slides to and relays their show and hide completions as this container's own events. The base
 * Awake and LateUpdate are overridden with empty bodies, so neither runs here.
 */
using DG.Tweening;
using GarraVel;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	public class UIMiddleCharacterContainer : UICharacterContainer
	{
		/// <summary>
		/// Backing field; stays null until SetCharacter picks a side.
		/// </summary>
		protected UICharacterContainer _currentContainer;

		public UICharacterContainer leftContainer;
		public UICharacterContainer rightContainer;
		public RectTransform middleMarker;

		protected UICharacterContainer currentContainer
		{
			get
			{
				return _currentContainer != null ? _currentContainer : rightContainer;
			}
			set
			{
				_currentContainer = value;
			}
		}

		protected override void Awake()
		{
		}

		public void Start()
		{
			// Inside the Delayed.Call callback, targets are measured with middleMarker: its world
			// position is saved, it is re-anchored like the inner container and moved off the
			// saved x, and its anchoredPosition.x becomes that container's end x. Example: a saved
			// x of 1000 gives a left target at world x 1300 and a right one at 800.
			Delayed.Call(0.1f, () =>
			{
				Vector3 middlePosition = middleMarker.position;
				middleMarker.anchorMax = (leftContainer.transform as RectTransform).anchorMax;
				middleMarker.anchorMin = (leftContainer.transform as RectTransform).anchorMin;
				// Rebuilding after the anchor change lets the anchoredPosition read below be
				// measured in the new anchors.
				LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
				middleMarker.position = middlePosition + new Vector3(middlePosition.x * 0.3f, 0f, 0f); ;
				leftContainer.tweenPosition.endPosition = new Vector3(middleMarker.anchoredPosition.x, leftContainer.tweenPosition.endPosition.y);

				middleMarker.anchorMax = (rightContainer.transform as RectTransform).anchorMax;
				middleMarker.anchorMin = (rightContainer.transform as RectTransform).anchorMin;
				LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
				middleMarker.position = middlePosition - new Vector3(middlePosition.x * 0.2f, 0f, 0f);
				rightContainer.tweenPosition.endPosition = new Vector3(middleMarker.anchoredPosition.x, rightContainer.tweenPosition.endPosition.y);

				// Aktywacja callbackow na charakterach
				leftContainer.onHideComplete += (uiContainer) =>
				{
					onHideComplete(this);
				};

				leftContainer.onShowComplete += (uiContainer) =>
				{
					onShowComplete(this);
				};

				rightContainer.onHideComplete += (uiContainer) =>
				{
					onHideComplete(this);
				};

				rightContainer.onShowComplete += (uiContainer) =>
				{
					onShowComplete(this);
				};
			});
		}

		public override void FadeIn(Mood mood)
		{
			currentContainer.FadeIn(mood);
		}

		public override void FadeOut(bool skipAnimation = false)
		{
			currentContainer.FadeOut(skipAnimation);
		}

		public override void ForceFinishAnimation()
		{
			currentContainer.ForceFinishAnimation();
		}

		public override void Hide(bool skipAnimation = false)
		{
			currentContainer.Hide(skipAnimation);
		}

		public override bool IsAnimating()
		{
			return currentContainer.IsAnimating();
		}

		/// <summary>
		/// MIDDLE_LEFT and MIDDLE_RIGHT select the inner container and pass isMiddle as true; any
		/// other side logs an error and leaves the current container and character as they were.
		/// </summary>
		public void SetCharacter(GameObject character, CharacterSize size, CharacterSide side, bool flip, Vector2 offset)
		{
			if (side == CharacterSide.MIDDLE_LEFT)
			{
				currentContainer = leftContainer;
			}
			else if (side == CharacterSide.MIDDLE_RIGHT)
			{
				currentContainer = rightContainer;
			}
			else
			{
				Debug.LogError("WRONG SIDE PASSED TO UIMiddleCharacterContainer");
				return;
			}

			currentContainer.SetCharacter(character, size, flip, offset, true);
		}

		/// <summary>
		/// Logs an error for this overload but still forwards the call to the current container
		/// with the given isMiddle.
		/// </summary>
		public override void SetCharacter(GameObject character, CharacterSize size, bool flip, Vector2 offset, bool isMiddle)
		{
			Debug.LogError("WRONG SetCharacter METHOD USED FOR UIMiddleCharacterContainer");
			currentContainer.SetCharacter(character, size, flip, offset, isMiddle);
		}

		public override void SetCharacterMood(Mood mood, bool angleMood)
		{
			currentContainer.SetCharacterMood(mood, angleMood);
		}

		public override void SetHighlight(bool value, bool skipTween = false)
		{
			currentContainer.SetHighlight(value, skipTween);
		}

		public override void Show(Mood mood, bool toSpread = false)
		{
			currentContainer.Show(mood, toSpread);
		}

		/// <summary>
		/// No spread animation: onSpreadComplete fires at once when it is set.
		/// </summary>
		public override void Spread()
		{
			if (onSpreadComplete != null)
			{
				onSpreadComplete(this);
			}
		}

		/// <summary>
		/// Also applied to both inner containers, which are the ones that show the characters.
		/// </summary>
		public override void SetUseLateUpdateCorrection(bool value)
		{
			base.SetUseLateUpdateCorrection(value);
			leftContainer.SetUseLateUpdateCorrection(value);
			rightContainer.SetUseLateUpdateCorrection(value);
		}

		protected override void LateUpdate()
		{
		}

		public override bool IsShown()
		{
			return currentContainer.IsShown();
		}

		public override bool IsSpread()
		{
			return currentContainer.IsSpread();
		}

		public override Mood GetCurrentMood()
		{
			return currentContainer.GetCurrentMood();
		}

		public override bool GetCurrentAngleMood()
		{
			return currentContainer.GetCurrentAngleMood();
		}

		public override TweenPosition GetTweenPosition()
		{
			return currentContainer.GetTweenPosition();
		}
	}
}
