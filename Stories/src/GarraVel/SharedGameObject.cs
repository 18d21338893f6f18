using UnityEngine;

namespace GarraVel
{
    /// <summary>
    /// Holds one persistent, unsaved GameObject that hosts shared components such as Scheduler.
    /// </summary>
    public sealed class SharedGameObject: MonoBehaviour
    {
        private const string INSTANCE_NAME = "GarraVel.SharedGameObject";

        private static GameObject _instance;
        private static bool _appQuits;
        public static GameObject Instance
        {
            get 
            { 
                if (_instance == null && !_appQuits)
                {
                    // lazyly instantiate
                    // this is the only place where _instance can get a value
                    // to ensure singleton structure

                    _instance = GameObject.Find(INSTANCE_NAME);

                    if (_instance == null)
                    {
                        // we did not find an existing game object
                        // create a new one
                        // but only once
                        _instance = new GameObject(INSTANCE_NAME, typeof(SharedGameObject));
                    }

                    _instance.transform.hideFlags = HideFlags.DontSave;

                    // Keeps the object across scene loads. After quitting starts, Instance returns
                    // null rather than recreating it.
                    DontDestroyOnLoad(_instance);
                }
                return _instance; 
            }
        }

        private void OnDestroy()
        {
            // The component is on the shared object, so _instance is a GameObject and is compared
            // with this.gameObject.
            if (_instance == this.gameObject)
            {
                _instance = null;
            }

            if (!_appQuits)
            {
                Debug.LogError(string.Format("Someone destroys \"{0}\".", INSTANCE_NAME));
            }
        }

        private void OnApplicationQuit()
        {
            _appQuits = true;
        }

        private void OnApplicationQuitInterrupt()
        {
            _appQuits = false;
        }
    }
}
