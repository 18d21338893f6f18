/*
 * Builds the menu, gameplay and exit graph of SingleSceneApplicationFlow with a scroll map in
 * place of the level selector: start leads to the main menu, the menu to the scroll map or to
 * exit, the scroll map to gameplay or back to the menu, and gameplay back to the scroll map. The
 * scroll map is prepared by an InitalizeScrollMapState for the ScrollMapScreen view, while the
 * other screens use InitializeViewState. States are created first, then the transitions between
 * them, and then each transition is assigned to the field its source state performs.
 */
using UnityEngine;

using GarraVel;
using AppTemplateMaxi.Events;

namespace AppTemplateMaxi
{
	public sealed class SingleSceneScrollMapApplicationFlow : StateMachine
	{
		/// <summary>
		/// The scroll map pair takes the place of the level selector pair, while GameplayState and
		/// MainMenuState are reused, so their level-selector triggers now point at initscrollmap.
		/// </summary>
		public readonly ApplicationExitState		applicationexit;
		public readonly GameplayState				gameplay;
		public readonly InitializeViewState			initgameplay;
		public readonly MainMenuState				mainmenu;
		public readonly InitState					start;
		public readonly InitializeViewState			initmainmenu;
		public readonly InitalizeScrollMapState		initscrollmap;
		public readonly ScrollMapState				scrollmap;	

		public readonly Transition	transition_from_gameplay_to_initscrollmap_onGoToLevelSelector;
		public readonly Transition	transition_from_gameplay_to_initscrollmap_onGameplayWin;
		public readonly Transition	transition_from_gameplay_to_initscrollmap_onGameplayLose;
		public readonly Transition	transition_from_initgameplay_to_gameplay_onComplete;
		public readonly Transition	transition_from_mainmenu_to_initscrollmap_onGoToLevelSelector;
		public readonly Transition	transition_from_mainmenu_to_applicationexit_onApplicationExit;
		public readonly Transition	transition_from_start_to_initmainmenu_onInitComplete;
		public readonly Transition	transition_from_initmainmenu_to_mainmenu_onComplete;
		public readonly Transition	transition_from_initscrollmap_to_scrollmap_onComplete;
		public readonly Transition	transition_from_scrollmap_to_initmainmenu_goToMainMenu;
		public readonly Transition	transition_from_scrollmap_to_initgameplay_goToGameplay;

		public SingleSceneScrollMapApplicationFlow(GameComponents gameComponents)
		{
			
			// States must exist before the transitions below, which take them as source and
			// target.
			start				= new InitState				(this, "start",			gameComponents);
			initmainmenu		= new InitializeViewState	(this, "initmainmenu",	"MainMenu",			gameComponents);
			scrollmap			= new ScrollMapState		(this, gameComponents);
			initscrollmap		= new InitalizeScrollMapState	(this, "initscrollmap",	"ScrollMapScreen",	gameComponents);
			gameplay			= new GameplayState			(this, gameComponents);
			applicationexit		= new ApplicationExitState	(this);
			mainmenu			= new MainMenuState			(this, gameComponents);
			initgameplay		= new InitializeViewState	(this, "initgameplay",	"Gameplay",			gameComponents);

			// All three gameplay exits re-enter initscrollmap, so the map opens again at
			// LAST_PLAYED_LEVEL, the level just played.
			transition_from_gameplay_to_initscrollmap_onGoToLevelSelector		= new Transition(gameplay, initscrollmap, null);
			transition_from_gameplay_to_initscrollmap_onGameplayWin				= new Transition(gameplay, initscrollmap, null);
			transition_from_gameplay_to_initscrollmap_onGameplayLose			= new Transition(gameplay, initscrollmap, null);
			transition_from_initgameplay_to_gameplay_onComplete					= new Transition(initgameplay, gameplay, null);
			transition_from_mainmenu_to_initscrollmap_onGoToLevelSelector		= new Transition(mainmenu, initscrollmap, null);
			transition_from_mainmenu_to_applicationexit_onApplicationExit		= new Transition(mainmenu, applicationexit, null);
			transition_from_start_to_initmainmenu_onInitComplete				= new Transition(start, initmainmenu, null);
			transition_from_initmainmenu_to_mainmenu_onComplete					= new Transition(initmainmenu, mainmenu, null);
			transition_from_initscrollmap_to_scrollmap_onComplete				= new Transition(initscrollmap, scrollmap, null);
			transition_from_scrollmap_to_initmainmenu_goToMainMenu				= new Transition(scrollmap, initmainmenu, null);
			transition_from_scrollmap_to_initgameplay_goToGameplay				= new Transition(scrollmap, initgameplay, null);

			// The gameplay and main menu fields keep their level-selector names but are bound to
			// scroll map transitions here.
			gameplay.onGoToLevelSelector					= transition_from_gameplay_to_initscrollmap_onGoToLevelSelector;
			gameplay.onGameplayWin							= transition_from_gameplay_to_initscrollmap_onGameplayWin;
			gameplay.onGameplayLose							= transition_from_gameplay_to_initscrollmap_onGameplayLose;
			initgameplay.onComplete							= transition_from_initgameplay_to_gameplay_onComplete;
			mainmenu.onGoToLevelSelector					= transition_from_mainmenu_to_initscrollmap_onGoToLevelSelector;
			mainmenu.onApplicationExit						= transition_from_mainmenu_to_applicationexit_onApplicationExit;
			start.onInitComplete							= transition_from_start_to_initmainmenu_onInitComplete;
			initmainmenu.onComplete							= transition_from_initmainmenu_to_mainmenu_onComplete;
			initscrollmap.onComplete						= transition_from_initscrollmap_to_scrollmap_onComplete;
			scrollmap.goToMainMenu							= transition_from_scrollmap_to_initmainmenu_goToMainMenu;
			// ScrollMapState performs this only from the callback of its map navigation, not at
			// the moment a level is selected.
			scrollmap.goToGameplay							= transition_from_scrollmap_to_initgameplay_goToGameplay;
		}
	}
}
