/// <summary>
/// Lists why time is frozen (none, an open menu, or the time-freezer), with None as 0.
/// </summary>
public enum FreezeReason {
	None = 0,
	Menu = 1,
	TimeFreezer = 2
}
