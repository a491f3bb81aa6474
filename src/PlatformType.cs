/*
 * Loop is value 0, so an unassigned PlatformType field defaults to looping.
 */
using UnityEngine;

// used to see how the platform should behave
public enum PlatformType
{	
	Loop,
    Once,
    Drop
}
