using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Switch that is pressed down by objects lying on it.
/// It can optionally catch a companion cube and stay active for good.
/// </summary>
public class Switch_Pressure : Switch
{
    public bool catchCompanionCube = true;
    private bool hasCaughtCompanionCube;
    public GameObject activeGO;
    public GameObject inactiveGO;
    public GameObject tempactiveGO;
    public GameObject tempInActiveGO;
    private List<GameObject> pressingObjects;

    public override void MyAwake()
    {
        pressingObjects = new List<GameObject>();

        // A timed switch would release the cube again
        if (catchCompanionCube && hasActiveDuration)
        {
            Debug.LogWarning("Switch has active duration and catchCompanionCube = true!\nThis does not make sense!", this);
            catchCompanionCube = false;
        }

        // Swap in the temporary models if they are set
        if (tempactiveGO != null)
        {
            if (activeDuration >= 0f)
            {
                activeGO.SetActive(false);
                activeGO = tempactiveGO;
            }
            else
            {
                tempactiveGO.SetActive(false);
            }
        }

        if (tempInActiveGO != null)
        {
            if (activeDuration >= 0f)
            {
                inactiveGO.SetActive(false);
                inactiveGO = tempInActiveGO;
            }
            else
            {
                tempInActiveGO.SetActive(false);
            }
        }
    }

    public void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.isTrigger || pressingObjects.Contains(coll.gameObject) || hasCaughtCompanionCube)
        {
            return;
        }

        // Timed switches don't need to remember what pressed them
        if (!hasActiveDuration)
        {
            pressingObjects.Add(coll.gameObject);
        }

        ToggleActive(hasActiveDuration || pressingObjects.Count > 0);
    }

    public void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.isTrigger || hasActiveDuration || !pressingObjects.Contains(coll.gameObject) || hasCaughtCompanionCube)
        {
            return;
        }

        pressingObjects.Remove(coll.gameObject);

        // Negative durations keep the switch pressed
        if (activeDuration < 0f)
        {
            return;
        }

        ToggleActive(pressingObjects.Count > 0);
    }

    public override void MyToggleActive(bool _on, bool initialize = false)
    {
        // A caught cube keeps the switch pressed
        _on |= hasCaughtCompanionCube;

        activeGO.SetActive(_on);
        inactiveGO.SetActive(!_on);

        if (_on && catchCompanionCube)
        {
            CatchCube();
        }
    }

    private void CatchCube()
    {
        if (hasCaughtCompanionCube)
        {
            return;
        }

        foreach (GameObject item in pressingObjects)
        {
            Box_Companion cube = item.GetComponent<Box_Companion>();
            if (cube != null)
            {
                cube.GetCaught(gameObject);
                hasCaughtCompanionCube = true;
            }
        }
    }
}
