using System;

public static class EnumExtensions {
	/// <summary>Whether every bit of flag is set in value.</summary>
	public static bool IsSet(this Enum value, Enum flag) {
		long bits = Convert.ToInt64(flag);
		return (Convert.ToInt64(value) & bits) == bits;
	}

	/// <summary>Whether value is one of the enum's named values.</summary>
	public static bool IsDefined(this Enum value) {
		return Enum.IsDefined(value.GetType(), value);
	}
}
