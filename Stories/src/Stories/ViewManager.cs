using System.Collections.Generic;
using UnityEngine;

namespace Stories
{
    /// <summary>
    /// Switches the screens of the book scene. Views are matched by GameObject name and only one is
    /// active at a time; the loading screen covers them while a view's data loads.
    /// </summary>
    public class ViewManager : MonoBehaviour
    {
        /// Loading progress screen
        public GameObject loader;

        /// Views to manage.
        public List<GameObject> views;

        private bool isInitialized;
        private GameObject currentView;

        private void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// Runs once; hides the loader and every view.
        /// </summary>
        public void Initialize()
        {
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;

            loader.SetActive(false);

            foreach (var view in views)
            {
                view.SetActive(false);
            }
        }

        public void ShowLoadingScreen()
        {
            Initialize();

            loader.SetActive(true);
        }

        /// <summary>
        /// Hides the loader and the previous view and shows the named one. An unknown name is
        /// logged and leaves the current view shown.
        /// </summary>
        public void SwitchView(string viewName)
        {
            Initialize();

            GameObject nextView = null;
            foreach (var view in views)
            {
                if (view.name == viewName)
                {
                    nextView = view;
                    break;
                }
            }

            if (nextView == null)
            {
                Debug.LogError("Invalid view name: '" + viewName + "'.");
                return;
            }

            loader.SetActive(false);

            if (currentView != null && currentView != nextView)
            {
                currentView.SetActive(false);
            }

            currentView = nextView;
            currentView.SetActive(true);
        }
    }
}
