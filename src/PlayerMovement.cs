/*
 * Drives a single persistent 2D player body. Ground velocity and jumps are set from input in
 * LateUpdate, air steering is applied as clamped forces in FixedUpdate, and a set of movement
 * freezes suspends both. While time is frozen, a LineRenderer path is built in one of two ways:
 * drawn by touch within an energy-limited length, or chained from navmesh paths to chosen jump
 * targets, each costing one resource unit. StartLineMovement, hooked to
 * TimeFreezer.OnUnFreezeTime, walks the player along the line's points in unscaled time and hits
 * enemies on the way. EndLineMovement destroys the lines and restores state, and
 * RefreshTackleTargets is raised whenever the target chain or radius display changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class PlayerMovement : MonoBehaviour
{
    /// <summary>
    /// Singleton instance. Awake keeps the first one and destroys later duplicates, and the
    /// survivor persists across scene loads.
    /// </summary>
    public static PlayerMovement me;

    public Rigidbody2D rig { get; private set; }
    private PlayerCharacter myChar;
    public Animator animator;
    public float movementSpeed = 5f;
    public float jumpSpeed = 10f;
    public float flyForce = 3f;
    public float jetpackDropSpeed = 1f;
    public bool facingRight = true;
    /// <summary>
    /// Seconds after the last ground contact during which isGrounded stays true, so a jump pressed
    /// just after leaving a ledge still works.
    /// </summary>
    private float coyoteTime = .2f;
    /// <summary>
    /// Minimum seconds between jumps. MakeMovement sets nextJumpTime from it.
    /// </summary>
    public float jumpCD = .5f;
    public CapsuleCollider2D coll { get; private set; }
    
    /// <summary>
    /// Cap on the magnitude of the per-step air-steering acceleration computed in MakeForces,
    /// before ApplyPushback scales it by mass.
    /// </summary>
    public float maxForce = 10;
    /// <summary>
    /// Force accumulated by ApplyPushback during a physics step. MakeForces applies it once and
    /// clears it, and a grounded or frozen step discards it.
    /// </summary>
    private Vector2 forceToAdd = Vector2.zero;

    public bool canFreezeTime { get; private set; }
    /// <summary>
    /// Indexed by position: entry 0 is left on by Awake, entry 1 follows the run animation, and
    /// entry 2 shows for one second after a jump. At least three entries are needed.
    /// </summary>
    public List<GameObject> JetEffects;
    public GameObject jetRecoilEffect;
    public GameObject changeLevelSound;
    public float defaultMaxLineLength = 10f;
    public float maxLineMovementTime = .5f;
    /// <summary>
    /// Ordered chain of targets picked while time is frozen. The line runs from the player through
    /// each target in turn, and the last entry is the current tackle origin.
    /// </summary>
    private List<TimeFreeze_JumpTarget> jumpTargets = new List<TimeFreeze_JumpTarget>();
    public delegate void RefreshTackleTargetsAction();
    /// <summary>
    /// Raised after any change to the target chain, the radius display or the line movement, so
    /// listeners can refresh.
    /// </summary>
    public static event RefreshTackleTargetsAction RefreshTackleTargets;
    
    private void Awake()
    {
        if (me != null)
        {
            // A second copy destroys itself before touching the singleton, so the persistent
            // player keeps its state across level loads.
            Destroy(gameObject);
            return;
        }
        me = this;
        
        DontDestroyOnLoad(gameObject);
        myChar = GetComponent<PlayerCharacter>();
        rig = GetComponent<Rigidbody2D>();
        coll = GetComponent<CapsuleCollider2D>();
        // AddFreeze and RemoveFreeze rely on this list existing.
        freezes = new List<MovementFreeze>();

        // Only the first jet effect starts active.
        for (int i = 0; i < JetEffects.Count; i++)
        {
            JetEffects[i].SetActive(i == 0);
        }
    }

    public bool isGrounded { get; private set; }

    private void SetGrounded()
    {
        // Casts a circle slightly narrower than the collider downward from the center, travelling
        // 0.1 past the lower hemisphere's center. For a 1 x 2 capsule: radius 0.5, circle radius
        // 0.45, travel 1 - 0.5 + 0.1 = 0.6.
        float castRadius = coll.size.x / 2;
        float castDistance = coll.size.y / 2 - castRadius + 0.1f;

        RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, castRadius * .9f, -Vector2.up, castDistance, SV.floorMask);
        bool newIsGrounded = false;
        foreach (RaycastHit2D hit in hits)
        {
            // Trigger colliders don't count as ground. The first solid hit refreshes
            // lastGroundedTime and ends the scan.
            newIsGrounded = hit.collider != null && !hit.collider.isTrigger;
            if (newIsGrounded)
            {
                lastGroundedTime = Time.time;
                break;
            }
        }

        // With coyoteTime 0.2, a player who last touched ground at t = 3.0 still counts as
        // grounded until t = 3.2.
        isGrounded = newIsGrounded || Time.time < lastGroundedTime + coyoteTime;
    }

    #region Movement frame

    private float lastGroundedTime;
    private float nextJumpTime;
    List<MovementFreeze> freezes;
 

    private void FixedUpdate()
    {
        // Air control runs at the physics rate, while ground movement is set in LateUpdate.
        MakeForces();
    }

    public void ChangeLevelAnimation()
    {
        CameraEffects.me.StartGameEffect(true);
        animator.Play("Spawn", 0);
        
    }

    /// <summary>
    /// Also shows or hides the freeze button when the UI singleton exists.
    /// </summary>
    public void ToggleCanFreezeTime(bool _on)
    {
        canFreezeTime = _on;
        if (UIStatic.me != null)
            UIStatic.me.ShowFreezeTimeButton(_on);
    }
    /// <summary>
    /// Shows jet effect 2 and spawns the recoil effect one unit below the player, then hides the
    /// effect after one scaled second.
    /// </summary>
    private  IEnumerator JumpEffect() {
        JetEffects[2].SetActive(true);
        Instantiate(jetRecoilEffect, transform.position - Vector3.up, Quaternion.identity);
        yield return new WaitForSeconds(1);
        JetEffects[2].SetActive(false);
    }

    /// <summary>
    /// Ground state is refreshed first so MakeMovement uses it in the same frame.
    /// </summary>
    private void LateUpdate()
    {
        SetGrounded();
        
        if (!isFrozen)
        {
            if (TimeFreezer.me != null)
            {
                if (!TimeFreezer.me.isMenuFrozen)
                {

                    // Opening the map or the positioning UI ends the frame early, skipping freeze,
                    // shrink and movement handling for that frame.
                    if (MapCameraHandler.me != null && InputControl.me.GetBool(ButtonName.ToggleMap, true))
                    {
                        MapCameraHandler.me.ToggleMapActive(true);
                        return;
                    }
                    if (UI_Positioning.me != null && InputControl.me.GetBool(ButtonName.Escape, true))
                    {
                        UI_Positioning.me.TogglePositioning(true);
                        return;
                    }
                }
            }
        }

            
        // The freeze button toggles time freeze. When isBotdy is set, starting a freeze needs
        // HasResource to report one X1_TimeFreeze unit, while ending a freeze is always allowed;
        // otherwise no resource check happens here.
        if (canFreezeTime && !isFrozen && InputControl.me.GetBool(ButtonName.TimeFreeze) && (!PlayerCharacter.me.isBotdy || TimeFreezer.me.isFrozen || PlayerResources.me.HasResource(ResourceType.X1_TimeFreeze, 1f, true)))
        {
            bool wasFrozen = TimeFreezer.me.isFrozen;
            TimeFreezer.me.ToggleTimeFreeze(!wasFrozen, FreezeReason.TimeFreezer, false);
            // For isBotdy, freezing sets up the target-chain line, while unfreezing hides the
            // radius and refreshes targets; playback itself comes from the OnUnFreezeTime
            // subscription.
            if (PlayerCharacter.me.isBotdy)
            {
                if (!wasFrozen)
                {
                    Init_X1_LineMovement();
                }
                    
                else
                {
                    ToggleTackleRadius(false);
                    RefreshTackleTargets?.Invoke();
                }
            }
        }

        // Shrinking is only allowed when isBotdy is set, time is not frozen and an X1_Shrink
        // resource is available.
        if (PlayerCharacter.me.isBotdy && PlayerShrinker.me != null && PlayerShrinker.me.canShrink && !isFrozen && InputControl.me.GetBool(ButtonName.Shrink) && 
            (!TimeFreezer.me.isFrozen && PlayerResources.me.HasResource(ResourceType.X1_Shrink)))
        {
            
            PlayerShrinker.me.SwitchShrinkState();
        }

        // Drawn-line input is used only when isBotdy is not set. Line playback runs in both cases.
        MakeMovement();
        if (!PlayerCharacter.me.isBotdy)
            MakeTimeFreezeMovement();
        MakeLineMovement();
    }

    /// <summary>
    /// Sets ground velocity directly from input. When airborne or time-frozen it leaves velocity
    /// alone, so MakeForces handles air control.
    /// </summary>
    private void MakeMovement()
    {
        if (isFrozen)
        {
            animator.SetBool("Run", false);
            JetEffects[1].SetActive(false);
            return;
        }
        if (TimeFreezer.me.isMenuFrozen)
        {
            return;
        }

            
        // The run jet effect is hidden whenever the player is not moving on the ground.
        if (!isGrounded || TimeFreezer.me.isFrozen)
        {
            JetEffects[1].SetActive(false);
            return;
        }
        
            

        float horizontal = InputControl.me.GetFloat(ButtonName.Horizontal);
        bool jump = InputControl.me.GetBool(ButtonName.Jump);


        Vector2 newVelocity = rig.velocity;
        // Horizontal velocity is replaced outright while vertical velocity is kept, so gravity
        // still acts on y.
        newVelocity.x = horizontal * movementSpeed;

        // Because coyote time keeps isGrounded true for a while after takeoff, nextJumpTime is
        // what stops a held button from jumping again within jumpCD seconds.
        if (isGrounded && jump && Time.time > nextJumpTime)
        {
            StartCoroutine(JumpEffect());
            nextJumpTime = Time.time + jumpCD;
            newVelocity.y = jumpSpeed;
            // The jump animation is skipped while the magnet is active.
            if (!magnetIsActive)
                animator.Play("Jump", 0, 0);
        }
        rig.velocity = newVelocity;

        if (horizontal > 0 && !facingRight)
        {
            Flip(true);
        }
        else if (horizontal < 0 && facingRight)
        {
            Flip(false);
        }
        bool walkAnim = Mathf.Abs(horizontal) > 0f && isGrounded;
        animator.SetBool("Run", walkAnim);
        JetEffects[1].SetActive(walkAnim);
        
    }

    /// <summary>
    /// Steers in the air with a force that would bring horizontal velocity to input times
    /// movementSpeed within one physics step, capped by maxForce.
    /// </summary>
    private void MakeForces()
    {
        // On the ground or under any freeze, no air force is applied and any queued pushback is
        // dropped.
        if (isGrounded || isFrozen || TimeFreezer.me.isFrozen)
        {
            if (forceToAdd != Vector2.zero)
            {
                ClearPushBacks();
            }
            return;
        }

        float horizontal = InputControl.me.GetFloat(ButtonName.Horizontal);
       
        float curVel = rig.velocity.x;
        float wantedVel = horizontal * movementSpeed;

        // Acceleration needed to reach the wanted speed in one step. For example, wanted 5,
        // current 2 and a 0.02 step give 150, which is then clamped to maxForce 10.
        float force = (wantedVel - curVel) / Time.fixedDeltaTime;

        // When the input points the same way as a faster current velocity, no force is applied, so
        // the extra speed is kept rather than braked.
        if (horizontal != 0 && Mathf.Sign(wantedVel) == Mathf.Sign(curVel) && Mathf.Abs(curVel) > Mathf.Abs(wantedVel))
        {
            force = 0;
        }
        else
        {
            // Otherwise only the magnitude is clamped. With no input the wanted speed is 0, so
            // this brakes toward zero horizontal speed.
            force = Mathf.Sign(force) * Mathf.Min(Mathf.Abs(force), maxForce);
        }

        

        Vector2 newForce = Vector2.right * force;

        // Steering goes through the same accumulator as external pushbacks, so both are
        // mass-scaled and applied together.
        ApplyPushback(newForce);

        if (horizontal > 0 && !facingRight)
        {
            Flip(true);
        }
        else if (horizontal < 0 && facingRight)
        {
            Flip(false);
        }

        // No run animation in the air.
        animator.SetBool("Run", false);

        if (forceToAdd != Vector2.zero)
        {
            rig.AddForce(forceToAdd);
            ClearPushBacks();
        }


    }
    /// <summary>
    /// Scaling by mass means the later AddForce gives the same velocity change for any body mass.
    /// </summary>
    public void ApplyPushback(Vector2 _pushBack)
    {
        forceToAdd += _pushBack * rig.mass;
    }
    public void ClearPushBacks()
    {
        forceToAdd = Vector2.zero;
    }

    /// <summary>
    /// Mirrors the player by negating the x scale without checking the current facing. Within this
    /// file it is only called when facingRight differs from the wanted side.
    /// </summary>
    public void Flip(bool _lookRight)
    {
        facingRight = _lookRight;
        Vector3 scaler = transform.localScale;
        scaler.x *= -1;
        transform.localScale = scaler;
        
    }

    /// <summary>
    /// Freezes are a set of reasons. Adding one stops the body at once, and isFrozen stays true
    /// until every reason is removed.
    /// </summary>
    public void AddFreeze(MovementFreeze reason)
    {
        if (!freezes.Contains(reason))
        {
            freezes.Add(reason);
        }
        isFrozen = true;
        rig.velocity = Vector2.zero;
    }

    /// <summary>
    /// isFrozen is recomputed from the remaining reasons, so removing one of two reasons keeps the
    /// player frozen.
    /// </summary>
    public void RemoveFreeze(MovementFreeze reason)
    {
        if (freezes.Contains(reason))
        {
            freezes.Remove(reason);
        }
        isFrozen = freezes.Count > 0;
    }

    /// <summary>
    /// Clears every reason, whichever caller added it.
    /// </summary>
    public void RemoveAllFreezes()
    {
        freezes.Clear();
        isFrozen = false;

    }



    /// <summary>
    /// Written by the freeze methods. While true, it blocks input movement, air forces, time-freeze
    /// toggling, shrinking and line drawing.
    /// </summary>
    public bool isFrozen;

    #endregion

    #region TimeFreeze_X1_RegularMovement
    public GameObject linePrefab;
    public GameObject lineAlreadyMovedPrefab;

    private LineRenderer currentLine;

    float currentLineLength;   
    /// <summary>
    /// Builds the drawn line while time is frozen. Each pressed frame either starts a line at the
    /// player or extends it toward the touch point, clipped to the remaining length and rejected if
    /// blocked.
    /// </summary>
    private void MakeTimeFreezeMovement()
    {
        if (!TimeFreezer.me.isFrozen || isFrozen)
            return;

        //start line or add new position
        float maxLength = defaultMaxLineLength * (PlayerResources.me.GetMaxValue(ResourceType.TimeFreeze) / PlayerResources.timeFreeze_BaseEnergy);
        if (UI_TouchShoot.isPressed)
        {

            // Fire_X and Fire_Y are treated as screen fractions and converted to pixels before
            // being projected onto the world plane z = 0.
            float x = InputControl.me.GetFloat(ButtonName.Fire_X) * Screen.width;
            float y = InputControl.me.GetFloat(ButtonName.Fire_Y) * Screen.height;


            Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(x, y, 0));
            pos.z = 0;
            // The first press only creates the line at the player's position and hooks
            // StartLineMovement to the unfreeze event, so playback begins when time resumes.
            if (currentLine == null)
            {
                LineRenderer line = Instantiate(linePrefab, Vector3.zero, Quaternion.identity).GetComponent<LineRenderer>();
                line.positionCount = 0;
                currentLine = line;
                TimeFreezer.OnUnFreezeTime += StartLineMovement;
                AddPositionToLine(currentLine, transform.position);

                currentLineLength = 0;
                return;
            }
            Vector3 startPos = currentLine.GetPosition(currentLine.positionCount - 1);
            Vector3 deltaPos = pos - startPos;
            float length = deltaPos.magnitude;
            float restLength = maxLength - currentLineLength;
            // Segments are shortened to the remaining length. With a max of 10 and 8 already used,
            // a 5-unit drag is cut to 2 units.
            if (length > restLength)
            {
                deltaPos = deltaPos.normalized * (maxLength - currentLineLength);
                pos = startPos + deltaPos;
                length = restLength;
            }

            // Sweeps a capsule at three quarters of the collider size along the segment. Any solid
            // hit rejects the whole segment for this frame.
            RaycastHit2D[] hits = Physics2D.CapsuleCastAll(startPos, coll.size * .75f,
                            coll.direction, 0, deltaPos.normalized, length, SV.timeFreezeMovementMask);
            bool crashed = false;
            foreach (RaycastHit2D hit in hits)
            {
                crashed = hit.collider != null && !hit.collider.isTrigger;
                if (crashed)
                {
                    break;
                }
            }
            if (!crashed)
            {
                AddPositionToLine(currentLine, pos);
                currentLineLength += length;

                // Energy is spent in proportion to length, so a 2-unit segment of a 10-unit
                // maximum costs 0.2.
                PlayerResources.me.ChangeValue(ResourceType.TimeFreeze, -length / maxLength, true);

                // Reaching the full length unfreezes time.
                if (currentLineLength >= maxLength)
                    TimeFreezer.me.ToggleTimeFreeze(false, FreezeReason.TimeFreezer);


            }

            
        }
    }

    /// <summary>
    /// Classifies a navmesh path from start to end across all areas. It returns NotReachable if no
    /// path is found or the last corner is 0.5 units or more from end, OutOfRadius if any corner
    /// lies farther than r from start, and Ok otherwise. The path is handed back through the out
    /// parameter.
    /// </summary>
    public PathStatus PositionIsInRadius(Vector3 start, Vector3 end, float r, out NavMeshPath path)
    {
        path = new NavMeshPath();
        bool ok = NavMesh.CalculatePath(start, end, -1, path);
        if (!ok || path.corners.Length == 0)
            return PathStatus.NotReachable;
        // Squared tolerance compared against a squared distance, so the real tolerance is 0.5
        // units.
        float maxDist = 0.5f * 0.5f;
        float dist = (path.corners[path.corners.Length - 1] - end).sqrMagnitude;
        ok &= (dist < maxDist);

        if (!ok)
            return PathStatus.NotReachable;
        float sqrR = r * r;
        // The loop stops at the first corner outside the radius.
        for (int i = 0; ok && i < path.corners.Length; i++)
        {
            ok &= Vector3.SqrMagnitude(path.corners[i] - start) <= sqrR;
        }

        if (!ok)
            return PathStatus.OutOfRadius;
        return PathStatus.Ok;
    }

    
    public float tackleRadius { get; private set; }
    /// <summary>
    /// Radius is 7 plus one unit per radius collectable. It also stores 361 circle offsets at
    /// one-degree steps, where the last point repeats the first to close the loop.
    /// </summary>
    public void CalculateTackleRadius()
    {
        tackleRadius = 7;
        circlePositions = new Vector3[361];
        if (PlayerCollectables.me != null)
            tackleRadius += PlayerCollectables.me.GetNCollectables(CollectableType.X1_TimeFreezer_RadiusUp);
        for (int i = 0; i <= 360; i++)
        {
            // i / 180 * PI turns degrees into radians. Cosine on up and sine on right start the
            // circle at the top and run clockwise.
            float alpha = ((float)i / 180) * Mathf.PI;
            Vector3 newPos = (Vector3.up * Mathf.Cos(alpha) + Vector3.right * Mathf.Sin(alpha)) * tackleRadius;
            circlePositions[i] = newPos;
        }
    }

    public LineRenderer tackleRadiusIndicator;
    Vector3[] circlePositions;

    /// <summary>
    /// Removes a target from the chain and refunds one X1_TimeFreeze unit. If it was the last
    /// target with a fitting path, its corners are trimmed from the end of the line; otherwise the
    /// whole line is rebuilt from the remaining targets.
    /// </summary>
    private void RemoveTacklePosition(TimeFreeze_JumpTarget target)
    {
        if (target == null || !jumpTargets.Contains(target))
            return;
        
        PlayerResources.me.ChangeValue(ResourceType.X1_TimeFreeze, 1);
        bool completelyNewPath = false;
        if (jumpTargets.IndexOf(target) != jumpTargets.Count - 1)
        {
            completelyNewPath = true;
        }
        else
        {
            // A missing path gives -1, which forces a rebuild.
            int pathLength = target.path != null ? target.path.corners.Length : -1;
            if (pathLength <= 0 || currentLine.positionCount < pathLength)
            {
                completelyNewPath = true;
            }
            else
            {
                currentLine.positionCount = currentLine.positionCount - pathLength;
            }

        }
        
        jumpTargets.Remove(target);
        target.SetInPath(false);

        

        if (completelyNewPath)
            CalculateFullPath();


        // The camera pans to the new chain end unless the X1_Tackle block is held.
        if (!CameraMover.me.IsBlocked("X1_Tackle"))
        {
            Vector3 lastTacklePos = GetLastTacklePosition();
            CameraMover.me.MoveTo_Duration(lastTacklePos, .25f, true, "X1_Tackle", false);
            CameraMover.me.SetUseUnscaledTime();
        }

        ToggleTackleRadius(true);
        MoveCameraToTacklePosition();
        RefreshTackleTargets?.Invoke();
    }

    /// <summary>
    /// Returns the end of the chain, or the player when the chain is empty. Destroyed targets are
    /// purged first, which may rebuild the line.
    /// </summary>
    public Vector3 GetLastTacklePosition()
    {
        if (jumpTargets.Count == 0)
            return transform.position;

        int index = jumpTargets.Count - 1;
        // The engine's null check catches destroyed targets. After purging, the recursion retries
        // with the shorter list.
        if (jumpTargets[index] == null)
        {
            RemoveNullTargets();
            return GetLastTacklePosition();
        }
        return jumpTargets[index].transform.position;
    }

    /// <summary>
    /// Walks backward so RemoveAt doesn't shift entries not yet visited.
    /// </summary>
    private void RemoveNullTargets()
    {
        bool recalculate = false;
        for (int i = jumpTargets.Count - 1; i >= 0; i--)
        {
            if (jumpTargets[i] == null)
            {
                jumpTargets.RemoveAt(i);
                recalculate = true;
            }
        }
        if (recalculate)
            CalculateFullPath();
    }

    /// <summary>
    /// Selecting the last chained target removes it, and selecting an earlier chained target does
    /// nothing. A new target costs one X1_TimeFreeze unit and appends its path to the line.
    /// </summary>
    public void AddTacklePosition(TimeFreeze_JumpTarget target)
    {
        if (target == null || target.path == null || !target.canBeTackled)
            return;

        if (target.isInPath)
        {
            if (target == jumpTargets[jumpTargets.Count - 1])
                RemoveTacklePosition(target);
            return;
        }
        if (!PlayerResources.me.HasResource(ResourceType.X1_TimeFreeze, 1f, true))
            return;
        PlayerResources.me.ChangeValue(ResourceType.X1_TimeFreeze, -1);
        
        jumpTargets.Add(target);
        target.SetInPath(true);
        AddPath(target.path);
        ToggleTackleRadius(true);
        MoveCameraToTacklePosition();
        RefreshTackleTargets?.Invoke();
    }
    /// <summary>
    /// Redraws the radius circle around the current chain end, computing the circle offsets on
    /// first use.
    /// </summary>
    private void ToggleTackleRadius(bool _on)
    {
        if (tackleRadiusIndicator == null)
            return;
        if (!_on)
        {
            tackleRadiusIndicator.enabled = false;
            tackleRadiusIndicator.positionCount = 0;
        }
        else
        {
            tackleRadiusIndicator.enabled = true;
            // Reset before adding so repeated calls don't append a second circle.
            tackleRadiusIndicator.positionCount = 0;
            Vector3 lastTacklePos = GetLastTacklePosition();

            if (circlePositions == null)
                CalculateTackleRadius();

            for (int i = 0; i <= 360; i++)
            {
                AddPositionToLine(tackleRadiusIndicator, lastTacklePos + circlePositions[i]);
            }
        }
    }

    /// <summary>
    /// Hides the radius, marks the camera for reset when the freeze ends, and pans to the chain end
    /// over 0.25 unscaled seconds.
    /// </summary>
    private void MoveCameraToTacklePosition()
    {
        if (CameraMover.me.IsBlocked("X1_Tackle"))
            return;
        ToggleTackleRadius(false);
        resetCameraAfterFreezeTime = true;
        float duration = .25f;
        CameraMover.me.MoveTo_Duration(GetLastTacklePosition(), duration, true, "X1_Tackle", false);
        CameraMover.me.SetUseUnscaledTime();
        CameraMover.me.RefreshTackleTargetsAfterMovement();
        
    }

    /// <summary>
    /// Appends every corner to the current line and adds the distances between consecutive corners
    /// to currentLineLength. A single-corner path instead adds its distance from
    /// GetLastTacklePosition.
    /// </summary>
    private void AddPath(NavMeshPath path)
    {
        

        Vector3 lastTacklePos = GetLastTacklePosition();
        for (int i = 0; i < path.corners.Length; i++)
        {
            AddPositionToLine(currentLine, path.corners[i]);
            if (i < path.corners.Length-1)
            {
                currentLineLength += (Vector3.Distance(path.corners[i], path.corners[i + 1]));
            }
            else if (i == 0)
            {
                currentLineLength += Vector3.Distance(lastTacklePos, path.corners[i]);
            }
        }
    }

    /// <summary>
    /// Rebuilds the line from the player through each target, asking each for a fresh path from the
    /// previous position. Any status other than Ok cancels the whole line movement.
    /// </summary>
    private void CalculateFullPath()
    {
        currentLine.positionCount = 0;

        AddPositionToLine(currentLine, transform.position);
        Vector3 lastPos = transform.position;
        currentLineLength = 0;
        for (int i = 0; i < jumpTargets.Count; i++)
        {
            PathStatus status = jumpTargets[i].CalculatePath(lastPos);
            if (status != PathStatus.Ok)
            {
                
                EndLineMovement();
                return;
            }
            AddPath(jumpTargets[i].path);
            lastPos = jumpTargets[i].transform.position;
        }
        MoveCameraToTacklePosition();
        RefreshTackleTargets?.Invoke();

    }


    #endregion


    #region X1_LineMovement
    /// <summary>
    /// True while the player is being moved along the line.
    /// </summary>
    public bool makeLineMovement { get; private set; }

    /// <summary>
    /// Set once the camera has been panned to a target, so it is reset when the line finishes.
    /// </summary>
    private bool resetCameraAfterFreezeTime;
    /// <summary>
    /// Prepares target-chain mode when a freeze starts. It creates an empty line and hooks
    /// StartLineMovement only if no line exists yet.
    /// </summary>
    private void Init_X1_LineMovement()
    {
        resetCameraAfterFreezeTime = false;
        if (currentLine == null)
        {
            currentLine = Instantiate(linePrefab, Vector3.zero, Quaternion.identity).GetComponent<LineRenderer>();
            currentLine.positionCount = 0;
            TimeFreezer.OnUnFreezeTime += StartLineMovement;
        }
        ToggleTackleRadius(true);
        
        RefreshTackleTargets?.Invoke();
    }

    /// <summary>
    /// Shows the radius only while time is frozen.
    /// </summary>
    public void RunRefreshTackleTargets()
    {
        ToggleTackleRadius(TimeFreezer.me.isFrozen);
        RefreshTackleTargets?.Invoke();
    }
    /// <summary>
    /// Runs when time unfreezes. It unsubscribes itself so it fires once per line, then starts
    /// playback if the line has at least two points and cleans up otherwise.
    /// </summary>
    public void StartLineMovement()
    {
        TimeFreezer.OnUnFreezeTime -= StartLineMovement;

        if (currentLine == null || currentLine.positionCount < 2)
        {
            EndLineMovement();
            return;
        }
        ToggleTackleRadius(false);

        if (resetCameraAfterFreezeTime)
            CameraMover.me.Reset();

        // Time is frozen again, with the third argument true, for the duration of playback.
        // EndLineMovement unfreezes it.
        TimeFreezer.me.ToggleTimeFreeze(true, FreezeReason.TimeFreezer, true);
        LineRenderer line = Instantiate(lineAlreadyMovedPrefab, Vector3.zero, Quaternion.identity).GetComponent<LineRenderer>();
        line.positionCount = 0;
        alreadyMovedLine = line;
        AddPositionToLine(alreadyMovedLine, transform.position);

        rig.velocity = Vector2.zero;
        ClearPushBacks();

        if (!PlayerCharacter.me.isBotdy)
        {
            // For drawn lines, duration scales with length: a full 10-unit line takes
            // maxLineMovementTime and 5 units take half of it.
            lineMovementTotalDuration = maxLineMovementTime * currentLineLength / defaultMaxLineLength;
        }
        else
        {//for botdy, we want to give the path a constant speed
            lineMovementTotalDuration = 0;
            // With the defaults, 10 / 0.5 = 20 units per second, so a 30-unit chain lasts 1.5
            // seconds.
            float vel = defaultMaxLineLength / maxLineMovementTime;
            Vector3 lastPos = transform.position;
            for (int i = 1; i < currentLine.positionCount; i++)
            {
                Vector3 curPos = currentLine.GetPosition(i);
                float dist = (curPos - lastPos).magnitude;
                lineMovementTotalDuration += dist / vel;
                lastPos = curPos;
            }
        }
        // Starts at 0, and the first call moves the index to 1, since point 0 is the player's
        // start.
        moveLinePositionIndex = 0;
        SetNextMoveLinePosition();
        // The LineMovement freeze blocks normal input and air forces during playback. Crash damage
        // and indestructibility stay on until EndLineMovement.
        AddFreeze(MovementFreeze.LineMovement);
        myChar.ToggleDamageOnCrash(true);
        myChar.ToggleIndestructable(true);
        makeLineMovement = true;
        PlayerCharacter.me.ShowPlayerModel(false, true);
    }


    /// <summary>
    /// Places the player by interpolating in unscaled time, extends the trail, and sweeps the full
    /// collider along this frame's step to hit enemies passed over.
    /// </summary>
    private void MakeLineMovement()
    {
        if (!makeLineMovement)
            return;


        float deltaTime = Time.unscaledTime - lineMovementStartTime;
        // t can exceed 1 on a late frame. Vector3.Lerp clamps it, so the player lands exactly on
        // the point before the next segment starts.
        float t = deltaTime / lineMovementCurrentDuration;

        Vector3 lastPos = transform.position;
        Vector3 newPos = Vector3.Lerp(lineMovementStartPos, lineMovementEndPos, t);
        SetToPosition(newPos, false);
        AddPositionToLine(alreadyMovedLine, newPos);


        Vector2 deltaPos = transform.position - lastPos;
        float length = deltaPos.magnitude;
        RaycastHit2D[] enemies = Physics2D.CapsuleCastAll(transform.position, coll.size,
                                coll.direction, 0, deltaPos.normalized, length, SV.enemyMask);
        foreach(RaycastHit2D enemyHit in enemies)
        {
            myChar.TryHitEnemyWithCrash(enemyHit.collider.gameObject);
        }

        if (t >= 1)
        {
            SetNextMoveLinePosition();
        }
    }


    /// <summary>
    /// Endpoints and timing of the current segment, read by MakeLineMovement.
    /// </summary>
    Vector3 lineMovementStartPos;
    Vector3 lineMovementEndPos;
    float lineMovementStartTime;
    float lineMovementTotalDuration;
    float lineMovementCurrentDuration;
    int moveLinePositionIndex = -1;
    /// <summary>
    /// Advances to the next line point, skipping points equal to the current position, and ends the
    /// movement after the last point.
    /// </summary>
    private void SetNextMoveLinePosition()
    {
        if (currentLine == null)
        {
            EndLineMovement();
            return;
        }
        moveLinePositionIndex++;
        if (moveLinePositionIndex >= currentLine.positionCount)
        {
            EndLineMovement();
            return;
        }


        lineMovementStartPos = me.transform.position;
        lineMovementEndPos = currentLine.GetPosition(moveLinePositionIndex);
        if(lineMovementStartPos == lineMovementEndPos)
        {
            SetNextMoveLinePosition();
            return;
        }

        lineMovementStartTime = Time.unscaledTime;

        if (!PlayerCharacter.me.isBotdy)
        {
            // Segments share the total duration by length. A 2-unit segment of a 10-unit line with
            // 0.5 s total takes 0.1 s.
            lineMovementCurrentDuration = Vector3.Distance(lineMovementStartPos, lineMovementEndPos) / currentLineLength * lineMovementTotalDuration;
        }
        else
        {
            // Constant speed: 4 units at 20 units per second takes 0.2 s.
            lineMovementCurrentDuration = Vector3.Distance(lineMovementStartPos, lineMovementEndPos) / (defaultMaxLineLength / maxLineMovementTime);
        }
    }

    /// <summary>
    /// Appends a point. A null line is ignored.
    /// </summary>
    private void AddPositionToLine(LineRenderer line, Vector3 pos)
    {
        if (line == null)
            return;
        line.positionCount++;
        line.SetPosition(line.positionCount - 1, pos);
    }

   
    /// <summary>
    /// Ends playback or cancels a line. It launches the player along the last segment at
    /// movementSpeed (or stops them when isBotdy is set), destroys both lines, clears the chain,
    /// and undoes the flags and freezes set by StartLineMovement.
    /// </summary>
    private void EndLineMovement()
    {
        if (currentLine != null && currentLine.positionCount > 1)
        {
            if (!PlayerCharacter.me.isBotdy)
            {
                Vector3 dir = currentLine.GetPosition(currentLine.positionCount - 1) - currentLine.GetPosition(currentLine.positionCount - 2);

                // Keeps momentum in the direction of the last segment.
                rig.velocity = movementSpeed * dir.normalized;
            }
            else
            {
                rig.velocity = Vector3.zero;
            }
        }

        
        if (currentLine != null)
        {
            Destroy(currentLine.gameObject);
            currentLine = null;
        }

        if (alreadyMovedLine != null)
        {
            Destroy(alreadyMovedLine.gameObject);
            alreadyMovedLine = null;
        }

        ToggleTackleRadius(false);

        foreach (TimeFreeze_JumpTarget target in jumpTargets)
        {
            target.SetInPath(false);
        }
        jumpTargets.Clear();

        makeLineMovement = false;
        RemoveFreeze(MovementFreeze.LineMovement);
        // Also reached when nothing was moving, such as with an empty line, so time is unfrozen
        // either way.
        TimeFreezer.me.ToggleTimeFreeze(false, FreezeReason.TimeFreezer);
        RefreshTackleTargets?.Invoke();
        if (resetCameraAfterFreezeTime)
            CameraMover.me.Reset();
        resetCameraAfterFreezeTime = false;
        myChar.ToggleDamageOnCrash(false);
        myChar.ToggleIndestructable(false);
        PlayerCharacter.me.ShowPlayerModel(true, true);
    }

    /// <summary>
    /// Teleports and zeroes velocity and queued forces, so physics doesn't carry the old motion
    /// forward.
    /// </summary>
    public void SetToPosition(Vector3 pos, bool setGrounded = false)
    {
        transform.position = pos;
        rig.velocity = Vector3.zero;
        ClearPushBacks();
        if (setGrounded)
            SetGrounded();
        
    }

    public void SetParent(Transform _parent)
    {
        transform.SetParent(_parent);
    }

    
    private LineRenderer alreadyMovedLine;
    #endregion

    #region X3_Magnet
    /// <summary>
    /// While true, a jump skips the jump animation.
    /// </summary>
    private bool magnetIsActive;

    public void ToggleMagnetActive(bool active = true)
    {
        magnetIsActive = active;
    }
    #endregion

}
