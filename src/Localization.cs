/// <summary>
/// Lists the supported languages; English, as value 0, is the default.
/// </summary>
public enum Localization {
	English, German, Russian, Chinese
}
