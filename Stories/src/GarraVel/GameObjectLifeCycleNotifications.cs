/*
 * Turns Unity's lifecycle callbacks on its GameObject into C# events, so other code can react to
 * an object's awake, start, enable, disable and destroy without writing its own component; each
 * event passes the GameObject.
 */
using System;
using UnityEngine;

namespace GarraVel
{
    public sealed class GameObjectLifeCycleNotifications : MonoBehaviour
    {
        public event Action<GameObject> onAwake;
        public event Action<GameObject> onStart;
        public event Action<GameObject> onDestroy;
        public event Action<GameObject> onEnable;
        public event Action<GameObject> onDisable;

        /// <summary>
        /// AddComponent and Instantiate on an active object run Awake before they return, so
        /// handlers added afterwards never see onAwake.
        /// </summary>
        private void Awake()
        {
            if (onAwake != null)
                onAwake(gameObject);
        }

        private void Start()
        {
            if (onStart != null)
                onStart(gameObject);
        }

        private void OnEnable()
        {
            if (onEnable != null)
                onEnable(gameObject);
        }

        private void OnDisable()
        {
            if (onDisable != null)
                onDisable(gameObject);
        }

        private void OnDestroy()
        {
            if (onDestroy != null)
                onDestroy(gameObject);
        }
    }
}
