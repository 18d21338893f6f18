/*
 * Holds a prefab, an optional parent transform and a list of instances built by CreateInstance:
 * the given number at construction, and more on request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
	
		public partial class PrefabPool<T> where T : Behaviour {

			protected T prefab;
			protected List<T> instances;
			protected Transform parent;

			public PrefabPool(T prefab, int size, Transform parent = null)
			{
				instances = new List<T>();
				this.prefab = prefab;
				this.parent = parent;
				for(int i = 0; i < size; i++)
				{
					instances.Add(CreateInstance());
				}
			}
			
			/// <summary>
			/// Only adds instances; a size at or below the current count does nothing.
			/// </summary>
			public void GuaranteSize(int size)
			{
				for (int i = instances.Count; i < size; i++) {
					instances.Add(CreateInstance());
				}
			}
		
			public void Push(List<T> elements)
			{
				foreach(T element in elements)
				{
					Push(element);
				}
			}
		}
}
