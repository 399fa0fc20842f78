// Stand-in for the Unity engine: Matrix4x4, written from the calls in src/.
using System;
using System.Globalization;

namespace UnityEngine
{
	// mRC is row R, column C; columns hold the axes and the translation (column vectors: M * v).
	// Fields in column-major order.
	public struct Matrix4x4
	{
		public float m00;
		public float m10;
		public float m20;
		public float m30;
		public float m01;
		public float m11;
		public float m21;
		public float m31;
		public float m02;
		public float m12;
		public float m22;
		public float m32;
		public float m03;
		public float m13;
		public float m23;
		public float m33;

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		// Column-major array: index = row + 4 * column.
		float[] ToArray()
		{
			return new float[] { m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33 };
		}

		static Matrix4x4 FromArray(double[] a)
		{
			Matrix4x4 m;
			m.m00 = (float)a[0]; m.m10 = (float)a[1]; m.m20 = (float)a[2]; m.m30 = (float)a[3];
			m.m01 = (float)a[4]; m.m11 = (float)a[5]; m.m21 = (float)a[6]; m.m31 = (float)a[7];
			m.m02 = (float)a[8]; m.m12 = (float)a[9]; m.m22 = (float)a[10]; m.m32 = (float)a[11];
			m.m03 = (float)a[12]; m.m13 = (float)a[13]; m.m23 = (float)a[14]; m.m33 = (float)a[15];
			return m;
		}

		// General inverse (Gauss-Jordan with pivoting); the zero matrix when singular.
		public Matrix4x4 inverse
		{
			get
			{
				float[] src = ToArray();
				double[,] a = new double[4, 8];
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++) a[r, c] = src[r + 4 * c];
					a[r, 4 + r] = 1.0;
				}
				for (int col = 0; col < 4; col++)
				{
					int pivot = col;
					for (int r = col + 1; r < 4; r++)
						if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
					if (Math.Abs(a[pivot, col]) < 1e-30) return zero;
					if (pivot != col)
					{
						for (int c = 0; c < 8; c++)
						{
							double t = a[col, c];
							a[col, c] = a[pivot, c];
							a[pivot, c] = t;
						}
					}
					double p = a[col, col];
					for (int c = 0; c < 8; c++) a[col, c] /= p;
					for (int r = 0; r < 4; r++)
					{
						if (r == col) continue;
						double f = a[r, col];
						if (f == 0.0) continue;
						for (int c = 0; c < 8; c++) a[r, c] -= f * a[col, c];
					}
				}
				double[] result = new double[16];
				for (int r = 0; r < 4; r++)
					for (int c = 0; c < 4; c++)
						result[r + 4 * c] = a[r, 4 + c];
				return FromArray(result);
			}
		}

		public Vector4 GetColumn(int i)
		{
			switch (i)
			{
				case 0: return new Vector4(m00, m10, m20, m30);
				case 1: return new Vector4(m01, m11, m21, m31);
				case 2: return new Vector4(m02, m12, m22, m32);
				case 3: return new Vector4(m03, m13, m23, m33);
				default: throw new IndexOutOfRangeException("Invalid column index!");
			}
		}

		// Full transform with the perspective divide.
		public Vector3 MultiplyPoint(Vector3 v)
		{
			Vector3 r = MultiplyPoint3x4(v);
			float w = m30 * v.x + m31 * v.y + m32 * v.z + m33;
			// A w of zero returns the point undivided here; Unity divides anyway, giving
			// infinities or NaN.
			if (w == 0f) return r;
			return r / w;
		}

		// Affine transform: rotation, scale and translation.
		public Vector3 MultiplyPoint3x4(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z + m03,
				m10 * v.x + m11 * v.y + m12 * v.z + m13,
				m20 * v.x + m21 * v.y + m22 * v.z + m23);
		}

		// Direction: no translation.
		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}

		// Translation * Rotation * Scale: scales first, then rotates, then moves.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			float k = n > 0f ? 2f / n : 0f;
			float xx = q.x * q.x * k, yy = q.y * q.y * k, zz = q.z * q.z * k;
			float xy = q.x * q.y * k, xz = q.x * q.z * k, yz = q.y * q.z * k;
			float wx = q.w * q.x * k, wy = q.w * q.y * k, wz = q.w * q.z * k;
			Matrix4x4 m;
			m.m00 = (1f - yy - zz) * s.x;
			m.m10 = (xy + wz) * s.x;
			m.m20 = (xz - wy) * s.x;
			m.m30 = 0f;
			m.m01 = (xy - wz) * s.y;
			m.m11 = (1f - xx - zz) * s.y;
			m.m21 = (yz + wx) * s.y;
			m.m31 = 0f;
			m.m02 = (xz + wy) * s.z;
			m.m12 = (yz - wx) * s.z;
			m.m22 = (1f - xx - yy) * s.z;
			m.m32 = 0f;
			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			this = TRS(pos, q, s);
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			float[] a = lhs.ToArray();
			float[] b = rhs.ToArray();
			double[] r = new double[16];
			for (int row = 0; row < 4; row++)
				for (int col = 0; col < 4; col++)
				{
					// Sums run in double and round once to float, so products can differ in the
					// last bits from Unity's float arithmetic.
					double sum = 0.0;
					for (int i = 0; i < 4; i++) sum += (double)a[row + 4 * i] * b[i + 4 * col];
					r[row + 4 * col] = sum;
				}
			return FromArray(r);
		}

		public static Vector4 operator *(Matrix4x4 lhs, Vector4 v)
		{
			return new Vector4(
				lhs.m00 * v.x + lhs.m01 * v.y + lhs.m02 * v.z + lhs.m03 * v.w,
				lhs.m10 * v.x + lhs.m11 * v.y + lhs.m12 * v.z + lhs.m13 * v.w,
				lhs.m20 * v.x + lhs.m21 * v.y + lhs.m22 * v.z + lhs.m23 * v.w,
				lhs.m30 * v.x + lhs.m31 * v.y + lhs.m32 * v.z + lhs.m33 * v.w);
		}

		public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			return lhs.GetColumn(0) == rhs.GetColumn(0) && lhs.GetColumn(1) == rhs.GetColumn(1)
				&& lhs.GetColumn(2) == rhs.GetColumn(2) && lhs.GetColumn(3) == rhs.GetColumn(3);
		}

		public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs) { return !(lhs == rhs); }

		public override bool Equals(object other)
		{
			if (!(other is Matrix4x4)) return false;
			float[] a = ToArray();
			float[] b = ((Matrix4x4)other).ToArray();
			for (int i = 0; i < 16; i++)
				if (!a[i].Equals(b[i])) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(GetColumn(0), GetColumn(1), GetColumn(2), GetColumn(3));
		}

		// One line per row, tab between values.
		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			float[] a = ToArray();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int row = 0; row < 4; row++)
			{
				for (int col = 0; col < 4; col++)
				{
					if (col > 0) sb.Append('\t');
					sb.Append(a[row + 4 * col].ToString("F5", c));
				}
				sb.Append('\n');
			}
			return sb.ToString();
		}
	}
}
