/// <summary>
/// Numbers the platform choices: None is 0, All 1, Standalone 2 and Mobile 3.
/// </summary>
public enum SystemToShow {
	None,
	All,
	Standalone,
	Mobile,
}
