/*
 * Computes offset curves of 2D polylines built from lines and bulge arcs. Corners are filled
 * either with round arcs about the original vertex or by extending neighbouring offset edges until
 * they meet, clipped at maxDist. GetTrimmed is the full path: GetForbiddenArea pairs the untrimmed
 * offset with a rounded offset on the other side, nodes are labelled, PolyClip2d.Union merges
 * them, arcs labelled from the untrimmed offset are kept, and JoinArcs chains them.
 * GetRawOffsetRound and GetRawOffsetExtend both offset each edge with OffsetArc and then repair
 * each joint between consecutive edges, the extend variants through ExtendConnectArcs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace DALVEREX.Telnora
{
    public class Offset2d
    {
        // https://cnx.org/contents/JbQe-bZ7@5/Offset-To-Bulge-and-Trimming
        public static Region2d GetTrimmed(Poly2d pline, double signedDist, double maxDist, OffsetGapType type)
        {
            var reg = new Region2d();
            // Labels run consecutively over the nodes of every paired polyline, and the untrimmed
            // offset always comes first. So labels 0 to maxEdgeId - 1 fall on the nodes that start
            // its edges.
            int labelIndex = 0;
            int maxEdgeId = 0;
            var pairedForbiddenArea = GetForbiddenArea(pline, signedDist, maxDist, type, out maxEdgeId);

            // Label
            foreach (var pl in pairedForbiddenArea)
                for (int j = 0; j < pl.NodeCount; j++)
                    pl[j].Tag = labelIndex++;

            // Union all edges
            var unionResult = PolyClip2d.Union(pairedForbiddenArea);
            // Union arcs are filtered by the Tag they carry. Anything labelled maxEdgeId or above
            // belongs to the reversed opposite offset or the end caps and is dropped.
            var untrimmedArc = new List<Arc2d>();

            // Remove all paired data pollution
            foreach (var pl in unionResult)
                foreach (var item in pl)
                    if ((int)item.Tag < maxEdgeId)
                        untrimmedArc.Add(item);

            // Reconnection
            return JoinArcs(untrimmedArc);
        }

        /// <summary>
        /// Chains arcs greedily in the order given. Each arc joins the first polyline whose end is
        /// within 1e-6 of its start (squared distance below 1e-12), otherwise it starts a new one.
        /// Chains are never merged or prepended to, so an arc arriving before its predecessor
        /// leaves the path split in two.
        /// </summary>
        static private Region2d JoinArcs(List<Arc2d> arcsToJoin)
        {
            var reg = new Region2d();
            // Reconnection
            foreach (var a in arcsToJoin)
            {
                bool isAdded = false;

                foreach (var pl in reg.Polys)
                {
                    if (pl.End.SquaredDistance(a.Start) < 1e-12)
                    {
                        pl.Add(a);
                        isAdded = true;
                        break;
                    }
                }
                if (!isAdded)
                {
                    var newpl = new Poly2d();
                    newpl.Add(a);
                    reg.AddRaw(newpl);
                }
            }

            foreach (var item in reg)
                item.TryClose();

            return reg;
        }

        /// <summary>
        /// For a closed input, returns the untrimmed offset plus the reversed round offset at
        /// -signedDist. For an open input, returns one closed loop: the untrimmed offset, a cap
        /// about the input's end, the reversed opposite offset, and a cap about its start.
        /// maxEdgeId always receives the untrimmed offset's edge count.
        /// </summary>
        static private List<Poly2d> GetForbiddenArea(Poly2d pline, double signedDist, double maxDist, OffsetGapType type, out int maxEdgeId)
        {
            var paired = new List<Poly2d>();
            if (pline.Closed)
            {
                var dir = pline.Direction;

                var exOffset = GetUntrimmed(pline, signedDist, maxDist, type);
                maxEdgeId = exOffset.EdgeCount;
                paired.Add(exOffset);

                var innerRound = GetRawOffsetRound(pline, -signedDist);
                innerRound.Reverse();
                paired.Add(innerRound);
            }
            else // Open
            {
                var exOffset = GetUntrimmed(pline, signedDist, maxDist, type);
                maxEdgeId = exOffset.EdgeCount;
                var innerRound = GetRawOffsetRound(pline, -signedDist);
                var srt = pline.Start;
                var end = pline.End;
                innerRound.Reverse();

                var pl2 = new Poly2d();
                pl2.Add(exOffset, false);
                // Each cap arc is centred on an original end point and bridges the two offsets
                // there, turning clockwise when signedDist is negative.
                pl2.Add(Arc2d.CreateCSE(end, pl2.End, innerRound.Start, signedDist < 0 ? Direction.CW : Direction.CCW));
                pl2.Add(innerRound, false);
                pl2.Add(Arc2d.CreateCSE(srt, innerRound.End, pl2.Start, signedDist < 0 ? Direction.CW : Direction.CCW));
                pl2.TryClose();
                paired.Add(pl2);
            }
            return paired;
        }

        static public Poly2d GetUntrimmed(Poly2d pl, double signedDist, double maxDist, OffsetGapType type)
        {
            if (type == OffsetGapType.Extend)
                return GetRawOffsetExtend(pl, signedDist, maxDist);
            else if (type == OffsetGapType.Round)
                return GetRawOffsetRound(pl, signedDist);
            else
                throw new Exception("Invalid offset mode");
        }
        
        /// <summary>
        /// 1回オフセットさせてから接続する
        /// 鋭角などは、1回Pofylineを折り返して調整する
        /// </summary>
        static public Poly2d GetRawOffsetRound(Poly2d pl, double off)
        {
            var closed = pl.Closed;
            var offsetArcs = new List<Arc2d>(pl.EdgeCount);
            var orgArc = new List<Arc2d>(pl.EdgeCount);
            foreach (var a in pl)
            {
                // Edges shorter than 1e-3 are skipped before offsetting, so their neighbours are
                // treated as adjacent; if none remain, an empty polyline is returned.
                if (a.Length >= 1e-3)
                {
                    var offArc = OffsetArc(a, off);
                    offsetArcs.Add(offArc);
                    orgArc.Add(a);
                }
            }
            var out1 = new Poly2d();
            if (offsetArcs.Count <= 0) return out1;

            // Ends true only when the last pass of a closed polyline moved the start of offset arc
            // 0, which was already added to out1; the block after the loop repairs node 0.
            var loopArc = false;

            for (int i = 0; i < offsetArcs.Count; i++ )
            {
                var nextIdx = (i + 1) % offsetArcs.Count;
                // curArc and nextArc are copies, so the tests and the trial trimming below leave
                // offsetArcs untouched; only explicit SetEnd/SetStart calls on offsetArcs shape
                // the output.
                var curArc = new Arc2d(offsetArcs[i]);
                var nextArc = new Arc2d(offsetArcs[nextIdx]);
                // For an open polyline the last pass pairs the final arc with the first, a joint
                // that does not exist; the isLoopArc guards keep it from moving the final arc's
                // end.
                bool isLoopArc = i == offsetArcs.Count - 1;

                // Assume res tolerance
                if (curArc.End.SquaredDistance(nextArc.Start) > 1e-6 && curArc.Start.Distance(nextArc.End) > 1e-6 &&
                    Intersect2d.ArcArc( curArc, nextArc, out Point2d pts0, out Point2d pts1) > 0)
                {
                    // Use furthst intersect point
                    if (pts1 != null)
                    {
                        // Of two crossings, the one with the lower parameter on the next offset
                        // arc, reached first from its start, becomes the joint. Crossings are only
                        // searched when the arcs do not already touch end to start or start to
                        // end.
                        double param0 = offsetArcs[nextIdx].Param(pts0);
                        double param1 = offsetArcs[nextIdx].Param(pts1);
                        if (param0 > param1)
                            pts0 = pts1;
                    }

                    // Set trim param
                    if (closed || !isLoopArc)
                        offsetArcs[i].SetEnd(pts0);
                    offsetArcs[nextIdx].SetStart(pts0);
                    out1.Add(offsetArcs[i]);
                    loopArc = i == offsetArcs.Count - 1 && closed;
                }
                // No intersection point but close each other
                else if (curArc.Distance(nextArc.Start) < 1e-3)
                {
                    // Set trim param
                    if (closed || !isLoopArc)
                    {
                        offsetArcs[i].SetEnd(nextArc.Start);
                    }
                    out1.Add(offsetArcs[i]);
                    loopArc = i == offsetArcs.Count - 1 && closed;
                }
                else if (nextArc.Distance(curArc.End) < 1e-3)
                {
                    // Set trim param
                    if (closed || !isLoopArc)
                    {
                        offsetArcs[nextIdx].SetStart(curArc.End);
                    }
                    out1.Add(offsetArcs[i]);

                    loopArc = i == offsetArcs.Count - 1 && closed;
                }
                else
                {
                    // Make zero length arc
                    var tmpArc = Arc2d.CreateCSE(orgArc[i].End, curArc.End, nextArc.Start, off > 0 ? Direction.CCW : Direction.CW);
                    // Gap fallback: a filler arc centred on the original vertex runs from the
                    // current offset end to the next offset start, counter-clockwise for positive
                    // off. A sweep beyond about half a turn is swapped for its complement.
                    if (tmpArc.SweepAngle > 3.1415936535897933)
                        tmpArc = tmpArc.Complement();
                    tmpArc.Tag = curArc.Tag;

                    // Set trim param
                    curArc.SetEnd(tmpArc.MidPoint);
                    // Trial trim at the filler midpoint. If the trimmed copies pass within 1e-3 of
                    // the filler's start, end, quarter and three-quarter points, the offsets
                    // already follow its path, so the real arcs are trimmed there and no filler is
                    // added.
                    nextArc.SetStart(tmpArc.MidPoint);

                    var a1 = tmpArc.Eval(0.25);
                    var a2 = tmpArc.Eval(0.75);

                    if (curArc.Distance(tmpArc.Start) < 1e-3 && nextArc.Distance(tmpArc.End) < 1e-3 &&
                        curArc.Distance(a1) < 1e-3 && nextArc.Distance(a2) < 1e-3)
                    {
                        if (closed || !isLoopArc)
                        {
                            offsetArcs[i].SetEnd(tmpArc.MidPoint);
                            offsetArcs[nextIdx].SetStart(tmpArc.MidPoint);
                            out1.Add(offsetArcs[i]);
                            loopArc = i == offsetArcs.Count - 1 && closed;
                        }
                        else
                        {
                            out1.Add(offsetArcs[i]);
                        }
                    }
                    else
                    {
                        out1.Add(offsetArcs[i]);
                        // Otherwise arc i stays untrimmed and the filler follows it, except after
                        // the final arc of an open polyline.
                        if (closed || i < offsetArcs.Count -1)
                            out1.Add(tmpArc);
                    }

                }
            }

            // Connect outer round poly line.
            if (loopArc)
            {
                // Node 0 is rebuilt to start at the last offset arc's end, with the re-started
                // arc's bulge and the original node Tag.
                var arc = out1.Arc(0);
                arc.SetStart(offsetArcs[offsetArcs.Count - 1].End);
                var pt = new PolyPoint2d(arc.X1, arc.Y1, arc.Bulge);
                pt.Tag = out1[0].Tag;
                out1[0] = pt;
            }

            if (closed)
                out1.TryClose();
            return out1;
        }

        /// <summary>
        /// Repeats the GetRawOffsetRound joint repair with these differences. Edges go through
        /// Arc2d.Offset2 and are dropped only below 1e-6. An empty list gets no early return.
        /// Crossings are searched without the endpoint checks. The wrap-around joint of an open
        /// polyline is trimmed like any other, though its filler arc is still left out.
        /// </summary>
        static private Poly2d MyOffset(Poly2d pl, double off)
        {
            var closed = pl.Closed;
            var offsetArcs = new List<Arc2d>();
            var orgArc = new List<Arc2d>();
            foreach (var a in pl)
            {
                if (a.Length < 1e-6)
                    continue;
                offsetArcs.Add(a.Offset2(off));
                orgArc.Add(a);
            }
            var out1 = new Poly2d();

            var loopArc = false;

            for (int i = 0; i < offsetArcs.Count; i++)
            {
                var curArc = new Arc2d(offsetArcs[i]);
                var nextArc = new Arc2d(offsetArcs[(i + 1) % offsetArcs.Count]);

                if (Intersect2d.ArcArc(curArc, nextArc, out Point2d pts0, out Point2d pts1) > 0)
                {
                    // Use furthst intersect point
                    if (pts1 != null)
                    {
                        double param0 = offsetArcs[(i + 1) % offsetArcs.Count].Param(pts0);
                        double param1 = offsetArcs[(i + 1) % offsetArcs.Count].Param(pts1);
                        if (param0 > param1)
                            pts0 = pts1;
                    }

                    // Set trim param
                    offsetArcs[i].SetEnd(pts0);
                    offsetArcs[(i + 1) % offsetArcs.Count].SetStart(pts0);
                    out1.Add(offsetArcs[i]);
                    loopArc = i == offsetArcs.Count - 1;
                }
                // No intersection point but close each other
                else if (curArc.Distance(nextArc.Start) < 1e-3)
                {
                    // Set trim param
                    offsetArcs[i].SetEnd(nextArc.Start);
                    out1.Add(offsetArcs[i]);
                    loopArc = i == offsetArcs.Count - 1;
                }
                else if (nextArc.Distance(curArc.End) < 1e-3)
                {
                    // Set trim param
                    offsetArcs[(i + 1) % offsetArcs.Count].SetStart(curArc.End);
                    out1.Add(offsetArcs[i]);
                    loopArc = i == offsetArcs.Count - 1;
                }
                else
                {
                    var tmpArc = Arc2d.CreateCSE(orgArc[i].End, curArc.End, nextArc.Start, off > 0 ? Direction.CCW : Direction.CW);
                    if (tmpArc.SweepAngle > 3.1415936535897933)
                        tmpArc = tmpArc.Complement();
                    tmpArc.Tag = curArc.Tag;

                    // Set trim param
                    curArc.SetEnd(tmpArc.MidPoint);
                    nextArc.SetStart(tmpArc.MidPoint);

                    var a1 = tmpArc.Eval(0.25);
                    var a2 = tmpArc.Eval(0.75);

                    if (curArc.Distance(tmpArc.Start) < 1e-3 && nextArc.Distance(tmpArc.End) < 1e-3 &&
                        curArc.Distance(a1) < 1e-3 && nextArc.Distance(a2) < 1e-3)
                    {
                        offsetArcs[i].SetEnd(tmpArc.MidPoint);
                        offsetArcs[(i + 1) % offsetArcs.Count].SetStart(tmpArc.MidPoint);
                        out1.Add(offsetArcs[i]);
                        loopArc = i == offsetArcs.Count - 1;
                    }
                    else
                    {
                        out1.Add(offsetArcs[i]);
                        if (closed || i < offsetArcs.Count - 1)
                            out1.Add(tmpArc);
                    }
                }
            }

            // Connect outer round poly line.
            if (loopArc)
            {

                var arc = out1.Arc(0);
                arc.SetStart(offsetArcs[offsetArcs.Count - 1].End);

                var tag = arc.Tag;
                out1[0] = new PolyPoint2d(arc.X1, arc.Y1, arc.Bulge);
                out1[0].Tag = tag;
            }

            if (closed)
                out1.TryClose();
            return out1;
        }

        /// <summary>
        /// Offsets one edge by dist and copies its Tag. For an arc with negative bulge, dist is
        /// negated, so radius + dist serves as the new radius in either orientation.
        /// </summary>
        static Arc2d OffsetArc(Arc2d a, double dist)
        {
            if (a.Linear)
                return a.Offset(dist);

            if (a.Bulge < 0)
                dist = -dist;
            var center = a.Center;
            double radius = a.Radius;
            Arc2d newArc;
            if (radius + dist < 0)
            {
                // The offset passes the centre, so the edge collapses to a zero-length arc at p on
                // the chord's perpendicular bisector, |dist| from both ends since dist2² + dist3²
                // = dist². Example: chord (-3,0) to (3,0), radius 5, dist -8 gives dist2 = 3,
                // dist3 = √55 ≈ 7.42.
                var mp = new Point2d((a.X1 + a.X2) * 0.5, (a.Y1 + a.Y2) * 0.5);
                double dist2 = mp.Distance(a.Start);
                double dist3 = Math.Sqrt(dist * dist - dist2 * dist2);
                double angle = a.Start.Angle(a.End);
                if (a.Direction == Direction.CCW)
                    angle += (Math.PI * 0.5);
                else
                    angle -= (Math.PI * 0.5);
                var p = mp.Polar(angle, dist3);

                newArc = new Arc2d(p, p, 0);
            }
            else if (radius + dist < 1e-6)
            {
                newArc = new Arc2d(center, center, 0);
            }
            else
            {
                // Both ends are pushed along their radii and the bulge is kept, so the sweep is
                // unchanged: radius 10 with dist 2 gives a concentric arc of radius 12.
                var v1 = a.Start - center;
                var v2 = a.End - center;
                v1.Length = radius + dist;
                v2.Length = radius + dist;
                newArc = new Arc2d(center + v1, center + v2, a.Bulge);
            }
            newArc.Tag = a.Tag;
            return newArc;
        }

        /// <summary>
        /// signedDist[i] offsets edge i and drives the joint after it, so the list needs at least
        /// EdgeCount entries; the closing joint of a closed polyline uses signedDist[0]. Unlike the
        /// private overload, the input is not cleaned. ExtendConnectArcs trims arcs in place, so
        /// every joint is resolved before anything is appended.
        /// </summary>
        static public Poly2d GetRawOffsetExtend(Poly2d pl, List<double> signedDist, double maxDist)
        {
            var closed = pl.Closed;
            var offsetArcs = new List<Arc2d>();
            var orgArc = new List<Arc2d>();
            var newArcs = new List<Arc2d>();
            pl = new Poly2d(pl);
            for (int i = 0; i < pl.EdgeCount; i++)
            {
                var a = pl.Arc(i);
                var oa = OffsetArc(a, signedDist[i]);
                offsetArcs.Add(oa);
                orgArc.Add(a);
            }
            for (int i = 0; i < offsetArcs.Count; i++)
            {
                var nextIdx = (i + 1) % offsetArcs.Count;
                bool loopArc = i == offsetArcs.Count - 1;
                Arc2d newArc = null;
                if (!loopArc)
                {
                    ExtendConnectArcs(offsetArcs[i], orgArc[i],
                        offsetArcs[nextIdx], orgArc[nextIdx], signedDist[i], maxDist, out newArc);
                }
                newArcs.Add(newArc);
            }
            if (closed)
            {
                ExtendConnectArcs(offsetArcs[offsetArcs.Count - 1], orgArc[offsetArcs.Count - 1],
                    offsetArcs[0], orgArc[0], signedDist[0], maxDist, out Arc2d lastNewArc);
                newArcs.Add(lastNewArc);
            }

            var o = new Poly2d();
            for (int i = 0; i < offsetArcs.Count; i++)
            {
                o.Add(offsetArcs[i]);
                if (newArcs[i] != null)
                {
                    o.Add(newArcs[i]);
                }
            }

            if (closed)
            {
                // A closed polyline has one extra newArcs entry, the connector from the last edge
                // back to the first; the slot at offsetArcs.Count - 1 is always null.
                var last = newArcs.Count - 1;
                if (newArcs[last] != null)
                {
                    o.Add(newArcs[last]);
                }

                o.TryClose();
            }

            return o;
        }
        /// <summary>
        /// Same as the list overload with one distance for all edges, except a copy of the input
        /// first goes through Clean(1e-3).
        /// </summary>
        static private Poly2d GetRawOffsetExtend(Poly2d pl, double signedDist, double maxDist)
        {
            var closed = pl.Closed;
            var offsetArcs = new List<Arc2d>();
            var orgArc = new List<Arc2d>();
            var newArcs = new List<Arc2d>();
            pl = new Poly2d(pl);
            pl.Clean(1e-3);

            foreach (var a in pl)
            {
                var oa = OffsetArc(a, signedDist);
                offsetArcs.Add(oa);
                orgArc.Add(a);
            }
            for (int i = 0; i < offsetArcs.Count; i++)
            {
                var nextIdx = (i + 1) % offsetArcs.Count;
                bool loopArc = i == offsetArcs.Count - 1;
                Arc2d newArc = null;
                if (!loopArc)
                {
                    ExtendConnectArcs(offsetArcs[i], orgArc[i],
                        offsetArcs[nextIdx], orgArc[nextIdx], signedDist, maxDist, out newArc);
                }
                newArcs.Add(newArc);
            }
            if (closed)
            {
                ExtendConnectArcs(offsetArcs[offsetArcs.Count - 1], orgArc[offsetArcs.Count - 1],
                    offsetArcs[0], orgArc[0], signedDist, maxDist, out Arc2d lastNewArc);
                newArcs.Add(lastNewArc);
            }

            var o = new Poly2d();

            for (int i = 0; i < offsetArcs.Count; i++)
            {
                o.Add(offsetArcs[i]);
                if (newArcs[i] != null)
                {
                    o.Add(newArcs[i]);
                }
            }

            if (closed)
            {
                var last = newArcs.Count - 1;
                if (newArcs[last] != null)
                {
                    o.Add(newArcs[last]);
                }

                o.TryClose();
            }

            return o;
        }

        /// <summary>
        /// Resolves one joint, always trimming a1's end and a2's start in place and returning an
        /// extra connector in con, or null. A straight-through joint meets on the vertex normal.
        /// Otherwise the extended curves' intersection is used, replaced by a straight cut when an
        /// outer corner reaches past maxDist. A round arc about the vertex fills the gap when no
        /// intersection is usable. Connectors under 1e-3 collapse to a point.
        /// </summary>
        static private void ExtendConnectArcs(Arc2d a1, Arc2d org1, Arc2d a2, Arc2d org2, double signedDist, double maxDist, out Arc2d con)
        {
            Point2d pa = null;
            Point2d pb = null;
            con = null;

            Vector2d v1 = Vector2d.CreateFromAngle(org1.EndTangent);
            Vector2d v2 = Vector2d.CreateFromAngle(org2.StartTangent);
            bool isOuterCorner = IsOuterCorner(org1, v1, org2, v2, signedDist);

            // Colinear
            if (Math.Abs(v1.Cross(v2)) < 0.0001 && v1.DotProduct(v2) > 0)
            {
                // No corner to fill: turning both tangents a quarter turn gives the edge normals,
                // and both arcs meet signedDist from the vertex along them.
                v1.Rotate270();
                v2.Rotate270();
                var mp = GetBisectorPoint(v1, v2, org1.End, signedDist);
                a1.SetEnd(mp);
                a2.SetStart(mp);
                return;
            }

            // The intersection is accepted as is at an outer corner. At an inner corner it is
            // accepted only when IsCirclePointOnArc holds on both arcs.
            var pp = ParametricallyClosestIntersection(a1, a2, isOuterCorner);
            if (pp != null && ((isOuterCorner || (a1.IsCirclePointOnArc(pp) && a2.IsCirclePointOnArc(pp)))))
            {
                pb = pp;
                pa = pp;
            }

            // Check distance
            if (pb != null && (pb.Distance(org1.End) > maxDist + 1e-6) && isOuterCorner)
            {
                // pv = v1 - v2 points out of the corner and is scaled to maxDist; the line through
                // lp1 at right angles to it cuts both extended curves. Example: v1 = (1,0), v2 =
                // (0,1), maxDist 2 gives pv ≈ (1.41,-1.41). If both cuts exist they are joined by
                // a straight connector; otherwise the far intersection stays.
                Vector2d pv = v1 - v2;
                pv.Length = maxDist;
                Point2d lp1 = org1.End + pv;
                pv.Rotate90();
                Point2d lp2 = lp1 + pv;
                Line2d l = new Line2d(lp1, lp2);
                Point2d closestFrom = lp1;
                var mp = ClosestIntersectionInfinite(a1, l, closestFrom);
                if (mp != null)
                {
                    lp2 = ClosestIntersectionInfinite(a2, l, closestFrom);
                    if (lp2 != null)
                    {
                        pa = mp;
                        pb = lp2;
                        con = new Arc2d(mp, lp2, 0);
                    }
                }
            }

            if (pb == null)
            {
                // The round filler is centred on the original vertex, counter-clockwise for
                // positive signedDist, and is swapped for its complement beyond about half a turn.
                con = Arc2d.CreateCSE(org1.End, a1.End, a2.Start, signedDist > 0 ? Direction.CCW : Direction.CW);

                pa = a1.End;
                pb = a2.Start;
                if (con.SweepAngle > 3.1415936535897933)
                    con = con.Complement();
            }

            if (con != null && con.Length < 1e-3)
            {
                // Connectors shorter than 1e-3 are dropped, and both arcs meet at the bisector
                // point instead.
                v1.Rotate270();
                v2.Rotate270();
                pa = pb = GetBisectorPoint(v1, v2, org1.End, signedDist);
                con = null;
            }
            a1.SetEnd(pa);
            a2.SetStart(pb);
            return;
        }

        /// <summary>
        /// v2 is negated, and the corner is outer when the cross product's sign differs from
        /// signedDist's. Example: v1 = (1,0), v2 = (0,1) give cross -1, so a positive signedDist
        /// marks an outer corner. Parallel vectors are decided by turning one by 0.1 rad according
        /// to a1's direction, or a2's when a1 is straight; two straight edges give false.
        /// </summary>
        static private bool IsOuterCorner(Arc2d a1, Vector2d v1, Arc2d a2, Vector2d v2, double signedDist)
        {
            v2 = -v2;

            // Ended/Start at colinearity.
            if (Calc.IsZero(v1.Cross(v2)))
            {
                if (a1.Direction == Direction.CCW)
                    v1.Rotate(-0.1);
                else if (a1.Direction == Direction.CW)
                    v1.Rotate(0.1);
                else if (a2.Direction == Direction.CCW)
                    v2.Rotate(-0.1);
                else if (a2.Direction == Direction.CW)
                    v2.Rotate(0.1);
                else
                {
                    // Both inner and outer corner.
                    return false;
                }
                // Refresh cross.
                var _ = v1.Cross(v2);
            }

            return Math.Sign(v1.Cross(v2)) != Math.Sign(signedDist);
        }

        static private Point2d ClosestIntersectionInfinite(Arc2d arc, Line2d line, Point2d closestFrom)
        {
            return ClosestIntersectionInfinite(arc, new Arc2d(line.Start, line.End, 0), closestFrom);
        }

        /// <summary>
        /// Returns null without an intersection, the single point with one, and of two the point
        /// nearer closestFrom, ties going to the second.
        /// </summary>
        static private Point2d ClosestIntersectionInfinite(Arc2d arc1, Arc2d arc2, Point2d closestFrom)
        {
            var pts = Intersect2d.ArcArcInfiniteInfinite(arc1, arc2);
            if (pts == null || pts.Count <= 0)
                return null;
            if (pts.Count == 1)
                return pts[0];
            if (closestFrom.SquaredDistance(pts[0]) < closestFrom.SquaredDistance(pts[1]))
                return pts[0];
            else
                return pts[1];
        }

        /// <summary>
        /// Picks between two intersections by parameter on arc2, where 0 is its start; parameters
        /// above 1 first go through ReinterpretParameter. Outer corners prefer points below 1e-4
        /// and inner corners points above -1e-5. The point nearest the start wins, and still wins
        /// when neither lies on the preferred side. Examples: outer with -0.3 and 0.6 gives -0.3;
        /// inner with 0.2 and 0.7 gives 0.2.
        /// </summary>
        static private Point2d ParametricallyClosestIntersection(Arc2d arc1, Arc2d arc2, bool outerCorner)
        {
            var pts = Intersect2d.ArcArcInfiniteInfinite(arc1, arc2);
            if (pts == null || pts.Count <= 0)
                return null;
            if (pts.Count == 1)
                return pts[0];

            var arc2Param1 = arc2.Param(pts[0]);
            var arc2Param2 = arc2.Param(pts[1]);
            if (arc2Param1 > 1)
                arc2Param1 = arc2.ReinterpretParameter(arc2Param1);
            if (arc2Param2 > 1)
                arc2Param2 = arc2.ReinterpretParameter(arc2Param2);

            if (outerCorner)
            {
                if (arc2Param1 < 1e-4)
                {
                    if (arc2Param2 < 1e-4)
                    {
                        if (arc2Param1 > arc2Param2)
                            return pts[0];
                        else
                            return pts[1];
                    }
                    else
                    {
                        return pts[0];
                    }
                }
                else
                {
                    if (arc2Param2 < 1e-4)
                        return pts[1];
                    else
                    {
                        if (arc2Param1 < arc2Param2)
                            return pts[0];
                        else
                            return pts[1];
                    }
                }
            }
            else
            {
                if (arc2Param1 > -1e-5)
                {
                    if (arc2Param2 > -1e-5)
                    {
                        if (arc2Param1 < arc2Param2)
                            return pts[0];
                        else
                            return pts[1];
                    }
                    else
                    {
                        return pts[0];
                    }
                }
                else
                {
                    if (arc2Param2 > -1e-5)
                        return pts[1];
                    else
                    {
                        if (arc2Param1 > arc2Param2)
                            return pts[0];
                        else
                            return pts[1];
                    }
                }
            }
        }

        /// <summary>
        /// The normals' sum is scaled to signedDist and added to org, giving the point on their
        /// bisector.
        /// </summary>
        static private Point2d GetBisectorPoint(Vector2d v1, Vector2d v2, Point2d org, double signedDist)
        {
            v1 = v1 + v2;
            v1.Length = signedDist;
            return org + v1;
        }
    }
}
