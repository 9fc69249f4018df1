/*
 * Checks numerics, grids, graph search, containers and AutoCAD script output of the
 * DALVEREX.Telnora library against cases whose answers can be worked by hand. Each fact builds its
 * inputs, calls the library once or a few times, and compares the result with a hand-traced value,
 * mostly to a fixed number of decimals. The Script helper at the end captures whatever a writer
 * emits, so the script tests can compare plain string arrays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DALVEREX.Telnora;
using Xunit;

namespace Telnora.Tests
{
    // The numerics, grids, graphs and containers of 004.
    public class TelnoraMoreTests
    {
        [Fact]
        public void ReadmeExampleOffsetsABulgedOutline()
        {
            // The README's library example, as written there.
            Poly2d d = new Poly2d();
            d.Add(0, 0);
            d.Add(4, 0);
            d.Add(4, 2, 1.0);   // bulge 1: a half circle from (4,2) over to (0,2)
            d.Add(0, 2);
            d.Closed = true;
            Poly2d bigger = d.Offset(1.0, OffsetGapType.Round, 10.0);
            // area + perimeter * 1 + pi * 1^2 for a convex outline
            Assert.Equal(8 + 2 * Math.PI, d.Area, 9);
            // The perimeter is 4 + 2 + 2 plus the arc length 2pi, so the offset area is (8 + 2pi)
            // + (8 + 2pi) * 1 + pi = 16 + 5pi.
            Assert.Equal(16 + 5 * Math.PI, bigger.Area, 9);
        }

        [Fact]
        public void Rat64StaysExactPastLongRange()
        {
            Rat64 third = Rat64.One / (Rat64.One + Rat64.One + Rat64.One);
            Assert.True(third + third + third == Rat64.One);
            // The double 0.5 is converted to a Rat64 before the comparison, so this also checks
            // comparison across values built in different ways.
            Assert.True((Rat64)0.5 > third);
            Assert.Equal(-1, (Rat64.Zero - third).Sign);
            // 40 factors of 3 and of 1/3: numerator and denominator reach 3^40 * 10^160, far past
            // a long, and still give exactly one.
            Rat64 p = Rat64.One;
            for (int i = 0; i < 40; i++)
                p = p * (Rat64)3.0 * third;
            Assert.True(p == Rat64.One);
            Assert.Equal(1.0, (double)p, 12);
        }

        [Fact]
        public void BinGridFromSpansFindsLargestFreeRectangle()
        {
            // 6 x 4 cells: row 0 full, cells 0..1 of rows 1 and 2 full, row 3 free.
            SpanGrid spans = new SpanGrid(new Point(0, 0), 6, 4, 1.0);
            spans.Add(0, 0, 2);
            // With the first Add, cells 0..5 of row 0 form one span, which is why the row's count
            // is 1.
            spans.Add(0, 3, 5);   // touches the first span and merges with it
            spans.Add(1, 0, 1);
            // The bounds are given high to low here, yet Get(1, 2) below shows cells 0..1 of row 2
            // are still filled.
            spans.Add(2, 1, 0);
            Assert.Equal(1, spans.Count(0));
            BinGrid grid = new BinGrid(spans);
            Assert.True(grid.Get(5, 0));
            Assert.True(grid.Get(1, 2));
            Assert.False(grid.Get(2, 2));
            Assert.False(grid.Get(0, 3));
            // The free block is cells 2..5 of rows 1..3: 4 x 3.
            Extents2d best = grid.LargestRectangle();
            Assert.Equal(2.0, best.Left, 9);
            // Right and Top lie one cell past the last free cell, since each cell spans 1.0 from
            // an origin at 0.
            Assert.Equal(6.0, best.Right, 9);
            Assert.Equal(1.0, best.Bottom, 9);
            Assert.Equal(4.0, best.Top, 9);
            // Only row 1 of 6 x 3 cells is free: the best is that single row.
            grid = new BinGrid(6, 3, 0, 0, 1.0);
            for (int x = 0; x < 6; x++) { grid.Set(x, 0); grid.Set(x, 2); }
            best = grid.LargestRectangle();
            Assert.Equal(new double[] { 0, 6, 1, 2 }, new[] { best.Left, best.Right, best.Bottom, best.Top });
        }

        [Fact]
        public void LUTGridFindsAVerticalLineInItsCell()
        {
            LUTGrid<int> grid = new LUTGrid<int>(0, 0, 10, 10, 10, 10);
            grid.InsertLine(2.5, 1.5, 2.5, 5.5, 7);
            Set<int> found = new Set<int>();
            // The query segment lies inside cell (2, 3), which the vertical line at x = 2.5 passes
            // through on its way from row 1 to row 5.
            grid.GetLine(2.2, 3.2, 2.8, 3.8, found);
            Assert.True(found.Contains(7));
        }

        [Fact]
        public void BitGridDistanceTransform()
        {
            BitGrid2d bits = new BitGrid2d(5, 5);
            bits.SetBit(0, 0);
            bits.SetBit(4, 4);
            float[,] d = bits.DistanceTranform();
            Assert.Equal(0f, d[0, 0]);
            Assert.Equal(1f, d[1, 0]);
            // (4,0) is 4 from both set bits, and no cell is farther from its nearest set bit.
            Assert.Equal(4f, d[4, 0]);
            Assert.Equal(Math.Sqrt(8), d[2, 2], 5);
            // The nearest set bit is (4,4), at offsets 1 and 2, giving sqrt 5; (0,0) is sqrt 13
            // away.
            Assert.Equal(Math.Sqrt(5), d[3, 2], 5);
            // rescaled to 0..10
            Assert.Equal(10f, bits.DistanceTranform(10)[4, 0], 4);
        }

        [Fact]
        public void DijkstraShortestPath()
        {
            Dijkstra g = new Dijkstra();
            DijkstraNode a = g.Add(new DijkstraNode()), b = g.Add(new DijkstraNode()),
                         c = g.Add(new DijkstraNode()), d = g.Add(new DijkstraNode()), lone = g.Add(new DijkstraNode());
            g.Connect(a, b, 1);
            g.Connect(a, c, 5);
            g.Connect(b, c, 2);
            g.Connect(c, d, 1);
            g.Connect(b, d, 7);
            g.FindShortestPath(a, d);
            // a-b-c-d costs 1 + 2 + 1 = 4, beating a-c-d at 6 and a-b-d at 8.
            Assert.Equal(4, d.DistanceFromStart);
            Assert.Same(c, d.Previous);
            Assert.Same(b, c.Previous);
            Assert.Same(a, b.Previous);
            // The unconnected node is never reached, so it keeps double.MaxValue as its distance.
            Assert.Equal(double.MaxValue, lone.DistanceFromStart);
        }

        [Fact]
        public void SampleInterpolatorReproducesLinearFunction()
        {
            Func<double, double, double> f = (x, y) => 2 * x + 3 * y + 1;
            SampleInterpolator2d si = new SampleInterpolator2d();
            // A fixed seed keeps the random sample points the same on every run.
            Random rnd = new Random(7);
            si.AddSample(0, 0, f(0, 0));
            si.AddSample(10, 0, f(10, 0));
            si.AddSample(0, 10, f(0, 10));
            si.AddSample(10, 10, f(10, 10));
            for (int i = 0; i < 20; i++)
            {
                double x = rnd.NextDouble() * 10, y = rnd.NextDouble() * 10;
                si.AddSample(x, y, f(x, y));
            }
            // Both query points lie inside the square of corner samples, and since the data is
            // linear, a match to 9 decimals means the interpolation reproduces it exactly.
            Assert.Equal(f(1.3, 2.6), si.Interpolate(1.3, 2.6)[0], 9);
            Assert.Equal(f(8.9, 4.4), si.Interpolate(8.9, 4.4)[0], 9);
        }

        [Fact]
        public void ContainersThroughTheirJobs()
        {
            // Poly2d.Simplify keeps its nodes in a LinkList and orders their errors in a SkipList:
            // the three nodes that lie on the edges of a square go first.
            Poly2d p = new Poly2d();
            foreach (var xy in new[] { (0.0, 0.0), (2.0, 0.0), (4.0, 0.0), (4.0, 4.0), (4.0, 4.1), (0.0, 4.0), (0.0, 2.0) })
                p.Add(new Point2d(xy.Item1, xy.Item2));
            p.Closed = true;
            // Dropping (2,0), (0,2) and (4,4) leaves (0,0), (4,0), (4,4.1), (0,4), whose shoelace
            // area is 32.4 / 2 = 16.2.
            Poly2d s = p.Simplify(4);
            Assert.Equal(4, s.NodeCount);
            // Abs makes the check independent of the orientation of the result.
            Assert.Equal(16.2, Math.Abs(s.Area), 9);

            // OverScan3d sweeps with a LinkList and reports only boxes of different sets that meet.
            OverScan3d<Triangle3d> scan = new OverScan3d<Triangle3d>();
            Triangle3d t1 = new Triangle3d(new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(0, 2, 0));
            Triangle3d t2 = new Triangle3d(new Point3d(1, 1, 0), new Point3d(3, 1, 0), new Point3d(1, 3, 0));
            Triangle3d t3 = new Triangle3d(new Point3d(9, 9, 0), new Point3d(10, 9, 0), new Point3d(9, 10, 0));
            scan.Add(t1, 0);
            scan.Add(t2, 1);
            // t3 shares set 1 with t2 and lies far from t1, so the only pair reported is t1 with
            // t2, whose boxes meet over [1,2] x [1,2].
            scan.Add(t3, 1);
            List<Tuple<Triangle3d, Triangle3d>> met = new List<Tuple<Triangle3d, Triangle3d>>();
            scan.FindOverlaps((x, y) => { met.Add(Tuple.Create(x, y)); return false; });
            Assert.Single(met);
            // The order within the reported pair is not checked, only that both triangles appear.
            Assert.Contains(t1, new[] { met[0].Item1, met[0].Item2 });
            Assert.Contains(t2, new[] { met[0].Item1, met[0].Item2 });

            // Cache runs its creator once per key; Set drops repeats; Bijection looks up both ways.
            int made = 0;
            Cache<int, string> cache = new Cache<int, string>(i => { made++; return new string('x', i); });
            Assert.Equal("xxx", cache[3]);
            Assert.Equal("xxx", cache[3]);
            // The second lookup of key 3 does not run the creator again.
            Assert.Equal(1, made);
            Set<int> set = new Set<int>(1, 2, 2, 3);
            Assert.Equal(3, set.Count());
            Bijection<string, int> bi = new Bijection<string, int>();
            bi["one"] = 1;
            bi["two"] = 2;
            Assert.Equal("two", bi.FindKey(2));
            // Value 1 already belongs to "one", so giving it to a new key must throw exactly
            // Exception, since Assert.Throws rejects derived types.
            Assert.Throws<Exception>(() => bi["three"] = 1);

            // SkipList finds every value it holds, whatever heights its nodes drew.
            for (int k = 0; k < 50; k++)
            {
                SkipList<int> skip = new SkipList<int>();
                for (int i = 0; i < 20; i++) skip.Add(i);
                for (int i = 0; i < 20; i++) Assert.Equal(i, skip.Find(i).Data);
                Assert.NotNull(skip.Erase(19));
                Assert.Equal(19, skip.Count);
            }
        }

        [Fact]
        public void RealMatrixSolvesLinearSystem()
        {
            // The nine entries after the 3 are read row by row as 2x+y-z=8, -3x-y+2z=-11,
            // -2x+y+2z=-3; the answer (2, 3, -1) checks out as 4+3+1=8, -6-3-2=-11 and -4+3-2=-3.
            RealMatrix m = new RealMatrix(3, 2, 1, -1, -3, -1, 2, -2, 1, 2);
            double[] x = m.Solve(new double[] { 8, -11, -3 });
            Assert.Equal(2, x[0], 9);
            Assert.Equal(3, x[1], 9);
            Assert.Equal(-1, x[2], 9);
        }

        [Fact]
        public void CalcFindsRootsAndIntegrates()
        {
            // (x-1)(x-2)(x-4) = x^3 - 7x^2 + 14x - 8
            List<double> roots = new List<double>();
            // The coefficients run from the highest power down, and the roots come back in
            // ascending order.
            Assert.True(Calc.SolvePoly(new List<double> { 1, -7, 14, -8 }, -10, 10, 1e-10, roots));
            Assert.Equal(3, roots.Count);
            Assert.Equal(1, roots[0], 6);
            Assert.Equal(2, roots[1], 6);
            Assert.Equal(4, roots[2], 6);
            // x^2 + 1 has no real root, so bisection on [-1, 1] must report failure.
            Assert.False(Calc.Bisection(new List<double> { 1, 0, 1 }, -1, 1, 1e-9, 100, out double none));

            // The integral of sin over 0..pi is 2, and that of x^2 over 0..1 is 1/3.
            Assert.Equal(2.0, Calc.IntegrateSimpson(Math.Sin, 0, Math.PI, 20, 1e-10), 8);
            Assert.Equal(1.0 / 3.0, Calc.IntegrateSimpson(x => x * x, 0, 1, 20, 1e-12), 10);
        }

        [Fact]
        public void AutoCadScriptsForSmallPolylines()
        {
            // An open polyline: a line, then a CCW half circle bulge.
            Poly2d p = new Poly2d();
            p.Add(new Point2d(0, 0), 0);
            p.Add(new Point2d(2, 0), 1);
            p.Add(new Point2d(4, 0));
            // A bulge of 1 is a half circle, so the arc from (2,0) to (4,0) has its centre at the
            // midpoint (3,0) and sweeps 180 degrees; the trailing empty line ends the command.
            Assert.Equal(new[] { "color 3", "pline", "0,0", "2,0", "arc", "CE", "3,0", "angle", "180", "" },
                         Script(sw => p.WriteAutoCADScript(sw, 3)));

            Poly3d q = new Poly3d();
            q.Add(new Point3d(0, 0, 0));
            q.Add(new Point3d(1, 2, 3.5));
            q.Closed = true;
            // 3D points are written with two decimals, and Closed adds a final "close".
            Assert.Equal(new[] { "color 1", "3dpoly", "0.00,0.00,0.00", "1.00,2.00,3.50", "close" },
                         Script(sw => q.WriteAutoCadScript(sw, 1)));
            Assert.Equal(new[] { "color 2", "line 0.00,0.00,0.00 1.00,2.00,3.50", "" },
                         Script(sw => q.Segment(0).WriteAutoCADScript(sw, 2)));
        }

        static string[] Script(Action<StreamWriter> write)
        {
            // The output goes to memory, so the text can be read back after Flush.
            MemoryStream ms = new MemoryStream();
            StreamWriter sw = new StreamWriter(ms);
            write(sw);
            sw.Flush();
            // A leading byte order mark is removed in case the encoding wrote one.
            string text = System.Text.Encoding.UTF8.GetString(ms.ToArray()).TrimStart('\uFEFF');
            // After removing carriage returns and splitting on newlines, the last piece is
            // dropped; it is empty when the output ends with a newline, so an "" in an expected
            // array stands for a blank line that was written.
            return text.Replace("\r", "").Split('\n').Take(text.Replace("\r", "").Split('\n').Length - 1).ToArray();
        }
    }
}
