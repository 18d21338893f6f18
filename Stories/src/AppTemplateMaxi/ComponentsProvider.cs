/*
 * A ScriptableObject asset through which scene objects reach the GameComponents container that
 * Bootstrap assigns in Awake. Each method forwards its arguments to that container unchanged.
 */
using GarraVel;
using UnityEngine;

namespace AppTemplateMaxi
{
    [CreateAssetMenu]
    public class ComponentsProvider : ScriptableObject
    {
        public GameComponents components;

        public void Register(object component)
        {
            components.Register(component);
        }

        public void Register(object component, params System.Type[] asTypes)
        {
            components.Register(component, asTypes);
        }

        public void Unregister(object component)
        {
            components.Unregister(component);
        }
    }
}
