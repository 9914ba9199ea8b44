/// <summary>
/// What TargetHelper measures a candidate target's distance from: the wight itself, the player,
/// or the other current target (the look-at target for walk-to, and the reverse).
/// </summary>
public enum TargetDistance {
	Self = 0,
	Player,
	Nearest
}
