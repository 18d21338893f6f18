/*
 * Shows one chapter's token progress and play state, and forwards play and buy requests as
 * navigation events. Init derives the locked state from release status and CanPlay, sets the
 * counter, icons and tokens, and loads the chapter banner. CanPlay needs either enough tokens or a
 * bought chapter.
 */
using GarraVel;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	public class TokenChapterPopupChapterInfo : MonoBehaviour
	{
		public Text tokensText;
		public GameObject lockedIcon;
		public Transform chapterIconContainer;

		public GameObject tokenRed;
		public GameObject tokenGreen;
		public GameObject tokenBlue;
		public GameObject tokenGrey;

		public TweenScale tweenScale;

		protected GameConfigCharacterChapterDefinition chapterDef;
		protected int tokenCount;

		protected PlayerInventory playerInventory;
		protected StoriesShop shop;
		protected BasicLoadedAssetsProvider assetProvider;
		protected IEventDispatcher eventDispatcher;

		public void Init(GameConfigCharacterChapterDefinition chapterDef, int tokenCount, TokenColor tokenColor, GameComponents components)
		{
			this.chapterDef = chapterDef;
			this.tokenCount = tokenCount;

			playerInventory = components.Get<PlayerInventory>();
			shop = components.Get<StoriesShop>();
			assetProvider = components.Get<BasicLoadedAssetsProvider>();
			eventDispatcher = components.Get<IEventDispatcher>();

			// A chapter counts as locked when it is unreleased or unaffordable; this decides
			// between the grey token and a coloured one below.
			bool chapterLocked = !chapterDef.isReleased || !CanPlay();

			lockedIcon.gameObject.SetActive(chapterLocked);
			// The count is clamped to 0..playCost; with playCost 5, 7 tokens show "5/5" and -1
			// shows "0/5".
			tokensText.text = Mathf.Clamp(tokenCount, 0, chapterDef.playCost).ToString() + "/" + chapterDef.playCost;
			// This later assignment sets the lock icon from CanPlay alone. So an unreleased but
			// playable chapter shows no lock icon, yet still gets the grey token.
			lockedIcon.SetActive(!CanPlay());

			GameObject chapterIconPF = assetProvider.GetObject<GameObject>(chapterDef.chapterBannerId);
			// A missing banner asset leaves the container empty; otherwise the new instance is
			// placed at the container's anchor.
			if(chapterIconPF != null)
			{
				RectTransform chapterIconRT = (Instantiate(chapterIconPF, chapterIconContainer).transform as RectTransform);
				chapterIconRT.anchoredPosition = Vector3.zero;
			}

			tokenRed.SetActive(!chapterLocked && tokenColor == TokenColor.RED);
			tokenGreen.SetActive(!chapterLocked && tokenColor == TokenColor.GREEN);
			tokenBlue.SetActive(!chapterLocked && tokenColor == TokenColor.BLUE);
			tokenGrey.SetActive(chapterLocked);
		}

		public bool CanPlay()
		{
			return tokenCount >= chapterDef.playCost || playerInventory.IsChapterBought(chapterDef.chapterBuyItem);
		}

		public void OnPlayChapter()
		{
			eventDispatcher.Dispatch(new NavigationEvents(StoriesEvents.CHAPTER_START, chapterDef.chapterNumber.ToString()));
		}

		public void OnBuyChapter()
		{
			eventDispatcher.Dispatch(new NavigationEvents(StoriesEvents.BUY_CHAPTER, chapterDef.chapterNumber.ToString()));
		}

		/// <summary>
		/// Does nothing without a tweenScale; with animate false, the tween jumps straight to its
		/// end state.
		/// </summary>
		public void SetSelected(bool value, bool animate = true)
		{
			if (tweenScale != null)
			{
				// Show
				if (value)
				{
					if (animate)
						tweenScale.StartIn();
					else
						tweenScale.FastForwardIn();
				}
				// Hide
				else
				{
					if (animate)
						tweenScale.StartOut();
					else
						tweenScale.FastForwardOut();
				}
			}
		}
	}
}
