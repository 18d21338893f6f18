/*
 * Level selection screen: on entry it listens for go-to-main-menu and LEVEL_SELECTED events and
 * sets up the level selector with 20 levels. A chosen level's index is stored on the shared
 * StateMachine under LEVEL_INDEX, where GameplayState reads it, before the gameplay transition
 * fires.
 */
using GarraVel;
using UnityEngine;

using AppTemplateMaxi.Events;

using Event = GarraVel.Event;

namespace AppTemplateMaxi
{
	public class LevelSelectorState : State
	{
		public Transition goToMainMenu;
		public Transition goToGameplay;

		private LevelSelectorManager 		levelSelector;

		/// <summary>
		/// Fetched from GameComponents in OnFirstEnter and used here only as a key-value store for
		/// LEVEL_INDEX.
		/// </summary>
		private StateMachine				stateMachine;

		private GameComponents 				_gameComponents;
		private IEventDispatcher			_eventDispatcher;

		public LevelSelectorState(StateMachine machine, GameComponents gameComponents) : base(machine, "levelSelector")
		{
			 _gameComponents = gameComponents;
		}

		protected override void OnEnter()
		{
			base.OnEnter ();

			if(!IsActive) return;

			_eventDispatcher.Register("goToMainMenu", OnGoToMainMenu);
			_eventDispatcher.Register("LEVEL_SELECTED", OnGoToGameplay);

			InitLevelSelector();
		}

		protected override void OnFirstEnter ()
		{
			base.OnFirstEnter ();

			_eventDispatcher		= _gameComponents.Get<IEventDispatcher>();
			stateMachine			= _gameComponents.Get<StateMachine>();
		}
		
		protected void InitLevelSelector()
		{
			levelSelector = _gameComponents.Get<LevelSelectorManager>();

			levelSelector.InitLevels(20);
		}

		protected override void OnExit ()
		{
			_eventDispatcher.Unregister("goToMainMenu", OnGoToMainMenu);
			_eventDispatcher.Unregister("LEVEL_SELECTED", OnGoToGameplay);

			base.OnExit();
		}

		private void OnGoToMainMenu(Event generalEvent)
		{
			goToMainMenu.Perform();		
		}

		private void OnGoToGameplay(Event generalEvent)
		{
			// The LEVEL_SELECTED payload is expected to be a LevelSelectorEvent carrying
			// levelIndex.
			LevelSelectorEvent evt = generalEvent as LevelSelectorEvent;
			stateMachine.StoreValue("LEVEL_INDEX", evt.levelIndex);

			goToGameplay.Perform();
		}

	}
}
