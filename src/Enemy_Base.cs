/*
 * Moves an enemy at constant speed along a looping list of waypoints and offers virtual hooks that
 * subclasses override for awake, start, update, initialize, waypoint and death events. Initialize
 * can be called by a spawner or by the level's initialize event; it places the enemy on the first
 * waypoint and starts movement, and Update then lerps between waypoints while raising
 * OnWaypointLeft and OnWaypointReached. Other components can halt movement through isActive or
 * ToggleWaitForExternalAction. Bosses also switch the music and notify the level controller when
 * they start and when they die.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy_Base : MonoBehaviour
{
    // external
    public List<GameObject> wayPoints;
    public float speed = 3f;
	public float delay = 0f;

    public bool isBoss = false;

    // logic
    protected bool hasDelay = false;
	private float currentDelay = 0f;
    public bool isMoving { get; private set; }

    public bool isActive { get; private set; }

    // Movement Logic
    protected int wpIndex = 0;
    bool teleportToFirstWP = true;

    Vector3 startPos;
    Vector3 endPos;
    float moveDuration = 0f;
    float moveCurrentDuration = 0f;
    float spawnOffset = 0f;
    public Animator animator;

    public EnemyCharacter myChar;

    void Awake()
    {
        // hasDelay stays true until Update has added up delay seconds. A delay of zero skips the
        // wait entirely.
        hasDelay = delay > 0;

        // reset
        waitForExternalAction = false;
        isMoving = false;
        ToggleActive(true);

        myChar = GetComponent<EnemyCharacter>();

        MyAwake();
    }

    private void Start()
    {
        MyStart();
    }

    public virtual void MyAwake()
    {

    }

    public virtual void MyStart()
    {

    }

    public virtual void MyUpdate()
    {

    }

    public void ToggleActive(bool _active)
    {
        isActive = _active;
    }

    private EnemySpawner enemySpawner;
    /// <summary>
    /// spawnOffset is a time in seconds by which the enemy starts further along its path.
    /// SetNextWaypoint uses it up.
    /// </summary>
    public void Initialize(EnemySpawner _spawner, float _spawnOffset = 0f)
    {
        enemySpawner = _spawner;
        spawnOffset = _spawnOffset;

        Initialize();
    }

    public void Initialize()
    {
        // With no waypoints the enemy is not positioned and movement never starts.
        if (wayPoints.Count < 1) return;

        // A single waypoint with more than one child is treated as a container, and its children
        // replace the list in hierarchy order.
        if (wayPoints.Count == 1)
        {
            if (wayPoints[0].transform.childCount > 1)
            {
                GameObject parent = wayPoints[0];

                wayPoints.Clear();

                for (int i = 0; i < parent.transform.childCount; i++)
                {
                    wayPoints.Add(parent.transform.GetChild(i).gameObject);
                }
            }
        }

        wpIndex = 0;
        if (teleportToFirstWP)
        {
            transform.position = wayPoints[0].transform.position;
        }

        if (isBoss)
        {
            LevelController.me.StartBossFight(myChar);
            MusicFader.me.FadeMusic(MusicType.Level, MusicType.Boss, true, 1f);
        }

        MyInitialize();

        StartMovement();
    }

    public virtual void MyInitialize()
    {

    }

    public void DontTeleportToFirstWP()
    {
        teleportToFirstWP = false;
    }

    void StartMovement()
    {
        // With fewer than two waypoints the enemy stays put, but WayPointLeft still fires for the
        // starting index.
        isMoving = wayPoints.Count >= 2;

		WayPointLeft(wpIndex);

		if (isMoving)
        {
            SetNextWaypoint();
        }
    }

    /// <summary>
    /// Advances wpIndex cyclically and sets up a lerp lasting distance / speed seconds. Example
    /// with an offset: at speed 3, segments of 6 and 9 units take 2 s and 3 s. An offset of 3.5
    /// skips the first segment (leaving 1.5) by recursing with that waypoint as the start, then
    /// begins the second segment at t = 1.5 / 3 = 0.5.
    /// </summary>
    void SetNextWaypoint(bool useCurrentPosAsStart = true)
    {
        int lastWPIndex = wpIndex;

        wpIndex++;
        if (wpIndex >= wayPoints.Count) wpIndex = 0;

        startPos = useCurrentPosAsStart ? transform.position : wayPoints[lastWPIndex].transform.position; // in case of offset
        endPos = wayPoints[wpIndex].transform.position;

        moveDuration = (endPos - startPos).magnitude / speed;
        moveCurrentDuration = 0f;

        if (spawnOffset > 0f)
        {
            if (spawnOffset >= moveDuration)
            {
                spawnOffset -= moveDuration;

                // move to next
                SetNextWaypoint(false);
            }
            else
            {
                // use offset instead
                moveCurrentDuration += spawnOffset;
                spawnOffset = 0f;

                float t = moveCurrentDuration / moveDuration;
                transform.position = Vector3.Lerp(startPos, endPos, t);
            }
        }
        else
        {
            // call event
            WayPointReached(wpIndex);
            if (OnWaypointReached != null)
            {
                hasLeftWaypoint = false;
                OnWaypointReached();
            }
            else
            {
                hasLeftWaypoint = true;

                if (OnWaypointLeft != null)
                {
                    OnWaypointLeft();
                }
            }
        }
    }

    bool hasLeftWaypoint = true;

    void Update()
    {
        if (LevelController.me == null || !LevelController.me.levelIsStarted) return;

        if (animator != null && this.gameObject.activeInHierarchy)
        {
            // Run is cleared every frame and set again only while the enemy actually moves, so the
            // animation stops whenever a check below returns early.
            animator.SetBool("Run", false);
        }


        // MyUpdate runs before the isActive and movement checks, so subclasses are updated even
        // while the enemy is inactive or waiting.
        MyUpdate();

        if (!isActive) return;

        // check move state
        if (!isMoving) return;

        // check external action
        if (waitForExternalAction) return;

        if (hasDelay)
        {
            currentDelay += Time.deltaTime;
            // Once currentDelay reaches delay, hasDelay turns false, and nothing here sets it true
            // again.
            hasDelay = currentDelay < delay;
        }
		else
		{
            if (!hasLeftWaypoint)
            {
                hasLeftWaypoint = true;
                
                if(OnWaypointLeft != null)
                {
                    OnWaypointLeft();
                }
            }
            else
            {
                moveCurrentDuration += Time.deltaTime;
                float t = moveCurrentDuration / moveDuration;

                transform.position = Vector3.Lerp(startPos, endPos, t);

                if (animator != null && this.gameObject.activeInHierarchy)
                {
                    animator.SetBool("Run", true);
                }

                // t can pass 1 slightly; Vector3.Lerp clamps it, and the next segment starts from
                // the current position.
                if (t >= 1f)
                {
                    SetNextWaypoint();
                }
            }
		}
    }

    private void Reset()
    {
    }

    /// <summary>
    /// Only a real kill (isReset false) reports to the spawner. For a boss, a reset restores level
    /// music and resets the fight, while a kill passes an extra 3f to the fade and wins the fight;
    /// both clear enemy shots.
    /// </summary>
    public void Die(bool isReset)
    {
        if (isBoss)
        {
            if (isReset)
            {
                MusicFader.me.FadeMusic(MusicType.Boss, MusicType.Level, true, 1f);
                LevelController.me.ResetBossFight(myChar);
            }
            else
            {
                MusicFader.me.FadeMusic(MusicType.Boss, MusicType.Level, true, 1f, 3f);
                LevelController.me.WinBossFight(myChar);
            }

            // kill shots
            ShotKiller.me.KillAllEnemyShots();
        }

        if (enemySpawner != null && !isReset)
        {
            enemySpawner.RegisterEnemyDeath(this);
        }

        MyDie(isReset);
    }

    public virtual void MyDie(bool isReset)
    {

    }

    void OnEnable()
    {
        // The handler is added on every enable, so Initialize runs again whenever the level raises
        // its initialize event.
        LevelController.OnInitializeLevel += Initialize;

        if(resetOnPlayerDeath)
        {
            PlayerCharacter.OnPlayerDeath += Reset;
        }
    }

    public bool resetOnPlayerDeath;

    void OnDisable()
    {
        LevelController.OnInitializeLevel -= Initialize;

        if (resetOnPlayerDeath)
        {
            PlayerCharacter.OnPlayerDeath -= Reset;
        }

        // Also stops coroutines that subclasses started on this component, such as attack
        // sequences.
        CancelInvoke();
        StopAllCoroutines();
    }

    // Wait (to wait for other behaviours to take control)
    public bool waitForExternalAction { get; private set; }
    /// <summary>
    /// While this is true, Update skips both the movement and the delay countdown. Subclasses and
    /// Enemy_Sleeper use it to hold the enemy in place.
    /// </summary>
    public void ToggleWaitForExternalAction(bool _waitForExternalAction)
    {
        waitForExternalAction = _waitForExternalAction;
    }

    // EventSystem
    public delegate void ReachedWaypointAction();
    public event ReachedWaypointAction OnWaypointReached;

    public delegate void LeftWaypointAction();
    public event LeftWaypointAction OnWaypointLeft;

    /// <summary>
    /// Receives the index of the next target after wpIndex has advanced, not the waypoint just
    /// arrived at. It also fires once when movement starts with no offset.
    /// </summary>
    public virtual void WayPointReached(int wpID)
    {

    }

    public virtual void WayPointLeft(int wpID)
    {

    }
}
