// Stand-in for Boo.Lang (the Boo runtime library that Unity ships): Builtins.array, which makes
// a typed array of the items of a collection.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
	public static class Builtins
	{
		public static Array array (Type elementType, IEnumerable enumerable)
		{
			var items = new List<object> ();
			foreach (var item in enumerable)
				items.Add (item);
			var result = Array.CreateInstance (elementType, items.Count);
			for (var i = 0; i < items.Count; i++)
				result.SetValue (items[i], i);
			return result;
		}
	}
}
