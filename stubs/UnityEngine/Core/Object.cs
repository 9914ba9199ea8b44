// Stand-in for the Unity engine: Object, the base of every scene object and asset, with
// Unity's "destroyed equals null" comparison, Instantiate, Destroy and the Find queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		// every object made, weakly, for Resources.FindObjectsOfTypeAll
		internal static readonly List<WeakReference<Object>> alive = new List<WeakReference<Object>> ();
		int instanceId = ++nextId;
		string objectName = "";
		internal bool destroyed;
		internal bool pendingDestroy;

		public Object () { alive.Add (new WeakReference<Object> (this)); }

		public HideFlags hideFlags { get; set; }

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID () { return instanceId; }

		public override string ToString () { return name + " (" + GetType ().FullName + ")"; }

		/// <summary>
		/// Equals(null) is false here even for a destroyed object, since null is not an Object.
		/// Unity's Equals uses the same rule as ==, so there a destroyed object equals null.
		/// </summary>
		public override bool Equals (object other) { return other is Object && this == (Object)other; }

		public override int GetHashCode () { return instanceId; }

		static bool IsNull (Object o) { return (object)o == null || o.destroyed; }

		public static bool operator == (Object x, Object y)
		{
			bool xn = IsNull (x), yn = IsNull (y);
			if (xn || yn)
				return xn && yn;
			return ReferenceEquals (x, y);
		}

		public static bool operator != (Object x, Object y) { return !(x == y); }

		public static implicit operator bool (Object o) { return !IsNull (o); }

		public static Object Instantiate (Object original) { return Cloner.Clone (original, null, null); }

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone (original, position, rotation);
		}

		public static T Instantiate<T> (T original) where T : Object { return (T)Cloner.Clone (original, null, null); }

		public static void Destroy (Object obj) { Destroy (obj, 0f); }

		public static void Destroy (Object obj, float t)
		{
			if (IsNull (obj))
				return;
			Host.ScheduleDestroy (obj, t);
		}

		public static void DestroyImmediate (Object obj)
		{
			if (!IsNull (obj))
				Host.DestroyNow (obj);
		}

		public static void DontDestroyOnLoad (Object target)
		{
			var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null)
				go.transform.root.gameObject.keptOnLoad = true;
		}

		public static Object FindObjectOfType (Type type) { return FindObjectsOfType (type).FirstOrDefault (); }

		public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType (typeof(T)); }

		public static Object[] FindObjectsOfType (Type type)
		{
			var found = new List<Object> ();
			foreach (var go in Host.SceneObjects ()) {
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType (go))
					found.Add (go);
				foreach (var c in go.components)
					if (type.IsInstanceOfType (c) && !c.destroyed)
						found.Add (c);
			}
			var array = Array.CreateInstance (type, found.Count);
			Array.Copy (found.ToArray (), array, found.Count);
			return (Object[])array;
		}

		public static T[] FindObjectsOfType<T> () where T : Object { return FindObjectsOfType (typeof(T)).Cast<T> ().ToArray (); }
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum Space
	{
		World,
		Self
	}
}
