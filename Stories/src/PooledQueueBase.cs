/*
 * Static state shared by every pooled queue: a queue of spare linked nodes for reuse, and one
 * singly linked list per Type holding head, tail and count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PooledQueueBase
{
	protected static Queue<QueueElement> unusedElements = new Queue<QueueElement>();
	protected static Dictionary<Type,QueueList> allLists = new Dictionary<System.Type, QueueList>();
	
	protected class QueueElement
	{
		public object content;
		public QueueElement next;
	}

	protected class QueueList
	{
		public QueueElement first;
		public QueueElement last;
		public int Count;
	}

	public static void ClearUnusedElements()
	{
		unusedElements.Clear();
	}
}
