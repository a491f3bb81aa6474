/// <summary>
/// Declares a single zero-valued member, None, which is also the enum's default.
/// </summary>
public enum DefaultInputBlock {
	None = 0,
}
