/*
 * Models one bounded player gauge: a value clamped between minimum and maximum that drains per
 * second, refills per second after a cooldown since its last decrease, and can be set to refill
 * only once the player has been grounded. After construction, the value changes through SetValue,
 * RestoreMaxValue or SetValues, and these mark the gauge dirty so UpdateUI pushes it.
 * PlayerResources.UpdateAllUIs calls MyUpdate, then Regenerate, then UpdateUI, so the grounded
 * flag is current before regeneration checks it.
 */
using UnityEngine;

public class PlayerResource
{
    /* ----------
     * VARIABLES
     * ---------- */

    public ResourceType resourceType { get; private set; }

    public float current { get; private set; }
    public float maximum { get; private set; }
    public float minimum { get; private set; }

    private float _current;
    public float drain { get; private set; }
    public float regeneration { get; private set; }
    public float regenerationCD { get; private set; }

    public float lastDrainTime { get; private set; }

    /// <summary>
    /// Dirty flag; it starts true so the first UpdateUI call pushes the initial value.
    /// </summary>
    private bool requireUIUpdate = true;

    // unused unless set true
    public bool requiresGrounded    = false;
    public bool useUnscaledTime     = false;

    /// <summary>
    /// MyUpdate sets this once the player is grounded and every decrease clears it, so one grounded
    /// frame after a drain is enough to allow regeneration.
    /// </summary>
    private bool groundedSinceLastDrain = true;

    /* --------
     * METHODS
     * -------- */

    public PlayerResource(ResourceType _resourceType, float _maximum = 100f, float _drain = 20f, float _regeneration = 10f, float _regenerationCD = 1f, float startFillAmount = 1f)
    {
        resourceType    = _resourceType;
        maximum         = _maximum;
        minimum         = 0f;
        drain           = _drain;
        regeneration    = _regeneration; // per second
        regenerationCD  = _regenerationCD; // cooldown between regeneration starting
        lastDrainTime   = Time.time;

        requireUIUpdate = true;
        // startFillAmount is a fraction of maximum: 99 * (3 / 99) gives about 3.
        current         = maximum * startFillAmount;
    }
    
    public PlayerResource(PlayerResource res)
    {
        resourceType    = res.resourceType;
        current         = res.current;
        maximum         = res.maximum;
        minimum         = res.minimum;
        drain           = res.drain;
        regeneration    = res.regeneration;
        regenerationCD  = res.regenerationCD;
        lastDrainTime   = res.lastDrainTime;
        requireUIUpdate = res.requireUIUpdate;

        // unused unless set true
        requiresGrounded        = res.requiresGrounded;
        groundedSinceLastDrain  = res.groundedSinceLastDrain;
        useUnscaledTime         = res.useUnscaledTime;
    }

    public void SetMinimum(float _min)
    {
        minimum = _min;
    }

    public void ForceUpdate()
    {
        requireUIUpdate = true;
    }

    public void MyUpdate()
    {
        groundedSinceLastDrain |= PlayerMovement.me != null && PlayerMovement.me.isGrounded;
    }

    public void Drain()
    {
        float dt = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

        // Scaling by frame time makes the rate per second: drain 20 removes 20 each second at any
        // frame rate.
        ChangeValue(-dt * drain);
    }

    public void ChangeValue(float f, bool relative = false)
    {
        if (relative)
        {
            // Relative amounts are fractions of maximum: with maximum 100, 0.25 adds 25 before
            // SetValue clamps the sum.
            f *= maximum;
        }

        SetValue(current + f);
    }

    public void SetValue(float f, bool relative = false)
    {
        if (relative)
        {
            f *= maximum;
        }

        // This compares the unclamped target, so a request past a bound still clamps and marks the
        // UI dirty.
        if (f == current)
        {
            return;
        }

        float oldValue  = current;
        current         = Mathf.Clamp(f, minimum, maximum);

        requireUIUpdate = true;

        // Only decreases restart the regeneration cooldown and require grounding again; increases
        // leave both alone.
        if (current < oldValue)
        {
            lastDrainTime = useUnscaledTime ? Time.unscaledTime : Time.time;
            groundedSinceLastDrain = false;
        }
    }

    public void RestoreMaxValue()
    {
        current         = maximum;
        requireUIUpdate = true;
    }

    public void Regenerate()
    {
        // Waits regenerationCD seconds after the last decrease: if the gauge was drained at time 5
        // with cooldown 1, refilling resumes at 6.
        if (regeneration == 0f || (useUnscaledTime ? Time.unscaledTime : Time.time) < lastDrainTime + regenerationCD)
        {
            return;
        }

        // only regenerate if grounded
        if (requiresGrounded && !groundedSinceLastDrain)
        {
            return;
        }

        float dt = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

        ChangeValue(dt * regeneration);
    }

    public bool HasResource(float _minThreshold = 0f, bool allowEqual = false)
    {
        // Strict by default: with current 0 and threshold 0 this returns false unless allowEqual
        // is set.
        return allowEqual ? current >= _minThreshold : current > _minThreshold;
    }

    public void UpdateUI()
    {
        if (!requireUIUpdate)
        {
            return;
        }

        bool success    = UI_Resource.UpdateUI(resourceType, current, maximum);
        // The flag stays set when the UI call reports failure, so the push is retried on the next
        // call.
        requireUIUpdate = !success;
    }

    public void SetValues(float _current, float _maximum, float _drain, float _regeneration, float _regenerationCD)
    {
        // Assigns directly, without clamping or touching lastDrainTime, and marks the UI dirty.
        current         = _current;
        maximum         = _maximum;
        drain           = _drain;
        regeneration    = _regeneration;
        regenerationCD  = _regenerationCD;
        requireUIUpdate = true;
    }
}
