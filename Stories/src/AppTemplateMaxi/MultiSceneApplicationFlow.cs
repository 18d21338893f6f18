/*
 * Builds the application's scene-to-scene state graph: eight states, eleven transitions and the
 * hooks that fire them. Every scene change goes through a LoadNextSceneState that passes through
 * LoadingScene on the way to its target. The main path runs start, initmainmenu, mainmenu,
 * initlevelselector, levelselector, initgameplay, gameplay. From gameplay it returns to
 * initlevelselector whether gameplay is left, won or lost. The level selector can also return to
 * the main menu, and the main menu can exit the application.
 */
using GarraVel;
using UnityEngine;

namespace AppTemplateMaxi
{
	public sealed class MultiSceneApplicationFlow : StateMachine
	{
		/// <summary>
		/// States are created first, transitions second and hooks last. Each transition needs both
		/// of its states to exist, each hook needs its transition, and readonly fields can only be
		/// assigned here.
		/// </summary>
		public MultiSceneApplicationFlow( GameComponents gameComponents )
		{
			//Define states.
			start = new InitState( this, "start", gameComponents );
			levelselector = new LevelSelectorState( this, gameComponents );
			// Every load state is given LoadingScene, a target scene and the same trailing
			// arguments true, 1.0f and 0.0f. The scroll-map flow changes those two numbers for its
			// level selector.
			initlevelselector = new LoadNextSceneState(this, "initlevelselector", "LoadingScene", "LevelSelectorScene", true, 1.0f, 0.0f, gameComponents);
			initgameplay = new LoadNextSceneState(this, "initgameplay", "LoadingScene", "GameplayScene", true, 1.0f, 0.0f, gameComponents);
			gameplay = new GameplayState( this, gameComponents );
			// applicationexit has no outgoing transition, so it ends the graph.
			applicationexit = new ApplicationExitState( this );
			mainmenu = new MainMenuState( this, gameComponents );
			initmainmenu = new LoadNextSceneState( this, "initmainmenu", "LoadingScene", "MainMenuScene", true, 1.0f, 0.0f, gameComponents );

			//Define transitions.
			transition_from_start_to_initmainmenu_onInitComplete = new Transition( start, initmainmenu );
			transition_from_mainmenu_to_initlevelselector_onGoToLevelSelector = new Transition( mainmenu, initlevelselector );
			transition_from_mainmenu_to_applicationexit_onApplicationExit = new Transition( mainmenu, applicationexit );
			transition_from_initmainmenu_to_mainmenu_onComplete = new Transition( initmainmenu, mainmenu );
			transition_from_gameplay_to_initlevelselector_onGoToLevelSelector = new Transition( gameplay, initlevelselector );
			// Win, lose and go-to-level-selector each get their own Transition object even though
			// all three lead to initlevelselector, so each hook holds a separate instance.
			transition_from_gameplay_to_initlevelselector_onGameplayWin = new Transition( gameplay, initlevelselector );
			transition_from_gameplay_to_initlevelselector_onGameplayLose = new Transition( gameplay, initlevelselector );
			transition_from_levelselector_to_initmainmenu_goToMainMenu = new Transition( levelselector, initmainmenu );
			transition_from_levelselector_to_initgameplay_goToGameplay = new Transition(levelselector, initgameplay );
			transition_from_initlevelselector_to_levelselector_onComplete = new Transition( initlevelselector, levelselector );
			transition_from_initgameplay_to_gameplay_onComplete = new Transition( initgameplay, gameplay );

			//Connect states with transitions.
			start.onInitComplete = transition_from_start_to_initmainmenu_onInitComplete;

			mainmenu.onGoToLevelSelector = transition_from_mainmenu_to_initlevelselector_onGoToLevelSelector;
			mainmenu.onApplicationExit = transition_from_mainmenu_to_applicationexit_onApplicationExit;

			initmainmenu.onComplete = transition_from_initmainmenu_to_mainmenu_onComplete;

			gameplay.onGoToLevelSelector = transition_from_gameplay_to_initlevelselector_onGoToLevelSelector;
			gameplay.onGameplayWin = transition_from_gameplay_to_initlevelselector_onGameplayWin;
			gameplay.onGameplayLose = transition_from_gameplay_to_initlevelselector_onGameplayLose;

			levelselector.goToMainMenu = transition_from_levelselector_to_initmainmenu_goToMainMenu;
			levelselector.goToGameplay = transition_from_levelselector_to_initgameplay_goToGameplay;

			initlevelselector.onComplete = transition_from_initlevelselector_to_levelselector_onComplete;

			initgameplay.onComplete = transition_from_initgameplay_to_gameplay_onComplete;
		}

		/// <summary>
		/// Public readonly fields expose each state and transition; they are set once in the
		/// constructor and never replaced.
		/// </summary>
		public readonly ApplicationExitState applicationexit;
		public readonly InitState start;
		public readonly MainMenuState mainmenu;
		public readonly LoadNextSceneState initmainmenu;
		public readonly GameplayState gameplay;
		public readonly LevelSelectorState levelselector;
		public readonly LoadNextSceneState initlevelselector;
		public readonly LoadNextSceneState initgameplay;

		public readonly Transition transition_from_start_to_initmainmenu_onInitComplete;
		public readonly Transition transition_from_mainmenu_to_initlevelselector_onGoToLevelSelector;
		public readonly Transition transition_from_mainmenu_to_applicationexit_onApplicationExit;
		public readonly Transition transition_from_initmainmenu_to_mainmenu_onComplete;
		public readonly Transition transition_from_gameplay_to_initlevelselector_onGoToLevelSelector;
		public readonly Transition transition_from_gameplay_to_initlevelselector_onGameplayWin;
		public readonly Transition transition_from_gameplay_to_initlevelselector_onGameplayLose;
		public readonly Transition transition_from_levelselector_to_initmainmenu_goToMainMenu;
		public readonly Transition transition_from_levelselector_to_initgameplay_goToGameplay;
		public readonly Transition transition_from_initlevelselector_to_levelselector_onComplete;
		public readonly Transition transition_from_initgameplay_to_gameplay_onComplete;
	}
}
