/*
 * A barrier that swaps between a blocking and an open object whenever any linked switch toggles,
 * in either direction. Level initialization applies isLetThrough with force, so the objects shown
 * match it even when the internal state already agrees.
 */
using System.Collections.Generic;
using UnityEngine;

public class Box_Switch : MonoBehaviour
{
    public List<Switch> mySwitches;

    public bool isLetThrough = true;
    /// <summary>
    /// Current state; isLetThrough is only the starting value that Initialize reads.
    /// </summary>
    private bool _isLetThrough = true;

    public GameObject blockingGO;
    public GameObject openGO;

    private void Initialize()
    {
        ToggleLetThrough(isLetThrough, true);
    }

    public void ToggleLetThrough(bool _letThrough, bool force = false)
    {
        if (_letThrough == _isLetThrough && !force) return;
        _isLetThrough = _letThrough;

        blockingGO.SetActive(!_letThrough);
        openGO.SetActive(_letThrough);
    }

    public void Switch()
    {
        ToggleLetThrough(!_isLetThrough);
    }

    private void OnEnable()
    {
        foreach (Switch mySwitch in mySwitches)
        {
            // Empty slots in the list are skipped.
            if (mySwitch == null) continue;
            mySwitch.OnToggleActive += Switch;
            mySwitch.OnToggleInactive += Switch;
        }
        LevelController.OnInitializeLevel += Initialize;
    }
    private void OnDisable()
    {
        foreach (Switch mySwitch in mySwitches)
        {
            if (mySwitch == null) continue;
            mySwitch.OnToggleActive -= Switch;
            mySwitch.OnToggleInactive -= Switch;
        }
        LevelController.OnInitializeLevel -= Initialize;
    }
}
