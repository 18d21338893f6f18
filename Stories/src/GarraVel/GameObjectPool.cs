/*
 * Keeps inactive, reusable instances of prefabs in a scene singleton, with one pool per prefab
 * reference. GetInstance takes an idle instance from the prefab's pool, then activates it and
 * broadcasts Reuse. On first use it creates the pool with 32 instances, and when the pool runs dry
 * it makes a fresh instance. Each instance carries a PoolElement recording its prefab and home
 * transform, which ReturnInstance reads to deactivate it, reparent it and put it back in the
 * matching list. The static helpers walk a hierarchy and return every pooled object they find.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
    public class GameObjectPool : MonoSingleton<GameObjectPool>
    {
        /// <summary>
        /// Size used when a pool is created implicitly, by GetInstance or by the one-argument
        /// PreparePoolForPrefab.
        /// </summary>
        private const int DEFAULT_INITIAL_POOL_SIZE = 32;

        /// <summary>
        /// Keyed by the prefab object itself, so two prefabs with identical content still get
        /// separate pools; each list holds only idle instances, never those handed out.
        /// </summary>
        private readonly Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>();


        private Transform _myTransform;

        /// <summary>
        /// Caches the component's transform, which is the default parent for pooled instances and
        /// the fallback when an element's own parent is gone.
        /// </summary>
        private Transform myTransform
        {
            get
            {
                if (_myTransform == null)
                {
                    _myTransform = transform;
                }
                return _myTransform;
            }
        }

        public void PreparePoolForPrefab(GameObject prefab)
        {
            PreparePoolForPrefab(prefab, DEFAULT_INITIAL_POOL_SIZE);
        }

        public void PreparePoolForPrefab(GameObject prefab, int initialPoolSize)
        {
            PreparePoolForPrefab(prefab, initialPoolSize, myTransform);
        }

        /// <summary>
        /// Does nothing if the prefab already has a pool, so a later call with a different size,
        /// parent or factory is ignored.
        /// </summary>
        public void PreparePoolForPrefab(GameObject prefab, int initialPoolSize, Transform poolTransform)
        {
            if (!pools.ContainsKey(prefab))
            {
                InternalPreparePool(prefab, initialPoolSize, poolTransform, Instantiate);
            }
        }

        /// <summary>
        /// Same as above but with a custom factory, which the pool keeps and uses for every
        /// instance it has to create later.
        /// </summary>
        public void PreparePoolForPrefab(GameObject prefab, int initialPoolSize, Transform poolTransform,
            Func<GameObject, GameObject> createInstance)
        {
            if (!pools.ContainsKey(prefab))
            {
                InternalPreparePool(prefab, initialPoolSize, poolTransform, createInstance);
            }
        }

        public GameObject GetInstance(GameObject prefab)
        {
            return GetInstance(prefab, myTransform);
        }

        public GameObject GetInstance(GameObject prefab, Transform poolTransform)
        {
            return GetInstance(prefab, poolTransform, Instantiate);
        }

        /// <summary>
        /// The createInstance argument only matters when this call creates the pool; an existing
        /// pool keeps the factory it was made with.
        /// </summary>
        public GameObject GetInstance(GameObject prefab, Transform poolTransform, Func<GameObject, GameObject> createInstance)
        {
            if (prefab == null)
            {
                throw new ArgumentNullException("prefab");
            }

            if (poolTransform == null)
            {
                throw new ArgumentNullException("poolTransform");
            }

            Pool pool;

            if (!pools.TryGetValue(prefab, out pool))
            {
                // A first request for an unknown prefab creates 32 instances under poolTransform
                // and then hands out one of them.
                pool = InternalPreparePool(prefab, DEFAULT_INITIAL_POOL_SIZE, poolTransform, createInstance);
            }

            GameObject instance = null;

            List<GameObject> instancesList = pool.instances;

            // Takes from the end of the list, so the most recently returned instance is reused
            // first; entries destroyed while idle fail Unity's null check and are dropped. For a
            // list [a, b] with b destroyed, b is removed and then a is returned.
            while (instancesList.Count > 0)
            {
                int lastIndex = instancesList.Count - 1;

                instance = instancesList[lastIndex];

                instancesList.RemoveAt(lastIndex);

                if (instance != null)
                {
                    break;
                }
            }

            if (instance == null)
            {
                // Runs when every stored entry was used up or destroyed; the new instance is built
                // with the pool's stored factory, parented to poolTransform, and left there after
                // it is handed out.
                instance = PrepareInstance(this, prefab, poolTransform, pool.createInstance);
            }

            // Activation comes before the broadcast because Unity does not send messages to
            // inactive objects.
            instance.SetActive(true);

            // Every component on the instance or its children with a Reuse method gets the call;
            // if none has one, nothing happens.
            instance.BroadcastMessage("Reuse", SendMessageOptions.DontRequireReceiver);

            return instance;
        }


        public void ReturnInstance(GameObject instance)
        {
            ReturnInstance(instance, false);
        }

        /// <summary>
        /// With keepParent true the instance stays under its current parent, only deactivated;
        /// otherwise it moves under the pool transform recorded at creation, keeping its local
        /// position, rotation and scale.
        /// </summary>
        public void ReturnInstance(GameObject instance, bool keepParent)
        {
            if (instance == null)
            {
                throw new ArgumentNullException();
            }

            var instanceElement = instance.GetComponent<PoolElement>();

            // An object not made by a pool is destroyed instead of stored, because nothing records
            // which list it would belong to.
            if (instanceElement == null)
            {
                Debug.LogError("Object is not pool element.");
                Destroy(instance);
                return;
            }

            instance.SetActive(false);

            if (!keepParent)
            {
                var instanceTransform = instance.transform;
                // Unity's destroyed-object check applies here, so a destroyed poolTransform
                // is replaced by the pool's own transform.
                var targetPoolTransform = instanceElement.poolTransform != null ? instanceElement.poolTransform : myTransform;
                if (instanceTransform.parent != targetPoolTransform)
                {
                    instanceTransform.SetParent(targetPoolTransform, false);
                }
            }

            // The list is found in this pool's dictionary by the element's prefab, so that
            // prefab's pool must still exist here; no check is made for an instance already in the
            // list, so returning one twice stores it twice.
            pools[instanceElement.prefab].instances.Add(instance);
        }


        public static void RecurentReturnInstances(GameObject instance)
        {
            RecurentReturnInstances(instance, false);
        }

        /// <summary>
        /// Returns every pooled object in the hierarchy rooted at instance, the root included; a
        /// null or destroyed root does nothing.
        /// </summary>
        public static void RecurentReturnInstances(GameObject instance, bool keepParent)
        {
            if (instance)
            {
                RecurentReturnInstanceHelper(instance.transform, keepParent);
            }
        }

        public static void ReturnChildInstances(GameObject container)
        {
            ReturnChildInstances(container, false);
        }

        /// <summary>
        /// Only direct children with a PoolElement are returned; deeper descendants are not
        /// returned on their own. Children are collected first because returning one can reparent
        /// it, which would change the child list being enumerated.
        /// </summary>
        public static void ReturnChildInstances(GameObject container, bool keepParent)
        {
            if (container)
            {
                var containerTransform = container.transform;

                var poolElements = new List<PoolElement>();

                foreach (var child in containerTransform)
                {
                    var childTransform = child as Transform;
                    var childPoolElement = childTransform.GetComponent<PoolElement>();

                    if (childPoolElement)
                    {
                        poolElements.Add(childPoolElement);
                    }
                }

                foreach(var poolElement in poolElements)
                {
                    poolElement.ReturnToPool(keepParent);
                }
            }
        }



        /// <summary>
        /// Walks depth first and returns children before their parent, so each descendant goes back
        /// to its pool before an ancestor is reparented; the child list is copied because returning
        /// a child can move it out of this transform during enumeration.
        /// </summary>
        private static void RecurentReturnInstanceHelper(Transform transform, bool keepParent)
        {
            var childrenTransforms = new List<Transform>();

            foreach (var child in transform)
            {
                var childTransform = child as Transform;
                childrenTransforms.Add(childTransform);
            }

            int i = 0, s = childrenTransforms.Count;

            for (; i < s; i++)
            {
                RecurentReturnInstanceHelper(childrenTransforms[i], keepParent);
            }

            var poolElement = transform.GetComponent<PoolElement>();

            if(poolElement)
            {
                poolElement.ReturnToPool(keepParent);
            }
        }

        /// <summary>
        /// The pool is stored before it is filled, and its list is filled in place, so the returned
        /// struct and the stored one share the same instances.
        /// </summary>
        private Pool InternalPreparePool(GameObject prefab, int initialPoolSize, Transform poolTransform,
            Func<GameObject, GameObject> createInstance)
        {
            var instances = new List<GameObject>(initialPoolSize);

            var pool = new Pool(instances, createInstance);

            pools[prefab] = pool;

            // A null parent falls back to the pool's own transform; GetInstance rejects null
            // before reaching here, so only the PreparePoolForPrefab overloads can pass one.
            if (poolTransform == null)
            {
                poolTransform = myTransform;
            }

            for (int i = 0; i < initialPoolSize; i++)
            {
                instances.Add(PrepareInstance(this, prefab, poolTransform, createInstance));
            }

            return pool;
        }

        /// <summary>
        /// Reuses a PoolElement already on the created object and overwrites its pool, prefab and
        /// parent, so the element always points at the pool that last created it.
        /// </summary>
        private static GameObject PrepareInstance(GameObjectPool pool, GameObject prefab, Transform poolTransform,
            Func<GameObject, GameObject> createInstance)
        {
            var instance = createInstance(prefab);

            // Unity's null check on GetComponent also catches a fake-null lookup result, so a
            // missing component is always added.
            var instanceElement = instance.GetComponent<PoolElement>();
            if (instanceElement == null)
            {
                instanceElement = instance.AddComponent<PoolElement>();
            }

            instanceElement.pool = pool;
            instanceElement.prefab = prefab;
            instanceElement.poolTransform = poolTransform;

            // The new object ends inactive under the pool transform; SetParent with false keeps
            // its local transform values rather than its world position.
            instance.SetActive(false);

            instance.transform.SetParent(poolTransform, false);

            return instance;
        }




        /// <summary>
        /// Destroys only idle instances: ones currently handed out are not tracked and survive, and
        /// entries already destroyed are skipped by Unity's null check.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var kvpPair in pools)
            {
                List<GameObject> instances = kvpPair.Value.instances;

                foreach (var instance in instances)
                {
                    if (instance)
                    {
                        Destroy(instance);
                    }
                }

                kvpPair.Value.instances.Clear();
            }

            pools.Clear();
        }


        /// <summary>
        /// Its fields are references, so copies read from the dictionary still add to and remove
        /// from the same shared list; the constructor rejects a null list or factory.
        /// </summary>
        struct Pool
        {
            public readonly List<GameObject> instances;

            public readonly Func<GameObject, GameObject> createInstance;

            public Pool(List<GameObject> instances, Func<GameObject, GameObject> createInstance)
            {
                if (instances == null)
                {
                    throw new ArgumentNullException("instances");
                }

                if (createInstance == null)
                {
                    throw new ArgumentNullException("createInstance");
                }

                this.instances = instances;
                this.createInstance = createInstance;
            }
        }
    }
}
