using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// A bulge segment: an arc from Start to End, or a straight segment when the bulge is 0.
    /// Bulge = tan(sweep/4), positive for counter-clockwise, negative for clockwise; ±1 is a
    /// half circle. Parameters run from 0 at Start to 1 at End, proportional to the length.
    /// </summary>
    public class Arc2d : Geometry2d, ICircular2d
    {
        private Point2d start, end;
        private double bulge;

        #region Constructors
        /// <summary>
        /// Empty arc at the origin; Start, End and Bulge are set later.
        /// </summary>
        public Arc2d()
        {
            start = new Point2d();
            end = new Point2d();
            bulge = 0.0;
        }

        /// <summary>
        /// Arc between copies of the two points with the given bulge.
        /// </summary>
        public Arc2d(Point2d _start, Point2d _end, double _bulge)
        {
            start = new Point2d(_start.x, _start.y);
            end = new Point2d(_end.x, _end.y);
            bulge = _bulge;
        }

        /// <summary>
        /// Arc from (x1,y1) to (x2,y2) with the given bulge.
        /// </summary>
        public Arc2d(double x1, double y1, double x2, double y2, double _bulge)
        {
            start = new Point2d(x1, y1);
            end = new Point2d(x2, y2);
            bulge = _bulge;
        }

        /// <summary>
        /// Copy constructor; copies the tag too.
        /// </summary>
        public Arc2d(Arc2d a) : base(a)
        {
            start = new Point2d(a.start.x, a.start.y);
            end = new Point2d(a.end.x, a.end.y);
            bulge = a.bulge;
        }

        /// <summary>
        /// Arc through three points. When 'on' lies within tol of the line start-end the result
        /// is straight (bulge 0).
        /// </summary>
        public static Arc2d Create3p(Point2d start, Point2d on, Point2d end, double tol)
        {
            if (new Line2d(start, end).DistanceInfinite(on) <= tol)
                return new Arc2d(start, end, 0.0);
            Vector2d ms = start - on;
            Vector2d me = end - on;
            // The inscribed angle at 'on' is half of the angle the rest of the circle spans, so
            // the sweep through 'on' is 2(π - inscribed).
            double inscribed = Math.Abs(Math.Atan2(ms.Cross(me), ms.DotProduct(me)));
            double b = Math.Tan((Math.PI - inscribed) / 2.0);
            // A counter-clockwise arc bulges to the right of its chord.
            if (on.Side(start, end, 0.0) == DALVEREX.Telnora.Side.Left)
                b = -b;
            return new Arc2d(start, end, b);
        }

        /// <summary>
        /// Arc through three points, straight when they are collinear within Calc.Epsilon.
        /// </summary>
        public static Arc2d Create3p(Point2d start, Point2d on, Point2d end)
        {
            return Create3p(start, on, end, Calc.Epsilon);
        }

        /// <summary>
        /// Arc about center from start to end, turning in the given direction.
        /// </summary>
        public static Arc2d CreateCSE(Point2d center, Point2d start, Point2d end, Direction dir)
        {
            if (dir == Direction.Linear)
                return new Arc2d(start, end, 0.0);
            double sweep = Calc.AngularDifferance(center.Angle(start), center.Angle(end), dir);
            // Both angles normalise into [0, 2π], so a difference of a full turn is none.
            if (sweep >= Calc.TwoPI) sweep -= Calc.TwoPI;
            double b = Math.Tan(sweep / 4.0);
            return new Arc2d(start, end, dir == Direction.CW ? -b : b);
        }

        /// <summary>
        /// Arc from start to end whose direction of travel at start is startTangent.
        /// </summary>
        public static Arc2d CreateSED(Point2d start, Point2d end, double startTangent)
        {
            // StartTangent = chord angle - signed sweep / 2, so the signed sweep is twice the
            // turn from the tangent to the chord.
            double d = Calc.NormalizeAngle(start.Angle(end) - startTangent);
            if (d > Math.PI) d -= Calc.TwoPI;
            return new Arc2d(start, end, Math.Tan(d / 2.0));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Start point. Setting it moves only the point; the bulge is kept.
        /// </summary>
        public Point2d Start { get { return start; } set { start = new Point2d(value.x, value.y); } }

        /// <summary>
        /// End point. Setting it moves only the point; the bulge is kept.
        /// </summary>
        public Point2d End { get { return end; } set { end = new Point2d(value.x, value.y); } }

        public double Bulge { get { return bulge; } set { bulge = value; } }

        public double X1 { get { return start.x; } }
        public double Y1 { get { return start.y; } }
        public double X2 { get { return end.x; } }
        public double Y2 { get { return end.y; } }

        /// <summary>
        /// True for a straight segment (bulge 0).
        /// </summary>
        public bool Linear { get { return Math.Abs(bulge) < 1e-10; } }

        public Direction Direction
        {
            get
            {
                if (Linear) return Direction.Linear;
                return bulge > 0.0 ? Direction.CCW : Direction.CW;
            }
        }

        /// <summary>
        /// Unsigned included angle, 4·atan(|bulge|); 0 for a straight segment.
        /// </summary>
        public double SweepAngle { get { return Linear ? 0.0 : 4.0 * Math.Atan(Math.Abs(bulge)); } }

        private double Chord { get { return start.Distance(end); } }

        /// <summary>
        /// Radius, chord·(1+b²)/(4|b|). Setting it scales the arc about its center.
        /// </summary>
        public double Radius
        {
            get
            {
                if (Linear) return double.PositiveInfinity;
                return Chord * (1.0 + bulge * bulge) / (4.0 * Math.Abs(bulge));
            }
            set
            {
                double r = Radius;
                if (Linear || r == 0.0) return;
                Point2d c = Center;
                start.Scale(value / r, c);
                end.Scale(value / r, c);
            }
        }

        /// <summary>
        /// Center of the carrier circle; the chord midpoint for a straight segment. Setting it
        /// moves the arc.
        /// </summary>
        public Point2d Center
        {
            get
            {
                double c = Chord;
                Point2d mid = new Point2d((start.x + end.x) / 2.0, (start.y + end.y) / 2.0);
                if (Linear || c == 0.0) return mid;
                // Unit normal to the right of the chord.
                double rx = (end.y - start.y) / c, ry = -(end.x - start.x) / c;
                // The arc's middle lies bulge·chord/2 to the right of the chord; the center is a
                // radius back from it.
                double s = bulge * c / 2.0;
                double r = Radius * Math.Sign(bulge);
                return new Point2d(mid.x + rx * (s - r), mid.y + ry * (s - r));
            }
            set
            {
                Point2d c = Center;
                Translate(value.x - c.x, value.y - c.y);
            }
        }

        /// <summary>
        /// Polar angle of Start about Center.
        /// </summary>
        public double StartAngle { get { return Center.Angle(start); } }

        /// <summary>
        /// Polar angle of End about Center.
        /// </summary>
        public double EndAngle { get { return Center.Angle(end); } }

        /// <summary>
        /// Direction angle of travel at Start.
        /// </summary>
        public double StartTangent
        {
            get { return Calc.NormalizeAngle(start.Angle(end) - SignedSweep / 2.0); }
        }

        /// <summary>
        /// Direction angle of travel at End.
        /// </summary>
        public double EndTangent
        {
            get { return Calc.NormalizeAngle(start.Angle(end) + SignedSweep / 2.0); }
        }

        private double SignedSweep { get { return bulge < 0 ? -SweepAngle : SweepAngle; } }

        /// <summary>
        /// Length along the arc (the chord when straight).
        /// </summary>
        public double Length
        {
            get
            {
                if (Linear) return Chord;
                return Radius * SweepAngle;
            }
        }

        /// <summary>
        /// Point at parameter 0.5.
        /// </summary>
        public Point2d MidPoint { get { return Eval(0.5); } }

        /// <summary>
        /// Unsigned area between the chord and the arc.
        /// </summary>
        public double SegmentArea
        {
            get
            {
                if (Linear) return 0.0;
                double r = Radius, th = SweepAngle;
                return r * r / 2.0 * (th - Math.Sin(th));
            }
        }

        /// <summary>
        /// Tight bounding box, including the circle's extreme points inside the sweep.
        /// </summary>
        public override Extents2d Extents
        {
            get
            {
                Extents2d e = new Extents2d(start, end);
                if (Linear) return e;
                Point2d c = Center;
                double r = Radius;
                for (int q = 0; q < 4; q++)
                {
                    double a = q * Calc.HalfPI;
                    if (Calc.IsAngleBetween(a, StartAngle, EndAngle, Direction))
                        e.Append(c.Polar(a, r));
                }
                return e;
            }
        }
        #endregion

        #region Evaluation
        /// <summary>
        /// Point at parameter t (0 = Start, 1 = End), proportional to the length.
        /// </summary>
        public Point2d Eval(double t)
        {
            if (Linear)
                return new Point2d(start.x + t * (end.x - start.x), start.y + t * (end.y - start.y));
            return Center.Polar(StartAngle + SignedSweep * t, Radius);
        }

        /// <summary>
        /// Point at parameter t, with the direction angle of travel there.
        /// </summary>
        public Point2d Eval(double t, out double tangent)
        {
            if (Linear)
                tangent = start.Angle(end);
            else
                tangent = Calc.NormalizeAngle(StartTangent + SignedSweep * t);
            return Eval(t);
        }

        /// <summary>
        /// Direction angle of travel at a point on the arc.
        /// </summary>
        public double Tangent(Point2d p)
        {
            if (Linear) return start.Angle(end);
            double a = Center.Angle(p);
            return Calc.NormalizeAngle(bulge > 0 ? a + Calc.HalfPI : a - Calc.HalfPI);
        }

        /// <summary>
        /// Parameter of a point on or near the carrier circle (the projection for a straight
        /// segment). Points off the span get values below 0 or above 1, whichever end is
        /// nearer in angle.
        /// </summary>
        public double Param(Point2d p)
        {
            if (Linear)
                return new Line2d(start, end).Param(p);
            double th = SweepAngle;
            if (th == 0.0) return 0.0;
            double t = Calc.AngularDifferance(StartAngle, Center.Angle(p), Direction) / th;
            double full = Calc.TwoPI / th;
            if (t > 1.0 && t > (1.0 + full) / 2.0)
                t -= full;
            return t;
        }

        /// <summary>
        /// Maps a parameter beyond the end, on the rest of the circle, to the same point
        /// measured backwards from the start.
        /// </summary>
        public double ReinterpretParameter(double t)
        {
            if (Linear) return t;
            return t - Calc.TwoPI / SweepAngle;
        }

        /// <summary>
        /// True if a point of the carrier circle (or line) lies within the arc's span, ends
        /// included. The test is on the angle alone, with no tolerance: BSweep snaps points and
        /// counts on a point just outside the span being outside.
        /// </summary>
        public bool IsCirclePointOnArc(Point2d p)
        {
            if (Linear)
            {
                double t = new Line2d(start, end).Param(p);
                return t >= 0.0 && t <= 1.0;
            }
            return Calc.IsAngleBetween(Center.Angle(p), StartAngle, EndAngle, Direction);
        }

        /// <summary>
        /// Nearest point on the arc.
        /// </summary>
        public Point2d ClosestPoint(Point2d p)
        {
            if (Linear)
                return new Line2d(start, end).ClosestPoint(p);
            Point2d c = Center;
            if (c.SquaredDistance(p) > 0.0)
            {
                double a = c.Angle(p);
                if (Calc.IsAngleBetween(a, StartAngle, EndAngle, Direction))
                    return c.Polar(a, Radius);
            }
            return p.SquaredDistance(start) <= p.SquaredDistance(end) ? new Point2d(start) : new Point2d(end);
        }

        public override double Distance(Point2d p)
        {
            return ClosestPoint(p).Distance(p);
        }

        /// <summary>
        /// True if p lies inside the circular segment, the area between the chord and the arc:
        /// within the circle and on the side of the chord that the arc bulges to. A straight
        /// segment encloses no area.
        /// </summary>
        public bool SegmentContains(Point2d p)
        {
            if (Linear)
                return false;
            double r = Radius;
            if (Center.SquaredDistance(p) > r * r)
                return false;
            // A counter-clockwise arc bulges to the right of its chord.
            return p.Side(start, end, 0.0) == (bulge > 0 ? DALVEREX.Telnora.Side.Right : DALVEREX.Telnora.Side.Left);
        }

        /// <summary>
        /// x of the arc at height y, for an arc monotone in y.
        /// </summary>
        public double GetX(double y)
        {
            if (Linear)
                return Calc.GetX(start, end, y);
            Point2d c = Center;
            double r = Radius;
            double dy = y - c.y;
            double dx = Math.Sqrt(Math.Max(0.0, r * r - dy * dy));
            Point2d p1 = new Point2d(c.x - dx, y);
            Point2d p2 = new Point2d(c.x + dx, y);
            return Distance(p1) <= Distance(p2) ? p1.x : p2.x;
        }

        /// <summary>
        /// Centroid of the circular segment between chord and arc (the chord midpoint when
        /// straight).
        /// </summary>
        public Point2d Centroid()
        {
            Point2d mid = new Point2d((start.x + end.x) / 2.0, (start.y + end.y) / 2.0);
            if (Linear) return mid;
            double r = Radius, th = SweepAngle;
            double s = Math.Sin(th / 2.0);
            double d = 4.0 * r * s * s * s / (3.0 * (th - Math.Sin(th)));
            Point2d c = Center;
            return c.Polar(c.Angle(MidPoint), d);
        }
        #endregion

        #region Editing
        /// <summary>
        /// Swap Start and End and negate the bulge.
        /// </summary>
        public void Reverse()
        {
            Point2d t = start;
            start = end;
            end = t;
            bulge = -bulge;
        }

        /// <summary>
        /// The other arc of the circle between the same ends: opposite direction, sweep 2π
        /// minus this one.
        /// </summary>
        public Arc2d Complement()
        {
            Arc2d ret = new Arc2d(this);
            if (!Linear)
                ret.bulge = -1.0 / bulge;
            return ret;
        }

        /// <summary>
        /// Move Start along the carrier circle to p, keeping Center, End and direction.
        /// A straight segment just gets the new start.
        /// </summary>
        public void SetStart(Point2d p)
        {
            if (!Linear)
            {
                Point2d c = Center;
                double sweep = Calc.AngularDifferance(c.Angle(p), EndAngle, Direction);
                double b = Math.Tan(sweep / 4.0);
                bulge = bulge < 0 ? -b : b;
            }
            start = new Point2d(p.x, p.y);
        }

        /// <summary>
        /// Move End along the carrier circle to p, keeping Center, Start and direction.
        /// A straight segment just gets the new end.
        /// </summary>
        public void SetEnd(Point2d p)
        {
            if (!Linear)
            {
                Point2d c = Center;
                double sweep = Calc.AngularDifferance(StartAngle, c.Angle(p), Direction);
                double b = Math.Tan(sweep / 4.0);
                bulge = bulge < 0 ? -b : b;
            }
            end = new Point2d(p.x, p.y);
        }

        /// <summary>
        /// Split at parameter t into the parts [0,t] and [t,1]; both keep the tag.
        /// </summary>
        public void Split(double t, out Arc2d a1, out Arc2d a2)
        {
            Point2d p = Eval(t);
            double b1 = 0.0, b2 = 0.0;
            if (!Linear)
            {
                double th = SweepAngle;
                b1 = Math.Tan(th * t / 4.0);
                b2 = Math.Tan(th * (1.0 - t) / 4.0);
                if (bulge < 0)
                {
                    b1 = -b1;
                    b2 = -b2;
                }
            }
            a1 = new Arc2d(start, p, b1);
            a2 = new Arc2d(p, end, b2);
            a1.Tag = a2.Tag = Tag;
        }

        /// <summary>
        /// Split at parameter t; returns the two parts.
        /// </summary>
        public List<Arc2d> Split(double t)
        {
            Arc2d a1, a2;
            Split(t, out a1, out a2);
            return new List<Arc2d> { a1, a2 };
        }

        /// <summary>
        /// Split at several parameters (clamped to 0..1, taken in ascending order); returns one
        /// part more than parameters were given, zero-length parts included, all with the tag.
        /// </summary>
        public List<Arc2d> Split(List<double> ts)
        {
            List<double> sorted = new List<double>(ts);
            sorted.Sort();
            sorted.Add(1.0);
            List<Arc2d> ret = new List<Arc2d>();
            double th = SignedSweep;
            double prev = 0.0;
            Point2d p0 = start;
            foreach (double tt in sorted)
            {
                double t = Calc.Clamp(tt, prev, 1.0);
                Point2d p1 = t >= 1.0 ? end : Eval(t);
                Arc2d a = new Arc2d(p0, p1, Linear ? 0.0 : Math.Tan(th * (t - prev) / 4.0));
                a.Tag = Tag;
                ret.Add(a);
                p0 = p1;
                prev = t;
            }
            return ret;
        }

        /// <summary>
        /// Parallel arc moved by d to the right of the direction of travel (outwards of a
        /// counter-clockwise arc). Where the radius would become negative the arc turns inside
        /// out through the center.
        /// </summary>
        public Arc2d Offset(double d)
        {
            Arc2d ret;
            if (Linear)
            {
                Line2d l = new Line2d(start, end).Offset(d);
                ret = new Arc2d(l.Start, l.End, 0.0);
            }
            else
            {
                Point2d c = Center;
                double r = Radius;
                double nr = bulge > 0 ? r + d : r - d;
                Point2d s = new Point2d(start);
                Point2d e = new Point2d(end);
                s.Scale(nr / r, c);
                e.Scale(nr / r, c);
                ret = new Arc2d(s, e, bulge);
            }
            ret.Tag = Tag;
            return ret;
        }

        /// <summary>
        /// Like Offset, but an arc whose radius would reach zero or below collapses to a
        /// zero-length arc at its center instead of turning inside out.
        /// </summary>
        public Arc2d Offset2(double d)
        {
            if (!Linear && (bulge > 0 ? Radius + d : Radius - d) <= 0.0)
            {
                Point2d c = Center;
                Arc2d ret = new Arc2d(c, c, 0.0);
                ret.Tag = Tag;
                return ret;
            }
            return Offset(d);
        }
        #endregion

        #region Flatten
        /// <summary>
        /// Appends a polyline within tol of the arc to dst. Inside puts the vertices on the arc
        /// (chords inside), Outside puts the polyline outside the arc (tangent edges), Optimal
        /// splits the error evenly between both sides. addStart and addEnd say whether Start and End themselves
        /// are appended.
        /// </summary>
        public void Flatten(Poly2d dst, double tol, FlattenMode mode, bool addStart, bool addEnd)
        {
            if (addStart)
                dst.Add(new Point2d(start));
            if (!Linear)
            {
                int n = Segments(tol, mode, 0.0);
                Point2d c = Center;
                double r = Radius, a0 = StartAngle, step = SignedSweep / n;
                double half = Math.Abs(step) / 2.0;
                if (mode == FlattenMode.Inside)
                {
                    for (int k = 1; k < n; k++)
                        dst.Add(c.Polar(a0 + step * k, r));
                }
                else
                {
                    // The vertices sit between the points of tangency (Outside), or at the radius
                    // where the chords dip inside as far as the vertices stick out (Optimal).
                    double rr = mode == FlattenMode.Outside ? r / Math.Cos(half) : 2.0 * r / (1.0 + Math.Cos(half));
                    for (int k = 0; k < n; k++)
                        dst.Add(c.Polar(a0 + step * (k + 0.5), rr));
                }
            }
            if (addEnd)
                dst.Add(new Point2d(end));
        }

        /// <summary>
        /// Open polyline from Start to End within tol of the arc.
        /// </summary>
        public Poly2d Flatten(double tol, FlattenMode mode)
        {
            Poly2d ret = new Poly2d();
            Flatten(ret, tol, mode, true, true);
            return ret;
        }

        /// <summary>
        /// Open polyline from Start to End with vertices on the arc, within tol and turning at
        /// most maxDeltaAngle per edge.
        /// </summary>
        public Poly2d Flatten(double tol, double maxDeltaAngle)
        {
            Poly2d ret = new Poly2d();
            ret.Add(new Point2d(start));
            if (!Linear)
            {
                int n = Segments(tol, FlattenMode.Inside, maxDeltaAngle);
                Point2d c = Center;
                double r = Radius, a0 = StartAngle, step = SignedSweep / n;
                for (int k = 1; k < n; k++)
                    ret.Add(c.Polar(a0 + step * k, r));
            }
            ret.Add(new Point2d(end));
            return ret;
        }

        /// <summary>
        /// Number of edges needed to keep within tol in the given mode.
        /// </summary>
        private int Segments(double tol, FlattenMode mode, double maxDeltaAngle)
        {
            double r = Radius, th = SweepAngle;
            double delta;
            if (tol <= 0.0)
                delta = 0.0;
            else if (mode == FlattenMode.Inside)
                delta = 2.0 * Math.Acos(Math.Max(-1.0, 1.0 - tol / r));
            else if (mode == FlattenMode.Outside)
                delta = 2.0 * Math.Acos(r / (r + tol));
            else
                delta = 4.0 * Math.Atan(Math.Sqrt(tol / r));
            // Vertices off the arc need edges well under a half turn.
            if (mode != FlattenMode.Inside && delta > Calc.HalfPI)
                delta = Calc.HalfPI;
            if (maxDeltaAngle > 0.0 && delta > maxDeltaAngle)
                delta = maxDeltaAngle;
            if (delta <= 0.0 || double.IsNaN(delta))
                return 10000;
            return (int)Math.Max(1.0, Math.Min(10000.0, Math.Ceiling(th / delta - 1e-9)));
        }
        #endregion

        #region Sweeping
        /// <summary>
        /// Interpolates direction vectors, given in the arc plane's frame (z along the plane
        /// normal), along the arc so that they turn with it: v2 is taken back into the start
        /// frame by the whole sweep, the two are blended there and the result is turned by the
        /// part of the sweep reached at t. With swingTilt the blend is made on the turn about z
        /// (swing), the angle out of the plane (tilt) and the length separately instead of
        /// linearly. normalUp says whether the plane normal points along +z in that frame.
        /// </summary>
        public Vector3d InterpolateVectors(Vector3d v1, Vector3d v2, double t, bool swingTilt, bool normalUp)
        {
            double sweep = normalUp ? SignedSweep : -SignedSweep;
            Vector3d b = RotateZ(v2, -sweep);
            Vector3d res;
            if (swingTilt)
            {
                double l1 = v1.Length, l2 = b.Length;
                double s1 = Math.Atan2(v1.y, v1.x), s2 = Math.Atan2(b.y, b.x);
                double ds = s2 - s1;
                if (ds > Math.PI) ds -= Calc.TwoPI;
                if (ds < -Math.PI) ds += Calc.TwoPI;
                double t1 = l1 > 0 ? Math.Asin(Calc.Clamp(v1.z / l1, -1, 1)) : 0.0;
                double t2 = l2 > 0 ? Math.Asin(Calc.Clamp(b.z / l2, -1, 1)) : 0.0;
                double s = s1 + ds * t, tilt = t1 + (t2 - t1) * t, l = l1 + (l2 - l1) * t;
                res = new Vector3d(Math.Cos(s) * Math.Cos(tilt) * l, Math.Sin(s) * Math.Cos(tilt) * l, Math.Sin(tilt) * l);
            }
            else
                res = v1 + (b - v1) * t;
            return RotateZ(res, sweep * t);
        }

        private static Vector3d RotateZ(Vector3d v, double angle)
        {
            double co = Math.Cos(angle), si = Math.Sin(angle);
            return new Vector3d(v.x * co - v.y * si, v.x * si + v.y * co, v.z);
        }
        #endregion

        #region Geometry2d
        /// <summary>
        /// Transforms both ends; a mirroring matrix reverses the turning sense.
        /// </summary>
        public override void Transform(Matrix2d matrix)
        {
            start.Transform(matrix);
            end.Transform(matrix);
            if (matrix.IsMirroring())
                bulge = -bulge;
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
            bulge = -bulge;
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
            poly.Add(start, bulge);
            poly.Add(end);
            Region2d ret = new Region2d();
            ret.AddRaw(poly);
            return ret;
        }

        public override string ToString()
        {
            return start.ToString() + " - " + end.ToString() + " bulge=" + Utilities.FormatReal(bulge);
        }
        #endregion
    }
}
