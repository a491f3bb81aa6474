/// <summary>
/// Numbers the resource kinds in declared order, from None at 0 through X1_Shrink at 8.
/// </summary>
public enum ResourceType {
	None,
	JetFuel,
	TimeFreeze,
	HP,
	Lives,
	LoadingProgress,
	X1_HP,
	X1_TimeFreeze,
	X1_Shrink,
}
