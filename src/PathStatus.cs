/*
 * Ok is value 0, so a default PathStatus reads as Ok.
 */
using UnityEngine;

// used to store the status of the line in waypoint system
public enum PathStatus
{
    Ok,
    OutOfRadius,
    NotReachable
}
