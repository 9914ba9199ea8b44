/// <summary>
/// Three quality levels ordered from Simple (0) to Fantastic (2).
/// </summary>
public enum QualityLevel {
	Simple = 0,
	Beautiful = 1,
	Fantastic = 2,
}
