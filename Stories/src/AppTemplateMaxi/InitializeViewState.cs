/*
 * Base state that loads a named view through the IViewManager on every entry and performs its
 * onComplete transition once the load succeeds. The view manager is fetched from the game
 * components on first entry. At most one pending request is tracked in _viewLoadRequest, and
 * leaving the state disposes it so a late answer is ignored.
 */
using System;
using GarraVel;
using UnityEngine;

namespace AppTemplateMaxi
{

	/// <summary>
	/// State of the application which initializes the current game view.
	/// </summary>
	public class InitializeViewState : State {
	
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AppTemplateMaxi.InitializeViewState"/> class.
		/// </summary>
		public InitializeViewState(StateMachine machine, string stateName, string viewName, GameComponents gameComponents) :
		base(machine, stateName)
		{
			// Both arguments are checked here, so a misconfigured state fails when it is built,
			// not when it is entered.
			if (gameComponents == null)
				throw new ArgumentNullException("gameComponents");
			if (String.IsNullOrEmpty(viewName))
				throw new ArgumentNullException("viewName", "is null or empty");

			this._gameComponents = gameComponents;
			this._viewName = viewName;
		}

		#endregion

		#region Protected members

		protected override void OnEnter()
		{
			base.OnEnter();
			// If base.OnEnter left the state inactive, no load is started.
			if (!this.IsActive)
				return;

			this._viewLoadRequest = this._viewManager.LoadView(this._viewName);
			this._viewLoadRequest.Wait(this.OnViewLoad);
		}

		protected override void OnExit()
		{
			this.CancelLoadView();
			base.OnExit();
		}

		protected override void OnFirstEnter()
		{
			base.OnFirstEnter();

			// Get the view manager from the game components.
			this._viewManager = this._gameComponents.Get<IViewManager>();
		}

		private void CancelLoadView()
		{
			// The field is cleared before Dispose, so OnViewLoad, which compares its request
			// against the field, drops any answer from this request.
			var tempLoadRequest = this._viewLoadRequest;
			if (tempLoadRequest == null)
				return;
			this._viewLoadRequest = null;
			tempLoadRequest.Dispose();
		}

		protected void OnViewLoad(AsyncRequest request)
		{
			// A request that was cancelled or replaced no longer matches the field and is ignored.
			// A request that has neither succeeded nor failed has no effect.
			if (this._viewLoadRequest != request)
				return;
			this._viewLoadRequest = null;

			if (request.IsSucceed)
			{
				this.onComplete.Perform();
			}
			else if (request.IsFailed)
			{
				throw new Exception(request.FailDescription);
			}
		}

		#endregion

		#region Variables	

		public Transition onComplete;

		protected readonly string _viewName;
		protected GameComponents _gameComponents;
		protected IViewManager _viewManager;
		protected AsyncRequest _viewLoadRequest;
		private ILogger _logger;

		#endregion

	}

}
