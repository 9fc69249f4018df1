using System;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Vector in 3D space.
    /// </summary>
    public class Vector3d
    {
        /// <summary>
        /// Vector x-component.
        /// </summary>
        public double x;
        /// <summary>
        /// Vector y-component.
        /// </summary>
        public double y;
        /// <summary>
        /// Vector z-component.
        /// </summary>
        public double z;

        /// <summary>
        /// Unit vector in the positive x direction.
        /// </summary>
        public static Vector3d XAxis { get { return new Vector3d(1, 0, 0); } }
        /// <summary>
        /// Unit vector in the positive y direction.
        /// </summary>
        public static Vector3d YAxis { get { return new Vector3d(0, 1, 0); } }
        /// <summary>
        /// Unit vector in the positive z direction.
        /// </summary>
        public static Vector3d ZAxis { get { return new Vector3d(0, 0, 1); } }

        /// <summary>
        /// Vector constructor.
        /// </summary>
        public Vector3d()
        {
            x = y = z = 0;
        }

        /// <summary>
        /// Vector copy constructor.
        /// </summary>
        /// <param name="v">Vector to copy.</param>
        public Vector3d(Vector3d v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
        }

        /// <summary>
        /// Vector constructor.
        /// </summary>
        /// <param name="_x">Vector x component.</param>
        /// <param name="_y">Vector y component.</param>
        /// <param name="_z">Vector z component.</param>
        public Vector3d(double _x, double _y, double _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        /// <summary>
        /// Set a vector from 3 doubles.
        /// </summary>
        /// <param name="_x">Vector x component.</param>
        /// <param name="_y">Vector y component.</param>
        /// <param name="_z">Vector z component.</param>
        public void Set(double _x, double _y, double _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        /// <summary>
        /// Normalize Vector.
        /// </summary>
        public void Normalize()
        {
            double len = Length;
            // Lengths under 1e-20 count as zero, since 1.0 / len would give infinite or NaN
            // components.
            if (len < 1e-20) throw new Exception("Normalize called for zero length Vector3d");
            double inv = 1.0 / len;
            x *= inv;
            y *= inv;
            z *= inv;
        }

        /// <summary>
        /// Normalize vector.
        /// </summary>
        /// <param name="v">Vector to normalize.</param>
        /// <returns>Normalized vector.</returns>
        public static Vector3d Normalize(Vector3d v)
        {
            // Works on a copy so v is left unchanged; throws like Normalize() for a zero-length v.
            Vector3d ret = new Vector3d(v);
            ret.Normalize();
            return ret;
        }

        /// <summary>
        /// Get / set the length of the vector.
        /// </summary>
        public double Length
        {
            get { return Math.Sqrt(x * x + y * y + z * z); }
            set
            {
                // Scales every component by the same ratio, so direction is kept. For example, (3,
                // 4, 0) set to length 10 gives ratio 2 and (6, 8, 0). A negative value reverses
                // the direction.
                double ratio = value / Length;
                x *= ratio;
                y *= ratio;
                z *= ratio;
            }
        }

        /// <summary>
        /// Square of the vector's length.
        /// </summary>
        public double SquaredLength
        {
            // Avoids the square root; the < and > operators compare with this.
            get { return x * x + y * y + z * z; }
        }

        /// <summary>
        /// Calculate the dot product of 2 vectors.
        /// </summary>
        /// <param name="v">2nd vector.</param>
        /// <returns></returns>
        public double Dot(Vector3d v)
        {
            return x * v.x + y * v.y + z * v.z;
        }

        /// <summary>
        /// Cross product of 2 vectors.
        /// </summary>
        /// <param name="v">2nd vector.</param>
        /// <returns></returns>
        public Vector3d Cross(Vector3d v)
        {
            // Right-handed: XAxis.Cross(YAxis) gives (0*0 - 0*1, 0*0 - 1*0, 1*1 - 0*0) = (0, 0,
            // 1), which is ZAxis.
            return new Vector3d(y * v.z - z * v.y,
                                z * v.x - x * v.z,
                                x * v.y - y * v.x);
        }

        /// <summary>
        /// Conveluted way to do the same as v.x, v.y and v.z.
        /// </summary>
        public double this[int idx]
        {
            get
            {
                // The index wraps modulo 3, so 3 gives x and 4 gives y. C# keeps the sign of the
                // remainder, so every negative index that is not a multiple of 3 falls through to
                // z.
                int r = idx % 3;
                if (r == 0) return x;
                else if (r == 1) return y;
                else return z;
            }
            set
            {
                int r = idx % 3;
                if (r == 0) x = value;
                else if (r == 1) y = value;
                else z = value;
            }
        }

        #region operators

        /// <summary>
        /// Returns a new vector; the operand is not modified.
        /// </summary>
        public static Vector3d operator *(double scale, Vector3d v)
        {
            Vector3d ret = new Vector3d(v);
            ret.x *= scale;
            ret.y *= scale;
            ret.z *= scale;
            return ret;
        }

        public static Vector3d operator *(Vector3d v, double scale)
        {
            return scale * v;
        }

        /// <summary>
        /// Component-wise product, not a dot or cross product: (1, 2, 3) * (4, 5, 6) gives (4, 10,
        /// 18).
        /// </summary>
        public static Vector3d operator *(Vector3d v1, Vector3d v2)
        {
            return new Vector3d(v1.x * v2.x, v1.y * v2.y, v1.z * v2.z);
        }

        /// <summary>
        /// Adds the scalar to each component: 1 + (1, 2, 3) gives (2, 3, 4).
        /// </summary>
        public static Vector3d operator +(double scale, Vector3d v)
        {
            return new Vector3d(v.x + scale, v.y + scale, v.z + scale);
        }

        public static Vector3d operator +(Vector3d v, double scale)
        {
            return scale + v;
        }

        public static Vector3d operator +(Vector3d v1, Vector3d v2)
        {
            return new Vector3d(v1.x + v2.x, v1.y + v2.y, v1.z + v2.z);
        }

        public static Vector3d operator -(double scale, Vector3d v)
        {
            return new Vector3d(scale - v.x, scale - v.y, scale - v.z);
        }

        public static Vector3d operator -(Vector3d v, double scale)
        {
            return new Vector3d(v.x - scale, v.y - scale, v.z - scale);
        }

        public static Vector3d operator -(Vector3d v1, Vector3d v2)
        {
            return new Vector3d(v1.x - v2.x, v1.y - v2.y, v1.z - v2.z);
        }

        public static Vector3d operator -(Vector3d v)
        {
            return new Vector3d(-v.x, -v.y, -v.z);
        }

        public static Vector3d operator /(double scale, Vector3d v)
        {
            return new Vector3d(scale / v.x, scale / v.y, scale / v.z);
        }

        public static Vector3d operator /(Vector3d v, double scale)
        {
            return new Vector3d(v.x / scale, v.y / scale, v.z / scale);
        }

        public static Vector3d operator /(Vector3d v1, Vector3d v2)
        {
            return new Vector3d(v1.x / v2.x, v1.y / v2.y, v1.z / v2.z);
        }

        /// <summary>
        /// Exact comparison of components, unlike Equals(object), which allows a distance of 1e-06.
        /// </summary>
        public static bool operator ==(Vector3d v1, Vector3d v2)
        {
            if (ReferenceEquals(v1, null) || ReferenceEquals(v2, null)) return ReferenceEquals(v1, v2);
            return v1.x == v2.x && v1.y == v2.y && v1.z == v2.z;
        }

        public static bool operator !=(Vector3d v1, Vector3d v2)
        {
            if (ReferenceEquals(v1, null) || ReferenceEquals(v2, null)) return !ReferenceEquals(v1, v2);
            return v1.x != v2.x || v1.y != v2.y || v1.z != v2.z;
        }

        /// <summary>
        /// Compares lengths only, so two vectors of equal length but different direction are
        /// neither &lt; nor &gt;.
        /// </summary>
        public static bool operator <(Vector3d v1, Vector3d v2)
        {
            return v1.SquaredLength < v2.SquaredLength;
        }

        public static bool operator >(Vector3d v1, Vector3d v2)
        {
            return v1.SquaredLength > v2.SquaredLength;
        }

        #endregion

        /// <summary>
        /// Determine if this is equal to another vector.
        /// </summary>
        /// <param name="v">Other vector.</param>
        /// <param name="tol">Tolerance</param>
        /// <returns>True if the distance between the vectors is within the tolerance.</returns>
        public bool Equals(Vector3d v, double tol)
        {
            // get the delta
            double x1 = x - v.x;
            // The bound is inclusive: (0, 0, 0) against (3, 4, 0) is within tolerance 5.
            double y1 = y - v.y;
            double z1 = z - v.z;
            // sqrt and return
            return (Math.Sqrt(x1 * x1 + y1 * y1 + z1 * z1) <= tol);
        }

        /// <summary>
        /// Tests whether vectors are equal to each other.
        /// </summary>
        /// <param name="obj">Vector to test for equality.</param>
        /// <returns>True if equal, else false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is Vector3d) return Equals((Vector3d)obj, 1e-06);
            else return base.Equals(obj);
        }

        /// <summary>
        /// Hash code based on the x-component.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Uses only x, so vectors that differ only in y or z share a hash code.
            return x.GetHashCode();
        }

        /// <summary>
        /// To string conversion.
        /// </summary>
        /// <returns>String "(x, y, z)".</returns>
        public override string ToString()
        {
            return "(" + Utilities.FormatReal(x) + ", " +
                         Utilities.FormatReal(y) + ", " +
                         Utilities.FormatReal(z) + ")";
        }

        /// <summary>
        /// Transform this vector in place.
        /// </summary>
        /// <param name="m">Transform matrix.</param>
        public void Transform(Matrix3d m)
        {
            // The originals are kept because y and z below still need the old x and y after x is
            // overwritten.
            double _x = x;
            double _y = y;
            double _z = z;
            // Treats the vector as a row times the matrix, m[row, col]. Only the first three rows
            // and columns are read.
            x = _x * m[0, 0] + _y * m[1, 0] + _z * m[2, 0];
            y = _x * m[0, 1] + _y * m[1, 1] + _z * m[2, 1];
            z = _x * m[0, 2] + _y * m[1, 2] + _z * m[2, 2];
        }

        /// <summary>
        /// Convert to a 3D point.
        /// </summary>
        /// <returns></returns>
        public Point3d ToPoint()
        {
            return new Point3d(x, y, z);
        }

        /// <summary>
        /// Linear interpolation: this at t = 0, to at t = 1.
        /// </summary>
        public Vector3d Interpolate(Vector3d to, double t)
        {
            return new Vector3d(x + (to.x - x) * t, y + (to.y - y) * t, z + (to.z - z) * t);
        }

        /// <summary>
        /// Calculate the angle between two vectors.
        /// </summary>
        /// <param name="vec">Other vector.</param>
        /// <returns>Angle between two vectors in radians.</returns>
        public double Angle(Vector3d vec)
        {
            double t0, t1;
            // Returns 0 when either vector has zero length, instead of dividing by zero.
            if ((t1 = Length * vec.Length) == 0) return 0;
            // Rounding can push this ratio just past ±1, where Math.Acos returns NaN, so it is
            // clamped. The result lies in 0..π; for example, XAxis and YAxis give π/2.
            t0 = Dot(vec) / t1;
            // make sure t0 is between 1 and -1
            return Math.Acos(Calc.Clamp(t0, -1, 1));
        }
    }
}
