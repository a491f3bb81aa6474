/// <summary>
/// Numbers the positioned controls: None is 0, Joystick 1, JumpButton 2 and TimeFreezeButton 3.
/// </summary>
public enum UIPositionSave {
	None,
	Joystick,
	JumpButton,
	TimeFreezeButton,
}
