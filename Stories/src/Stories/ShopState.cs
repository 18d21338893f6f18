/*
 * Runs the store screen: on entry it shows in-app purchases, listens for BACK and GO_TO_LIBRARY,
 * and saves BOOK_VIEWER as the current screen so a later login resumes at the book viewer. Leaving
 * returns to the screen named in StoreStateData, if one was stored, and that entry is popped so it
 * cannot steer a later visit.
 */
using GarraVel;
using Stories.Store;
using SpilGames.Unity.Base.Implementations.Tracking;
using UnityEngine;

namespace Stories {
	/// <summary>
	/// Names the screen that opened the store; ShopState.OnBack matches the strings Book Viewer,
	/// ChapterViewer and TokenChapter.
	/// </summary>
	public class StoreStateData {
		public const string STORE_TRANSITION_DATA = "STORE_TRANSITION_DATA";
		public string originName;
		
		public StoreStateData( string originName ) {
			this.originName = originName;
		}
	}
	
	public class ShopState : State {
		public Transition onGoToBookViewer;
		public Transition onGoToChapterViewer;
		public Transition onGoToTokenChapterScreen;
		
		protected IEventDispatcher _eventDispatcher;
		protected GameComponents _gameComponents;
		
		protected UIStoreViewer _storeViewer;
		protected PopupManager _popupManager;
		protected GameStateDataSynchronizer dataSynchronizer;
		
		public ShopState( StateMachine machine, GameComponents gameComponents ) : base( machine, "StoreViewer") {
			_gameComponents = gameComponents;
		}
		
		protected override void OnFirstEnter() {
			base.OnFirstEnter();

			_eventDispatcher = _gameComponents.Get<IEventDispatcher>();
			dataSynchronizer = _gameComponents.Get<GameStateDataSynchronizer>();
		}
		
		protected override void OnEnter() {
			base.OnEnter();
		
			_storeViewer = _gameComponents.Get<UIStoreViewer>();
			_popupManager = _gameComponents.Get<PopupManager>();
			
			_storeViewer.ShowIAPs();

			_eventDispatcher.Register("BACK", OnBack);
			_eventDispatcher.Register("GO_TO_LIBRARY", OnGoToLibrary);
			
			dataSynchronizer.data.currentScreenData.currentScreen = GameScreen.BOOK_VIEWER;
			dataSynchronizer.SetDirty();
		}
		
		private void OnGoToLibrary(Event obj) {
			StoreStateData data = parent.GetObject<StoreStateData>(StoreStateData.STORE_TRANSITION_DATA);
			if ( data != null ) {
				// The origin is dropped even though the library is the destination, so it does not
				// linger for the next store visit.
				parent.PopObject<StoreStateData>(StoreStateData.STORE_TRANSITION_DATA);
			}
			onGoToBookViewer.Perform();
		}
		
		protected void OnBack( Event e ) {
			// BACK is ignored while any popup is shown.
			if ( _popupManager.CurrentPopup != null ) {
				return;
			}
			
			StoreStateData data = parent.GetObject<StoreStateData>(StoreStateData.STORE_TRANSITION_DATA);
			if ( data != null ) {
				switch ( data.originName ) {
					case "Book Viewer":
						onGoToBookViewer.Perform();
						break;
					case "ChapterViewer":
						onGoToChapterViewer.Perform();
						break;
					case "TokenChapter":
						onGoToTokenChapterScreen.Perform();
						break;
					// Unknown origins go to the book viewer, as does a missing StoreStateData.
					default:
						onGoToBookViewer.Perform();
						break;
				}
				
				parent.PopObject<StoreStateData>(StoreStateData.STORE_TRANSITION_DATA);
			} else {
				onGoToBookViewer.Perform();
			}
		}
		
		protected override void OnExit() {
			base.OnExit();

			// Pairs with the registrations made in OnEnter; the handlers stay attached until this
			// runs.
			_eventDispatcher.Unregister("BACK", OnBack);
			_eventDispatcher.Unregister("GO_TO_LIBRARY", OnGoToLibrary);
		}
	}
}
