/// <summary>
/// Groups scenes into numeric bands, with stages in blocks of ten within each hundred. Members
/// without a value count up from the last explicit one, so Stage_1_MiniBoss is 102, X1_Outro is
/// 20003 and X1_Stage_1_2 is 20101.
/// </summary>
public enum SceneType {
	None,
	MainMenu = 1,
	Intro,
	Outro,
	TutorialLevel,
	Prison = 10,
	Stage_1_1 = 100,
	Stage_1_2,
	Stage_1_MiniBoss,
	Stage_1_3 = 110,
	Stage_1_4,
	Stage_1_5,
	Stage_1_Boss,
	Stage_2_1 = 200,
	Stage_2_2,
	Stage_2_3,
	Stage_2_MiniBoss,
	Stage_2_4 = 210,
	Stage_2_5,
	Stage_2_Boss,
	Temple_GreenBlock = 1000,
	Temple_BlueBlock,
	Temple_RedBlock,
	Temple_MagneticBlock,
	CatPrison = 10000,
	X1_Intro = 20002,
	X1_Outro,
	X1_Prison = 20010,
	X1_Stage_1_1 = 20100,
	X1_Stage_1_2,
}
