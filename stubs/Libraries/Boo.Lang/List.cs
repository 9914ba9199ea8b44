// Stand-in for Boo.Lang (the Boo runtime library that Unity ships): List, Boo's untyped list.
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
	public class List : IEnumerable
	{
		readonly List<object> items;

		public List () { items = new List<object> (); }

		public List (object[] items, bool takeOwnership) { this.items = new List<object> (items); }

		public int Count { get { return items.Count; } }

		public object this[int index] {
			get { return items[index]; }
			set { items[index] = value; }
		}

		public List Add (object item)
		{
			items.Add (item);
			return this;
		}

		public IEnumerator GetEnumerator () { return items.GetEnumerator (); }
	}
}
