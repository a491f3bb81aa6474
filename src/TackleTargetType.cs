/// <summary>
/// Default is 0, the value an unset field of this type holds, and Enemy is 1.
/// </summary>
public enum TackleTargetType {
	Default,
	Enemy,
}
