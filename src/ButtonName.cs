/// <summary>
/// Lists the input axis and button identifiers; the movement axes come first, then the action
/// buttons.
/// </summary>
public enum ButtonName {
	Horizontal,
	Vertical,
	Shrink,
	Escape,
	Fire,
	Fire_X,
	Fire_Y,
	Jump,
	TimeFreeze,
	ToggleMap,
	Zoom
}
