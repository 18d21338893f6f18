/*
 * Extension and static helpers over Unity GameObjects, Components and Transforms: finding
 * components by interface or type, searching and enumerating the child hierarchy, building name
 * paths, copying component members by reflection, creating or reparenting objects with chosen
 * local transforms, and checking for missing meshes and textures. Most searches recurse
 * depth-first through transform children, visiting a node before its children, so the first match
 * is the one nearest the top of the earliest branch. GetNamePath with a root shares one static
 * StringBuilder across calls and empties it before returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System.Text;


namespace GarraVel
{
	public static class GameObjectExtensions 
	{
		//---------------------------------------------------------------------------
		public static T GetComponentByInterface<T>(this GameObject instance) where T : class
		{
			// Tests components in GetComponents order and returns the first that casts to T, which
			// lets T be an interface that Component itself does not implement; null when none
			// match.
			Component[] allComponents = instance.GetComponents<Component>();
			for(int i = 0, length = allComponents.Length; i < length; i++) 
			{
				T component = allComponents[i] as T;
				if (component != null) 
				{
					return component;
				}
			}
			return null;
		}
		

		//---------------------------------------------------------------------------
		public static T GetComponentByInterfaceInChildren<T>(this GameObject instance) where T : class 
		{
			// GetComponentsInChildren includes this object itself and, with Unity's default
			// arguments, skips inactive children.
			Component[] allComponents = instance.GetComponentsInChildren<Component>();
			for(int i = 0, length = allComponents.Length; i < length; i++) 
			{
				T component = allComponents[i] as T;
				if (component != null) 
				{
					return component;
				}
			}
			return null;
		}
				
		
		//---------------------------------------------------------------------------
		public static List<T> GetComponentsByInterface<T>(this GameObject instance) where T : class 
		{
			Component[] allComponents = instance.GetComponents<Component>();
			// Capacity is the component count, the most items the list can receive.
			List<T> list = new List<T>(allComponents.Length);
			for(int i = 0, length = allComponents.Length; i < length; i++)
			{
				T component = allComponents[i] as T;
				if(component != null)
				{
					list.Add(component);
				}
			}
			return list;
		}

		
		//---------------------------------------------------------------------------
		public static T GetComponentAndWarnIfMissing<T>(this GameObject instance, bool useLogError = false) where T : Component
		{			
			T component = instance.GetComponent<T>();
			
			// The lookup result is returned either way, null when missing; the flag only chooses
			// between the error and warning log levels.
			if(component == null)
			{
				string message = string.Format("Requested component '{0}' is not available in game object {1}.", typeof(T).FullName, DebugUtils.GetNameInHierarchy(instance));
				if(useLogError)
				{
					Debug.LogError(message);
				}
				else
				{
					Debug.LogWarning(message);
				}
			}
			
			return component;
		}

		
		//---------------------------------------------------------------------------
		public static T GetComponentAndWarnIfMissing<T>(this Component instance, bool useLogError = false) where T : Component
		{
			// Same as the GameObject overload, looking on the component's own game object.
			T component = instance.GetComponent<T>();
			
			if(component == null)
			{
				string message = string.Format("Requested component '{0}' is not available in game object {1}.", typeof(T).FullName, DebugUtils.GetNameInHierarchy(instance.gameObject));
				if(useLogError)
				{
					Debug.LogError(message);
				}
				else
				{
					Debug.LogWarning(message);
				}
			}
			
			return component;
		}

	
		//---------------------------------------------------------------------------
		public static void ResetTransform(this GameObject instance, GameObject prefab, GameObject parent)
		{
			// Does nothing when prefab is null, leaving instance untouched.
			if (prefab != null) 
			{
				if (parent != null) 
				{
					// With worldPositionStays false the local values are kept, and they are then
					// overwritten with the prefab's, so the instance sits relative to parent as
					// the prefab does at its own root.
					instance.transform.SetParent(parent.transform, false);
					instance.transform.localScale = prefab.transform.localScale;
					instance.transform.localPosition = prefab.transform.localPosition;
					instance.transform.localRotation = prefab.transform.localRotation;
				} 
				else 
				{
					// Without a parent the instance goes to the scene root with identity local
					// values, ignoring the prefab's transform.
					instance.transform.parent = null;
					instance.transform.localScale = Vector3.one;
					instance.transform.localPosition = Vector3.zero;
					instance.transform.localRotation = Quaternion.identity;
				}
				// Unity names an instantiated copy with a "(Clone)" suffix; this gives back the
				// prefab's plain name.
				instance.name = prefab.name;
			}
		}
		

		//---------------------------------------------------------------------------
		public static GameObject InstantiateWithParent(this GameObject prefab, GameObject parent)
		{
			if (prefab != null) 
			{
				// The copy is made at the scene root first, then ResetTransform parents it and
				// applies the prefab's local values.
				GameObject instance = (GameObject) GameObject.Instantiate(prefab);
				ResetTransform(instance, prefab, parent);
				return instance;
			}
			return null;
		}
		
		
		//---------------------------------------------------------------------------
		public static GameObject FindGameObjectWithTagInChilds(this GameObject gameObject, string tag)
		{
			// The starting object is tested first, so it wins over any descendant with the same
			// tag.
			if (gameObject.tag.Equals(tag)) 
			{
				return gameObject;
			}
			foreach(Transform t in gameObject.transform)
			{
				GameObject go = FindGameObjectWithTagInChilds(t.gameObject, tag);
				if (go != null) 
				{
					return go;
				}
			}
			return null;
		}
		
		
		//---------------------------------------------------------------------------
		/// <summary>
		/// Looks for all gameObjects with given name in the tree of the given object
		/// </summary>
		/// <returns>The game object with names in childs.</returns>
		/// <param name="gameObject">Game object.</param>
		/// <param name="name">Name of the game object you look for.</param>
		public static GameObject[] FindAllGameObjectsWithNameInChilds(this GameObject gameObject, string name)
		{
			List<GameObject> list = new List<GameObject>();
			// Fills one list through the recursive overload, then copies it into an array; the
			// array is empty when nothing matches.
			FindAllGameObjectsWithNameInChilds(gameObject, name, ref list);
			return list.ToArray();
		}
		
		
		//---------------------------------------------------------------------------
		/// <summary>
		/// Looks for all gameObjects with given name in the tree of the given object
		/// </summary>
		/// <returns>The game object with names in childs.</returns>
		/// <param name="gameObject">Game object.</param>
		/// <param name="name">Name of the game object you look for.</param>
		/// <param name="list">where all found GameObjects will be added into.</param>
		public static void FindAllGameObjectsWithNameInChilds(this GameObject gameObject, string name, ref List<GameObject> list)
		{
			// A match is appended before its descendants are searched, so the list runs from the
			// top of each branch down, the starting object included.
			if (gameObject.name.Equals(name)) {
				list.Add(gameObject);
			}
			foreach(Transform t in gameObject.transform)
			{
				FindAllGameObjectsWithNameInChilds(t.gameObject, name, ref list);
			}
		}
		
		
		//---------------------------------------------------------------------------
		public static GameObject FindGameObjectWithNameInChilds(this GameObject gameObject, string name)
		{
			// Returns the first match in the same top-down order, the starting object included;
			// names are compared exactly, case-sensitive.
			if (gameObject.name.Equals(name)) 
			{
				return gameObject;
			}
			foreach(Transform t in gameObject.transform)
			{
				GameObject go = FindGameObjectWithNameInChilds(t.gameObject, name);
				if (go != null) 
				{					
					return go;
				}
			}
			return null;
		}
		
		
		//---------------------------------------------------------------------------
		public static List<T> FindAllGameObjectsWithComponentInChilds<T>(this GameObject gameObject) where T : Component
		{
			List<T> list = new List<T>();
			// Collects at most one T per object, since GetComponent returns a single component;
			// the list holds components, not game objects, this object's first and then each child
			// subtree in turn.
			T component = (T) gameObject.GetComponent(typeof(T));
			if (component != null) 
			{
				list.Add(component);
			}
			foreach(Transform t in gameObject.transform)
			{
				list.AddRange(FindAllGameObjectsWithComponentInChilds<T>(t.gameObject));
			}
			return list;
		}
		
		

		//---------------------------------------------------------------------------
		public static T FindGameObjectWithComponentInChilds<T>(this GameObject gameObject) where T : Component
		{
			// Stops at the first object in top-down order that has a T.
			T component = (T) gameObject.GetComponent(typeof(T));
			if (component != null) 
			{
				return component;
			}
			foreach(Transform t in gameObject.transform)
			{
				component = FindGameObjectWithComponentInChilds<T>(t.gameObject);
				if(component != null)
				{
					return component;
				}
			}
			return null;
		}

		
		//---------------------------------------------------------------------------    
		public static void SetParentWithoutChangingLocalTransformations(Transform parent, Transform child) 
		{
			// Setting Transform.parent keeps the world pose and recomputes local values, so they
			// are saved first and written back to keep the child's local placement under the new
			// parent.
			Vector3 localPosition = child.localPosition;
			Vector3 localScale = child.localScale;
			Quaternion localRotation = child.localRotation;
			
			child.parent = parent;
			child.localPosition = localPosition;
			child.localScale = localScale;
			child.localRotation = localRotation;
		}

		//---------------------------------------------------------------------------
		public static T SafeComponent<T>(this Component thisComponent) where T : Component
		{
			// Get or add component
			T component = thisComponent.GetComponent<T>();
			// Get-or-add: an existing component is reused, so at most one is added per call.
			if (component == null) component = thisComponent.gameObject.AddComponent<T>();
			return component;
		}

		//---------------------------------------------------------------------------
		public static T SafeComponent<T>(this GameObject gameObject) where T : Component
		{
			// Get or add component
			T component = gameObject.GetComponent<T>();
			if (component == null) component = gameObject.AddComponent<T>();
			return component;
		}

		//---------------------------------------------------------------------------
		
		public static T GetComponentOnSelfOrInChilds<T>(this GameObject gameObject) where T : Component
		{
			T component = gameObject.GetComponent<T>();
			if (component == null) component = gameObject.GetComponentInChildren<T>();
			return component;
		}

		//---------------------------------------------------------------------------
		
		public static List<T> GetComponentsOnSelfOrInChilds<T>(this GameObject gameObject) where T : Component
		{
			List<T> list = new List<T>();

			// Gathers every T on this object, then recurses into each child, so components come in
			// top-down object order; transform enumeration also reaches inactive children.
			var components = gameObject.GetComponents<T>();
			foreach(T component in components)
			{
				if(component != null)
				{
					list.Add(component);
				}
			}
			foreach(Transform t in gameObject.transform)
			{
				list.AddRange(GetComponentsOnSelfOrInChilds<T>(t.gameObject));
			}

			return list;
		}

		//---------------------------------------------------------------------------
		
		public static ISprite GetISprite(this GameObject gameObject)
		{
			if (gameObject == null) return null;

			MonoBehaviour[] components = gameObject.GetComponents<MonoBehaviour>();
			foreach(MonoBehaviour component in components)
			{
				// Disabled behaviours are skipped; the first enabled one implementing ISprite, in
				// GetComponents order, is returned.
				if (component.enabled && typeof(ISprite).IsAssignableFrom(component.GetType()))
				{
					return (ISprite)component;
				}
			}

			return null;
		}

		//---------------------------------------------------------------------------
		
		public static IEnumerable<Transform> Enumerate(this Transform transform)
		{
			// Yields every descendant but not the transform itself, each child followed by its
			// whole subtree before the next sibling. Each level nests another iterator, so deeper
			// hierarchies cost more per item.
			foreach(Transform child in transform)
			{
				yield return child;
				foreach(Transform grandchild in Enumerate(child))
					yield return grandchild;
			}
		}

		//---------------------------------------------------------------------------
		
		public static IEnumerable<GameObject> Enumerate(this GameObject gameObject)
		{
			// Same walk as the Transform overload, yielding game objects.
			foreach(Transform child in gameObject.transform)
			{
				yield return child.gameObject;
				foreach(Transform grandchild in Enumerate(child))
					yield return grandchild.gameObject;
			}
		}

		//---------------------------------------------------------------------------
		
		public static IEnumerable<GameObject> Enumerate(this Component component)
		{
			return Enumerate(component.gameObject);
		}

		//---------------------------------------------------------------------------
		
		public static IEnumerable<GameObject> Enumerate<T>(this GameObject gameObject) where T : Component
		{
			// Recursion continues below children that lack a T, so matches under a non-matching
			// object are still yielded; the starting object is never tested.
			foreach(Transform child in gameObject.transform)
			{
				var obj = child.gameObject;
				var component = obj.GetComponent<T>();
				if (component != null)
				{
					yield return obj;
				}
				foreach(var grandchild in Enumerate<T>(obj))
					yield return grandchild;
			}
			yield break;
		}

		//---------------------------------------------------------------------------
		
		public static IEnumerable<GameObject> Enumerate<T>(this Component component) where T : Component
		{
			return Enumerate<T>(component.gameObject);
		}

		//---------------------------------------------------------------------------
		
		private static StringBuilder stringBuilderForGetNamePath = new StringBuilder();

		//---------------------------------------------------------------------------
		
		public static string GetNamePathWithComponentName(this Component comp)
		{
			return GetNamePath(comp.gameObject) + ": " + comp.GetType().Name;
		}

		//---------------------------------------------------------------------------
		
		public static string GetNamePath(this Component comp)
		{
			return GetNamePath(comp.gameObject);
		}

		//---------------------------------------------------------------------------
		
		public static string GetNamePath(this GameObject go)
		{
			// Walks up to the scene root, prefixing each ancestor's name. For C under B under A
			// this gives "A/B/C".
			Transform t = go.transform;
			string s = t.name;
			while((t = t.parent) != null)
				s = t.name + "/" + s;
			return s;
		}

		//---------------------------------------------------------------------------
		
		public static string GetNamePath(this GameObject go, Transform root)
		{
			Transform t = go.transform;
			// Stops before root, so root's name is excluded; if root is not an ancestor the walk
			// runs to the scene root. For C under B under root this gives "B/C".
			while(t != root && t != null)
			{
				// The first name inserted is go's own and gets no trailing slash; each ancestor
				// after it is inserted with one.
				if (stringBuilderForGetNamePath.Length == 0)
					stringBuilderForGetNamePath.Insert(0, t.name);
				else
					stringBuilderForGetNamePath.Insert(0, t.name + "/");
				t = t.parent;
			}
			string resultString = stringBuilderForGetNamePath.ToString();
			// Emptying the shared builder keeps the next call's result from carrying this one's
			// names.
			stringBuilderForGetNamePath.Length = 0;

			return resultString;
		}

		//---------------------------------------------------------------------------
		
		public static T GetCopyOf<T>(this Component comp, T other) where T : Component 
		{
			Type type = comp.GetType();
			// Copies only when both components have exactly the same runtime type; otherwise
			// returns null and comp is left unchanged.
			if (type != other.GetType()) return null; // type mis-match
			// DeclaredOnly limits copying to members declared on that type itself, so properties
			// and fields of base classes are not copied; Default is zero and adds nothing to these
			// flags.
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Default | BindingFlags.DeclaredOnly;
			PropertyInfo[] pinfos = type.GetProperties(flags);
			foreach (var pinfo in pinfos) 
			{
				if (pinfo.CanWrite) 
				{
					try 
					{
						// A property whose getter or setter throws is skipped and the rest
						// continue.
						pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
					}
					catch { }
				}
			}
			FieldInfo[] finfos = type.GetFields(flags);
			foreach (var finfo in finfos) 
			{
				// Fields are assigned directly, so reference-typed fields end up shared by both
				// components.
				finfo.SetValue(comp, finfo.GetValue(other));
			}
			return comp as T;
		}

		//---------------------------------------------------------------------------
		
		public static T AddComponent<T>(this GameObject go, T toAdd) where T : Component 
		{
			// AddComponent<T> adds a component of type T itself; the copy is made only when
			// toAdd's runtime type is exactly T, otherwise null is returned and the added
			// component keeps its defaults.
			return go.AddComponent<T>().GetCopyOf(toAdd);
		}

		//---------------------------------------------------------------------------
		
		public static Component GetCopyOf (this Component comp, Component other) 
		{
			// Same copy as the generic overload, returning the result as Component.
			Type type = comp.GetType();
			if (type != other.GetType()) 
				return null; // type mis-match
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Default | BindingFlags.DeclaredOnly;
			PropertyInfo[] pinfos = type.GetProperties (flags);
			foreach (var pinfo in pinfos) 
			{
				if (pinfo.CanWrite) 
				{
					try 
					{
						pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
					} catch { }
				}
			}
			FieldInfo[] finfos = type.GetFields (flags);
			foreach (var finfo in finfos) 
			{
				finfo.SetValue (comp, finfo.GetValue (other));
			}
			return comp;
		}

		//---------------------------------------------------------------------------
		
		public static Component AddComponent(this GameObject go, Component toAdd) 
		{
			// Adds a component of toAdd's runtime type, so the type check in GetCopyOf always
			// passes.
			return go.AddComponent (toAdd.GetType()).GetCopyOf (toAdd);
		}

		//---------------------------------------------------------------------------
		
		public static GameObject Clone(this GameObject go)
		{
			// Instantiated under the source's parent with the source's local values, so the clone
			// matches the source's position, rotation and scale.
			GameObject go2 = GameObject.Instantiate<GameObject>(go, go.transform.parent);
			return go2;
		}

		//---------------------------------------------------------------------------
		
		public static void SetActive(GameObject[] list, bool active)
		{
			// A null array is ignored, and null or destroyed entries are skipped, since a
			// destroyed object tests false.
			if (list != null)
			{
				for (int i = 0, length = list.Length; i < length; i++) 
				{
					GameObject go = list [i];
					if (go)
						go.SetActive (active);
				}
			}
		}

		//---------------------------------------------------------------------------
		
		public static bool CheckForMissingMeshes(GameObject gameObject)
		{
			bool missingMeshFound = false;

			// Warn if mesh is missing
			var meshFilters = gameObject.GetComponents<MeshFilter>();
			foreach(var meshFilter in meshFilters)
			{
				if (meshFilter.sharedMesh == null)
				{
					Debug.LogWarning("Missing mesh in " + GetNameWithPredecessors(gameObject));
					missingMeshFound = true;
				}
			}

			// Check child objects
			foreach(Transform t in gameObject.transform)
			{
				// The recursive call comes before ||, so every subtree is checked and logged even
				// after a missing mesh was already found.
				missingMeshFound = CheckForMissingMeshes(t.gameObject) || missingMeshFound;
			}

			return missingMeshFound;
		}

		//---------------------------------------------------------------------------
		
		public static bool CheckForMissingTextures(GameObject gameObject, Dictionary<Material,bool> checkedMaterials)
		{
			bool missingTexturesFound = false;

			var renderers = gameObject.GetComponents<Renderer>();
			foreach(var renderer in renderers)
			{
				// A material already in checkedMaterials is not counted again, so a later object
				// sharing it adds nothing to the result; renderers without a material are skipped.
				if ((renderer.sharedMaterial != null) &&
				    (renderer.sharedMaterial.mainTexture == null) &&
				   !checkedMaterials.ContainsKey(renderer.sharedMaterial))
				{
					// The dictionary gains each newly found material that lacks a main texture,
					// once.
					checkedMaterials.Add(renderer.sharedMaterial, true);
					missingTexturesFound = true;
				}
			}

			// Check child objects
			foreach(Transform t in gameObject.transform)
			{
				// Recursion comes first, as in CheckForMissingMeshes, so no subtree is skipped.
				missingTexturesFound = CheckForMissingTextures(t.gameObject, checkedMaterials) || missingTexturesFound;
			}

			return missingTexturesFound;
		}

		//---------------------------------------------------------------------------
		
		static private string GetNameWithPredecessors(GameObject gameObject)
		{
			// Builds quoted names joined by " > " from the scene root down, e.g. "A" > "B" > "C"
			// for C under B under A.
			string path = "\"" + gameObject.name + "\"";
			while (gameObject.transform.parent)
			{
				gameObject = gameObject.transform.parent.gameObject;
				path = "\"" + gameObject.name + "\"" + " > " + path;
			}

			return path;
		}
			
		//---------------------------------------------------------------------------
		
		public static GameObject GetChildByName(GameObject obj, string childName)
		{
			// Direct children only, first exact name match; deeper descendants are not searched.
			foreach(Transform t in obj.transform)
			{
				if (t.gameObject.name == childName) return t.gameObject;
			}
			return null;
		}

		//---------------------------------------------------------------------------
		
		public static GameObject NewChild(this GameObject parent)
		{
			// A new GameObject starts at the scene root; after reparenting, local values are reset
			// so it sits at the parent's origin with unit scale and no rotation. A null or
			// destroyed parent leaves it at the root.
			GameObject go = new GameObject();
			if (parent) {
				go.transform.parent = parent.transform;
			}
			Transform t = go.transform;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;
			t.localRotation = Quaternion.identity;
			return go;
		}

		//---------------------------------------------------------------------------
		
		public static GameObject NewChild(this GameObject parent, string name)
		{
			// Same setup as the unnamed overload, with the name set afterwards.
			GameObject go = NewChild(parent);
			go.name = name;
			return go;
		}
	}
}
