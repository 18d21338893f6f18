/*
 * Makes a state that builds the scroll map first and only then loads the named view. The
 * constructor creates a ScrollMapInitializationStrategy for the active scene and subscribes to its
 * finish event. OnEnter starts the strategy at the stored last played level, and OnUpdate polls it
 * on each tick. When loading finishes, the map is registered as a game component, and the view
 * request then completes through the inherited OnViewLoad.
 */
using System;
using GarraVel;
using GarraVel.AssetBundles;
using GarraVel.LevelSelection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace AppTemplateMaxi
{
	/// <summary>
	/// State of the application which initializes the current game view.
	/// </summary>
	public class InitalizeScrollMapState : InitializeViewState
	{

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AppTemplateMaxi.InitalizeScrollMapState"/> class.
		/// </summary>
		public InitalizeScrollMapState(StateMachine machine, string stateName, string viewName, GameComponents gameComponents) 
		: base(machine, stateName, viewName, gameComponents)
		{
            this.assetBundleManager = gameComponents.Get<IAssetBundleManager>();
            this.dataStore = gameComponents.Get<IDataStore>();
            this.scrollMapInit = new ScrollMapInitializationStrategy(
                this.assetBundleManager, 
                SceneManager.GetActiveScene(),
                true
            );

            this.scrollMapInit.onFinish += this.OnFinishLoading;
		}

		/// <summary>
		/// Unlike the base OnEnter, this does not load the view; view loading waits until
		/// OnFinishLoading runs.
		/// </summary>
		protected override void OnEnter()
		{
            this.scrollMapInit.Init(this.dataStore.GetInt("LAST_PLAYED_LEVEL"));
            if (onEnter != null)
                onEnter();
		}

		protected void OnFinishLoading()
		{
			// Registering the map before the view loads lets ScrollMapManager.Init find it through
			// TryGet<ScrollMap>.
			this._gameComponents.Register(this.scrollMapInit.scrollMap);
			this._viewLoadRequest = this._viewManager.LoadView(this._viewName);
			this._viewLoadRequest.Wait(this.OnViewLoad);
		}

        protected override void OnUpdate()
        {
            base.OnUpdate();
            this.scrollMapInit.OnUpdate();
        }

        IAssetBundleManager assetBundleManager;
        ScrollMap scrollMap;
        IDataStore dataStore;
        ScrollMapInitializationStrategy scrollMapInit;

        #endregion

    }

}
