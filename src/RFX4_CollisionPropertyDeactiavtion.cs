/*
 * Re-enables particle collision each time the object is enabled and switches it off once
 * DeactivateTimeDelay seconds have passed since then.
 */
using UnityEngine;

public class RFX4_CollisionPropertyDeactiavtion : MonoBehaviour
{
	public float DeactivateTimeDelay = 1f;

	private float startTime;
	private WindZone windZone;
	private ParticleSystem ps;
	private ParticleSystem.CollisionModule collisionModule;
	// Use this for initialization
	void Awake ()
	{
		ps = GetComponent<ParticleSystem>();
		// The collision module is cached once, so OnEnable and Update can toggle it.
		collisionModule = ps.collision;
	}

	void OnEnable () {
		startTime = Time.time;
		collisionModule.enabled = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (Time.time-startTime >= DeactivateTimeDelay) {
			collisionModule.enabled = false;
		}
	}

}
