using System;

/// <summary>
/// Axes of a vector, combinable as flags. The lower and upper case names are the same axes,
/// both spellings being in use.
/// </summary>
[Flags]
public enum VectorAxis {
	none = 0,
	x = 1 << 0,
	y = 1 << 1,
	z = 1 << 2,
	X = x,
	Y = y,
	Z = z,
	XY = x | y
}
