using System.Collections.Generic;

namespace DALVEREX.Telnora {
    /// <summary>
    /// Intersection routines for arcs, segments and circles.
    /// </summary>
    public static class Intersect2d {
        private const double SegParamMin = 0;
        private const double SegParamMax = 1;

        #region Ellipse2d intersections
        /// <summary>
        /// Intersection between an ellipse and a line.
        /// </summary>
        /// <param name="e">the ellipse</param>
        /// <param name="line">the line</param>
        /// <returns>The intersection points</returns>
        public static List<Point2d> EllipseLine(Ellipse2d e, Line2d line) {
            // The line is copied because it is transformed in place.
            Line2d l = new Line2d(line);
            List<Point2d> res = new List<Point2d>();
            // The ellipse is mapped onto the unit circle at the origin, so the line is intersected
            // with that circle and the hits are mapped back with the inverse matrix.
            Matrix2d m = e.UnitCircleMatrix;
            l.Transform(m);
            List<Point2d> ints = CircleLine(new Circle2d(0, 0, 1), l);
            bool arc = e.IsArc();
            m = m.Inverse;
            foreach (Point2d p in ints) {
                p.Transform(m);
                if (arc) {
                    // For an elliptical arc, only points inside its angular range are kept.
                    if (e.IsEllipsePointOnArc(p)) res.Add(p);
                } else res.Add(p);
            }
            return res;
        }

        /// <summary>
        /// Intersection between an ellipse and a segment.
        /// </summary>
        /// <param name="e">the ellipse</param>
        /// <param name="l">the segment</param>
        /// <returns>The intersection points</returns>
        public static List<Point2d> EllipseSegment(Ellipse2d e, Line2d l) {
            List<Point2d> pts = EllipseLine(e, l);
            List<Point2d> res = new List<Point2d>();
            double t;
            foreach(Point2d p in pts) {
                // The parameter runs from 0 at Start to 1 at End; endpoint hits are kept here,
                // unlike CircleSegment, which drops them.
                t = l.Param(p);
                if (t >= SegParamMin && t <= SegParamMax) res.Add(p);
            }
            return res;
        }
        #endregion

        #region Line2d intersections
        /// <summary>
        /// SegmentSegment intersection.
        /// </summary>
        /// <param name="l1">first segment of the intersection.</param>
        /// <param name="l2">second segment of the intersection.</param>
        /// <param name="res">the output point, if an intersection was found.</param>
        public static bool SegmentSegment(Line2d l1, Line2d l2, out Point2d res) {
            // Cross-product determinant of the two direction vectors; near zero means the segments
            // are parallel or degenerate and no single point exists.
            double a = l1.Start.x * (l2.End.y - l2.Start.y) +
                            l1.End.x * (l2.Start.y - l2.End.y) +
                            l2.End.x * (l1.End.y - l1.Start.y) +
                            l2.Start.x * (l1.Start.y - l1.End.y);
            if (System.Math.Abs(a) > 1e-6) {
                // s is the parameter along l1; the open bound excludes hits exactly at l1's
                // endpoints, while t along l2 below includes its endpoints.
                double s = (l1.Start.x * (l2.End.y - l2.Start.y) +
                             l2.Start.x * (l1.Start.y - l2.End.y) +
                             l2.End.x * (l2.Start.y - l1.Start.y)) / a;
                if (s > 0 && s < 1) {
                    double t = -(l1.Start.x * (l2.Start.y - l1.End.y) +
                                  l1.End.x * (l1.Start.y - l2.Start.y) +
                                  l2.Start.x * (l1.End.y - l1.Start.y)) / a;
                    if (t >= 0 && t <= 1) {
                        // The point is rebuilt from s on l1, so it lies exactly on the first
                        // segment.
                        res = new Point2d(
                            l1.Start.x + s * (l1.End.x - l1.Start.x),
                            l1.Start.y + s * (l1.End.y - l1.Start.y));
                        return true;
                    }
                }
            }
            res = null;
            return false;
        }

        /// <summary>
        /// Segment-segment intersection.
        /// </summary>
        /// <param name="l1">The first part of the intersection</param>
        /// <param name="l2">The second part of the intersection</param>
        public static List<Point2d> SegmentSegment(Line2d l1, Line2d l2) {
            List<Point2d> res = new List<Point2d>();
            Point2d p;
            if (SegmentSegment(l1, l2, out p)) res.Add(p);
            return res;
        }

        /// <summary>
        /// Segment-line intersection point.
        /// </summary>
        /// <param name="seg">the segment</param>
        /// <param name="line">the line</param>
        /// <param name="res">the point, if found</param>
        public static bool SegmentLine(Line2d seg, Line2d line, out Point2d res) {
            double a = seg.Start.x * (line.End.y - line.Start.y) +
                            seg.End.x * (line.Start.y - line.End.y) +
                            line.End.x * (seg.End.y - seg.Start.y) +
                            line.Start.x * (seg.Start.y - seg.End.y);
            if (System.Math.Abs(a) > 1e-6) {
                // Only the segment parameter s is bounded; the line extends without limit, so t is
                // computed but not checked.
                double s = (seg.Start.x * (line.End.y - line.Start.y) +
                             line.Start.x * (seg.Start.y - line.End.y) +
                             line.End.x * (line.Start.y - seg.Start.y)) / a;
                if (s > 0 && s < 1) {
                    double t = -(seg.Start.x * (line.Start.y - seg.End.y) +
                                  seg.End.x * (seg.Start.y - line.Start.y) +
                                  line.Start.x * (seg.End.y - seg.Start.y)) / a;
                    res = new Point2d(
                            seg.Start.x + s * (seg.End.x - seg.Start.x),
                            seg.Start.y + s * (seg.End.y - seg.Start.y));
                    return true;
                }
            }
            res = null;
            return false;
        }

        /// <summary>
        /// SegmentLine intersection.
        /// </summary>
        /// <param name="seg">the first part of the intersection.</param>
        /// <param name="line">the second part of the intersection.</param>
        public static List<Point2d> SegmentLine(Line2d seg, Line2d line) {
            List<Point2d> res = new List<Point2d>();
            Point2d p;
            if (SegmentLine(seg, line, out p)) res.Add(p);
            return res;
        }

        /// <summary>
        /// Line-Line interseciton.
        /// </summary>
        /// <param name="l1">First line of the intersection.</param>
        /// <param name="l2">Second line of the intersection.</param>
        /// <param name="res">Intersection point.</param>
        public static bool LineLine(Line2d l1, Line2d l2, out Point2d res) {
            // Same determinant as SegmentSegment; with no parameter bounds, any non-parallel pair
            // yields a point, possibly far outside both segments.
            double a = l1.Start.x * (l2.End.y - l2.Start.y) +
                            l1.End.x * (l2.Start.y - l2.End.y) +
                            l2.End.x * (l1.End.y - l1.Start.y) +
                            l2.Start.x * (l1.Start.y - l1.End.y);
            if (System.Math.Abs(a) > 1e-6) {
                double s = (l1.Start.x * (l2.End.y - l2.Start.y) +
                             l2.Start.x * (l1.Start.y - l2.End.y) +
                             l2.End.x * (l2.Start.y - l1.Start.y)) / a;
                res = new Point2d(
                        l1.Start.x + s * (l1.End.x - l1.Start.x),
                        l1.Start.y + s * (l1.End.y - l1.Start.y));
                return true;
            } else {
                res = null;
                return false;
            }
        }

        /// <summary>
        /// LineLine intersection.
        /// </summary>
        /// <param name="l1">first line.</param>
        /// <param name="l2">second line.</param>
        public static List<Point2d> LineLine(Line2d l1, Line2d l2) {
            List<Point2d> res = new List<Point2d>();
            Point2d p;
            if (LineLine(l1, l2, out p)) res.Add(p);
            return res;
        }

        /// <summary>
        /// LineLine parametric intersection.
        /// </summary>
        /// <remarks>The line is assumed to extend to infinity.</remarks>
        /// <param name="l1">first line of the intersection.</param>
        /// <param name="l2">second line of the intersection.</param>
        /// <param name="param1">parameter at first intersection point.</param>
        /// <param name="param2">parameter at second intersection point.</param>
        /// <returns>success value</returns>
        public static bool LineLineParametric(Line2d l1, Line2d l2, out double param1, out double param2) {
            // s is the parameter on l1 and t on l2, each 0 at Start and 1 at End; on failure both
            // are 0, so the return value must be checked first.
            double a = l1.Start.x * (l2.End.y - l2.Start.y) +
                            l1.End.x * (l2.Start.y - l2.End.y) +
                            l2.End.x * (l1.End.y - l1.Start.y) +
                            l2.Start.x * (l1.Start.y - l1.End.y);
            if (System.Math.Abs(a) > 1e-6) {
                double s = (l1.Start.x * (l2.End.y - l2.Start.y) +
                             l2.Start.x * (l1.Start.y - l2.End.y) +
                             l2.End.x * (l2.Start.y - l1.Start.y)) / a;
                double t = -(l1.Start.x * (l2.Start.y - l1.End.y) +
                              l1.End.x * (l1.Start.y - l2.Start.y) +
                              l2.Start.x * (l1.End.y - l1.Start.y)) / a;

                param1 = s;
                param2 = t;
                return true;
            } else {
                param1 = 0;
                param2 = 0;
                return false;
            }
        }
        #endregion

        #region Circle2d intersections
        /// <summary>
        /// Intersection between two circles.
        /// </summary>
        /// <param name="l">the first circle.</param>
        /// <param name="k">the second circle.</param>
        public static List<Point2d> CircleCircle(ICircular2d l, ICircular2d k) {
            Point2d c1 = l.Center;
            Point2d c2 = k.Center;
            List<Point2d> res = new List<Point2d>();
            Point2d p1, p2;
            int n = CircleCircle(c1.x, c1.y, l.Radius, c2.x, c2.y, k.Radius, out p1, out p2);
            if (n > 0) res.Add(p1);
            if (n > 1) res.Add(p2);
            return res;
        }

        /// <summary>
        /// CircleCircle intersection test.
        /// Algorithm in "Graphics Gems", Academic Press, 1990 (cf. "Graphics Gems Obvious..")
        /// </summary>
        /// <param name="xl">x component of the first circle's center.</param>
        /// <param name="yl">y component of the first circle's center.</param>
        /// <param name="rl">radius of the first circle.</param>
        /// <param name="xk">x component of the second circle's center.</param>
        /// <param name="yk">y component of the second circle's center.</param>
        /// <param name="rk">radius of the second circle.</param>
        /// <param name="res1">first result point</param>
        /// <param name="res2">second result point</param>
        /// <returns>the number of intersections found (0, 1 or 2).</returns>
        public static int CircleCircle(double xl, double yl, double rl,
            double xk, double yk, double rk, out Point2d res1, out Point2d res2) {
            // The squared radii are stored crosswise: lr2 holds rk squared and kr2 holds rl
            // squared; DR and SR below use them in that order.
            double lr2 = rk * rk;
            double kr2 = rl * rl;
            double xkl = xl - xk;
            double ykl = yl - yk;
            double D = xkl * xkl + ykl * ykl;
            // Centers closer than 1e-3 (squared distance below 1e-6) report no intersection, even
            // for identical circles.
            if (D < 1e-6) { // concentric circles, might be identical
                res1 = res2 = null;
                return 0;
            }

            double DR = kr2 - lr2;
            double SR = lr2 + kr2;
            // DET is proportional to the squared half-chord length; negative means the circles are
            // apart or one contains the other, near zero means they touch.
            double DET = 2 * SR * D - D * D - DR * DR;
            if (DET < -1e-6) {
                res1 = res2 = null;
                return 0;
            }

            // (Xn, Yn) is the foot of the common chord on the center line; the two points lie
            // perpendicular to it at a distance of half the chord.
            double R = .5 / D;
            double A = .5 - DR * R;
            double Xn = xkl * A + xk;
            double Yn = ykl * A + yk;
            if (DET < 1e-6) {
                res1 = new Point2d(Xn, Yn);
                res2 = null;
                return 1;
            }

            // Worked case: centers (0,0) and (2,0), both radius sqrt(2); D = 4, DR = 0, SR = 4,
            // DET = 16, giving points (1,1) and (1,-1).
            DET = R * System.Math.Sqrt(DET);
            double X1 = xkl * DET;
            double Y1 = ykl * DET;
            res1 = new Point2d(Xn - Y1, Yn + X1);
            res2 = new Point2d(Xn + Y1, Yn - X1);
            return 2;
        }

        /// <summary>
        /// CircleLine intersection test.
        /// </summary>
        /// <param name="xj">x component of the first circle's center.</param>
        /// <param name="yj">y component of the first circle's center.</param>
        /// <param name="rj">radius of the first circle.</param>
        /// <param name="x0">x component of the first line's start point.</param>
        /// <param name="y0">y component of the first line's start point.</param>
        /// <param name="x1">x component of the first line's end point.</param>
        /// <param name="y1">y component of the first line's end point.</param>
        /// <param name="t1">first result parameter</param>
        /// <param name="t2">second result parameter</param>
        /// <returns>the number of intersections found (0, 1 or 2).</returns>
        public static int CircleLineParametric(double xj, double yj, double rj,
                                                double x0, double y0,
                                                double x1, double y1, out double t1, out double t2) {
            // The line is taken as P(t) = (x0,y0) + t*(x1-x0, y1-y0), so t = 0 at the start and t
            // = 1 at the end.
            double a1 = x1 - x0;
            double a2 = y1 - y0;
            double a11 = a1 * a1;
            double a22 = a2 * a2;
            double a = a11 + a22;
            // A zero-length line has no direction, so it reports no intersection.
            if (a < 1e-12) {
                t1 = 0;
                t2 = 0;
                return 0;
            }

            double b1 = xj - x0;
            double b2 = yj - y0;
            // b12 is the cross product of the direction with the start-to-center vector; b is the
            // discriminant scaled by a, negative when the line misses the circle.
            double b12 = a1 * b2 - a2 * b1;
            double b = rj * rj * a - b12 * b12;
            if (b < -1e-12) {
                t1 = 0;
                t2 = 0;
                return 0;
            }

            double c = a1 * b1 + a2 * b2;
            // For a tangent line, only t1 holds the touching parameter; t2 is set to 0 and must be
            // ignored.
            if (b < 1e-12) {
                t1 = c / a;
                t2 = 0;
                return 1;
            }

            b = System.Math.Sqrt(b);
            // Example: unit circle at the origin, line (-2,0)-(2,0): a = 16, c = 32, b = 8, so t1
            // = 1.5 and t2 = 2.5, that is x = -1 and x = 1.
            double t = 1.0 / a;
            t1 = (c - b) * t;
            t2 = (c + b) * t;
            return 2;
        }

        /// <summary>
        /// CircleLine intersection parameter test.
        /// </summary>
        /// <param name="c">the circle.</param>
        /// <param name="l">the line.</param>
        /// <param name="t1">first result parameter</param>
        /// <param name="t2">second result parameter</param>
        /// <returns>the number of intersections found (0, 1 or 2).</returns>
        public static int CircleLineParametric(ICircular2d c, Line2d l, out double t1, out double t2) {
            Point2d cc = c.Center;
            return CircleLineParametric(cc.x, cc.y, c.Radius, l.X1, l.Y1, l.X2, l.Y2, out t1, out t2);
        }

        /// <summary>
        /// CircleLine intersection.
        /// </summary>
        /// <param name="c">the circle.</param>
        /// <param name="l">the line.</param>
        public static List<Point2d> CircleLine(ICircular2d c, Line2d l) {
            double t1, t2;
            List<Point2d> res = new List<Point2d>();
            int n = CircleLineParametric(c, l, out t1, out t2);
            // DX and DY are used as the same direction (End - Start) that the parameters were
            // computed against.
            if (n > 0) res.Add(new Point2d(l.X1 + l.DX * t1, l.Y1 + l.DY * t1));
            if (n > 1) res.Add(new Point2d(l.X1 + l.DX * t2, l.Y1 + l.DY * t2));
            return res;
        }

        /// <summary>
        /// Circle-segment intersection.
        /// </summary>
        /// <param name="c">the circle</param>
        /// <param name="l">the segment</param>
        public static List<Point2d> CircleSegment(ICircular2d c, Line2d l) {
            double t1, t2;
            int n = CircleLineParametric(c, l, out t1, out t2);
            List<Point2d> res = new List<Point2d>();
            // The bounds are exclusive, so a circle passing exactly through an endpoint of the
            // segment gives no point.
            if (n > 0 && t1 > SegParamMin && t1 < SegParamMax) res.Add(new Point2d(l.X1 + l.DX * t1, l.Y1 + l.DY * t1));
            if (n > 1 && t2 > SegParamMin && t2 < SegParamMax) res.Add(new Point2d(l.X1 + l.DX * t2, l.Y1 + l.DY * t2));
            return res;
        }
        #endregion

        #region Arc2d intersections
        /// <summary>
        /// Arc-line intersection.
        /// </summary>
        /// <param name="a">the arc to intersect with.</param>
        /// <param name="l">the line to intersect with.</param>
        public static List<Point2d> ArcLine(Arc2d a, Line2d l) {
            // A linear arc has a zero bulge, so it is handled as a straight segment.
            if (a.Linear)
                return SegmentLine(Line2d.CreateFromArc(a), l);
            else {
                List<Point2d> pts = CircleLine(a, l);
                List<Point2d> res = new List<Point2d>();
                foreach (Point2d p in pts) {
                    if (a.IsCirclePointOnArc(p)) res.Add(p);
                }
                return res;
            }
        }

        /// <summary>
        /// Arc-line intersection.
        /// </summary>
        /// <param name="a">the arc.</param>
        /// <param name="l">the line.</param>
        /// <param name="res1">the first intersection point, if found.</param>
        /// <param name="res2">the second intersection point, if found.</param>
        public static int ArcLine(Arc2d a, Line2d l, out Point2d res1, out Point2d res2) {
            List<Point2d> ints = ArcLine(a, l);
            if (ints.Count > 0)
                res1 = ints[0];
            else
                res1 = null;
            if (ints.Count > 1)
                res2 = ints[1];
            else
                res2 = null;
            return ints.Count;
        }

        /// <summary>
        /// Arc-segment intersection.
        /// </summary>
        /// <param name="a">the arc to intersect with.</param>
        /// <param name="l">the segment to intersect with.</param>
        public static List<Point2d> ArcSegment(Arc2d a, Line2d l) {
            if (a.Linear) 
                return SegmentSegment(Line2d.CreateFromArc(a), l); 
            else {
                Point2d c = a.Center;
                List<Point2d> pts = CircleSegment(a, l);
                List<Point2d> res = new List<Point2d>();
                foreach (Point2d p in pts) {
                    if (a.IsCirclePointOnArc(p)) res.Add(p);
                }
                return res;
            }
        }

        /// <summary>
        /// Arc-segment intersection.
        /// </summary>
        /// <param name="a">the arc.</param>
        /// <param name="l">the segment.</param>
        /// <param name="res1">the first intersection point, if found.</param>
        /// <param name="res2">the second intersection point, if found.</param>
        public static int ArcSegment(Arc2d a, Line2d l, out Point2d res1, out Point2d res2) {
            List<Point2d> ints = ArcSegment(a, l);
            if (ints.Count > 0)
                res1 = ints[0];
            else
                res1 = null;
            if (ints.Count > 1)
                res2 = ints[1];
            else
                res2 = null;
            return ints.Count;
        }

        /// <summary>
        /// Arc-arc intersection.
        /// </summary>
        /// <param name="a1">the first arc to intersect with.</param>
        /// <param name="a2">the second arc to intersect with.</param>
        public static List<Point2d> ArcArc(Arc2d a1, Arc2d a2) {
            if (a1.Linear) {
                if (a2.Linear)
                    return SegmentSegment(Line2d.CreateFromArc(a1), Line2d.CreateFromArc(a2));
                else
                    return ArcSegment(a2, Line2d.CreateFromArc(a1));
            } else if (a2.Linear)
                return ArcSegment(a1, Line2d.CreateFromArc(a2));
            else {
                List<Point2d> pts = CircleCircle(a1, a2);
                List<Point2d> res = new List<Point2d>();
                foreach (Point2d p in pts) {
                    // A point on both circles counts only if it falls within the angular span of
                    // both arcs.
                    if (a1.IsCirclePointOnArc(p) && a2.IsCirclePointOnArc(p)) res.Add(p);
                }
                return res;
            }
        }

        /// <summary>
        /// Arc-arc intersection.
        /// </summary>
        /// <param name="a1">The first arc to intersect with.</param>
        /// <param name="a2">The second arc to intersect with.</param>
        /// <param name="res1">The result intersection point, if found.</param>
        /// <param name="res2">The secod intersection point, if found.</param>
        public static int ArcArc(Arc2d a1, Arc2d a2, out Point2d res1, out Point2d res2) {
            List<Point2d> ints = ArcArc(a1, a2);
            if (ints.Count > 0)
                res1 = ints[0];
            else
                res1 = null;
            if (ints.Count > 1)
                res2 = ints[1];
            else
                res2 = null;
            return ints.Count;
        }

        /// <summary>
        /// Intersection of the carrier circles (or lines, for straight arcs) of two arcs, with
        /// no regard to the arcs' spans.
        /// </summary>
        /// <param name="a1">the first arc.</param>
        /// <param name="a2">the second arc.</param>
        public static List<Point2d> ArcArcInfiniteInfinite(Arc2d a1, Arc2d a2) {
            if (a1.Linear) {
                if (a2.Linear)
                    return LineLine(Line2d.CreateFromArc(a1), Line2d.CreateFromArc(a2));
                return CircleLine(a2, Line2d.CreateFromArc(a1));
            }
            if (a2.Linear)
                return CircleLine(a1, Line2d.CreateFromArc(a2));
            return CircleCircle(a1, a2);
        }

        /// <summary>
        /// Arc-circle intersection.
        /// </summary>
        /// <param name="a">the arc to intersect with.</param>
        /// <param name="c">the circle to intersect with.</param>
        public static List<Point2d> ArcCircle(Arc2d a, ICircular2d c) {
            // The circle is passed as the first argument because CircleSegment bounds only the
            // second argument.
            if (a.Linear) return CircleSegment(c, Line2d.CreateFromArc(a));
            else {
                List<Point2d> pts = CircleCircle(a, c);
                List<Point2d> res = new List<Point2d>();
                foreach (Point2d p in pts) {
                    if (a.IsCirclePointOnArc(p)) res.Add(p);
                }
                return res;
            }
        }
        #endregion

        #region Poly2d intersections
        /// <summary>
        /// Polygon-arc intersection.
        /// </summary>
        /// <param name="poly">the polygon to intersect with.</param>
        /// <param name="arc">the arc to intersect with.</param>
        /// <param name="res">the result intersections.</param>
        public static int PolyArc(Poly2d poly, Arc2d arc, List<Point2d> res) {
            // Each edge is tested separately, so a hit at a shared vertex of two edges can be
            // reported twice.
            int n = poly.EdgeCount;
            int ires = 0;
            Point2d p, q;
            for (int i = 0; i < n; i++) {
                Arc2d a = poly.Arc(i);
                int c = ArcArc(arc, a, out p, out q);
                if (c > 0) {
                    res.Add(p);
                    ires++;
                }
                if (c > 1) {
                    res.Add(q);
                    ires++;
                }
            }
            return ires;
        }

        /// <summary>
        /// Polygon-segment intersection.
        /// </summary>
        /// <param name="poly">the polygon to intersect with.</param>
        /// <param name="seg">the segment to intersect with.</param>
        /// <param name="res">the result intersections.</param>
        public static int PolySegment(Poly2d poly, Line2d seg, List<Point2d> res) {
            int n = poly.EdgeCount;
            int ires = 0;
            Point2d p, q;
            for (int i = 0; i < n; i++) {
                Arc2d a = poly.Arc(i);
                int c = ArcSegment(a, seg, out p, out q);
                if (c > 0) {
                    res.Add(p);
                    ires++;
                }
                if (c > 1) {
                    res.Add(q);
                    ires++;
                }
            }
            return ires;
        }

        /// <summary>
        /// Polygon-line intersection.
        /// </summary>
        /// <param name="poly">the polygon to intersect with.</param>
        /// <param name="line">the line to intersect with.</param>
        /// <param name="res">the result intersections.</param>
        public static int PolyLine(Poly2d poly, Line2d line, List<Point2d> res) {
            int n = poly.EdgeCount;
            int ires = 0;
            Point2d p, q;
            for (int i = 0; i < n; i++) {
                Arc2d a = poly.Arc(i);
                int c = ArcLine(a, line, out p, out q);
                if (c > 0) {
                    res.Add(p);
                    ires++;
                }
                if (c > 1) {
                    res.Add(q);
                    ires++;
                }
            }
            return ires;
        }
        #endregion

        #region Region2d intersections
        /// <summary>
        /// Polyarc intersection.
        /// </summary>
        /// <param name="region">the region.</param>
        /// <param name="arc">the arc.</param>
        /// <param name="res">the intersection points.</param>
        /// <returns>the number of intersections.</returns>
        public static int RegionArc(Region2d region, Arc2d arc, List<Point2d> res) {
            int n = region.Count;
            int ires = 0;
            for (int i = 0; i < n; i++) {
                ires += PolyArc(region[i], arc, res);
            }
            return ires;
        }

        /// <summary>
        /// The id is the group the edge was added with, so edges in the same group, such as the
        /// same polygon, are never tested against each other.
        /// </summary>
        private static PlaneSweepResult ArcSweepCallback(IExtents2d a, IExtents2d b, int ida, int idb, ref List<PlaneSweepIntersection> res) {
            if (ida == idb) return PlaneSweepResult.NoIntersectionsFound; // one object is no object
            Point2d p1;
            Point2d p2;
            // A failed cast yields null, so only Arc2d items may be added to the sweep.
            int c = ArcArc(a as Arc2d, b as Arc2d, out p1, out p2);
            if (p1 != null) res.Add(new PlaneSweepIntersection(p1, ida, idb));
            if (p2 != null) res.Add(new PlaneSweepIntersection(p2, ida, idb));
            return c == 0 ? PlaneSweepResult.NoIntersectionsFound : PlaneSweepResult.IntersectionsFound;
        }

        /// <summary>
        /// Polygon-polygon intersection. Plane Sweep method.
        /// </summary>
        /// <param name="a">the first polygon involved in the intersection.</param>
        /// <param name="b">the second polygon involved in the intersection.</param>
        public static List<Point2d> PolyPoly(Poly2d a, Poly2d b) {
            int n;
            PlaneSweep2d p = new PlaneSweep2d();
            List<Point2d> res = new List<Point2d>();
            n = a.EdgeCount;
            // Edges of a get id 0 and edges of b get id 1, so only crossings between the two
            // polygons are reported.
            for (int i = 0; i < n; i++) p.Add(a.Arc(i), 0);
            n = b.EdgeCount;
            for (int i = 0; i < n; i++) p.Add(b.Arc(i), 1);
            List<PlaneSweepIntersection> ints = new List<PlaneSweepIntersection>();
            p.Sweep(new PlaneSweepDelegate(ArcSweepCallback), ref ints);
            foreach (PlaneSweepIntersection pi in ints)
                res.Add(pi.Point);
            return res;
        }

        /// <summary>
        /// Region-region intersection.
        /// </summary>
        /// <param name="a">The first region involved in the intersection.</param>
        /// <param name="b">The second region involved in the intersection.</param>
        /// <param name="pts">The resulting intersection points.</param>
        public static int RegionRegion(Region2d a, Region2d b, List<Point2d> pts) {
            int n;
            PlaneSweep2d p = new PlaneSweep2d();
            // Every ring of a region shares one id, so crossings between rings of the same region
            // are not reported.
            for (int i = 0; i < a.Count; i++) {
                Poly2d pl = a[i];
                n = pl.EdgeCount;
                for (int j = 0; j < n; j++) {
                    p.Add(pl.Arc(j), 0);
                }
            }
            for (int i = 0; i < b.Count; i++) {
                Poly2d pl = b[i];
                n = pl.EdgeCount;
                for (int j = 0; j < n; j++) {
                    p.Add(pl.Arc(j), 1);
                }
            }
            List<PlaneSweepIntersection> ints = new List<PlaneSweepIntersection>();
            p.Sweep(new PlaneSweepDelegate(ArcSweepCallback), ref ints);
            foreach (PlaneSweepIntersection pi in ints)
                pts.Add(pi.Point);
            return ints.Count;
        }

        /// <summary>
        /// Region-poly intersection.
        /// </summary>
        /// <param name="a">the region.</param>
        /// <param name="b">the poly.</param>
        /// <param name="pts">the points list.</param>
        /// <returns>the number of intersections.</returns>
        public static int RegionPoly(Region2d a, Poly2d b, List<Point2d> pts) {
            int n;
            PlaneSweep2d p = new PlaneSweep2d();
            for (int i = 0; i < a.Count; i++) {
                Poly2d pl = a[i];
                n = pl.EdgeCount;
                for (int j = 0; j < n; j++) {
                    p.Add(pl.Arc(j), 0);
                }
            }
            n = b.EdgeCount;
            for (int j = 0; j < n; j++) {
                p.Add(b.Arc(j), 1);
            }
            List<PlaneSweepIntersection> ints = new List<PlaneSweepIntersection>();
            p.Sweep(new PlaneSweepDelegate(ArcSweepCallback), ref ints);
            // pts may be null when only the count is needed.
            if (pts != null)
                foreach (PlaneSweepIntersection pi in ints)
                    pts.Add(pi.Point);
            return ints.Count;
        }

        /// <summary>
        /// Region-line intersection.
        /// </summary>
        /// <param name="reg">the region.</param>
        /// <param name="line">the line.</param>
        /// <param name="res">the intersection points.</param>
        public static int RegionLine(Region2d reg, Line2d line, List<Point2d> res) {
            int ires = 0;
            for (int i = 0; i < reg.Count; i++) {
                ires += PolyLine(reg[i], line, res);
            }
            return ires;
        }

        /// <summary>
        /// Region-segment intersection.
        /// </summary>
        /// <param name="reg">the region.</param>
        /// <param name="segment">the segment.</param>
        /// <param name="res">the intersection points.</param>
        public static int RegionSegment(Region2d reg, Line2d segment, List<Point2d> res) {
            int ires = 0;
            for (int i = 0; i < reg.Count; i++) {
                ires += PolySegment(reg[i], segment, res);
            }
            return ires;
        }
        #endregion

        #region Poly2d circle/ellipse intersection.
        
        /// <summary>
        /// Polygon-circle intersection.
        /// </summary>
        /// <param name="poly">the polygon.</param>
        /// <param name="circle">the circle.</param>
        public static List<Point2d> PolyCircle(Poly2d poly, ICircular2d circle) {
            int n = poly.EdgeCount;
            List<Point2d> res2;
            List<Point2d> res = new List<Point2d>();
            for (int i = 0; i < n; i++) {
                Arc2d a = poly.Arc(i);
                res2 = ArcCircle(a, circle);
                res.AddRange(res2);
            }
            return res;
        }

        /// <summary>
        /// Region-circle intersection.
        /// </summary>
        /// <param name="reg">The region.</param>
        /// <param name="circle">The circle.</param>
        /// <returns>the number of intersections.</returns>
        public static int RegionCircle(Region2d reg, Circle2d circle) {
            // Only the number of points is returned; the points themselves are thrown away.
            int res = 0;
            List<Point2d> ips = new List<Point2d>();
            for (int i = 0; i < reg.Count; i++) {
                ips.AddRange(PolyCircle(reg[i], circle));
            }
            res = ips.Count;
            return res;
        }
        #endregion

        #region Poly2d Ellipse intersections

        /// <summary>
        /// Ellipse-ellipse intersection.
        /// </summary>
        /// <param name="e1">the first ellipse.</param>
        /// <param name="e2">the second ellipse.</param>
        public static List<Point2d> EllipseEllipse(Ellipse2d e1, Ellipse2d e2) {
            return ConicConic(e1.ToConic(), e2.ToConic());
        }

        /// <summary>
        /// Ellipse-circle intersection.
        /// </summary>
        /// <param name="e">the ellipse.</param>
        /// <param name="c">the circle.</param>
        public static List<Point2d> EllipseCircle(Ellipse2d e, ICircular2d c) {
            Ellipse2d e2 = new Ellipse2d(c.Center, c.Radius, c.Radius);
            return EllipseEllipse(e, e2);
        }

        /// <summary>
        /// Ellipse-arc intersection.
        /// </summary>
        /// <param name="e">the ellipse.</param>
        /// <param name="a">the arc.</param>
        public static List<Point2d> EllipseArc(Ellipse2d e, Arc2d a) {
            if (a.Linear) return EllipseSegment(e, Line2d.CreateFromArc(a));
            else {
                double r = a.Radius;
                Ellipse2d ele = null;
                // The ellipse angle range always runs counter-clockwise, so for a clockwise arc
                // the start and end angles are swapped to cover the same span.
                if (a.Direction == Direction.CCW)
                    ele = new Ellipse2d(a.Center, r, r, 0, a.StartAngle, a.EndAngle); 
                else
                    ele = new Ellipse2d(a.Center, r, r, 0, a.EndAngle, a.StartAngle);
                return EllipseEllipse(e, ele);
            }
        }

        /// <summary>
        /// Poly-ellipse intersection.
        /// </summary>
        /// <param name="poly">the polygon.</param>
        /// <param name="el">the ellipse.</param>
        public static List<Point2d> PolyEllipse(Poly2d poly, Ellipse2d el) {
            int n = poly.EdgeCount;
            List<Point2d> res = new List<Point2d>();
            for (int i = 0; i < n; i++) {
                Arc2d a = poly.Arc(i);
                res.AddRange(EllipseArc(el, a));
            }
            return res;
        }

        /// <summary>
        /// Coefficients are taken as A..F = x², xy, y², x, y, 1. The result is the resultant of the
        /// two conics eliminating x: a polynomial of degree 4 in y, with the highest power first.
        /// </summary>
        private static double[] BezOut(double[] e1, double[] e2) {
            double AB = e1[0] * e2[1] - e2[0] * e1[1];
            double AC = e1[0] * e2[2] - e2[0] * e1[2];
            double AD = e1[0] * e2[3] - e2[0] * e1[3];
            double AE = e1[0] * e2[4] - e2[0] * e1[4];
            double AF = e1[0] * e2[5] - e2[0] * e1[5];
            double BC = e1[1] * e2[2] - e2[1] * e1[2];
            double BE = e1[1] * e2[4] - e2[1] * e1[4];
            double BF = e1[1] * e2[5] - e2[1] * e1[5];
            double CD = e1[2] * e2[3] - e2[2] * e1[3];
            double DE = e1[3] * e2[4] - e2[3] * e1[4];
            double DF = e1[3] * e2[5] - e2[3] * e1[5];
            double BFpDE = BF + DE;
            double BEmCD = BE - CD;

            double[] rt = new double[] {
                AB * BC - AC * AC,
                AB * BEmCD + AD * BC - 2 * AC * AE,
                AB * BFpDE + AD * BEmCD - AE * AE - 2 * AC * AF,
                AB * DF + AD * BFpDE - 2 * AE * AF,
                AD * DF - AF * AF
            };
            return rt;
        }

        /// <summary>
        /// Conic section intersection.
        /// Algorithm based on polynomial implicit equations.
        /// </summary>
        /// <param name="con1">the first conic.</param>
        /// <param name="con2">the second conic.</param>
        public static List<Point2d> ConicConic(Conic2d con1, Conic2d con2) {
            // Both conics are moved so the midpoint of their centers sits at the origin, which
            // keeps the coefficients smaller; the offset is added back to each result.
            double x = 0;
            double y = 0;
            Point2d c1 = con1.Center;
            Point2d c2 = con2.Center;
            if (c1 != null) {
                if (c2 != null) {
                    x = (c1.x + c2.x) / 2;
                    y = (c1.y + c2.y) / 2;
                } else {
                    x = c1.x;
                    y = c1.y;
                }
            } else if (c2 != null) {
                x = c2.x;
                y = c2.y;
            }
            con1 = new Conic2d(con1);
            con2 = new Conic2d(con2);
            con1.Translate(-x, -y); // assuming no rotation, so the new center equals previous center.
            con2.Translate(-x, -y);
            double[] d1 = con1.GetEquation();
            double[] d2 = con2.GetEquation();
            double[] bz = BezOut(d1, d2);
            Polynomial p = Polynomial.Create(bz);
            Complex[] roots = p.Roots();
            // Swapping the x² with the y² term and the x with the y term exchanges the roles of x
            // and y, so the second resultant gives the x coordinates.
            Calc.Swap(ref d1[0], ref d1[2]);
            Calc.Swap(ref d1[3], ref d1[4]);
            Calc.Swap(ref d2[0], ref d2[2]);
            Calc.Swap(ref d2[3], ref d2[4]);
            bz = BezOut(d1, d2);
            p = Polynomial.Create(bz);
            Complex[] swappedRoots = p.Roots();

            List<Point2d> res = new List<Point2d>();
            List<double> xs = new List<double>();
            List<double> ys = new List<double>();

            foreach (Complex c in roots) {
                // Only roots with an imaginary part below 1e-6 count as real points.
                if (System.Math.Abs(c.Im) < 1e-6) ys.Add(c.Re);
            }
            foreach (Complex c in swappedRoots) {
                if (System.Math.Abs(c.Im) < 1e-6) xs.Add(c.Re);
            }

            // Each y is paired with the remaining x that best satisfies both conic equations; a
            // used x is removed so that it cannot be paired twice.
            for (int i = 0; i < ys.Count; i++) {
                double err = 0;
                int ind = -1;
                double ty = ys[i];
                for (int j = 0; j < xs.Count; j++) {
                    double tx = xs[j];
                    double err1 = con1.a * tx * tx + con1.b * tx * ty + con1.c * ty * ty + con1.d * tx + con1.e * ty + con1.f;
                    double err2 = con2.a * tx * tx + con2.b * tx * ty + con2.c * ty * ty + con2.d * tx + con2.e * ty + con2.f;
                    double err3 = System.Math.Abs(err1) + System.Math.Abs(err2);
                    if (ind < 0 || err3 < err) {
                        ind = j;
                        err = err3;
                    }
                }
                // When more y roots than x roots exist, the surplus y values are dropped.
                if (ind < 0) break;
                res.Add(new Point2d(xs[ind] + x, ys[i] + y));
                xs.RemoveAt(ind);
            }
            return res;
        }

        /// <summary>
        /// Ellipse-region intersection.
        /// </summary>
        /// <param name="region">the region.</param>
        /// <param name="e">the ellipse.</param>
        public static List<Point2d> RegionEllipse(Region2d region, Ellipse2d e) {
            int n = region.Count;
            List<Point2d> res = new List<Point2d>();
            for (int i = 0; i < n; i++) {
                res.AddRange(PolyEllipse(region[i], e));
            }
            return res;
        }

        #endregion
        #region Poly2d self intersections
        /// <summary>
        /// These statics pass the polygon's edge count and closed flag to the sweep callback, so
        /// concurrent calls to PolySelfIntersect would disturb each other.
        /// </summary>
        static int polyselfcount = 0;
        static bool polyselfclosed = false;

        /// <summary>
        /// Polygon self intersection test.
        /// </summary>
        /// <param name="pl">the polygon.</param>
        /// <param name="res">the list of result points.</param>
        /// <returns>the number of intersections.</returns>
        public static int PolySelfIntersect(Poly2d pl, List<Point2d> res) {
            polyselfcount = pl.EdgeCount;
            polyselfclosed = pl.Closed;
            PlaneSweep2d p = new PlaneSweep2d();
            // Each edge gets its own index as id, so every pair of distinct edges is tested and
            // index adjacency can be found in the callback.
            for (int i = 0; i < pl.EdgeCount; i++) p.Add(pl.Arc(i), i);
            List<PlaneSweepIntersection> pls = new List<PlaneSweepIntersection>();
            p.Sweep(new PlaneSweepDelegate(PolySelfSweepCallback), ref pls);
            foreach (PlaneSweepIntersection pli in pls) res.Add(pli.Point);
            return pls.Count;       
        }

        /// <summary>
        /// For self intersections, we actually need such bad filtering that we
        /// will be throwing away possible legit intersection points embedded in it.
        /// </summary>
        /// <param name="a">the first arc of the intersection.</param>
        /// <param name="b">the second arc of the intersection.</param>
        /// <param name="ida">the id of the first arc.</param>
        /// <param name="idb">the id of the second arc.</param>
        /// <param name="res">the result point list.</param>
        private static PlaneSweepResult PolySelfSweepCallback(IExtents2d a, IExtents2d b, int ida, int idb, ref List<PlaneSweepIntersection> res) {
            if (ida == idb) return PlaneSweepResult.NoIntersectionsFound; // one object is no object
            Arc2d arc1 = a as Arc2d;
            Arc2d arc2 = b as Arc2d;
            // The pair is ordered so that arc1 is the lower-indexed edge; nextarc marks
            // consecutive edges, which meet at their shared vertex by construction.
            bool nextarc = idb == ida + 1;
            if (ida > idb) {
                arc1 = b as Arc2d;
                arc2 = a as Arc2d;
                nextarc = ida == idb + 1;
            }
            // The last and first edges are adjacent only when the polygon is closed; then the last
            // edge is taken as arc1 so that its End meets arc2's Start.
            if ((idb == 0 && ida == polyselfcount - 1) || (ida == 0 && idb == polyselfcount - 1)) {
                if (ida == 0) {
                    arc1 = b as Arc2d;
                    arc2 = a as Arc2d;
                } else {
                    arc1 = a as Arc2d;
                    arc2 = b as Arc2d;
                }
                nextarc = polyselfclosed;
            }
            Point2d p1;
            Point2d p2;
            int c = ArcArc(arc1, arc2, out p1, out p2);
            int rc = res.Count;
            if (c > 0) {
                // Points within 1e-6 of any endpoint are dropped here; endpoint contacts are
                // instead handled by the distance checks below.
                if (p1.Distance(arc1.Start) > 1e-6 && 
                    p1.Distance(arc1.End) > 1e-6 && 
                    p1.Distance(arc2.Start) > 1e-6 && 
                    p1.Distance(arc2.End) > 1e-6) 
                        res.Add(new PlaneSweepIntersection(p1, ida, idb));
            }

            if (c > 1) {
                if (p2.Distance(arc1.Start) > 1e-6 && 
                    p2.Distance(arc1.End) > 1e-6 && 
                    p2.Distance(arc2.Start) > 1e-6 && 
                    p2.Distance(arc2.End) > 1e-6) 
                        res.Add(new PlaneSweepIntersection(p2, ida, idb));
            }
            // An endpoint lying on the other edge is reported as a touch. With exactly two edges,
            // the Start and End checks are skipped, since the two edges always share their
            // vertices.
            if (arc2.Distance(arc1.Start) <= 1e-6 && polyselfcount != 2)
                res.Add(new PlaneSweepIntersection(arc1.Start, ida, idb));
            // For consecutive edges, arc1.End and arc2.Start are the shared vertex, so they are
            // not reported.
            if (!nextarc && arc2.Distance(arc1.End) <= 1e-6)
                res.Add(new PlaneSweepIntersection(arc1.End, ida, idb));
            if (!nextarc && arc1.Distance(arc2.Start) <= 1e-6)
                res.Add(new PlaneSweepIntersection(arc2.Start, ida, idb));
            if (arc1.Distance(arc2.End) <= 1e-6 && polyselfcount != 2)
                res.Add(new PlaneSweepIntersection(arc2.End, ida, idb));

            // The result is reported by whether this call added any entries, not by the ArcArc
            // count, since that count can include filtered points.
            return res.Count == rc ? PlaneSweepResult.NoIntersectionsFound : PlaneSweepResult.IntersectionsFound;
        }
        #endregion
    }
}
