// Stand-in for the Unity engine: Vector3 (real maths).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3 (float x, float y) { this.x = x; this.y = y; z = 0f; }

		public static Vector3 zero { get { return new Vector3 (0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3 (1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3 (0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3 (0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3 (-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3 (1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3 (0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3 (0f, 0f, -1f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }

		public Vector3 normalized {
			get {
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public void Normalize () { this = normalized; }

		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		public static Vector3 Cross (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }

		public static float Angle (Vector3 from, Vector3 to)
		{
			return (float)Math.Acos (Mathf.Clamp (Dot (from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01 (t);
			return new Vector3 (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 Project (Vector3 vector, Vector3 onNormal)
		{
			float d = Dot (onNormal, onNormal);
			return d < Mathf.Epsilon ? zero : onNormal * (Dot (vector, onNormal) / d);
		}

		// Direction turns on the great circle, length moves linearly (t clamped to [0, 1]).
		public static Vector3 Slerp (Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01 (t);
			float la = a.magnitude, lb = b.magnitude;
			if (la < 1e-5f || lb < 1e-5f)
				return Lerp (a, b, t);
			Vector3 na = a / la, nb = b / lb;
			float dot = Mathf.Clamp (Dot (na, nb), -1f, 1f);
			float length = la + (lb - la) * t;
			if (dot > 0.9995f)
				return Lerp (na, nb, t).normalized * length;
			Vector3 rel = nb - na * dot;
			rel = rel.sqrMagnitude < 1e-10f ? Orthogonal (na) : rel.normalized;
			float theta = (float)Math.Acos (dot) * t;
			return (na * (float)Math.Cos (theta) + rel * (float)Math.Sin (theta)) * length;
		}

		public static Vector3 RotateTowards (Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float lc = current.magnitude, lt = target.magnitude;
			if (lc > 1e-5f && lt > 1e-5f) {
				Vector3 nc = current / lc, nt = target / lt;
				float dot = Dot (nc, nt);
				if (dot > 1f - 1e-5f)
					return MoveTowards (current, target, maxMagnitudeDelta);
				Vector3 axis;
				float angle;
				if (dot < -1f + 1e-5f) {
					axis = Orthogonal (nc);
					angle = maxRadiansDelta;
				} else {
					axis = Cross (nc, nt).normalized;
					angle = Math.Min (maxRadiansDelta, (float)Math.Acos (dot));
				}
				Vector3 rotated = Quaternion.AngleAxis (angle * Mathf.Rad2Deg, axis) * nc;
				float delta = lt - lc;
				float length = delta > 0 ? lc + Math.Min (delta, maxMagnitudeDelta) : lc - Math.Min (-delta, maxMagnitudeDelta);
				return rotated * length;
			}
			return MoveTowards (current, target, maxMagnitudeDelta);
		}

		/// <summary>
		/// MoveTowards is private here, while Unity's Vector3.MoveTowards is public.
		/// </summary>
		static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 d = target - current;
			float m = d.magnitude;
			return m <= maxDistanceDelta || m == 0f ? target : current + d / m * maxDistanceDelta;
		}

		internal static Vector3 Orthogonal (Vector3 n)
		{
			Vector3 o = Cross (Math.Abs (n.x) < 0.9f ? right : up, n);
			return o.normalized;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator * (float d, Vector3 a) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944e-11f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals (object other)
		{
			if (!(other is Vector3))
				return false;
			var v = (Vector3)other;
			return x.Equals (v.x) && y.Equals (v.y) && z.Equals (v.z);
		}

		public override int GetHashCode () { return x.GetHashCode () ^ y.GetHashCode () << 2 ^ z.GetHashCode () >> 2; }

		public override string ToString ()
		{
			return string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}
}
