/*
 * Main menu state: on entry it listens for go-to-level-selector and quit events and plays looping
 * menu music, and each event simply performs the matching transition. The dispatcher and sound
 * manager are fetched in OnFirstEnter, and OnEnter depends on them.
 */
using UnityEngine;

using GarraVel;
using GarraVel.SFX;
using AppTemplateMaxi.Events;

using Event = GarraVel.Event;

namespace AppTemplateMaxi
{
	public class MainMenuState : State
	{
		public Transition onGoToLevelSelector;
		public Transition onApplicationExit;

		
		private readonly GameComponents _gameComponents;


		private IEventDispatcher _eventDispatcher;
		private SoundManager _soundManager;

		public MainMenuState(StateMachine machine, GameComponents gameComponents) : base(machine, "mainMenu")
		{
			_gameComponents = gameComponents;
		}

		protected override void OnEnter()
		{
			base.OnEnter();

			if(!IsActive) return;

			// Registered on each active entry; each registration is paired with the Unregister in
			// OnExit, so the handlers do not keep firing after the menu is left.
			_eventDispatcher.Register("goToLevelSelector", OnGoToLevelSelector);
			_eventDispatcher.Register("quitApplication", OnQuitApplication);

			_soundManager.PlayMusic<SampleSounds>(SampleSounds.MUSIC_MENU, loop: true);
		}

		private void OnBundleLoaded(IAssetBundle ab)
		{
			string[] array = ab.GetAllAssetNames();
			Debug.Log(array[0]);
		}

		protected override void OnFirstEnter()
		{
			base.OnFirstEnter();

			_eventDispatcher		= _gameComponents.Get<IEventDispatcher>();
			_soundManager			= _gameComponents.Get<SoundManager>();
		}

		protected override void OnExit()
		{
			_eventDispatcher.Unregister("goToLevelSelector", OnGoToLevelSelector);
			_eventDispatcher.Unregister("quitApplication", OnQuitApplication);

			base.OnExit();
		}

		private void OnGoToLevelSelector(Event generalEvent)
		{
			onGoToLevelSelector.Perform();
		}

		private void OnQuitApplication(Event generalEvent)
		{
			onApplicationExit.Perform();
		}
	}
}
