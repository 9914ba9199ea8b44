// Stand-in for the Unity engine: what Instantiate does. It copies a GameObject, its children
// and components as Unity's serializer would: the serialized fields (public or [SerializeField])
// of scripts, every field of the engine's own components, and references to objects inside
// the copied hierarchy pointed at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly object Skip = new object ();

		internal static Object Clone (Object original, Vector3? position, Quaternion? rotation)
		{
			var go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (go == null) {
				var copy = (Object)Activator.CreateInstance (original.GetType ());
				// The last argument being true copies every field, even private unserialized ones
				// of a script's own class. Unity's copy would leave those at their initial values.
				CopyFields (original, copy, original.GetType (), new Dictionary<Object, Object> (), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object> ();
			GameObject clone = null;
			Host.Build (() => {
				clone = CopyHierarchy (go, map);
				foreach (var pair in map)
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields (pair.Key, pair.Value, pair.Key.GetType (), map, pair.Key.GetType ().Assembly == typeof(Object).Assembly);
				clone.name = go.name + "(Clone)";
				if (position.HasValue) {
					clone.transform.position = position.Value;
					clone.transform.rotation = rotation.Value;
				}
			});
			return map[original];
		}

		// As Unity's serializer does for a script it creates: no serialized array, list, string or
		// serializable class field is left null; object, abstract and interface fields, which it does not
		// serialize, stay null.
		internal static void InitSerialized (object target, int depth = 0)
		{
			for (var t = target.GetType (); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined (typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined (typeof(SerializeField), true)) || f.GetValue (target) != null)
						continue;
					var type = f.FieldType;
					if (type == typeof(string))
						f.SetValue (target, "");
					else if (type.IsArray && type.GetArrayRank () == 1)
						f.SetValue (target, Array.CreateInstance (type.GetElementType (), 0));
					else if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof(List<>))
						f.SetValue (target, Activator.CreateInstance (type));
					else if (depth < 7 && type.IsClass && type != typeof(object) && !type.IsAbstract && !typeof(Object).IsAssignableFrom (type) && type.IsDefined (typeof(SerializableAttribute), false)
						&& !typeof(Delegate).IsAssignableFrom (type) && type.GetConstructor (Type.EmptyTypes) != null) {
						var value = Activator.CreateInstance (type);
						InitSerialized (value, depth + 1);
						f.SetValue (target, value);
					}
				}
		}

		static GameObject CopyHierarchy (GameObject go, Dictionary<Object, Object> map)
		{
			var copy = new GameObject (go.name, go.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			if (!go.activeSelf)
				copy.SetActive (false);
			copy.layer = go.layer;
			copy.tag = go.tag;
			map[go] = copy;
			map[go.transform] = copy.transform;
			copy.transform.localPosition = go.transform.localPosition;
			copy.transform.localRotation = go.transform.localRotation;
			copy.transform.localScale = go.transform.localScale;
			foreach (var c in go.components) {
				if (c is Transform || c.destroyed)
					continue;
				var cc = (Component)Activator.CreateInstance (c.GetType ());
				copy.Attach (cc);
				map[c] = cc;
			}
			foreach (Transform child in go.transform) {
				var childCopy = CopyHierarchy (child.gameObject, map);
				childCopy.transform.SetParent (copy.transform, false);
			}
			foreach (var c in copy.components)
				if (!(c is Transform)) {
					var b = c as Behaviour;
					var source = b == null ? null : (Behaviour)KeyOf (map, c);
					if (b != null && !source.enabled)
						b.enabled = false;
					Host.Added (c);
				}
			return copy;
		}

		static Object KeyOf (Dictionary<Object, Object> map, Object value)
		{
			foreach (var pair in map)
				if (ReferenceEquals (pair.Value, value))
					return pair.Key;
			return null;
		}

		static void CopyFields (object from, object to, Type type, Dictionary<Object, Object> map, bool all)
		{
			for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!all && (f.IsInitOnly || f.IsDefined (typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined (typeof(SerializeField), true))))
						continue;
					var value = Copy (f.GetValue (from), map, all);
					if (value != Skip)
						f.SetValue (to, value);
				}
		}

		static object Copy (object value, Dictionary<Object, Object> map, bool all)
		{
			if (value == null)
				return null;
			var o = value as Object;
			if (o != null) {
				Object mapped;
				return map.TryGetValue (o, out mapped) ? mapped : o;
			}
			var type = value.GetType ();
			// Structs are returned whole, so Object references inside a serializable struct still
			// point into the original hierarchy. Unity remaps those references as it does for
			// references inside classes.
			if (type.IsValueType || value is string)
				return value;
			if (type.IsArray && type.GetArrayRank () == 1) {
				var array = (Array)value;
				var copy = Array.CreateInstance (type.GetElementType (), array.Length);
				for (var i = 0; i < array.Length; i++) {
					var element = Copy (array.GetValue (i), map, all);
					if (element != Skip)
						copy.SetValue (element, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance (type);
				foreach (var item in (IList)value) {
					var element = Copy (item, map, all);
					list.Add (element == Skip ? null : element);
				}
				return list;
			}
			if (type.IsDefined (typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom (type) && type.GetConstructor (Type.EmptyTypes) != null) {
				var copy = Activator.CreateInstance (type);
				CopyFields (value, copy, type, map, all);
				return copy;
			}
			return all ? value : Skip;
		}
	}
}
