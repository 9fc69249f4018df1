/*
 * Computes the upper outline of a set of integer line segments in a frame rotated by a given
 * angle. Add rotates each segment, keeps it with its endpoints ordered by x, and widens the range
 * left, right and bot. Compute sorts the segments by left x and starts from a floor segment one
 * unit below the lowest point across that range. InsertEdge then cuts each segment into the
 * outline so that the highest one over each x survives, and the outline is rotated back into a
 * polyline. Stretches covered by no segment stay at floor height. Coordinates are rounded after
 * each rotation, so points can shift by one unit.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    public class SkylineInt
    {
        /// <summary>
        /// Cosine and sine of the angle are used by Rotate, and those of its negative by
        /// RotateBack.
        /// </summary>
        private double ang, cs, si;
        private double csb, sib;

        /// <summary>
        /// These start at the opposite extremes so the first Add sets them. Compute uses them to
        /// place the floor segment.
        /// </summary>
        long left = long.MaxValue, right = long.MinValue;
        long bot = long.MaxValue;

        List<Pair<Clipper.IntPoint, Clipper.IntPoint>> lines = new List<Pair<Clipper.IntPoint, Clipper.IntPoint>>();

        public SkylineInt(double ang)
        {
            this.ang = ang;
            cs = Math.Cos(ang);
            si = Math.Sin(ang);
            csb = Math.Cos(-ang);
            sib = Math.Sin(-ang);
        }

        private void Rotate(ref Clipper.IntPoint p)
        {
            // Standard rotation by ang. For example, with ang = π/2 the point (1,0) goes to (0,1).
            double nx = p.X * cs - p.Y * si;
            double ny = p.Y * cs + p.X * si;
            p.X = Round(nx);
            p.Y = Round(ny);
        }
        private void RotateBack(ref Clipper.IntPoint p)
        {
            double nx = p.X * csb - p.Y * sib;
            double ny = p.Y * csb + p.X * sib;
            p.X = Round(nx);
            p.Y = Round(ny);
        }
        /// <summary>
        /// Halves are rounded away from zero: 2.5 gives 3 and -2.5 gives -3.
        /// </summary>
        private long Round(double value)
        {
            if (value < 0.0) return (long) (value - 0.5); else return (long) (value + 0.5);
        }

        public void Add(Clipper.IntPoint pa, Clipper.IntPoint pb)
        {
            Clipper.IntPoint a = new Clipper.IntPoint(pa), b = new Clipper.IntPoint(pb);
            Rotate(ref a);
            Rotate(ref b);
            // A segment that is vertical after rotation has no width in the outline, so it is
            // dropped.
            if (a.X == b.X)
                return;
            Pair<Clipper.IntPoint, Clipper.IntPoint> line = new Pair<Clipper.IntPoint,Clipper.IntPoint>();
            if (a.X > b.X)
            {
                line.First = b;
                line.Second = a;
            }
            else
            {
                line.First = a;
                line.Second = b;
            }
            if (a.X < left)
                left = a.X;
            if (b.X < left)
                left = b.X;
            if (a.X > right)
                right = a.X;
            if (b.X > right)
                right = b.X;
            if (a.Y < bot)
                bot = a.Y;
            if (b.Y < bot)
                bot = b.Y;
            lines.Add(line);
        }

        public List<Clipper.IntPoint> Compute()
        {
            if (lines.Count <= 0)
                return new List<Clipper.IntPoint>();
            // After sorting by left x, each edge starts at or after the previous one. This keeps
            // InsertEdge's backward search from the last node short.
            lines.Sort((a, b) => { return a.First.X.CompareTo(b.First.X); });

            LinkList<Pair<Clipper.IntPoint, Clipper.IntPoint>> skyline = new LinkList<Pair<Clipper.IntPoint, Clipper.IntPoint>>();
            // The floor at bot - 1 lies below every endpoint and spans left to right. So every
            // edge sits over outline segments and starts out on or above the floor.
            skyline.AddLast(new Pair<Clipper.IntPoint, Clipper.IntPoint>(new Clipper.IntPoint(left, bot - 1), new Clipper.IntPoint(right, bot - 1)));
            foreach (Pair<Clipper.IntPoint, Clipper.IntPoint> line in lines)
                InsertEdge(line.First, line.Second, skyline);

            List<Clipper.IntPoint> result = new List<Clipper.IntPoint>();
            foreach (Pair<Clipper.IntPoint, Clipper.IntPoint> line in skyline)
            {
                Clipper.IntPoint p1 = new Clipper.IntPoint(line.First), p2 = new Clipper.IntPoint(line.Second);
                RotateBack(ref p1);
                RotateBack(ref p2);
                // Neighbouring outline segments share an endpoint, so a start point is skipped
                // when it repeats the last point added.
                if (result.Count <= 0 || result[result.Count - 1].X != p1.X || result[result.Count - 1].Y != p1.Y)
                    result.Add(p1);
                result.Add(p2);
            }

            return result;
        }

        /// <summary>
        /// Linear interpolation rounded to an integer. For a=(0,0), b=(10,5) and x=4, dx/dy is 2
        /// and the result is 2. Flat and vertical segments return a.Y.
        /// </summary>
        private long GetY(Clipper.IntPoint a, Clipper.IntPoint b, long x)
        {
            long dx = b.X - a.X;
            long dy = b.Y - a.Y;
            if (dx == 0) return a.Y;
            if (dy != 0) return Round(((double) (x - a.X)) / (((double)dx)/((double)dy))) + a.Y;
            return a.Y;
        }

        /// <summary>
        /// Merges one edge p1..p2 into the outline, which stays ordered by x with its segments
        /// touching end to end. Each pass handles the part of the edge over one outline segment
        /// a..b and carries any part beyond b, as np1..np2, to the next segment. When nothing is
        /// carried, np1 and np2 both equal p2, so the next pass sees p1.X == p2.X and stops.
        /// </summary>
        private void InsertEdge(Clipper.IntPoint p1, Clipper.IntPoint p2, LinkList<Pair<Clipper.IntPoint, Clipper.IntPoint>> skyline)
        {
            LinkListNode<Pair<Clipper.IntPoint, Clipper.IntPoint>> node = skyline.Last;
            // Back up to the outline segment under p1, stopping at the first node, which starts at
            // left.
            while (node != skyline.First && p1.X < node.Data.First.X)
                node = node.Prev;
            while (node != null)
            {
                if (p1.X == p2.X)
                    break;
                Clipper.IntPoint a = node.Data.First, b = node.Data.Second;
                if (a.X >= p2.X)
                    break;
                Clipper.IntPoint np1 = new Clipper.IntPoint(p2), np2 = new Clipper.IntPoint(p2);
                // The edge runs past this segment, so it is cut at b.X and the right part is kept
                // for later passes.
                if (p2.X > b.X)
                {
                    np2 = new Clipper.IntPoint(p2.X, p2.Y);
                    p2.Y = GetY(p1, p2, b.X);
                    p2.X = b.X;
                    np1 = new Clipper.IntPoint(p2.X, p2.Y);
                }
                Clipper.IntPoint sip1 = new Clipper.IntPoint(p1.X, GetY(a, b, p1.X));
                Clipper.IntPoint sip2 = new Clipper.IntPoint(p2.X, GetY(a, b, p2.X));
                // A positive difference means the edge is above the outline segment at that end.
                long d1 = p1.Y - sip1.Y, d2 = p2.Y - sip2.Y;
                // The edge is on or above the whole overlap. The old segment is replaced by its
                // left remainder, the edge and its right remainder, inserted right to left from
                // the node Erase returned. Any piece of zero width is skipped.
                if (d1 >= 0 && d2 >= 0)
                {
                    node = skyline.Erase(node);
                    LinkListNode<Pair<Clipper.IntPoint, Clipper.IntPoint>> temp = node;
                    if (sip2.X != b.X)
                        node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(sip2, b));
                    if (p1.X != p2.X)
                        node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(p1, p2));
                    if (a.X != sip1.X)
                        node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(a, sip1));
                    p1 = np1;
                    p2 = np2;
                    node = temp;
                }
                else if (d1 <= 0 && d2 <= 0)
                {
                    // The edge is on or below the outline everywhere here, so the outline stays
                    // and only the carried part moves on.
                    node = node.Next;
                    p1 = np1;
                    p2 = np2;
                }
                else
                {
                    Clipper.IntPoint pt;
                    // The edge crosses this segment. If rounding leaves no crossing inside both,
                    // the edge is treated as lying below.
                    if (!Intersect(p1, p2, a, b, out pt))
                    {
                        node = node.Next;
                        p1 = np1;
                        p2 = np2;
                    }
                    else if (d1 > 0)
                    {
                        // The edge is higher on the left, so it takes over from p1 to the crossing
                        // point and the old segment keeps the rest.
                        node = skyline.Erase(node);
                        LinkListNode<Pair<Clipper.IntPoint, Clipper.IntPoint>> temp = node;
                        if (pt.X != b.X)
                            node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(pt, b));
                        if (p1.X != pt.X)
                            node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(p1, pt));
                        if (a.X != sip1.X)
                            node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(a, sip1));
                        p1 = np1;
                        p2 = np2;
                        node = temp;
                    }
                    else
                    {
                        // The edge is higher on the right, so the old segment keeps everything up
                        // to the crossing point and the edge takes over from there to p2.
                        node = skyline.Erase(node);
                        LinkListNode<Pair<Clipper.IntPoint, Clipper.IntPoint>> temp = node;
                        if (sip2.X != b.X)
                            node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(sip2, b));
                        if (pt.X != p2.X)
                            node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(pt, p2));
                        if (a.X != pt.X)
                            node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(a, pt));
                        p1 = np1;
                        p2 = np2;
                        node = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Determinant-based segment intersection. d is zero for parallel lines, a and b are
        /// positions along each segment from 0 to 1, and the point is taken on the first segment.
        /// For (0,0)-(10,10) and (0,10)-(10,0), d = 200, a = b = 0.5 and pt = (5,5).
        /// </summary>
        private bool Intersect(Clipper.IntPoint l1p1, Clipper.IntPoint l1p2, Clipper.IntPoint l2p1, Clipper.IntPoint l2p2, out Clipper.IntPoint pt)
        {
            pt = new Clipper.IntPoint();
            long d = (l1p1.X * (l2p2.Y - l2p1.Y)) + (l1p2.X * (l2p1.Y - l2p2.Y)) + (l2p2.X * (l1p2.Y - l1p1.Y)) + (l2p1.X * (l1p1.Y - l1p2.Y));
            if (Math.Abs(d) > 0)
            {
                double a = (double) (l1p1.X * (l2p2.Y - l2p1.Y) + l2p1.X * (l1p1.Y - l2p2.Y) + l2p2.X * (l2p1.Y - l1p1.Y)) / ((double) d);
                if (a < 0 || a > 1) return false;
                double b = (double) (-(l1p1.X * (l2p1.Y - l1p2.Y) + l1p2.X * (l1p1.Y - l2p1.Y) + l2p1.X * (l1p2.Y - l1p1.Y))) / ((double) d);
                if (b < 0 || b > 1)
                    return false;
                pt = new Clipper.IntPoint(l1p1.X + Round(a * (l1p2.X - l1p1.X)), l1p1.Y + Round(a * (l1p2.Y - l1p1.Y)));
                return true;
            }
            return false;
        }

    }
}
