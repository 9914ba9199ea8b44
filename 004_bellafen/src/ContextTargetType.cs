/// <summary>
/// Any is 14, the sum of Argument, WalkTo and LookAt (2+4+8), so the values combine as bits.
/// </summary>
public enum ContextTargetType {
	None = 0,
	Argument = 2,
	WalkTo = 4,
	LookAt = 8,
	Any = 14,
}
