/*
 * A FIFO queue of linked elements that are recycled through the shared unusedElements pool. Every
 * PooledQueue<T> with the same T shares one QueueList from allLists, keyed by its type.
 */
using System;

public sealed class PooledQueue<T> : PooledQueueBase
{

	QueueList items;

	public PooledQueue()
	{
		Type itemType = this.GetType ();
		// A second instance with the same T finds the existing list, so both see and change the
		// same items.
		if (! allLists.TryGetValue(itemType, out this.items))
		{
			this.items = new QueueList ();
			allLists.Add(itemType, this.items);
		}
	}

	public int Count
	{
		get {
			return this.items.Count;
		}
	}

	~PooledQueue()
	{
		this.items = null;
	}

	public static void Clear()
	{
		// typeof(PooledQueue<T>) equals the key the constructor uses, so this empties the list shared by all
		// instances of this queue type.
		Type itemType = typeof (PooledQueue<T>);
		QueueList list = null;
		if (PooledQueueBase.allLists.TryGetValue(itemType, out list))
		{
			QueueElement curr = list.first;
			QueueElement next;
			while (curr != null)
			{
				next = curr.next;
				curr.content = null;
				curr.next = null;
				unusedElements.Enqueue(curr);
				curr = next;
			}

			list.first = null;
			list.last = null;
			list.Count = 0;
		}
	}

	public void Enqueue(T obj)
	{
		
		// Reuses a recycled element when one is available, avoiding a new allocation.
		QueueElement newE = unusedElements.Count > 0 ? unusedElements.Dequeue() : new QueueElement ();
		newE.content = obj;
		
		if (this.items.first == null)
		{
			this.items.first = newE;
			this.items.last = newE;
		}
		else
		{
			this.items.last.next = newE;
			this.items.last = newE;
		}
		this.items.Count ++;
	}	

	public T Dequeue()
	{
		if (this.items.Count > 0)
		{
			QueueElement firstE = this.items.first;
			this.items.first = firstE.next;
			if (this.items.first == null)
			{
				this.items.last = null;
			}
			this.items.Count --;
			object result = firstE.content;
			// Clearing content and next before recycling releases the item, so the reused element
			// does not link to old nodes.
			firstE.content = null;
			firstE.next = null;
			
			unusedElements.Enqueue(firstE);
			
			return (T)result;
		}
		else
		{
			// An empty queue returns default(T) instead of throwing.
			return default(T);
		}
	}	

}
