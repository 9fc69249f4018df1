using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Telnora;
using Xunit;

namespace Telnora.Tests
{
    // The 2-D jobs that rest on PolyClip2d (which needs IntervalTree).
    public class PolyClipTests
    {
        static Region2d A() { return new Region2d(Shapes.Rect(0, 0, 2, 2)); }
        static Region2d B() { return new Region2d(Shapes.Rect(1, 1, 3, 3)); }

        [Fact]
        public void PolyClip2dSquares()
        {
            Assert.Equal(1.0, Shapes.Area(PolyClip2d.Intersect(A(), B())), 6);
            Region2d both = A();
            both.Add(B()[0]);
            Assert.Equal(7.0, Shapes.Area(PolyClip2d.Union(both)), 6);
            // two unit disks a radius apart (PolyClip2d rounds its nodes to LowEpsilonDigits)
            double lens = 2 * Math.PI / 3 - Math.Sqrt(3) / 2;
            Assert.Equal(lens, Shapes.Area(PolyClip2d.Intersect(new Region2d(Shapes.Circle(0, 0, 1)), new Region2d(Shapes.Circle(1, 0, 1)))), 3);
            // a circle inside the square adds nothing to it
            Region2d withCircle = A();
            withCircle.Add(Shapes.Circle(1, 1, 0.5));
            Assert.Equal(4.0, Shapes.Area(PolyClip2d.Union(withCircle)), 6);
        }

        [Fact]
        public void TrimmedOffsetOfSquare()
        {
            Region2d outer = Offset2d.GetTrimmed(Shapes.Rect(0, 0, 2, 2), 1, 10, OffsetGapType.Round);
            Assert.Equal(4 + 8 + Math.PI, Math.Abs(Shapes.Area(outer)), 6);
            // each edge of the result carries the label of the offset edge it came from
            Assert.All(outer[0].Points, n => Assert.IsType<int>(n.Tag));
        }

        [Fact]
        public void TrapezoidsCoverRegionWithHole()
        {
            Region2d r = new Region2d(Shapes.Rect(0, 0, 4, 4));
            Poly2d hole = Shapes.Rect(1, 1, 2, 2);
            hole.Reverse();
            r.Add(hole);
            List<Trapezoid> tz = Trapezoidize.Compute(r, false);
            Assert.Equal(15.0, tz.Sum(t => t.ToCCWPoly().Area), 6);
        }
    }
}
