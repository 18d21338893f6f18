/*
 * Runs the login command on entry and, once it reports completion, routes to the next screen. The
 * book tutorial screen comes first when the player has not seen it and tutorial books are
 * configured; otherwise the saved current screen is restored. Chapter viewer and gameplay are
 * resumed only for a book that exists in the config and is not hidden from the book viewer, with
 * the needed data stored on the parent under CHAPTER_VIEWER_DATA or GAMEPLAY_DATA; failing that,
 * the book viewer opens.
 */
using GarraVel;
using UnityEngine;

namespace Stories {
	public class LoginState : State {
		protected GameComponents _gameComponents;
		protected GameConfig _gameConfig;

		protected IEventDispatcher _eventDispatcher;

		public Transition onGoToBookViewer;
		public Transition onGoToChapterViewer;
		public Transition onGoToCGameplay;
		public Transition onShowTutorialScreen;
		
		protected GameStateDataSynchronizer dataSynchronizer;
		protected LoginProcessCommand loginCommand;
		
		public LoginState( StateMachine machine, GameComponents gameComponents ) : base( machine, "Login" ) {
			_gameComponents = gameComponents;
		}

		protected override void OnFirstEnter() {
			base.OnFirstEnter();
			
			_eventDispatcher = _gameComponents.Get<IEventDispatcher>();
			_gameConfig = _gameComponents.TryGet<GameConfig>();
			dataSynchronizer = _gameComponents.Get<GameStateDataSynchronizer>();
		}

		protected override void OnEnter(){
			base.OnEnter();

			Debug.Log("LOAD TIME: Login started "+Time.realtimeSinceStartup);
			LoginProcessCommand processCommand = new LoginProcessCommand(_gameComponents);
			processCommand.onLoginCompleted += OnLoginCompleted;
			processCommand.Execute();
		}

		protected override void OnExit() {
			base.OnExit();
		}
		
		protected void OnLoginCompleted(bool isFBLogin) {
			Debug.Log("LOAD TIME: Login ended "+Time.realtimeSinceStartup);
			// Routing ends here when the tutorial is shown; TutorialChooseBookState sets
			// bookTuturialScreen, so later logins skip this branch.
			if ( dataSynchronizer != null && !dataSynchronizer.data.tutorialData.bookTuturialScreen && _gameConfig.tutorialBooks != null && _gameConfig.tutorialBooks.Count > 0 ) {
				onShowTutorialScreen.Perform();
				return;
			}
			
			// A screen value not listed here performs no transition; NONE is treated like the book
			// viewer.
			switch ( dataSynchronizer.data.currentScreenData.currentScreen ) {
				case GameScreen.NONE:
				case GameScreen.BOOK_VIEWER:
					onGoToBookViewer.Perform();
					break;
				
				case GameScreen.CHAPTER_VIEWER:
					if ( _gameConfig.GetBook(dataSynchronizer.data.currentScreenData.bookId) != null && !_gameConfig.GetBook(dataSynchronizer.data.currentScreenData.bookId).hideInBookViewer ) {
						ChapterViewerStateData chapterViewerData = new ChapterViewerStateData(dataSynchronizer.data.currentScreenData.bookId, -1);
						parent.StoreValue("CHAPTER_VIEWER_DATA", chapterViewerData);
						onGoToChapterViewer.Perform();
					} else {
						onGoToBookViewer.Perform();
					}
					return;

				case GameScreen.GAMEPLAY:
					{
						// Gameplay resumes only when saved state has data for the saved chapter;
						// without it the player lands in that book's chapter viewer instead.
						if ( dataSynchronizer.data != null && dataSynchronizer.data.GetBook(dataSynchronizer.data.currentScreenData.bookId, false) != null 
						     && dataSynchronizer.data.GetBook(dataSynchronizer.data.currentScreenData.bookId, false).GetChapterData(dataSynchronizer.data.currentScreenData.chapter, false, true) != null ) {
							// Resumes without restart, since GameplayStateData defaults restart to
							// false.
							if ( _gameConfig.GetBook(dataSynchronizer.data.currentScreenData.bookId) != null && !_gameConfig.GetBook(dataSynchronizer.data.currentScreenData.bookId).hideInBookViewer ) {
								GameplayStateData tuturialGameplayData = new GameplayStateData(dataSynchronizer.data.currentScreenData.bookId, dataSynchronizer.data.currentScreenData.chapter);
								parent.StoreValue("GAMEPLAY_DATA", tuturialGameplayData);
								onGoToCGameplay.Perform();	
							} else {
								onGoToBookViewer.Perform();
							}	
							return;
						} else {
							if ( _gameConfig.GetBook(dataSynchronizer.data.currentScreenData.bookId) != null && !_gameConfig.GetBook(dataSynchronizer.data.currentScreenData.bookId).hideInBookViewer ) {
								ChapterViewerStateData chapterViewerData = new ChapterViewerStateData(dataSynchronizer.data.currentScreenData.bookId, -1);
								parent.StoreValue("CHAPTER_VIEWER_DATA", chapterViewerData);
								onGoToChapterViewer.Perform();	
							} else {
								onGoToBookViewer.Perform();
							}	
							return;
						}
					}
			}
		}
	}
}
