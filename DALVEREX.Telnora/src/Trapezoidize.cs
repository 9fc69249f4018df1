/*
 * Decomposes a region into trapezoids with horizontal top and bottom edges by sweeping a line
 * downward. Every edge is flattened into straight segments, snapped to an endpointTol grid and
 * oriented top-down. Each segment yields an insert event at its upper end and a remove event at
 * its lower end, and the events are sorted by descending y. Between consecutive event heights, the
 * active edge list is kept in left-to-right order and paired off; each pair bounds one trapezoid,
 * so coverage follows even-odd filling. A last pass joins trapezoids stacked with collinear sides.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    // inspired by a published paper on trapezoidization, but in
    // retrospect I believe the usage of 'self-intersect' in that paper actually referred
    // to polygons with holes as well, since it used Trapezoidization to do its Boolean ops.
    public class Trapezoidize
    {
        /// <summary>
        /// A sweep segment whose Start is always the upper end; for a horizontal segment, Start is
        /// the left end.
        /// </summary>
        private class SweepSeg : Line2d
        {
            public readonly int Parity;
            public Point2d CurrentPosition;
            public LinkListNode<SweepSeg> InsertNode; // used to track deletions in AEL

            /// <summary>
            /// Truncates toward zero on a grid of 1/mul. With mul 1000, 1.23456 becomes 1.234 and
            /// -1.23456 becomes -1.234.
            /// </summary>
            double Fix(double v, double mul) { return Math.Truncate(v * mul) / mul; }
            public SweepSeg(Point2d startp, Point2d endp, double endpointTol)
            {
                // Truncating the points, instead of rounding, gave better results on
                // circle-circle intersection test.
                double mul = 1.0d / endpointTol;
                var start = new Point2d(Fix(startp.X, mul), Fix(startp.Y, mul));
                var end = new Point2d(Fix(endp.X, mul), Fix(endp.Y, mul));
                // Parity is -1 when the endpoints had to be swapped to put Start on top, and 1
                // otherwise.
                Parity = 1;
                if (start.Y == end.Y)
                {
                    if (start.X > end.X)
                    {
                        Calc.Swap(ref start, ref end);
                        Parity = -1;
                    }
                }
                else if (start.Y < end.Y)
                {
                    Calc.Swap(ref start, ref end);
                    Parity = -1;
                }
                Start = start;
                End = end;
                CurrentPosition = startp; // for use during sweeping
            }

            /// <summary>
            /// Both endpoints can snap to the same grid point; such segments are dropped before
            /// sweeping.
            /// </summary>
            public bool IsDegenerate { get { return Start.X == End.X && Start.Y == End.Y; } }

            /// <summary>
            /// Orders segments in the active list by comparing this segment's Start with the other
            /// segment's x at the same height. When the two x values are within 1e-9, the usual 2D
            /// cross product decides. Example: this = (-1,-1) going down-left and other = (1,-1)
            /// going down-right give vb×va = 1·(-1) - (-1)·(-1) = -2 &lt; 0. So this segment sorts
            /// left, which matches where it lies just below the shared point.
            /// </summary>
            public bool StartLessThan(SweepSeg other)
            {
                double Y = Start.y;
                double X = other.GetX(Y);
                double difa = Start.x - X;
                if (Calc.IsZero(difa, 1e-9)) // roughly the same x at Y
                {
                    Vector2d vb = other.End - other.Start;
                    Vector2d va = End - Start;
                    return (vb.Cross(va) < 0);
                }
                else if (difa < 0)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// An insert event sits at the segment's upper end, and a remove event at its lower end.
        /// </summary>
        private class SweepEvent
        {
            public SweepSeg Segment;
            public bool Insert;
            public SweepEvent(SweepSeg seg, bool insert) { Insert = insert; Segment = seg; }
            public Point2d Position { get { if (Insert) return Segment.Start; return Segment.End; } }
            public override string ToString() { return Position.ToString() + (Insert ? " Insert" : " Remove"); }
        }

        /// <summary>
        /// With handleSelfIntersections set, nodes are first added wherever polygons cross, so
        /// every crossing becomes a segment endpoint. flattenTol controls arc flattening, and
        /// endpointTol is the snapping grid.
        /// </summary>
        public static List<Trapezoid> Compute(Region2d region, bool handleSelfIntersections, double flattenTol = 1e-3, double endpointTol = 1e-3)
        {
            if (handleSelfIntersections) // expensive
                region = InsertNodesAtIntersections(region);

            var events = CreateSweepEvents(CreateSweepSegs(region, flattenTol, endpointTol));
            LinkList<SweepSeg> active = new LinkList<SweepSeg>(); // Active Edge List
            List<Trapezoid> result = new List<Trapezoid>();

            // An empty region or one made only of degenerate segments yields no trapezoids.
            if (events.Count < 1) return result;

            double current_scan_y = events[0].Position.Y;
            double prev_scan_y = current_scan_y;
            int eventIdx = 0;
            int numEvents = events.Count;   
            while (eventIdx < numEvents)
            {
                // This call consumes every event at current_scan_y, so the active list then
                // describes the strip just below that height.
                UpdateAEL(active, events, ref eventIdx, current_scan_y);
                prev_scan_y = current_scan_y;
                // After the last event, current_scan_y is left unchanged, so the final
                // EmitTrapezoids sees equal heights and emits nothing.
                if (eventIdx < events.Count)
                    current_scan_y = events[eventIdx].Position.Y;
                // The strip runs from the height just processed (top) down to the next event
                // height (bottom). Descending sort keeps ytop >= ybot.
                EmitTrapezoids(active, prev_scan_y, current_scan_y, result);
            }
            // The sweep cuts shapes at every event height even where the sides continue straight,
            // so the merge rejoins those pieces.
            return MergeTrapezoids(result, 1e-6);
        }

        static int skipcnt = 0;

        /// <summary>
        /// Entries 0 and 1 of the active list bound one trapezoid, 2 and 3 the next, and so on. An
        /// odd last entry is ignored.
        /// </summary>
        private static void EmitTrapezoids(LinkList<SweepSeg> ael, double ytop, double ybot, List<Trapezoid> result)
        {
            // Equal heights give a zero-height strip, which is skipped.
            if (ytop == ybot)
            {
                ++skipcnt;
                return;
            }
            // AEL is in left-to-right order. Pair up the segments, that's how to determine trapzs.
            LinkListNode<SweepSeg> node = ael.First;
            while (node != null)
            {
                var leftSeg = node.Data; node = node.Next;
                if (node == null) break;
                var rightSeg = node.Data; node = node.Next;

                double left_top = leftSeg.GetX(ytop);
                double left_bottom = leftSeg.GetX(ybot);
                double right_top = rightSeg.GetX(ytop);
                double right_bottom = rightSeg.GetX(ybot);

                // check for moments where the sightlines cross (this signifies a missed trapz well - needs 2)
                double left_difa = (left_top - right_top);
                double right_difa = (left_bottom - right_bottom);
                // A negative product means the pair swaps order between top and bottom, so the
                // strip is split at the crossing. A product of exactly zero, where the sides touch
                // at one end, counts as a normal trapezoid.
                bool crossed = left_difa * right_difa < 0;
                if (crossed)
                {
                    // Example: left runs from x=0 at ytop=10 to x=4 at ybot=0, and right runs from
                    // 4 to 0. They cross at P=(2,5). That gives an upper piece spanning 0..4 at
                    // y=10 narrowing to the point 2 at y=5, and a lower piece narrowing from 0..4
                    // at y=0 to the same point.
                    Line2d left_line = new Line2d(left_top, ytop, left_bottom, ybot);
                    Line2d right_line = new Line2d(right_top, ytop, right_bottom, ybot);
                    Point2d P;
                    // Need to only emit as many trapzs as we can. This could actually miss some if there's more than 2 crosses per sweep step.
                    if (Intersect2d.LineLine(left_line, right_line, out P))
                    {
                        //   /\ 
                        //  /  \
                        // /____\ __
                        //        \\ split these
                        //         \\
                        //          \\
                        //       ____\\_ __
                        //       \    \
                        //        \    \
                        //         \    \
                        //          \____\
                        Trapezoid tz1 = new Trapezoid(P.x, P.x, P.y, Math.Min(left_top, right_top), Math.Max(left_top, right_top), ytop);
                        Trapezoid tz2 = new Trapezoid(Math.Min(left_bottom, right_bottom), Math.Max(left_bottom, right_bottom), ybot, P.x, P.x, P.y);
                        result.Add(tz1);
                        result.Add(tz2);
                    }
                }
                else
                {
                    Trapezoid tz = new Trapezoid(left_bottom, right_bottom, ybot, left_top, right_top, ytop);
                    result.Add(tz);
                }
            }
        }

        /// <summary>
        /// Inserts and removes all events at height yscan and advances eventIndex past them. Exact
        /// equality works because heights come from snapped endpoints.
        /// </summary>
        private static void UpdateAEL(LinkList<SweepSeg> ael, List<SweepEvent> events, ref int eventIndex, double yscan)
        {
            int num_events = events.Count;
            while (eventIndex < num_events && events[eventIndex].Position.Y == yscan)
            {
                // A horizontal segment has its insert and remove at the same height. Because
                // inserts sort first, it is added and removed here without ever being in the list
                // when trapezoids are emitted. Removal erases the node saved at insert time, which
                // avoids searching the list.
                if (events[eventIndex].Insert)
                {
                    InsertSorted(ael, events[eventIndex]);
                    eventIndex++;
                }
                else
                {
                    // just delete the node itself, since ael begins and ends empty
                    ael.Erase(events[eventIndex].Segment.InsertNode);
                    eventIndex++;
                }
            }
        }

        /// <summary>
        /// Scans from the left and places the segment before the first entry it sorts left of, then
        /// stores the node for a later Erase.
        /// </summary>
        private static void InsertSorted(LinkList<SweepSeg> ael, SweepEvent evt)
        {
            // linear search for now - but could binary search tree it
            LinkListNode<SweepSeg> node = ael.First;
            while (node != null && !evt.Segment.StartLessThan(node.Data)) node = node.Next;
            node = ael.Insert(node, evt.Segment);
            evt.Segment.InsertNode = node; // keep track of our node so we can delete it in linear time
        }

        /// <summary>
        /// Makes an insert and a remove event for each segment and sorts them by descending y, with
        /// inserts first at equal y.
        /// </summary>
        private static List<SweepEvent> CreateSweepEvents(List<SweepSeg> segs)
        {
            List<SweepEvent> events = new List<SweepEvent>();
            foreach (var seg in segs)
            {
                var a = new SweepEvent(seg, true);
                var b = new SweepEvent(seg, false);
                events.Add(a);
                events.Add(b);
            }
            events.Sort((a, b) =>
            {
                Point2d pa = a.Position, pb = b.Position;
                if (pa.Y == pb.Y)
                {
                    // Booleans compare false < true, so negating puts inserts first. The remove
                    // event of a horizontal segment then never comes before its insert.
                    return -a.Insert.CompareTo(b.Insert); // opening events are before closing ones
                }
                return -pa.Y.CompareTo(pb.Y); // descending y for processing first
            });
            return events;
        }

        /// <summary>
        /// Linear arcs become one segment and curved arcs become a chain of segments, all snapped
        /// to endpointTol.
        /// </summary>
        private static List<SweepSeg> CreateSweepSegs(Region2d region, double flattenTol, double endpointTol)
        {
            List<SweepSeg> segs = new List<SweepSeg>();
            foreach (var poly in region)
            {
                foreach (var arc in poly)
                {
                    if (arc.Linear)
                    {
                        var seg = new SweepSeg(arc.Start, arc.End, endpointTol);
                        if (!seg.IsDegenerate) segs.Add(seg);
                    }
                    else
                    {
                        foreach (var larc in arc.Flatten(flattenTol, FlattenMode.Inside))
                        {
                            var seg = new SweepSeg(larc.Start, larc.End, endpointTol);
                            if (!seg.IsDegenerate) segs.Add(seg);
                        }
                    }
                }
            }
            return segs;
        }

        /// <summary>
        /// Greedily stacks later, unmerged trapezoids beneath each unmerged one. A candidate's top
        /// edge must match the current bottom edge exactly, and both side lines must stay straight
        /// across the join within tol. Each merged input is flagged so it is not output again.
        /// </summary>
        static List<Trapezoid> MergeTrapezoids(List<Trapezoid> trapz, double tol)
        {
            int i = 0, end = trapz.Count;
            // The distance helper returns squared distances, so the tolerance is squared too; tol
            // 1e-6 gives 1e-12.
            double fuzzTol = tol * tol;
            List<Trapezoid> result = new List<Trapezoid>();
            while (i < end)
            {
                if (trapz[i].AlreadyMerged)
                {
                    i++;
                    continue;
                }
                var orig_i = trapz[i]; // so endpoint tol doesn't keep accumulating
                Trapezoid cur = orig_i;
                trapz[i].AlreadyMerged = true;
                for (int j = i + 1; j < end; j++)
                {
                    if (trapz[j].AlreadyMerged)
                        continue;
                    var other = trapz[j];
                    // Inputs come in sweep order, top strip first, so the scan stops at the first
                    // candidate lying wholly below.
                    if (other.YTop < cur.YBottom) // any later ones will also fail
                        break;
                    if (cur.YBottom != other.YTop || cur.XBotLeft != other.XTopLeft || cur.XBotRight != other.XTopRight) continue; // not adjacent or close enough
                    // The side of the very first piece is tested against the candidate's bottom.
                    // Example: sides from (0,10) to (1,5) and then to (2,0) lie on one line, so
                    // (1,5) is at distance 0 and the pieces merge.
                    if (SquaredLinePointDistance(orig_i.XTopLeft, orig_i.YTop, other.XBotLeft, other.YBottom, orig_i.XBotLeft, orig_i.YBottom) > fuzzTol) continue; // within tol of not lying in each other's lines
                    if (SquaredLinePointDistance(orig_i.XTopRight, orig_i.YTop, other.XBotRight, other.YBottom, orig_i.XBotRight, orig_i.YBottom) > fuzzTol) continue;
                    // found one to merge with
                    cur = new Trapezoid(other.XBotLeft, other.XBotRight, other.YBottom, cur.XTopLeft, cur.XTopRight, cur.YTop);
                    // The merged trapezoid keeps the first piece's top and takes the candidate's
                    // bottom, so further candidates are tested against that new bottom.
                    trapz[j].AlreadyMerged = true;
                }
                result.Add(cur);
                i++;
            }
            return result;
        }

        /// <summary>
        /// Returns the squared distance from (fromx, fromy) to the infinite line through start and
        /// end. Example: the line (0,0)-(2,0) and the point (1,3) give c1 = 4, c2 = -6/4 = -1.5,
        /// and c2²·c1 = 9 = 3².
        /// </summary>
        public static double SquaredLinePointDistance(double startx, double starty, double endx, double endy, double fromx, double fromy)
        {
            // Squared Distance from Point to Line in 2D (and nearest point on line):
            // http://geomalgorithms.com/a02-_lines.html
            // and http://geomalgorithms.com/a02-_lines.html#Distance-to-Infinite-Line
            double ldifx = endx - startx;
            double ldify = endy - starty;
            double c1 = ldifx * ldifx + ldify * ldify;
            // A line shorter than 1e-3 gives no reliable direction, so the squared distance to its
            // start point is used; ldify is reused here for the y difference.
            if (c1 < 1e-6)
            {
                double difx = startx - fromx;
                ldify = starty - fromy;
                return difx * difx + ldify * ldify;
            }
            // c2 is the cross product divided by the squared length, so c2²·c1 equals cross²/c1,
            // the squared perpendicular distance.
            double c2 = ((starty - fromy) * (endx - startx) - (startx - fromx) * (endy - starty)) / c1;
            return Math.Abs(c2 * c2 * c1);
        }

        /// <summary>
        /// Splits each polygon's arcs at the crossing positions returned by
        /// PolyClip2d.FindIntersections. These come as one list per polygon, in region order, given
        /// as fractions of that polygon's total length.
        /// </summary>
        private static Region2d InsertNodesAtIntersections(Region2d reg)
        {
            // the annoying case of the day - a pair of polys, like when sweeping circle over circle.
            var polyintersects = PolyClip2d.FindIntersections(reg.Polys);
            Region2d res = new Region2d();
            for (int i = 0; i < reg.Count; i++)
            {
                // Sorting lets a single forward pass over the arcs consume the fractions in order.
                var plyinter = polyintersects[i];
                plyinter.Sort();
                Poly2d ply = reg[i];
                if (plyinter.Count == 0)
                {
                    res.AddRaw(ply);
                    continue;
                }
                // A polygon of near-zero length would make the fractions below divide by about
                // zero, so it is kept as it is.
                double len = ply.Length;
                if (len < 1e-6)
                {
                    // BROKEN POLY
                    res.AddRaw(ply);
                    continue;
                }
                double start = 0;
                int defidx = 0;
                Poly2d newply = new Poly2d();
                // start and mfrac bound the current arc's share of the polygon length.
                foreach (var arc in ply)
                {
                    double frac = arc.Length / len;
                    double mfrac = start + frac;
                    if (defidx < plyinter.Count && plyinter[defidx] <= mfrac)
                    {
                        List<double> splits = new List<double>();
                        while (defidx < plyinter.Count && plyinter[defidx] <= mfrac)
                        {
                            // Example: arcs of length 4 and 6 on a polygon of length 10, with a
                            // crossing at 0.6. The second arc covers 0.4..1.0, and 0.6 maps to
                            // (0.6-0.4)/0.6 ≈ 0.333 along that arc.
                            double arcfrac = Calc.Map(plyinter[defidx], start, mfrac, 0, 1);
                            splits.Add(arcfrac);
                            defidx++;
                        }
                        foreach (var spliced in arc.Split(splits))
                        {
                            newply.Add(spliced);
                        }
                    }
                    else
                        newply.Add(arc);
                    start = mfrac;
                }
                // Splitting can leave the last node a tiny distance from the first, so TryClose
                // with 1e-6 comes before marking the polygon closed.
                if (ply.Closed)
                {
                    newply.TryClose(1e-6); // shouldn't need
                    newply.Closed = true;
                }
                res.AddRaw(newply);
            }
            return res;
        }
    }
}
