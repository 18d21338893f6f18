/*
 * Raises onUpdate with its own GameObject every frame while the component is enabled and active.
 */
using System;
using UnityEngine;

namespace GarraVel
{
    public sealed class GameObjectUpdateNotification : MonoBehaviour
    {
        public event Action<GameObject> onUpdate;

        private void Update()
        {
            if (onUpdate != null)
                onUpdate(gameObject);
        }
    }
}
