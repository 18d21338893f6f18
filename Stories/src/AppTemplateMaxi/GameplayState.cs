/*
 * Runs one level: on entry it reads the level index stored under LEVEL_INDEX on the shared
 * StateMachine, starts the HUD and gameplay music, and listens for navigation, win and lose
 * events. A win or loss increments a counter in the data store, then shows a result popup with
 * both totals, and the matching transition fires only after that popup is finished and closed.
 * OnEnter relies on the dispatcher, sound manager and data store fetched in OnFirstEnter, and
 * OnExit removes its registrations and switches back to menu music.
 */
using UnityEngine;

using GarraVel;
using GarraVel.SFX;
using AppTemplateMaxi.Events;

using Event = GarraVel.Event;

namespace AppTemplateMaxi
{
	public class GameplayState : State
	{

		public Transition onGoToLevelSelector;
		public Transition onGameplayWin;
		public Transition onGameplayLose;

		/// <summary>
		/// Set by the win and lose handlers before the popup is built, and read both by popup.Init
		/// and later by the onClosed callback to choose the transition.
		/// </summary>
		private bool levelWon;

		private GameComponents _gameComponents;
		private IEventDispatcher _eventDispatcher;
		private PopupManager _popupManager;
		private PopupFactory _popupFactory;
		private SoundManager _soundManager;
		private IDataStore _dataStore;

		public GameplayState(StateMachine machine, GameComponents gameComponents) : base (machine, "gameplay")
		{
			this._gameComponents = gameComponents;
		}
				
		protected override void OnEnter()
		{
			base.OnEnter();

			if(!IsActive) return;

			_popupManager	= _gameComponents.Get<PopupManager>();
			_popupFactory	= _gameComponents.Get<PopupFactory>();

			_eventDispatcher.Register("goToLevelSelector", OnGoToLevelSelector);
			_eventDispatcher.Register("gameplayWin", OnGamePlayWin);
			_eventDispatcher.Register("gameplayLose", OnGamePlayLose);

			StateMachine sessionData = _gameComponents.Get<StateMachine>();

			// Reads the value that the level selector or scroll map state stored under LEVEL_INDEX
			// just before moving here.
			int levelIndex = sessionData.PopStruct<int>("LEVEL_INDEX");
			_gameComponents.Get<GameplayHUD>().Init(levelIndex);

			_soundManager.PlayMusic<SampleSounds>(SampleSounds.MUSIC_GAMEPLAY, loop: true);
		}

		protected override void OnFirstEnter()
		{
			base.OnFirstEnter();

			_eventDispatcher		= _gameComponents.Get<IEventDispatcher>();
			_soundManager			= _gameComponents.Get<SoundManager>();
			_dataStore				= _gameComponents.Get<IDataStore>();
		}

		protected override void OnExit()
		{
			_eventDispatcher.Unregister("goToLevelSelector", OnGoToLevelSelector);
			_eventDispatcher.Unregister("gameplayWin", OnGamePlayWin);
			_eventDispatcher.Unregister("gameplayLose", OnGamePlayLose);

			_soundManager.PlayMusic<SampleSounds>(SampleSounds.MUSIC_MENU, loop: true);

			_popupManager	= null;
			_popupFactory	= null;
			base.OnExit ();
		}

		private void OnGoToLevelSelector(Event generalEvent)
		{
			onGoToLevelSelector.Perform	();
		}

		private void OnGamePlayWin(Event generalEvent)
		{
			levelWon = true;

			// Read, increment, write: a stored 4 becomes 5, which ShowResultPopup then reads back
			// as the win total.
			int winCount = _dataStore.GetInt("WIN_COUNT") + 1;
			_dataStore.SetInt("WIN_COUNT", winCount);

			ShowResultPopup();
			_soundManager.PlaySound<SampleSounds>(SampleSounds.VICTORY_SOUND);
		}

		private void OnGamePlayLose(Event generalEvent)
		{
			levelWon = false;

			int looseCount = _dataStore.GetInt("LOOSES_COUNT") + 1;
			_dataStore.SetInt("LOOSES_COUNT", looseCount);

			ShowResultPopup();
			_soundManager.PlaySound<SampleSounds>(SampleSounds.LOOSE_SOUND);
		}

		private void ShowResultPopup()
		{
			SampleResultPopup popup = _popupFactory.Create(PopupNames.SampleResultPopup.ToString()) as SampleResultPopup;
			
			int looses = _dataStore.GetInt("LOOSES_COUNT");
			int wins = _dataStore.GetInt("WIN_COUNT");

			popup.Init(levelWon, wins, looses);
			popup.onFinish	+= OnFinishLevel;
			popup.onRestart	+= OnRestartLevel;

			popup.Show(_popupManager);
		}

		private void OnFinishLevel(SampleResultPopup popup)
		{
			// The choice of transition waits until the popup reports it has closed, so the state
			// is not left while the popup is still shown.
			popup.onClosed += (Popup closedPopup) => 
			{
				if(levelWon)
				{
					onGameplayWin.Perform();
				}
				else
				{
					onGameplayLose.Perform();
				}
			};
		}

		private void OnRestartLevel(SampleResultPopup popup)
		{
		}
	}
}
