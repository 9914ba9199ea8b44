using System;
using System.Collections.Generic;
using System.Linq;

public static class DelegateExtensions {
	/// <summary>
	/// Calls each handler of a multicast delegate and returns their results in order.
	/// </summary>
	public static IEnumerable<T> InvokeAndCollect<T> (this Func<T> func) {
		return func.GetInvocationList().Cast<Func<T>>().Select(f => f()).ToList();
	}
}
