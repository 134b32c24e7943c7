/*
 * Keeps a reusable set of inactive copies of one prefab so they need not be created and destroyed
 * repeatedly. Awake fills a queue with size deactivated instances. Obtain hands them out and
 * creates more when the queue is empty, unless fixedSize is set. Free deactivates an object at
 * once but puts it back in the queue only after a frame and a fixed update. usedObjectCount tracks
 * how many objects are out; objects come back from Obtain still inactive, so the caller activates
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool : MonoBehaviour
{
    public GameObject pooledObject;
    public int size = 10;

    public bool fixedSize;

    private Queue<GameObject> freeObjects;

    private int usedObjectCount = 0;

    private void Awake()
    {
        freeObjects = new Queue<GameObject>();

        for(int i=0;i<size;i++)
        {
            GameObject obj = Instantiate(pooledObject);
            obj.SetActive(false);
            freeObjects.Enqueue(obj);
        }
    }

    public void SetSize(int size)
    {
        // Shrinking destroys only queued free objects. Growing instantiates the difference, so
        // going from a size of 10 to 14 creates 4 inactive instances.
        if (this.size > size)
        {
            ClearFreeObjects(size);
        }
        else if (this.size < size)
        {
            int numObjsToCreate = size - this.size;
            for (int i = 0; i < numObjsToCreate; i++)
            {
                GameObject obj = Instantiate(pooledObject);
                obj.SetActive(false);
                freeObjects.Enqueue(obj);
            }
        }

        this.size = size;
    }

    public GameObject Obtain()
    {
        GameObject obj = null;
        if (freeObjects.Count > 0)
        {
            obj = freeObjects.Dequeue();
        }
        else if (!fixedSize)
        {
            obj = Instantiate(pooledObject);
            obj.SetActive(false);
            size++;
        }
        // When the queue is empty and fixedSize is true, obj stays null and is returned without
        // being counted.
        if (obj != null)
        {
            usedObjectCount++;
        }

        return obj;
    }

    public void FreeAll(List<GameObject> list)
    {
        foreach (GameObject obj in list)
        {
            Free(obj);
        }
        // Sets the count to zero whatever the list held, after Free has decremented it once per
        // item.
        usedObjectCount = 0;
    }

    public void Free(GameObject obj)
    {
        obj.SetActive(false);
        // The object stays out of the queue until the coroutine runs, so Obtain in the same frame
        // cannot return it.
        StartCoroutine(FreeNextFrame(obj));
        usedObjectCount--;
    }

    public void ClearFreeObjects(int remaining)
    {
        if (remaining < 0)
        {
            remaining = 0;
        }
        // Destroys from the front until at most remaining free objects are left. For example, 10
        // free with remaining 3 destroys 7.
        while (freeObjects.Count > remaining)
        {
            GameObject obj = freeObjects.Dequeue();
            Destroy(obj);
        }
        size = remaining;
    }

    IEnumerator FreeNextFrame(GameObject obj)
    {
        yield return null; // wait one frame
        yield return new WaitForFixedUpdate(); // wait one fixedupdate
        // With fixedSize, the free queue never grows past size; an object beyond it is destroyed.
        if (fixedSize == false || freeObjects.Count < size)
        {
            freeObjects.Enqueue(obj);
        }
        else
        {
            Destroy(obj);
        }
    }

    public int NumberOfFreeObjects()
    {
        return freeObjects.Count;
    }

    public int NumberOfUsedObjects()
    {
        return usedObjectCount;
    }
}
