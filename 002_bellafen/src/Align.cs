using System;

/// <summary>
/// Alignment on both axes; Center sets both sides of each axis, so it is neither side alone.
/// </summary>
[Flags]
public enum Align {
	Left = 1,
	Right = 2,
	Top = 4,
	Bottom = 8,
	Center = Left | Right | Top | Bottom,
	Horizontal = Left | Right,
	Vertical = Top | Bottom
}
