/*
 * First-in first-out object pool. It creates initialSize items up front, hands them out from a
 * queue and takes returned items back through RecycleObject. When the queue is empty it creates
 * sizeIncrement more items through the factory. If sizeIncrement is 0, GetObject on an empty pool
 * throws from Queue.Dequeue.
 */
using System;
using System.Collections.Generic;

public class Pool<T> where T: class{
	private Queue<T> ObjectsQueue;
	private int SizeIncrement;
    private Func<T> CreateItem;

	public Pool(int initialSize, int sizeIncrement, Func<T> createItem) {
		this.SizeIncrement = sizeIncrement;
		ObjectsQueue = new Queue<T> ();
        CreateItem = createItem;
        AddItems (ObjectsQueue, initialSize, createItem);
	}

	public T GetObject() {
		if (ObjectsQueue.Count == 0) {
            AddItems (ObjectsQueue, SizeIncrement, CreateItem);
		}

		return ObjectsQueue.Dequeue (); 
	}

	public void RecycleObject(T item) {
		ObjectsQueue.Enqueue (item);
	}

	private void AddItems(Queue<T> pool, int itemsCount, Func<T> create) {
		for (int i = 0; i < itemsCount; ++i) {
			pool.Enqueue(create());
		}
	}
}
