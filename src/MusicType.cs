/// <summary>
/// Selects the music mode: silence, level music or boss music; NoMusic is 0.
/// </summary>
public enum MusicType {
	NoMusic = 0,
	Level = 1,
	Boss = 2
}
