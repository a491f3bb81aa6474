/*
 * Names the force-field shapes; Linear is 0, the default for an unset field.
 */
using UnityEngine;

public enum KraftfeldType {
	Linear, Circular, Radial
}
