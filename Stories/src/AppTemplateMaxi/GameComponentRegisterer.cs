/*
 * Registers the listed scene components in the shared container under their concrete runtime
 * types. On destroy it unregisters only the ones it added itself.
 */
using System;
using System.Collections.Generic;
using GarraVel;
using GarraVel.Debugging;
using GarraVel.UnityUI;
using SpilGames.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace AppTemplateMaxi
{
    /// <summary>
    /// Registers game component on Awake and unregisters components on OnDestroy.
    /// </summary>
    public class GameComponentRegisterer : MonoBehaviour
    {
        public ComponentsProvider componentProvider;
        public MonoBehaviour[] components;
        public bool overwriteComponents = true;

        private List<MonoBehaviour> assignedComponents = new List<MonoBehaviour>();

        private void Awake()
        {
            if (componentProvider == null)
                throw new ArgumentNullException("componentProvider");

            for (int i = 0; i < components.Length; i++)
            {
                MonoBehaviour component = components[i];

                // A type that is already registered is skipped, including a second entry of the
                // same type in this array, so the earlier registration is kept.
                if (!componentProvider.components.IsTypeRegistered(component.GetType()))
                {
                    componentProvider.components.Register(component, component.GetType());
                    // The list records what this object owns, so OnDestroy never unregisters a
                    // component that something else registered.
                    assignedComponents.Add(component);
                }
            }
        }

        private void OnDestroy()
        {
            if (componentProvider != null)
            {
                for (int i = 0, count = assignedComponents.Count; i < count; i++)
                {
                    MonoBehaviour component = assignedComponents[i];
                    componentProvider.components.Unregister(component);
                }
            }
        }
    }
}
