/// <summary>
/// A single mode, full, is all this enum declares.
/// </summary>
public enum AppFeatureMode {
	full
}
