/*
 * Exercises the 2D geometry library through xUnit facts grouped by topic: points and vectors,
 * transforms, bulge arcs, polylines, regions, booleans, offsets and sweeps, intersections,
 * distances, triangulation, hulls, spatial indexes and font outlines. Each test builds small
 * shapes whose lengths, areas and crossing points can be worked out by hand, often with the Shapes
 * helpers. It then compares the library's results with those closed-form values to a stated number
 * of decimal places. The facts share no state; each one builds its own inputs, and a few check
 * that an operation leaves its input unchanged or stores a copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DALVEREX.Telnora;
using Xunit;

namespace Telnora.Tests
{
    /// <summary>
    /// Builders shared by the test classes. Each call returns a new closed polyline, so a test may
    /// reverse it, set a bulge or rotate it without affecting any other test.
    /// </summary>
    static class Shapes
    {
        /// <summary>
        /// Nodes go (x0,y0), (x1,y0), (x1,y1), (x0,y1), which is counter-clockwise when x0 &lt; x1
        /// and y0 &lt; y1. That gives the 2x2 square a positive area of 4, and tests that need a
        /// hole reverse the result.
        /// </summary>
        public static Poly2d Rect(double x0, double y0, double x1, double y1)
        {
            Poly2d p = new Poly2d();
            p.Add(x0, y0);
            p.Add(x1, y0);
            p.Add(x1, y1);
            p.Add(x0, y1);
            p.Closed = true;
            return p;
        }

        // Circle of radius r about (cx,cy) as two half-circle bulges, counter-clockwise.
        public static Poly2d Circle(double cx, double cy, double r)
        {
            Poly2d p = new Poly2d();
            // With bulge 1 on both nodes, each edge is a counter-clockwise half circle. The first
            // edge runs over the top from (cx+r,cy) to (cx-r,cy) and the closing edge returns
            // underneath, for length 2πr and area πr².
            p.Add(cx + r, cy, 1.0);
            p.Add(cx - r, cy, 1.0);
            p.Closed = true;
            return p;
        }

        /// <summary>
        /// Sums signed areas of closed outlines only, so a counter-clockwise outline adds, a
        /// clockwise hole subtracts and an open polyline adds nothing. A 10x10 outer square with a
        /// 2x2 hole gives 100 - 4 = 96.
        /// </summary>
        public static double Area(Region2d r)
        {
            return r.Polys.Where(p => p.Closed).Sum(p => p.SignedArea);
        }
    }

    public class PrimitivesTests
    {
        [Fact]
        public void PointDistanceAnglePolarAndOrder()
        {
            // From a to b is (3,4), a 3-4-5 triangle, so the distance is 5, the squared distance
            // 25 and the angle atan2(4,3).
            Point2d a = new Point2d(1, 1), b = new Point2d(4, 5);
            Assert.Equal(5.0, a.Distance(b), 12);
            Assert.Equal(25.0, a.SquaredDistance(b), 12);
            Assert.Equal(Math.Atan2(4, 3), a.Angle(b), 12);
            // Straight down from (4,5) to (4,0) is -π/2 by atan2, which the library reports as
            // 1.5π.
            Assert.Equal(1.5 * Math.PI, b.Angle(new Point2d(4, 0)), 12);   // angles are in [0, 2π)
            // Steps 2 units at angle π/2 from (1,1), landing on (1,3).
            Point2d p = a.Polar(Math.PI / 2, 2);
            Assert.Equal(1.0, p.x, 12);
            Assert.Equal(3.0, p.y, 12);
            // y first, then x
            var pts = new List<Point2d> { new Point2d(5, 1), new Point2d(0, 2), new Point2d(1, 1) };
            // (5,1) and (1,1) share y = 1, so they sort by x as 1 then 5. (0,2) comes last because
            // its y is larger, giving x values 1, 5, 0.
            pts.Sort();
            Assert.Equal(new[] { 1.0, 5.0, 0.0 }, pts.Select(q => q.x));
            // (9,0) is less than (0,1) because y decides before x.
            Assert.True(new Point2d(9, 0) < new Point2d(0, 1));
            // Side is taken against the directed line from (0,0) to (1,0): (0,1) lies left of
            // travel along +x and (0,-1) lies right.
            Assert.Equal(Side.Left, new Point2d(0, 1).Side(new Point2d(0, 0), new Point2d(1, 0)));
            Assert.Equal(Side.Right, new Point2d(0, -1).Side(new Point2d(0, 0), new Point2d(1, 0), 1e-6));
            // With tolerance 1e-6, a point 1e-9 off the line reports On rather than Left.
            Assert.Equal(Side.On, new Point2d(5, 1e-9).Side(new Point2d(0, 0), new Point2d(1, 0), 1e-6));
        }

        [Fact]
        public void TransformsThroughMatrix2d()
        {
            Point2d p = new Point2d(2, 0);
            // Rotating (2,0) by π/2 about (1,0) turns its offset (1,0) into (0,1), so the point
            // lands on (1,1).
            p.Transform(Matrix2d.CreateRotation(Math.PI / 2, new Point2d(1, 0)));
            Assert.Equal(1.0, p.x, 12);
            Assert.Equal(1.0, p.y, 12);
            // Scaling by 3 about (1,0) triples the offset (0,1) to (0,3), giving (1,3).
            p.Transform(Matrix2d.CreateScaling(3, new Point2d(1, 0)));
            Assert.Equal(1.0, p.x, 12);
            Assert.Equal(3.0, p.y, 12);
            // (1,3) moved by (-1,1) is (0,4).
            p.Transform(Matrix2d.CreateTranslation(-1, 1));
            Assert.Equal(0.0, p.x, 12);
            Assert.Equal(4.0, p.y, 12);
            // Reflection in y = x + 1 maps (x,y) to (y-1, x+1), so (0,4) goes to (3,1).
            p.Mirror(new Point2d(0, 1), new Point2d(1, 2));    // mirror in y = x + 1
            Assert.Equal(3.0, p.x, 12);
            Assert.Equal(1.0, p.y, 12);
            // vectors skip the translation
            Vector2d v = new Vector2d(1, 0);
            // Only the rotation part of the combined matrix reaches the vector, turning (1,0) into
            // (0,1).
            v.Transform(Matrix2d.CreateTranslation(5, 5) * Matrix2d.CreateRotation(Math.PI / 2));
            Assert.Equal(0.0, v.x, 12);
            Assert.Equal(1.0, v.y, 12);
            // a mirroring transform of an arc keeps its shape: the bulge changes sign
            Arc2d a = new Arc2d(new Point2d(1, 0), new Point2d(-1, 0), 1.0);
            // Flipping y maps the upper half circle onto the lower one with the same ends. The
            // turn becomes clockwise, so bulge 1 becomes -1 and the midpoint moves from y = 1 to y
            // = -1.
            a.Transform(Matrix2d.CreateScaling(1, -1));
            Assert.Equal(-1.0, a.Bulge);
            Assert.Equal(-1.0, a.MidPoint.y, 12);
        }

        [Fact]
        public void VectorAngles()
        {
            Vector2d x = new Vector2d(1, 0), y = new Vector2d(0, 1);
            // AngleCCW measures the counter-clockwise turn from this vector to the argument: x to
            // y is a quarter turn, and y to x is three quarters.
            Assert.Equal(Math.PI / 2, x.AngleCCW(y), 12);
            Assert.Equal(1.5 * Math.PI, y.AngleCCW(x), 12);
            // DiffrentialAngle is signed, negative for a clockwise turn, so y to x gives -π/2
            // where AngleCCW gave 1.5π.
            Assert.Equal(-Math.PI / 2, y.DiffrentialAngle(x), 12);
            // The 2D cross product 1*1 - 0*0 is 1, positive because y lies counter-clockwise of x.
            Assert.Equal(1.0, x.Cross(y), 12);
            // DirectionalWith requires the same direction, not only parallel: (2,0) matches x, but
            // the opposite (-2,0) does not.
            Assert.True(new Vector2d(2, 0).DirectionalWith(x, 1e-6));
            Assert.False(new Vector2d(-2, 0).DirectionalWith(x, 1e-6));
            Vector2d v = new Vector2d(3, 4);
            // Setting Length rescales and keeps the direction: (3,4) has length 5, so length 10
            // gives (6,8).
            v.Length = 10;
            Assert.Equal(6.0, v.x, 12);
            // Rotate270 is a quarter turn clockwise, (x,y) to (y,-x), so (6,8) becomes (8,-6).
            v.Rotate270();
            Assert.Equal(8.0, v.x, 12);
            Assert.Equal(-6.0, v.y, 12);
        }

        [Fact]
        public void LineSegmentAndInfiniteLine()
        {
            Line2d l = new Line2d(0, 0, 4, 0);
            Point2d p = new Point2d(6, 3);
            // Param is the projection as a fraction of the segment: (6,3) projects to x = 6 on a
            // segment of length 4, so 6/4 = 1.5, past the end.
            Assert.Equal(1.5, l.Param(p), 12);
            // ClosestPoint clamps to the end (4,0), while ClosestPointInfinite keeps the
            // projection at x = 6.
            Assert.Equal(4.0, l.ClosestPoint(p).x, 12);
            Assert.Equal(6.0, l.ClosestPointInfinite(p).x, 12);
            // The distance to the clamped end (4,0) is √(2² + 3²) = √13; the distance to the
            // infinite line is the perpendicular 3.
            Assert.Equal(Math.Sqrt(13), l.Distance(p), 12);
            Assert.Equal(3.0, l.DistanceInfinite(p), 12);
            // Travel runs along +x, so right of it is -y, and Y1 drops from 0 to -1.
            Line2d o = l.Offset(1);    // positive offset goes to the right of the direction
            Assert.Equal(-1.0, o.Y1, 12);
            // On the diagonal from (0,0) to (4,4), the value 2 maps to x = 2.
            Assert.Equal(2.0, new Line2d(0, 0, 4, 4).GetX(2), 12);
            // a zero-length segment has parameter 0 and the distance to its point
            Line2d z = new Line2d(1, 1, 1, 1);
            // This compares without tolerance, so the degenerate segment must give exactly 0.
            Assert.Equal(0.0, z.Param(p));
            Assert.Equal(new Point2d(1, 1).Distance(p), z.Distance(p), 12);
        }
    }

    /// <summary>
    /// Arcs use the bulge convention: the bulge is the tangent of a quarter of the sweep, positive
    /// for counter-clockwise. So tan(π/8) is a 90° turn and 1 is a half circle.
    /// </summary>
    public class ArcTests
    {
        // Quarter circle about the origin, radius 2, from (2,0) counter-clockwise to (0,2).
        static Arc2d Quarter() { return new Arc2d(new Point2d(2, 0), new Point2d(0, 2), Math.Tan(Math.PI / 8)); }

        [Fact]
        public void CenterRadiusLengthAndTangents()
        {
            // The chord from (2,0) to (0,2) is 2√2 long with a sweep of π/2, so the radius is 2√2
            // / (2 sin(π/4)) = 2 and the center is the origin.
            Arc2d a = Quarter();
            Assert.Equal(0.0, a.Center.x, 12);
            Assert.Equal(0.0, a.Center.y, 12);
            Assert.Equal(2.0, a.Radius, 12);
            Assert.Equal(Math.PI / 2, a.SweepAngle, 12);
            // Length is radius times sweep: 2 * π/2 = π.
            Assert.Equal(Math.PI, a.Length, 12);
            Assert.Equal(Direction.CCW, a.Direction);
            // Tangent angles follow travel: at (2,0) a counter-clockwise arc about the origin
            // heads straight up (π/2), and at (0,2) it heads along -x (π).
            Assert.Equal(Math.PI / 2, a.StartTangent, 12);
            Assert.Equal(Math.PI, a.EndTangent, 12);
            // Extents cover only the swept part of the circle: x from 0 to 2 and y up to 2, not
            // the full circle's -2..2.
            Extents2d e = a.Extents;
            Assert.Equal(2.0, e.Right, 12);
            Assert.Equal(2.0, e.Top, 12);
            Assert.Equal(0.0, e.Left, 12);
            // the clockwise arc back has its center on the same spot
            Arc2d b = new Arc2d(a);
            b.Reverse();
            Assert.Equal(Direction.CW, b.Direction);
            Assert.Equal(0.0, b.Center.x, 12);
            Assert.Equal(0.0, b.Center.y, 12);
            // a half circle (bulge 1) spans its chord as diameter
            Arc2d h = new Arc2d(new Point2d(0, 0), new Point2d(2, 0), -1.0);
            Assert.Equal(1.0, h.Radius, 12);
            Assert.Equal(1.0, h.MidPoint.y, 12);
        }

        [Fact]
        public void EvalParamAndSplit()
        {
            // Eval takes a fraction of the sweep: 0.5 is 45° at radius 2, giving (√2, √2). The
            // tangent there is 45° + 90° = 0.75π.
            Arc2d a = Quarter();
            Point2d m = a.Eval(0.5, out double tangent);
            Assert.Equal(Math.Sqrt(2), m.x, 12);
            Assert.Equal(Math.Sqrt(2), m.y, 12);
            Assert.Equal(0.75 * Math.PI, tangent, 12);
            // Param inverts Eval for points on the arc.
            Assert.Equal(0.25, a.Param(a.Eval(0.25)), 12);
            // Param keeps counting the angle past the ends instead of clamping. A circle point a
            // quarter turn before the start gets a negative value, and one past the end gets a
            // value above 1.
            Assert.True(a.Param(new Point2d(0, -2)) < 0);      // before the start
            Assert.True(a.Param(new Point2d(-2, 0)) > 1);      // after the end
            // The cuts are given out of order, yet the first part ends at Eval(0.25), so Split
            // orders them. Two cuts give three parts whose lengths add back to π.
            List<Arc2d> parts = a.Split(new List<double> { 0.75, 0.25 });
            Assert.Equal(3, parts.Count);
            Assert.Equal(a.Length, parts.Sum(p => p.Length), 12);
            Assert.Equal(a.Eval(0.25).x, parts[0].End.x, 12);
            // Every part keeps the original circle, centered at the origin.
            Assert.Equal(0.0, parts[2].Center.Distance(Point2d.Origo), 12);
            // through three points, and the arc about a center
            Arc2d c = Arc2d.Create3p(new Point2d(2, 0), m, new Point2d(0, 2));
            Assert.Equal(a.Bulge, c.Bulge, 12);
            // From center, start, end and direction: going clockwise from (2,0) to (0,2) takes the
            // long way, 3π/2.
            Arc2d d = Arc2d.CreateCSE(Point2d.Origo, new Point2d(2, 0), new Point2d(0, 2), Direction.CW);
            Assert.Equal(1.5 * Math.PI, d.SweepAngle, 12);
            // The complement goes the other way over the remaining π/2. Since tan(3π/8) =
            // 1/tan(π/8) and the signs differ, the product of the two bulges is -1.
            Assert.Equal(-1.0, d.Complement().Bulge * d.Bulge, 12);
            // Start, end and a sweep of π/2 give the quarter again.
            Arc2d s = Arc2d.CreateSED(new Point2d(2, 0), new Point2d(0, 2), Math.PI / 2);
            Assert.Equal(a.Bulge, s.Bulge, 12);
        }

        [Fact]
        public void OffsetSetStartAndClosestPoint()
        {
            Arc2d a = Quarter();
            // The radius grows from 2 to 3 while both ends move out along their radii, so sweep
            // and bulge stay the same.
            Arc2d o = a.Offset(1);    // right of travel: outward for a counter-clockwise arc
            Assert.Equal(3.0, o.Radius, 12);
            Assert.Equal(a.Bulge, o.Bulge, 12);
            Assert.Equal(1.0, a.Offset(-1).Radius, 12);
            // An offset of -3 would need radius 2 - 3 = -1, and Offset2 returns a zero-length arc
            // instead.
            Arc2d c = a.Offset2(-3);    // would turn inside out: collapses to the center
            Assert.Equal(0.0, c.Length, 12);
            Arc2d t = new Arc2d(a);
            // Moving the start to the 45° point keeps the end and the circle, which halves the
            // sweep to π/4.
            t.SetStart(a.Eval(0.5));
            Assert.Equal(Math.PI / 4, t.SweepAngle, 12);
            Assert.Equal(2.0, t.Radius, 12);
            // (3,3) lies on the 45° ray, so the nearest arc point is (√2, √2) at radius 2.
            Point2d cp = a.ClosestPoint(new Point2d(3, 3));
            Assert.Equal(Math.Sqrt(2), cp.x, 12);
            // (3,-1) lies below the start, outside the swept angle, so the nearest point is the
            // end (2,0), not a point on the full circle.
            Assert.Equal(new Point2d(2, 0).Distance(new Point2d(3, -1)), a.Distance(new Point2d(3, -1)), 12);
            // SegmentContains tests the region between the chord x + y = 2 and the arc. For
            // (1.6,1.0), x + y = 2.6 is past the chord and |p|² = 3.56 < 4. For (0.5,0.5), x + y =
            // 1 is on the center's side. For (1.9,1.9), |p|² = 7.22 > 4.
            Assert.True(a.SegmentContains(new Point2d(1.6, 1.0)));     // between chord and arc
            Assert.False(a.SegmentContains(new Point2d(0.5, 0.5)));    // the other side of the chord
            Assert.False(a.SegmentContains(new Point2d(1.9, 1.9)));    // outside the circle
            // (-2,0) lies on the circle, but at 180°, outside the 0..90° sweep.
            Assert.False(a.IsCirclePointOnArc(new Point2d(-2, 0)));
            // segment area and centroid of a half disk
            Arc2d h = new Arc2d(new Point2d(1, 0), new Point2d(-1, 0), 1.0);
            // For a half circle the segment is the half disk, with area π/2 at radius 1 and its
            // centroid 4r/(3π) above the diameter.
            Assert.Equal(Math.PI / 2, h.SegmentArea, 12);
            Assert.Equal(4.0 / (3 * Math.PI), h.Centroid().y, 12);
        }

        [Fact]
        public void ToleranceEdgesAndZeroLength()
        {
            // A bulge of 1e-12 counts as straight and 1e-6 does not, so the straightness threshold
            // lies between the two.
            Assert.True(new Arc2d(new Point2d(0, 0), new Point2d(1, 0), 1e-12).Linear);
            Assert.False(new Arc2d(new Point2d(0, 0), new Point2d(1, 0), 1e-6).Linear);
            Arc2d a = Quarter();
            // the ends count as on the arc, a circle point just before the start does not
            Assert.True(a.IsCirclePointOnArc(new Point2d(2, 0)));
            Assert.True(a.IsCirclePointOnArc(new Point2d(0, 2)));
            // Polar at -1e-7 radians from the center gives a circle point just clockwise of (2,0).
            Assert.False(a.IsCirclePointOnArc(new Point2d(0, 0).Polar(-1e-7, 2)));
            // a zero-length arc has no length and its only point is the nearest
            Arc2d z = new Arc2d(new Point2d(1, 1), new Point2d(1, 1), 0.5);
            Assert.Equal(0.0, z.Length, 12);
            // With both ends at (1,1), the distance to (1,2) is 1.
            Assert.Equal(1.0, z.Distance(new Point2d(1, 2)), 12);
            // splitting at the ends gives zero-length parts, so every parameter makes a cut
            List<Arc2d> parts = a.Split(new List<double> { 0.0, 1.0 });
            Assert.Equal(3, parts.Count);
            Assert.Equal(0.0, parts[0].Length, 12);
            Assert.Equal(a.Length, parts[1].Length, 12);
        }

        [Fact]
        public void FlattenModes()
        {
            Arc2d a = Quarter();
            foreach (FlattenMode mode in new[] { FlattenMode.Inside, FlattenMode.Outside, FlattenMode.Optimal })
            {
                // Inside keeps every node on the circle, so the chords cut inside. Outside and
                // Optimal may push nodes out by up to the 0.01 tolerance, to a radius of at most
                // 2.01.
                Poly2d p = a.Flatten(0.01, mode);
                Assert.True(p.NodeCount > 3);
                // Every mode keeps the exact arc ends, so flattened pieces still meet their
                // neighbours.
                Assert.Equal(0.0, p.Start.Distance(a.Start), 12);
                Assert.Equal(0.0, p.End.Distance(a.End), 12);
                foreach (PolyPoint2d n in p.Points)
                {
                    double r = n.Distance(Point2d.Origo);
                    if (mode == FlattenMode.Inside) Assert.Equal(2.0, r, 9);
                    else Assert.InRange(r, 2.0 - 1e-9, 2.01 + 1e-9);
                }
            }
            // This overload takes an angle step: (π/2) / (π/16) gives 8 segments and so 9 nodes.
            Poly2d fine = a.Flatten(1.0, Math.PI / 16);
            Assert.Equal(9, fine.NodeCount);
            // a circle flattened inside, optimal and outside: the areas bracket π r²
            Circle2d c = new Circle2d(0, 0, 1);
            // Inside chords enclose less than π and the Outside polygon more, with Optimal between
            // Inside and π. At tolerance 0.001 the gap between Inside and Outside must fall within
            // 0.001..0.02.
            double ain = c.Flatten(0.001, FlattenMode.Inside).Area, aopt = c.Flatten(0.001, FlattenMode.Optimal).Area, aout = c.Flatten(0.001, FlattenMode.Outside).Area;
            Assert.True(ain < aopt && aopt < Math.PI && Math.PI < aout);
            Assert.InRange(aout - ain, 0.001, 0.02);
        }
    }

    public class PolylineTests
    {
        [Fact]
        public void LengthAreaCentroid()
        {
            // The 2x2 square has perimeter 8, area 4 and centroid (1,1).
            Poly2d sq = Shapes.Rect(0, 0, 2, 2);
            Assert.Equal(8.0, sq.Length, 12);
            Assert.Equal(4.0, sq.Area, 12);
            Assert.Equal(Direction.CCW, sq.Direction);
            Assert.Equal(1.0, sq.Centroid.x, 12);
            // a disk of radius 1 from two bulges
            Poly2d c = Shapes.Circle(3, 1, 1);
            Assert.Equal(2 * Math.PI, c.Length, 12);
            // Bulged edges add their segment areas: two half disks of radius 1 give π, although
            // the two nodes alone enclose nothing.
            Assert.Equal(Math.PI, c.Area, 9);
            Assert.Equal(3.0, c.Centroid.x, 9);
            Assert.Equal(1.0, c.Centroid.y, 9);
            // a square with a half-disk bulging out of its right side
            Poly2d d = Shapes.Rect(0, 0, 2, 2);
            // d[1] is the node (2,0), and its bulge shapes the edge to (2,2). That edge becomes a
            // counter-clockwise half circle about (2,1) through (3,1), adding π/2 outside the
            // square.
            d[1].Bulge = 1.0;
            Assert.Equal(4.0 + Math.PI / 2, d.Area, 9);
            // The centroid x is the area-weighted mean of the square (area 4, x 1) and the half
            // disk (area π/2, x 2 + 4/(3π)).
            double cx = (4.0 * 1 + Math.PI / 2 * (2 + 4 / (3 * Math.PI))) / (4 + Math.PI / 2);
            Assert.Equal(cx, d.Centroid.x, 9);
        }

        [Fact]
        public void EvalParamContainsClosest()
        {
            Poly2d sq = Shapes.Rect(0, 0, 2, 2);
            // Eval takes a fraction of the total length: 0.375 * 8 = 3 units, which is one unit up
            // the edge from (2,0).
            Point2d p = sq.Eval(0.375);    // 3 of 8 along: (2, 1)
            Assert.Equal(2.0, p.x, 12);
            Assert.Equal(1.0, p.y, 12);
            Assert.Equal(0.375, sq.Param(p), 12);
            Assert.True(sq.Contains(new Point2d(1, 1)));
            Assert.False(sq.Contains(new Point2d(3, 1)));
            // The point on the outline nearest (3,0.5) is (2,0.5), at distance 1, on edge 1 from
            // (2,0) to (2,2). ClosestSegment returns that zero-based edge index.
            Point2d cp = sq.ClosestPoint(new Point2d(3, 0.5));
            Assert.Equal(2.0, cp.x, 12);
            Assert.Equal(0.5, cp.y, 12);
            Assert.Equal(1, sq.ClosestSegment(new Point2d(3, 0.5)));
            Assert.Equal(1.0, sq.Distance(new Point2d(3, 0.5)), 12);
            // a square with a half disk on its right side
            Poly2d d = Shapes.Rect(0, 0, 2, 2);
            d[1].Bulge = 1.0;
            // (2.5,1.2) lies within the half disk about (2,1), at distance √0.29. (2.9,1.8) is
            // √1.45 > 1 from that center.
            Assert.True(d.Contains(new Point2d(2.5, 1.2)));
            Assert.False(d.Contains(new Point2d(2.9, 1.8)));
            // Filled with Add, then Prepare, then queried with Inside, in that order. It must
            // agree with Contains, bulged edge included.
            InsidePoly2d ip = new InsidePoly2d();
            ip.Add(d);
            ip.Prepare();
            Assert.True(ip.Inside(new Point2d(2.5, 1.2)));
            Assert.True(ip.Inside(new Point2d(1, 1)));
            Assert.False(ip.Inside(new Point2d(2.9, 1.8)));
            Poly2d c = Shapes.Circle(0, 0, 1);
            // (0.9,0) and (0.5,0.5) lie within radius 1 and (0.9,0.9) does not (|p|² = 1.62).
            // Contains must follow the arcs, since the two nodes alone form only a chord.
            Assert.True(c.Contains(new Point2d(0.9, 0.0)));
            Assert.True(c.Contains(new Point2d(0.5, 0.5)));
            Assert.False(c.Contains(new Point2d(0.9, 0.9)));
            // (0,2) lies 2 from the center of the unit circle, so 2 - 1 = 1 from its rim.
            Assert.Equal(1.0, c.Distance(new Point2d(0, 2)), 9);
        }

        [Fact]
        public void ArcFitOfRegularPolygon()
        {
            Poly2d p = new Poly2d();
            // 64 points on a circle of radius 5, spaced π/32 apart.
            for (int i = 0; i < 64; i++)
                p.Add(Point2d.Origo.Polar(i * Math.PI / 32, 5));
            p.Closed = true;
            // Fitting arcs with tolerance 0.01 collapses the 64 chords to 2..4 nodes. The area
            // must be 25π to one decimal, which the chord polygon (about 78.41 against 78.54)
            // would miss, and every node stays at radius 5.
            Poly2d fit = p.ArcFit(0.01);
            Assert.InRange(fit.NodeCount, 2, 4);
            Assert.Equal(25 * Math.PI, fit.Area, 1);
            Assert.All(fit.Points, n => Assert.Equal(5.0, n.Distance(Point2d.Origo), 9));
        }

        [Fact]
        public void OpenAgainstClosed()
        {
            Poly2d open = Shapes.Rect(0, 0, 2, 2);
            open.Closed = false;
            // Opening drops the closing edge, leaving 3 edges with a total length of 6.
            Assert.Equal(3, open.EdgeCount);
            Assert.Equal(6.0, open.Length, 12);
            // beyond its ends an open polyline goes on along the end tangent; a closed one wraps
            Point2d e = open.Eval(1.5);
            Assert.Equal(-3.0, e.x, 12);
            Assert.Equal(2.0, e.y, 12);
            Poly2d closed = Shapes.Rect(0, 0, 2, 2);
            // 1.125 wraps to 0.125, which is 1 unit of 8 along the first edge, at (1,0).
            Point2d w = closed.Eval(1.125);
            Assert.Equal(1.0, w.x, 12);
            Assert.Equal(0.0, w.y, 12);
        }

        [Fact]
        public void FlattenFollowsWinding()
        {
            // For radius 10 at tolerance 0.01, Inside flattening loses up to 1.5 of the area and
            // Outside gains up to 1.5. All Inside edges come out straight.
            Poly2d c = Shapes.Circle(0, 0, 10);
            Poly2d inside = c.Flatten(0.01, FlattenMode.Inside);
            Poly2d outside = c.Flatten(0.01, FlattenMode.Outside);
            Assert.True(inside.Closed);
            Assert.InRange(inside.Area, Math.PI * 100 - 1.5, Math.PI * 100);
            Assert.InRange(outside.Area, Math.PI * 100, Math.PI * 100 + 1.5);
            Assert.True(inside.Points.All(n => n.Bulge == 0.0));
            // the same circle clockwise (a hole): Inside is the side of the material around it
            Poly2d cw = new Poly2d(c);
            cw.Reverse();
            Assert.InRange(cw.Flatten(0.01, FlattenMode.Inside).Area, Math.PI * 100, Math.PI * 100 + 1.5);
        }

        [Fact]
        public void ZeroLengthEdgesAndTolerance()
        {
            Poly2d p = new Poly2d();
            p.Add(0, 0);
            p.Add(1, 0);
            // This node is 1e-7 from (1,0), under the 1e-6 tolerance passed to Clean.
            p.Add(1 + 1e-7, 0);    // a near-duplicate node
            p.Add(1, 1);
            p.Closed = true;
            Assert.Equal(4, p.NodeCount);
            // Dropping the near-duplicate leaves the triangle (0,0), (1,0), (1,1), with area 0.5.
            p.Clean(1e-6);
            Assert.Equal(3, p.NodeCount);
            Assert.Equal(0.5, p.Area, 9);
            // Add(Poly2d) merges a start within LowEpsilon of the end, not one further away
            Poly2d a = new Poly2d(new Point2d(0, 0), new Point2d(1, 0));
            // A start LowEpsilon/2 from the current end merges into it, so 2 + 2 - 1 = 3 nodes.
            a.Add(new Poly2d(new Point2d(1 + Calc.LowEpsilon / 2, 0), new Point2d(2, 0)));
            Assert.Equal(3, a.NodeCount);
            // A start 2*LowEpsilon away stays separate, so 3 + 2 = 5 nodes.
            a.Add(new Poly2d(new Point2d(2 + 2 * Calc.LowEpsilon, 0), new Point2d(3, 0)));
            Assert.Equal(5, a.NodeCount);
            Poly2d t = new Poly2d(new Point2d(0, 0), new Point2d(1, 0), new Point2d(0, 1e-4));
            // The end (0,1e-4) lies 1e-4 from the start, too far for 1e-6 but within 1e-3. Closing
            // then drops the duplicate end, leaving 2 nodes.
            t.TryClose(1e-6);
            Assert.False(t.Closed);
            t.TryClose(1e-3);
            Assert.True(t.Closed);
            Assert.Equal(2, t.NodeCount);
        }
    }

    public class RegionTests
    {
        [Fact]
        public void AddEnumerateCopyCleanNormalize()
        {
            Region2d r = new Region2d();
            Poly2d outer = Shapes.Rect(0, 0, 10, 10);
            outer.Reverse();                              // clockwise outer boundary
            r.Add(outer);
            r.Add(Shapes.Rect(2, 2, 4, 4));               // counter-clockwise hole
            outer.Clear();                                // Add stored a copy
            Assert.Equal(2, r.Count);
            Assert.Equal(4, r[0].NodeCount);
            // LINQ Count() over the region's enumeration agrees with its Count property.
            Assert.Equal(2, r.Count());
            Region2d copy = new Region2d(r);
            // Rotating the copy by π about the origin maps x in 0..10 to -10..0, so its right
            // extent becomes 0 while the original's stays 10.
            copy.Rotate(Math.PI);
            Assert.Equal(10.0, r[0].Extents.Right, 12);
            Assert.Equal(0.0, copy[0].Extents.Right, 9);
            // Outer was given clockwise and the hole counter-clockwise; after Normalize it is the
            // other way round, so the signed sum is 100 - 4.
            r.Normalize();
            Assert.Equal(Direction.CCW, r[0].Direction);
            Assert.Equal(Direction.CW, r[1].Direction);
            Assert.Equal(96.0, Shapes.Area(r), 9);
            // A single-point outline makes three entries, and Clean brings the count back to 2.
            r.Add(new Poly2d(new Point2d(5, 5)));
            r.Clean(1e-6);                                // drops the outline without an edge
            Assert.Equal(2, r.Count);
            // Scaling by 0.5 quarters the area: 96 / 4 = 24.
            r.Scale(0.5);
            Assert.Equal(24.0, Shapes.Area(r), 9);
        }
    }

    public class BooleanTests
    {
        // Two 2x2 squares overlapping in a 1x1 square.
        static Region2d A() { return new Region2d(Shapes.Rect(0, 0, 2, 2)); }
        static Region2d B() { return new Region2d(Shapes.Rect(1, 1, 3, 3)); }

        [Fact]
        public void Boolean2dSquares()
        {
            // Each tuple holds the operation, the expected area and the expected total outline
            // length. Union is 4 + 4 - 1 = 7 with perimeter 12, and intersection is the 1x1 square
            // with perimeter 4. Xor keeps all edges of both squares, 8 + 8 = 16, and its area of
            // -1 skips the area check.
            foreach (var op in new[] { Tuple.Create(Boolean2d.BUnion, 7.0, 12.0), Tuple.Create(Boolean2d.BIntersect, 1.0, 4.0), Tuple.Create(Boolean2d.BXor, -1.0, 16.0) })
            {
                Boolean2d b = new Boolean2d();
                b.Add(A(), 0);
                b.Add(B(), 1);
                Region2d r = b.Compute(op.Item1);
                // exclusive or keeps every edge; how they are joined at the crossings is open
                if (op.Item2 > 0)
                    Assert.Equal(op.Item2, Shapes.Area(r), 6);
                Assert.Equal(op.Item3, r.Polys.Sum(p => p.Length), 6);
            }
            // Region2d.Union merges its own outlines
            Region2d both = A();
            // Both squares become outlines of one region, which Union then merges.
            both.Add(B()[0]);
            Assert.Equal(7.0, Shapes.Area(both.Union()), 6);
            // two unit disks a radius apart: the lens is 2π/3 - √3/2
            double lens = 2 * Math.PI / 3 - Math.Sqrt(3) / 2;
            Region2d disks = new Region2d(Shapes.Circle(0, 0, 1), Shapes.Circle(1, 0, 1));
            Assert.Equal(2 * Math.PI - lens, Shapes.Area(disks.Union()), 5);
            Boolean2d bi = new Boolean2d();
            bi.Add(Shapes.Circle(0, 0, 1), 0);
            bi.Add(Shapes.Circle(1, 0, 1), 1);
            Assert.Equal(lens, Shapes.Area(bi.Compute(Boolean2d.BIntersect)), 5);
        }

        [Fact]
        public void ClipperBooleanSquares()
        {
            // A minus B removes the 1x1 overlap from A's area of 4, leaving 3.
            Assert.Equal(1.0, Shapes.Area(ClipperBoolean.Intersect(A(), B())), 6);
            Assert.Equal(3.0, Shapes.Area(ClipperBoolean.Subtract(A(), B())), 6);
            Region2d both = A();
            both.Add(B()[0]);
            Assert.Equal(7.0, Shapes.Area(ClipperBoolean.Union(both)), 6);
            // the Clipper 6 calls go through the stand-in
            var paths = ClipperBoolean.Convert(Shapes.Rect(0, 0, 2, 2));
            paths.AddRange(ClipperBoolean.Convert(Shapes.Rect(1, 1, 3, 3)));
            var union = ClipperBoolean.ToRegion(ClipperBoolean.Clean(ClipperBoolean.Union2(paths)));
            Assert.Equal(7.0, Math.Abs(Shapes.Area(union)), 6);
        }
    }

    public class OffsetSweepTests
    {
        [Fact]
        public void SquareOffsetOutAndIn()
        {
            Poly2d sq = Shapes.Rect(0, 0, 2, 2);
            // Round gaps at distance 1 give the square (4), four 2x1 side strips (8) and four
            // quarter disks at the corners (π).
            Poly2d outer = sq.Offset(1, OffsetGapType.Round, 0);
            Assert.Equal(4 + 8 + Math.PI, outer.Area, 6);      // rounded corners
            // Extending the gaps with limit 10 keeps the corners sharp, giving a 4x4 square with
            // area 16.
            Poly2d ext = sq.Offset(1, OffsetGapType.Extend, 10);
            Assert.Equal(16.0, ext.Area, 6);                   // sharp corners
            // Moving each side in by 0.5 leaves 2 - 1 = 1 per side, an area of 1.
            Poly2d inner = sq.Offset(-0.5, OffsetGapType.Round, 0, true);    // corners trimmed
            Assert.Equal(1.0, inner.Area, 6);
        }

        [Fact]
        public void SweepAreaAndConvolve()
        {
            Region2d r = new Region2d(Shapes.Rect(0, 0, 1, 1));
            // Sweeping the unit square along (3,0) covers x from 0 to 4, area 4.
            Region2d swept = SweepArea2d.Compute(r, new Vector2d(3, 0));
            Assert.Equal(4.0, Shapes.Area(swept), 6);
            Assert.Equal(1.0, Shapes.Area(r), 12);    // the input is not moved
            // Minkowski sum of two unit squares is a 2x2 square
            List<Poly2d> sum = new Convolve2d().Compute(Shapes.Rect(0, 0, 1, 1), Shapes.Rect(0, 0, 1, 1));
            Extents2d e = new Extents2d();
            foreach (Poly2d p in sum) e.Append(p.Extents);
            Assert.Equal(2.0, e.Width, 9);
            Assert.Equal(2.0, e.Height, 9);
        }
    }

    public class IntersectionTests
    {
        [Fact]
        public void LinesArcsPolys()
        {
            // The diagonals of the 2x2 square cross at (1,1).
            Assert.True(Intersect2d.SegmentSegment(new Line2d(0, 0, 2, 2), new Line2d(0, 2, 2, 0), out Point2d x));
            Assert.Equal(1.0, x.x, 12);
            Arc2d half = new Arc2d(new Point2d(1, 0), new Point2d(-1, 0), 1.0);    // upper unit half circle
            // y = 0.5 meets the unit circle at x = ±√0.75, both on the upper half. y = -0.5 meets
            // only the lower half, which the arc lacks.
            List<Point2d> la = Intersect2d.ArcLine(half, new Line2d(-2, 0.5, 2, 0.5));
            Assert.Equal(2, la.Count);
            Assert.Equal(Math.Sqrt(0.75), la.Max(p => p.x), 12);
            Assert.Empty(Intersect2d.ArcLine(half, new Line2d(-2, -0.5, 2, -0.5)));
            // Bulge 1 from (2,0) to (0,0) is the upper half of the circle about (1,0). The two
            // circles cross at (0.5, ±√0.75), and only the upper point lies on both halves.
            Arc2d other = new Arc2d(new Point2d(2, 0), new Point2d(0, 0), 1.0);    // circle about (1,0)
            List<Point2d> aa = Intersect2d.ArcArc(half, other);
            Assert.Single(aa);
            Assert.Equal(0.5, aa[0].x, 12);
            Assert.Equal(Math.Sqrt(0.75), aa[0].y, 12);
            // piece spans angles 0 to -90° about (1,0), and neither crossing lies in it. The
            // infinite circles still give both points.
            Arc2d piece = new Arc2d(new Point2d(2, 0), new Point2d(1, -1), -Math.Tan(Math.PI / 8));    // clockwise quarter about (1,0)
            Assert.Empty(Intersect2d.ArcArc(half, piece));
            Assert.Equal(2, Intersect2d.ArcArcInfiniteInfinite(half, piece).Count);
            // The two squares' outlines cross at (2,1) and (1,2).
            List<Point2d> pp = Intersect2d.PolyPoly(Shapes.Rect(0, 0, 2, 2), Shapes.Rect(1, 1, 3, 3));
            Assert.Equal(2, pp.Count);
        }

        [Fact]
        public void ConicAndEllipseThroughPolynomial()
        {
            // quartic (t-1)(t-2)(t²+1): two real and two complex roots
            Complex[] roots = Polynomial.Create(new double[] { 1, -3, 3, -3, 2 }).Roots();
            Assert.Equal(4, roots.Length);
            var real = roots.Where(c => Math.Abs(c.Im) < 1e-9).Select(c => c.Re).OrderBy(v => v).ToList();
            Assert.Equal(2, real.Count);
            Assert.Equal(1.0, real[0], 9);
            Assert.Equal(2.0, real[1], 9);
            // t³ - 2t² - t + 2 = (t-1)(t+1)(t-2). The roots are rounded to 9 places before
            // comparing.
            Assert.Equal(new[] { -1.0, 1.0, 2.0 }, RealPolynomial.SolveCubic(1, -2, -1, 2, 1e-9).OrderBy(v => v).Select(v => Math.Round(v, 9)));
            // ellipse 4:1 about the origin against a unit circle through Conic2d
            Ellipse2d e = new Ellipse2d(Point2d.Origo, 2, 0.5);
            // Four crossing points, each of which must lie on the unit circle.
            List<Point2d> pts = Intersect2d.EllipseCircle(e, new Circle2d(0, 0, 1));
            Assert.Equal(4, pts.Count);
            foreach (Point2d p in pts)
                Assert.Equal(1.0, p.Distance(Point2d.Origo), 6);
        }
    }

    public class DistanceTests
    {
        [Fact]
        public void DistancesClosestPointsApollonius()
        {
            Arc2d half = new Arc2d(new Point2d(1, 0), new Point2d(-1, 0), 1.0);
            // The top of the upper half circle is (0,1), which is 1 below the line y = 2.
            Assert.Equal(1.0, Distance2d.ArcSegment(half, new Line2d(-3, 2, 3, 2)), 12);
            Arc2d far = new Arc2d(new Point2d(5, 0), new Point2d(3, 0), 1.0);      // circle about (4,0)
            // The centers are 4 apart with radii 1 and 1, leaving a gap of 2 between (1,0) and
            // (3,0).
            Assert.Equal(2.0, Distance2d.ArcArc(half, far), 12);
            Circle2d c3 = new Circle2d(0, 0, 3);
            // Against the circle of radius 3: x = 4 lies 1 outside it, the segment from (5,0)
            // starts 2 outside, and the inner segment ends at (2,0), 1 short of the rim.
            Assert.Equal(1.0, Distance2d.CircleSegment(c3, new Line2d(4, -1, 4, 1)), 12);
            Assert.Equal(2.0, Distance2d.CircleSegment(c3, new Line2d(5, 0, 7, 0)), 12);
            Assert.Equal(1.0, Distance2d.CircleSegment(c3, new Line2d(0, 0, 2, 0)), 12);     // inside
            // The unit squares leave a gap from x = 1 to x = 2.
            Assert.Equal(1.0, Distance2d.PolyPoly(Shapes.Rect(0, 0, 1, 1), Shapes.Rect(2, 0, 3, 1)), 12);
            Line2d l = ClosestPoints2d.ArcArc(half, far);
            Assert.Equal(2.0, l.Length, 12);
            // Diagonally placed squares: the closest corners (1,1) and (2,2) are √2 apart.
            Line2d pl = ClosestPoints2d.PolyPoly(Shapes.Rect(0, 0, 1, 1), Shapes.Rect(2, 2, 3, 3));
            Assert.Equal(Math.Sqrt(2), pl.Length, 12);
            // circles of radius 1 touching both axes sit at (±1, ±1)
            var circles = Apollonius2d.ComputeTanTanRadius(new Line2d(-10, 0, 10, 0), new Line2d(0, -10, 0, 10), 1.0);
            Assert.Equal(4, circles.Count);
            Assert.All(circles, c => Assert.Equal(1.0, Math.Abs(c.Center.x), 9));
            // the in-circle of the 3-4-5 triangle has radius 1 at (1, 1)
            var tan3 = Apollonius2d.ComputeTanTanTan(new Line2d(0, 0, 4, 0), new Line2d(0, 0, 0, 3), new Line2d(4, 0, 0, 3));
            Assert.Contains(tan3, c => Math.Abs(c.Radius - 1) < 1e-9 && c.Center.Distance(new Point2d(1, 1)) < 1e-9);
            // between the parallel lines y = 1 and y = -1, through (0, 0): two circles of radius 1
            var llp = Apollonius2d.ComputeTanTanTan(new Line2d(-5, 1, 5, 1), new Line2d(-5, -1, 5, -1), new Point2d(0, 0));
            Assert.Equal(2, llp.Count);
            Assert.All(llp, c => Assert.Equal(1.0, c.Radius, 9));
        }
    }

    public class TriangulationTests
    {
        [Fact]
        public void TriangulateRegionWithHole()
        {
            // 16 - 1 = 15. The hole is reversed to clockwise. With 8 vertices and 1 hole, a
            // triangulation needs 8 + 2*1 - 2 = 8 triangles.
            Region2d r = new Region2d(Shapes.Rect(0, 0, 4, 4));
            Poly2d hole = Shapes.Rect(1, 1, 2, 2);
            hole.Reverse();
            r.Add(hole);
            Region2d tris = new Decompose2d().Triangulate(r);
            Assert.True(tris.Count >= 8);
            Assert.Equal(15.0, tris.Polys.Sum(p => p.Area), 9);
            Assert.All(tris.Polys, p => Assert.Equal(3, p.NodeCount));
        }

        [Fact]
        public void DelaunayOfASquare()
        {
            var pts = new List<Point2d> { new Point2d(0, 0), new Point2d(2, 0), new Point2d(2, 2), new Point2d(0, 2), new Point2d(1, 1) };
            Vornoi2d v = new Vornoi2d(pts);
            // the four sides and the four spokes to the middle point
            List<Line2d> edges = v.Lines(false);
            Assert.Equal(8, edges.Count);
            // Four sides of length 2 and four spokes of length √2.
            Assert.Equal(8 + 4 * Math.Sqrt(2), edges.Sum(l => l.Length), 9);
        }
    }

    public class HullTests
    {
        [Fact]
        public void HullsAndBoundingShapes()
        {
            var pts = new List<Point2d> { new Point2d(0, 0), new Point2d(4, 0), new Point2d(4, 2), new Point2d(0, 2), new Point2d(1, 1), new Point2d(3, 1) };
            // The inner points (1,1) and (3,1) drop out, leaving the 4x2 rectangle with area 8.
            List<Point2d> hull = ConvexHull2d.GrahamScan(pts);
            Assert.Equal(4, hull.Count);
            Assert.Equal(8.0, new Poly2d(hull) { Closed = true }.Area, 12);
            // The smallest enclosing circle of a rectangle has its diagonal as diameter: √(16+4)/2
            // = √5, centered at (2,1).
            Circle2d bc = BoundingCircle.Calculate(pts);
            Assert.Equal(Math.Sqrt(5), bc.Radius, 9);
            Assert.Equal(2.0, bc.Center.x, 9);
            // a rotated 2x1 rectangle: the aligned box finds its area again
            var rot = new List<Point2d> { new Point2d(0, 0), new Point2d(2, 0), new Point2d(2, 1), new Point2d(0, 1) };
            foreach (Point2d p in rot) p.Rotate(0.3);
            // The aligned box is the smallest box over all orientations, so the rectangle's area
            // of 2 comes back whatever its rotation.
            Assert.Equal(2.0, Calc.AlignedBox(rot).Area, 9);
            // Over base 0, the upper envelope of y = 1 on 0..4 and y = 3 on 1..2 peaks at 3 and
            // spans a width of 4.
            Skyline s = new Skyline(0);
            s.Add(new Line2d(0, 1, 4, 1));
            s.Add(new Line2d(1, 3, 2, 3));
            Poly2d sky = s.Compute();
            Assert.Equal(3.0, sky.Extents.Top, 9);
            Assert.Equal(4.0, sky.Extents.Width, 9);
        }
    }

    public class IndexAndShapeTests
    {
        [Fact]
        public void SpatialIndexes()
        {
            KDTree2d<Point2d> kd = new KDTree2d<Point2d>();
            for (int i = 0; i < 10; i++)
                kd.Insert(new Point2d(i, i % 3));
            // The points are (i, i mod 3). Those with x in 2..4.5 are (2,2), (3,0) and (4,1), all
            // within y 0..2, so three are found.
            Assert.Equal(3, kd.GetRange(new Extents2d(2, 0, 4.5, 2)).Count);
            ExtentsGrid2d<Line2d> grid = new ExtentsGrid2d<Line2d>(1.0);
            Line2d l1 = new Line2d(0, 0, 3, 0), l2 = new Line2d(10, 10, 11, 11);
            grid.Add(l1);
            grid.Add(l2);
            // With cell size 1, the query box x 1..2, y -1..1 overlaps only l1.
            Assert.Equal(1, grid.FindOverlapping(new Extents2d(1, -1, 2, 1)).Count);
            SegmentGrid sg = new SegmentGrid(new Extents2d(0, 0, 10, 10), 10, 10);
            sg.Add(new Line2d(0.5, 0.5, 9.5, 0.5));
            sg.Add(new Line2d(0.5, 9.5, 9.5, 9.5));
            // A 10x10 grid over 0..10. The probe from (5,0) to (5,2) crosses only the lower line,
            // at y = 0.5.
            Assert.Single(sg.Collect(new Line2d(5, 0, 5, 2)));
            PlaneSweep2d ps = new PlaneSweep2d();
            // Bulge 0 makes these straight: a1 and a2 are the diagonals of the 2x2 square,
            // crossing at (1,1), and a3 lies far away.
            Arc2d a1 = new Arc2d(new Point2d(0, 0), new Point2d(2, 2), 0), a2 = new Arc2d(new Point2d(0, 2), new Point2d(2, 0), 0), a3 = new Arc2d(new Point2d(5, 5), new Point2d(6, 6), 0);
            ps.Add(a1, 0);
            ps.Add(a2, 1);
            ps.Add(a3, 2);
            var hits = new List<PlaneSweepIntersection>();
            // The callback receives pairs of items with their tags and appends each arc-arc
            // crossing to the list passed by ref. Only a1 and a2 meet, so one hit results.
            ps.Sweep((IExtents2d o1, IExtents2d o2, int i1, int i2, ref List<PlaneSweepIntersection> res) =>
            {
                foreach (Point2d p in Intersect2d.ArcArc((Arc2d)o1, (Arc2d)o2))
                    res.Add(new PlaneSweepIntersection(p, i1, i2));
                return PlaneSweepResult.IntersectionsFound;
            }, ref hits);
            Assert.Single(hits);
            Assert.Equal(1.0, hits[0].Point.x, 12);
        }

        [Fact]
        public void BoundaryAndSimilarity()
        {
            BoundaryPoly2d bp = new BoundaryPoly2d();
            bp.Add(new Line2d(0, 0, 4, 0).ToPoly());
            bp.Add(new Line2d(4, -1, 4, 4).ToPoly());
            bp.Add(new Line2d(4, 3, -1, 3).ToPoly());
            bp.Add(new Line2d(0, 4, 0, -1).ToPoly());
            // Four lines that overshoot one another; from the seed (1,1) the enclosed face is x
            // 0..4, y 0..3, with area 12.
            Region2d r = bp.Compute(new Point2d(1, 1), null, false);
            Assert.Single(r.Polys);
            Assert.Equal(12.0, r[0].Area, 6);
            // the same square, rotated and scaled, is similar; a thin rectangle is not
            Poly2d sq = Shapes.Rect(0, 0, 1, 1);
            Poly2d sq2 = Shapes.Rect(0, 0, 3, 3);
            sq2.Rotate(0.4);
            // Shapes equal up to rotation and scale score 0, and a 10x1 rectangle scores
            // measurably higher.
            double same = ShapeSimilarity.Calculate(sq, sq2);
            double other = ShapeSimilarity.Calculate(sq, Shapes.Rect(0, 0, 10, 1));
            Assert.Equal(0.0, same, 6);
            Assert.True(other > same + 0.01);
        }
    }

    public class TextTests
    {
        [Fact]
        public void TrueTypeOutlines()
        {
            using (Font f = new Font("Arial", 75f))
            {
                // One region for the whole string, with outline tolerance 0.02. H gives one ring
                // and o gives two, so at least three outlines. The bounds are loose ranges rather
                // than exact values.
                List<Region2d> res = TrueType2d.DecodeString(f, "Ho", 0.02, out double advance, out double height);
                Assert.Single(res);
                Assert.True(res[0].Count >= 3);    // H, the outer and inner ring of o
                Assert.InRange(advance, 80, 200);    // 100 units per em
                Assert.InRange(height, 50, 120);
                Extents2d e = new Extents2d();
                foreach (Poly2d p in res[0]) e.Append(p.Extents);
                Assert.InRange(e.Bottom, -5, 5);      // sits on the baseline
                Assert.InRange(e.Top, 50, 100);
            }
        }
    }
}
