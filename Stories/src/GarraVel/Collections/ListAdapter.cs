/*
 * Presents an IList<InputT> as an IList<OutputT> and as a non-generic IList without copying it, so
 * every read and write goes straight to the wrapped list. Items coming out are upcast to OutputT,
 * and items going in are cast down to InputT. The non-generic IList and ICollection members cast
 * the wrapped list itself to those interfaces, so they work only when it implements them, as
 * List<T> does. ListProxy adds a settable target so the wrapped list can be swapped later.
 */
using System.Collections;
using System.Collections.Generic;



namespace GarraVel.Collections
{
	public class ListAdapter<InputT, OutputT> : IList<OutputT>, IList where InputT : OutputT where OutputT : class
	{
		/// <summary>
		/// Shared with ListProxy, which replaces it through target; every member reads it afresh,
		/// so a swap takes effect on the next call.
		/// </summary>
		protected IList<InputT> list;
		
		//---------------------------------------------------------------------------
		
		public ListAdapter(IList<InputT> list)
		{
			this.list = list;
		}
		
		
		//---------------------------------------------------------------------------
		public int IndexOf(OutputT item)
		{
			// As in Contains and Remove, the argument is cast to InputT before the search, so an
			// OutputT of another subtype throws InvalidCastException rather than reporting not
			// found.
			return this.list.IndexOf((InputT)item);
		}
		
		
		//---------------------------------------------------------------------------
		public void Insert(int index, OutputT item)
		{
			this.list.Insert(index, (InputT)item);
		}
		
		
		//---------------------------------------------------------------------------
		public void RemoveAt(int index)
		{
			this.list.RemoveAt(index);
		}
		
		
		//---------------------------------------------------------------------------
		public OutputT this[int index]
		{
			// Since InputT derives from OutputT, this as is an upcast and yields null only for a
			// null item.
			get { return this.list[index] as OutputT; }
			// The downcast throws InvalidCastException when value is an OutputT that is not an
			// InputT.
			set { this.list[index] = (InputT)value; }
		}
		
		
		//---------------------------------------------------------------------------
		public void Add(OutputT item)
		{
			this.list.Add((InputT)item);
		}
		
		
		//---------------------------------------------------------------------------
		public void Clear()
		{
			this.list.Clear();
		}
		
		
		//---------------------------------------------------------------------------
		public bool Contains(OutputT item)
		{
			return this.list.Contains((InputT)item);
		}

		
		//---------------------------------------------------------------------------
		public void CopyTo(OutputT[] array, int arrayIndex)
		{
			// Writes Count items starting at arrayIndex, in the wrapped list's order; the array
			// indexer throws when the array is too short.
			foreach(InputT item in this.list)
			{
				array[arrayIndex++] = item as OutputT;
			}
		}
		
		
		//---------------------------------------------------------------------------
		public bool Remove(OutputT item)
		{
			return this.list.Remove((InputT)item);
		}
		
		
		//---------------------------------------------------------------------------
		public int Count
		{
			get { return this.list.Count; }
		}
		
		
		//---------------------------------------------------------------------------
		public bool IsReadOnly
		{
			// Always false, whatever the wrapped list reports.
			get { return false; }
		}
		
		
		//---------------------------------------------------------------------------
		public IEnumerator<OutputT> GetEnumerator()
		{
			foreach(InputT item in this.list)
			{
				yield return item as OutputT;
			}
			yield break;
		}
		
		
		//---------------------------------------------------------------------------
		IEnumerator IEnumerable.GetEnumerator()
		{
			// Yields the items uncast; as objects they are the same references the generic
			// enumerator returns.
			foreach(InputT item in this.list)
			{
				yield return item;
			}
			yield break;
		}
		
		
		//---------------------------------------------------------------------------
		int IList.Add(object value)
		{
			// No cast here, so any check on value's type is the one the wrapped list's IList.Add
			// applies.
			return ((IList)this.list).Add(value);
		}
		
		
		//---------------------------------------------------------------------------
		bool IList.Contains(object value)
		{
			return ((IList)this.list).Contains(value);
		}
		
		
		//---------------------------------------------------------------------------
		int IList.IndexOf(object value)
		{
			return ((IList)this.list).IndexOf(value);
		}
		
		
		//---------------------------------------------------------------------------
		void IList.Insert(int index, object value)
		{
			((IList)this.list).Insert(index, value);
		}
		
		
		//---------------------------------------------------------------------------
		void IList.Remove(object value)
		{
			((IList)this.list).Remove(value);
		}
		
		
		//---------------------------------------------------------------------------
		object IList.this[int index]
		{
			get
			{
				// Reads through the generic indexer, so only the setter below depends on the
				// wrapped list implementing IList.
				return this.list[index];
			}
			set
			{
				((IList)this.list)[index] = value;
			}
		}
		
		
		//---------------------------------------------------------------------------
		bool IList.IsFixedSize
		{
			get { return ((IList)this.list).IsFixedSize; }
		}
		
		
		//---------------------------------------------------------------------------
		void ICollection.CopyTo(System.Array array, int index)
		{
			((ICollection)this.list).CopyTo(array, index);
		}
		
		
		//---------------------------------------------------------------------------
		bool ICollection.IsSynchronized
		{
			get { return ((ICollection)this.list).IsSynchronized; }
		}
		
		
		//---------------------------------------------------------------------------
		object ICollection.SyncRoot
		{
			get { return ((ICollection)this.list).SyncRoot; }
		}
	}


	// ----

	public class ListProxy<InputT, OutputT> : ListAdapter<InputT, OutputT> where InputT : OutputT where OutputT : class
	{
		//---------------------------------------------------------------------------

		public ListProxy() : base(null) 
		{
		}


		//---------------------------------------------------------------------------
		
		public ListProxy(IList<InputT> list) : base(list) 
		{
		}

		//---------------------------------------------------------------------------
		
		public IList<InputT> target
		{
			// Replacing the list redirects every inherited member; after the parameterless
			// constructor the list stays null until this is set, and members used before that
			// throw NullReferenceException.
			set
			{
				this.list = value;
			}
			get
			{
				return this.list;
			}
		}
	}
}
