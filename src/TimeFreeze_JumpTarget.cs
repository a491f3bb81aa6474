/*
 * Marks an object the player can tackle during a time freeze and shows the model matching its
 * state. SetState runs on tackle-refresh and level-init events and from SetInPath; it checks the
 * needed collectable, whether time is frozen and, for on-screen targets, whether a NavMesh path
 * from the last tackle position lies within the tackle radius. While canBeTackled is true, a fire
 * input inside its collider queues it through PlayerMovement.AddTacklePosition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class TimeFreeze_JumpTarget : MonoBehaviour 
{
    // Fields
    public TackleTargetType tackleTargetType;
    /// <summary>
    /// Index 0 is shown when unfrozen or off screen, 1 when reachable, 2 out of radius, 3 not
    /// reachable, 4 already in the path.
    /// </summary>
    public List<GameObject> models;
    public Collider2D myColl;
    
    private bool isActive;
    
    private bool showDebugPaths;

    // Properties
    public bool canBeTackled
    {
        get;
        private set;
    }
    
    public PathStatus pathStatus;

    public NavMeshPath path
    {
        get;
        private set;
    }

    public bool isInPath
    {
        get;
        private set;
    }
    
    private List<Vector3> debugPositions = new List<Vector3>();
    
    // Methods
    //
    // Public Methods
    //
    public void SetInPath(bool _inPath)
    {
        this.isInPath = _inPath;
        SetState();
    }

    public bool CanTackleTarget(TackleTargetType _type)
    {
        if (PlayerCharacter.me == null || !PlayerCharacter.me.isBotdy)
        {
            return false;
        }
        if (_type == TackleTargetType.Default)
        {
            return PlayerCollectables.me.HasCollectable(CollectableType.X1_TimeFreezer, 0);
        }
        return _type == TackleTargetType.Enemy && PlayerCollectables.me.HasCollectable(CollectableType.X1_Tackle_Enemies, 0);
    }

    //
    // Private Methods
    //
    private void Awake()
    {
        this.canBeTackled = false;
    }

    private void TryActivate(Vector3 testPos)
    {
        if (!this.canBeTackled || Camera.main == null)
        {
            return;
        }
        
        // The point is tested against the collider's axis-aligned bounding box, not its exact
        // shape.
        if (!this.myColl.bounds.Contains(testPos))
        {
            return;
        }
        PlayerMovement.me.AddTacklePosition(this);
    }

    private void OnEnable()
    {
        // Subscriptions last only while enabled, so a disabled target ignores fire input and
        // refreshes.
        UI_TouchShoot.OnFireInTimeFreeze += TryActivate;
        PlayerMovement.RefreshTackleTargets += SetState;
        LevelController.OnInitializeLevel += SetState;
    }

    private void OnDisable()
    {
        UI_TouchShoot.OnFireInTimeFreeze -= TryActivate;
        PlayerMovement.RefreshTackleTargets -= SetState;
        LevelController.OnInitializeLevel -= SetState;
    }

    private void Update()
    {
        if (showDebugPaths && debugPositions.Count > 0)
        {
            for (int n = 0; n < debugPositions.Count - 1; n++)
            {
                Vector3 a = debugPositions[n];
                Vector3 b = debugPositions[n + 1];
                Debug.DrawLine(a, b);
            }
        }
    }

    private void SetModel(int index)
    {
        isActive = CanTackleTarget(tackleTargetType);
        // An index outside models, or a type the player cannot tackle, disables the collider and
        // hides every model.
        isActive &= (index >= 0 && index < models.Count);
        myColl.enabled = isActive;
        
        if (!isActive)
        {
            index = -1;
        }
        for (int i = 0; i < models.Count; i++)
        {
            models[i].SetActive(i == index);
        }
    }

    private void SetState()
    {
        canBeTackled = false;
        debugPositions.Clear();
        
        if (!CanTackleTarget(tackleTargetType))
        {
            SetModel(-1);
            return;
        }
        
        if (!TimeFreezer.me.isFrozen)
        {
            SetModel(0);
            isInPath = false;
            return;
        }
        
        // A target already in the path stays tackleable without a new path check.
        if (isInPath)
        {
            canBeTackled = true;
            SetModel(4);
            return;
        }
        
        // Off-screen targets show the idle model and skip the path calculation.
        if (!SV.IsOnScreen(base.transform.position))
        {
            SetModel(0);
            return;
        }

        // The path starts at the last queued tackle position, so each target is judged from where
        // the queued tackles end.
        pathStatus = CalculatePath(PlayerMovement.me.GetLastTacklePosition());
        
        if (pathStatus == PathStatus.NotReachable)
        {
            SetModel(3);
            return;
        }
        
        if (pathStatus == PathStatus.OutOfRadius)
        {
            SetModel(2);
            return;
        }
        
        canBeTackled = true;
        SetModel(1);
    }

    public PathStatus CalculatePath(Vector3 lastPos)
    {
        float radius = (PlayerMovement.me != null) ? PlayerMovement.me.tackleRadius : 7f;
        NavMeshPath path;
        PathStatus pathStatus = PlayerMovement.me.PositionIsInRadius(lastPos, base.transform.position, radius, out path);
        debugPositions.Clear();
        
        if (path != null)
        {
            for (int i = 0; i < path.corners.Length; i++)
            {
                debugPositions.Add(path.corners[i]);
            }
        }
        // The path is kept only when the status is Ok and is null otherwise, though debugPositions
        // still receives any corners.
        this.path = ((pathStatus == PathStatus.Ok) ? path : null);
        return pathStatus;
    }
}
