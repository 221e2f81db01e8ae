using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public int pooledAmount = 20;
    public GameObject pooledObject;

    private List<GameObject> pooledObjects;

    /// <summary>
    /// Prefills pooledAmount inactive copies. Until Start runs, the list is not created.
    /// </summary>
    private void Start()
    {
        pooledObjects = new List<GameObject>();
        for (int i = 0; i < pooledAmount; i++)
        {
            GameObject obj = Instantiate(pooledObject);
            obj.SetActive(false);
            pooledObjects.Add(obj);
        }
    }

    /// <summary>
    /// Active means in use. The returned object stays inactive, so the caller must activate it, or
    /// the next call returns the same one.
    /// </summary>
    public GameObject GetPooledObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            // Check if the pooled object is destroyed
            if (pooledObjects[i] == null)
            {
                // Instantiate a new object to replace the destroyed one
                GameObject newObj = Instantiate(pooledObject);
                newObj.SetActive(false);
                pooledObjects[i] = newObj;
                return pooledObjects[i];
            }

            // Return the first inactive pooled object
            if (!pooledObjects[i].activeInHierarchy)
            {
                return pooledObjects[i];
            }
        }

        // If there are no suitable objects, instantiate a new one and add it to the pool
        GameObject newPooledObject = Instantiate(pooledObject);
        pooledObjects.Add(newPooledObject);
        return newPooledObject;
    }
}
