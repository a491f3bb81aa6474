/*
 * Keeps one pool of inactive instances per registered prefab, addressed by the index
 * AddPooledObject returns. The lists prefabs, pools and poolSizes run in parallel and share that
 * index. Callers register a prefab with a wanted size; Update then instantiates missing objects a
 * few per frame, GetFillProgress reports how far that has got, and GetPooledObject hands out an
 * inactive instance, creating one at once when none is free.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    /// <summary>
    /// Only the first pooler to wake is stored here; later ones still work through their own
    /// references.
    /// </summary>
    public static ObjectPooler globalPooler;

    // How many pooled objects are made per frame while pools fill
    public int objectsPerFrame = 10;

    private List<GameObject> prefabs = new List<GameObject>();
    private List<List<GameObject>> pools = new List<List<GameObject>>();
    private List<int> poolSizes = new List<int>();

    #region Methods - Awake() & Update() --------------------------------
    private void Awake()
    {
        if (globalPooler == null)
            globalPooler = this;
    }

    private void Update()
    {
        // n is one budget shared by all pools this frame, so earlier pools fill first; e.g. with
        // 10 per frame and pools short by 8 and 5, the first gets 8 and the second 2.
        int n = objectsPerFrame;
        for (int i = 0; i < pools.Count; i++)
        {
            // Instances destroyed elsewhere compare equal to null in Unity; dropping them lets the
            // loop below rebuild them.
            pools[i].RemoveAll(go => go == null);
            while (n > 0 && pools[i].Count < poolSizes[i])
            {
                CreateObject(i);
                n--;
            }
        }
    }
    #endregion

    #region Methods - Pools ---------------------------------------------
    public int AddPooledObject(GameObject prefab, int amount)
    {
        int index = GetIndex(prefab);
        if (index < 0)
        {
            prefabs.Add(prefab);
            pools.Add(new List<GameObject>());
            poolSizes.Add(0);
            index = prefabs.Count - 1;
        }

        // Registering a prefab again can only raise its wanted size: asking for 50 and then 20
        // keeps 50.
        poolSizes[index] = Mathf.Max(poolSizes[index], amount);
        return index;
    }

    // Pools the shot's explosion
    public void AddPooledObjects(Shot shot, int amount)
    {
        if (shot.explosionGO != null)
            AddPooledObject(shot.explosionGO, amount);
    }

    public List<EnemyAttackPattern> AddPooledObjects(List<EnemyAttackPattern> patterns)
    {
        List<EnemyAttackPattern> result = new List<EnemyAttackPattern>();
        foreach (EnemyAttackPattern pattern in patterns)
        {
            EnemyAttackPattern p = pattern;
            // -1 remains the index of any pattern that has no shot prefab.
            p.prefabIndex = -1;
            if (p.shotPrefab != null)
            {
                p.prefabIndex = AddPooledObject(p.shotPrefab, p.nAttacks);

                Shot shot = p.shotPrefab.GetComponent<Shot>();
                if (shot != null)
                    AddPooledObjects(shot, p.nAttacks);
            }
            result.Add(p);
        }
        return result;
    }

    public int GetIndex(GameObject prefab)
    {
        return prefabs.IndexOf(prefab);
    }

    // An active object of the pool; the pool grows when all are in use
    public GameObject GetPooledObject(int index)
    {
        List<GameObject> pool = pools[index];
        pool.RemoveAll(go => go == null);

        GameObject result = null;
        foreach (GameObject go in pool)
        {
            if (!go.activeSelf)
            {
                result = go;
                break;
            }
        }

        // When every instance is active the pool grows by one past its wanted size; Update only
        // removes destroyed entries, so the extra stays.
        if (result == null)
            result = CreateObject(index);

        result.SetActive(true);
        return result;
    }

    // Made objects / objects asked for, over all pools
    public float GetFillProgress()
    {
        int made = 0;
        int wanted = 0;
        for (int i = 0; i < pools.Count; i++)
        {
            // Min caps each pool's share, so a pool grown past its size cannot push progress above
            // 1.
            made += Mathf.Min(pools[i].Count, poolSizes[i]);
            wanted += poolSizes[i];
        }

        // With nothing registered, loading counts as complete.
        return wanted == 0 ? 1f : (float)made / wanted;
    }

    private GameObject CreateObject(int index)
    {
        GameObject go = Instantiate(prefabs[index]);
        go.SetActive(false);

        PooledObject pooledObject = go.GetComponent<PooledObject>();
        // This back reference makes ReturnToPool deactivate the object instead of reporting that
        // it is not pooled.
        if (pooledObject != null)
            pooledObject.objectPoolInfo.objectPooler = this;

        pools[index].Add(go);
        return go;
    }
    #endregion
}
