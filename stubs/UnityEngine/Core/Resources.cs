// Stand-in for the Unity engine: Resources.FindObjectsOfTypeAll, the objects alive (assets such as
// clips, textures, materials and prefabs, and the scene's objects), that is, made and not destroyed.
using System;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object[] FindObjectsOfTypeAll (Type type)
		{
			Object o = null;
			Object.alive.RemoveAll (w => !w.TryGetTarget (out o) || o.destroyed);
			return Object.alive.Select (w => w.TryGetTarget (out o) ? o : null).Where (type.IsInstanceOfType).ToArray ();
		}
	}
}
