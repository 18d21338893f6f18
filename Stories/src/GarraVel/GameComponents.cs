using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
    /*
     * Component Service is context based service locator that provide
     * centralized repository for services (or components).
     * 
     * Each service is registered within component service to expose its functionality.
     * Component service provide two ways to get a service. First way is find a service by specific type.
     * Second one is find a service by type and name.
     * 
     * There could be multiple services per one name. Callers should use Get or TryGet to
     * get service for particular name and specified type.
     */
    public class GameComponents : IUseLogger
    {
        private const string Tag = "[GameComponents]";

        /// <summary>
        /// Optional fallback registry; every TryGet, IsTypeRegistered and GetAll call falls through
        /// to it when nothing matches locally.
        /// </summary>
        private GameComponents parent;
        /// <summary>
        /// Keyed by Type.FullName, so two types with the same full name from different assemblies
        /// share one slot.
        /// </summary>
        private Dictionary<string, object> componentsByTypeName;
        /// <summary>
        /// Type names whose entry in componentsByTypeName was stored by a TryGet search rather than
        /// an explicit registration.
        /// </summary>
        private HashSet<string> cachedTypeNames;
        /// <summary>
        /// Outer key is the type's full name, inner key is the registration name; each pair maps to
        /// at most one component.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> componentsByTypeNameAndName;

        /// <summary>
        /// Every component registered through any Register overload, in registration order; type
        /// searches scan it front to back, so the earliest assignable entry wins.
        /// </summary>
        private List<object> components;

        /// <summary>
        /// Several components may share one name, so each name maps to a list rather than a single
        /// object.
        /// </summary>
        private Dictionary<string, List<object>> componentsByName;

        private ILogger _logger;

        public GameComponents()
        {
            componentsByTypeName = new Dictionary<string, object>();
            cachedTypeNames = new HashSet<string>();
            componentsByTypeNameAndName = new Dictionary<string, Dictionary<string, object>>();

            components = new List<object>();
            componentsByName = new Dictionary<string, List<object>>();
        }

        // create a sub component service which depends on parent component service
        // for search operations like TryGet and Get
        public GameComponents(GameComponents parent) : this()
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            this.parent = parent;
        }

        /// <summary>
        /// After this call every field is null, so Register, Unregister, IsTypeRegistered and
        /// GetAll throw NullReferenceException; the two TryGet methods check their map for null and
        /// return null without asking the parent.
        /// </summary>
        public void Cleanup()
        {
            parent = null;
            componentsByTypeName = null;
            cachedTypeNames = null;
            componentsByTypeNameAndName = null;

            components = null;
            componentsByName = null;
        }

        public void Register(object component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            // The same instance can be added twice; Unregister(object) removes only the first
            // occurrence.
            components.Add(component);

            if (_logger != null)
            {
                _logger.LogFormat(LogType.Log, "{0} Registered new game component: '{1}'.", Tag, component.GetType().FullName);
            }
        }

        // register component and associate it with "as" types,
        // these types redirect to this component
        public void Register(object component, params Type[] asTypes)
        {
            // actually instruct this method to call another one with no asTypes or anything - this will
            // add a component to a list
            Register(component);

            // component.GetType() runs before the asTypes null check, so a null component already
            // threw inside Register(component) above.
            Type type = component.GetType();
            string typeName = type.FullName;

            // By this point the component is already in the list, so throwing here leaves it
            // registered by type search but with no explicit type bindings.
            if (asTypes == null)
            {
                throw new ArgumentNullException("asTypes");
            }

            // If a later type fails, the bindings made for earlier types in the array stay in
            // place.
            for (int i = 0, count = asTypes.Length; i < count; i++)
            {
                Type asType = asTypes[i];
                string asTypeName = asType.FullName;

                // check component instance is assignable to "as" type
                if (!asType.IsAssignableFrom(type))
                {
                    throw new InvalidOperationException(
                        string.Format(
                        "Declared type mismatch. Component '{0}' can't be casted to '{1}'.",
                        typeName,
                        asTypeName));
                }

                object existsInstance;
                // check component registry for such type is vacant
                if (componentsByTypeName.TryGetValue(asTypeName, out existsInstance) && existsInstance != null
                    && !cachedTypeNames.Contains(asTypeName))
                {
                    throw new ArgumentException(
                        string.Format(
                        "Can't register component '{0}' for type '{1}', other component currently provide implementation for this type ('{2}') - implementation collision.",
                        type.FullName, asTypeName, existsInstance.GetType().FullName));
                }

                // associate specified type with the component object
                componentsByTypeName[asTypeName] = component;
                cachedTypeNames.Remove(asTypeName);

                if (_logger != null)
                {
                    _logger.LogFormat(LogType.Log, "{0} Registered game component '{1}' for type '{2}'.", Tag, typeName, asTypeName);
                }
            }
        }

        public void Unregister(object component)
        {
            // Entries made under a name are not touched here; use Unregister(object, string) for
            // those.
            components.Remove(component);

            // remove all associations between this component
            List<string> typeKeysToRemove = new List<string>();
            foreach (KeyValuePair<string, object> kv in componentsByTypeName)
            {
                if (kv.Value == component)
                {
                    typeKeysToRemove.Add(kv.Key);
                }
            }

            foreach (string typeKeyToRemove in typeKeysToRemove)
            {
                componentsByTypeName.Remove(typeKeyToRemove);
            }
        }

        public void Register(object component, string name)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            // The empty string is rejected too, even though the exception type says null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "is null or empty");
            }

            List<object> nameComponents;
            // find name map
            if (!componentsByName.TryGetValue(name, out nameComponents))
            {
                componentsByName[name] = nameComponents = new List<object>();
            }

            nameComponents.Add(component);

            if (_logger != null)
            {
                _logger.LogFormat(LogType.Log, "{0} Registered new game component: '{1}' for name '{2}'.", Tag, component.GetType().FullName, name);
            }
        }

        // register component and associate it with "as" types,
        // these types redirect to this component
        public void Register(object component, string name, params Type[] asTypes)
        {
            // actually instruct this method to call another one with no asTypes or anything - this will
            // add a component to a list
            Register(component, name);

            // No null check on asTypes in this overload; a null array throws
            // NullReferenceException on asTypes.Length after the component is already registered
            // under the name.
            Type type = component.GetType();
            string typeName = type.FullName;

            for (int i = 0, count = asTypes.Length; i < count; i++)
            {
                Type asType = asTypes[i];
                string asTypeName = asType.FullName;

                // check component instance is assignable to "as" type
                if (!asType.IsAssignableFrom(type))
                {
                    throw new InvalidOperationException(
                        string.Format(
                        "Declared type mismatch. Component '{0}' can't be casted to '{1}'.",
                        typeName,
                        asTypeName));
                }

                object existsInstance;
                Dictionary<string, object> nameMap;
                // check component registry for such type is vacant
                if (!componentsByTypeNameAndName.TryGetValue(asTypeName, out nameMap))
                {
                    componentsByTypeNameAndName[asTypeName] = nameMap = new Dictionary<string, object>();
                } else if (nameMap.TryGetValue(name, out existsInstance) && existsInstance != null)
                {
                    throw new ArgumentException(
                        string.Format(
                        "Can't register component '{0}' for type '{1}' and name '{2}', other component currently ({3}) provide implementation for this type and name.",
                        typeName, asTypeName, name, existsInstance.GetType().FullName));
                }

                // associate specified type for name with the component object
                nameMap[name] = component;

                if (_logger != null)
                {
                    _logger.LogFormat(LogType.Log, "{0} Registered game component '{1}' for type '{2}' and name '{3}'.", Tag, typeName, asTypeName, name);
                }
            }
        }

        public void Unregister(object component, string name)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "is null or empty");
            }

            List<object> nameComponents;
            // find name map
            if (!componentsByName.TryGetValue(name, out nameComponents) 
                || !nameComponents.Remove(component))
            {
                return;
            }

            // search and remove from the type + name map
            List<string> stringsToRemove = new List<string>(); // do not use objects pool here, unregistering is supposed
            // to be used a low rate of times
            foreach (KeyValuePair<string, Dictionary<string, object>> kv in componentsByTypeNameAndName)
            {
                Dictionary<string, object> nameMap = kv.Value;

                foreach (KeyValuePair<string, object> nameKv in nameMap)
                {
                    if (nameKv.Value == component)
                    {
                        stringsToRemove.Add(nameKv.Key);
                    }
                }

                // Removal happens after the inner enumeration ends, because changing nameMap while
                // iterating it would throw.
                foreach (string stringToRemove in stringsToRemove)
                {
                    nameMap.Remove(stringToRemove);
                }

                // The list is reused for each outer entry, so it must be emptied before the next
                // type's map is scanned.
                stringsToRemove.Clear();
            }
        }

#region Cast methods

        /** Safe mode, exception is thrown if no component with such type is found */
        public T Get<T>() where T : class
        {
            T component = TryGet <T>();
            if (component == null)
            {
                // Thrown whenever neither this registry nor any parent can supply T.
                throw new NullReferenceException(
                    string.Format("Can't find component of type '{0}'. Component is required.", typeof(T).FullName));
            }

            return component;
        }

        public T TryGet<T>() where T : class
        {
            if (componentsByTypeName != null)
            {
                Type type = typeof(T);
                string typeName = type.FullName;

                object instance;
                // search exact match
                if (componentsByTypeName.TryGetValue(typeName, out instance))
                {
                    return (T) instance;
                }

                // loop through all components and compare its type with declared search type,
                // check out if component is assignable to declared type, cache result
                // otherwise search will take too long on second time
                for (int i = 0, count = components.Count; i < count; i++)
                {
                    object component = components[i];
                    if (type.IsAssignableFrom(component.GetType()))
                    {
                        // associate result for this fast access next time
                        componentsByTypeName[typeName] = component;
                        cachedTypeNames.Add(typeName);

                        // return the result - component is assigneble to declared type
                        return (T) component;
                    }
                }
            }

            // The parent is asked only after nothing matched locally, so a local registration
            // hides the parent's one for the same type.
            if (parent != null)
            {
                return parent.TryGet<T>();
            }

            return null;
        }

        public bool IsTypeRegistered(Type type)
        {
            // Unlike TryGet, this never caches its result and never checks for a null map after
            // Cleanup.
            if (componentsByTypeName.ContainsKey(type.FullName))
            {
                return true;
            }

            for (int i = 0, count = components.Count; i < count; i++)
            {
                var component = components[i];
                if (component != null && type.IsAssignableFrom(component.GetType()))
                {
                    return true;
                }
            }

            if (parent != null)
            {
                return parent.IsTypeRegistered(type);
            }

            return false;
        }

        /// <summary>
        /// Results are appended and output is never cleared; local matches come first, then the
        /// parent's. An instance registered twice shows up twice.
        /// </summary>
        public void GetAll<T> (List<T> output) where T : class
        {
            for (int i = 0, count = components.Count; i < count; i++)
            {
                T component = components[i] as T;
                if (component != null)
                {
                    output.Add(component);
                }
            }

            if (parent != null)
            {
                parent.GetAll<T>(output);
            }
        }

#endregion

#region Cast by name methods

        /** Safe mode, exception is thrown if no component with such type is found */
        public T Get<T>(string name) where T : class
        {
            T component = TryGet<T>(name);
            if (component == null)
            {
                throw new NullReferenceException(
                    string.Format("Can't find component of type '{0}' and name '{1}'. Component is required.", typeof(T).FullName, name));
            }

            return component;
        }

        public T TryGet<T>(string name) where T : class
        {
            if (componentsByTypeNameAndName != null)
            {
                Type type = typeof(T);
                string typeName = type.FullName;

                object instance;
                Dictionary<string, object> nameMap;
                // search exact match
                if (componentsByTypeNameAndName.TryGetValue(typeName, out nameMap) 
                    && nameMap.TryGetValue(name, out instance))
                {
                    return (T) instance;
                }

                // loop through all components and compare its type with declared search type,
                // check out if component is assignable to declared type, cache result // otherwise search will take too long on second time
                List<object> nameComponents;
                // Only components registered under this exact name are scanned, and the first
                // assignable one is cached for the type+name pair.
                if (componentsByName.TryGetValue(name, out nameComponents)) // declared - store all components for
                // same names separetly
                {
                    for (int i = 0, count = nameComponents.Count; i < count; i++)
                    {
                        object component = nameComponents[i];
                        if (type.IsAssignableFrom(component.GetType()))
                        {
                            // associate result for this fast access next time
                            if (!componentsByTypeNameAndName.TryGetValue(typeName, out nameMap))
                            {
                                componentsByTypeNameAndName[typeName] = nameMap = new Dictionary<string, object>();
                            }
                            nameMap[name] = component;

                            // return the result - component is assigneble to declared type
                            return (T) component;
                        }
                    }
                }
            }

            if (parent != null)
            {
                return parent.TryGet<T>(name);
            }

            return null;
        }
#endregion

        public void SetLogger(ILogger value)
        {
            // Null is allowed and turns off registration logging.
            _logger = value;
        }
    }
}
