// Stand-in for the Unity engine: Matrix4x4 (real maths; fields mRC are row R, column C).
using System;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

		public static Matrix4x4 identity {
			get {
				var m = new Matrix4x4 ();
				m.m00 = m.m11 = m.m22 = m.m33 = 1f;
				return m;
			}
		}

		public float this [int row, int column] {
			get {
				switch (row + column * 4) {
				case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
				case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
				case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
				case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
				default: throw new IndexOutOfRangeException ("Invalid matrix index!");
				}
			}
			set {
				switch (row + column * 4) {
				case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
				case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
				case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
				case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
				default: throw new IndexOutOfRangeException ("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 TRS (Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 x = q * Vector3.right * s.x, y = q * Vector3.up * s.y, z = q * Vector3.forward * s.z;
			var m = new Matrix4x4 ();
			m.m00 = x.x; m.m10 = x.y; m.m20 = x.z;
			m.m01 = y.x; m.m11 = y.y; m.m21 = y.z;
			m.m02 = z.x; m.m12 = z.y; m.m22 = z.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 operator * (Matrix4x4 a, Matrix4x4 b)
		{
			var m = new Matrix4x4 ();
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
			return m;
		}

		public Vector3 MultiplyPoint (Vector3 v)
		{
			float w = 1f / (m30 * v.x + m31 * v.y + m32 * v.z + m33);
			return new Vector3 ((m00 * v.x + m01 * v.y + m02 * v.z + m03) * w,
				(m10 * v.x + m11 * v.y + m12 * v.z + m13) * w,
				(m20 * v.x + m21 * v.y + m22 * v.z + m23) * w);
		}

		public Vector3 MultiplyPoint3x4 (Vector3 v)
		{
			return new Vector3 (m00 * v.x + m01 * v.y + m02 * v.z + m03,
				m10 * v.x + m11 * v.y + m12 * v.z + m13,
				m20 * v.x + m21 * v.y + m22 * v.z + m23);
		}

		public Vector3 MultiplyVector (Vector3 v)
		{
			return new Vector3 (m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public Matrix4x4 transpose {
			get {
				var m = new Matrix4x4 ();
				for (int r = 0; r < 4; r++)
					for (int c = 0; c < 4; c++)
						m[r, c] = this[c, r];
				return m;
			}
		}

		// General inverse by Gauss-Jordan elimination; a singular matrix gives the zero matrix.
		public Matrix4x4 inverse {
			get {
				var a = new double[4, 8];
				for (int r = 0; r < 4; r++) {
					for (int c = 0; c < 4; c++)
						a[r, c] = this[r, c];
					a[r, r + 4] = 1.0;
				}
				for (int col = 0; col < 4; col++) {
					int pivot = col;
					for (int r = col + 1; r < 4; r++)
						if (Math.Abs (a[r, col]) > Math.Abs (a[pivot, col]))
							pivot = r;
					if (Math.Abs (a[pivot, col]) < 1e-12)
						return new Matrix4x4 ();
					for (int c = 0; c < 8; c++) {
						double t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t;
					}
					double p = a[col, col];
					for (int c = 0; c < 8; c++)
						a[col, c] /= p;
					for (int r = 0; r < 4; r++) {
						if (r == col)
							continue;
						double f = a[r, col];
						for (int c = 0; c < 8; c++)
							a[r, c] -= f * a[col, c];
					}
				}
				var m = new Matrix4x4 ();
				for (int r = 0; r < 4; r++)
					for (int c = 0; c < 4; c++)
						m[r, c] = (float)a[r, c + 4];
				return m;
			}
		}
	}
}
