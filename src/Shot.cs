/*
 * A pooled 2D projectile. Initialize resets its timer and HP, turns it along a normalized
 * direction and sets its velocity. FixedUpdate explodes it once lifeTime has passed, and otherwise
 * records its position, velocity and rotation each physics step. On contact it damages a
 * Character, directly or through a ColliderHelper, or trades damage with another Shot. Explode
 * runs once per reset and waits while TimeFreezer reports frozen time. It then spawns the
 * explosion, unregisters from ShotKiller and returns the shot to its pool or destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shot : PooledObject
{
    public float speed = 20;
    public float lifeTime = 1.5f;
    public float damage = 1f;
    public float hp = 0.5f;
    public float pushBack;
    private float destroyTime;
    protected Vector2 direction;
    private float currentHP;
    public GameObject explosionGO;
    protected Rigidbody2D rig;
    protected Vector3 myPos;
    protected Vector3 mySpeed;
    protected Quaternion myRot;
    public bool canBeDestroyedByDamage = true;
    /// <summary>
    /// Stays -1 unless Start finds the shot pooled with an explosion assigned, in which case the
    /// explosion is taken from the same pooler.
    /// </summary>
    private int explosionPrefabIndex = -1;
    public GameObject damageIndicator;
    private bool isExploded;
    public bool explodeOnContact = true;
    /// <summary>
    /// True only for objects tagged EnemyShot, which register with ShotKiller on Initialize and
    /// unregister in RunExplosion.
    /// </summary>
    private bool trackShot;

    //Shot model
    public List<GameObject> models;
    private bool usePotato;
    private bool indicatesDamage;

    private void Awake()
    {
        rig = GetComponent<Rigidbody2D>();
        if (damageIndicator != null)
        {
            damageIndicator.SetActive(false);
        }
        trackShot = CompareTag("EnemyShot");
        TogglePotato(SV.potatoMode, true);
        MyAwake();
    }

    private void OnEnable()
    {
        // Re-applies the mode on reuse from the pool, since potatoMode may have changed while the
        // shot was inactive.
        TogglePotato(SV.potatoMode);
        if (damageIndicator != null)
        {
            damageIndicator.SetActive(false);
        }
    }

    private void TogglePotato(bool _on, bool init = false)
    {
        // The init flag forces the models into a consistent state in Awake even when the mode
        // matches the default false. A models list without exactly two entries is left untouched.
        if ((_on == usePotato && init == false) || models.Count != 2)
            return;
        usePotato = _on;
        models[0].SetActive(!usePotato);
        models[1].SetActive(usePotato);
    }

    private void Start()
    {
        if (explosionGO != null && isPooled)
        {
            explosionPrefabIndex = objectPoolInfo.objectPooler.GetIndex(explosionGO);
        }
    }

    public virtual void MyAwake()
    {

    }

    public void Initialize(Vector2 _direction)
    {
        Reset();
        direction = _direction.normalized;
        // LookRotation with this vector as "up" turns the shot so transform.up follows the
        // direction; for example, direction (1,0) gives transform.up (1,0).
        Vector3 forward = new Vector3(direction.x, direction.y, 0);
        transform.rotation = Quaternion.LookRotation(Vector3.forward, forward);
        rig.velocity = speed * direction;
        if (transform.parent == null && LevelController.me != null)
            transform.SetParent(LevelController.me.transform);
        if(trackShot && ShotKiller.me != null)
        {
            ShotKiller.me.AddShot(this);
        }
    }

    private void Reset()
    {
        // For example, at Time.time 10 with lifeTime 1.5, the first FixedUpdate after 11.5
        // explodes the shot.
        destroyTime = Time.time + lifeTime;
        currentHP = hp;
        isExploded = false;
        MyReset();
    }

    public virtual void MyReset()
    {
    }

    public void Initialize(Vector2 _direction, float shotspeed)
    {
        // The speed field is overwritten, so later calls to the one-argument Initialize on a
        // reused shot keep this speed.
        speed = shotspeed;
        Initialize(_direction);
    }

    public Vector2 GetPushback()
    {
        Vector2 direction = Vector2.zero;
        direction.x = transform.up.x;
        direction.y = transform.up.y;
        // Points opposite the shot's facing; with up (0,1) and pushBack 2 it returns (0,-2).
        return -direction * pushBack;
    }

    void FixedUpdate()
    {
        if (Time.time > destroyTime)
        {
            Explode();
            return;
        }
        // Snapshot used by OnCollisionEnter2D to undo the physics response when passing through
        // another shot.
        myPos = transform.position;
        mySpeed = rig.velocity;
        transform.rotation = Quaternion.LookRotation(Vector3.forward, mySpeed);
        myRot = transform.rotation;
        MyFixedUpdate();
    }

    public virtual void MyFixedUpdate()
    {
    }

    public void Explode()
    {
        if (isExploded)
            return;
        isExploded = true;
        // isExploded is already set, so repeated calls while frozen cannot subscribe twice.
        if (TimeFreezer.me.isFrozen)
        {
            TimeFreezer.OnUnFreezeTime += RunExplosion;
            return;
        }
        RunExplosion();
    }

    private void RunExplosion()
    {
        // Unsubscribing makes a deferred explosion fire only once; removing an absent handler does
        // nothing.
        TimeFreezer.OnUnFreezeTime -= RunExplosion;
        if (explosionGO != null)
        {
            GameObject go = null;
            if (isPooled && explosionPrefabIndex >= 0)
            {
                go = objectPoolInfo.objectPooler.GetPooledObject(explosionPrefabIndex);
                go.transform.position = transform.position;
            }
            else
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Warning: Shot " + gameObject.name + " not using pooled explosion object: " + explosionGO.name + "!", gameObject);
                go = Instantiate(explosionGO, transform.position, Quaternion.identity);
            }
            if (LevelController.me != null)
                go.transform.SetParent(LevelController.me.transform);
        }
        if (trackShot && ShotKiller.me != null)
        {
            ShotKiller.me.RemoveShot(this);
        }
        // Shots outside a pool are destroyed instead.
        if (ReturnToPool() == false)
        {
            Destroy(gameObject);
        }
    }

    public void OnCollisionEnter2D(Collision2D c)
    {
        // Also ignores contacts while an explosion waits for time to unfreeze.
        if (isExploded) return;
        bool hitCharacter = false;
        bool hitShot = false;
        //Hit character?
        Character character = c.collider.gameObject.GetComponent<Character>();
        if (character != null)
        {
            if (!character.isDead)
                character.ChangeHP(-damage, false, false);
            hitCharacter = true;
        }
        if (!hitCharacter)
        {
            ColliderHelper helper = c.collider.gameObject.GetComponent<ColliderHelper>();
            if (helper != null)
            {
                Character chara = helper.GetCharacter();
                if (chara != null && chara.isDead == false)
                    chara.ChangeHP(-damage, false, false);
                // Counts as a character hit even when the helper yields no living character.
                hitCharacter = true;
            }
        }

        if (!hitCharacter)
        {
            Shot otherShot = c.collider.gameObject.GetComponent<Shot>();
            if (otherShot != null)
            {
                // The negative value lowers the other shot's HP by this shot's damage.
                otherShot.HitOther(-damage);
                //This cancels collision response to keep shots alive to hit other enemies
                if (canBeDestroyedByDamage == false)
                {
                    // Moves the shot one fixed step from its pre-collision position and restores
                    // its velocity and rotation, so it keeps its path.
                    transform.position = myPos + mySpeed * Time.fixedDeltaTime;
                    rig.velocity = mySpeed;
                    transform.rotation = myRot;
                }
                else
                    HitOther(-otherShot.damage);
                hitShot = true;
            }
        }

        MyOnCollisionEnter2D(c.gameObject, hitCharacter, hitShot);
    }

    public virtual void MyOnCollisionEnter2D(GameObject other, bool hitCharacter, bool hitShot)
    {
        // Shots that hit other shots only explode through losing HP in HitOther.
        if (!hitShot && explodeOnContact)
            Explode();
    }

    public virtual void HitOther(float hpChange)
    {
        if (canBeDestroyedByDamage)
        {
            currentHP += hpChange;
            if (damageIndicator != null && indicatesDamage == false)
            {
                // The flag keeps the indicator coroutines from overlapping.
                StartCoroutine(IndicateDamage());
            }
            // The test is strictly below zero: hp 0.5 hit by damage 0.5 leaves 0 and survives, and
            // a second hit explodes the shot.
            if (currentHP < 0)
                Explode();
        }
    }

    IEnumerator IndicateDamage()
    {
        indicatesDamage = true;
        damageIndicator.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        damageIndicator.SetActive(false);
        indicatesDamage = false;
    }
}
