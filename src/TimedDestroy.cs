/*
 * Destroys its game object once the frame time it has summed goes past lifeTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimedDestroy : MonoBehaviour 
{
    // Fields
    private float aliveTime;
    public float lifeTime = 1f;

    // Methods
    //
    // Private Methods
    //
    private void Start()
    {
    }

    private void Update()
    {
        this.aliveTime += Time.deltaTime;
        // The check is strictly greater than, so with lifeTime 1 the object is destroyed on the
        // first frame after a full second has passed.
        if (this.aliveTime > this.lifeTime)
        {
            Destroy(base.gameObject);
        }
    }
}
