using System;
using System.Collections.Generic;
using System.Drawing;
using DALVEREX;



namespace DALVEREX.Telnora {
    /// <summary>
    ///  An object used to calculate the boundary around a point inside a drawing.
    ///  First, all arcs are added to the BPoly2d object to define the boundaries of the drawings.  Then
    ///  all islands (or internal boundaries that create holes in the drawing) are added.  Then call Compute
    ///  with the point where to created the boundary, a progress mechanism if any, and whether to create
    ///  a boundary for islands.
    /// </summary>
    public class BoundaryPoly2d {
        private const double OCCTOL = 1e-6;
        public DrawArcDelegate DrawArc = null;          // debugging

        // Boundary definition
        private List<Arc2d> arcs = new List<Arc2d>();   // Boundaries
        // This is a grid across the boundary box.  This way, we can find boundaries close to our point at 
        // hand easily.  We don't have to run through all the boundary arcs to find those that could be
        // near the ray we launch to find the boundary around the point.
        private static int gs = 100;                    // Grid size
        // Do I have to keep this object around between calls to Compute?
        private LinkList<BPArc>[,] grid = new LinkList<BPArc>[gs, gs];
        private Extents2d box = new Extents2d();
        // Object to keep track of where we are (in the grid) when progressing from the goint around the boundary

        internal class BPPos {
            public int x = 0;
            public int y = 0;
            public int dir = 0;
            public int arc = 0;
            public BPPos(int x, int y, int dir, int arc) {
                this.x = x;
                this.y = y;
                this.dir = dir;
                this.arc = arc;
            }
        }

        // Helper objects while calculating boundaries
        internal class BPArc : IComparable {
            public Extents2d box = null;
            public int pos = -1;
            public List<LinkListNode<BoundaryPoly2d.BPArc>> nodes = new List<LinkListNode<BoundaryPoly2d.BPArc>>();
            public List<int> xnodes = new List<int>();
            public List<int> ynodes = new List<int>();
            public BPArc(Arc2d a, int _pos) {
                box = a.Extents;
                box.Offset(OCCTOL * 10);
                pos = _pos;
            }
            public int CompareTo(object obj) {
                int p = (obj as BoundaryPoly2d.BPArc).pos;
                return pos.CompareTo(p);
            }
        }
        internal class BPInts : IComparable {
            public BPArc arc = null;
            public Point2d pnt = null;
            public double par = 0;
            public BPInts(BPArc a, Point2d pt, double _par) {
                arc = a;
                pnt = pt;
                par = _par;
            }
            public int CompareTo(object obj) {
                double p = (obj as BoundaryPoly2d.BPInts).par;
                return par.CompareTo(p);
            }
        }

        // Called between each pass when calculating
        public delegate bool BPolyProgressDelegate(int cnt);

        /// <summary>
        /// Add a region of boundaries to our boundary calcualtions.
        /// Call this from a drawing option when adding all the boundaries to the drawing.
        /// The first boundary added should probably be the all encompassing boundary and
        /// then all islands should follow.
        /// </summary>
        public void Add(Region2d r) {
            for (int i = 0; i < r.Count; i++)
                Add(r[i]);
        }
        /// <summary>
        /// Add a polygonal boundary to our boundary calculations
        /// </summary>
        public void Add(Poly2d pl) {
            for (int i = 0; i < pl.EdgeCount; i++)
                arcs.Add(pl.Arc(i));
        }
        /// <summary>
        /// Add an arc to our boundary calculations
        /// </summary>
        public void Add(Arc2d a) {
            arcs.Add(new Arc2d(a));
        }
        /// <summary>
        /// Add a line to our boundary calculations
        /// </summary>
        public void Add(Line2d l) {
            arcs.Add(new Arc2d(l.Start.X, l.Start.Y, l.End.X, l.End.Y, 0));
        }

        // Add an arc object to our grid.
        private void AddToGrid(BPArc a) {
            // Grid column of a box edge is its offset from the overall box, scaled so the box
            // width spans gs cells. With box.Left 0, width 50 and gs 100, an edge at x 12.3 lands
            // in column floor(24.6) = 24. No clamping is done here, so the arc box must lie inside
            // the overall box.
            int x1 = (int)Math.Floor((a.box.Left - box.Left) / box.Width * gs);
            int x2 = (int)Math.Floor((a.box.Right - box.Left) / box.Width * gs);
            int y1 = (int)Math.Floor((a.box.Bottom - box.Bottom) / box.Height * gs);
            int y2 = (int)Math.Floor((a.box.Top - box.Bottom) / box.Height * gs);
            for (int x = x1; x <= x2; x++)
                for (int y = y1; y <= y2; y++) {
                    // Each cell node is remembered together with its x and y so RemoveFromGrid can
                    // unlink the arc from every cell it was put in.
                    LinkListNode<BPArc> n = grid[x, y].AddLast(a);
                    a.nodes.Add(n);
                    a.xnodes.Add(x);
                    a.ynodes.Add(y);
                }
        }
        private void RemoveFromGrid(BPArc a) {
            // The reasons so many arcs could be in our results list is
            // because we add start and end points of our arcs.
            // This in turn means more than on linked list object is used
            // to locate the arc in the grid.
            for (int i = 0; i < a.nodes.Count; i++)
                grid[a.xnodes[i], a.ynodes[i]].Erase(a.nodes[i]);
            // Clearing the lists makes a second RemoveFromGrid on the same arc do nothing.
            a.xnodes.Clear();
            a.ynodes.Clear();
            a.nodes.Clear();
        }

        private List<BPInts> FindIntersections(Arc2d ray, Extents2d box, List<BPArc> res) {
            List<DALVEREX.Telnora.BoundaryPoly2d.BPInts> ints = new List<BPInts>();
            if (res.Count <= 0)
                return ints;

            Point2d ip1;
            Point2d ip2;
            int cnt;

            foreach (BoundaryPoly2d.BPArc f in res) {
                if (!f.box.Overlaps(box)) continue;
                // A ray that ends exactly at an arc's end point while starting on that arc is
                // recorded at parameter 1, and the general intersection test is skipped for it.
                if (ray.End.Equals(arcs[f.pos].End, OCCTOL) && arcs[f.pos].Distance(ray.Start) <= OCCTOL) {
                    // special case in case ray end point is on the arc end
                    ints.Add(new BPInts(f, ray.End, 1));
                    continue;

                }
                // ip2 is only valid if overlapping arcs (circles)
                cnt = Intersect2d.ArcArc(ray, arcs[f.pos], out ip1, out ip2);
                // remove duplicates, and do not duplicat the starting part of the ray -
                // we are heading elsewhere.
                if (cnt > 0)
                    if (ip1.SquaredDistance(ray.Start) > 1e-12 &&
                        ip1.SquaredDistance(ray.End) > 1e-12)
                        ints.Add(new BPInts(f, ip1, ray.Param(ip1)));
                // The second intersection point is only read when the intersection returns two
                // results.
                if (cnt > 1)
                    if (ip2.SquaredDistance(ray.Start) > 1e-12 &&
                            ip2.SquaredDistance(ray.End) > 1e-12)
                        ints.Add(new BPInts(f, ip2, ray.Param(ip2)));
                // An arc passing through the ray end is always recorded at parameter 1, so a ray
                // that stops on a boundary still yields a hit there.
                if (arcs[f.pos].Distance(ray.End) <= OCCTOL) {
                    ints.Add(new BPInts(f, ray.End, 1));
                }
                else if (arcs[f.pos].Distance(ray.Start) > OCCTOL) {
                    // Arc end points lying on the ray are added as hits, unless the arc touches
                    // the ray start, which is where the walk is coming from.
                    if (ray.Distance(arcs[f.pos].Start) <= OCCTOL)
                        ints.Add(new BPInts(f, arcs[f.pos].Start, ray.Param(arcs[f.pos].Start)));
                    else if (ray.Distance(arcs[f.pos].End) <= OCCTOL)
                        ints.Add(new BPInts(f, arcs[f.pos].End, ray.Param(arcs[f.pos].End)));
                }
            }
            // Sorted by ray parameter, so the first entry is the hit nearest the ray start.
            ints.Sort();
            return ints;
        }

        private List<BPArc> CollectArcs(Extents2d bb, BPArc cur) {
            List<BPArc> ret = new List<BPArc>();
            int x1 = (int)Math.Floor((bb.Left - box.Left) / box.Width * gs);
            int x2 = (int)Math.Floor((bb.Right - box.Left) / box.Width * gs);
            int y1 = (int)Math.Floor((bb.Bottom - box.Bottom) / box.Height * gs);
            int y2 = (int)Math.Floor((bb.Top - box.Bottom) / box.Height * gs);
            // Unlike AddToGrid, the query box is clamped into the grid, because a ray or search
            // box may reach past the overall box.
            if (x1 < 0) x1 = 0; else if (x1 >= gs) x1 = gs - 1;
            if (x2 < 0) x2 = 0; else if (x2 >= gs) x2 = gs - 1;
            if (y1 < 0) y1 = 0; else if (y1 >= gs) y1 = gs - 1;
            if (y2 < 0) y2 = 0; else if (y2 >= gs) y2 = gs - 1;

            for (int x = x1; x <= x2; x++)
                for (int y = y1; y <= y2; y++)
                    foreach (object o in grid[x, y]) {
                        BPArc f = (BPArc)o;
                        // The current arc is left out so the walk does not find itself again.
                        if (cur == null || f.pos != cur.pos)
                            ret.Add(f);
                    }

            // An arc spanning several cells shows up once per cell. Sorting by pos puts the copies
            // next to each other so the loop below keeps only one of each.
            ret.Sort();
            List<BPArc> ret2 = new List<BPArc>();
            int prev = -1;
            foreach (BPArc f in ret) {
                if (f.pos == prev) {
                    continue;
                }
                ret2.Add(f);
                prev = f.pos;
            }

            return ret2;
        }

        // Given an arc which ends at the intersection point, select
        // next candidate as leftmost or rightmost piece.
        private Arc2d SelectNextEdge(Arc2d a1, List<Arc2d> candidates) {
            // The reversed end tangent points back along the arrival edge. Each candidate is
            // measured clockwise from it, and the smallest difference wins.
            double dir = a1.EndTangent + Math.PI;
            int best = -1;	// Work on angular difference to 'left' of up
            double ang = -1.0;
            Arc2d ret = new Arc2d(candidates[0]);
            // for each candidate chose the segment which has the largest difference from dir
            for (int i = 0; i < candidates.Count; i++) {
                Arc2d cnd = new Arc2d(candidates[i]);
                if (cnd.End.SquaredDistance(a1.End) < cnd.Start.SquaredDistance(a1.End))
                    cnd.Reverse();
                // Each candidate is turned so it starts at the junction, making its start tangent
                // the outgoing direction.
                cnd.SetStart(a1.End);
                double crot = cnd.StartTangent;
                double diff = Calc.AngularDifferance(dir, crot, Direction.CW);
                // Which arc (if any...) do we go to when outselves have 0 bulge?
                if (Calc.Equals(diff, Math.PI * 2.0)) diff = 0;
                if (Calc.Equals(diff, 0)) diff = 0;
                // A zero difference means the candidate runs back over the arrival edge.
                // Candidates that would retrace it are pushed to a full turn so they are picked
                // last.
                if (diff == 0) {
                    Arc2d an = new Arc2d(a1);
                    an.Reverse();
                    // The two arcs will overlap.
                    if (cnd.Direction == an.Direction) {
                        // If the start tangents are the same, and the arcs are tangent at the point
                        // then they have to be the same arc (or close enough - why is this necessary?)
                        // Arcs tangents are opposite - and
                        // this arc has greater radius- so we have to travel along the tangent
                        // to get to this arc.
                        if (!cnd.Linear && Math.Abs(cnd.Radius - an.Radius) <= OCCTOL)
                            diff = Math.PI * 2;
                        else if (cnd.Linear)
                            diff = Math.PI * 2;
                        else if (cnd.Bulge < 0 && cnd.Radius > an.Radius)
                            diff = Math.PI * 2;
                        else if (cnd.Bulge > 0 && cnd.Radius < an.Radius)
                            diff = Math.PI * 2;
                    }
                    else {  // Start tangents (at the point of intersection) are opposite.
                        if (an.Linear && cnd.Direction == Direction.CCW)
                            diff = Math.PI * 2;
                        else if (an.Direction == Direction.CW)
                            diff = Math.PI * 2;
                    }
                }

                bool nxt = false;	// Set to true if we found the superior piece
                // angular difference is zero, this either means zero length
                // or arcs that have not be joined by intersections algorithm
                if (Calc.Equals(diff, ang)) {
                    if (cnd.Direction == ret.Direction) {
                        // The start tangents are the same
                        if (cnd.Bulge == 0 && cnd.Length > ret.Length) nxt = true;	// The new curve is a line, and the current best curve is not a line
                        else if (cnd.Bulge < 0 && cnd.Radius > ret.Radius) nxt = true; // Then the current best has a larger radius and is consequently closer to our path
                        else if (cnd.Bulge > 0 && cnd.Radius < ret.Radius) nxt = true; // we only need to consider one tangent (start tangents are the same)
                    }
                    else {
                        double d1 = cnd.Start.Angle(cnd.End);
                        double a1d1 = Calc.AngularDifferance(dir, d1, Direction.CW);
                        double d2 = ret.Start.Angle(ret.End);
                        double a1d2 = Calc.AngularDifferance(dir, d2, Direction.CW);
                        if (a1d1 < a1d2) nxt = true;
                    }
                }
                else if (best < 0 || diff < ang)
                    nxt = true;

                if (nxt) {
                    ang = diff;
                    best = i;
                    ret = cnd;
                }
            }
            return ret;
        }

        /// <summary>
        /// Calculates a region having the boundaries added previously.  If "findislands" is false, simply
        /// return one polygon containing "pos"
        /// </summary>
        /// <param name="pos">We are looking for a polygon containing "pos"</param>
        /// <param name="progress">A delegate being called after each algorithm pass while algorithm is progressing - if null, iteration is not possible</param>
        /// <param name="findislands">If false, we will return a region with only one polygon containing "pos"</param>
        /// <returns>Region containing perimeter at "pos"/boundaries encompassing "pos" and possibly each encompass at least one island inside</returns>
        public Region2d Compute(Point2d pos, BPolyProgressDelegate progress, bool findislands) {
            // The grid is rebuilt on every call, so any cell lists from an earlier Compute are
            // dropped.
            box = new Extents2d();
            int baseCount = arcs.Count;
            try {
            int x, y;
            // Fill it up.  We got to save this allocation and it might be re-executed from scratch
            // pointlessly.  Perhaps save it in an archive for later...?
            for (x = 0; x < gs; x++) {
                for (y = 0; y < gs; y++)
                    grid[x, y] = new LinkList<BPArc>();
            }

            // Calculate bounding box of all arcs added so far.
            int cnt = 0;
            Extents2d db;
            for (; cnt < arcs.Count; cnt++) {
                db = arcs[cnt].Extents;
                db.Offset(OCCTOL * 10);
                // box is reset at the start of each call and grows to cover every arc.
                box.Append(db);
            }
            // Padding keeps arcs that sit on the outer edge from flooring to index gs in
            // AddToGrid.
            box.Offset(OCCTOL * 10);

            List<BoundaryPoly2d.BPArc> ign = new List<BPArc>();

            // Collapse chained arcs - add their bulge and start/end points.  This helps prevent nasty infinite loops
            //  by having tiny arcs in our boundaries.  Since it loops over all the lines, make this separate loop 
            //  to potentially save a bit on speed.
            cnt = 0;
            for (; cnt < arcs.Count; cnt++) {
                // Only arcs longer than 1e-9 go into the grid. Shorter ones stay in arcs but are
                // never hit by a ray.
                if (arcs[cnt].Length > 1e-9) {			// Arcs of less than a nanometer... Must get rid of them - they precision problems as polygons are built and split.
                    BPArc a = new BPArc(arcs[cnt], cnt);
                    ign.Add(a);
                    AddToGrid(a);
                }
            }

            cnt = 0;
            Arc2d ar, l1, l2;
            double r1;
            List<BPArc> res;
            BPArc b, n;
            double len;
            for (; cnt < ign.Count; cnt++) {
                // Find neighbours
                b = ign[cnt];
                ar = new Arc2d(arcs[b.pos]);
                r1 = arcs[b.pos].Length;
                res = CollectArcs(b.box, b);
                foreach (BoundaryPoly2d.BPArc bp in res) {
                    n = bp;

                    len = arcs[n.pos].Length;
                    // Pairs in which both arcs are longer than OCCTOL are left alone. Only a tiny
                    // arc gets absorbed into a neighbour it shares an end point with.
                    if (r1 > OCCTOL && len > OCCTOL)
                        continue;

                    l1 = new Arc2d(arcs[n.pos]);
                    // ar starts as the longer arc and l1 as the shorter. The longer arc's end is
                    // then moved to the short arc's far end.
                    if (r1 < len) {
                        ar = new Arc2d(arcs[n.pos]);
                        l1 = new Arc2d(arcs[b.pos]);
                    }
                    if (ar.End.Equals(l1.Start, OCCTOL))
                        ar.SetEnd(l1.End);
                    else if (ar.End.Equals(l1.End, OCCTOL))
                        ar.SetEnd(l1.Start);
                    else if (ar.Start.Equals(l1.Start, OCCTOL))
                        ar.SetStart(l1.End);
                    else if (ar.Start.Equals(l1.End, OCCTOL))
                        ar.SetStart(l1.Start);
                    else
                        continue;
                    // arcs have been joined - insert new arc, remember to remove old arcs from grid 
                    // since they are no longer valid
                    RemoveFromGrid(b);
                    RemoveFromGrid(n);
                    // The merged arc is added at the end of ign, so this same loop visits it later
                    // and can merge it again.
                    arcs.Add(ar);
                    l1 = new Arc2d(arcs[arcs.Count - 1]);
                    BPArc a = new BPArc(l1, arcs.Count - 1);
                    ign.Add(a);
                    AddToGrid(a);
                    // b has left the grid, so its remaining neighbour list is no longer valid.
                    break;
                }
            }

            Region2d rgn = new Region2d();
            bool first = false;
            Arc2d dir = new Arc2d();

            while (true) {
                int poly_cnt = 0;
                List<BPArc> prect = new List<BPArc>();
                List<BPArc> pign = new List<BPArc>();
                Extents2d pdb;
                Point2d start;

                // Now it is time to do the search
                if (!first) {
                    // Search in closest X dir towards infinity, this is arbitrary really - everything should work
                    // from all positions
                    ar = new Arc2d(pos, new Point2d(box.Right, pos.Y), 0);
                    double dl = pos.x - box.Left;
                    double dr = box.Right - pos.x;
                    double db2 = pos.y - box.Bottom;
                    double dt2 = box.Top - pos.y;
                    // A pick point outside the padded box of all arcs gives an empty region.
                    if (dl < 0 || dr < 0 || db2 < 0 || dt2 < 0)
                        return new Region2d();
                    // The starting ray runs to the nearest side of the box, which keeps it short.
                    // It runs right unless another side is strictly closer.
                    if (dl < dr && dl < db2 && dl < dt2)
                        ar = new Arc2d(pos, new Point2d(box.Left, pos.Y), 0);
                    else if (db2 < dl && db2 < dr && db2 < dt2)
                        ar = new Arc2d(pos, new Point2d(pos.X, box.Bottom), 0);
                    else if (dt2 < dl && dt2 < dr && dt2 < db2)
                        ar = new Arc2d(pos, new Point2d(pos.X, box.Top), 0);

                    dir = new Arc2d(ar);
                    n = null;
                    start = null;
                }
                else {
                    n = null;
                    start = null;
                }

                while (true) {
                    if (progress != null)
                        if (!progress(poly_cnt++))	// returned a cancel, cancel now. false means cancel in this case
                            return rgn;
                    pdb = dir.Extents;
                    res = CollectArcs(pdb, n);
                    List<BPInts> pnts = FindIntersections(dir, dir.Extents, res);
                    // Now - all of the pieces overlapping point cc long our cone end at our target point.  Handle individually
                    // First -  simply run through the list and break on first large parameter
                    List<int> faf = new List<int>();
                    for (int i = 0; i < pnts.Count; i++) {
                        // All hits at the same point as the nearest one are gathered, since
                        // several arcs may meet there.
                        if (pnts[i].pnt.SquaredDistance(pnts[0].pnt) <= 1e-12)
                            faf.Add(i);
                    }
                    List<Arc2d> cands = new List<Arc2d>();
                    foreach (int ind in faf) {
                        int i = ind;
                        Arc2d a2 = new Arc2d(arcs[pnts[i].arc.pos]);
                        double p = a2.Param(pnts[i].pnt);
                        // Each arc hit is split at the hit point, and both pieces longer than
                        // OCCTOL become candidate exits. The arc is noted in pign so it can be
                        // removed after this pass.
                        a2.Split(p, out l1, out l2);
                        pign.Add(pnts[i].arc);
                        if (l1.Length > OCCTOL) {
                            cands.Add(l1);
                        }
                        if (l2.Length > OCCTOL) {
                            cands.Add(l2);
                        }
                    }
                    if (cands.Count <= 0) {
                        break;      // exit while
                    }
                    // Once the walk has started, the rest of the current edge past the hit is also
                    // a candidate, since it can carry on straight through the junction.
                    dir.Split(pnts[0].par, out l1, out l2);
                    if (start != null) {
                        if (l2.Length > OCCTOL) {
                            cands.Add(l2);
                        }
                        // Our arc may end before the intersection point - so fix it
                        l1.SetEnd(pnts[0].pnt);
                    }
                    // We go all the way around - do not add new piece
                    if (start != null && l1.Distance(start) <= OCCTOL && l1.Start.SquaredDistance(start) > 1e-12) {
                        l1.Split(l1.Param(start), out ar, out l2);
                        if (ar.Length > OCCTOL) {
                            arcs.Add(ar);
                            b = new BPArc(ar, arcs.Count - 1);
                            prect.Add(b);
                            // Add as normal edge - if it's too small, it loses its direction
                            break;      // exit while
                        }
                    }
                    if (start != null) {
                        // Add l1 to rle
                        arcs.Add(l1);
                        b = new BPArc(l1, arcs.Count - 1);
                        prect.Add(b);
                    }
                    // The very first ray is not kept as an edge. The walk begins at its first hit,
                    // and that point becomes start.
                    dir = SelectNextEdge(l1, cands);
                    arcs.Add(dir);
                    n = new BPArc(dir, arcs.Count - 1);
                    if (start == null)
                        start = dir.Start;
                }
                // Added test for prect.Count <= 0 to cover the case when we are at a dead end and we have to walk the
                // last piece of the boundary polygon - this can be the case when the boundary encompases islands and the island riches the boundary arc.

                if (prect.Count <= 0 && start == null) {
                    break;
                }
                Poly2d rp = new Poly2d();
                foreach (BPArc bp in prect) {
                    b = bp;
                    Arc2d ta = new Arc2d(arcs[b.pos]);
                    // Reversal shenanigans when arcs reach their end.
                    if (rp.EdgeCount > 0 && ta.End.Equals(rp.End, OCCTOL))
                        ta.Reverse();
                    rp.Add(ta);
                    // See if we added two aligned arcs - this also seems to be happening from time to time...?
                    if (rp.EdgeCount > 1) {
                        l1 = rp.Arc(rp.EdgeCount - 2);
                        l2 = rp.Arc(rp.EdgeCount - 1);
                        l1.Reverse();
                        // An edge followed by its exact reverse is a there-and-back spur, and both
                        // copies are dropped.
                        if (l1.Start.Equals(l2.Start, OCCTOL) && l1.End.Equals(l2.End, OCCTOL) && Math.Abs(l1.Bulge - l2.Bulge) <= OCCTOL) {
                            rp.Pop();
                            rp.Pop();
                        }
                    }
                }
                rp.Closed = true;
                double ta2 = rp.Area;
                foreach (BPArc bp in pign) {
                    b = bp;
                    RemoveFromGrid(b);
                }
                // A polygon with area below OCCTOL is cleared, so it is neither kept nor used for
                // containment.
                if (ta2 < OCCTOL) rp.Clear();
                pdb = rp.Extents;
                BPArc fb;
                List<BPArc> res2 = CollectArcs(box, null);
                // An outline containing pos is the outer boundary. Grid arcs outside it are
                // removed so the island search only sees arcs inside.
                if (rp.EdgeCount > 0 && rp.Contains(pos)) {
                    rgn.Add(rp);
                    foreach (BPArc bp in res2) {
                        fb = bp;
                        if (!pdb.Overlaps(fb.box) || !rp.Contains(arcs[fb.pos].MidPoint))
                            RemoveFromGrid(fb);
                    }
                    first = true;
                }
                else if (rp.EdgeCount > 0 && findislands) {
                    // Island outlines are forced clockwise, as holes, and the arcs they enclose
                    // are dropped so the same island is not traced twice.
                    rp.Direction = Direction.CW;
                    rgn.Add(rp);
                    List<BPArc> res3 = CollectArcs(pdb, null);
                    InsidePoly2d ipl = new InsidePoly2d();
                    for (cnt = 0; cnt < rp.EdgeCount; cnt++)
                        ipl.Add(rp.Arc(cnt));
                    ipl.Prepare();
                    foreach (BPArc bp in res3) {
                        fb = bp;
                        if (ipl.Inside(arcs[fb.pos].MidPoint)) {
                            RemoveFromGrid(fb);
                        }
                    }
                }
                // Here we either did not find the point main boudnary, or we
                // already have it. Time to consider islands
                if (first == true) {
                    if (!findislands)
                        break;
                    res2 = CollectArcs(box, null);
                    if (res2.Count <= 0)
                        break;
                    // So far only implemented for single islands - not sure how multiple islands
                    // work with what we have so far... :S
                    Extents2d db2 = new Extents2d();
                    foreach (BPArc bp in res2) {
                        fb = bp;
                        db2.Append(fb.box);
                    }
                    // The next ray starts just left of the leftmost remaining arc, at the mid
                    // height of the first remaining arc, and runs right so it hits that island's
                    // outer side.
                    Point2d pnt = new Point2d(db2.Left - 3e-6, res2[0].box.Bottom + res2[0].box.Height * 0.5);
                    dir = new Arc2d(pnt, new Point2d(box.Right, pnt.Y), 0);
                }
                else {
                    // When pos was not enclosed and no arcs remain, the search ends with whatever
                    // region has been built.
                    if (res2.Count <= 0)
                        break;
                }
            }
            return rgn;
            }
            finally {
                // Arcs added while computing are dropped so the next call sees only the boundaries.
                arcs.RemoveRange(baseCount, arcs.Count - baseCount);
            }
        }

    }
}
