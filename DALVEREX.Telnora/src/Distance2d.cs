/*
 * Computes the shortest distance between pairs of 2d shapes: circles, segments, arcs, polygons and
 * regions. Each basic pair first asks Intersect2d whether the shapes meet and returns 0 if so;
 * otherwise it compares a few candidate distances. Compound shapes reduce to basic pairs: ArcArc
 * sends linear arcs to SegmentSegment or ArcSegment, polygon methods loop over edges, and region
 * methods loop over polygons and call PolyPoly.
 */
using System;

namespace DALVEREX.Telnora
{
    public static class Distance2d
    {
        public static double CircleSegment(ICircular2d c, Line2d l)
        {
            // Overlapping means no distance
            if (Intersect2d.CircleSegment(c, l).Count > 0) return 0;
            // p is the foot of the perpendicular from the center onto the infinite line through l,
            // so nl runs at right angles to l.
            Point2d p = l.ClosestPointInfinite(c.Center);
            Line2d nl = new Line2d(c.Center, p);
            // Ends on opposite sides of nl mean the foot p lies between them, inside the segment.
            Side s1 = nl.Side(l.Start);
            Side s2 = nl.Side(l.End);
            // When both ends are inside, the end farthest from the center lies nearest the
            // boundary, which is why the minimum of r - d is taken.
            double cr = c.Radius;
            // Without a crossing both ends are outside the circle, or both inside.
            bool outside = c.Center.Distance(l.Start) > cr;
            if (outside && s1 != s2) return nl.Length - c.Radius;
            // Otherwise the end nearer to the center is the closest point of the segment.
            else if (outside) return Math.Min(c.Center.Distance(l.Start), c.Center.Distance(l.End)) - c.Radius;
            else return Math.Min(c.Radius - c.Center.Distance(l.Start), c.Radius - c.Center.Distance(l.End));
        }

        public static double CircleCircle(ICircular2d c1, ICircular2d c2)
        {
            // Overlapping means no distance
            if (Intersect2d.CircleCircle(c1, c2).Count > 0) return 0;
            // l is the distance between the centers.
            double l = Calc.Hypot(c1.Center.x - c2.Center.x, c1.Center.y - c2.Center.y);
            // Apart circles give the gap l - r1 - r2. Otherwise one circle lies inside the other;
            // for example, r1 = 5, r2 = 1 and l = 2 give 5 - (2 + 1) = 2.
            if (l > c1.Radius + c2.Radius) return l - c1.Radius - c2.Radius;
            else
                if (c1.Radius < c2.Radius) return c2.Radius - (l + c1.Radius);
                else return c1.Radius - (l + c2.Radius);
        }

        public static double SegmentSegment(Line2d seg1, Line2d seg2)
        {
            Point2d res;
            if (Intersect2d.SegmentSegment(seg1, seg2, out res)) return 0;
            // With no crossing, the closest pair always includes an endpoint of one segment, so
            // four endpoint-to-segment distances are enough.
            return Calc.Min(seg2.Distance(seg1.Start), seg2.Distance(seg1.End), seg1.Distance(seg2.Start), seg1.Distance(seg2.End));
        }

        public static double ArcSegment(Arc2d a, Line2d l)
        {
            if (Intersect2d.ArcSegment(a, l).Count > 0) return 0;
            Point2d p, o;
            Point2d o1 = a.Center;
            // line runs from the arc center to the foot of the perpendicular on l's infinite line.
            Line2d line = new Line2d(o1, l.ClosestPointInfinite(o1));
            // If that foot is within the segment and the arc crosses this radial line, the
            // crossing p gives the distance straight to the foot.
            if (line.Side(l.Start) != line.Side(l.End) && Intersect2d.ArcSegment(a, line, out p, out o) > 0)
                return p.Distance(line.End);
            // Boundary answers are impossible here
            return Calc.Min(a.Start.Distance(l.ClosestPoint(a.Start)), a.End.Distance(l.ClosestPoint(a.End)), l.Start.Distance(a.ClosestPoint(l.Start)), l.End.Distance(a.ClosestPoint(l.End)));
        }

        public static double ArcArc(Arc2d a1, Arc2d a2, bool checkZeroIntersect = true)
        {
            // Linear arcs carry no curvature and are measured as plain segments.
            bool a1l = a1.Linear;
            bool a2l = a2.Linear;
            if (a1l && a2l) return SegmentSegment(Line2d.CreateFromArc(a1), Line2d.CreateFromArc(a2));
            else if (a1l && !a2l) return ArcSegment(a2, Line2d.CreateFromArc(a1));
            else if (!a1l && a2l) return ArcSegment(a1, Line2d.CreateFromArc(a2));
            else
            {
                Point2d p, o;
                if (checkZeroIntersect && Intersect2d.ArcArc(a1, a2, out p, out o) > 0) return 0;
                // General algroithm: Project vector between center points, if all projected points
                // lies on the two arcs, use distance between centers - the two radiuses
                double dir = a1.Center.Angle(a2.Center);
                // The direction between centers must fall inside the sweep of a1, and its reverse
                // inside the sweep of a2, for the closest points to lie on the center line.
                if (Calc.IsAngleBetween(dir, a1.StartAngle, a1.EndAngle, a1.Direction) && Calc.IsAngleBetween(dir + Math.PI, a2.StartAngle, a2.EndAngle, a2.Direction))
                {
                    double cd = a1.Center.Distance(a2.Center) - (a1.Radius + a2.Radius);
                    // A negative cd means the circles overlap or nest, so the endpoint distances
                    // are used.
                    if (cd >= 0) return cd;
                }
                // If projecting arcs, they ain't matching, the minimum is connecting two end-ponits of the arcs
                return Calc.Min(a1.Distance(a2.Start), a1.Distance(a2.End), a2.Distance(a1.Start), a2.Distance(a1.End));
            }
        }

        public static double PolyPoly(Poly2d p1, Poly2d p2)
        {
            // Brute force: loop all edge pairs, keep the minimum (0 if any edges intersect)
            if (p1.EdgeCount == 0 || p2.EdgeCount == 0)
                throw new Exception("Distance2d.PolyPoly() called for empty polygon");
            double result = double.PositiveInfinity;
            for (int i = 0; i < p1.EdgeCount; i++)
            {
                Arc2d a1 = p1.Arc(i);
                for (int j = 0; j < p2.EdgeCount; j++)
                {
                    double r = ArcArc(a1, p2.Arc(j));
                    if (r < result)
                    {
                        result = r;
                    }
                }
            }
            return result;
        }

        public static double PolySegment(Poly2d p, Line2d seg)
        {
            // A polygon with no edges skips the loop and returns double.MaxValue.
            double d = double.MaxValue;
            foreach (Arc2d a in p)
            {
                double d2;
                if (a.Linear) d2 = SegmentSegment(Line2d.CreateFromArc(a), seg);
                else d2 = ArcSegment(a, seg);

                if (d2 < d) d = d2;
            }
            return d;
        }

        public static double RegionPoly(Region2d region, Poly2d poly)
        {
            double min = double.MaxValue;
            // An empty region returns double.MaxValue; PolyPoly throws for an empty polygon.
            foreach (Poly2d p in region) min = Math.Min(PolyPoly(p, poly), min);
            return min;
        }

        public static double RegionRegion(Region2d region1, Region2d region2)
        {
            double min = double.MaxValue;
            // Each polygon of region1 is measured against every polygon of region2.
            foreach (Poly2d p in region1) min = Math.Min(RegionPoly(region2, p), min);
            return min;
        }
    }
}
