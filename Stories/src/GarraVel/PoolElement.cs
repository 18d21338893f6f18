/*
 * Returns a pooled GameObject to its pool when pool and prefab are both set; otherwise it
 * deactivates and destroys the object.
 */
using System;
using UnityEngine;

namespace GarraVel
{
	public class PoolElement : MonoBehaviour 
	{
		[NonSerialized]
		public GameObjectPool pool;

		[NonSerialized]
		public GameObject prefab;

		[NonSerialized]
		public Transform poolTransform;

		public void ReturnToPool()
		{
			ReturnToPool(false);
		}

		public virtual void ReturnToPool(bool keepParent)
		{
			if(pool != null && prefab != null)
			{
				pool.ReturnInstance(gameObject, keepParent);
			}
			else
			{
				gameObject.SetActive(false);
				Destroy(gameObject);
			}
		}

		protected virtual void Awake()
		{
		}

		protected virtual void OnDestroy()
		{
			// Clearing these leaves the destroyed object holding no references to the pool, prefab
			// or pool transform.
			this.pool = null;
			this.prefab = null;
			this.poolTransform = null;
		}
	}
}
