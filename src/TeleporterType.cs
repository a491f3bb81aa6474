/// <summary>
/// Numbers the teleporter roles in order: Entrance is 0 and the default, Exit 1, Level 2.
/// </summary>
public enum TeleporterType {
	Entrance,
	Exit,
	Level,
}
