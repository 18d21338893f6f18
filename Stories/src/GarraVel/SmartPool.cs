/*
 * Fills a pool over several physics steps instead of all at once. Awake builds one list per
 * configured prefab and a map from prefab name to index, then queues one job per prefab. Each
 * FixedUpdate creates or destroys up to amountInstancesPerFrame objects for randomly chosen jobs
 * until no jobs remain. While that runs, the base class's immediate fill is skipped, and
 * FinishInstantiatingOverTimeImeediatelly drains the remaining jobs in one call. DecompressKeys is
 * a separate static helper that expands index-coded nested dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
namespace GarraVel
{
    public class SmartPool : Pool
    {
        /// <summary>
        /// Number of objects created or destroyed per FixedUpdate call; 0 or less makes FixedUpdate
        /// do nothing.
        /// </summary>
        public int amountInstancesPerFrame = 1;

        protected List<Job> jobsToDo;
        protected Dictionary<string, int> indicesByPrefabNames;

        /// <summary>
        /// Progress counters in the same unit, one per object created or destroyed; jobsPerformed
        /// grows toward amountJobsToDo.
        /// </summary>
        protected int jobsPerformed;
        protected int amountJobsToDo;

        public bool instantiatingInProgress { get; protected set; }

        public virtual void FinishInstantiatingOverTimeImeediatelly()
        {
            if(instantiatingInProgress)
            {
                // Lifting the cap lets the single FixedUpdate call loop until the last job is
                // removed and the loop breaks; the previous cap is then restored.
                int prevVal = amountInstancesPerFrame;
                amountInstancesPerFrame = int.MaxValue;
                FixedUpdate();
                amountInstancesPerFrame = prevVal;
            }            
        }

        protected override void Awake()
        {
            poolId = GenerateUniqueID();
            usedPoolIDs.Add(poolId);

            int prefabCount = prefabs.Count;

            newPool = new List<GameObject>[prefabCount];

            jobsToDo = new List<Job>(prefabCount);
            indicesByPrefabNames = new Dictionary<string, int>(prefabCount);

            for (int i = 0, pairsCount = prefabs.Count; i < pairsCount; i++)
            {
                PoolPair pair = prefabs[i];

                // first create the prefab-pool
                GameObject prefab = pair.prefab;
                int amount = pair.amount;

                // the pool for this prefab
                List<GameObject> list = newPool[i];
                if (list == null)
                {
                    newPool[i] = list = new List<GameObject>(Math.Max(2, amount));
                }

                // remember index for this prefab
                try
                {
                    // Dictionary.Add throws on a duplicate prefab name. The name is logged and the
                    // exception rethrown, so every prefab in one pool needs a distinct name.
                    indicesByPrefabNames.Add(prefab.name, i);
                }
                catch (Exception e)
                {
                    Debug.LogError("prefab.name: " + prefab.name);
                    throw e;
                }

                // Stamps the PoolObject obtained from the prefab with this pool's id and the
                // prefab's index i.
                PoolObject poolObject = prefab.SafeComponent<PoolObject>();
                poolObject.SetPoolIndex(poolId, i);
            }

            StartInstantiatingOverTime();
        }

        protected override void Start()
        {
            // awake only
        }

        #region data decompression

        /// <summary>
        /// The "_keys_" entry maps names to integer indices, and every other key and inner key is
        /// an index written as a string. Example: {"_keys_": {"hp":0,"max":1}, "0": {"1": 5}}
        /// becomes {"hp": {"max": 5}}. Without "_keys_", data is left unchanged.
        /// </summary>
        protected static void DecompressKeys(ref Dictionary<string, Dictionary<string, int>> data)
        {
            Dictionary<string, int> keysToIndices;
            if (data.TryGetValue("_keys_", out keysToIndices))
            {
                Dictionary<string, Dictionary<string, int>> result = new Dictionary<string, Dictionary<string, int>>(data.Count);
                Dictionary<int, string> indicesToKeys = new Dictionary<int, string>(keysToIndices.Count);
                foreach (KeyValuePair<string, int> pair in keysToIndices)
                {
                    indicesToKeys.Add(pair.Value, pair.Key);
                }
                // The caller's original dictionary loses its "_keys_" entry here, before data is
                // replaced by the rebuilt result.
                data.Remove("_keys_");

                {
                    List<string> list = new List<string>(data.Keys);
                    foreach (string kIndex in list)
                    {
                        int key = DataUtils.SafeToInt(kIndex, 0);

                        // An index with no entry in "_keys_" makes this lookup throw
                        // KeyNotFoundException.
                        string kKey = indicesToKeys[key];

                        Dictionary<string, int> value = data[kIndex];

                        Dictionary<string, int> newValue = new Dictionary<string, int>(value.Count);
                        result.Add(kKey, newValue);

                        List<string> list2 = new List<string>(value.Keys);
                        foreach (string vIndex in list2)
                        {
                            int vkey = DataUtils.SafeToInt(vIndex, 0);

                            string vKey = indicesToKeys[vkey];
                            int vValue = value[vIndex];

                            newValue.Add(vKey, vValue);
                        }
                    }

                    data = result;
                }
            }
        }
        #endregion

        /// <summary>
        /// overriden methode for finishing instantiate over time
        /// </summary>
        protected override void InstantiateContentImmediatelly()
        {
            // Skips the immediate fill while the over-time jobs are running.
            if (!instantiatingInProgress)
            {
                base.InstantiateContentImmediatelly();
            }
        }

        protected virtual void StartInstantiatingOverTime()
        {
            // Runs only when no fill is in progress and instantiatedAll is unset. Each run
            // rebuilds the job list from prefabs.
            if (!instantiatingInProgress && !instantiatedAll)
            {
                instantiatingInProgress = true;

                jobsToDo.Clear();
                amountJobsToDo = 0;
                jobsPerformed = 0;

                for (int i = 0, pairsCount = prefabs.Count; i < pairsCount; i++)
                {
                    PoolPair pair = prefabs[i];
                    AddJob(pair.prefab, pair.amount, i);
                }
            }
        }

        /// <summary>
        /// The job covers only the difference from what the list already holds. Example: target 5
        /// with 2 present gives +3 (create three); target 1 with 3 present gives -2 (destroy two).
        /// amountJobsToDo adds the absolute value.
        /// </summary>
        protected virtual void AddJob(GameObject prefab, int amount, int index)
        {
            Job job = new Job();

            int existingAmount = newPool[index].Count;
            amount -= existingAmount;

            job.prefab = prefab;
            job.amount = amount;
            job.index = index;

            jobsToDo.Add(job);
            amountJobsToDo += Mathf.Abs(amount);
        }

        protected virtual void FixedUpdate()
        {
            if (instantiatingInProgress && jobsToDo.Count > 0)
            {
                for (int i = 0; i < amountInstancesPerFrame; i++)
                {
                    // pick random job
                    int jobIndex = UnityEngine.Random.Range(0, jobsToDo.Count);
                    Job job = jobsToDo[jobIndex];

                    int index = job.index;
                    GameObject prefab = job.prefab;

                    List<GameObject> pool = newPool[index];

                    // instaniate or delete
                    if (job.amount > 0)
                    {
                        // New instances are named like the prefab, stamped with this pool's id and
                        // index, and deactivated before entering the list.
                        GameObject iObject = prefab.InstantiateWithParent(gameObject);
                        iObject.name = prefab.name;

                        iObject.SafeComponent<PoolObject>().SetPoolIndex(poolId, index);
                        iObject.SetActive(false);
                        pool.Add(iObject);

                        jobsPerformed++;
                        job.amount--;
                    }
                    else if (job.amount < 0)
                    {
                        // A destroy step on an empty list still counts and still moves the job
                        // toward zero.
                        if (pool.Count > 0)
                        {
                            GameObject delObj = pool.PopLast();
                            Destroy(delObj);
                        }

                        jobsPerformed++;
                        job.amount++;
                    }

                    // A job queued with amount 0 is removed the first time it is picked, without
                    // creating or counting anything.
                    if (job.amount == 0)
                    {
                        jobsToDo.RemoveAt(jobIndex);
                    }

                    if (jobsToDo.Count == 0)
                    {
                        FinishInstantiatingOverTime();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A prefab whose name is already known is stamped with that existing index instead of
        /// expanding the pool; other names go to the base class.
        /// </summary>
        protected override int EmergencyExpandPoolForPrefab(GameObject prefab, PoolObject prefabPoolObject)
        {
            string prefabNameName = prefab.name;

            int index;
            if (indicesByPrefabNames.TryGetValue(prefabNameName, out index))
            {
                prefabPoolObject.SetPoolIndex(poolId, index);
                return index;
            }
            else
            {
                return base.EmergencyExpandPoolForPrefab(prefab, prefabPoolObject);
            }
        }

        protected virtual void FinishInstantiatingOverTime()
        {
            // Setting instantiatedAll keeps StartInstantiatingOverTime from queuing the jobs
            // again.
            instantiatedAll = true;
            instantiatingInProgress = false;
        }

        /// <summary>
        /// One prefab's outstanding work: a positive amount creates that many objects and a
        /// negative amount destroys that many from the list at index.
        /// </summary>
        public class Job
        {
            public GameObject prefab;
            public int amount = 1;
            public int index = -1;
        }
    }
}
