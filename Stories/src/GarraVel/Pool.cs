/*
 * Keeps per-prefab lists of inactive instances under the pool's own transform, preinstantiated
 * from the prefabs list. Each Pool takes the smallest free integer id in Awake. Each prefab's and
 * instance's PoolObject records, under that id, the index of the prefab's list, so one prefab can
 * belong to several pools. PopInstance reuses or instantiates, and PushInstance reparents and
 * deactivates. A prefab with no index for this pool gets a new list through
 * EmergencyExpandPoolForPrefab. Public methods call Start first so the content exists even before
 * Unity calls Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
	public class Pool : MonoBehaviour
	{
		[Serializable]
		public class PoolPair
		{
			public GameObject prefab;
			/// <summary>
			/// Instances created up front; emergency entries use -1, and their lists start empty.
			/// </summary>
			public int amount = 1;
		}

		public List<PoolPair> prefabs = new List<PoolPair>();

		/// <summary>
		/// Callback run on each child before PushInstances returns it to the pool.
		/// </summary>
		public delegate void CleanCode( GameObject obj );
		
		/// <summary>
		/// Shared by all pools: ids are freed in OnDestroy and reused by later pools.
		/// </summary>
		protected static readonly HashSet<int> usedPoolIDs = new HashSet<int>();
		protected int poolId = -1;
		protected readonly string[] logTags = new string[]{ "pool", "emergency", "allocate", "instantiate", "prefab" };

		protected bool instantiatedAll;
		protected List<GameObject>[] newPool;
		private bool started;

		/// <summary>
		/// True from Awake until OnDestroy resets poolId to -1.
		/// </summary>
		public bool initialized
		{
			get { return poolId >= 0; }
		}
		
		/// <summary>
		/// Takes from the front of the prefab's list, reparents only when needed and can send
		/// Reuse. With an empty list it instantiates, or returns null when createNew is false. A
		/// new instance gets this pool's index on its PoolObject so PushInstance later finds its
		/// list.
		/// </summary>
		public virtual GameObject PopInstance( GameObject prefab, Transform parent, bool createNew = true, bool reuseEvent = false )
		{
			Start();
			var prefabPoolObject = prefab.GetComponent<PoolObject>();
			if( prefabPoolObject == null )
			{
				prefabPoolObject = prefab.AddComponent<PoolObject>();
				Debug.LogWarning( "Pool: prefab " + prefab.name + " is not added to pool. Adding at runtime." );
			}
			var index = prefabPoolObject.GetPoolIndex( poolId );
			if( index < 0 )
			{
				index = EmergencyExpandPoolForPrefab( prefab, prefabPoolObject );
			}
			var list = newPool[index];
			// Entries destroyed while pooled compare equal to null in Unity; they are dropped and
			// the next entry is tried.
			for( ; list.Count > 0; )
			{
				var instance = list[0];
				list.RemoveAt( 0 );
				if( instance == null )
				{
					continue;
				}
				var transform = instance.transform;
				if( transform.parent != parent )
				{
					transform.parent = parent;
				}
				instance.SetActive( true );
				if( reuseEvent == true )
				{
					instance.SendMessage( "Reuse", SendMessageOptions.DontRequireReceiver );
				}
				return instance;
			}
			if( createNew == true )
			{
				var newInstance = Instantiate( prefab, parent );
				newInstance.name = prefab.name;
				var poolObjectSrc = prefab.GetComponent<PoolObject>();
				if( poolObjectSrc )
				{
					var poolObject = newInstance.SafeComponent<PoolObject>();
					poolObject.SetPoolIndex( poolId, index );
				}
				newInstance.SetActive( true );
				return newInstance;
			}
			return null;
		}

		/// <summary>
		/// Children are collected first because PushInstance reparents them, which would change the
		/// child list being enumerated. cleanCode runs on every child before any is pushed.
		/// </summary>
		public virtual void PushInstances( GameObject prefab, GameObject parent, CleanCode cleanCode = null )
		{
			Start();
			var t = parent.transform;
			var list = new List<GameObject>( t.childCount );
			foreach( Transform transform in t )
			{
				var childGo = transform.gameObject;
				if( cleanCode != null )
				{
					cleanCode( childGo );
				}
				list.Add( childGo );
			}
			foreach( var @object in list )
			{
				PushInstance( prefab, @object );
			}
			list.Clear();
		}

		/// <summary>
		/// The list index comes from the instance's own PoolObject; the prefab is used only when
		/// the instance has no index for this pool. An instance without a PoolObject is only logged
		/// and stays active where it is.
		/// </summary>
		public virtual void PushInstance( GameObject prefab, GameObject instance )
		{
			Start();
			if( prefab == null )
			{
				Debug.LogError( "Instance not pushed to pool. Prefab is NULL, instance=" + (instance ? instance.ToString() : "(null)") );
				return;
			}
			if( instance == null )
			{
				return;
			}
			var poolObject = instance.GetComponent<PoolObject>();
			if( poolObject )
			{
				poolObject.OnPush();
				var index = poolObject.GetPoolIndex( poolId );
				if( index < 0 )
				{
					index = EmergencyExpandPoolForPrefab( prefab, poolObject );
				}
				var list = newPool[index];
				if( instance.transform.parent != transform )
				{
					instance.transform.parent = transform;
				}
				list.Add( instance );
				instance.SetActive( false );
			}
			else
			{
				Debug.LogError( "Instance not pushed to pool. Prefab=" + (prefab ? prefab.ToString() : "(null)") + ", instance=" + (instance ? instance.ToString() : "(null)") );
			}
		}

		/// <summary>
		/// newPool is sized to the configured prefabs before preinstantiation; the later call from
		/// Start is stopped by instantiatedAll.
		/// </summary>
		protected virtual void Awake()
		{
			poolId = GenerateUniqueID();
			usedPoolIDs.Add( poolId );
			newPool = new List<GameObject>[prefabs.Count];
			InstantiateContentImmediatelly();
		}

		protected virtual void Start()
		{
			if( started == false )
			{
				started = true;
				InstantiateContentImmediatelly();
			}
		}
		
		/// <summary>
		/// Example: prefabs [A with amount 3, B with amount 0] give list 0 with three inactive A
		/// copies and an empty list 1 of capacity 2. Both prefabs and their copies record index i
		/// under this pool's id.
		/// </summary>
		protected virtual void InstantiateContentImmediatelly()
		{
			if( instantiatedAll == false )
			{
				for( int i = 0, max = prefabs.Count; i < max; i++ )
				{
					var pair = prefabs[i];
					var prefab = pair.prefab;
					var amount = pair.amount;
					var prfb = prefab.SafeComponent<PoolObject>();
					prfb.SetPoolIndex( poolId, i );
					var list = newPool[i];
					if( list == null )
					{
						newPool[i] = list = new List<GameObject>( Math.Max(2, amount) );
					}
					for( var j = 0; j < amount; j++ )
					{
						var newInstance = prefab.InstantiateWithParent(gameObject);
						newInstance.name = prefab.name;
						var pool = newInstance.SafeComponent<PoolObject>();
						pool.SetPoolIndex( poolId, i );
						newInstance.SetActive( false );
						list.Add( newInstance );
					}
				}
				instantiatedAll = true;
			}
		}

		/// <summary>
		/// Removes this pool's index from each configured prefab and returns the id so a later pool
		/// can take it.
		/// </summary>
		protected virtual void OnDestroy()
		{
			for( int i = 0, max = prefabs.Count; i < max; i++ )
			{
				var pair = prefabs[i];
				var prefab = pair.prefab;
				if( prefab == null )
				{
					continue;
				}
				var pool = prefab.GetComponent<PoolObject>();
				if( pool == null )
				{
					continue;
				}
				pool.UnsetPoolIndex( poolId );
			}
			ReturnUniqueID( poolId );
			poolId = -1;
		}

		/// <summary>
		/// Appends a PoolPair and grows newPool by copying into a new array when it is shorter than
		/// prefabs. The last slot gets an empty list, and its index is recorded on the prefab.
		/// Example: with 2 configured prefabs, a new one gets index 2 and newPool grows to length
		/// 3.
		/// </summary>
		protected virtual int EmergencyExpandPoolForPrefab( GameObject prefab, PoolObject prefabPoolObject )
		{
			var newPair = new PoolPair();
			newPair.prefab = prefab;
			newPair.amount = -1;
			prefabs.Add( newPair );
			var os = newPool;
			var osLen = os.Length;
			var newLength = prefabs.Count;
			if( osLen < newLength )
			{
				var nl = new List<GameObject>[newLength];
				for( var i = 0; i < osLen; i++ )
				{
					nl[i] = os[i];
				}
				newPool = nl;
			}
			var index = newLength - 1;
			if( newPool[index] == null )
			{
				newPool[index] = new List<GameObject>();
			}
			prefabPoolObject.SetPoolIndex( poolId, index );
			return index;
		}

		/// <summary>
		/// Linear scan for the lowest free id: with 0 and 2 in use it returns 1.
		/// </summary>
		protected static int GenerateUniqueID()
		{
			var id = 0;
			for( ; usedPoolIDs.Contains(id); id++ ) { }
			return id;
		}

		protected static void ReturnUniqueID( int id )
		{
			usedPoolIDs.Remove( id );
		}
	}
}
