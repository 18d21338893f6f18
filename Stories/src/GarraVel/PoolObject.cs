/*
 * At Awake, gathers every component on the GameObject and its descendants that implements
 * CleanCode, so OnPush can notify them all. Also records a slot index for each pool id, using -1
 * for an unset slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
	public class PoolObject : MonoBehaviour
	{

		public interface CleanCode
		{
			void OnPushInstance();
		}

		[NonSerialized]
		static System.Type cleanCodeType = typeof(CleanCode);

		[NonSerialized]
		List<CleanCode> cleanList;

		[NonSerialized]
		List <int> indices = new List<int> ();

		void Awake()
		{
			MakeCleanList(this.gameObject);
		}

		void MakeCleanList(GameObject go)
		{
			Component [] allComponents = go.GetComponents<Component>();
			if (allComponents != null && allComponents.Length > 0)
			{
				for (int i = 0, length = allComponents.Length; i < length; i ++)
				{
					Component comp = allComponents[i];
					if (comp != null && cleanCodeType.IsAssignableFrom(comp.GetType()))
					{
						// The list is created only when a match is found, so OnPush does nothing
						// if no CleanCode component exists.
						if (cleanList == null)
						{
							cleanList = new List<CleanCode>();
						}
						cleanList.Add(comp as CleanCode);
					}
				}
			}

			// Recursing into each child finds components anywhere in the hierarchy at Awake time;
			// children added later are not collected.
			foreach(Transform child in go.transform)
			{
				MakeCleanList(child.gameObject);
			}
		}

		public void OnPush()
		{
			if (cleanList != null)
			{
				for (int i = 0, length = cleanList.Count; i < length; i ++)
				{
					cleanList[i].OnPushInstance();
				}
			}
		}
		
		public void SetPoolIndex(int poolId, int index)
		{
			ExpandArray(poolId);
			this.indices[poolId] = index;
		}
		
		public void UnsetPoolIndex(int pooldId)
		{
			if (pooldId >= 0 && pooldId < this.indices.Count)
			{
				this.indices[pooldId] = -1;
			}
		}
		
		public int GetPoolIndex(int poolId)
		{
			if (poolId >= 0 && poolId < this.indices.Count)
			{
				return this.indices[poolId];
			}
			return -1;
		}

		void ExpandArray(int poolId)
		{
			var list = this.indices;
			list.Reserve(poolId, true);
			// Pads with -1 until poolId is a valid index. With Count 2 and poolId 4, entries 2, 3
			// and 4 are added.
			for (int i = list.Count; i <= poolId; ++i)
			{
				list.Add(-1);
			}
		}
	}
}
