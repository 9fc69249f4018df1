using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Point in 2D space. A mutable reference type: the coordinates are public fields and
    /// the transforms work in place.
    /// </summary>
    public class Point2d : Geometry2d, IPosition2d, IComparable, IComparable<Point2d>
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
        /// A new point at (0,0) on every call, since points are mutable.
        /// </summary>
        public static Point2d Origo { get { return new Point2d(0, 0); } }

        #region Constructors
        /// <summary>
        /// Point at (0,0).
        /// </summary>
        public Point2d()
        {
            x = y = 0;
        }

        /// <summary>
        /// Point constructor.
        /// </summary>
        public Point2d(double _x, double _y)
        {
            x = _x;
            y = _y;
        }

        /// <summary>
        /// Copy constructor, copies the tag too.
        /// </summary>
        public Point2d(Point2d p) : base(p)
        {
            x = p.x;
            y = p.y;
        }
        #endregion

        /// <summary>
        /// IPosition2d x-coordinate.
        /// </summary>
        public double X { get { return x; } }
        /// <summary>
        /// IPosition2d y-coordinate.
        /// </summary>
        public double Y { get { return y; } }

        #region Functions
        /// <summary>
        /// Direction angle of the vector from this point to another, in [0, 2π).
        /// </summary>
        public double Angle(Point2d to)
        {
            double a = Math.Atan2(to.y - y, to.x - x);
            if (a < 0) a += Calc.TwoPI;
            return a;
        }

        /// <summary>
        /// New point at a given angle and distance from this one.
        /// </summary>
        public Point2d Polar(double angle, double dist)
        {
            return new Point2d(x + Math.Cos(angle) * dist, y + Math.Sin(angle) * dist);
        }

        /// <summary>
        /// Euclidean distance.
        /// </summary>
        public override double Distance(Point2d p)
        {
            return Math.Sqrt(SquaredDistance(p));
        }

        /// <summary>
        /// Squared euclidean distance.
        /// </summary>
        public double SquaredDistance(Point2d p)
        {
            double dx = p.x - x, dy = p.y - y;
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// True if the distance to p is within tol.
        /// </summary>
        public bool Equals(Point2d p, double tol)
        {
            return SquaredDistance(p) <= tol * tol;
        }

        /// <summary>
        /// The candidate nearest to this point, null for no candidates.
        /// </summary>
        public Point2d ClosestPoint(IEnumerable<Point2d> candidates)
        {
            Point2d best = null;
            double bestd = double.MaxValue;
            foreach (Point2d p in candidates)
            {
                double d = SquaredDistance(p);
                if (d < bestd)
                {
                    bestd = d;
                    best = p;
                }
            }
            return best;
        }

        /// <summary>
        /// Sweep order: y first, then x.
        /// </summary>
        public int CompareTo(Point2d p)
        {
            if (y < p.y) return -1;
            if (y > p.y) return 1;
            if (x < p.x) return -1;
            if (x > p.x) return 1;
            return 0;
        }

        int IComparable.CompareTo(object obj)
        {
            return CompareTo((Point2d)obj);
        }

        public override void Transform(Matrix2d m)
        {
            double _x = x;
            x = m.m00 * _x + m.m01 * y + m.m02;
            y = m.m10 * _x + m.m11 * y + m.m12;
        }

        public override void Translate(double dx, double dy)
        {
            x += dx;
            y += dy;
        }

        /// <summary>
        /// Reflects the point in place across the line p1-p2.
        /// </summary>
        public override void Mirror(Point2d p1, Point2d p2)
        {
            double dx = p2.x - p1.x, dy = p2.y - p1.y;
            double l2 = dx * dx + dy * dy;
            if (l2 == 0.0) return;
            double t = ((x - p1.x) * dx + (y - p1.y) * dy) / l2;
            double fx = p1.x + t * dx, fy = p1.y + t * dy;
            x = 2 * fx - x;
            y = 2 * fy - y;
        }

        public override void Scale(double fac)
        {
            x *= fac;
            y *= fac;
        }

        public override void Scale(double fac, Point2d scale_center)
        {
            x = scale_center.x + (x - scale_center.x) * fac;
            y = scale_center.y + (y - scale_center.y) * fac;
        }

        /// <summary>
        /// Rotate counter-clockwise about the origin.
        /// </summary>
        public override void Rotate(double angle)
        {
            double co = Math.Cos(angle), si = Math.Sin(angle);
            double _x = x;
            x = _x * co - y * si;
            y = _x * si + y * co;
        }

        public override void Rotate(double angle, Point2d rot_center)
        {
            double cx = rot_center.x, cy = rot_center.y;
            x -= cx;
            y -= cy;
            Rotate(angle);
            x += cx;
            y += cy;
        }

        public override Extents2d Extents
        {
            get { return new Extents2d(x, y, x, y); }
        }

        public override Region2d ToRegion(double tol)
        {
            Poly2d poly = new Poly2d();
            poly.Add(new Point2d(x, y));
            Region2d ret = new Region2d();
            ret.AddRaw(poly);
            return ret;
        }

        public override string ToString()
        {
            return "(" + Utilities.FormatReal(x) + ", " + Utilities.FormatReal(y) + ")";
        }
        #endregion

        #region Operators
        /// <summary>
        /// Vector from b to a.
        /// </summary>
        public static Vector2d operator -(Point2d a, Point2d b)
        {
            return new Vector2d(a.x - b.x, a.y - b.y);
        }

        public static Point2d operator +(Point2d p, Vector2d v)
        {
            return new Point2d(p.x + v.x, p.y + v.y);
        }

        public static Point2d operator +(Point2d a, Point2d b)
        {
            return new Point2d(a.x + b.x, a.y + b.y);
        }

        public static Point2d operator *(double f, Point2d p)
        {
            return new Point2d(p.x * f, p.y * f);
        }

        public static bool operator <(Point2d a, Point2d b)
        {
            return a.CompareTo(b) < 0;
        }

        public static bool operator >(Point2d a, Point2d b)
        {
            return a.CompareTo(b) > 0;
        }
        #endregion
    }
}
