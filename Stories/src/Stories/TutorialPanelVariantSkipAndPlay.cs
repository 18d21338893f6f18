/*
 * Tutorial panel that offers no choice: when INIT_TUTORIAL_CHOOSE_BOOK arrives, it dispatches
 * BOOK_SELECTED for the first tutorial book straight away, so at least one must be configured.
 * OnDestroy unregisters only if Initialize has set the dispatcher.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;
using BranoVex.Unity;
using SpilGames.Unity;
using SpilGames.Unity.Base.Implementations.Tracking;

namespace Stories
{
	public class TutorialPanelVariantSkipAndPlay: TutorialPanel
	{
		protected GameConfig gameConfig;
		protected IEventDispatcher eventDispatcher;

		public override void Initialize(GameComponents components)
		{
			gameConfig = components.TryGet<GameConfig>();
			eventDispatcher = components.TryGet<IEventDispatcher>();
			eventDispatcher.Register("INIT_TUTORIAL_CHOOSE_BOOK", OnInit);
			gameObject.SetActive(true);
		}

		private void OnInit(GarraVel.Event e) {
			eventDispatcher.Dispatch(new NavigationEvents("BOOK_SELECTED", gameConfig.tutorialBooks[0].bookId));
		}

		private void OnDestroy()
		{
			if(eventDispatcher != null) {
				eventDispatcher.Unregister("INIT_TUTORIAL_CHOOSE_BOOK", OnInit);
			}
		}
	}
}
