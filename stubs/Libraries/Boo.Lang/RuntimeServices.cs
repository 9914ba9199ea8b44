// Stand-in for Boo.Lang.Runtime (the Boo runtime library that Unity ships): RuntimeServices, the
// operators that compiled UnityScript calls on untyped values.
namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// The same object is equal; against a bool, a value counts by its truth (an object that
		// exists is true), as UnityScript's `collider.attachedRigidbody == false` means; else Equals.
		public static bool EqualityOperator (object lhs, object rhs)
		{
			if (lhs == rhs)
				return true;
			if (rhs is bool)
				return Truth (lhs) == (bool)rhs;
			if (lhs is bool)
				return Truth (rhs) == (bool)lhs;
			if (lhs == null)
				return rhs.Equals (lhs);
			return lhs.Equals (rhs);
		}

		static bool Truth (object value)
		{
			if (value is bool)
				return (bool)value;
			if (value is UnityEngine.Object)
				return (UnityEngine.Object)value;
			return value != null;
		}

		public static string op_Addition (string lhs, object rhs) { return lhs + rhs; }
	}
}
