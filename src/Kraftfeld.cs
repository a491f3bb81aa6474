/*
 * A force field that acts on every rigidbody inside its trigger: each physics step it cancels the
 * body's gravity and pushes it toward maxSpeed along its up axis, toward its centre, or around it,
 * depending on kraftfeldType. Bodies are tracked in two parallel lists by index, and stale entries
 * are removed after each pass. Linked switches toggle the field, and level initialization sets it
 * to startActive. The player receives the force through ApplyPushback instead of AddForce.
 */
using System.Collections.Generic;
using UnityEngine;

public class Kraftfeld : MonoBehaviour
{
    public float strength = 5f;
    public float maxSpeed = 10f;
    public KraftfeldType kraftfeldType;

    private bool isActive;
    public bool startActive = true;

    public GameObject activeModel;
    public GameObject inactiveModel;

    /// <summary>
    /// Parallel to rigidbodies: the same index always refers to the same object, and Remove drops
    /// both.
    /// </summary>
    private List<GameObject> caughtGOs;
    private List<Rigidbody2D> rigidbodies;
    public Collider2D myColl;

    public List<Switch> mySwitches;

    /// <summary>
    /// Stale indices found during MakeForce, removed afterwards so the lists do not change
    /// mid-loop.
    /// </summary>
    private List<int> toRemove;

    private void Awake()
    {
        toRemove = new List<int>();

        caughtGOs = new List<GameObject>();
        rigidbodies = new List<Rigidbody2D>();

        if (myColl == null) myColl = GetComponent<Collider2D>();
    }

    private void Initialize()
    {
        ToggleActive(startActive, true);
    }

    private void ToggleActive(bool _on, bool force = false)
    {
        if (_on == isActive && !force) return;

        isActive = _on;

        // Disabling the collider stops new bodies from being caught while the field is off.
        myColl.enabled = isActive;

        if (activeModel != null) activeModel.SetActive(_on);
        if (inactiveModel != null) inactiveModel.SetActive(!_on);
    }

    public void SwitchActive()
    {
        ToggleActive(!isActive);
    }

    private void FixedUpdate()
    {
        if (!isActive) return;

        MakeForce();

        if (toRemove.Count > 0)
        {
            // Removing from the highest index down keeps lower indices valid, e.g. 3 before 1.
            for (int i = toRemove.Count - 1; i >= 0; i--)
            {
                Remove(toRemove[i]);
            }

            toRemove.Clear();
        }
    }

    private void MakeForce()
    {
        for (int i = 0; i < rigidbodies.Count; i++)
        {
            Rigidbody2D rb = rigidbodies[i];
            if(rb == null || !rb.gameObject.activeSelf)
            {
                toRemove.Add(i);
                continue;
            }

            // Gravity is cancelled per body's gravityScale; the push is added on top as an
            // acceleration.
            Vector2 force = -Physics2D.gravity * rb.gravityScale;
            Vector2 dir = Vector3.zero;

            if (kraftfeldType == KraftfeldType.Linear) dir = transform.up;
            else if(kraftfeldType == KraftfeldType.Radial)
            {
                dir = (transform.position - rb.transform.position).normalized;
            }
            else if (kraftfeldType == KraftfeldType.Circular)
            {
                dir = (transform.position - rb.transform.position).normalized;
                // (x,y) becomes (-y,x), a quarter turn that pushes perpendicular to the radius.
                dir = new Vector2(-dir.y, dir.x);
            }

            float myVelocity = Vector3.Dot(rb.velocity, dir);

            float targetVelocity = maxSpeed - myVelocity;
            // The needed change is limited to strength in size and keeps its sign: maxSpeed 10,
            // speed 9.9, step 0.02 gives 5; speed 12 gives -100, limited to -5, so the body
            // brakes.
            targetVelocity = Mathf.Sign(targetVelocity) * Mathf.Min(Mathf.Abs(targetVelocity) / Time.fixedDeltaTime, strength);
            force += targetVelocity * dir;

            if(rb.gameObject == PlayerMovement.me.gameObject)
            {
                PlayerMovement.me.ApplyPushback(force);
            } else {
                // Multiplying by mass makes the push the same acceleration for light and heavy
                // bodies.
                rb.AddForce(force * rb.mass);
            }
        }
    }

    private void Remove(int index)
    {
        if (index < 0 || index >= caughtGOs.Count) return;

        caughtGOs.RemoveAt(index);
        rigidbodies.RemoveAt(index);
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // Duplicates and objects without their own Rigidbody2D are ignored.
        if (caughtGOs.Contains(coll.gameObject)) return;
        Rigidbody2D rb = coll.gameObject.GetComponent<Rigidbody2D>();

        if (rb == null) return;

        rigidbodies.Add(rb);
        caughtGOs.Add(coll.gameObject);
    }

    void OnTriggerExit2D(Collider2D coll)
    {
        if (!caughtGOs.Contains(coll.gameObject)) return;

        // Remove ignores an index outside the list.
        int index = caughtGOs.IndexOf(coll.gameObject);
        Remove(index);
    }

    private void OnEnable()
    {
        foreach(Switch _switch in mySwitches)
        {
            _switch.OnToggleActive += SwitchActive;
            _switch.OnToggleInactive += SwitchActive;
        }
        LevelController.OnInitializeLevel += Initialize;
    }
    private void OnDisable()
    {
        foreach (Switch _switch in mySwitches)
        {
            _switch.OnToggleActive -= SwitchActive;
            _switch.OnToggleInactive -= SwitchActive;
        }
        LevelController.OnInitializeLevel -= Initialize;
    }
}
