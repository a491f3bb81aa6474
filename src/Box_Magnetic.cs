/*
 * A box that the player drags back and forth along one axis with a press, but only while holding a
 * Battery collectable. A press start calls TryActivate, which starts dragging if the pressed point
 * lies inside the box collider. While dragging, Update slides the box each frame toward the
 * pointer's projection on its local up axis, stopping short of blocking colliders and capping
 * speed. Press stop, player death and time freezes end the drag. A trigger collider detects the
 * player touching it: it parents the player, lowers the speed cap and enables a crush check.
 * Linked switches turn the box a quarter turn.
 */
using System.Collections.Generic;
using UnityEngine;

public class Box_Magnetic : MonoBehaviour
{
    /// <summary>
    /// Changed only inside ToggleDrag, which keeps the OnStopPress subscription in step with it.
    /// </summary>
    private bool isActive;
    public GameObject effectDefault;
    public GameObject effectActive;
    /// <summary>
    /// World axis the box slides along, refreshed from transform.up in Awake and after every
    /// Rotate.
    /// </summary>
    private Vector3 movementAxis;
    public BoxCollider2D myColl;
    public BoxCollider2D myTrig;
    public LayerMask blockingMask;
    /// <summary>
    /// Set while the player's non-trigger collider is inside myTrig.
    /// </summary>
    private bool isMounted;
    public bool resetOnPlayerDeath;
    private Vector3 startPos;

    /// <summary>
    /// Flips on every Rotate call; Reset calls Rotate once more when it is set.
    /// </summary>
    private bool isRotated;
    public List<GameObject> models;
    private bool usePotato;
    public List<Switch> switches;

    public float maxSpeed = 20f;
    public float mountedMaxSpeed = 8f;

    /// <summary>
    /// Needs an existing player that is not isBotdy and a Battery collectable as reported by
    /// PlayerCollectables.
    /// </summary>
    private bool canUseMagnetism
    {
        get
        {
            return PlayerCharacter.me != null 
                && !PlayerCharacter.me.isBotdy 
                && PlayerCollectables.me != null 
                && PlayerCollectables.me.HasCollectable(CollectableType.Battery, 0);
        }
    }

    private void Start()
    {
        TogglePotato(SV.potatoMode, true);
    }

    void Awake()
    {
        movementAxis = transform.up;
        startPos = transform.position;
        // force makes the inactive effects apply even though isActive already starts false; ini
        // skips the PlayerEffects call.
        ToggleDrag(false, true, true);
        SetTriggerOffset();
    }

    public void Rotate()
    {
        // Turning is refused mid-drag or while the player rides the box.
        if (isActive || isMounted) return;

        isRotated = !isRotated;

        Vector3 euler = transform.localEulerAngles;
        euler.z += 90f;
        transform.localEulerAngles = euler;

        movementAxis = transform.up;

        SetTriggerOffset();
    }

    private void Reset()
    {
        transform.position = startPos;
        if (isRotated) Rotate();
    }

    /// <summary>
    /// Keeps the trigger 0.2 local units toward world up at any quarter turn: unrotated, up (0,1)
    /// gives offset (0,0.2); after one turn, up (-1,0) gives (0.2,0), and the local x axis now
    /// points up.
    /// </summary>
    private void SetTriggerOffset()
    {
        float y = Vector2.Dot(transform.up, Vector2.up);
        float x = -Vector2.Dot(transform.up, Vector2.right);
        Vector2 off = new Vector2(x, y) * 0.2f;
        myTrig.offset = off;
    }

    public void ToggleDrag(bool _on, bool force = false, bool ini = false)
    {
        if (isActive == _on && !force) return;
        isActive = _on;

        if (effectActive != null) effectActive.SetActive(isActive);
        if (effectDefault != null) effectDefault.SetActive(!isActive);

        // Stop-press listening exists only while dragging, so a release reaches only the box being
        // dragged.
        if (isActive) UI_TouchShoot.OnStopPress += Deactivate;
        else UI_TouchShoot.OnStopPress -= Deactivate;

        if (!ini) PlayerEffects.me.ToggleMagnetEffect(gameObject, _on);
    }

    private void TryActivate(Vector3 testPos)
    {
        if (Camera.main == null) return;

        // No drag starts while time is frozen or the player's movement is frozen.
        if (!canUseMagnetism || TimeFreezer.me == null || TimeFreezer.me.IsAnyFrozen() || PlayerMovement.me.isFrozen) return;
        if (!myColl.bounds.Contains(testPos)) return;
        ToggleDrag(true);
    }

    private void Deactivate()
    {
        ToggleDrag(false);
    }

    private void Update()
    {
        if (!isActive) return;

        float x = InputControl.me.GetFloat(ButtonName.Fire_X, false) * Screen.width;
        float y = InputControl.me.GetFloat(ButtonName.Fire_Y, false) * Screen.height;

        Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(x, y, Camera.main.nearClipPlane));
        Vector3 aim = new Vector3(pos.x - transform.position.x, pos.y - transform.position.y, 0f);
        // Dead zone: a pointer within about 0.35 units (squared 0.125) of the centre leaves the
        // box where it is.
        if (aim.sqrMagnitude < 0.5f * 0.5f * 0.5f) return;

        // Signed length of the pointer offset along the axis; newPos is the pointer's projection
        // onto the axis line.
        float dist = Vector3.Dot(aim, movementAxis);

        Vector3 newPos = transform.position + movementAxis * dist;

        float scale = transform.localScale.x;
        // Cast length adds a margin of 0.15 half-heights, e.g. dist 2 and size.y 1 give 2.075,
        // using a box shrunk to 85%.
        float moveDist = Mathf.Abs(dist) + 0.15f * myColl.size.y / 2f;
        RaycastHit2D[] blockingRaycastHits = Physics2D.BoxCastAll(
            transform.position, 
            myColl.size * 0.85f * scale, 
            gameObject.transform.eulerAngles.z, 
            movementAxis * Mathf.Sign(dist), 
            moveDist, 
            blockingMask);

        bool hasBlockingCollider = false;
        for (int i = 0; !hasBlockingCollider && i < blockingRaycastHits.Length; i++)
        {
            RaycastHit2D raycastHit2D = blockingRaycastHits[i];
            if (raycastHit2D.collider == null || raycastHit2D.collider.isTrigger) continue;
            if (raycastHit2D.collider.gameObject == gameObject) continue;
            if (isMounted && raycastHit2D.collider.gameObject == PlayerMovement.me.gameObject) continue;

            Vector3 hitPoint = raycastHit2D.point;
            aim = new Vector3(hitPoint.x - transform.position.x, hitPoint.y - transform.position.y, 0f);
            dist = Vector3.Dot(aim, movementAxis);
            newPos = transform.position + movementAxis * dist;
            // Pulls back half the scaled height so the box edge, not its centre, stops at the hit
            // point.
            newPos -= movementAxis * Mathf.Sign(dist) * myColl.size.y / 2f * scale;
            hasBlockingCollider = true;
        }

        float speed = (newPos - transform.position).magnitude / Time.deltaTime;
        float maxMovementSpeed = isMounted ? mountedMaxSpeed : maxSpeed;
        // Example: maxSpeed 20 at deltaTime 0.02 allows at most 0.4 units per frame; mounted, 8
        // allows 0.16.
        if (speed > maxMovementSpeed)
        {
            newPos = transform.position + movementAxis * maxMovementSpeed * Time.deltaTime * Mathf.Sign(dist);
        }

        // Crush check: a cast 1.8 units ahead that finds both the player and any other collider
        // kills the player.
        if (isMounted)
        {
            bool containsPlayer = false;
            bool containsAlien = false;

            Vector2 mySize = myColl.size;
            mySize *= 0.8f;

            blockingRaycastHits = Physics2D.BoxCastAll(
                transform.position, 
                mySize, 
                gameObject.transform.eulerAngles.z, 
                movementAxis * Mathf.Sign(dist), 
                1.8f, 
                blockingMask);
            for (int j = 0; !containsAlien && j < blockingRaycastHits.Length; j++)
            {
                RaycastHit2D bRay = blockingRaycastHits[j];
                if (bRay.collider.gameObject == gameObject) continue;
                if (bRay.collider.gameObject == PlayerMovement.me.gameObject)
                {
                    containsPlayer = true;
                    continue;
                }
                containsAlien = true;
            }

            if (containsPlayer && containsAlien) PlayerCharacter.me.Kill(false);
        }

        transform.position = newPos;

        // The magnet effect points from the player's screen position toward the pointer.
        Vector2 playerScreenPos = Camera.main.WorldToScreenPoint(PlayerMovement.me.transform.position);
        Vector2 dirToShoot = new Vector2(x - playerScreenPos.x, y - playerScreenPos.y);
        Vector2 dirToShootNormalized = dirToShoot.normalized;
        PlayerEffects.me.UpdateMagnetEffect(dirToShootNormalized);
    }

    /// <summary>
    /// Only the player's solid collider mounts the box; parenting makes the player ride along.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.isTrigger) return;

        if (coll.gameObject != PlayerMovement.me.gameObject) return;
        isMounted = true;
        PlayerMovement.me.SetParent(gameObject.transform);
    }

    void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.isTrigger) return;

        if (coll.gameObject != PlayerMovement.me.gameObject) return;
        isMounted = false;
        PlayerMovement.me.SetParent(null);
    }

    void OnEnable()
    {
        UI_TouchShoot.OnStartPress += TryActivate;
        PlayerCharacter.OnPlayerDeath += Deactivate;
        TimeFreezer.OnFreezeTime += Deactivate;
        TimeFreezer.OnMenuFreezeTime += Deactivate;
        if (resetOnPlayerDeath) PlayerCharacter.OnPlayerDeath += Reset;

        foreach (Switch mySwitch in switches)
        {
            mySwitch.OnToggleActive += Rotate;
            mySwitch.OnToggleInactive += Rotate;
        }
    }
    /// <summary>
    /// Also drops OnStopPress, which ToggleDrag may have left subscribed.
    /// </summary>
    void OnDisable()
    {
        UI_TouchShoot.OnStartPress -= TryActivate;
        UI_TouchShoot.OnStopPress -= Deactivate;
        PlayerCharacter.OnPlayerDeath -= Deactivate;
        TimeFreezer.OnFreezeTime -= Deactivate;
        TimeFreezer.OnMenuFreezeTime -= Deactivate;
        if (resetOnPlayerDeath) PlayerCharacter.OnPlayerDeath -= Reset;

        foreach (Switch mySwitch in switches)
        {
            mySwitch.OnToggleActive -= Rotate;
            mySwitch.OnToggleInactive -= Rotate;
        }
    }

    /// <summary>
    /// Needs exactly two models, [0] normal and [1] potato; any other count does nothing.
    /// </summary>
    private void TogglePotato(bool _on, bool init = false)
    {
        if (_on == usePotato && !init) return;
        if (models.Count != 2) return;

        usePotato = _on;
        models[0].SetActive(!usePotato);
        models[1].SetActive(usePotato);
    }
}
