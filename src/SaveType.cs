/// <summary>
/// Members without a value count up from the one before, so BonusLife_2 is 101 and X1_Shrinker is
/// 10001.
/// </summary>
public enum SaveType {
	None,
	LaserPistol,
	TimeFreezer,
	TimeFreezer_EnergyUp,
	TimeFreezer_RegenerationUp,
	Battery,
	ShotUpgrade,
	HPUp = 10,
	BonusLife_1 = 100,
	BonusLife_2,
	BonusLife_3,
	SecurityCard = 1000,
	X1_Shrinker = 1000 + 9001,
	X1_TimeFreezer_RadiusUp = 1000 + 9002,
}
