/// <summary>
/// Gives each pickup kind a fixed number, and each X1 variant is 10000 plus its base kind, e.g.
/// X1_HPUp = 10000 + 10 = 10010, while X1_Shrinker and X1_Tackle_Enemies are set directly.
/// </summary>
public enum CollectableType {
	None = 0,
	LaserPistol = 1,
	TimeFreezer = 2,
	TimeFreezer_EnergyUp = 3,
	TimeFreezer_RegenerationUp = 4,
	Battery = 5,
	ShotUpgrade = 6,
	HPUp = 10,
	BonusLife = 100,
	SecurityCard = 1000,
	
	// X1 powerups
	X1_TimeFreezer = 10000 + TimeFreezer,
	X1_TimeFreezer_EnergyUp = 10000 + TimeFreezer_EnergyUp,
	X1_TimeFreezer_RadiusUp = 10000 + TimeFreezer_RegenerationUp,
	X1_Shrinker = 10005,

	X1_HPUp = 10000 + HPUp,
	X1_Tackle_Enemies = 10020,
	
	X1_BonusLife = 10000 + BonusLife,
	X1_SecurityCard = 10000 + SecurityCard,
}
