/// <summary>
/// The base colors run from 0 to 5, and X1_Blue jumps to 12, so X1_Tackle is 15.
/// </summary>
public enum UnlockBlockType {
	None,
	Yellow,
	Blue,
	Red,
	Green,
	Magnetic,
	X1_Blue = 12,
	X1_Red,
	X1_Green,
	X1_Tackle,
}
