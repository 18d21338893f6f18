/*
 * Builds the same eight-state, eleven-transition graph as the plain multi-scene flow, with a
 * different level-selector step. Here levelselector is a ScrollMapState, and initlevelselector
 * loads ScrollMapScene with 0.4f and 0.6f as its trailing numbers instead of 1.0f and 0.0f.
 * Control moves from start through initmainmenu to mainmenu, then to the scroll map through its
 * load state, then into gameplay through initgameplay. Every way out of gameplay returns to the
 * scroll map's load state.
 */
using GarraVel;
using UnityEngine;

namespace AppTemplateMaxi
{
    public sealed class MultiSceneScrollMapApplicationFlow : StateMachine
    {
        /// <summary>
        /// The order matters: states come before the transitions that point at them, and
        /// transitions come before the hooks that fire them. Assigning a hook any earlier would
        /// store a null readonly field.
        /// </summary>
        public MultiSceneScrollMapApplicationFlow(GameComponents gameComponents)
        {
			//Define states.
            start = new InitState(this, "start", gameComponents);
            initgameplay = new LoadNextSceneState(this, "initgameplay", "LoadingScene", "GameplayScene", true, 1.0f, 0.0f, gameComponents);
            // levelselector keeps the same hook names as in the other flow, goToMainMenu and
            // goToGameplay, although its type here is ScrollMapState.
            levelselector = new ScrollMapState(this, gameComponents);
            // Of the three load states, only this one uses 0.4f and 0.6f; the other two pass 1.0f
            // and 0.0f.
            initlevelselector = new LoadNextSceneState(this, "initlevelselector", "LoadingScene", "ScrollMapScene", true, 0.4f, 0.6f, gameComponents);
            initmainmenu = new LoadNextSceneState(this, "initmainmenu", "LoadingScene", "MainMenuScene", true, 1.0f, 0.0f, gameComponents);
            // applicationexit is reachable only from mainmenu and has no outgoing transition.
            applicationexit = new ApplicationExitState(this);
            mainmenu = new MainMenuState(this, gameComponents);
            gameplay = new GameplayState(this, gameComponents);

			//Define transitions.
            transition_from_start_to_initmainmenu_onInitComplete = new Transition(start, initmainmenu);
            transition_from_mainmenu_to_initlevelselector_onGoToLevelSelector = new Transition(mainmenu, initlevelselector);
            transition_from_mainmenu_to_applicationexit_onApplicationExit = new Transition(mainmenu, applicationexit);
            // Leaving, winning and losing gameplay use three separate Transition objects with the
            // same endpoints, so each outcome has its own hook.
            transition_from_gameplay_to_initlevelselector_onGoToLevelSelector = new Transition(gameplay, initlevelselector);
            transition_from_gameplay_to_initlevelselector_onGameplayWin = new Transition(gameplay, initlevelselector);
            transition_from_gameplay_to_initlevelselector_onGameplayLose = new Transition(gameplay, initlevelselector);
			transition_from_initmainmenu_to_mainmenu_onComplete = new Transition(initmainmenu, mainmenu);
            transition_from_initgameplay_to_gameplay_onComplete = new Transition(initgameplay, gameplay);
            transition_from_levelselector_to_initmainmenu_goToMainMenu = new Transition(levelselector, initmainmenu);
            transition_from_levelselector_to_initgameplay_goToGameplay = new Transition(levelselector, initgameplay);
            transition_from_initlevelselector_to_levelselector_onComplete = new Transition(initlevelselector, levelselector);

			//Connect states with transitions.
            start.onInitComplete = transition_from_start_to_initmainmenu_onInitComplete;
            mainmenu.onGoToLevelSelector = transition_from_mainmenu_to_initlevelselector_onGoToLevelSelector;
            mainmenu.onApplicationExit = transition_from_mainmenu_to_applicationexit_onApplicationExit;
            gameplay.onGoToLevelSelector = transition_from_gameplay_to_initlevelselector_onGoToLevelSelector;
            gameplay.onGameplayWin = transition_from_gameplay_to_initlevelselector_onGameplayWin;
            gameplay.onGameplayLose = transition_from_gameplay_to_initlevelselector_onGameplayLose;
			initmainmenu.onComplete = transition_from_initmainmenu_to_mainmenu_onComplete;
			initgameplay.onComplete = transition_from_initgameplay_to_gameplay_onComplete;
            levelselector.goToMainMenu = transition_from_levelselector_to_initmainmenu_goToMainMenu;
            levelselector.goToGameplay = transition_from_levelselector_to_initgameplay_goToGameplay;
            initlevelselector.onComplete = transition_from_initlevelselector_to_levelselector_onComplete;
        }

        /// <summary>
        /// These fields are set once in the constructor and never reassigned, and callers can reach
        /// any state or transition through them.
        /// </summary>
        public readonly ApplicationExitState applicationexit;
        public readonly InitState start;
        public readonly MainMenuState mainmenu;
        public readonly GameplayState gameplay;
        public readonly LoadNextSceneState initmainmenu;
        public readonly LoadNextSceneState initgameplay;
        public readonly ScrollMapState levelselector;
        public readonly LoadNextSceneState initlevelselector;

        /// <summary>
        /// Each name spells out where the transition starts, where it ends and which hook fires it.
        /// </summary>
        public readonly Transition transition_from_start_to_initmainmenu_onInitComplete;
        public readonly Transition transition_from_mainmenu_to_initlevelselector_onGoToLevelSelector;
        public readonly Transition transition_from_mainmenu_to_applicationexit_onApplicationExit;
        public readonly Transition transition_from_gameplay_to_initlevelselector_onGoToLevelSelector;
        public readonly Transition transition_from_gameplay_to_initlevelselector_onGameplayWin;
        public readonly Transition transition_from_gameplay_to_initlevelselector_onGameplayLose;
		public readonly Transition transition_from_initmainmenu_to_mainmenu_onComplete;
        public readonly Transition transition_from_initgameplay_to_gameplay_onComplete;
        public readonly Transition transition_from_levelselector_to_initmainmenu_goToMainMenu;
        public readonly Transition transition_from_levelselector_to_initgameplay_goToGameplay;
        public readonly Transition transition_from_initlevelselector_to_levelselector_onComplete;
    }
}
