/*
 * Turns the object's local z rotation by degree whenever any listed switch toggles either on or
 * off. One press and release therefore turns it twice.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turning gear which can be activated with switches
/// </summary>
public class SwitchedRotator : MonoBehaviour 
{
    public float degree;
    public List<Switch> switches;

    void Rotate()
    {
        Vector3 angle = transform.localEulerAngles;
        angle.z += degree;
        transform.localEulerAngles = angle;
    }

    void OnEnable()
    {
        foreach (Switch S in switches)
        {
            S.OnToggleActive += new Switch.ToggleActiveAction(Rotate);
            S.OnToggleInactive += new Switch.ToggleActiveAction(Rotate);
        }
    }

    void OnDisable()
    {
        foreach (Switch S in switches)
        {
            S.OnToggleActive -= Rotate;
            S.OnToggleInactive -= Rotate;
        }
    }
}
