using UnityEngine;

public class PooledObject : MonoBehaviour
{
    public struct ObjectPoolInfo
    {
        public ObjectPooler objectPooler;
    }

    // Set by the pooler that made this object
    public ObjectPoolInfo objectPoolInfo;

    public bool isPooled
    {
        get { return objectPoolInfo.objectPooler != null; }
    }

    // Deactivates a pooled object; false if it is not pooled (the caller destroys it)
    public bool ReturnToPool()
    {
        if (!isPooled)
            return false;

        gameObject.SetActive(false);
        return true;
    }
}
