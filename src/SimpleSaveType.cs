/// <summary>
/// Numbers the simple save flags in order, from None at 0 to HasFinishedBaseGame at 6.
/// </summary>
public enum SimpleSaveType {
	None,
	HasSetUI,
	AntiTimeFreezeField,
	EnemyFormation,
	EndGameMessage,
	ForceField,
	HasFinishedBaseGame,
}
