// A small working replacement for the outside tween library Bellafen.Tweener, written from its
// callers: plugins that change how a member is tweened (TweenSlerp for rotations, TweenStruct for
// one field of a struct such as a Vector3's x).
using System;
using System.Reflection;
using UnityEngine;

namespace Bellafen.Tweener.Plugins
{
	public interface ITweenPlugin
	{
		bool CanTween (Type memberType);
		/// <summary>The start value taken from the member's current value.</summary>
		object Read (object current);
		/// <summary>The member's new value at eased progress t.</summary>
		object Evaluate (object current, object from, object to, float t);
	}

	/// <summary>Rotations by spherical interpolation.</summary>
	public class TweenSlerp : ITweenPlugin
	{
		public static TweenSlerp Use () { return new TweenSlerp (); }

		/// <summary>For Automate: taken by every Quaternion member and left out for the others.</summary>
		public static TweenSlerp Automatic () { return new TweenSlerp (); }

		public bool CanTween (Type memberType) { return memberType == typeof(Quaternion); }

		public object Read (object current) { return current; }

		public object Evaluate (object current, object from, object to, float t)
		{
			return Quaternion.Slerp ((Quaternion)from, (Quaternion)to, t);
		}
	}

	/// <summary>One float field of a struct member, the rest of the struct left as it is.</summary>
	public class TweenStruct : ITweenPlugin
	{
		readonly string field;

		TweenStruct (string field) { this.field = field; }

		public static TweenStruct Use (string field) { return new TweenStruct (field); }

		FieldInfo Field (Type type) { return type.GetField (field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); }

		public bool CanTween (Type memberType) { return memberType.IsValueType && Field (memberType) != null; }

		public object Read (object current) { return Field (current.GetType ()).GetValue (current); }

		public object Evaluate (object current, object from, object to, float t)
		{
			var a = System.Convert.ToSingle (from);
			var b = System.Convert.ToSingle (to);
			// current is a boxed copy, so setting its field changes the copy that is set back
			Field (current.GetType ()).SetValue (current, a + (b - a) * t);
			return current;
		}
	}
}
