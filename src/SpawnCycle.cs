/// <summary>
/// Formation's explicit 2 is the same value it would get anyway, after AllAtOnce at 0 and Single at
/// 1.
/// </summary>
public enum SpawnCycle {
	AllAtOnce,
	Single,
	Formation = 2,
}
