/*
 * Level selection on a scrollable map: on entry it listens for menu and level-selected events and
 * opens the map at the last played level read from the data store. Choosing a level stores its
 * index on the shared StateMachine for GameplayState, animates the map to that level, and moves to
 * gameplay only when the navigation calls back. On exit the map is cleaned, and the call is told
 * whether the application type is SINGLE_SCENE.
 */
using GarraVel;
using UnityEngine;

using AppTemplateMaxi.Events;

using Event = GarraVel.Event;

namespace AppTemplateMaxi
{
	public class ScrollMapState : State
	{
		public Transition goToMainMenu;
		public Transition goToGameplay;

		private GameComponents 		_gameComponents;
		private IEventDispatcher	_eventDispatcher;

		private StateMachine		stateMachine;
		private SessionData			sessionData;
		private ScrollMapManager	scrollMapManager;
		private IDataStore			dataStore;

		/// <summary>
		/// Set on the first level selection and cleared on each entry, so events that arrive during
		/// the navigation animation are ignored.
		/// </summary>
		private bool lockInput;

		public ScrollMapState(StateMachine machine, GameComponents gameComponents) : base(machine, "scrollMap")
		{
			_gameComponents = gameComponents;
		}

		protected override void OnFirstEnter()
		{
			base.OnFirstEnter();

			_eventDispatcher	= _gameComponents.Get<IEventDispatcher>();
			stateMachine		= _gameComponents.Get<StateMachine>();
			dataStore			= _gameComponents.Get<IDataStore>();
			sessionData			= _gameComponents.Get<SessionData>();
		}

		protected override void OnEnter()
		{
			base.OnEnter();

			if(!IsActive) return;

			_eventDispatcher.Register("goToMainMenu", OnGoToMainMenu);
			_eventDispatcher.Register("LEVEL_SELECTED", OnGoToGameplay);

			scrollMapManager = _gameComponents.Get<ScrollMapManager>();

			scrollMapManager.Init(dataStore.GetInt("LAST_PLAYED_LEVEL"));

			lockInput = false;
		}

		protected override void OnExit()
		{
			_eventDispatcher.Unregister("goToMainMenu", OnGoToMainMenu);
			_eventDispatcher.Unregister("LEVEL_SELECTED", OnGoToGameplay);

			bool useLoadedSprites = sessionData.applicationType == Bootstrap.ApplicationType.SINGLE_SCENE;

			scrollMapManager.Clean(useLoadedSprites);

			base.OnExit();
		}

		private void OnGoToMainMenu(Event generalEvent)
		{
			if(lockInput) return;
			
			goToMainMenu.Perform();		
		}

		private void OnGoToGameplay(Event generalEvent)
		{
			if(lockInput) return;
			lockInput = true;

			LevelSelectorEvent evt = generalEvent as LevelSelectorEvent;
			stateMachine.StoreValue("LEVEL_INDEX", evt.levelIndex);

			scrollMapManager.NavigateToLevel
			(
				evt.levelIndex, 
				() =>
				{
					goToGameplay.Perform();		
				}
			);

			// Saved before navigation finishes, so the next entry opens the map at this level.
			dataStore.SetInt("LAST_PLAYED_LEVEL", evt.levelIndex);
		}
	}
}
