/*
 * Keeps a free list of Poolable objects, creating size instances up front. Obtain takes the last
 * free object or, when none are left and the pool is not fixed-size, creates a new one. A
 * fixed-size pool with no free objects returns default(T). Free resets an object and returns it to
 * the list, and a fixed-size pool drops objects once the list already holds size of them.
 */
using System.Collections.Generic;

public class ObjectPool<T> where T : Poolable, new(){
	public int size = 10;
	public bool fixedSize = false;

	private List<T> freeObjects;

	public ObjectPool() {
		freeObjects = new List<T>();
		for (int i = 0; i < size; i++) {
			T t = new T();
			freeObjects.Add(t);
		}
	}

	public ObjectPool(int startingSize, bool isFixedSize = false) {
		size = startingSize;
		fixedSize = isFixedSize;
		freeObjects = new List<T>();
		for (int i = 0; i < size; i++) {
			T t = new T();
			freeObjects.Add(t);
		}
	}


	
	public T Obtain() {
		T obj = default(T);

		if (freeObjects.Count > 0) {
			int lastIndex = freeObjects.Count-1;
			obj = freeObjects[lastIndex];
			freeObjects.RemoveAt(lastIndex);
		} else if (!fixedSize) {
			obj = new T();
			// size counts the objects the pool has created, not the ones currently free; Free uses
			// it as the cap for a fixed-size pool.
			size++;
		}

		return obj;
	}

	public void FreeAll(List<T> list) {
		foreach (T obj in list) {
			Free(obj);
		}
	}

	public void Free(T obj) {
		obj.Reset();

		// A growing pool keeps every returned object; a fixed-size pool discards returns beyond
		// its capacity, though Reset has already run on them.
		if (!fixedSize || freeObjects.Count < size) {
			freeObjects.Add(obj);
		}
	}

	public void ClearFreeObjects(int remaining) {
		if (remaining < 0) {
			remaining = 0;
		}

		// Removes from the end down to index remaining; with 7 free and remaining 3, indices 6 to
		// 3 go and 3 stay. size becomes remaining even if fewer were free.
		for (int i = freeObjects.Count-1; i >= remaining; i--) {
			freeObjects.RemoveAt(i);
		}

		size = remaining;
	}

	public int NumberOfFreeObjects() {
		return freeObjects.Count;
	}
}
