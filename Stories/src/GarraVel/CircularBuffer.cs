/*
 * Fixed-capacity ring buffer exposed as an IList<T> whose index 0 is the oldest element. Items
 * live in _buffer starting at slot _begin and wrap past the end, with _used of them valid, so
 * logical index i maps to slot (_begin + i) % capacity. PushBack on a full buffer overwrites the
 * oldest item instead of growing. Each mutation bumps _version, and the enumerators throw once it
 * differs from the value they captured.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GarraVel
{
	public class CircularBuffer<T> : IList<T>
	{
		public CircularBuffer(int capacity)
		{
			if (capacity <= 0)
			{
				throw new ArgumentOutOfRangeException("capacity", "Capacity must be greater than 0.");
			}

			_buffer = new T[capacity];
		}

		public int Size { get { return _buffer.Length; } }

		public bool IsFull { get { return _buffer.Length == _used; } }

		public void PushBack(T value)
		{
			int size = _buffer.Length;
			// This is the slot just after the newest item; e.g. capacity 4, _begin 2, _used 2
			// gives (2 + 2) % 4 = 0.
			int offset = (_begin + _used) % size;
			_buffer[offset] = value;

			// When full, offset equals _begin, so the write replaced the oldest item, and
			// advancing _begin makes the next item the oldest: a full a,b,c with capacity 3
			// becomes b,c,d.
			if (_used >= size)
			{
				_begin = (_begin + 1) % size;
			}
			else
			{
				++_used;
			}

			++_version;
		}

		public T PopFront()
		{
			if (_used <= 0)
			{
				throw new InvalidOperationException("Collection is empty.");
			}

			// The vacated slot keeps its value until a later write reuses it.
			T result = _buffer[_begin];
			_begin = (_begin + 1) % _buffer.Length;
			--_used;
			++_version;
			return result;
		}

		public IEnumerator<T> GetReverseEnumerator()
		{
            // An iterator body runs only on the first MoveNext, so the version is captured then,
            // not when GetReverseEnumerator is called.
            int version = _version;
            int size = _buffer.Length;
            // Starts at the newest item and walks backwards, wrapping -1 to size - 1; e.g. size 4,
            // _begin 3, _used 2 reads slot 0 and then slot 3.
            int offset = (_begin + _used - 1) % size;
            for (int i = 0; i < _used; ++i, --offset)
            {
                if (offset < 0)
                {
                    offset = size - 1;
                }
                if (version != _version)
                {
                    throw new InvalidOperationException("Enumerator is invalid. Collection changed.");
                }
                yield return _buffer[offset];
            }
		}



		#region IList<T>

		public int IndexOf(T item)
		{
			int size = _buffer.Length;
			int offset = _begin;

			for (int i = 0; i < _used; ++i, ++offset)
			{
				if (offset >= size)
				{
					offset = 0;
				}

				if (EqualityComparer<T>.Default.Equals(_buffer[offset], item))
				{
					// Returns the logical position, not the physical slot.
					return i;
				}
			}

			return -1;
		}

		public void Insert(int index, T item)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("Index is smaller than 0.");
			}
			else if (index >= _used)
			{
				throw new ArgumentOutOfRangeException("Index is to big.");
			}

			int size = _buffer.Length;
			++_version;

			// Shifts every slot from index to the end of capacity up by one, so when full the
			// newest item falls off: a full a,b,c with Insert(0, x) becomes x,a,b. Index must be
			// below _used, so appending goes through Add.
			for (int i = size - 1; i > index; --i)
			{
				_buffer[(_begin + i) % size] = _buffer[(_begin + i - 1) % size];
			}

			_buffer[(_begin + index) % size] = item;

			if (_used < size)
			{
				++_used;
			}
		}

		public void RemoveAt(int index)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("Index is smaller than 0.");
			}
			else if (index >= _used)
			{
				throw new ArgumentOutOfRangeException("Index is to big.");
			}

			int size = _buffer.Length;

			// Moves each later item one slot toward the front; the last old slot keeps a stale
			// copy beyond _used.
			for (int i = index + 1; i < _used; ++i)
			{
				_buffer[(_begin + i + size - 1) % size] = _buffer[(_begin + i) % size];
			}

			--_used;
			++_version;
		}

		public T this[int index]
		{
			get
			{
				if (index < 0)
				{
					throw new IndexOutOfRangeException();
				}
				else if (index >= _used)
				{
					throw new IndexOutOfRangeException();
				}

				return _buffer[(_begin + index) % _buffer.Length];
			}

			set
			{
				if (index < 0)
				{
					throw new IndexOutOfRangeException();
				}
				else if (index > _used)
				{
					throw new IndexOutOfRangeException();
				}
				else if (index == _used)
				{
					PushBack(value);
				}
				else
				{
					_buffer[(_begin + index) % _buffer.Length] = value;
					++_version;
				}
			}
		}

		#endregion IList<T>



		#region ICollection<T>

		public void Add(T item)
		{
			PushBack(item);
		}

		public void Clear()
		{
			if (_used == 0)
			{
				return;
			}

			// Only live slots are reset to default, so the buffer stops referencing them; _begin
			// stays where it was.
			int offset = _begin;
			int size = _buffer.Length;

			for (int i = 0; i < _used; ++i, ++offset)
			{
				if (offset >= size)
				{
					offset = 0;
				}

				_buffer[offset] = default(T);
			}

			_used = 0;
			++_version;
		}

		public bool Contains(T item)
		{
			return IndexOf(item) >= 0;
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			else if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "is negative");
			}
			else if ((array.Length - arrayIndex) < _used)
			{
				throw new ArgumentException("Array is to small.");
			}

			int offset = _begin;
			int size = _buffer.Length;

			for (int i = 0; i < _used; ++i, ++offset)
			{
				if (offset >= size)
				{
					offset = 0;
				}

				array[i + arrayIndex] = _buffer[offset];
			}
		}

		public bool Remove(T item)
		{
			int index = IndexOf(item);
			bool result = index >= 0;

			if (result)
			{
				RemoveAt(index);
			}

			return result;
		}

		public int Count { get { return _used; } }
		public bool IsReadOnly { get { return false; } }

		#endregion ICollection<T>



		#region IEnumerable<T>

		public IEnumerator<T> GetEnumerator()
		{
			int version = _version;
			int offset = _begin;
			int size = _buffer.Length;

			for (int i = 0; i < _used; ++i, ++offset)
			{
				if (offset >= size)
				{
					offset = 0;
				}

				if (version != _version)
				{
					throw new InvalidOperationException("Enumerator is invalid. Collection changed.");
				}

				yield return _buffer[offset];
			}
		}

		#endregion IEnumerable<T>

		#region IEnumerable

		IEnumerator IEnumerable.GetEnumerator()
		{
			int version = _version;
			int offset = _begin;
			int size = _buffer.Length;

			for (int i = 0; i < _used; ++i, ++offset)
			{
				if (offset >= size)
				{
					offset = 0;
				}

				if (version != _version)
				{
					throw new InvalidOperationException("Enumerator is invalid. Collection changed.");
				}

				yield return _buffer[offset];
			}
		}

		#endregion IEnumerable

		/// <summary>
		/// Backing storage; its length is the fixed capacity.
		/// </summary>
		private T[] _buffer;
		/// <summary>
		/// Physical slot of the oldest item.
		/// </summary>
		private int _begin;
		/// <summary>
		/// Number of valid items, from 0 up to capacity.
		/// </summary>
		private int _used;
		/// <summary>
		/// Mutation counter compared by the enumerators.
		/// </summary>
		private int _version;
	}
}
