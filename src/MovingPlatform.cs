using UnityEngine;
using System.Collections.Generic;

public class MovingPlatform : MonoBehaviour
{
    /// <summary>
    /// Registerable function that is called when the platform starts moving
    /// </summary>
    public delegate void StartMovingAction();
    public event StartMovingAction OnStartMoving;

    /// <summary>
    /// Registerable function that is called when the platform stops moving
    /// </summary>
    public delegate void StopMovingAction();
    public event StopMovingAction OnStopMoving;


    /// <summary>
    /// Registerable function that is called when the platform reaches a waypoint
    /// </summary>
    public delegate void ReachWaypointAction();
	public event ReachWaypointAction OnReachWaypoint;

    // General platform properties
    public List<GameObject> wayPoints = new List<GameObject>();
    public List<float> sleepTimes = new List<float>();
    private List<Vector3> waypointPositions;
    public float speed = 2f;
    /// <summary>
    /// The starting speed of the platform.
    /// The platform may change speed at some point while it's in one shot.
    /// This variable resets the speed after a one shot.
    /// </summary>
    private float startSpeed;
    private bool isSleeping;
    private float sleepDuration;
    public bool startOnPlayerLanding;
    public PlatformType platformType;
    private bool hasCalledOnStartMoving;
    public bool hidePathBeforeStart;

    // Properties for showing the platform path
    public bool showPath = true;
    private int wpIndex = 0;
    private Vector3 startPos;
    private Vector3 endPos;
    private int indexDirection = 1;
    private float duration = 1f;
    private float currTime;
    private bool isMoving = false;
    public List<GameObject> antriebGOs;
    public List<GameObject> potatoAntriebGOs;
    private bool isActive;
    public List<GameObject> linePrefabs;
    public bool resetOnPlayerDeath;
    private LineRenderer drawnPath;


    void Awake()
    {
        isActive = !startOnPlayerLanding;
        startSpeed = speed;

        waypointPositions = new List<Vector3>();
        InitializeWaypoints();
    }

    void Start()
    {
        // Draw the platform path
        if (!hidePathBeforeStart)
        {
            DrawMyPath();
        }
        if (SV.potatoMode)
        {
            ToggleAntriebsModel(false);
            antriebGOs = potatoAntriebGOs;
            ToggleAntriebsModel(true);
        }
        else
        {
            foreach (var item in potatoAntriebGOs)
            {
                item.SetActive(false);
            }
        }
    }

    private void InitializeWaypoints()
    {
        waypointPositions.Clear();

        if (wayPoints.Count > 1)
        {
            for (int i = 0; i < wayPoints.Count; i++)
            {
                waypointPositions.Add(wayPoints[i].transform.position);
            }
        }
        else
        {
            for (int i = 0; i < wayPoints[0].transform.childCount; i++)
            {
                waypointPositions.Add(wayPoints[0].transform.GetChild(i).position);
            }
        }
    }

    private bool alreadyDropped;

    /// <summary>
    /// Draws the platform path.
    /// Already drawn paths do not need to be redrawn.
    /// </summary>
    private void DrawMyPath()
    {
        // Platform path drawing was turned off
        if (!showPath)
        {
            return;
        }

        int _index = (int)platformType;
        // Index must not exceed number of line prefabs
        if (linePrefabs.Count > _index && waypointPositions.Count > 0)
        {
            // Only draw the path, if there's no drawnPath yet
            if (drawnPath == null)
            {
                // Create path game object and connect it as child to the level controller
                GameObject _drawnPath = Instantiate(linePrefabs[_index], Vector3.zero, Quaternion.identity);
                if (LevelController.me != null)
                    _drawnPath.transform.SetParent(LevelController.me.transform);
                drawnPath = _drawnPath.GetComponent<LineRenderer>();
            }
            drawnPath.positionCount = waypointPositions.Count;
            for (int i = 0; i < waypointPositions.Count; i++)
            {
                drawnPath.SetPosition(i, waypointPositions[i]);
            }
        }
    }

    /// <summary>
    /// Clears the previously drawn path
    /// </summary>
    private void ClearMyPath()
    {
        if (drawnPath == null)
        {
            return;
        }

        drawnPath.positionCount = 0;
        Destroy(drawnPath.gameObject);
        drawnPath = null;
    }

    /// <summary>
    /// Adds a new waypoint to the platform's way points list
    /// </summary>
    /// <param name="pos">The position of the new waypoint</param>
    public void AddWaypoint(Vector3 pos)
    {
        List<Vector3> waypoint = new List<Vector3>();
        waypoint.Add(pos);

        AddWaypoints(waypoint);
    }

    /// <summary>
    /// Add a list of waypoints to the platform's way points list
    /// </summary>
    /// <param name="WPs">Waypoints to add</param>
    public void AddWaypoints(List<Vector3> WPs)
    {
        if (alreadyDropped)
        {
            return;
        }

        for (int i = 0; i < WPs.Count; i++)
        {
            waypointPositions.Add(WPs[i]);
        }
    }

    /// <summary>
    /// Sets the platform's speed
    /// </summary>
    /// <param name="_speed">The new speed</param>
    public void SetSpeed(float _speed)
    {
        speed = _speed;
        isMoving = speed > 0;

        if (isMoving)
        {
            startPos = transform.position;
            endPos = waypointPositions[wpIndex];
            currTime = 0f;
            duration = (endPos - startPos).magnitude / speed;
        }
    }

    /// <summary>
    /// Chooses the next waypoint. Resets all relevant variables
    /// </summary>
    private void SetNextWP()
    {
        isMoving = speed > 0;
        transform.position = waypointPositions[wpIndex];

        int _oldWpIndex = wpIndex;
        wpIndex += indexDirection;

        // We reached the end of the path
        if (wpIndex < 0 || wpIndex >= waypointPositions.Count)
        {
            // Default ping-pong platform
            if (platformType == PlatformType.Loop)
            {
                if (startOnPlayerLanding)
                {
                    if (PlayerMovement.me.transform.parent != transform
                        && (waypointPositions[waypointPositions.Count - 1] == waypointPositions[0]))
                    {
                        isActive = false;
                        wpIndex = 1;
                    }
                    else
                    {
                        wpIndex = indexDirection > 0 ? waypointPositions.Count - 2 : 1;
                        indexDirection *= -1;
                    }
                }
                else
                {
                    wpIndex = indexDirection > 0 ? waypointPositions.Count - 2 : 1;
                    indexDirection *= -1;
                }
            }
            // Platform goes only once and then
            else if (platformType == PlatformType.Once)
            {
                isMoving = false;
                if (OnStopMoving != null)
                    OnStopMoving();
            }
            // Platform is dropped after its last waypoint
            else if (platformType == PlatformType.Drop)
            {
                if (!alreadyDropped)
                {
                    // We make sure the platform is dropped at least a really deep distance
                    waypointPositions.Add(transform.position - Vector3.up * 1000f);
                    speed = 10f;
                    alreadyDropped = true;

                    // We don't need the path anymore
                    ClearMyPath();

                    // Visually sort out the antrieb
                    ToggleAntriebsModel(false);

                    if (OnStopMoving != null)
                        OnStopMoving();
                }
                // We already dropped
                else
                {
                    isMoving = false;
                }
            }
        }


        // Should we sleep for a while at the last waypoint?
        if (isMoving)
        {
            startPos = transform.position;
            endPos = waypointPositions[wpIndex];
            currTime = 0f;
            duration = (endPos - startPos).magnitude / speed;

            // Update sleep time
            if (sleepTimes.Count > _oldWpIndex && sleepTimes[_oldWpIndex] > 0f)
            {
                isSleeping = true;
                sleepDuration = sleepTimes[_oldWpIndex];
            }
        }
    }

    private void ToggleAntriebsModel(bool _on)
    {
        foreach (GameObject t in antriebGOs)
        {
            t.SetActive(_on);
        }
    }

    /// <summary>
    /// Resets the platform to its initial properties
    /// </summary>
    public void Reset()
    {
        isActive = !startOnPlayerLanding;
        wpIndex = 0;
        alreadyDropped = false;
        speed = startSpeed;
        ToggleAntriebsModel(true);
        hasCalledOnStartMoving = false;

        InitializeWaypoints();
        if (!hidePathBeforeStart)
        {
            DrawMyPath();
        }
        else
        {
            ClearMyPath();
        }
        
        SetNextWP();
    }

    void Update()
    {
        if (!isMoving || !isActive)
        {
            return;
        }

        // Should the platform still sleep at the end for a while?
        if (isSleeping)
        {
            sleepDuration -= Time.deltaTime;
            isSleeping = sleepDuration > 0f;
        }
        else
        {
            // Duration should never be exactly 0, but be on the safe side...
            if (duration == 0f)
            {
                SetNextWP();
                return;
            }
            if(!hasCalledOnStartMoving)
            {
                hasCalledOnStartMoving = true;
                if (OnStartMoving != null)
                {
                    OnStartMoving();
                }
            }

            currTime += Time.deltaTime;
            float progress = (currTime / duration);
            transform.position = Vector3.Lerp(startPos, endPos, progress);

            // Moving to our next waypoint has finished
            if (progress >= 1f)
            {
                if (OnReachWaypoint != null)
                    OnReachWaypoint();
                SetNextWP();
            }
        }
    }

    /// <summary>
    /// Toggles an inactive platform to start moving (and wait for the player to land)
    /// </summary>
    /// <param name="_isActive"></param>
    public void ToggleActive(bool _isActive)
    {
        // Path hiding and platform wants to be drawn again
        if (!isActive & _isActive && hidePathBeforeStart)
        {
            DrawMyPath();
        }
        isActive = _isActive;
    }

    void OnEnable()
    {
        LevelController.OnInitializeLevel += SetNextWP;
        if (resetOnPlayerDeath)
        {
            PlayerCharacter.OnPlayerDeath += Reset;
        }
    }

    void OnDisable()
    {
        LevelController.OnInitializeLevel -= SetNextWP;
        if (resetOnPlayerDeath)
        {
            PlayerCharacter.OnPlayerDeath -= Reset;
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // If the player didn't step on the platform - skip
        if (coll.gameObject != PlayerMovement.me.gameObject)
        {
            return;
        }

        // Player is now a child of the platform
        PlayerMovement.me.SetParent(gameObject.transform);

        // Start driving, if there aren't any other requirements
        ToggleActive(true);
    }

    void OnTriggerExit2D(Collider2D coll)
    {
        // If the player didn't step on the platform - skip
        if (coll.gameObject != PlayerMovement.me.gameObject)
        {
            return;
        }

        // Player is no longer a child of the platform
        PlayerMovement.me.SetParent(null);
    }
}
