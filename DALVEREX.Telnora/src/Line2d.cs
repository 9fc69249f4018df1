using System;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// A line segment from Start to End. Unless a name says Infinite, members work on the
    /// segment itself.
    /// </summary>
    public class Line2d : Geometry2d
    {
        private Point2d start, end;

        #region Constructors
        /// <summary>
        /// Segment from (0,0) to (0,0); derived classes set the ends.
        /// </summary>
        public Line2d()
        {
            start = new Point2d();
            end = new Point2d();
        }

        /// <summary>
        /// Segment between copies of the two points.
        /// </summary>
        public Line2d(Point2d _start, Point2d _end)
        {
            start = new Point2d(_start);
            end = new Point2d(_end);
        }

        /// <summary>
        /// Segment from (x1,y1) to (x2,y2).
        /// </summary>
        public Line2d(double x1, double y1, double x2, double y2)
        {
            start = new Point2d(x1, y1);
            end = new Point2d(x2, y2);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Line2d(Line2d l) : base(l)
        {
            start = new Point2d(l.start);
            end = new Point2d(l.end);
        }

        /// <summary>
        /// The chord of an arc, from its start to its end.
        /// </summary>
        public static Line2d CreateFromArc(Arc2d a)
        {
            Line2d ret = new Line2d(a.Start, a.End);
            ret.Tag = a.Tag;
            return ret;
        }
        #endregion

        #region Properties
        public Point2d Start { get { return start; } set { start = value; } }
        public Point2d End { get { return end; } set { end = value; } }
        public double X1 { get { return start.x; } }
        public double Y1 { get { return start.y; } }
        public double X2 { get { return end.x; } }
        public double Y2 { get { return end.y; } }
        public double DX { get { return end.x - start.x; } }
        public double DY { get { return end.y - start.y; } }

        public double Length { get { return start.Distance(end); } }

        /// <summary>
        /// Direction angle from Start to End in [0, 2π).
        /// </summary>
        public double Angle { get { return start.Angle(end); } }

        public Point2d MidPoint
        {
            get { return new Point2d((start.x + end.x) / 2.0, (start.y + end.y) / 2.0); }
        }

        public override Extents2d Extents
        {
            get { return new Extents2d(start, end); }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Point at parameter t, Start at 0 and End at 1; t is not clamped.
        /// </summary>
        public Point2d Eval(double t)
        {
            return new Point2d(start.x + t * DX, start.y + t * DY);
        }

        /// <summary>
        /// Parameter of the projection of p onto the line, not clamped. 0 for a zero-length
        /// segment.
        /// </summary>
        public double Param(Point2d p)
        {
            double dx = DX, dy = DY;
            double l2 = dx * dx + dy * dy;
            if (l2 == 0.0) return 0.0;
            return ((p.x - start.x) * dx + (p.y - start.y) * dy) / l2;
        }

        /// <summary>
        /// Foot of the perpendicular from p on the infinite line.
        /// </summary>
        public Point2d ClosestPointInfinite(Point2d p)
        {
            return Eval(Param(p));
        }

        /// <summary>
        /// Nearest point on the segment.
        /// </summary>
        public Point2d ClosestPoint(Point2d p)
        {
            return Eval(Calc.Clamp(Param(p), 0.0, 1.0));
        }

        /// <summary>
        /// Distance to the segment.
        /// </summary>
        public override double Distance(Point2d p)
        {
            return ClosestPoint(p).Distance(p);
        }

        /// <summary>
        /// Distance to the infinite line (unsigned).
        /// </summary>
        public double DistanceInfinite(Point2d p)
        {
            return ClosestPointInfinite(p).Distance(p);
        }

        /// <summary>
        /// x where the infinite line reaches height y; Start.x for a horizontal line.
        /// </summary>
        public double GetX(double y)
        {
            return Calc.GetX(start, end, y);
        }

        /// <summary>
        /// Side of p relative to the directed line Start-End.
        /// </summary>
        public Side Side(Point2d p)
        {
            return p.Side(start, end, 0.0);
        }

        /// <summary>
        /// Parallel copy, moved by d to the right of the direction Start-End (to the left for
        /// negative d).
        /// </summary>
        public Line2d Offset(double d)
        {
            double len = Length;
            Line2d ret = new Line2d(this);
            if (len == 0.0) return ret;
            double ox = DY / len * d, oy = -DX / len * d;
            ret.Translate(ox, oy);
            return ret;
        }

        /// <summary>
        /// Swap Start and End.
        /// </summary>
        public void Reverse()
        {
            Point2d t = start;
            start = end;
            end = t;
        }

        public override void Transform(Matrix2d matrix)
        {
            start.Transform(matrix);
            end.Transform(matrix);
        }

        public override void Translate(double dx, double dy)
        {
            start.Translate(dx, dy);
            end.Translate(dx, dy);
        }

        public override void Mirror(Point2d p1, Point2d p2)
        {
            start.Mirror(p1, p2);
            end.Mirror(p1, p2);
        }

        public override void Scale(double fac)
        {
            start.Scale(fac);
            end.Scale(fac);
        }

        public override void Scale(double fac, Point2d scale_center)
        {
            start.Scale(fac, scale_center);
            end.Scale(fac, scale_center);
        }

        public override void Rotate(double angle)
        {
            start.Rotate(angle);
            end.Rotate(angle);
        }

        public override void Rotate(double angle, Point2d rot_center)
        {
            start.Rotate(angle, rot_center);
            end.Rotate(angle, rot_center);
        }

        public override Region2d ToRegion(double tol)
        {
            Poly2d poly = new Poly2d();
            poly.Add(start);
            poly.Add(end);
            Region2d ret = new Region2d();
            ret.AddRaw(poly);
            return ret;
        }

        public override string ToString()
        {
            return start.ToString() + " - " + end.ToString();
        }
        #endregion
    }
}
