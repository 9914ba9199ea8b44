/// <summary>A requirement on a yes/no property: it must hold, must not hold, or is ignored.</summary>
public enum Condition {
	Positive,
	Negative,
	DontCare
}

public static class ConditionExtensions {
	public static bool Allows(this Condition condition, bool value) {
		switch (condition) {
			case Condition.Positive: return value;
			case Condition.Negative: return !value;
			default: return true;
		}
	}
}
