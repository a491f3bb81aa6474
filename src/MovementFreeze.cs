/// <summary>
/// Numbers the reasons movement is locked, from death and cutscenes to resizing; None is 0.
/// </summary>
public enum MovementFreeze {
	None = 0,
	Building = 1,
	LineMovement = 2,
	Dead = 3,
	LevelIntroduction = 4,
	LevelEnd = 5,
	Menu = 6,
	Cutscene = 7,
	Map = 8,
	ChangeSize = 9,
}
