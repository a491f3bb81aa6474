using UnityEngine;

public class Switch : MonoBehaviour {

    /// <summary>
    /// Occurs when the switch is toggled active
    /// </summary>
    public event ToggleActiveAction OnToggleActive;
    public delegate void ToggleActiveAction();

    /// <summary>
    /// Occurs when the switch is toggled inactive
    /// </summary>
    public event ToggleActiveAction OnToggleInactive;
    public delegate void ToggleInactiveAction();

    public bool startActive = false;
    protected bool isActive { get; private set; }
    public float activeDuration = 0f;
    public bool hasActiveDuration { get; private set; }
    private bool waitToDeactivate;
    private float deactivationTime;

    public virtual void MyAwake()
    {}

    void Awake()
    {
        hasActiveDuration = activeDuration > 0;
        MyAwake();
    }

    void Initialize()
    {
        ToggleActive(startActive, true, true);
    }

    void FixedUpdate()
    {
        if (waitToDeactivate && Time.time > deactivationTime)
        {
            ToggleActive(false);
        }
    }

    /// <summary>
    /// Toggles the switch on or off
    /// </summary>
    /// <param name="_on">If set to <c>true</c> _on.</param>
    /// <param name="force">If set to <c>true</c> the switch will be toggled even if it already is in the given state</param>
    protected void ToggleActive(bool _on, bool force = false, bool initialize = false)
    {
        if (_on == isActive && !force)
        {
            return;
        }

        isActive = _on;

        waitToDeactivate = _on && hasActiveDuration;
        if (waitToDeactivate)
        {
            deactivationTime = Time.time + activeDuration;
        }

        if (!initialize)
        {
            // Call user events passed by subscribers first
            if (isActive)
            {
                if (OnToggleActive != null)
                    OnToggleActive();
            }
            else
            {
                if (OnToggleInactive != null)
                    OnToggleInactive();
            }
        }

        // Now call events specific to the current inheriting switch type
        MyToggleActive(_on, initialize);
    }

    public virtual void MyToggleActive(bool _on, bool initialize = false)
    {

    }


    public virtual void MyOnEnable()
    {

    }
    void OnEnable()
    {
        LevelController.OnInitializeLevel += new LevelController.InitializeLevelAction(Initialize);
        MyOnEnable();
    }

    public virtual void MyOnDisable()
    {

    }
    void OnDisable()
    {
        LevelController.OnInitializeLevel -= Initialize;
        MyOnDisable();
    }
}
