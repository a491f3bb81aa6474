/*
 * Fires shots from a spawn point on a repeating list of cooldowns once the level has started. On
 * level initialization it reserves pooled shots. On level start it picks the first cooldown and
 * arms itself. Update counts an optional initial delay, then the current cooldown, and Shoot takes
 * a pooled shot, or instantiates one, aims it along the spawn point's up axis and schedules the
 * next cooldown. Firing needs both the internal arm flag and the external toggle.
 */
using System.Collections.Generic;
using UnityEngine;

public class Canon : MonoBehaviour {

    public GameObject shotSpawnPosition;

    public float initialCD = 0.0f;
    public List<float> shotCDs = new List<float>();
    public GameObject shotPrefab;

    private float shotCD;
    private float currentWaitTime;
    private float initialWaitTime;

    private bool initialWaiting;

    /// <summary>
    /// Starts at -1 so the first MakeNextShotTime moves it to index 0.
    /// </summary>
    private int shotIndex = -1;

    public float shotSpeed = -1f;

    private int prefabIndex = -1;
    /// <summary>
    /// Only MakeNextShotTime sets this, so nothing fires before the level start event.
    /// </summary>
    private bool isActive = false;
    private bool isActiveExternal = true;

    public Animator animator;

    void Awake () {
        initialWaiting = initialCD > 0.0f;
    } 

    void Initialize () {
        // The pool holds twice as many shots as there are cooldowns, e.g. three cooldowns give six
        // pooled shots.
        int count = 2*shotCDs.Count;
        prefabIndex = ObjectPooler.globalPooler.AddPooledObject(this.shotPrefab, count);
        var shot = this.shotPrefab.GetComponent<Shot>();
        if (shot != null){
            ObjectPooler.globalPooler.AddPooledObjects(shot, count);
            // A shotSpeed of zero or less means the prefab's own speed is used.
            if (shotSpeed <= 0f)
            {
                shotSpeed = shot.speed;
            }
        }
    }

    void Update() {

        if (!isActive || !isActiveExternal) {
            return;
        }

        if (LevelController.me == null || !LevelController.me.levelIsStarted) {
            return;
        }

        if (initialWaiting) {
            initialWaitTime += Time.deltaTime;
            // The frame in which the delay runs out still returns, so counting the cooldown starts
            // on the next frame.
            initialWaiting = initialWaitTime < this.initialCD;
            return;
        }

        currentWaitTime += Time.deltaTime;

        if (currentWaitTime >= shotCD) {
            Shoot();
        }
    }

    void Shoot () {

        GameObject shot = null;
        // prefabIndex stays -1 until Initialize has run, and until then each shot is a fresh
        // instance.
        if (prefabIndex >= 0)
        {
            shot = ObjectPooler.globalPooler.GetPooledObject(prefabIndex);
            shot.transform.position = shotSpawnPosition.transform.position;
            shot.transform.rotation = shotSpawnPosition.transform.rotation;
        } else {
            shot = Instantiate(shotPrefab, shotSpawnPosition.transform.position, shotSpawnPosition.transform.rotation);
        }
        // The prefab must carry a Shot component, since it is fetched here without a null check.
        shot.GetComponent<Shot>().Initialize(shotSpawnPosition.transform.up, shotSpeed);
        if (this.animator != null)
        {
            animator.Play("Shoot", 0);
        }

        MakeNextShotTime();
    }

    public void ToggleActiveExternal (bool _on) {
        this.isActiveExternal = _on;
    }

    void MakeNextShotTime () {
        this.isActive = true;
        shotIndex++;
        // Cooldowns wrap around, e.g. with [1, 2] the gaps run 1, 2, 1, 2. shotCDs needs at least
        // one entry because index 0 is always read.
        if (shotIndex >= shotCDs.Count) {
            shotIndex = 0;
        }

        currentWaitTime = 0f;
        this.shotCD = shotCDs[shotIndex];
    }

    void OnEnable() {
        LevelController.OnInitializeLevel += Initialize;
        LevelController.OnStartLevel += MakeNextShotTime;
    }

    void OnDisable() {
        LevelController.OnInitializeLevel -= Initialize;
        LevelController.OnStartLevel -= MakeNextShotTime;
    }
}
