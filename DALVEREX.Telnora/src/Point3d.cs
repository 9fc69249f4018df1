using System;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Point in 3D space. A mutable reference type: the coordinates are public fields and
    /// Transform works in place.
    /// </summary>
    public class Point3d : IPosition3d, IComparable
    {
        /// <summary>
        /// Point x-coordinate.
        /// </summary>
        public double x;
        /// <summary>
        /// Point y-coordinate.
        /// </summary>
        public double y;
        /// <summary>
        /// Point z-coordinate.
        /// </summary>
        public double z;

        /// <summary>
        /// A new point at (0,0,0) on every call, since points are mutable.
        /// </summary>
        public static Point3d Origo { get { return new Point3d(0, 0, 0); } }

        /// <summary>
        /// Point constructor.
        /// </summary>
        public Point3d(double _x, double _y, double _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Point3d(Point3d p)
        {
            x = p.x;
            y = p.y;
            z = p.z;
        }

        /// <summary>
        /// Lifts a 2D point into the plane z = 0.
        /// </summary>
        public Point3d(Point2d p)
        {
            x = p.x;
            y = p.y;
            z = 0;
        }

        /// <summary>
        /// IPosition3d x-coordinate.
        /// </summary>
        public double X { get { return x; } }
        /// <summary>
        /// IPosition3d y-coordinate.
        /// </summary>
        public double Y { get { return y; } }
        /// <summary>
        /// IPosition3d z-coordinate.
        /// </summary>
        public double Z { get { return z; } }

        /// <summary>
        /// Euclidean distance to another point.
        /// </summary>
        public double Distance(Point3d p)
        {
            double dx = p.x - x;
            double dy = p.y - y;
            double dz = p.z - z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// The position vector from the origin to this point.
        /// </summary>
        public Vector3d ToVector()
        {
            return new Vector3d(x, y, z);
        }

        /// <summary>
        /// Transform this point in place. The point is a row vector (x, y, z, 1) times the
        /// matrix, so unlike Vector3d.Transform the translation in row 3 is applied.
        /// </summary>
        public void Transform(Matrix3d m)
        {
            double _x = x;
            double _y = y;
            double _z = z;
            x = _x * m[0, 0] + _y * m[1, 0] + _z * m[2, 0] + m[3, 0];
            y = _x * m[0, 1] + _y * m[1, 1] + _z * m[2, 1] + m[3, 1];
            z = _x * m[0, 2] + _y * m[1, 2] + _z * m[2, 2] + m[3, 2];
        }

        /// <summary>
        /// Sweep order: x first, then y, then z (OverScan3d sorts its nodes with it and
        /// sweeps along x).
        /// </summary>
        public int CompareTo(object obj)
        {
            Point3d p = (Point3d)obj;
            if (x != p.x) return x < p.x ? -1 : 1;
            if (y != p.y) return y < p.y ? -1 : 1;
            if (z != p.z) return z < p.z ? -1 : 1;
            return 0;
        }

        #region operators

        /// <summary>
        /// The point moved by a vector, as a new point.
        /// </summary>
        public static Point3d operator +(Point3d p, Vector3d v)
        {
            return new Point3d(p.x + v.x, p.y + v.y, p.z + v.z);
        }

        /// <summary>
        /// Component-wise sum, as a new point.
        /// </summary>
        public static Point3d operator +(Point3d p1, Point3d p2)
        {
            return new Point3d(p1.x + p2.x, p1.y + p2.y, p1.z + p2.z);
        }

        /// <summary>
        /// The vector from p2 to p1.
        /// </summary>
        public static Vector3d operator -(Point3d p1, Point3d p2)
        {
            return new Vector3d(p1.x - p2.x, p1.y - p2.y, p1.z - p2.z);
        }

        #endregion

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
    }
}
