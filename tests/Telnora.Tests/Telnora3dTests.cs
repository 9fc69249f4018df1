/*
 * Checks the 3-D geometry types by hand-worked examples: points, vectors and matrices, planes,
 * segment distances and closest pairs, extents, a grid, a k-d tree, BSP booleans and a three-point
 * arc. Near compares numbers or point coordinates within a tolerance. Cube builds closed face
 * polygons from the corner table Faces, and Volume turns such faces back into a volume, so the
 * boolean results are checked by volume alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Telnora;
using Xunit;

namespace Telnora.Tests
{
    public class Telnora3dTests
    {
        /// <summary>
        /// Passes when actual is within tol of expected on either side; the default 1e-9 suits
        /// exact cases, and the tests widen it where results are built from many pieces.
        /// </summary>
        static void Near(double expected, double actual, double tol = 1e-9) => Assert.InRange(actual, expected - tol, expected + tol);
        static void Near(double x, double y, double z, Point3d p, double tol = 1e-9)
        {
            Near(x, p.x, tol); Near(y, p.y, tol); Near(z, p.z, tol);
        }

        // Corner i of a cube: bit 0 x, bit 1 y, bit 2 z. Each face is listed clockwise seen from
        // outside, the winding of Triangle3d.Normal, so its plane normal points out of the cube.
        static readonly int[][] Faces = { new[] { 0, 1, 3, 2 }, new[] { 4, 6, 7, 5 }, new[] { 0, 4, 5, 1 },
                                          new[] { 2, 3, 7, 6 }, new[] { 0, 2, 6, 4 }, new[] { 1, 5, 7, 3 } };
        /// <summary>
        /// Corner i = 5 sets bits 0 and 2, giving (x + s, y, z + s); every face closes back to its
        /// first corner.
        /// </summary>
        static List<Poly3d> Cube(double x, double y, double z, double s)
        {
            List<Poly3d> res = new List<Poly3d>();
            foreach (int[] f in Faces)
            {
                Poly3d p = new Poly3d();
                p.Closed = true;
                foreach (int i in f)
                    p.Add(new Point3d(x + ((i & 1) != 0 ? s : 0), y + ((i & 2) != 0 ? s : 0), z + ((i & 4) != 0 ? s : 0)));
                res.Add(p);
            }
            return res;
        }

        // Divergence theorem over fan triangles; the clockwise winding makes the sum negative.
        static double Volume(List<Poly3d> polys)
        {
            double v = 0;
            foreach (Poly3d p in polys)
                for (int i = 1; i + 1 < p.Points.Count; i++)
                    v += p[0].ToVector().Dot((p[i] - p[0]).Cross(p[i + 1] - p[0]));
            // Each fan triangle adds six times the signed volume of the tetrahedron it forms with
            // the origin; the clockwise faces make that sum negative, hence the minus and the 6:
            // Cube(0, 0, 0, 2) gives 8.
            return -v / 6;
        }

        [Fact]
        public void PointsMoveAndRotateAboutAnAxis()
        {
            Point3d p = new Point3d(1, 2, 3) + new Vector3d(1, 1, 1);
            Near(2, 3, 4, p);
            // (2, 3, 4) - (2, 0, 4) = (0, 3, 0), length 3.
            Vector3d d = p - new Point3d(2, 0, 4);
            Near(3, d.Length);
            Near(5, Point3d.Origo.Distance(new Point3d(0, 3, 4)));

            // A quarter turn about the vertical axis through (1,0,0) takes (2,0,0) to (1,1,0).
            Matrix3d rot = Matrix3d.Rotate(new Point3d(1, 0, 0), Vector3d.ZAxis, Math.PI / 2);
            Point3d q = new Point3d(2, 0, 0);
            q.Transform(rot);
            Near(1, 1, 0, q);
            // Vectors turn without the translation.
            Vector3d v = new Vector3d(1, 0, 0);
            v.Transform(rot);
            Near(0, v.x); Near(1, v.y);
            // Two quarter turns make a half turn, and the inverse undoes it.
            Point3d r = new Point3d(2, 0, 5);
            // A half turn about the axis through (1, 0, 0) takes (2, 0, 5) to (0, 0, 5), leaving z
            // unchanged.
            r.Transform(rot * rot);
            Near(0, 0, 5, r);
            r.Transform((rot * rot).Inverse);
            Near(2, 0, 5, r);
        }

        [Fact]
        public void PlaneSidesProjectionAndSegmentCrossing()
        {
            Plane3d pl = new Plane3d(new Point3d(0, 0, 2), new Vector3d(0, 0, 1));
            // The plane is z = 2 with normal +z; a point above it is Right and a point below is
            // Left.
            Assert.Equal(Side.Right, pl.Side(new Point3d(5, 5, 3)));
            Assert.Equal(Side.Left, pl.Side(new Point3d(5, 5, 1)));
            // 1e-7 off the plane is within the 1e-6 tolerance.
            Assert.Equal(Side.Coincident, pl.Side(new Point3d(5, 5, 2.0000001), 1e-6));
            Near(3, 4, 2, pl.ClosestPoint(new Point3d(3, 4, -7)));

            Point3d hit;
            // From the origin to (4, 0, 4), z reaches 2 at half the length, at (2, 0, 2).
            Assert.True(pl.Intersect(new Line3d(new Point3d(0, 0, 0), new Point3d(4, 0, 4)), out hit));
            Near(2, 0, 2, hit);
            // The segment ends at z = 1 and never reaches the plane, so Intersect works on the
            // segment and not on the infinite line.
            Assert.False(pl.Intersect(new Line3d(new Point3d(0, 0, 0), new Point3d(4, 0, 1)), out hit));
            Assert.True(Intersect3d.PlaneLine(pl, new Line3d(new Point3d(1, 1, 5), new Point3d(1, 1, 0)), out hit));
            Near(1, 1, 2, hit);
        }

        [Fact]
        public void SegmentDistancesAndClosestPairs()
        {
            Line3d seg = new Line3d(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
            Near(3, seg.Distance(new Point3d(4, 3, 0)));
            // The foot of the perpendicular lies past x = 10, so distance is measured to End:
            // sqrt(3² + 4²) = 5.
            Near(5, seg.Distance(new Point3d(13, 4, 0)));   // past End
            Near(10, 0, 0, seg.ClosestPoint(new Point3d(13, 4, 0)));

            // Skew segments: the x axis and a segment parallel to y at height 2.
            Line3d other = new Line3d(new Point3d(3, -1, 2), new Point3d(3, 1, 2));
            Near(2, Distance3d.SegmentSegment(seg, other));
            Tuple<Point3d, Point3d> pair = ClosestPair3d.SegmentSegment(seg, other);
            Near(3, 0, 0, pair.Item1);
            Near(3, 0, 2, pair.Item2);
            // Collinear segments apart: the facing ends are the closest pair.
            pair = ClosestPair3d.SegmentSegment(new Line3d(new Point3d(0, 0, 0), new Point3d(1, 0, 0)), new Line3d(new Point3d(3, 0, 0), new Point3d(4, 0, 0)));
            // The facing ends are (1, 0, 0) and (3, 0, 0), two apart.
            Near(2, pair.Item1.Distance(pair.Item2));

            // A segment through the triangle has distance 0; one beside it reaches the nearest edge.
            Triangle3d tri = new Triangle3d(new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(0, 4, 0));
            Near(0, Distance3d.TriangleSegment(tri, new Line3d(new Point3d(1, 1, -1), new Point3d(1, 1, 1))));
            Near(1, Distance3d.TriangleSegment(tri, new Line3d(new Point3d(1, 1, 1), new Point3d(2, 1, 1))));
            // (3, 3) lies beyond the edge x + y = 4; its nearest point there is (2, 2), sqrt(2)
            // away in the plane z = 0 that the segment crosses.
            Near(Math.Sqrt(2), Distance3d.TriangleSegment(tri, new Line3d(new Point3d(3, 3, -1), new Point3d(3, 3, 1))));
        }

        [Fact]
        public void ExtentsGridAndKdTreeQueries()
        {
            // The corners are given max first; DX still comes out 4 - 1 = 3.
            Extents3d e = new Extents3d(4, 5, 6, 1, 2, 3);
            Near(3, e.DX);
            e.Append(new Extents3d(new Point3d(0, 0, 0), new Point3d(1, 1, 1)));
            Near(0, 0, 0, e.MinPoint);
            Near(4, 5, 6, e.MaxPoint);
            e.Offset(1);
            // Offset(1) widens each side by 1, so DX grows from 4 to 6.
            Near(6, e.DX);
            // Boxes meeting only at the corner (1, 1, 1) count as overlapping.
            Assert.True(new Extents3d(0, 0, 0, 1, 1, 1).Overlaps(new Extents3d(1, 1, 1, 2, 2, 2)));
            Assert.False(new Extents3d(0, 0, 0, 1, 1, 1).Overlaps(new Extents3d(0, 0, 1.5, 2, 2, 2)));

            // Triangles go only into the cells they cross, and Collect finds them by box.
            GeometryGrid3d<Triangle3d> grid = new GeometryGrid3d<Triangle3d>(new Extents3d(0, 0, 0, 10, 10, 10), 10);
            Triangle3d low = new Triangle3d(new Point3d(0.5, 0.5, 0.5), new Point3d(9.5, 0.5, 0.5), new Point3d(0.5, 9.5, 0.5));
            Triangle3d high = new Triangle3d(new Point3d(0.5, 0.5, 8.5), new Point3d(2.5, 0.5, 8.5), new Point3d(0.5, 2.5, 8.5));
            grid.Add(low);
            grid.Add(high);
            Assert.True(grid.IsEmpty(9, 9, 0));   // inside the bounding box of low, outside the triangle
            Assert.False(grid.IsEmpty(1, 1, 0));
            Assert.Equal(new[] { low }, grid.Collect(2, 2, 0.5, 0.4));
            Assert.Equal(new[] { high }, grid.Collect(1, 1, 8.5, 0.4));
            // A box covering the whole grid returns both triangles.
            Assert.Equal(2, grid.Collect(new Extents3d(0, 0, 0, 10, 10, 10)).Count);

            List<Point3d> pts = new List<Point3d>();
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 5; j++)
                    for (int k = 0; k < 5; k++)
                        pts.Add(new Point3d(i, j, k));
            KDTree3d<Point3d> tree = new KDTree3d<Point3d>(pts);
            List<Point3d> inBox = tree.GetRange(new Extents3d(0.5, 0.5, 0.5, 2, 2, 2));
            // Only lattice points with every coordinate 1 or 2 fall in the box: 2 × 2 × 2 = 8.
            Assert.Equal(8, inBox.Count);
            Assert.All(inBox, p => Assert.True(p.x >= 1 && p.x <= 2 && p.y >= 1 && p.y <= 2 && p.z >= 1 && p.z <= 2));
        }

        [Fact]
        public void BspBooleansOfTwoOverlappingCubes()
        {
            // Two cubes of side 2 overlapping in a unit cube.
            List<Poly3d> a = Cube(0, 0, 0, 2);
            List<Poly3d> b = Cube(1, 1, 1, 2);
            Near(8, Volume(a));
            // Each cube holds 8 and they share the unit cube [1, 2]³, so the union is 8 + 8 - 1 =
            // 15 and each difference is 8 - 1 = 7; the looser tolerance allows for the faces the
            // BSP splits.
            Near(15, Volume(BSPTree3d.Union(a, b)), 1e-6);
            Near(1, Volume(BSPTree3d.Intersect(a, b)), 1e-6);
            Near(7, Volume(BSPTree3d.Subtract(a, b)), 1e-6);
            Near(7, Volume(BSPTree3d.Subtract(b, a)), 1e-6);
        }

        [Fact]
        public void ArcThroughThreePointsFlattensAndBoundsIn3d()
        {
            // Half circle of radius 1 about the origin, in the plane of the x axis and (0,1,1).
            double h = Math.Sqrt(0.5);
            Arc3d arc = new Arc3d(new Point3d(1, 0, 0), new Point3d(0, h, h), new Point3d(-1, 0, 0));
            Near(1, arc.Radius, 1e-9);
            Near(Math.PI, arc.Length, 1e-9);
            Near(0, 0, 0, arc.Center, 1e-9);
            // h = sqrt(0.5) puts (0, h, h) at distance 1 from the origin, and parameter 0.5 lands
            // on it.
            Near(0, h, h, arc.Eval(0.5), 1e-9);

            Poly3d flat = arc.Flatten(0.01, FlattenMode.Inside);
            Assert.True(flat.Points.Count > 8);
            Near(1, 0, 0, flat[0], 1e-9);
            Near(-1, 0, 0, flat[flat.Points.Count - 1], 1e-9);
            // Every flattened vertex lies on the unit circle and keeps y = z, so it stays in the
            // arc's plane.
            Assert.All(flat.Points, p => { Near(1, p.Distance(Point3d.Origo), 1e-9); Near(p.y, p.z, 1e-9); });

            Extents3d e = arc.Extents;
            Near(-1, 0, 0, e.MinPoint, 1e-9);
            // The arc's x runs from -1 to 1, and its highest point (0, h, h) sets the top of y and
            // z.
            Near(1, h, h, e.MaxPoint, 1e-9);
        }
    }
}
