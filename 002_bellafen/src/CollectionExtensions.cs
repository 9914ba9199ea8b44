using System;
using System.Collections.Generic;

public static class CollectionExtensions {
	/// <summary>A shallow copy of the array; null stays null.</summary>
	public static T[] CloneCopy<T>(this T[] array) {
		return array == null ? null : (T[])array.Clone();
	}

	public static void ForEach<T>(this IEnumerable<T> items, Action<T> action) {
		foreach (var item in items)
			action(item);
	}
}
