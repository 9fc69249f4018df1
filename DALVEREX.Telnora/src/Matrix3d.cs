using System;

namespace DALVEREX.Telnora
{
	/// <summary>
	/// 4x4 matrix for row vectors: a point (x,y,z,1) maps to (x,y,z,1) * M, so m[row,col] rows
	/// 0..2 hold the images of the x, y and z axes and row 3 holds the translation.
	/// </summary>
	public class Matrix3d
	{
		private double[,] m = new double[4, 4];

		/// <summary>
		/// Identity matrix.
		/// </summary>
		public Matrix3d()
		{
			for (int i = 0; i < 4; i++)
				m[i, i] = 1;
		}

		public Matrix3d(Matrix3d mat)
		{
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					m[r, c] = mat.m[r, c];
		}

		public double this[int row, int col]
		{
			get { return m[row, col]; }
			set { m[row, col] = value; }
		}

		/// <summary>
		/// a*b applies a first and then b, as with Matrix2d. With row vectors that is the plain
		/// matrix product a times b.
		/// </summary>
		public static Matrix3d operator *(Matrix3d a, Matrix3d b)
		{
			Matrix3d ret = new Matrix3d();
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
				{
					double s = 0;
					for (int k = 0; k < 4; k++)
						s += a.m[r, k] * b.m[k, c];
					ret.m[r, c] = s;
				}
			return ret;
		}

		/// <summary>
		/// Rotation by angle (radians, right-hand rule) about the axis through center.
		/// </summary>
		public static Matrix3d Rotate(Point3d center, Vector3d axis, double angle)
		{
			Vector3d k = Vector3d.Normalize(axis);
			double co = Math.Cos(angle);
			double si = Math.Sin(angle);
			double t = 1 - co;
			Matrix3d ret = new Matrix3d();
			// Rodrigues' formula, transposed for row vectors: row i is the image of axis i.
			ret.m[0, 0] = co + t * k.x * k.x;
			ret.m[0, 1] = t * k.x * k.y + si * k.z;
			ret.m[0, 2] = t * k.x * k.z - si * k.y;
			ret.m[1, 0] = t * k.x * k.y - si * k.z;
			ret.m[1, 1] = co + t * k.y * k.y;
			ret.m[1, 2] = t * k.y * k.z + si * k.x;
			ret.m[2, 0] = t * k.x * k.z + si * k.y;
			ret.m[2, 1] = t * k.y * k.z - si * k.x;
			ret.m[2, 2] = co + t * k.z * k.z;
			// The offset is center minus the rotated center, which keeps center fixed.
			for (int c = 0; c < 3; c++)
				ret.m[3, c] = (c == 0 ? center.x : c == 1 ? center.y : center.z)
					- (center.x * ret.m[0, c] + center.y * ret.m[1, c] + center.z * ret.m[2, c]);
			return ret;
		}

		/// <summary>
		/// The AutoCAD arbitrary axis frame of a normal: maps object coordinates (in the plane of
		/// the normal, lifted by elevation along it) to world coordinates.
		/// </summary>
		public static Matrix3d ArbitraryAxis(Vector3d normal, double elevation)
		{
			Vector3d n = Vector3d.Normalize(normal);
			Vector3d ax;
			// Near the world z axis the x axis comes from the world y axis, else from world z.
			if (Math.Abs(n.x) < 1.0 / 64.0 && Math.Abs(n.y) < 1.0 / 64.0)
				ax = Vector3d.YAxis.Cross(n);
			else
				ax = Vector3d.ZAxis.Cross(n);
			ax.Normalize();
			Vector3d ay = n.Cross(ax);
			ay.Normalize();
			Matrix3d ret = new Matrix3d();
			for (int c = 0; c < 3; c++)
			{
				ret.m[0, c] = ax[c];
				ret.m[1, c] = ay[c];
				ret.m[2, c] = n[c];
				ret.m[3, c] = n[c] * elevation;
			}
			return ret;
		}

		/// <summary>
		/// Inverse by Gauss-Jordan elimination with partial pivoting.
		/// </summary>
		public Matrix3d Inverse
		{
			get
			{
				double[,] a = (double[,])m.Clone();
				Matrix3d inv = new Matrix3d();
				for (int c = 0; c < 4; c++)
				{
					int piv = c;
					for (int r = c + 1; r < 4; r++)
						if (Math.Abs(a[r, c]) > Math.Abs(a[piv, c])) piv = r;
					if (a[piv, c] == 0)
						throw new Exception("Matrix3d is not invertible");
					for (int k = 0; k < 4; k++)
					{
						double t = a[c, k]; a[c, k] = a[piv, k]; a[piv, k] = t;
						t = inv.m[c, k]; inv.m[c, k] = inv.m[piv, k]; inv.m[piv, k] = t;
					}
					double d = a[c, c];
					for (int k = 0; k < 4; k++)
					{
						a[c, k] /= d;
						inv.m[c, k] /= d;
					}
					for (int r = 0; r < 4; r++)
					{
						if (r == c) continue;
						double f = a[r, c];
						if (f == 0) continue;
						for (int k = 0; k < 4; k++)
						{
							a[r, k] -= f * a[c, k];
							inv.m[r, k] -= f * inv.m[c, k];
						}
					}
				}
				return inv;
			}
		}

		/// <summary>
		/// The xy part: x' = x*m[0,0] + y*m[1,0] + m[3,0], y' = x*m[0,1] + y*m[1,1] + m[3,1].
		/// </summary>
		public Matrix2d AsMatrix2d()
		{
			return new Matrix2d(m[0, 0], m[0, 1], m[1, 0], m[1, 1], m[3, 0], m[3, 1]);
		}
	}
}
