// Stand-in for the Unity engine: UnityEngine.Random (real pseudo-random numbers, fixed seed so runs repeat).
using System;

namespace UnityEngine
{
	public static class Random
	{
		/// <summary>
		/// Fixed seed repeats each run; Unity seeds itself differently each start.
		/// </summary>
		static readonly System.Random rng = new System.Random (12345);

		public static float value { get { return (float)(rng.Next (0x1000001) / (double)0x1000000); } }

		public static float Range (float min, float max) { return min + (max - min) * value; }

		public static int Range (int min, int max)
		{
			if (min < max)
				return min + (int)(rng.NextDouble () * ((long)max - min));
			if (min > max)
				return min - (int)(rng.NextDouble () * ((long)min - max));
			return min;
		}

		public static Vector3 insideUnitSphere {
			get {
				Vector3 p;
				do
					p = new Vector3 (Range (-1f, 1f), Range (-1f, 1f), Range (-1f, 1f));
				while (p.sqrMagnitude > 1f);
				return p;
			}
		}

		public static Quaternion rotation {
			get {
				double u1 = rng.NextDouble (), u2 = rng.NextDouble () * 2.0 * Math.PI, u3 = rng.NextDouble () * 2.0 * Math.PI;
				double a = Math.Sqrt (1.0 - u1), b = Math.Sqrt (u1);
				return new Quaternion ((float)(a * Math.Sin (u2)), (float)(a * Math.Cos (u2)), (float)(b * Math.Sin (u3)), (float)(b * Math.Cos (u3)));
			}
		}
	}
}
