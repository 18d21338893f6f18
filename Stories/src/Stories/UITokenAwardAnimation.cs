/*
 * Plays a one-shot "+1" token animation: a bounce-in, a rise with a horizontal move, fades, and a
 * floating text with a sound. Show waits initialDelay, then starts the bounce and alpha tweens.
 * The bounce's completion starts the movement and schedules three delayed steps at 0.5, 0.75 and
 * 1.25 seconds. textPosition's completion clears isAnimating, aborts any delayed calls still
 * pending and raises onComplete with this instance. SetTokenColor, SetAnchor and SetName prepare
 * the sprite, positions and text before Show.
 */
using System;

using BranoVex.Unity;

using GarraVel.SFX;
using UnityEngine;
using UnityEngine.UI;

using IEventDispatcher = GarraVel.IEventDispatcher;

namespace Stories
{
	
	public class UITokenAwardAnimation : MonoBehaviour
	{
		public Action<UITokenAwardAnimation> onComplete;

		public Transform iconContainer;
		
		[Header("Fading In Tweens")] public TweenPosition tweenPosition;
		public TweenPosition tweenHorizontalPosition;
		public TweenScale tweenBounceInScale;
		public TweenCanvasGroupAlpha tweenInAlpha;
		
		[Header("Fading Out Tweens")] public TweenScale tweenOutScale;
		public TweenImageColor glowAlphaTween;
		public TweenImageColor tokenAlphaTween;
		
		[Header("Text Tweens")]
		public TweenTextColor textAlpha;
		public TweenScale textScale;
		public TweenPosition textPosition;

		[Space] public Sprite redSprite;
		public Sprite blueSprite;
		public Sprite greenSprite;

		public Image tokenImage;
		public Text text;

		public bool isAnimating { get; protected set; }
		
		private GarraVel.Sequence tweenSequence1;
		private GarraVel.Sequence tweenSequence2;
		private GarraVel.Sequence tweenSequence3;

		private ulong tweenSequence1Token;
		private ulong tweenSequence2Token;
		private ulong tweenSequence3Token;

		private GarraVel.Sequence seq;

		protected GameObject currentIcon;

		/// <summary>
		/// Captured in Awake from the prefab's image before any SetTokenColor call, so GREY can
		/// restore the original sprite later.
		/// </summary>
		private Sprite greySprite;

		public void Awake()
		{
			greySprite = tokenImage.sprite;

			// Added once, so a pooled instance that is shown again runs these steps a single time.
			tweenBounceInScale.onComplete += () =>
			{
				tweenPosition.StartIn();
				tweenHorizontalPosition.StartIn();
				
				// Delays count from the end of the bounce; each sequence and its token are kept so
				// Clear can abort steps that have not run yet.
				tweenSequence1 = GarraVel.Delayed.Call(0.5f, () =>
				{
					tweenOutScale.StartIn();
				}, null);

				tweenSequence1Token = tweenSequence1.token;

				tweenSequence2 = GarraVel.Delayed.Call(0.75f, () =>
				{
					glowAlphaTween.StartIn();
					tokenAlphaTween.StartIn();
					
					textScale.StartIn();
					textAlpha.StartIn();
				}, null);

				tweenSequence2Token = tweenSequence2.token;
				
				tweenSequence3 = GarraVel.Delayed.Call(1.25f, () =>
				{
					// The start point is the text's world position when this step runs, and the
					// end point is 100 units higher with z set to 0.
					textPosition.startPosition = text.rectTransform.position;
					textPosition.endPosition =
						new Vector3(text.rectTransform.position.x, text.rectTransform.position.y + 100f, 0f);
					
					textPosition.StartIn();
					
					GarraVel.MonoSingleton<SoundManager>.instance
						.PlaySound<StoriesSounds>(StoriesSounds.CHARACTER_TOKEN_COLLECTED);
				}, null);

				tweenSequence3Token = tweenSequence3.token;
			};

			// textPosition is the last step of the animation, so its completion marks the end;
			// TweenBase.Finish sets STOPPED before it reports, so this check always holds.
			textPosition.onComplete += () =>
			{
				if (textPosition.currentState == TweenBase.TweenState.STOPPED)
				{
					isAnimating = false;

					// Aborting any pending delayed calls before onComplete means a recycled
					// instance does not receive leftover steps from this run.
					Clear();
				
					onComplete?.Invoke(this);
				}
			};
		}

		public void SetTokenColor(UITokenColor color)
		{
			switch (color)
			{
				case UITokenColor.BLUE:
					tokenImage.sprite = blueSprite;
					break;
				case UITokenColor.GREEN:
					tokenImage.sprite = greenSprite;
					break;
				case UITokenColor.RED:
					tokenImage.sprite = redSprite;
					break;
				// Grey uses the prefab's original sprite.
				case UITokenColor.GREY:
					tokenImage.sprite = greySprite;
					break;
				// Any value not listed above falls back to the blue sprite.
				default:
					tokenImage.sprite = blueSprite;
					break;
			}
			
			// The color is reset to opaque white each time so the chosen sprite shows untinted and
			// fully visible.
			tokenImage.color = Color.white;
		}
		
		public void SetAnchor(RectTransform tokenAnchor)
		{
			RectTransform rectT = base.GetComponent<RectTransform>();
			
			// The element moves to the anchor's world position first, and the resulting
			// anchoredPosition then seeds both tweens: it rises 550 units, and the horizontal
			// tween runs from 0 to the negated x, so an x of 120 ends at -120.
			rectT.position = tokenAnchor.position;

			tweenPosition.startPosition = rectT.anchoredPosition;
			tweenPosition.endPosition = new Vector3(rectT.anchoredPosition.x, rectT.anchoredPosition.y + 550f, 0f);
			
			tweenHorizontalPosition.startPosition = Vector3.zero;
			tweenHorizontalPosition.endPosition = new Vector3(-rectT.anchoredPosition.x, 0f, 0f);
		}

		public void SetName(string name)
		{
			try
			{
				text.text = name + " +1";
			}
			catch (Exception)
			{
				text.text = "Token +1";
			}
		}

		public void Show(float initialDelay = 0f)
		{
			if (isAnimating)
			{
				Debug.LogError("Trying to show award token animation, while it is already playing");
				return;
			}
			
			// isAnimating becomes true only when this delayed start runs, not while initialDelay
			// is still pending.
			seq = GarraVel.Delayed.Call(initialDelay, () =>
			{
				tweenBounceInScale.StartIn();
				tweenInAlpha.StartIn();

				isAnimating = true;
			}, null);
		}

		public void Clear()
		{
			if (tweenSequence1 != null && tweenSequence1.active)
			{
				tweenSequence1.Abort(tweenSequence1Token);
			}

			if (tweenSequence2 != null && tweenSequence2.active)
			{
				tweenSequence2.Abort(tweenSequence2Token);
			}

			if (tweenSequence3 != null && tweenSequence3.active)
			{
				tweenSequence3.Abort(tweenSequence3Token);
			}

			// Aborts the delayed start from Show if it has not run yet.
			if (seq != null && !seq.isDone)
			{
				seq.Abort(seq.token);
			}
		}
		
	}
	
}
