using UnityEngine;

/// <summary>
/// Some helper extensions for the `Align` enum.
/// </summary>
public static class AlignExtensions {
	
	
	/// <summary>
	/// Keep only the horizontal alignment settings. Useful for combined, invidiual alignment comparisions like this:
	/// `if (Align.Center.Horizontal() == Align.Left) {}`
	/// </summary>
	/// <returns>The horizontal.</returns>
	/// <param name="align">Align.</param>
	public static Align Horizontal (this Align align) {
		// Masks off the vertical bits, so combined values compare on their horizontal part alone.
		return align & Align.Horizontal;
	}
	
		/// <summary>
	/// Keep only the vertical alignment settings. Useful for combined, invidiual alignment comparisions like this:
	/// `if (Align.Center.Vertical() == Align.Top) {}`
	/// </summary>
	/// <returns>The vertical.</returns>
	/// <param name="align">Align.</param>
	public static Align Vertical (this Align align) {
		// Masks off the horizontal bits.
		return align & Align.Vertical;
	}	
}
