using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
    /** 
     * Component place in unity scene on parent object to build hierarchy dictionary of all
     * child elements. Each child element is stored in dictionary by its name. If many child
     * elements uses the same component - Get/TryGet operation could become slow.
     * Each of child objects could specify several setting in its name to make dictionary better allocating
     * in memory.
     * 
     * @important This component is often used in conjuntion with GameObjectPool as dictionary
     * source and GameObjectResources to store an original child object.
     */
    public class GameObjectDictionary : MonoBehaviour
    {
        public bool useNameAliases = false;

        /// <summary>
        /// Built lazily on first access and never rebuilt, so children added, removed or renamed
        /// later are not seen.
        /// </summary>
        [System.NonSerialized]
        private Dictionary<string, GameObject> _dict;
        public Dictionary<string, GameObject> dict
        {
            get
            {
                if (_dict == null)
                {
                    // With aliases on, a child named "a,b" can be found under "a" and under "b".
                    char[] chars = useNameAliases ? new char[] { ',' } : null;

                    _dict = new Dictionary<string, GameObject>();
                    for (int i = 0, count = transform.childCount; i < count; i++)
                    {
                        Transform child = transform.GetChild(i);
                        GameObject childGO = child.gameObject;
                        string childName = child.name;

                        if (useNameAliases)
                        {
                            string[] names = childName.Split(chars, System.StringSplitOptions.RemoveEmptyEntries);
                            for (int j = 0, namesCount = names.Length; j < namesCount; j++)
                            {
                                // When two children share a name or alias, the first one keeps it.
                                if (!_dict.ContainsKey(names[j])) _dict.Add(names[j], childGO);
                            }
                        }
                        else
                        {
                            if (!_dict.ContainsKey(childName)) _dict.Add(childName, childGO);
                        }

                    }
                }
                return _dict;
            }
        }
    }
}
