using System;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Vector in 2D space.
    /// </summary>
    public class Vector2d
    {
        /// <summary>
        /// Vector x-component.
        /// </summary>
        public double x;
        /// <summary>
        /// Vector y-component.
        /// </summary>
        public double y;

        #region Constructors
        /// <summary>
        /// Vector constructor.
        /// </summary>
        public Vector2d(double _x, double _y)
        {
            x = _x;
            y = _y;
        }

        /// <summary>
        /// Vector copy constructor.
        /// </summary>
        public Vector2d(Vector2d v)
        {
            x = v.x;
            y = v.y;
        }

        /// <summary>
        /// Vector from one point to another.
        /// </summary>
        public Vector2d(Point2d from, Point2d to)
        {
            x = to.x - from.x;
            y = to.y - from.y;
        }

        /// <summary>
        /// Unit vector in the given direction.
        /// </summary>
        public static Vector2d CreateFromAngle(double angle)
        {
            return new Vector2d(Math.Cos(angle), Math.Sin(angle));
        }

        /// <summary>
        /// Vector of the given direction and length.
        /// </summary>
        public static Vector2d CreateFromAngleAndLength(double angle, double length)
        {
            return new Vector2d(Math.Cos(angle) * length, Math.Sin(angle) * length);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Get or set the length. Setting it keeps the direction.
        /// </summary>
        public double Length
        {
            get { return Math.Sqrt(x * x + y * y); }
            set
            {
                double len = Length;
                if (len == 0.0) return;
                x *= value / len;
                y *= value / len;
            }
        }

        /// <summary>
        /// Direction angle in [0, 2π).
        /// </summary>
        public double Angle
        {
            get
            {
                double a = Math.Atan2(y, x);
                if (a < 0) a += Calc.TwoPI;
                return a;
            }
        }

        /// <summary>
        /// This vector turned 90° counter-clockwise.
        /// </summary>
        public Vector2d LeftNormal
        {
            get { return new Vector2d(-y, x); }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Counter-clockwise turn from this vector to another, in [0, 2π).
        /// </summary>
        public double AngleCCW(Vector2d to)
        {
            double a = to.Angle - Angle;
            if (a < 0) a += Calc.TwoPI;
            return a;
        }

        /// <summary>
        /// Signed turn from this vector to another, in (-π, π].
        /// </summary>
        public double DiffrentialAngle(Vector2d v)
        {
            return Math.Atan2(Cross(v), DotProduct(v));
        }

        /// <summary>
        /// Cross product (z of the 3D cross product).
        /// </summary>
        public double Cross(Vector2d v)
        {
            return x * v.y - y * v.x;
        }

        /// <summary>
        /// Dot product.
        /// </summary>
        public double DotProduct(Vector2d v)
        {
            return x * v.x + y * v.y;
        }

        /// <summary>
        /// True if both vectors point the same way: the sine of the angle between them is
        /// within tol. A zero vector has no direction and gives false.
        /// </summary>
        public bool DirectionalWith(Vector2d v, double tol)
        {
            double l = Length * v.Length;
            if (l == 0.0) return false;
            if (DotProduct(v) <= 0.0) return false;
            return Math.Abs(Cross(v)) / l <= tol;
        }

        /// <summary>
        /// Normalize the vector in place.
        /// </summary>
        public void Normalize()
        {
            double len = Length;
            if (len < 1e-20) throw new Exception("Normalize called for zero length Vector2d");
            x /= len;
            y /= len;
        }

        /// <summary>
        /// Rotate counter-clockwise in place.
        /// </summary>
        public void Rotate(double angle)
        {
            double co = Math.Cos(angle), si = Math.Sin(angle);
            double _x = x;
            x = _x * co - y * si;
            y = _x * si + y * co;
        }

        /// <summary>
        /// Rotate 90° counter-clockwise in place.
        /// </summary>
        public void Rotate90()
        {
            double _x = x;
            x = -y;
            y = _x;
        }

        /// <summary>
        /// Rotate 90° clockwise in place.
        /// </summary>
        public void Rotate270()
        {
            double _x = x;
            x = y;
            y = -_x;
        }

        /// <summary>
        /// Transform in place by the linear part of the matrix (no translation).
        /// </summary>
        public void Transform(Matrix2d m)
        {
            double _x = x;
            x = m.m00 * _x + m.m01 * y;
            y = m.m10 * _x + m.m11 * y;
        }

        public override string ToString()
        {
            return "(" + Utilities.FormatReal(x) + ", " + Utilities.FormatReal(y) + ")";
        }
        #endregion

        #region Operators
        public static Vector2d operator *(Vector2d v, double f)
        {
            return new Vector2d(v.x * f, v.y * f);
        }

        public static Vector2d operator +(Vector2d a, Vector2d b)
        {
            return new Vector2d(a.x + b.x, a.y + b.y);
        }

        public static Vector2d operator -(Vector2d a, Vector2d b)
        {
            return new Vector2d(a.x - b.x, a.y - b.y);
        }

        public static Vector2d operator -(Vector2d v)
        {
            return new Vector2d(-v.x, -v.y);
        }
        #endregion
    }
}
