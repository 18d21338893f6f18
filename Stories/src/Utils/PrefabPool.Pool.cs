using UnityEngine;

namespace Utils
{
	
		/// <summary>
		/// Pop, Push and instance creation. Idle instances wait inactive under the pool's parent.
		/// </summary>
		public partial class PrefabPool<T> where T : Behaviour {

			/// <summary>
			/// Takes the oldest idle instance, or makes a new one when none is left, and activates it
			/// as the last child so popped instances show in pop order.
			/// </summary>
			public T Pop()
			{
				T element;
				if (instances.Count > 0)
				{
					element = instances[0];
					instances.RemoveAt(0);
				}
				else
				{
					element = CreateInstance();
				}
				element.transform.SetAsLastSibling();
				element.gameObject.SetActive(true);
				return element;
			}

			/// <summary>
			/// Deactivates the element and moves it back under the pool's parent, so it survives
			/// when the object it was shown in is destroyed.
			/// </summary>
			public void Push(T element)
			{
				element.gameObject.SetActive(false);
				element.transform.SetParent(parent, false);
				instances.Add(element);
			}

			protected T CreateInstance()
			{
				T element = Object.Instantiate(prefab, parent);
				element.gameObject.SetActive(false);
				return element;
			}
		}
}
