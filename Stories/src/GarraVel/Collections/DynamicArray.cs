/*
 * Array addressed by a contiguous integer range, negative indices included, from _firstIndex to
 * _lastIndex inclusive. Writes outside the range grow the storage just enough to reach them, and
 * the Extend methods grow it to cover a whole span, keeping each element at its logical index.
 * Reads outside the range return default(T). An empty instance has no storage and _lastIndex -1,
 * so no index passes the read bounds check.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GarraVel.Collections
{
	public class DynamicArray<T> : IEnumerable<T>
	{
		private T[] _array;
		private int _firstIndex;
		private int _lastIndex;

		public DynamicArray()
		{
			_lastIndex = -1;
		}

		public DynamicArray(int firstIndex, int initialSize)
		{
			_lastIndex = -1;
			ExtendWithSize(firstIndex, initialSize);
		}

		public int firstIndex
		{
			get { return _firstIndex; }
		}

		public int lastIndex
		{
			get { return _lastIndex; }
		}

		public int size
		{
			get
			{
				if (_array != null)
				{
					return _array.Length;
				}
				else
				{
					return 0;
				}
			}
		}

		public T this[int i]
		{
			get
			{
				if ((i >= _firstIndex) && (i <= _lastIndex))
				{
					return _array[i - _firstIndex];
				}
				else
				{
					return default(T);
				}
			}

			set
			{
				// Grows storage first so i - _firstIndex is a valid position; this can move
				// _firstIndex down.
				ExtendIfNeeded(i);
				_array[i - _firstIndex] = value;
			}
		}

		public void ExtendWithIndex(int firstIndex, int lastIndex)
		{
			if (firstIndex > lastIndex)
			{
				int temp = firstIndex;
				firstIndex = lastIndex;
				lastIndex = temp;
			}

			// Bounds are inclusive and may come in either order: (5, 2) covers 2..5, a size of 4.
			ExtendWithSize(firstIndex, lastIndex - firstIndex + 1);
		}

		public void ExtendWithSize(int firstIndex, int size)
		{
			// A size of 0 falls through both branches and changes nothing.
			if (size > 0)
			{
				T[] array = _array;

				if (array != null)
				{
					int oldFirstIndex = _firstIndex;
					int oldSize = array.Length;
					int oldLastIndex = oldFirstIndex + oldSize;

					int newLastIndex = firstIndex + size;

					int newFirstIndex = (firstIndex > oldFirstIndex) ? oldFirstIndex : firstIndex;
					int newEndIndex = (newLastIndex < oldLastIndex) ? oldLastIndex : newLastIndex;
					// The last-index values here are exclusive ends. The union of old and
					// requested spans: old 0..3 with ExtendWithSize(-2, 3) gives newFirstIndex -2,
					// newEndIndex 4, newSize 6, with old data copied to offset 2. A span already
					// covered leaves oldSize >= newSize and nothing changes.
					int newSize = newEndIndex - newFirstIndex;

					if (oldSize < newSize)
					{
						T[] newArray = new T[newSize];
						Array.Copy(array, 0, newArray, oldFirstIndex - newFirstIndex, oldSize);

						_array = newArray;
						_firstIndex = newFirstIndex;
						_lastIndex = newEndIndex - 1;
					}
				}
				else
				{
					_array = new T[size];
					_firstIndex = firstIndex;
					_lastIndex = firstIndex + size - 1;
				}
			}
			else if (size < 0)
			{
				throw new ArgumentOutOfRangeException("size", "is less than zero");
			}
		}

		public bool TryGetIndexOf(T item, out int index)
		{
			// Scans the storage from the lowest index and reports the first match as a logical
			// index; on a miss index is 0.
			for (int i = 0, iEnd = (_array != null) ? _array.Length : 0; i < iEnd; i++)
			{
				if (object.Equals(_array[i], item))
				{
					index = i + _firstIndex;
					return true;
				}
			}

			index = default(int);
			return false;
		}

		public bool Contains(T item)
		{
			int index;
			return TryGetIndexOf(item, out index);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}

			if (_array == null)
			{
				return;
			}

			// arrayIndex is a logical source index in this collection; the target array is always
			// filled from position 0.
			if (arrayIndex < _firstIndex)
			{
				throw new ArgumentOutOfRangeException(
					string.Format("Start index is smaller than lowest available index ({0}).", _firstIndex));
			}
			else if (arrayIndex > _lastIndex)
			{
				throw new ArgumentOutOfRangeException(
					string.Format("Start index is bigger than largest available index ({0}).", _lastIndex));
			}

            int elementsCopied = 0;
			int arraySize = array.Length;
			int sourceStartIndex = arrayIndex - _firstIndex;
            int destinationIndex = arrayIndex - _firstIndex;
            // Copies the smaller of array.Length and the count from arrayIndex to the end; e.g.
            // range 10..14, arrayIndex 12, array length 5 copies 3 items into array[0..2].
            int elementsToCopy = ((arraySize >= _array.Length - sourceStartIndex) ? _array.Length - sourceStartIndex : arraySize);

            while (elementsCopied < elementsToCopy)
            {
                array[elementsCopied++] = _array[destinationIndex++];
            }
        }

		#region IEnumerable



		public IEnumerator<T> GetEnumerator()
		{
			if (_array == null)
			{
				yield break;
			}

			// Bounds are captured at the first MoveNext and checked before each yield, so growth
			// aborts enumeration while writes inside the range do not. Every slot is yielded,
			// including never-written defaults.
			int begin = _firstIndex;
			int end = _lastIndex;

			for (int i = 0, iend = _array.Length; i < iend; ++i)
			{
				if ((begin != _firstIndex) || (end != _lastIndex))
				{
					throw new InvalidOperationException("Collection modified.");
				}

				yield return _array[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			if (_array == null)
			{
				yield break;
			}

			int begin = _firstIndex;
			int end = _lastIndex;

			for (int i = 0, iend = _array.Length; i < iend; ++i)
			{
				if ((begin != _firstIndex) || (end != _lastIndex))
				{
					throw new InvalidOperationException("Collection modified.");
				}

				yield return _array[i];
			}
		}

		#endregion //IEnumerable

		private void ExtendIfNeeded(int index)
		{
			int arrayFirstIndex = _firstIndex;
			T[] oldArray = _array;

			if (oldArray != null)
			{
				int oldArraySize = _array.Length;

				if (arrayFirstIndex > index)
				{
					// Prepends exactly the missing slots: range 5..7 and a write at 2 give delta
					// 3, newSize 6, range 2..7.
					int delta = arrayFirstIndex - index;
					int newSize = delta + oldArraySize;

					T[] newArray = new T[newSize];
					Array.Copy(oldArray, 0, newArray, delta, oldArraySize);

					_array = newArray;
					_firstIndex = index;
					_lastIndex = index + newSize - 1;
				}
				else if ((arrayFirstIndex + oldArraySize) <= index)
				{
					// Extends exactly up to index: range 5..7 and a write at 10 give newSize 6,
					// range 5..10.
					int newSize = index - arrayFirstIndex + 1;

					T[] newArray = new T[newSize];
					Array.Copy(oldArray, newArray, oldArraySize);

					_array = newArray;
					_lastIndex = arrayFirstIndex + newSize - 1;
				}
			}
			else
			{
				// The first write creates a single slot at that index.
				_array = new T[1];
				_firstIndex = index;
				_lastIndex = index;
			}
		}
	}

}
