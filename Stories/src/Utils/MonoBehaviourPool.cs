/*
 * Pool of components of type T, all added to one GameObject. Idle ones are kept disabled in
 * unusedPool and enabled when handed out, and Pop adds a new component when none is idle. The pool
 * therefore only grows until Clear destroys every component. Init must run before Pop, because it
 * sets the GameObject that new components are added to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    public class MonoBehaviourPool<T> where T : Behaviour
    {
        protected GameObject gameObject;

        protected List<T> unusedPool = new List<T>();
        protected List<T> usedPool = new List<T>();

        public void Init(GameObject gameObject, int count)
        {
            this.gameObject = gameObject;

            for (int i = 0; i < count; i++)
            {
                var element = CreateElement();
                element.enabled = false;

                unusedPool.Add(element);
            }
        }

        public T Pop()
        {
            T element;

            if (unusedPool.Count > 0)
            {
                element = unusedPool.PopFirst();

                element.enabled = true;
            }
            else
            {
                // A freshly added component is already enabled, so no switch is needed here.
                element = CreateElement();
            }

            usedPool.Add(element);

            return element;
        }

        public void Push(T element)
        {
            if (usedPool.Contains(element))
                usedPool.Remove(element);

            element.enabled = false;
            unusedPool.Add(element);
        }

        protected T CreateElement()
        {
            T elementBehaviour = gameObject.AddComponent<T>();

            return elementBehaviour;
        }

        public void Clear()
        {
            for (int i = 0; i < unusedPool.Count; i++)
            {
                // Destroys only the components, not the GameObject that holds them.
                GameObject.Destroy(unusedPool[i]);
            }

            for (int i = 0; i < usedPool.Count; i++)
            {
                GameObject.Destroy(usedPool[i]);
            }

            unusedPool.Clear();
            usedPool.Clear();
        }
    }
}
