/*
 * A state that, on entering, switches the ViewManager to the view named at construction and
 * performs onComplete at once.
 */
namespace Stories
{
	using UnityEngine;
	using GarraVel;

	public class InitializeViewState : State
	{
		public Transition onComplete;

		protected GameComponents gameComponents;
		protected string viewName;
		protected ViewManager viewManager;

		public InitializeViewState(StateMachine machine, string stateName, string viewName, GameComponents gameComponents)
			: base(machine, stateName)
		{
			this.gameComponents = gameComponents;
			this.viewName = viewName;
		}

		protected override void OnEnter()
		{
			base.OnEnter();

			InitViewManager();
			viewManager.SwitchView(viewName);

			onComplete.Perform();
		}

		protected void InitViewManager()
		{
			// Looked up on each entry, not in the constructor.
			viewManager = gameComponents.TryGet<ViewManager>();
		}

		protected override void OnExit()
		{
			base.OnExit();
		}
	}
}
