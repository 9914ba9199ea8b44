// Stand-in for the Unity engine: Bounds, Ray and Plane (real maths).
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 m_Center, m_Extents;

		public Bounds (Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
		public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax (value, max); } }
		public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax (min, value); } }

		public void SetMinMax (Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		public void Encapsulate (Vector3 point) { SetMinMax (Min (min, point), Max (max, point)); }

		public void Encapsulate (Bounds bounds)
		{
			Encapsulate (bounds.min);
			Encapsulate (bounds.max);
		}

		public bool Contains (Vector3 p)
		{
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}

		public bool Intersects (Bounds b)
		{
			Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
			return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
		}

		public Vector3 ClosestPoint (Vector3 p) { return Min (Max (p, min), max); }

		public float SqrDistance (Vector3 p) { return (ClosestPoint (p) - p).sqrMagnitude; }

		public bool IntersectRay (Ray ray)
		{
			float distance;
			return IntersectRay (ray, out distance);
		}

		// Slab test; distance is 0 when the ray starts inside.
		public bool IntersectRay (Ray ray, out float distance)
		{
			Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
			float tMin = 0f, tMax = float.PositiveInfinity;
			distance = 0f;
			for (int i = 0; i < 3; i++) {
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float li = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, hiI = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
				if (Math.Abs (di) < 1e-8f) {
					if (oi < li || oi > hiI)
						return false;
					continue;
				}
				float t1 = (li - oi) / di, t2 = (hiI - oi) / di;
				if (t1 > t2) {
					float t = t1; t1 = t2; t2 = t;
				}
				tMin = Math.Max (tMin, t1);
				tMax = Math.Min (tMax, t2);
				if (tMin > tMax)
					return false;
			}
			distance = tMin;
			return true;
		}

		static Vector3 Min (Vector3 a, Vector3 b) { return new Vector3 (Math.Min (a.x, b.x), Math.Min (a.y, b.y), Math.Min (a.z, b.z)); }
		static Vector3 Max (Vector3 a, Vector3 b) { return new Vector3 (Math.Max (a.x, b.x), Math.Max (a.y, b.y), Math.Max (a.z, b.z)); }

		public override string ToString () { return string.Format ("Center: {0}, Extents: {1}", m_Center, m_Extents); }
	}

	public struct Ray
	{
		Vector3 m_Origin, m_Direction;

		public Ray (Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

		public Vector3 GetPoint (float distance) { return m_Origin + m_Direction * distance; }

		public override string ToString () { return string.Format ("Origin: {0}, Dir: {1}", m_Origin, m_Direction); }
	}

	public struct Plane
	{
		Vector3 m_Normal;
		float m_Distance;

		public Plane (Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot (m_Normal, inPoint);
		}

		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
	}
}
