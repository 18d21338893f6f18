/*
 * A single popup that shows either a narrator message with the fixed narrator icon or a character
 * reaction with an instantiated icon, all moved by one TweenPosition. Callers set the text, the
 * icon and the wait time, then call Show, which starts the tween and sets isAnimating. The tween's
 * completion clears isAnimating and raises onComplete, and a Show made while the popup is
 * animating is refused with an error.
 */
using System;

using BranoVex.Unity;

using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	
	public class UISignificantReactionAnimation : MonoBehaviour
	{
		public Action onComplete;

		public Transform iconContainer;
		public GameObject narratorIcon;
		
		public TweenPosition tweenPosition;
		public Text text;

		public bool isAnimating { get; protected set; }
		protected GameObject currentIcon;

		public void Awake()
		{
			// The tween reports completion once, from TweenBase.Finish after it has set STOPPED,
			// when the run Show starts has ended; so this check always holds.
			tweenPosition.onComplete += () =>
			{
				if (tweenPosition.currentState == TweenBase.TweenState.STOPPED)
				{
					isAnimating = false;
					onComplete?.Invoke();
				}
			};
		}

		public void SetWaitDuration(float waitDuration)
		{
			tweenPosition.waitTime = waitDuration;
		}

		public void SetIcon(GameObject iconPrefab)
		{
			// The earlier reaction icon is destroyed so at most one instance lives under
			// iconContainer; a null prefab leaves the container empty.
			if (currentIcon != null)
				Destroy(currentIcon);

			currentIcon = null;
			narratorIcon.SetActive(false);
			iconContainer.gameObject.SetActive(true);
			
			if (iconPrefab != null)
				currentIcon = Instantiate(iconPrefab, iconContainer.transform);
			
		}

		public void SetReactionText(string name, string reaction)
		{
			try
			{
				// reaction is used as the lookup key with the character name as its format
				// argument; if the lookup throws, a fixed string is shown instead.
				text.text = Zallezo.GetString(reaction, "{0} likes this.", new object[] {name});
			}
			catch (Exception)
			{
				text.text = "GAMEPLAY_AWARD_TOKEN_TEXT";
			}
		}

		public void SetNarratorText(string zallezoKey, string optionalParam)
		{
			narratorIcon.SetActive(true);
			iconContainer.gameObject.SetActive(false);
			// The key doubles as the second argument, and optionalParam is passed as the single
			// format argument.
			text.text = Zallezo.GetString(zallezoKey, zallezoKey, new object[]{optionalParam});
		}

		public void Show()
		{
			if (isAnimating)
			{
				Debug.LogError("Trying to show award token animation, while it is already playing");
				return;
			}
			
			tweenPosition.StartIn();

			isAnimating = true;
		}
	}
	
}
