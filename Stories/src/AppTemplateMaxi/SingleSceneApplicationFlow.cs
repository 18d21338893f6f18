/*
 * Wires the app's screens into one state machine: start leads to the main menu, the main menu to
 * the level selector or to exit, the level selector to gameplay or back to the menu, and gameplay
 * back to the level selector. Every screen is reached through an InitializeViewState named after
 * its view, which fires onComplete to enter the screen state itself. Each transition is built from
 * a source and a target state and then stored in the source state's Transition field, which that
 * state performs when its event arrives.
 */
using UnityEngine;

using GarraVel;
using AppTemplateMaxi.Events;

namespace AppTemplateMaxi
{
	public sealed class SingleSceneApplicationFlow : StateMachine
	{
		/// <summary>
		/// States in the graph; the three InitializeViewState instances differ only in state name
		/// and view name.
		/// </summary>
		public readonly InitState				start;
		public readonly InitializeViewState		initlevelselector;
		public readonly LevelSelectorState		levelselector;
		public readonly InitializeViewState		initgameplay;
		public readonly GameplayState			gameplay;
		public readonly InitializeViewState		initmainmenu;
		public readonly MainMenuState			mainmenu;
		public readonly ApplicationExitState	applicationexit;

		/// <summary>
		/// Names read from source, to target, on trigger; the win, lose and go-to-level-selector
		/// exits from gameplay are separate objects with the same target.
		/// </summary>
		public readonly Transition transition_from_start_to_initmainmenu_onInitComplete;
		public readonly Transition transition_from_initmainmenu_to_mainmenu_onComplete;
		public readonly Transition transition_from_gameplay_to_initlevelselector_onGoToLevelSelector;
		public readonly Transition transition_from_gameplay_to_initlevelselector_onGameplayWin;
		public readonly Transition transition_from_gameplay_to_initlevelselector_onGameplayLose;
		public readonly Transition transition_from_initgameplay_to_gameplay_onComplete;
		public readonly Transition transition_from_initlevelselector_to_levelselector_onComplete;
		public readonly Transition transition_from_mainmenu_to_initlevelselector_onGoToLevelSelector;
		public readonly Transition transition_from_mainmenu_to_applicationexit_onApplicationExit;
		public readonly Transition transition_from_levelselector_to_initmainmenu_goToMainMenu;
		public readonly Transition transition_from_levelselector_to_initgameplay_goToGameplay;

		public SingleSceneApplicationFlow(GameComponents gameComponents)
		{
			// All states are created before any transition, because each Transition takes its
			// source and target as arguments.
			start				= new InitState			(this, "start", gameComponents);
			initlevelselector	= new InitializeViewState(this, "initlevelselector", "LevelSelector", gameComponents);
			mainmenu			= new MainMenuState		(this, gameComponents);
			levelselector		= new LevelSelectorState(this, gameComponents);
			initgameplay		= new InitializeViewState(this, "initgameplay",	"Gameplay", gameComponents);
			applicationexit		= new ApplicationExitState(this);
			initmainmenu		= new InitializeViewState(this, "initmainmenu", "MainMenu", gameComponents);
			gameplay			= new GameplayState		(this, gameComponents);

			transition_from_start_to_initmainmenu_onInitComplete					= new Transition(start, initmainmenu, null);
			transition_from_initmainmenu_to_mainmenu_onComplete						= new Transition(initmainmenu, mainmenu, null);
			// Three transitions leave gameplay for initlevelselector, so winning, losing and
			// leaving all return to the same screen.
			transition_from_gameplay_to_initlevelselector_onGoToLevelSelector		= new Transition(gameplay, initlevelselector, null);
			transition_from_gameplay_to_initlevelselector_onGameplayWin				= new Transition(gameplay, initlevelselector, null);
			transition_from_gameplay_to_initlevelselector_onGameplayLose			= new Transition(gameplay, initlevelselector, null);
			transition_from_initgameplay_to_gameplay_onComplete						= new Transition(initgameplay, gameplay, null);
			transition_from_initlevelselector_to_levelselector_onComplete			= new Transition(initlevelselector, levelselector, null);
			transition_from_mainmenu_to_initlevelselector_onGoToLevelSelector		= new Transition(mainmenu, initlevelselector, null);
			transition_from_mainmenu_to_applicationexit_onApplicationExit			= new Transition(mainmenu, applicationexit, null);
			transition_from_levelselector_to_initmainmenu_goToMainMenu				= new Transition(levelselector, initmainmenu, null);
			transition_from_levelselector_to_initgameplay_goToGameplay				= new Transition(levelselector, initgameplay, null);

			// Hooks each transition into the field its source state performs; a field left unset
			// would leave that state with nothing to perform when its event arrives.
			start.onInitComplete							= transition_from_start_to_initmainmenu_onInitComplete;
			initmainmenu.onComplete							= transition_from_initmainmenu_to_mainmenu_onComplete;
			gameplay.onGoToLevelSelector					= transition_from_gameplay_to_initlevelselector_onGoToLevelSelector;
			gameplay.onGameplayWin							= transition_from_gameplay_to_initlevelselector_onGameplayWin;
			gameplay.onGameplayLose							= transition_from_gameplay_to_initlevelselector_onGameplayLose;
			initgameplay.onComplete							= transition_from_initgameplay_to_gameplay_onComplete;
			initlevelselector.onComplete					= transition_from_initlevelselector_to_levelselector_onComplete;
			mainmenu.onGoToLevelSelector					= transition_from_mainmenu_to_initlevelselector_onGoToLevelSelector;
			mainmenu.onApplicationExit						= transition_from_mainmenu_to_applicationexit_onApplicationExit;
			levelselector.goToMainMenu						= transition_from_levelselector_to_initmainmenu_goToMainMenu;
			levelselector.goToGameplay						= transition_from_levelselector_to_initgameplay_goToGameplay;

		}

	}
}
