/*
 * Switches between view objects by name and keeps at most one of them active. LoadView returns an
 * AsyncRequest that has already succeeded or failed by the time it returns.
 */
using System.Collections.Generic;
using GarraVel;
using UnityEngine;

namespace AppTemplateMaxi
{
	/// <summary>
	/// View manager.
	/// </summary>
	public sealed class SimpleViewManager : MonoBehaviour , IViewManager
	{

		#region Public Methods

		/// <summary>
		/// Load the view with the specified name.
		/// </summary>
		/// <param name="name">Name.</param>
		public AsyncRequest LoadView(string name)
		{
			// LoadView may run before Awake, so initialization happens here too; Initialize does
			// its work only once.
			this.Initialize();

			var request = new AsyncRequest();
			if (views != null)
			{
	            foreach (var view in views)
	            {
	                // Views are matched by GameObject name and the first match wins. Reloading the
	                // current view leaves it active.
	                if (view.name == name)
	                {
	                    if (this._currentView != null)
	                    {
	                        this._currentView.SetActive(false);
	                    }
	                        
	                    this._currentView = view;
	                    this._currentView.SetActive(true);
						request.NotifySucceed();
						return request;
					}
				}
			}

			request.NotifyFailed(string.Format("Invalid view name: '{0}'.", name));
			return request;
		}

		#endregion

		#region Protected members

		private void Awake ()
		{
			this.Initialize();
		}

		public void Initialize()
		{
			if (this._isInitialized)
				return;
			// Hides the loader and every view, so nothing shows until LoadView picks one.
			this._isInitialized = true;
			//All views are disabled by default
            this.loader.SetActive(false);

            foreach (var view in this.views)
            {
                view.SetActive(false);
            }
		}

		#endregion

		#region Variables

        /// Loading progress screen
        public GameObject           loader;

		/// Views to manage.
		public List <GameObject>	views;

		private bool 				_isInitialized;
		private GameObject			_currentView;

		#endregion

	}

}
