/*
 * Holds a polyline or polygon as a list of nodes, each with x, y, a bulge and a tag. Edge i runs
 * from node i to node i + 1, wrapping to node 0 when closed, and node i's bulge bends that edge
 * into an arc. Most queries build Arc2d edges on demand through Arc(i) and walk EdgeCount of them,
 * so length, area, centroid, containment, evaluation, splitting and clipping share one edge walk.
 * Appending merges a new piece's start onto the current end when the two lie within
 * Calc.LowEpsilon. Offsetting builds one offset arc per edge, fills or cuts the gaps between
 * neighbours and rebuilds a new Poly2d; Stroke, Swell, OffsetTrim and Trim build on that.
 */
namespace DALVEREX.Telnora
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Globalization;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Enumerating a Poly2d yields its edges as Arc2d values through PolyArc2dEnumerator;
    /// FindSplitParams2 and MakeYMonotone walk the outline this way with foreach.
    /// </summary>
    public class Poly2d : Geometry2d, IEnumerable<Arc2d>
    {
        /// <summary>
        /// Node list in outline order. Node i holds the start of edge i and, in its Bulge, how far
        /// that edge bows away from the straight chord to node i + 1; with zero bulge the edge is a
        /// line. Points hands out this very list, so code that edits Points edits the poly.
        /// </summary>
        private List<PolyPoint2d> pts;
        /// <summary>
        /// When set, one more edge runs from the last node back to node 0. That closing node is not
        /// stored twice, which is why End returns Start and EdgeCount equals NodeCount.
        /// </summary>
        private bool closed;

        #region Constructors

        public Poly2d ()
        {
            pts = new List<PolyPoint2d> ();
            closed = false;
        }

        /// <summary>
        /// Builds a new PolyPoint2d for every node of p, so moving or re-bulging the nodes of one
        /// poly leaves the other untouched; the closed flag is carried over as is.
        /// </summary>
        public Poly2d (Poly2d p) : base (p)
        {
            pts = new List<PolyPoint2d> ();
            foreach (PolyPoint2d pp in p.pts)
                pts.Add (new PolyPoint2d (pp));
            closed = p.closed;
        }

        public Poly2d (IEnumerable<Point2d> points)
        {
            Init (points);
        }

        /// <summary>
        /// Every point becomes a node with bulge 0, so the result is an open outline of straight
        /// edges through the points in the order given.
        /// </summary>
        void Init (IEnumerable<Point2d> points)
        {
            pts = new List<PolyPoint2d> ();
            foreach (Point2d p in points)
                pts.Add (new PolyPoint2d (p.x, p.y, 0.0));
            closed = false;
        }

        /// <summary>
        /// A null array, as when null is passed explicitly, gives an empty open poly instead of
        /// failing in Init.
        /// </summary>
        public Poly2d (params Point2d[] points)
        {
            if (points != null)
                Init (points);
            else
                Init (new List<Point2d> ());
        }

        #endregion


        /// <summary>
        /// Reads and writes nodes by index with wrap-around; an empty poly throws ArgumentException
        /// on either path. The setter stores a new PolyPoint2d built from value, while the getter
        /// returns the stored node itself, so writing p[i].x changes the poly directly, as Stroke
        /// does.
        /// </summary>
        public PolyPoint2d this[int idx] {
            get {
                if (pts.Count == 0)
                    throw new ArgumentException ("Indexing a zero size polygon");

                // Calc.Mod folds idx into the node range, so Arc(i) can read this[i + 1] for the
                // last node of a closed outline and land on node 0.
                idx = Calc.Mod (idx, pts.Count);
                return pts[idx];
            }
            set {
                if (pts.Count == 0)
                    throw new ArgumentException ("Indexing a zero size polygon");

                idx = Calc.Mod (idx, pts.Count);
                pts[idx] = new PolyPoint2d (value);
            }
        }

        #region Appending

        public void Add (double x, double y, double bulge)
        {
            // These Add overloads each store a newly built PolyPoint2d, so later edits to the
            // caller's coordinates do not reach the stored node; AddRaw is the one that keeps the
            // caller's object.
            pts.Add (new PolyPoint2d (x, y, bulge));
        }

        public void Add (double x, double y)
        {
            pts.Add (new PolyPoint2d (x, y, 0.0));
        }

        public void Add (Point2d p)
        {
            pts.Add (new PolyPoint2d (p.x, p.y, 0.0));
        }

        /// <summary>
        /// Appends poly's nodes after the current end. If poly starts within Calc.LowEpsilon of
        /// End, End is overwritten with poly's start so the two nodes merge. Otherwise poly's start
        /// becomes a new node, and the old end gets bulge 0 so a straight edge bridges the gap. For
        /// example, an outline ending at (1,0) followed by a poly starting at (1,0) gains only
        /// poly's nodes from index 1 on. A closed poly contributes its node 0 again at the end, so
        /// its closing edge survives in this open chain.
        /// </summary>
        public void Add (Poly2d poly)
        {
            if (poly.NodeCount == 0)
                return;

            // Squared distance is compared with the squared tolerance, which avoids a square root.
            if (NodeCount > 0 && poly.Start.SquaredDistance (End) <= (Calc.LowEpsilon * Calc.LowEpsilon)) {
                // Start nodes overlap, merge the nodes
                End.x = poly.Start.x;
                End.y = poly.Start.y;
                // Bulge and tag are taken from poly's start because that node now starts poly's
                // first edge.
                End.Bulge = poly.Start.Bulge;
                End.Tag = poly.Start.Tag;
            } else {
                // Add new start node
                if (NodeCount > 0)
                    End.Bulge = 0.0; 
                AddRaw (new PolyPoint2d (poly.Start));
            }

            // Add remaining nodes
            for (int i = 1; i < poly.NodeCount; i++)
                AddRaw (new PolyPoint2d (poly.Points[i]));

            // Add end node if closed
            if (poly.Closed)
                AddRaw (new PolyPoint2d (poly.Points[0]));
        }

        /// <summary>
        /// Last and First read the stored list directly. On a closed outline Last is the final
        /// stored node, not the start that End returns, and an empty list throws from List
        /// indexing.
        /// </summary>
        public PolyPoint2d Last {
            get { return pts[pts.Count - 1]; }
        }

        public PolyPoint2d First {
            get { return pts[0]; }
        }

        /// <summary>
        /// Removes the final stored node. TryClose uses it to drop a node that lies on the start
        /// before setting Closed, and Split uses it before joining two pieces.
        /// </summary>
        public void Pop ()
        {
            pts.RemoveAt (pts.Count - 1);
        }

        public void Add (Point2d p, double bulge)
        {
            pts.Add (new PolyPoint2d (p.x, p.y, bulge));
        }

        public void Add (PolyPoint2d bp)
        {
            pts.Add (new PolyPoint2d (bp));
        }

        /// <summary>
        /// Treats vec as a relative move from End. On an empty poly the move starts at the origin,
        /// so adding (3,4) to an empty poly yields the nodes (0,0) and (3,4).
        /// </summary>
        public void Add (Vector2d vec)
        {
            if (pts.Count == 0)
                Add (0.0, 0.0);
            Add (End + vec);
        }

        /// <summary>
        /// Appends one edge as a start node carrying the arc's bulge and an end node with bulge 0
        /// tagged like the arc. If the poly already ends within Calc.LowEpsilon of the arc's start,
        /// the existing end node is reused and given the arc's start, bulge and tag instead of
        /// adding a duplicate. The bulge 0 end node lets the next appended edge overwrite it in the
        /// same way.
        /// </summary>
        public void Add (Arc2d arc)
        {
            PolyPoint2d bp;

            if (pts.Count == 0) {
                bp = new PolyPoint2d (arc.Start.x, arc.Start.y, arc.Bulge);
                bp.Tag = arc.Tag;
                AddRaw (bp);
            } else if (arc.Start.SquaredDistance (End) > Calc.LowEpsilon * Calc.LowEpsilon) {
                bp = new PolyPoint2d (arc.Start.x, arc.Start.y, arc.Bulge);
                // In this gap case the new start node takes the tag of the previous last node, not
                // the arc's tag.
                bp.Tag = Last.Tag;
                AddRaw (bp);
            } else {
                End.x = arc.Start.x;
                End.y = arc.Start.y;
                End.Bulge = arc.Bulge;
                End.Tag = arc.Tag;
            }

            PolyPoint2d ep = new PolyPoint2d (arc.End.x, arc.End.y, 0.0);
            ep.Tag = arc.Tag;
            AddRaw (ep);
        }

        /// <summary>
        /// Same merge rule as Add(Arc2d), but every node gets bulge 0, so both the joined edge and
        /// the new edge are straight; node tags are left as they are.
        /// </summary>
        public void Add (Line2d line)
        {
            if (pts.Count == 0 || line.Start.SquaredDistance (End) > Calc.LowEpsilon * Calc.LowEpsilon) {
                // Add new point
                AddRaw (new PolyPoint2d (line.Start.x, line.Start.y, 0.0));
            } else {
                End.x = line.Start.x;
                End.y = line.Start.y;
                End.Bulge = 0.0;
            }
            AddRaw (new PolyPoint2d (line.End.x, line.End.y, 0.0));
        }

        /// <summary>
        /// Builds the fitted outline through ArcFit2d.Compute, passing this poly and the tolerance.
        /// </summary>
        public Poly2d ArcFit (double tol)
        {
            return ArcFit2d.Compute (this, tol);
        }

        /// <summary>
        /// Stores p itself rather than a new node, so later changes to p appear in this poly; the
        /// callers here pass freshly created nodes.
        /// </summary>
        public void AddRaw (PolyPoint2d p)
        {
            pts.Add (p);
        }

        #endregion

        #region Arcs

        /// <summary>
        /// Derives the edge count from the node count. An open outline of n nodes has n - 1 edges
        /// and a closed one n, so four nodes give 3 edges open and 4 closed. An empty poly has
        /// none, and a closed poly with a single node reports one edge from that node to itself.
        /// </summary>
        public int EdgeCount {
            get {
                int count = pts.Count;
                if (closed)
                    return count;
                else
                    return count == 0 ? 0 : count - 1;
            }
        }

        /// <summary>
        /// Builds a new Arc2d for edge idx from node idx to node idx + 1, using node idx's bulge
        /// and tag. Node lookups go through the wrapping indexer, so callers keep idx below
        /// EdgeCount themselves; the only check is that at least one edge exists.
        /// </summary>
        public Arc2d Arc (int idx)
        {
            if (EdgeCount < 1)
                throw new Exception ("Arc() called for polyline with no edges");
            Point2d p1 = this[idx];
            Point2d p2 = this[idx + 1];
            double bulge = this[idx].Bulge;
            Arc2d ret = new Arc2d (p1, p2, bulge);
            ret.Tag = this[idx].Tag;
            return ret;
        }

        public Arc2d FirstEdge {
            get {
                if (EdgeCount < 1)
                    throw new Exception ("FirstEdge called for polyline with no edges");
                return Arc (0);
            }
        }

        /// <summary>
        /// On a closed outline the last edge is the closing edge from the final stored node back to
        /// node 0.
        /// </summary>
        public Arc2d LastEdge {
            get {
                if (EdgeCount < 1)
                    throw new Exception ("LastEdge called for polyline with no edges");
                return Arc (EdgeCount - 1);
            }
        }
        #endregion

        #region Topology

        /// <summary>
        /// Signed area from the shoelace sum over chords plus, for curved edges, the circular
        /// segment between chord and arc; positive means counter-clockwise. For the unit square
        /// (0,0),(1,0),(1,1),(0,1) the cross terms are 0, 1, 1 and 0, and halving the sum 2 gives
        /// an area of 1.
        /// </summary>
        public double SignedArea {
            get {
                double retarea = 0.0; int i;

                int npts = NodeCount;
                // The loop runs over every stored node and pairs the last one with node 0 by the
                // modulo, whether or not the poly is closed, so an open outline is measured as if
                // closed. An empty poly sums nothing and yields 0.
                for (i = 0; i < npts; ++i) {
                    Arc2d arc = new Arc2d (pts[i], pts[(i + 1) % npts], pts[i].Bulge);
                    Point2d p1 = arc.Start;
                    Point2d p2 = arc.End;
                    retarea += (p1.x * p2.y - p2.x * p1.y);
                    // A straight edge adds only its chord term. A curved edge also adds its
                    // segment area, r*r/2*(angle - sin angle), doubled here because the whole sum
                    // is halved at the end.
                    if (arc.Linear) {
                    } else {
                        double angle = arc.SweepAngle;
                        double r = arc.Radius;
                        // A counter-clockwise arc bows to the left of its chord, so its segment
                        // adds area; a clockwise one subtracts it.
                        if (arc.Direction == Direction.CCW)
                            retarea += 2.0 * ((r * r) / 2.0) * (angle - System.Math.Sin (angle));
                        else {
                            retarea -= 2.0 * ((r * r) / 2.0) * (angle - System.Math.Sin (angle));
                        }
                    }
                }

                // Each cross term is twice the triangle area it stands for, so the sum is halved
                // once after the loop.
                retarea /= 2.0;
                return retarea;
            }
        }

        public double Area {
            get {
                return System.Math.Abs (SignedArea);
            }
        }

        /// <summary>
        /// Orientation comes from the sign of SignedArea, and a zero area counts as CCW. The setter
        /// calls Reverse only when the current orientation differs, so assigning the present
        /// direction does nothing.
        /// </summary>
        public Direction Direction {
            get {
                if (SignedArea >= 0.0)
                    return Direction.CCW;
                else
                    return Direction.CW;
            }
            set {
                if (this.Direction != value)
                    Reverse ();
            }
        }
        #endregion

        #region Length

        /// <summary>
        /// Sums the edge lengths over EdgeCount, so the closing edge counts only when Closed is
        /// set.
        /// </summary>
        public double Length {
            get {
                int n_edges = EdgeCount;
                double ret = 0.0;
                for (int i = 0; i < n_edges; i++) {
                    Arc2d arc = Arc (i);
                    ret += arc.Length;
                }
                return ret;
            }
        }
        #endregion

        #region Nodes, start, end, closed

        public int NodeCount { get { return pts.Count; } }

        /// <summary>
        /// Start throws on an empty poly. Its setter stores a new node built from value, while the
        /// getter returns the stored node.
        /// </summary>
        public PolyPoint2d Start {
            get {
                if (pts.Count == 0)
                    throw new Exception ("Index error");
                return pts[0];
            }
            set {
                if (pts.Count == 0)
                    throw new Exception ("Index error");
                pts[0] = new PolyPoint2d (value);
            }
        }

        /// <summary>
        /// Returns the stored node, not a copy, so writes such as End.x = ... move that node in
        /// place; Add(Poly2d), Add(Arc2d) and Add(Line2d) rely on this to merge nodes. On a closed
        /// outline End is node 0, because the closing edge ends there and no duplicate node is
        /// kept.
        /// </summary>
        public PolyPoint2d End {
            get {
                if (pts.Count == 0)
                    throw new Exception ("Index error");
                if (closed)
                    return Start;
                else
                    return pts[pts.Count - 1];
            }
            set {
                if (pts.Count == 0)
                    throw new Exception ("Index error");
                if (closed)
                    Start = value;
                else
                    pts[pts.Count - 1] = new PolyPoint2d (value);
            }
        }

        /// <summary>
        /// Changing the flag adds or removes no nodes; TryClose is the path that also drops an end
        /// node lying on the start.
        /// </summary>
        public bool Closed {
            get {
                return closed;
            }
            set {
                closed = value;
            }
        }

        /// <summary>
        /// Returns the live node list; Clean, Split, Clip, Stroke and OffsetRound edit or remove
        /// nodes through it.
        /// </summary>
        public List<PolyPoint2d> Points {
            get { return pts; }
        }
        #endregion

        #region Geometry2d overrides

        /// <summary>
        /// Each geometric transform hands every node to the matching PolyPoint2d method in turn;
        /// the poly keeps no cached edge data that would need updating.
        /// </summary>
        public override void Rotate (double angle, Point2d rot_center)
        {
            foreach (PolyPoint2d p in pts)
                p.Rotate (angle, rot_center);
        }

        public override void Translate (double dx, double dy)
        {
            foreach (PolyPoint2d p in pts)
                p.Translate (dx, dy);
        }

        public override void Transform (Matrix2d matrix)
        {
            foreach (PolyPoint2d p in pts)
                p.Transform (matrix);
        }
        #endregion

        #region Properties

        public bool Open {
            get { return !Closed; }
        }

        /// <summary>
        /// Tests whether a point lies inside by crossing parity. Each edge whose crossing rule
        /// fires flips insides, and an odd number of flips means inside. Open outlines and outlines
        /// with fewer than two edges are never reported as containing a point.
        /// </summary>
        public bool Contains (Point2d pnt)
        {
            if (!closed)
                return false;

            int n_edges = EdgeCount;
            if (n_edges < 2)
                return false;

            bool insides = false;
            for (int i = 0; i < n_edges; i++) {
                Arc2d seg = Arc (i);
                Direction side;
                // Edges heading upward, or horizontal edges heading in +x, get CCW and the rest
                // get CW. This picks the side of the chord on which the point must lie for the
                // edge to count. The comparison with s casts side to Side, so it depends on the
                // two enums having matching values.
                if (seg.Y2 > seg.Y1 || (seg.Y1 == seg.Y2 && seg.X2 > seg.X1))
                    side = Direction.CCW;
                else
                    side = Direction.CW;

                // s tells on which side of the edge's chord the point lies, or whether it lies on
                // it.
                Side s = pnt.Side (seg.Start, seg.End);

                if (seg.Linear) {
                    // A straight edge flips the result when the point is on the chosen side and
                    // its y lies in the half-open range from the lower end to the upper end. The
                    // half-open range makes a vertex shared by two edges count only once, and a
                    // horizontal edge never counts.
                    if (s == (Side)side && ((pnt.y >= seg.Y1 && pnt.y < seg.Y2) ||
                        (pnt.y >= seg.Y2 && pnt.y < seg.Y1)))
                        insides = !insides;
                } else {
                    // For a curved edge with a horizontal chord, the chord itself adds no
                    // crossing. The edge flips the result when the point lies inside the arc's
                    // segment, or when the point sits exactly on the chord's line strictly between
                    // its ends and the arc bows away from the chosen side.
                    if (seg.Y1 == seg.Y2) {
                        if (seg.SegmentContains (pnt))
                            insides = !insides;
                        else {
                            if (seg.Direction != side && ((seg.X1 < pnt.x && pnt.x < seg.X2) ||
                                                          (seg.X2 < pnt.x && pnt.x < seg.X1)) &&
                                seg.Y1 == pnt.y)
                                insides = !insides;
                        }
                    } else {
                        // For a point on the chord line of a curved edge, the result flips when
                        // the arc direction matches the chosen side and the vectors from the point
                        // to the two ends point opposite ways, which means the point lies between
                        // the ends.
                        if (s == Side.On) {
                            if (seg.Direction == side &&
                                (pnt - seg.Start).DirectionalWith (-(pnt - seg.End), Calc.LowEpsilon))
                                insides = !insides;
                        } else if (s == (Side)side) {
                            if ((pnt.y >= seg.Y1 && pnt.y < seg.Y2) ||
                                (pnt.y >= seg.Y2 && pnt.y < seg.Y1))
                                // intersection is in poly2d's bound, so tests whether the y-ray
                                // starting at the point intersects the arc.
                            {
                                // To do this, we check wether the point is inside the
                                // corresponding segment, giving us intersection or not.
                                if (!seg.SegmentContains (pnt))
                                    insides = !insides;
                            } else {
                                // the intersection is outside the poly2d's bound, so the
                                // point is potentionally in segment's radius. If it's in,
                                // toggle.
                                if (seg.SegmentContains (pnt))
                                    insides = !insides;
                            }
                        } else {
                            // A point on the far side of the chord can only be reached by the
                            // bulge, so the result flips when the point lies within the arc's
                            // segment.
                            if (seg.SegmentContains (pnt))
                                insides = !insides;
                        }
                    }
                }
            }
            return insides;
        }
        #endregion

        #region Format conversion

        /// <summary>
        /// Writes the outline as text commands: a color line, a pline command and the start point,
        /// then one entry per edge, and finally 'close' or an empty line to end the command.
        /// Straight edges write their end point. Curved edges write 'CE', the centre, 'angle' and
        /// the signed sweep in degrees. Numbers use the invariant culture, so the decimal separator
        /// is always a dot. Fewer than two nodes write nothing.
        /// </summary>
        public void WriteAutoCADScript (System.IO.StreamWriter stream, int colorindex)
        {
            if (NodeCount < 2)
                return;
            stream.WriteLine ("color {0}", colorindex);
            bool arc_mode = false;
            stream.WriteLine ("pline");
            string x = Start.x.ToString (CultureInfo.InvariantCulture);
            string y = Start.y.ToString (CultureInfo.InvariantCulture);
            stream.WriteLine (x + "," + y);
            for (int i = 0; i < EdgeCount; i++) {
                Arc2d arc = Arc (i);
                if (arc.Linear) {
                    // 'line' and 'arc' are written only when the mode changes, so consecutive
                    // edges of one kind share a single mode switch.
                    if (arc_mode) {
                        arc_mode = false;
                        stream.WriteLine ("line");
                    }
                    x = arc.End.x.ToString (CultureInfo.InvariantCulture);
                    y = arc.End.y.ToString (CultureInfo.InvariantCulture);
                    stream.WriteLine (x + "," + y);
                } else {
                    if (!arc_mode) {
                        arc_mode = true;
                        stream.WriteLine ("arc");
                    }
                    stream.WriteLine ("CE");
                    x = arc.Center.x.ToString (CultureInfo.InvariantCulture);
                    y = arc.Center.y.ToString (CultureInfo.InvariantCulture);
                    stream.WriteLine (x + "," + y);
                    stream.WriteLine ("angle");
                    double angle;
                    // The sweep is converted to degrees and negated for clockwise arcs; a
                    // counter-clockwise quarter arc with SweepAngle pi/2 writes 90, and a
                    // clockwise one writes -90.
                    if (arc.Direction == Direction.CCW)
                        angle = arc.SweepAngle * (180.0 / System.Math.PI);
                    else {
                        angle = -arc.SweepAngle * (180.0 / System.Math.PI);
                    }
                    x = angle.ToString (CultureInfo.InvariantCulture);
                    stream.WriteLine (x);
                }
            }
            if (Closed)
                stream.WriteLine ("close");
            else
                stream.WriteLine ();
        }
        #endregion

        #region Misc

        /// <summary>
        /// Bounding box from the union of every edge's extents. A single node has no edges and
        /// would leave the box invalid, so that node itself is appended.
        /// </summary>
        public override Extents2d Extents {
            get {
                Extents2d ext = new Extents2d ();
                for (int k = EdgeCount, i = 0; i < k; ++i)
                    ext.Append (Arc (i).Extents);
                if (!ext.Valid && pts.Count == 1)
                    ext.Append (First);
                return ext;
            }
        }

        public override void Mirror (Point2d rp1, Point2d rp2)
        {
            foreach (PolyPoint2d p in pts)
                p.Mirror (rp1, rp2);
        }

        public override void Scale (double fac)
        {
            foreach (PolyPoint2d p in pts)
                p.Scale (fac);
        }

        public override void Scale (double fac, Point2d scale_center)
        {
            foreach (PolyPoint2d p in pts)
                p.Scale (fac, scale_center);
        }

        public override void Rotate (double angle)
        {
            foreach (PolyPoint2d p in pts)
                p.Rotate (angle);
        }

        /// <summary>
        /// Same as the full Offset with trimcorners false, so every gap is closed by joining and no
        /// corner is cut.
        /// </summary>
        public Poly2d Offset (double dist, OffsetGapType gaptype, double maxextend)
        {
            return Offset (dist, gaptype, maxextend, false);
        }

        /// <summary>
        /// Offsets every edge by dist and joins neighbours, dropping edges that are, or become, no
        /// longer than Calc.Epsilon. For each consecutive pair, including last to first when
        /// closed, an end and start that already meet are snapped. Otherwise the gap is filled by a
        /// round arc or, for Extend, both arcs are lengthened to meet. With trimcorners, turns
        /// beyond pi are cut at the arcs' intersection instead. Arcs and fillers are then appended
        /// in order to a new poly that takes this poly's Closed flag.
        /// </summary>
        public Poly2d Offset (double dist, OffsetGapType gaptype, double maxextend, bool trimcorners)
        {
            List<Arc2d> offsetarcs = new List<Arc2d> ();
            List<Arc2d> joinarcs = new List<Arc2d> ();
            List<PolyPoint2d> joinpoints = new List<PolyPoint2d> ();

            int nedges = EdgeCount;
            // With no edges, a copy of this poly is returned unchanged.
            if (nedges == 0)
                return new Poly2d (this);
            // A single edge needs no joins. The collection initializer calls Add(Arc2d), which
            // gives an open two-node poly holding the offset edge.
            if (nedges == 1) {
                // Special case for a single line
                Arc2d rarc = Arc (0);
                rarc = rarc.Offset (dist);
                return new Poly2d () { rarc };
            }

            for (int i = 0; i < nedges; i++) {
                Arc2d arc = Arc (i);
                if (arc.Length > Calc.Epsilon) {
                    arc = arc.Offset (dist);
                    if (arc.Length > Calc.Epsilon) {
                        offsetarcs.Add (arc);
                        // joinpoints is filled only in Extend mode and runs parallel to
                        // offsetarcs. Entry i is the unoffset node where kept edge i starts, which
                        // is the vertex the gap before that arc is measured against.
                        if (gaptype == OffsetGapType.Extend)
                            joinpoints.Add (Points[i]);
                    }
                }
            }
            // If every edge vanished, an empty poly is returned.
            if (offsetarcs.Count == 0)
                return new Poly2d ();

            Arc2d first_arc = offsetarcs[0];
            Arc2d prev_arc = first_arc;

            // A closed outline runs one extra iteration, so the modulo index joins the last arc to
            // offsetarcs[0].
            nedges = Closed ? offsetarcs.Count + 1 : offsetarcs.Count;
            Direction side = (dist >= 0.0 ? Direction.CCW : Direction.CW);
            for (int i = 1; i < nedges; i++) {
                // prev_arc and arc are the objects stored in offsetarcs, so SetStart, SetEnd and
                // End assignments below change the list entries. When closed, the last pass edits
                // the start of offsetarcs[0] before assembly reads it.
                Arc2d arc = offsetarcs[i % offsetarcs.Count];

                // If corners are to be trimmed and the turn is more than PI, the
                // offset arcs are cut at their intersection instead of being joined.
                if (!trimcorners || Calc.AngularDifferance (prev_arc.EndTangent, arc.StartTangent, side) <=
                    Calc.Pi) {
                    // See if we have a gap. if not, simply join the arcs
                    if (prev_arc.End.SquaredDistance (arc.Start) < Calc.Epsilon * Calc.Epsilon) {
                        // Ends closer than Calc.Epsilon are snapped together. A null in joinarcs
                        // records that no filler arc follows this offset arc.
                        prev_arc.End = arc.Start;
                        joinarcs.Add (null);
                    } else if (gaptype == OffsetGapType.Round) {
                        // if we have a gap, fill it with an arc
                        Arc2d mid_arc = Arc2d.CreateSED (prev_arc.End, arc.Start, prev_arc.EndTangent);
                        // The filler arc runs from the previous arc's end to the next arc's start
                        // and leaves along the previous end tangent, so the join is smooth there;
                        // it takes the previous arc's tag.
                        mid_arc.Tag = prev_arc.Tag;
                        joinarcs.Add (mid_arc);
                    } else if (gaptype == OffsetGapType.Extend) {
                        // In Extend mode a gap shorter than about 2.24 times Calc.Epsilon is still
                        // just snapped, since the squared limit is five times Epsilon squared.
                        if (prev_arc.End.SquaredDistance (arc.Start) <
                            5.0 * Calc.Epsilon * Calc.Epsilon) {
                            prev_arc.End = arc.Start;
                            joinarcs.Add (null);
                        } else {
                            Point2d extpt1, extpt2;
                            // joinpoints at i modulo the count is the vertex between the two arcs.
                            // On success both arcs are cut or lengthened to the points found and
                            // no filler is needed; otherwise a round filler is used as in Round
                            // mode.
                            if (CalcOffsetExtendPoint (prev_arc, arc, out extpt1, out extpt2, maxextend,
                                                       joinpoints[i % offsetarcs.Count])) {
                                prev_arc.SetEnd (extpt1);
                                arc.SetStart (extpt2);
                                joinarcs.Add (null);
                            } else {
                                Arc2d mid_arc = Arc2d.CreateSED (prev_arc.End, arc.Start, prev_arc.EndTangent);
                                mid_arc.Tag = prev_arc.Tag;
                                joinarcs.Add (mid_arc);
                            }
                        }
                    }
                } else {
                    // At a trimmed corner, two offset arcs that cross are both cut at the first
                    // intersection point. Otherwise ends that nearly meet are snapped, and a
                    // remaining gap gets a filler arc whose start direction is the previous end
                    // tangent reversed.
                    Point2d ip1, ip2;
                    if (Intersect2d.ArcArc (prev_arc, arc, out ip1, out ip2) > 0) {
                        // found intersections
                        prev_arc.SetEnd (ip1);
                        arc.SetStart (ip1);
                        joinarcs.Add (null);
                    } else if (prev_arc.End.SquaredDistance (arc.Start) <
                               5.0 * Calc.Epsilon * Calc.Epsilon) {
                        prev_arc.End = arc.Start;
                        joinarcs.Add (null);
                    } else {
                        Arc2d mid_arc = Arc2d.CreateSED (prev_arc.End, arc.Start, prev_arc.EndTangent + Calc.Pi);
                        mid_arc.Tag = prev_arc.Tag;
                        joinarcs.Add (mid_arc);
                    }
                }
                prev_arc = arc;
            } // for over arcs

            // Join the arcs to a Poly2d and return that
            Poly2d res = new Poly2d ();
            // joinarcs[i] is the filler that follows offsetarcs[i]. An open outline has one entry
            // fewer than it has arcs, hence the bound check. Each Add(Arc2d) merges onto the
            // previous end when the two meet.
            int res_c = offsetarcs.Count;
            for (int i = 0; i < res_c; ++i) {
                res.Add (offsetarcs[i]);
                if (i < joinarcs.Count && joinarcs[i] != null)
                    res.Add (joinarcs[i]);
            }

            // Maybe the start and end overlap
            if (Closed && res.NodeCount > 2 &&
                res.Last.SquaredDistance (res.First) < (Calc.LowEpsilon * Calc.LowEpsilon))
                res.Points.RemoveAt (res.NodeCount - 1);

            // Closed is copied from this poly only after any end node lying on the first node has
            // been dropped, so the closing edge is not doubled.
            res.Closed = Closed;
            return res;
        }

        /// <summary>
        /// Finds where two offset arcs can be lengthened to meet at a corner: arc1 continues a1
        /// past its end, and arc2 continues a2 backward from its start. If these meet within
        /// maxdist of orgvertex, the meeting point is returned in both outs. Otherwise both are cut
        /// by a line across the corner's bisector at distance maxdist from orgvertex, which gives a
        /// flat cap with separate points extpt1 and extpt2. Returns false when a needed
        /// intersection is missing.
        /// </summary>
        public static bool CalcOffsetExtendPoint (Arc2d a1, Arc2d a2,
                                                  out Point2d extpt1, out Point2d extpt2, double maxdist,
                                                  PolyPoint2d orgvertex)
        {
            // Compute the extension arcs
            Arc2d arc1;
            // For a straight a1, the extension is a line from a1's end onward in the start-to-end
            // direction, one unit longer than maxdist. For a curved a1, it is the rest of its
            // circle from a1's end round to a1's start in the same direction.
            if (a1.Linear)
                // A line arc cannot have a direction, start and endpoint must
                // therefore be exchanged
                arc1 = new Arc2d (a1.End, a1.End.Polar (a1.Start.Angle (a1.End), maxdist + 1.0), 0.0);
            else
                arc1 = Arc2d.CreateCSE (a1.Center, a1.End, a1.Start, a1.Direction);
            Arc2d arc2;
            // For a2 the extension runs backward: the line goes from a2's start in the
            // end-to-start direction, and the arc takes the reversed direction from a2's start
            // round to its end.
            if (a2.Linear)
                arc2 = new Arc2d (a2.Start, a2.Start.Polar (a2.End.Angle (a2.Start), maxdist + 1.0), 0.0);
            else
                arc2 = Arc2d.CreateCSE (a2.Center, a2.Start, a2.End, (a2.Direction == Direction.CCW ?
                                                                      Direction.CW : Direction.CCW));

            Point2d ip1 = null, ip2 = null;

            // Check for ip between offstter
            List<Point2d> ips;
            if (arc1.Linear) {
                if (arc2.Linear)
                    ips = Intersect2d.LineLine (Line2d.CreateFromArc (arc1), Line2d.CreateFromArc (arc2));
                else ips = Intersect2d.ArcLine (arc2, Line2d.CreateFromArc (arc1));
            } else {
                if (arc2.Linear)
                    ips = Intersect2d.ArcLine (arc1, Line2d.CreateFromArc (arc2));
                else ips = Intersect2d.ArcArc (arc1, arc2);
            }
            // With two hits, the one with the smaller parameter on arc1 is reached first from a1's
            // end along the extension and is chosen.
            int n = ips.Count;
            if (n == 0) {
                extpt2 = extpt1 = null;
            } else if (n == 1) {
                ip1 = ips[0];
            } else {
                // sort acording to parametric position
                if (arc1.Param (ips[0]) < arc1.Param (ips[1]))
                    ip1 = ips[0];
                else ip1 = ips[1];
            }
            // The meeting point is accepted only within maxdist of the corner vertex; Calc.Epsilon
            // is added to the squared limit as slack.
            if (ip1 != null && ip1.SquaredDistance (orgvertex) <= maxdist * maxdist + Calc.Epsilon) {
                extpt2 = extpt1 = ip1;
                return true;
            }

            // No intersections, so extend the original arcs to intersect

            Vector2d pv = Vector2d.CreateFromAngle (a1.EndTangent) +
                          Vector2d.CreateFromAngle (a2.StartTangent + Calc.Pi);
            // pv is the sum of the unit direction leaving the corner along a1 and the reversed
            // start direction of a2, which points along the outer bisector. For a1 heading along
            // +x and a2 along +y, pv is (1,-1) before this scaling to length maxdist.
            pv.Length = maxdist;
            // The cutting line passes through orgvertex + pv and runs along pv's left normal,
            // perpendicular to the bisector.
            Line2d l =
                new Line2d (orgvertex + pv,
                            orgvertex + pv + pv.LeftNormal);

            // Intersect line with the extension arcs
            n = Intersect2d.ArcLine (arc1, l, out ip1, out ip2);
            // Each extension takes its intersection with the lower parameter, the one reached
            // first from the corner. If either extension misses the line, both outs are null and
            // the result is false.
            if (n == 0) {
                extpt2 = extpt1 = null;
                return false;
            } else if (n == 1) {
                extpt1 = ip1;
            } else {
                // sort acording to parametric position
                if (arc1.Param (ip1) < arc1.Param (ip2))
                    extpt1 = ip1;
                else extpt1 = ip2;
            }

            n = Intersect2d.ArcLine (arc2, l, out ip1, out ip2);
            if (n == 0) {
                extpt2 = extpt1 = null;
                return false;
            } else if (n == 1) {
                extpt2 = ip1;
            } else {
                // sort acording to parametric position
                if (arc2.Param (ip1) < arc2.Param (ip2))
                    extpt2 = ip1;
                else extpt2 = ip2;
            }

            return true;
        }

        /// <summary>
        /// Offsets edge i by dist[i], so each edge can move by its own distance, and returns null
        /// unless dist has one entry per edge. Consecutive offset arcs are first cut at any
        /// intersection, then snapped if they nearly touch. A gap between edges with equal
        /// distances gets a round arc; a gap between different distances gets a Bezier curve fitted
        /// with arcs to within acc.
        /// </summary>
        public Poly2d Offset (List<double> dist, double acc)
        {
            int nedges = EdgeCount;

            if (nedges == 0)
                return new Poly2d (this);

            if (dist.Count != nedges)
                return null;

            List<Arc2d> offsetarcs = new List<Arc2d> ();
            List<Poly2d> joinarcs = new List<Poly2d> ();
            // orgarcs and offdists stay parallel to offsetarcs, so index i gives the unoffset edge
            // and the distance that produced offset arc i.
            List<Arc2d> orgarcs = new List<Arc2d> ();
            List<double> offdists = new List<double> ();

            for (int i = 0; i < nedges; i++) {
                Arc2d arc = Arc (i);
                if (arc.Length > Calc.Epsilon) {
                    Arc2d newarc = arc.Offset (dist[i]);
                    if (newarc.Length > Calc.Epsilon) {
                        offsetarcs.Add (newarc);
                        orgarcs.Add (arc);
                        offdists.Add (dist[i]);
                    }
                }
            }

            Arc2d first_arc = offsetarcs[0];
            Arc2d prev_arc = first_arc;

            nedges = Closed ? offsetarcs.Count + 1 : offsetarcs.Count;
            for (int i = 1; i < nedges; i++) {
                Arc2d arc = offsetarcs[i % offsetarcs.Count];

                Point2d ip1, ip2;
                // Unlike the gap-type Offset, any intersection here cuts both arcs, whatever the
                // turn angle.
                if (Intersect2d.ArcArc (prev_arc, arc, out ip1, out ip2) > 0) {
                    // found intersections
                    prev_arc.SetEnd (ip1);
                    arc.SetStart (ip1);
                    joinarcs.Add (null);
                    prev_arc = arc;
                    continue;
                }

                // now we have no intersections between arcs. See if we have a
                // gap. if not, simply join the arcs
                if (prev_arc.End.SquaredDistance (arc.Start) < Calc.Epsilon * Calc.Epsilon) {
                    prev_arc.End = arc.Start;
                    joinarcs.Add (null);
                    prev_arc = arc;
                    continue;
                }

                // If we have a gap between arcs with equal offset distances, fill it
                // with an arc. Otherwise fill it with an arc fitted bezier curve
                // whose control points lie towards the bisector at the original vertex.
                if (offdists[i % offsetarcs.Count] == offdists[(i - 1) % offsetarcs.Count]) {
                    Poly2d extregion = new Poly2d ();
                    extregion.Add (Arc2d.CreateSED (prev_arc.End, arc.Start, prev_arc.EndTangent));
                    joinarcs.Add (extregion);
                    prev_arc = arc;
                    continue;
                }

                // The start of unoffset edge i is the vertex it shares with the previous edge, the
                // corner from which both gap ends were offset.
                Point2d org = orgarcs[i % offsetarcs.Count].Start;

                // frv and srv point from the vertex to the two gap ends. lrv continues the
                // previous arc along its end tangent, irv runs backward from the next arc's start,
                // and drv is the bisector from the vertex at half the angle from frv to srv.
                Vector2d frv = new Vector2d (org, prev_arc.End);
                Vector2d srv = new Vector2d (org, arc.Start);
                Line2d lrv = new Line2d (prev_arc.End, prev_arc.End.Polar (prev_arc.EndTangent, 1.0));
                Line2d irv = new Line2d (arc.Start, arc.Start.Polar (arc.StartTangent, -1.0));
                Line2d drv = new Line2d (org, org.Polar (frv.Angle + frv.DiffrentialAngle (srv) * 0.5, 1.0));

                double f = 0.0, s = 0.0;

                Point2d ip;
                // Each control distance is half the way from a gap end to where its tangent line
                // meets the bisector. If the lines are parallel the distance stays 0 and the
                // control point sits on the end point.
                if (Intersect2d.LineLine (lrv, drv, out ip))
                    f = lrv.Start.Distance (ip) * 0.5;
                if (Intersect2d.LineLine (irv, drv, out ip))
                    s = irv.Start.Distance (ip) * 0.5;

                // The Bezier starts and ends at the gap ends, with control points along the
                // incoming tangent and behind the outgoing start, so it leaves and arrives tangent
                // to both arcs.
                Bezier2d extarc = new Bezier2d (lrv.Start, lrv.Start.Polar (lrv.Angle, f),
                                                irv.Start.Polar (irv.Angle, s), irv.Start);

                // The fitted Poly2d is appended after its offset arc through Add(Poly2d) during
                // assembly.
                joinarcs.Add (extarc.ArcFit (acc));
                prev_arc = arc;
            }

            // Join the arcs to a Poly2d and return that
            Poly2d res = new Poly2d ();
            int res_c = offsetarcs.Count;
            for (int i = 0; i < res_c; ++i) {
                res.Add (offsetarcs[i]);
                if (i < joinarcs.Count && joinarcs[i] != null)
                    res.Add (joinarcs[i]);
            }

            // Maybe the start and end overlap
            if (Closed && res.NodeCount > 2 &&
                res.Last.SquaredDistance (res.First) < (Calc.LowEpsilon * Calc.LowEpsilon))
                res.Points.RemoveAt (res.NodeCount - 1);

            res.Closed = Closed;
            return res;
        }

        /// <summary>
        /// Reverses node order while keeping every edge's shape. A bulge lives on the node that
        /// starts its edge, so bulges are first shifted one node forward and negated, then the
        /// nodes are swapped end for end. Open A(bA),B(bB),C(bC) becomes A(-bC),B(-bA),C(-bB) after
        /// the shift and C(-bB),B(-bA),A(-bC) after the swaps, so the edge from C to B carries -bB.
        /// </summary>
        public void Reverse ()
        {
            int c = NodeCount;
            if (c == 0)
                return;
            // end and to bound the swaps. A closed outline starts at c, which the modulo maps to 0
            // for a self-swap, so node 0 stays in place; closed A,B,C with to = 2 swaps only B and
            // C.
            int end = Closed ? c : c - 1;
            int to = c / 2 + (Closed ? 1 : 0);

            int i = 0;
            int points = pts.Count;
            double b0 = pts[i].Bulge;
            i++;
            while (i != points) {
                double b1 = pts[i].Bulge;
                pts[i].Bulge = -b0;
                b0 = b1;
                i++;
            }
            // Node 0 receives the negated bulge of the last node, which for a closed outline was
            // the closing edge's bulge.
            pts[0].Bulge = -b0;

            for (i = 0; i < to; i++) {
                PolyPoint2d p = pts[i];
                pts[i] = pts[end % c];
                pts[end % c] = p;
                --end;
            }
        }

        /// <summary>
        /// Compares shape by measures rather than node by node: area, length, extents area, width
        /// and height, and the centroid relative to the extents' lower left corner must all agree
        /// within Calc.LowEpsilon. A translated copy, or one starting at another node, compares as
        /// the same; a rotated copy usually changes the extents and fails.
        /// </summary>
        public bool IsSame (Poly2d pl)
        {
            // Check the area for equality
            if (!Calc.Equals (Area, pl.Area, Calc.LowEpsilon))
                return false;

            // Check for path length
            if (!Calc.Equals (Length, pl.Length, Calc.LowEpsilon))
                return false;

            // Check the extents
            Extents2d ext1 = Extents;
            Extents2d ext2 = pl.Extents;

            // Check for equal extents
            if (!Calc.Equals (ext1.Area, ext2.Area, Calc.LowEpsilon))
                return false;

            if (!Calc.Equals (ext1.Width, ext2.Width, Calc.LowEpsilon))
                return false;

            if (!Calc.Equals (ext1.Height, ext2.Height, Calc.LowEpsilon))
                return false;

            // Check ceter points
            Point2d c1 = new Point2d (Centroid);
            Point2d c2 = new Point2d (pl.Centroid);

            c1.x -= ext1.Left; c1.y -= ext1.Bottom;
            c2.x -= ext2.Left; c2.y -= ext2.Bottom;

            if (c1.SquaredDistance (c2) > Calc.LowEpsilon * Calc.LowEpsilon)
                return false;

            return true;
        }

        public void Clean ()
        {
            Clean (Calc.LowEpsilon);
        }

        /// <summary>
        /// Rounds node coordinates to Calc.LowEpsilonDigits decimals, then rebuilds the node list
        /// keeping only edges longer than acc. A kept edge's bulge and tag go onto the current last
        /// node before its end is appended. Outlines with two nodes or fewer are left alone. For
        /// example, open (0,0),(0.0000001,0),(1,0) with acc 0.001 keeps the nodes (0,0) and (1,0).
        /// </summary>
        public void Clean (double acc)
        {
            if (NodeCount <= 2)
                return;
            Poly2d newpoly = new Poly2d ();
            foreach (PolyPoint2d p in Points) {
                newpoly.Add (Math.Round (p.x, Calc.LowEpsilonDigits), Math.Round (p.y, Calc.LowEpsilonDigits), p.Bulge);
                newpoly.Last.Tag = p.Tag;
            }

            newpoly.Closed = closed;
            // Clear also resets the closed flag, which is restored from newpoly after the rebuild.
            Clear ();
            // The first node is copied with its bulge, which the first kept edge then overwrites.
            Add (newpoly[0]);
            for (int i = 0; i < newpoly.EdgeCount; i++) {
                Arc2d a = newpoly.Arc (i);
                if (a.Length > acc) {
                    Points[NodeCount - 1].Bulge = a.Bulge;
                    Points[NodeCount - 1].Tag = a.Tag;
                    Add (a.End.x, a.End.y);
                }
            }
            closed = newpoly.Closed;
            // For a closed result, trailing nodes within acc of the first node are removed so the
            // closing edge is not near zero length; at least two nodes remain.
            if (closed) {
                while (NodeCount > 2 && Last.Distance (First) <= acc)
                    Points.RemoveAt (NodeCount - 1);
            }
        }

        public void Clear ()
        {
            pts.Clear ();
            closed = false;
        }

        /// <summary>
        /// Returns the smallest distance from pt to any edge. Throws when there are no edges, which
        /// includes a single-node open poly.
        /// </summary>
        public override double Distance (Point2d pt)
        {
            int c = EdgeCount;
            double min_dist = -1.0;

            if (c == 0)
                throw new Exception ("Cannot check Distance() from point to empty polygon");

            for (int i = 0; i < c; ++i) {
                Arc2d arc = Arc (i);
                double d = arc.Distance (pt);
                if (min_dist < 0.0 || d < min_dist)
                    min_dist = d;
            }
            return min_dist;
        }

        /// <summary>
        /// Returns the index of the node nearest pt, with the lowest index winning ties. The out
        /// value is the squared distance to that node, not the distance. Throws for an empty poly.
        /// </summary>
        public int ClosestNode (Point2d pt, out double dist)
        {
            int c = NodeCount;
            
            if (c <= 0)
                throw new Exception ("Cannot get the ClosestNode() from an empty polygon");
            
            double min_dist = -1.0;
            int min_node = 0;
            for (int i = 0; i < c; ++i) {
                double d = pt.SquaredDistance(Points[i]);
                if (min_dist < 0.0 || d < min_dist)
                {
                    min_dist = d;
                    min_node = i;
                }
            }
            
            dist = min_dist;
            return min_node;
        }

        public int ClosestNode (Point2d pt)
        {
            double dist;
            return ClosestNode (pt, out dist);
        }

        /// <summary>
        /// Returns the index of the edge nearest pt and puts its distance in dist. The loop stops
        /// at the first edge at distance zero, and among equal distances the lowest index wins.
        /// </summary>
        public int ClosestSegment (Point2d pt, out double dist)
        {
            int ec = EdgeCount;
            double min_dist = -1.0;
            int min_seg = 0;

            if (ec == 0)
                throw new Exception ("Cannot check ClosestSegment() from point to empty polygon");

            for (int i = 0; i < ec; ++i) {
                Arc2d arc = Arc (i);
                double d = arc.Distance (pt);
                if (min_dist < 0.0 || d < min_dist) {
                    min_dist = d;
                    min_seg = i;
                }
                if (min_dist == 0.0)
                    break;
            }

            dist = min_dist;
            return min_seg;
        }

        public int ClosestSegment (Point2d pt)
        {
            double dist;
            return ClosestSegment (pt, out dist);
        }

        /// <summary>
        /// The nearest point on the outline is the closest point on the nearest edge.
        /// </summary>
        public Point2d ClosestPoint (Point2d pt)
        {
            return Arc (ClosestSegment (pt)).ClosestPoint (pt);
        }

        /// <summary>
        /// Computes the area centroid. Straight outlines use the shoelace centroid of the edge
        /// chords: for the unit square the cross terms 0, 1, 1, 0 give cx = 3 and area = 2, so x =
        /// 3 / (3 * 2) = 0.5, and likewise for y. With curved edges, the chord polygon's centroid
        /// times its area is combined with each arc segment's centroid times its segment area, then
        /// divided by the outline's whole area.
        /// </summary>
        public Point2d Centroid {
            get {
                Point2d c;
                double cx = 0.0; double cy = 0.0;
                double area = 0.0;
                int i;

                int arc_count = EdgeCount;
                Arc2d arc;
                Point2d p1, p2;
                bool is_complicated = false;

                double signed_area = SignedArea;

                // The divisions below use the area, so a nearly zero area returns the stored start
                // node itself instead.
                if (Area < Calc.Epsilon) {
                    // Area close to zero, just take the start point.
                    if (NodeCount < 1)
                        throw new Exception ("Centroid called for empty poly");
                    return Start;
                }

                for (i = 0; i < arc_count; i++) {
                    arc = Arc (i);
                    p1 = arc.Start;
                    p2 = arc.End;
                    double a = p1.x * p2.y - p2.x * p1.y;
                    area += a;
                    cx += (p1.x + p2.x) * a;
                    cy += (p1.y + p2.y) * a;
                    if (!arc.Linear)
                        is_complicated = true;
                }

                if (area != 0.0)
                    c = new Point2d (cx / (3.0 * area), cy / (3.0 * area));
                else
                    c = Point2d.Origo;
                if (!is_complicated)
                    return c;

                // We have arcs as part of this polygon, so the centroid
                // can no longer be computed with this simple technique. Instead,
                // the formulas for centroid computaton as given in Wikipedia are
                // used.
                double x = Math.Abs (area / 2.0) * c.x;
                double y = Math.Abs (area / 2.0) * c.y;
                for (i = 0; i < arc_count; i++) {
                    double mul;
                    arc = Arc (i);
                    if (arc.Linear)
                        continue;
                    Point2d ac = arc.Centroid ();
                    // A segment adds to the area when its bulge sign matches the outline's
                    // orientation and is cut away otherwise, so its moment is added or subtracted
                    // to match.
                    if ((signed_area >= 0.0 && arc.Bulge > 0.0) || (signed_area < 0.0 && arc.Bulge < 0.0))
                        mul = 1.0;
                    else
                        mul = -1.0;

                    x += arc.SegmentArea * ac.x * mul;
                    y += arc.SegmentArea * ac.y * mul;
                }
                return new Point2d (x / Math.Abs (signed_area), y / Math.Abs (signed_area));
            }
        }

        /// <summary>
        /// Stops summing once the running length reaches limit; a total exactly equal to limit does
        /// not count as shorter.
        /// </summary>
        public bool IsShorterThan (double limit)
        {
            double l = 0.0;
            for (int k = EdgeCount, i = 0; i < k; ++i) {
                l += Arc (i).Length;
                if (l >= limit)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Stops summing once the running length passes limit; a total exactly equal to limit does
        /// not count as longer.
        /// </summary>
        public bool IsLongerThan (double limit)
        {
            double l = 0.0;
            for (int k = EdgeCount, i = 0; i < k; ++i) {
                l += Arc (i).Length;
                if (l > limit)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the point and tangent at fraction param of the total length. A closed outline
        /// wraps param into 0..1, so -0.25 becomes 0.75 and 2.25 becomes 0.25. An open one extends
        /// straight along the first or last tangent, so param 1.5 on length 10 gives End moved 5
        /// along the end tangent. Inside the range, edge lengths are summed until the edge holding
        /// the target distance is found, and that edge is evaluated at its local fraction.
        /// </summary>
        public Point2d Eval (double param, out double tangent)
        {
            if (NodeCount == 0)
                throw new Exception ("Empty polygon cannot be evaluated");

            // If param is out of range, simply positive or negative extend the
            // first or last edge.
            if (param < 0.0) {
            if (closed) {               
                    while (param < 0.0) param++;
            } else {
                    tangent = Arc (0).StartTangent;
                return Start.Polar (tangent, Length * param);
            }
            } else if (param > 1.0) {
                if (closed) {
                    while (param > 1.0)  param--;
                } else {
                    tangent = Arc (EdgeCount - 1).EndTangent;
                    return End.Polar (tangent, Length * (param - 1.0));
				}
            }
            // A single node has no edges, so that node is returned with tangent 0.
            if (NodeCount == 1) {
                tangent = 0.0;
                return Start;
            }
            if (param <= 0.0) {
                // Extend the first edge
                tangent = Arc (0).StartTangent;
                if (param < 0.0)
                    return Start.Polar (Arc (0).StartTangent, Length * param);
                else return Start;
            }
            // Walk accumlate lengths until desired point is found
            Arc2d poly_arc;
            double total_l = Length * param;
            double acc_l = 0.0;
            for (int i = 0; i < EdgeCount; i++) {
                poly_arc = Arc (i);
                double length = poly_arc.Length;
                // An exact hit on an edge end returns that end with the edge's end tangent,
                // without evaluating the next edge.
                if (acc_l + length == total_l) {
                    tangent = poly_arc.EndTangent;
                    return poly_arc.End;
                }
                if (acc_l + length < total_l)
                    acc_l += length;
                else
                    return poly_arc.Eval ((total_l - acc_l) / length, out tangent);
            }
            // Extend the last edge
            tangent = Arc (EdgeCount - 1).EndTangent;
            // Reached when the summed edge lengths stay below the target, as rounding can cause;
            // the tangent set just above belongs to the last edge.
            return End;
        }

        public Point2d Eval (double param)
        {
            double tangent;
            return Eval (param, out tangent);
        }

        /// <summary>
        /// Replaces curved edges with straight pieces within tol, writing them into a new poly, and
        /// skips edges no longer than Calc.Epsilon. An open result gets End appended after the
        /// loop; a closed one is marked closed instead.
        /// </summary>
        public Poly2d Flatten (double tol, FlattenMode mode)
        {
            Poly2d p = new Poly2d ();

            int k = EdgeCount;
            for (int i = 0; i < k; ++i) {
                Arc2d arc = Arc (i);
                // For clockwise arcs Inside and Outside are swapped, so the mode is applied
                // relative to the arc's own winding.
                FlattenMode use_mode = mode;

                // Make sure we flatten according to the winding order!
                if (use_mode == FlattenMode.Inside && arc.Direction == Direction.CW)
                    use_mode = FlattenMode.Outside;
                else if (use_mode == FlattenMode.Outside && arc.Direction == Direction.CW)
                    use_mode = FlattenMode.Inside;

                if (arc.Length > Calc.Epsilon)
                    arc.Flatten (p, tol, use_mode, true, false);
            }
            if (Closed)
                p.Closed = true;
            else
                p.Add (End);
            return p;
        }

        /// <summary>
        /// Resolves a closed outline into a region by running Boolean2d's union with this poly as
        /// its only operand, numbered 0. Open outlines throw.
        /// </summary>
        public Region2d Union ()
        {
            if (Closed) {
                Boolean2d b = new Boolean2d ();
                b.Add (this, 0);
                return b.Compute (Boolean2d.BUnion);
            }
            throw new NotImplementedException ("Poly2d.Union() must not be called for open polygons");
        }

        /// <summary>
        /// Builds an outline around an open poly at strokeradius. Both sides are offset with corner
        /// trimming, the negative side is reversed so it runs back, and the two are joined at the
        /// end and at the start into one closed outline. Cap handling sets the bulge of the joining
        /// edges: 0 for Butt and 1.0 for Round, while any other mode lengthens the edges beside the
        /// cap through CalcOffsetExtendPoint with half the radius as limit. The radius is made
        /// positive and at least Calc.Epsilon, and closed polys throw.
        /// </summary>
        public Poly2d Stroke (double strokeradius, LineCapMode linecaps, OffsetGapType gaptype, double maxdist)
        {
            if (Closed)
                throw new Exception ("Cannot stroke/swell a closed poly");

            strokeradius = Math.Abs (strokeradius);
            if (strokeradius < Calc.Epsilon)
                strokeradius = Calc.Epsilon;

            Poly2d p1 = Offset (strokeradius, gaptype, maxdist, true);
            Poly2d p2 = Offset (-strokeradius, gaptype, maxdist, true);
            p2.Reverse ();

            Point2d newendpt, newstartpt;
            Arc2d a1, a2;
            if (linecaps == LineCapMode.Butt)
                p1.Last.Bulge = 0.0;
            else if (linecaps == LineCapMode.Round)
                p1.Last.Bulge = 1.0;
            else {
                // Extend the end
                a1 = p1.Arc (p1.EdgeCount - 1);
                a2 = p2.Arc (0);
                if (CalcOffsetExtendPoint (a1, a2, out newendpt, out newstartpt, strokeradius * 0.5, p1.Last))
                {
                    // Arc returns new Arc2d objects, so SetEnd and SetStart alone would not change
                    // the polys; the new end points and bulges are written back into the nodes
                    // below.
                    a1.SetEnd (newendpt);
                    a2.SetStart (newstartpt);
                    p1.Points[p1.NodeCount - 1].x = a1.End.x;
                    p1.Points[p1.NodeCount - 1].y = a1.End.y;
                    p1.Points[p1.NodeCount - 2].Bulge = a1.Bulge;
                    // The indexer getter returns the stored node, so these field writes land in
                    // p2.
                    p2[0].x = a2.Start.x;
                    p2[0].y = a2.Start.y;
                    p2[0].Bulge = a2.Bulge;
                }
            }

            // Join the two
            p1.Add (new Arc2d (p1.End, p2.Start, 1.0));
            p1.Add (p2);
            // After Add(p2), p1's last node begins the closing edge back to p1's first node, so
            // its bulge shapes the start cap.
            if (linecaps == LineCapMode.Butt)
                p1.Last.Bulge = 0.0;
            else if (linecaps == LineCapMode.Round)
                p1.Last.Bulge = 1.0;
            else {
                // Extend the end
                a1 = p1.Arc (p1.EdgeCount - 1);
                // The start cap pairs p1's last edge with its first edge and uses p1.Last as the
                // corner.
                a2 = p1.Arc (0);
                if (CalcOffsetExtendPoint (a1, a2, out newendpt, out newstartpt, strokeradius * 0.5, p1.Last))
                {
                    a1.SetEnd (newendpt);
                    a2.SetStart (newstartpt);
                    p1.Points[p1.NodeCount - 1].x = a1.End.x;
                    p1.Points[p1.NodeCount - 1].y = a1.End.y;
                    p1.Points[p1.NodeCount - 2].Bulge = a1.Bulge;
                    p1[0].x = a2.Start.x;
                    p1[0].y = a2.Start.y;
                    p1[0].Bulge = a2.Bulge;
                }
            }
            p1.Closed = true;

            return p1;
        }

        /// <summary>
        /// Works like Stroke, with round joins and both cap edges bulging by 1.0. A radius below
        /// Calc.Epsilon, negative included, becomes Calc.Epsilon. maxextend 0 is passed because
        /// round joins do not extend.
        /// </summary>
        public Poly2d Swell (double radius)
        {
            if (radius < Calc.Epsilon)
                radius = Calc.Epsilon;

            if (Closed)
                throw new Exception ("Cannot stroke/swell a closed poly");

            Poly2d p1 = Offset (radius, OffsetGapType.Round, 0.0, true);
            Poly2d p2 = Offset (-radius, OffsetGapType.Round, 0.0, true);
            p2.Reverse ();

            p1.Add (new Arc2d (p1.End, p2.Start, 1.0));
            p1.Add (p2);
            p1.Last.Bulge = 1.0;
            p1.Closed = true;

            return p1;
        }

        /// <summary>
        /// Tests convexity by turning sign. Bit 0 of k records a left turn or positive bulge and
        /// bit 1 a right turn or negative bulge; once both are set the outline is not convex. The
        /// first turn measured runs from the last edge into the first, so the outline is judged as
        /// a loop. A square with four left turns sets only bit 0 and returns true. Throws when
        /// there are no edges.
        /// </summary>
        public bool IsConvex ()
        {
            int n_edges = EdgeCount;
            if (n_edges <= 0)
                throw new Exception ("IsConvex() => cannot check is an empty polygon is convex");
            int k = 0;

            Arc2d prev_arc = Arc (n_edges - 1);
            for (int i = 0; i < n_edges; i++) {
                Arc2d arc = Arc (i);
                // Near-zero edges are skipped and prev_arc is not advanced, so the turn is
                // measured across them.
                if (arc.Length > Calc.Epsilon * Calc.Epsilon) {
                    Vector2d vec1 = Vector2d.CreateFromAngle (prev_arc.EndTangent);
                    Vector2d vec2 = Vector2d.CreateFromAngle (arc.StartTangent);
                    double diff = vec1.DiffrentialAngle (vec2);
                    if (diff > Calc.Epsilon * Calc.Epsilon)
                        k |= 1;
                    else if (diff < -Calc.Epsilon * Calc.Epsilon)
                        k |= (1 << 1);

                    if (arc.Bulge > Calc.LowEpsilon)
                        k |= 1;
                    else if (arc.Bulge < -Calc.LowEpsilon)
                        k |= (1 << 1);

                    if (k == 3)
                        return false;
                    prev_arc = arc;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the fraction of the total length at which p lies, using the first edge within
        /// 0.0001 of p and scaling arc.Param by that edge's length. Two edges of length 5 with p
        /// halfway along the second give (5 + 0.5 * 5) / 10 = 0.75. A single node or a near-zero
        /// total length gives 0, and a point off the outline throws.
        /// </summary>
        public double Param (Point2d p)
        {
            int n_nodes = NodeCount;

            if (n_nodes == 0)
                throw new Exception ("Param called for empty polygon");
            if (n_nodes == 1)
                return 0.0;
            int n_edges = EdgeCount;
            double acc_l = 0.0;
            for (int i = 0; i < n_edges; ++i) {
                Arc2d arc = Arc (i);
                if (arc.Distance (p) <= 0.0001) {
                    double total_l = Length;
                    if (total_l < Calc.AccEpsilon)
                        return 0.0;
                    return (acc_l + arc.Param (p) * arc.Length) / total_l;
                }
                acc_l += arc.Length;
            }
            throw new Exception ("Param for polygon called with point not near poly contour");
        }

        /// <summary>
        /// The format order puts the tag after the type name: a closed CCW outline tagged 'a' with
        /// 3 nodes reads 'Closed CCW Poly2d tagged 'a' with 3 nodes [...]'. Direction is computed
        /// only for closed outlines, and only string tags are shown.
        /// </summary>
        public override string ToString ()
        {
            StringBuilder sb = new StringBuilder ();
            sb.AppendFormat ("{0} Poly2d{3} with {1} nodes {2}",
                             Closed ? "Closed " + Direction : "Open", NodeCount, GetNodeListString (),
                             (Tag is string ? " tagged '" + (string)Tag + "'" : ""));
            return sb.ToString ();
        }

        /// <summary>
        /// Appends nodes until the text passes 60 characters and removes the trailing separator. It
        /// then cuts the text at 60 characters and adds '...' when longer, so long outlines print
        /// only their first nodes.
        /// </summary>
        private string GetNodeListString ()
        {
            if (NodeCount == 0)
                return "";

            StringBuilder sb = new StringBuilder ();
            int limit = 60;
            foreach (PolyPoint2d p in pts) {
                sb.AppendFormat ("{0}; ", p);
                if (sb.Length > limit)
                    break;
            }
            sb.Remove (sb.Length - 2, 2);

            if (sb.Length > limit) {
                sb.Remove (limit, sb.Length - limit);
                sb.Append ("...");
            }

            return "[" + sb + "]";
        }

        /// <summary>
        /// The region holds this poly itself through the collection initializer.
        /// </summary>
        public override Region2d ToRegion (double tol)
        {
            return new Region2d () { this };
        }

        /// <summary>
        /// Sweep callback for Trim. Edges of the poly being trimmed carry positive ids and trimmer
        /// edges carry -1, so pairs with equal sign are ignored. For mixed pairs the intersections
        /// are recorded with the positive id first, so ID1 - 1 is always the index of an edge of
        /// this poly.
        /// </summary>
        PlaneSweepResult TrimOpenCallback (IExtents2d e1, IExtents2d e2, int ida, int idb, ref List<PlaneSweepIntersection> res)
        {
            if (Math.Sign (ida) == Math.Sign (idb))
                return PlaneSweepResult.NoIntersectionsFound;
            Point2d ip1, ip2;
            Arc2d arc1 = (Arc2d)e1;
            Arc2d arc2 = (Arc2d)e2;

            int i = Intersect2d.ArcArc (arc1, arc2, out ip1, out ip2);

            if (ida < idb) {
                int it = ida;
                ida = idb;
                idb = it;
                Arc2d at = arc1; arc1 = arc2; arc2 = at;
            }

            if (ip1 != null)
                res.Add (new PlaneSweepIntersection (ip1, ida, idb));
            if (ip2 != null)
                res.Add (new PlaneSweepIntersection (ip2, ida, idb));
            return i == 0 ? PlaneSweepResult.NoIntersectionsFound : PlaneSweepResult.IntersectionsFound;
        }

        /// <summary>
        /// Removes the parts of this offset that come closer to original than offdist. original is
        /// stroked at offdist with round caps into a band, and this poly is split wherever its
        /// edges cross the band outline. Each piece is kept only if a probe point on it lies within
        /// Calc.DefaultTolerance of the band's unioned outline, and the kept pieces are joined into
        /// the returned region. Closed polys throw.
        /// </summary>
        public Region2d Trim (Poly2d original, double offdist, OffsetGapType gaptype, double maxdist)
        {
            // Stroke the original poly to create a swipe for the
            // trimming of selfintersecting parts.
            Poly2d trimmer = original.Stroke (offdist, LineCapMode.Round, gaptype, maxdist);

            // Init everything for make the sweep search
            PlaneSweep2d ps = new PlaneSweep2d ();
            Region2d trimmed = new Region2d ();
            Region2d trimmers = new Region2d ();
            trimmers.AddRaw (trimmer);

            if (Closed)
                throw new Exception ("Poly2d.Trim() cannot trim closed polygons, please consider using Union() instead");

            // Edge ids start at 1, so no edge of this poly has id 0, whose sign would match
            // neither group in the callback.
            int n = EdgeCount;
            for (int i = 0; i < n; ++i)
                ps.Add (Arc (i), i + 1);
            foreach (Poly2d p in trimmers.Polys) {
                n = p.EdgeCount;
                for (int i = 0; i < n; ++i)
                    ps.Add (p.Arc (i), -1);
            }

            // Do the sweep, the result will be asigned the 'res' x-vector.
            List<PlaneSweepIntersection> res = new List<PlaneSweepIntersection> ();
            ps.Sweep (TrimOpenCallback, ref res);
            // Sorting by ID1 groups the crossing points by edge in edge order, which the splitting
            // walk below consumes with one running counter.
            res.Sort (delegate (PlaneSweepIntersection i1, PlaneSweepIntersection i2) { return i1.ID1 - i2.ID1; });

            int intercounter = 0;
            Poly2d np = new Poly2d ();
            // Each edge is split at its crossing parameters, and every split point ends the
            // current piece and starts a new one. Pieces not longer than Calc.LowEpsilon are
            // dropped.
            for (int i = 0; i < EdgeCount; ++i) {
                List<double> pce = new List<double> ();
                Arc2d arc = Arc (i);
                while (intercounter < res.Count && res[intercounter].ID1 - 1 == i) {
                    pce.Add (arc.Param (res[intercounter++].Point));
                }
                if (pce.Count > 0) {
                    List<Arc2d> subarcs = arc.Split (pce);
                    for (int j = 0; j < subarcs.Count; j++) {
                        np.Add (subarcs[j]);
                        if (j != subarcs.Count - 1) {
                            if (np.IsLongerThan (Calc.LowEpsilon))
                                trimmed.AddRaw (np);
                            np = new Poly2d ();
                        }
                    }
                } else {
                    np.Add (arc);
                }
            }
            if (np.IsLongerThan (Calc.LowEpsilon))
                trimmed.Add (np);

            // Union to compensate for nasty undesired polygons that arise at regions of
            // extremely sharp turns.
            trimmers = trimmers.Union ();

            // In order to determine wich parts that are too close,
            // sweep again. This time sweep segments paired with points
            // Start by sweeping even line for slight intersection to find
            // parts that overlap to much.
            ps.Clear ();
            // The second sweep pairs each piece's probe point, the middle of its first edge, with
            // the band's edges. BoxFuzz widens the boxes by the offset so nearby pairs reach the
            // callback, which stores each probe's smallest distance.
            ps.BoxFuzz = Math.Abs (offdist) + Calc.Epsilon;
            PointDistances a = new PointDistances ();
            a.distances = new double[trimmed.Count];
            for (int i = 0; i < trimmed.Count; i++) {
                ps.Add (trimmed[i].Arc (0).Eval (0.5), i);
                a.distances[i] = double.PositiveInfinity;
            }
            for (int i = 0; i < trimmers.Count; i++) {
                Poly2d p = trimmers[i];
                for (int j = 0; j < p.EdgeCount; j++) {
                    ps.Add (p.Arc (j), -1);
                }
            }
            res.Clear ();
            ps.Sweep (a.Callback, ref res);

            Join2d j2d = new Join2d ();
            for (int i = 0; i < a.distances.Length; i++) {
                // A wanted piece lies exactly offdist from original, on the band's outline, so its
                // probe distance is near zero; pieces whose probe stays off that outline are
                // dropped.
                if (a.distances[i] < Calc.DefaultTolerance)
                    j2d.Add (trimmed[i]);
            }

            Region2d r2d = j2d.Compute (Calc.Epsilon);
            return r2d;
        }

        /// <summary>
        /// Offsets this poly, then trims the result with this poly passed as original.
        /// </summary>
        public Region2d OffsetTrim (double offdist, OffsetGapType gaptype, double maxdist)
        {
            Poly2d offset = Offset (offdist, gaptype, maxdist);
            return offset.Trim (this, offdist, gaptype, maxdist);
        }

        /// <summary>
        /// Offsets, then unions the result. Union throws for open outlines and the offset copies
        /// this poly's Closed flag, so only closed outlines get through; an empty offset gives an
        /// empty region.
        /// </summary>
        public Region2d OffsetUnion (double offdist, OffsetGapType gaptype, double maxdist)
        {
            Poly2d offset = Offset (offdist, gaptype, maxdist);
            if (offset.NodeCount == 0)
                return new Region2d ();
            return offset.Union ();
        }

        /// <summary>
        /// Returns the part of the outline that starts at fraction paramstart and covers
        /// paramlength of the total length. The start is wrapped into 0..1. A negative length moves
        /// the start back by its size, and the result is reversed at the end, so start 0.9 with
        /// length -0.2 takes 0.7 to 0.9 and returns it reversed.
        /// </summary>
        public Poly2d SubPoly (double paramstart, double paramlength)
        {
            // Casting to int drops the whole part toward zero, so 1.25 becomes 0.25, while -0.3
            // stays -0.3 until 1 is added, giving 0.7.
            paramstart -= (int)paramstart;
            if (paramstart < 0.0)
                paramstart += 1.0;

            double paramstoplength = Math.Abs (paramlength);
            if (paramlength < 0.0) {
                paramstart -= paramstoplength;
                paramstart -= (int)paramstart;
                if (paramstart < 0.0)
                    paramstart += 1.0;
            }

            double length = Length;


            double start = paramstart * length;
            double stop = (paramstart + paramstoplength) * length;
            Poly2d res = new Poly2d ();
            double acc = 0.0;
            int i = 0;

            // The loop ends only at the stop point. Arc(i) wraps through the indexer, so a stop
            // beyond the total length continues from the first edge again.
            while (true) {
                Arc2d arc = Arc (i);
                double l = arc.Length;

                if (acc + l <= start) {
                    i++;
                    acc += l;
                    continue;
                } else if (res.EdgeCount <= 0) {
                    // Local split fraction for the start: with acc 4, edge length 2 and start 5, p
                    // = 1 - (6 - 5) / 2 = 0.5. acc then advances by the first part, so it equals
                    // start.
                    double p = (acc + l) - start;
                    p = 1.0 - p / l;
                    List<Arc2d> parts = arc.Split (p);
                    acc += parts[0].Length;
                    arc = new Arc2d (parts[1]);
                    l = arc.Length;
                }

                if (acc + l <= stop) {
                    if (l > Calc.LowEpsilon)
                        res.Add (arc);
                    i++;
                } else {
                    // The same fraction is computed for the stop, and the part before it ends the
                    // result.
                    double p = (acc + l) - stop;
                    p = 1.0 - p / l;
                    List<Arc2d> parts = arc.Split (p);
                    if (parts[0].Length > Calc.LowEpsilon)
                        res.Add (parts[0]);
                    break;
                }
                acc += l;
            }
            if (paramlength < 0.0)
                res.Reverse ();
            return res;
        }

        /// <summary>
        /// Splits at sorted length fractions. Each edge that reaches one or more split distances is
        /// split at the local fractions, and every cut ends the current piece. Pieces need at least
        /// two nodes, and unsplit edges shorter than Calc.Epsilon are skipped. A single edge of
        /// length 10 split at 0.3 gives pieces of length 3 and 7.
        /// </summary>
        public List<Poly2d> Split (IEnumerable<double> param)
        {
            List<double> p = new List<double> (param);
            p.Sort ();

            List<Poly2d> res = new List<Poly2d> ();
            Poly2d rp = new Poly2d ();
            double acc = 0.0, acc_old;
            double length = Length;
            int ip = 0;
            int edges = EdgeCount;

            List<double> lp = new List<double> ();
            for (int i = 0; i < edges; i++) {
                Arc2d l = Arc (i);
                l.Tag = Points[i].Tag;
                acc_old = acc;
                acc += l.Length;

                if (ip < p.Count && p[ip] * length <= acc) {
                    lp.Clear ();
                    while (ip < p.Count && p[ip] * length <= acc) {
                        double d = (acc - acc_old);
                        double lpp;
                        // A zero-length edge would divide by zero, so its local fraction is taken
                        // as 0.
                        if (d < 1.0e-20) lpp = 0.0;
                        else lpp = (p[ip] * length - acc_old) / d;
                        lp.Add (lpp);
                        ip++;
                    }
                    List<Arc2d> c = l.Split (lp);
                    int k = c.Count;

                    for (int j = 0; j < c.Count; ++j) {
                        rp.Add (c[j]);
                        if (j != k - 1) {
                            if (rp.NodeCount >= 2)
                                res.Add (rp);
                            rp = new Poly2d ();
                        }
                    }
                } else {
                    if (l.Start.SquaredDistance (l.End) >= Calc.Epsilon * Calc.Epsilon)
                        rp.Add (l);
                }
            }
            if (rp.NodeCount >= 2)
                res.Add (rp);

            // On a closed outline the start is not a real cut, so the last piece is joined to the
            // first. The last piece's final node, which lies on the first piece's start, is
            // dropped, the first piece's nodes are appended, and the joined piece replaces the
            // first.
            if (Closed && res.Count >= 2) {
                Poly2d last = res[res.Count - 1];
                Poly2d first = res[0];
                if (last.NodeCount > 0)
                    last.Pop ();
                last.Points.AddRange (first.Points);
                res[0] = last;
                res.RemoveAt (res.Count - 1);
            }


            return res;
        }

        public List<Poly2d> Split (params double[] param)
        {
            return Split (new List<double> (param));
        }


        public List<Poly2d> Split (IEnumerable<Point2d> points)
        {
            List<double> pl = FindSplitParams (points);
            return Split (pl);
        }

        List<double> FindSplitParams (IEnumerable<Point2d> points)
        {
            return FindSplitParams2 (points);
        }

        /// <summary>
        /// Turns points on the outline into length fractions. A KD-tree of the points is queried
        /// with each edge's extents grown by Calc.Epsilon, and a point within Calc.Epsilon of the
        /// edge gives acc + arc.Param * that edge's share of the length. With edge shares 0.75 and
        /// 0.25, a point halfway along the second edge gives 0.75 + 0.5 * 0.25 = 0.875. found stops
        /// a point on two edges, such as a shared node, from giving two fractions; the earlier edge
        /// wins.
        /// </summary>
        List<double> FindSplitParams2 (IEnumerable<Point2d> points)
        {
            double totalLength = Length;

            KDTree2d<Point2d> pt = ComputeKDTree (points);


            List<double> ret = new List<double> ();
            Set<Point2d> found = new Set<Point2d> ();
            double acc = 0.0;

            foreach (Arc2d arc in this) {
                Extents2d ext = arc.Extents;
                ext.Offset (Calc.Epsilon);
                List<Point2d> done = pt.GetRange (ext);
                double offsrc = arc.Length / totalLength;
                foreach (Point2d p in done) {
                    if (arc.Distance (p) <= Calc.Epsilon) {
                        if (!found.Contains (p)) {
                            double l = acc + arc.Param (p) * offsrc;
                            ret.Add (l);
                            found.Add (p);
                        }
                    }
                }
                acc += offsrc;
            }

            return ret;
        }

        KDTree2d<Point2d> ComputeKDTree (IEnumerable<Point2d> points)
        {
            KDTree2d<Point2d> ret = new KDTree2d<Point2d> ();
            foreach (Point2d p in points)
                ret.Insert (p);
            return ret;
        }

        public List<Poly2d> Split (params Point2d[] points)
        {
            return Split (new List<Point2d> (points));
        }

        /// <summary>
        /// res1 and res2 are the first two pieces of a one-point split, or null when that piece
        /// does not exist.
        /// </summary>
        public int Split (double param, out Poly2d res1, out Poly2d res2)
        {
            List<double> pms = new List<double> ();
            pms.Add (param);
            List<Poly2d> ret = Split (pms);
            if (ret.Count >= 1)
                res1 = ret[0];
            else
                res1 = null;
            if (ret.Count >= 2)
                res2 = ret[1];
            else
                res2 = null;
            return Math.Max (2, ret.Count);
        }

        /// <summary>
        /// Makes sure a node exists at length fraction pos and returns its index. pos is wrapped
        /// into 0..1, and a position matching an edge end within Calc.Equals returns that existing
        /// node. Otherwise the edge is split: node i takes the first part's bulge, and a new node
        /// with the second part's start and bulge is inserted at i + 1. A single edge (0,0) to
        /// (10,0) at pos 0.3 gives p = 1 - 7/10 = 0.3 and a new node (3,0) at index 1. Returns -1
        /// when no edge is found or the split does not give two parts.
        /// </summary>
        public int InsertNode (double pos)
        {
            while (pos < 0.0) pos++;
            while (pos > 1.0) pos--;

            double acc = 0.0;
            double dist = Length * pos;

            int ec = EdgeCount;
            for (int i = 0; i < ec; i++) {
                Arc2d arc = Arc (i);
                double l = arc.Length;
                if (acc + l < dist)
                    acc += l;
                else {
                    // OK, our arc must be broken in two...
                    if (Calc.Equals (acc, dist))
                        return i; // Was an old node
                    if (Calc.Equals (acc + l, dist))
                        return i + 1; // Was an old node
                    double p = (acc + l) - dist;
                    p = 1.0 - p / l;
                    List<Arc2d> parts = arc.Split (p);
                    if (parts.Count != 2)
                        return -1; // Some error occured, should not happen
                    Points[i].Bulge = parts[0].Bulge;
                    Points.Insert (i + 1, new PolyPoint2d (parts[1].Start.X, parts[1].Start.Y, parts[1].Bulge));

                    return i + 1;
                }
            }

            return -1;
        }

        /// <summary>
        /// Offsets each edge with Offset2 and joins neighbours. Ends within 0.0001 are snapped, and
        /// a single crossing cuts both arcs there. Otherwise a round arc centred on the unoffset
        /// vertex bridges the gap, turning CCW for positive dist, and a bridge sweeping more than
        /// 1.5 pi is replaced by its complement. A closed outline joins its last offset edge to the
        /// first one already in res. A tiny dist or no edges gives a copy.
        /// </summary>
        public Poly2d OffsetRound (double dist)
        {
            if (Math.Abs (dist) < Calc.Epsilon || EdgeCount <= 0)
                return new Poly2d (this);

            Poly2d res = new Poly2d ();
            int i = 0;

            Arc2d a1 = Arc (i++).Offset2 (dist);
            bool was_closed = false;
            while (!was_closed) {
                // These are placeholders; every branch that continues replaces them before use.
                Arc2d a2 = new Arc2d ();
                Arc2d a1_2nd = new Arc2d ();

                // Aquire second arc
                if (i < EdgeCount) {
                    a2 = Arc (i++);
                } else if (Closed) {
                    a1_2nd = res.Arc (0);
                    a2 = Arc (0);
                    was_closed = true;
                } else {
                    res.Add (a1);
                    break;
                }

                if (!was_closed)
                    a1_2nd = a2.Offset2 (dist);

                if (a1.End.Distance (a1_2nd.Start) <= 0.0001) {
                    // Closeenough
                    a1.End = new Point2d (a1_2nd.Start);
                    res.Add (a1);
                } else {
                    // pts here is the local list of crossings, which hides the field; res.pts
                    // below is the result's node list.
                    List<Point2d> pts = Intersect2d.ArcArc (a1, a1_2nd);
                    if (pts.Count == 1) {
                        a1.End = new Point2d (pts[0]);
                        a1_2nd.Start = new Point2d (pts[0]);
                        // On the closing join the first node of res moves to the crossing, so the
                        // outline starts where the last edge now ends.
                        if (was_closed && closed)
                            res.pts[0] = new PolyPoint2d (a1_2nd.Start.x, a1_2nd.Start.y, a1_2nd.Bulge);
                        res.Add (a1);
                    } else {
                        Arc2d ea2 = Arc2d.CreateCSE (a2.Start, a1.End, a1_2nd.Start, dist > 0.0 ? Direction.CCW : Direction.CW);
                        if (ea2.SweepAngle > Calc.Pi * 1.5)
                            ea2 = ea2.Complement ();
                        res.Add (a1);
                        res.Add (ea2);
                    }
                }
                a1 = a1_2nd;
                if (was_closed) {
                    res.Closed = true;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Clips the outline to the box, treating it as a closed polygon of straight edges. The box
        /// sides are applied one at a time, and the result of each side feeds the next. An empty
        /// poly or no overlap yields false and null, and an outline inside the box yields a full
        /// copy. Nodes are added through Add(Point2d), so bulges become 0 and the result is always
        /// closed.
        /// </summary>
        public bool Clip (Extents2d clipbox, out Poly2d res)
        {
            if (NodeCount <= 0) {
                res = null;
                return false;
            }

            Extents2d ext = Extents;
            if (!clipbox.Overlaps (ext)) {
                res = null;
                return false;
            }
            if (clipbox.Contains (ext)) {
                res = new Poly2d (this);
                return true;
            }

            double left = clipbox.Left;
            double right = clipbox.Right;
            double top = clipbox.Top;
            double bottom = clipbox.Bottom;
            Poly2d op = this;
            res = new Poly2d ();

            // Clip left
            Point2d last = op.Last;
            // The previous node starts as the last node, so the first step checks the closing edge
            // from the last node to the first.
            for (int i = 0; i < op.NodeCount; ++i) {
                // Each node is compared with the previous one. Crossing the boundary adds a node
                // on the boundary line at the crossing, and a node on the kept side is then added.
                // Nodes exactly on the left or bottom line count as outside, and nodes on the
                // right or top line as inside.
                bool to_act = last.x <= left;
                Point2d x = op[i];
                if ((x.x > left && to_act) ||                   // Last to the left and x to the right
                    (x.x <= left && !to_act))                   // Last to the right and x to the left
                    res.Add (left, Calc.GetY (last, x, left), 0.0);
                if (x.x > left) res.Add (x);
                last = x;
            }

            // Clip right
            op = res;
            res = new Poly2d ();
            // A side that removes every node ends the clip with false, and res then holds an empty
            // poly rather than null.
            if (op.NodeCount <= 0)
                return false;
            last = op.Last;
            for (int i = 0; i < op.NodeCount; ++i) {
                bool to_act = last.x > right;
                Point2d x = op[i];
                if ((x.x <= right && to_act) ||                 // Last to the right and x to the left
                    (x.x > right && !to_act))                   // Last to the left and x to the right
                    res.Add (right, Calc.GetY (last, x, right), 0.0);
                if (x.x <= right) res.Add (x);
                last = x;
            }

            // Clip bottom
            op = res;
            res = new Poly2d ();
            if (op.NodeCount <= 0)
                return false;
            last = op.Last;
            for (int i = 0; i < op.NodeCount; ++i) {
                bool to_act = last.y <= bottom;
                Point2d x = op[i];
                if ((x.y > bottom && to_act) ||                 // Last to bottom and x to top
                    (x.y <= bottom && !to_act))                 // Last to top and x to bottom
                    res.Add (Calc.GetX (last, x, bottom), bottom, 0.0);
                if (x.y > bottom) res.Add (x);
                last = x;
            }

            // Clip top
            op = res;
            res = new Poly2d ();
            if (op.NodeCount <= 0)
                return false;
            last = op.Last;
            for (int i = 0; i < op.NodeCount; ++i) {
                bool to_act = last.y > top;
                Point2d x = op[i];
                if ((x.y <= top && to_act) ||                   // Last to top and x to bottom
                    (x.y > top && !to_act))                     // Last to bottom and x to top
                    res.Add (Calc.GetX (last, x, top), top, 0.0);
                if (x.y <= top) res.Add (x);
                last = x;
            }

            if (res.NodeCount <= 0)
                return false;
            res.Closed = true;
            return true;
        }

        /// <summary>
        /// Simplify's per-node record. n and sn link it into the ordered node list and the
        /// error-sorted skip list, so removing the smallest entry can find its neighbours.
        /// CompareTo orders by error, ascending.
        /// </summary>
        class NodeData : IComparable
        {
            public LinkListNode<NodeData> n;
            public SkipListNode<NodeData> sn;
            public double error;
            public Point2d pt;

            public NodeData (Point2d pt)
            {
                this.pt = pt;
                error = 0.0;
            }

            public int CompareTo (object obj)
            {
                return error.CompareTo (((NodeData)obj).error);
            }
        }

        /// <summary>
        /// Callback for Trim's second sweep. Probe points carry ids 0 and up and band edges carry
        /// -1. For each mixed pair the smallest distance from the probe to any band edge seen is
        /// kept in distances[probe id], and nothing is added to the result list.
        /// </summary>
        sealed class PointDistances
        {
            public double[] distances;

            public PlaneSweepResult Callback (IExtents2d e1, IExtents2d e2, int ida, int idb, ref List<PlaneSweepIntersection> dummy)
            {
                if ((ida >= 0 && idb >= 0) || (ida < 0 && idb < 0))
                    return PlaneSweepResult.NoIntersectionsFound;

                Point2d pt = ida >= 0 ? e1 as Point2d : e2 as Point2d;
                Arc2d arc = ida < 0 ? e1 as Arc2d : e2 as Arc2d;
                int idx = Math.Max (ida, idb);
                double d = arc.Distance (pt);
                if (d < distances[idx])
                    distances[idx] = d;
                return PlaneSweepResult.NoIntersectionsFound;
            }
        }

        /// <summary>
        /// Reduces a closed outline to at most maxedges nodes, never fewer than 3. It repeatedly
        /// removes the node with the smallest signed error and recomputes the errors of its two
        /// neighbours. The node list wraps at both ends, and the result is closed with straight
        /// edges because nodes are added as plain points.
        /// </summary>
        public Poly2d Simplify (int maxedges)
        {
            if (maxedges < 3)
                maxedges = 3;

            // When stopped, this will hold an approximation
            LinkList<NodeData> a = new LinkList<NodeData> ();

            // This will be used to sort the errors
            SkipList<NodeData> b = new SkipList<NodeData> ();

            LinkListNode<NodeData> an;
            SkipListNode<NodeData> bn;

            int k;
            for (k = 0; k < NodeCount; k++) {
                NodeData nd = new NodeData (pts[k]);
                LinkListNode<NodeData> np = a.AddLast (nd);
                nd.n = np;
            }

            an = a.First;
            while (an != null) {
                // Compute error for all nodes
                SimplifyError (a, an);
                an = an.Next;
            }

            an = a.First;
            while (an != null) {
                bn = b.Add (an.Data);
                an.Data.sn = bn;
                an = an.Next;
            }

            // For a closed outline nodes and edges count the same, so the loop stops when maxedges
            // nodes remain.
            while (b.Count > maxedges) {
                // Remove the node with the smallest error
                bn = b.First;
                an = bn.Data.n;

                LinkListNode<NodeData> pre = an.Prev;
                LinkListNode<NodeData> post = an.Next;
                if (pre == null) pre = a.Last;
                if (post == null) post = a.First;

                a.Erase (an);
                b.Erase (bn);

                // Update all affected points
                SimplifyError (a, post);
                SimplifyError (a, pre);

                // The neighbours' keys changed, so they are erased and added again to restore the
                // skip list order.
                b.Erase (post.Data.sn);
                b.Erase (pre.Data.sn);
                bn = b.Add (post.Data);
                post.Data.sn = bn;
                bn = b.Add (pre.Data);
                pre.Data.sn = bn;
            }

            // Make polygon...
            Poly2d ret = new Poly2d ();
            foreach (object o in a) {
                NodeData nd = (NodeData)o;
                ret.Add (nd.pt);
            }
            ret.Closed = true;
            return ret;
        }

        /// <summary>
        /// The error of n is the distance from its point to the infinite line through its
        /// neighbours, negated when the point lies to the left. Because the sign counts, left-lying
        /// nodes sort first and are removed before any right-lying node.
        /// </summary>
        void SimplifyError (LinkList<NodeData> nodes, LinkListNode<NodeData> n)
        {
            LinkListNode<NodeData> pre = n.Prev;
            LinkListNode<NodeData> post = n.Next;

            if (pre == null) pre = nodes.Last;
            if (post == null) post = nodes.First;

            Line2d test = new Line2d (pre.Data.pt, post.Data.pt);
            n.Data.error = test.DistanceInfinite (n.Data.pt);
            if (test.Side (n.Data.pt) == Side.Left)
                n.Data.error = -n.Data.error;
        }

        /// <summary>
        /// Both GetEnumerator forms return a new PolyArc2dEnumerator for this poly.
        /// </summary>
        public IEnumerator<Arc2d> GetEnumerator ()
        {
            return new PolyArc2dEnumerator (this);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
        {
            return new PolyArc2dEnumerator (this);
        }

        /// <summary>
        /// Closes the outline when End lies within Calc.Epsilon of Start, dropping that end node
        /// first so no zero-length closing edge remains.
        /// </summary>
        public void TryClose ()
        {
            if (Closed)
                return;
            if (Start.Distance (End) < Calc.Epsilon) {
                Pop ();
                Closed = true;
            }
        }

        /// <summary>
        /// Closes when End is within tol of Start and drops the duplicate end node.
        /// </summary>
        public void TryClose (double tol)
        {
            // An open outline with one node is left as it is. With 2 nodes at (0,0) and (0,0.001)
            // and tol 0.01, the second node is popped and the poly is closed.
            if (Closed || NodeCount < 2)
                return;
            if (Start.Distance (End) < tol) {
                Pop ();
                Closed = true;
            }
        }

        /// <summary>
        /// Appends another outline. With join set, the gap between End and the start of poly is
        /// closed by moving End onto that start, so the two nodes merge; otherwise as Add(poly).
        /// </summary>
        public void Add (Poly2d poly, bool join)
        {
            // After End is moved onto poly's start, Add(poly) finds the two within tolerance and
            // merges them, so poly's start bulge and tag replace End's.
            if (join && NodeCount > 0 && poly.NodeCount > 0) {
                End.x = poly.Start.x;
                End.y = poly.Start.y;
            }
            Add (poly);
        }

        /// <summary>
        /// The same outline with every arc split at its top and bottom points, so that each
        /// edge is monotone in y. Edges shorter than 1e-6 are dropped.
        /// </summary>
        public Poly2d MakeYMonotone ()
        {
            Poly2d ret = new Poly2d ();
            foreach (Arc2d arc in this) {
                if (arc.Length < 1e-6)
                    continue;
                foreach (Arc2d a in SweepArea2d.MakeYMonotone (arc))
                    ret.Add (a);
            }
            // Add(Arc2d) adds the end of the last piece as a node, which on a closed outline lies
            // on the first node, so it is popped before Closed is set.
            if (Closed && ret.NodeCount > 1) {
                ret.Pop ();
                ret.Closed = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns the point halfway along the total length, not a node or the extents centre.
        /// </summary>
        public Point2d Midpoint ()
        {
            return Eval (0.5);
        }

        /// <summary>
        /// Compares the turn at node pos with angle. d1 points back along the edge arriving at pos
        /// and d2 along the edge leaving it. For a straight continuation they differ by pi, so the
        /// CCW difference is measured against angle + pi. Arc(pos - 1) wraps through the indexer,
        /// so pos 0 uses the edge from the last stored node.
        /// </summary>
        public bool IsCorner (int pos, double angle)
        {
            Arc2d before = Arc (pos - 1);
            Arc2d after = Arc (pos);
            double d1 = before.EndTangent + Calc.Pi;
            double d2 = after.StartTangent;
            return Calc.AngularDifferance (d1, d2, Direction.CCW) > angle + Calc.Pi;
        }

        /// <summary>
        /// Compares the area with that of a circle of equal perimeter. A square of side 1 has
        /// length 4, r = 2/pi (about 0.637) and circle area 4/pi (about 1.273), a deviation of
        /// 0.273. amount 0.7 allows 0.3 and returns a circle of radius 0.637 at the extents centre,
        /// while amount 0.9 allows 0.1 and returns false with c null.
        /// </summary>
        public bool IsCircular (out Circle2d c, double amount)
        {
            c = null;
            double l = Length;
            double r = l / (2.0 * Calc.Pi);
            if (Math.Abs(1.0 - Calc.Pi*r*r / Area) > (1.0 - amount))
                return false;

            c = new Circle2d (Extents.Center, r);
            return true;
        }

        public bool IsCircular (double amount)
        {
            Circle2d c;
            return IsCircular (out c, amount);
        }
        #endregion

    }
}
