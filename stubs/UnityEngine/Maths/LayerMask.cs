// Stand-in for the Unity engine: LayerMask (a bit mask of layers; layer names from a settable table).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		public static string[] layerNames = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", ""
		};

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int (LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask (int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer (string layerName)
		{
			if (string.IsNullOrEmpty (layerName))
				return -1;
			return Array.IndexOf (layerNames, layerName);
		}
	}
}
