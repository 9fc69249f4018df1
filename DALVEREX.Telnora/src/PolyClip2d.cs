using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Used to Intersect and Union 2d polygons together. <p></p>
    /// 
    /// <b>About the code:</b>
    /// A fairly complex algorithm is required to accurately determine when two polygons intersect. Polygons are initially
    /// split up at their intersections. Each piece (or isegment as I call them) of the new polygons is
    /// evaluated to determine where it lies within the reference polygons. Each isegment is given a tag which reflects its location:
    /// 
    ///     1 = segment is kept (inside)
    ///     0 = segment is discarded (outside)
    ///     
    /// Intersection is straightforward, once tags are found you just discard all the outside edges then join the remaining edges that
    /// form a proper polygon.
    /// For unions tags are found differently and there is also a "nonzero" option that affects which edges are rejected. <p></p>
    /// </summary>
    public partial class PolyClip2d
    {
        /// <summary>
        /// Delegate for display. Draws an iSegment.
        /// </summary>
        /// <param name="a">The segment to draw</param>
        /// <param name="colorindex">Color to draw</param>
        public delegate void DrawArcDelegate(Arc2d a, int colorindex, bool halt);
        /// <summary>
        /// Delegate to draw a point.
        /// </summary>
        /// <param name="pt">Point to draw</param>
        /// <param name="colorindex">Color to use</param>
        public delegate void DrawPointDelegate(Point2d pt, int colorindex, bool halt);
        /// <summary>
        /// Do an intersect on r1 and r2.
        /// </summary>
        /// <param name="r1">Region 1</param>
        /// <param name="r2">Region 2</param>
        /// <returns>
        /// Intersected region.
        /// </returns>
        public static Region2d Intersect(Region2d r1, Region2d r2)
        {
            //put all polys into one big collection
            List<Poly2d> allpolys = new List<Poly2d>();

            // Polygons of r1 come first in allpolys and those of r2 follow, so n1 is the index
            // where r2 begins; Split pieces inherit set 0 or 1 from this order.
            int n1 = 0;
            foreach (Poly2d pl in r1)
            {
                allpolys.Add(pl);
            }

            // n1 is the number of polygons taken from r1; every index at or past it belongs to r2.
            n1 = allpolys.Count;

            foreach (Poly2d pl in r2)
            {
                allpolys.Add(pl);
            }

            //find all intersections of isegments
            //then split isegments
            //keep track of start and end splits for R1 since those are the ones we keep.
            List<List<double>> segback = FindIntersections(allpolys);

            //put all parametrically split pieces of isegments into one collection for analysis
            List<Poly2d> allpoly = new List<Poly2d>();

            // Stays 0 when r2 is empty, because n == n1 is never reached; every piece then gets
            // set 1.
            int segback_count = 0;

            for (int n = 0; n < allpolys.Count; n++)
            {
                // Records how many split pieces came from r1, so pieces at or past segback_count
                // are known to come from r2.
                if (n == n1)
                {
                    //we know 1st n1 are polys from 1st poly (this is what we save)
                    segback_count = allpoly.Count;
                }

                //split isegments
                allpoly.AddRange(allpolys[n].Split(segback[n]));
            }

            //use new function for the arc contained within - this is O(n)
            FastInsideArc fi = new FastInsideArc();

            List<FastInsideArc.FArc> checkarcs = new List<FastInsideArc.FArc>();

            int tag = 0;

            //it is better to do this comparison of all arcs with arcs in active separately because the comparison of all arcs is short circuited by 
            //checking just the arcs with overlapping bounding boxes and this takes very little time (seen from profiling is O(n)
            //If we tied to do it at the same time then the arcs in active would bloat the chance for intersections which would slow things down (seen from test)

            List<Poly2d> active = new List<Poly2d>();

            for (int o = 0; o < allpoly.Count; o++)
            {
                Poly2d pl = allpoly[o];
                // Set 0 marks pieces from r1 and set 1 pieces from r2; KeepEdgeIntersect counts
                // crossings of each set separately.
                int set = o < segback_count ? 0 : 1;

                // Cleaned before the size tests so that degenerate nodes do not affect the length
                // and area checks.
                pl.Clean();

                // A piece whose ends meet and that encloses almost no area is a collapsed loop and
                // is dropped.
                if (pl.Start.Distance(pl.End) < 0.000001 && pl.Area < 0.0001)
                {
                    continue;
                }

                // Pieces no longer than 1e-6 are noise left over from splitting near
                // intersections.
                if (!pl.IsLongerThan(0.000001))
                {
                    continue;
                }

                //this one is worth looking at
                active.Add(pl);

                // The ray-crossing test expects edges that are monotone in y, so the piece is
                // broken into y-monotone arcs before those arcs are added.
                Poly2d ymon = pl.MakeYMonotone();

                //pick the arc with largest length to check
                FastInsideArc.FArc longest = null;
                double maxlen = double.MinValue;

                for (int i = 0; i < ymon.EdgeCount; i++)
                {
                    Arc2d pla = ymon.Arc(i);

                    // Every arc of every active piece goes into fi, so each test sees all the
                    // edges. The tag is a running index that keeps FPos comparisons deterministic
                    // when x and angle tie.
                    FastInsideArc.FArc fa = fi.Add(pla, tag++, set);

                    double len = fa.Length;

                    if (len > maxlen)
                    {
                        longest = fa;
                        maxlen = len;
                    }
                }

                // There is one check arc per active piece, so checkarcs[i] lines up with active[i]
                // in the tagging loop.
                checkarcs.Add(longest);
            }

            for (int i = 0; i < active.Count; i++)
            {
                // Tagging runs only after every arc has been added; testing during the first loop
                // would see only some of the edges.
                active[i].Tag = fi.Intersect(checkarcs[i]) ? 1 : 0;
            }

            Region2d nr = new Region2d(); // check each polygon

            //remove isegments tagged outside and save ones tagged inside
            for (int n = 0; n < active.Count; n++)
            {
                Poly2d pl = active[n];

                if ((int)pl.Tag == 1) //keep inside polys
                {
                    nr.AddRaw(pl);
                }
            }

            // The kept pieces are open fragments, and Join links them end to end into polygons.
            nr = Join(nr.Polys);

            return nr;
        }

        /// <summary>
        /// Do a union with all polygons contained within the region. Only works if all polygons within region are closed.
        /// </summary>
        /// <param name="poly">The polygon to convert</param>
        /// <param name="optimize">If we should try to rotate and make smallest</param>
        /// <param name="nonzero">If the direction of the polygons is important</param>
        /// <returns>A new filled in polygon</returns>
        public static Region2d Union(Poly2d poly, bool optimize = false, bool nonzero=false)
        {
            // A single polygon is wrapped in a list and goes through the same path as a region.
            return Union(new List<Poly2d> { poly }, optimize, nonzero);
        }

        /// <summary>
        /// Do a union with all polygons contained within the region.
        /// </summary>
        /// <param name="reg">The region to convert to a filled in region</param>
        /// <param name="optimize">If we should try to rotate and make smallest</param>
        /// <param name="nonzero">If the direction of the polygons is important</param>
        public static Region2d Union(Region2d reg, bool optimize = false, bool nonzero=false)
        {
            return Union(reg.Polys, optimize, nonzero);
        }

        /// <summary>
        /// These are debug drawing hooks; when they are null, DrawPoly does nothing.
        /// </summary>
        public static DrawArcDelegate DrawArc = null;
        public static DrawPointDelegate DrawPoint = null;

        /// <summary>
        /// Do the actual work.
        /// </summary>
        /// <param name="polys">Polygons to do the union with. </param>
        /// <param name="optimize">Try to rotate and do smaller intersections for speed</param>
        /// <param name="nonzero">If the direction of the polygons is important</param>
        /// <returns>A filled region created from polygons.</returns>
        public static Region2d Union(List<Poly2d> polys, bool optimize = false,bool nonzero=false)
        {
            // Stays 0 unless optimize is set; the result is rotated back by -rot only in that
            // case.
            double rot = 0;

            if (optimize)
            {
                //optimize for speed - will likely make union go much much faster (> 3 seconds -> 30 milliseconds)
                rot = OptimizeForUnion(polys, rot);
            }

            List<List<double>> segback = FindIntersections(polys);

            List<Poly2d> endpolys = new List<Poly2d>();

            for (int n = 0; n < polys.Count; n++)
            {
                // segback[n] holds the split parameters for polys[n], so the two lists must stay
                // in the same order.
                endpolys.AddRange(polys[n].Split(segback[n]));
            }

            //use new function for the arc contained within - this is O(n)
            FastInsideArc fi = new FastInsideArc();

            List<FastInsideArc.FArc> checkarcs = new List<FastInsideArc.FArc>();

            int tag = 0;

            //it is better to do this comparison of all arcs with arcs in active separately because the comparison of all arcs is short circuited by 
            //checking just the arcs with overlapping bounding boxes and this takes very little time (seen from profiling is O(n)
            //If we tied to do it at the same time then the arcs in active would bloat the chance for intersections which would slow things down (seen from test)

            List<Poly2d> active = new List<Poly2d>();

            foreach (Poly2d pl in endpolys)
            {
                pl.Clean();

                if (pl.Start.Distance(pl.End) < 0.000001 && pl.Area < 0.0001)
                {
                    continue;
                }

                if(!pl.IsLongerThan(0.000001))
                {
                    continue;
                }

                //this one is worth looking at
                active.Add(pl);

                Poly2d ymon = pl.MakeYMonotone();

                //pick the arc with largest length to check
                FastInsideArc.FArc longest = null;
                double maxlen = double.MinValue;
                // For Union the check arc is the one with the greatest y extent, with length
                // breaking ties. A tall arc gives a ray test well away from horizontal edges.
                double maxyex = double.MinValue;

                for (int i = 0; i < ymon.EdgeCount; i++)
                {
                    Arc2d pla = ymon.Arc(i);

                    // Union uses one set only, so every arc is added with set 0.
                    FastInsideArc.FArc fa = fi.Add(pla, tag++,0);

                    double len = fa.Length;
                    double yex = Math.Abs(fa.Y1-fa.Y2);

                    // && binds tighter than ||, so length matters only when the y extents are
                    // equal.
                    if(yex > maxyex || Calc.Equals(yex,maxyex) && len > maxlen)
                    {
                        longest = fa;
                        maxlen = len;
                        maxyex = yex;
                    }
                }

                checkarcs.Add(longest);
            }

            if(optimize)
            {
                //let threads do this for speed
                fi.Construct();

                // Each iteration writes only active[i].Tag, so no locking is needed.
                Parallel.For(0, active.Count, (i) =>
                {
                    active[i].Tag = fi.Union(checkarcs[i],nonzero) ? 1 : 0;
                });
            }
            else
            {
                for(int i = 0;i < active.Count;i++)
                {
                    active[i].Tag = fi.Union(checkarcs[i], nonzero) ? 1 : 0;
                }
            }

            Region2d nr = new Region2d(); // check each polygon

            //remove isegments tagged outside and save ones tagged inside
            for (int n = 0; n < active.Count; n++)
            {
                Poly2d pl = active[n];

                if ((int)pl.Tag == 1) //keep inside polys
                {
                    nr.AddRaw(pl);
                }
            }

            nr = Join(nr.Polys);

            if (optimize)
            {
                // Undoes the rotation applied by OptimizeForUnion so the result lines up with the
                // input frame.
                nr.Rotate(-rot);
            }

            return nr;
        }

        /// <summary>
        /// Draw poly for testing.
        /// </summary>
        /// <param name="pl">Poly</param>
        /// <param name="col">Color index</param>
        /// <param name="halt">Halt</param>
        public static void DrawPoly(Poly2d pl, int col, bool halt)
        {
            if(DrawArc == null)
            {
                return;
            }

            for (int i = 0; i < pl.EdgeCount; i++)
            {
                // Only the last edge passes halt = true, so a viewer pauses once per polygon.
                if (i == pl.EdgeCount - 1)
                {
                    DrawArc(pl.Arc(i), col, true);
                }
                else
                {
                    DrawArc(pl.Arc(i), col, false);
                }
            }
        }

        /// <summary>
        /// After union or intersect we have a bunch of unjoined polygons.
        /// Join them together by looking for nearby edges - they could be a group of edges
        /// and polygons adding to each other.
        /// </summary>
        /// <param name="polys">Collection of polys to join</param>
        /// <returns>The region with joined polygons</returns>
        private static Region2d Join(List<Poly2d> polys)
        {
            Region2d r = new Region2d();

            // Removes items from the list it is given, so the caller's list ends up empty.
            while (polys.Count > 0)
            {
                Poly2d pl = polys[0];//get the 1st poly in the list
                // The first remaining polygon seeds the chain; pieces are then appended to its end
                // until it closes or no close piece is left.
                polys.RemoveAt(0);  //remote it from the list

                while (true)
                {
                    //squared distance between endpoint and startpoint of poly (0 if closed)
                    double soe = pl.End.SquaredDistance(pl.Start);

                    if (polys.Count <= 0)
                    {
                        //out of polys to process
                        if (pl.EdgeCount > 1)
                        {
                            //sometime we get one edge. Discard it - bad data.
                            pl.TryClose(0.001);

                            if (pl.IsLongerThan(0.000001))
                            {
                                r.Add(pl);
                            }
                        }

                        break;
                    }

                    //find next element to attach to pl
                    int next = FindNext(pl.End, 0, polys);

                    //distance to closest poly endpoint
                    double soe2 = pl.End.SquaredDistance(polys[next].Start);

                    //endpoint of pl is closer to Pl startpoint then next polygon -that means we are closed
                    if (soe < soe2)
                    {
                        //sometime we get one edge. Discard it - bad data.
                        if (pl.EdgeCount > 1)
                        {
                            // Single-edge chains are dropped as bad data, and chains are closed
                            // within 0.001.
                            pl.TryClose(0.001);

                            if (pl.IsLongerThan(0.000001))
                            {
                                r.Add(pl);
                            }
                        }

                        //we are now closed
                        break;
                    }

                    // A gap of at least 0.001 squared to the nearest piece stops the chain, which
                    // is kept open.
                    if (soe2 >= 0.001)
                    {
                        //gap to the next polygon is too large - keep what we have.
                        if (pl.IsLongerThan(0.000001) && pl.EdgeCount > 1)
                        {
                            r.Add(pl);
                        }

                        break;
                    }

                    //add the polygon to the end polygon
                    pl.Add(polys[next], true);

                    //we removed it from the list of polygons
                    polys.RemoveAt(next);
                }
            }

            return r;
        }


        /// <summary>
        /// Attach one polygon.
        /// </summary>
        /// <param name="end">Endpoint of current polygon</param>
        /// <param name="endang">Unused</param>
        /// <param name="polys">Collection of polygons to search for next one to attach</param>
        /// <returns>Index in collection of polys that is closest to end</returns>
        private static int FindNext(Point2d end, double endang, List<Poly2d> polys)
        {
            // polys must not be empty; index 0 is read before the loop.
            int closest = 0;

            double dist = end.SquaredDistance(polys[closest].Start);

            for (int i = 1; i < polys.Count; i++)
            {
                // An exact match (distance 0) cannot be beaten, so the search stops early.
                if (dist <= 0)
                {
                    return closest;
                }

                double ndist = end.SquaredDistance(polys[i].Start);

                if (ndist < dist)
                {
                    closest = i;
                    dist = ndist;
                }
            }

            return closest;
        }


        /// <summary>
        /// Optimize is a little goofy: We will do a rotating calipers on 1 polygon then rotate all the others and override rot.
        /// So to preserve rotation we have to determine rot which will be negative rot of rotating calipers.
        /// </summary>
        /// <param name="polys">Polygons to rotate and rotate all polygons to try to make smallest</param>
        /// <param name="rot">Rotation override</param>
        /// <returns>Rotation to make smallest</returns>
        private static double OptimizeForUnion(List<Poly2d> polys, double rot)
        {
            List<Point2d> pts = new List<Point2d>();

            foreach (Poly2d pl in polys)
            {
                for (int i = 0; i < pl.NodeCount; i++)
                {
                    pts.Add(pl.Points[i]);
                }
            }

            // Uses the point set of all polygons combined, so one rotation applies to every
            // polygon.
            Poly2d p = Calc.RotatingCalipers(pts);

            // Rotating by minus the first edge's tangent brings that calliper edge onto the x
            // axis.
            rot = -p.Arc(0).StartTangent;   //rot to apply to all polygons
            p.Rotate(rot);
            Extents2d ext = p.Extents;

            //make so that x is larger than y - most visual
            if (ext.Width > ext.Height)
            {
                rot += Math.PI / 2;
                p.Rotate(Math.PI / 2);
            }

            //add a little more angle
            rot += 0.01;

            //rotate all again
            foreach (Poly2d pl in polys)
            {
                // Rotates the caller's polygons in place; Union later turns the result back by
                // -rot.
                pl.Rotate(rot);
            }
            return rot;
        }


        //  ********** SHARED ROUTINES

        /// <summary>
        /// Finds intersections and creates a collection that has information about how to split
        /// the edge so that edges are either ouside or inside.
        /// The key is to find how the edge is split parametrically (from 0 to 1) along the edge.
        /// Here is pseudo-code that includes optimizations.
        /// 1) Do an overscan for arcs that may overlap - so called "broad-phase" done in OverScan2d collection
        /// 2) Find intersection(s) between edges
        /// 3) Get the parameter for the arc
        /// 4) Store off the parametric params in the collection of double for the polygon.
        /// 5) finally edges with double points are cut at the proper locations.
        ///     Store those edges pieces for further evaluation of whether they are
        ///     fully inside or outside.
        /// </summary>
        /// <param name="polys">Polygons we are finding intersections with</param>
        /// <returns>A collection of doubles ranging from 0 to 1 for each poly</returns>
        public static List<List<double>> FindIntersections(List<Poly2d> polys)
        {
            // Each arc is added with a 1e-6 margin so that touching arcs are still reported as
            // overlapping.
            OverScan2d<ParametricPolyArc> over = new OverScan2d<ParametricPolyArc>();

            List<List<double>> res = new List<List<double>>();
            int count = 0;

            //build the 1d axis for all the edges - the x-axis creates the tree
            for (int i = 0; i < polys.Count; i++)
            {
                //sometime we get garbage polys for intersections
                polys[i].Clean();

                // There is one parameter list per polygon, in polygon order, and the callers index
                // it the same way.
                res.Add(new List<double>());

                double curlen = 0;
                // A polygon of zero length would make these parameters divide by zero.
                double totlen = polys[i].Length;
                bool closed = polys[i].Closed;
                int edgecount = polys[i].EdgeCount;

                for (int j = 0; j < polys[i].EdgeCount; j++)
                {
                    Arc2d a = polys[i].Arc(j);

                    //this param is from 0 to 1 telling how far into the polygon we are
                    double param1 = curlen / totlen;

                    curlen += a.Length;

                    double param2 = curlen / totlen;

                    //save off arc with parametric start(0) and end(1) within polygon (0 to 1)
                    //tag with poly index and edge - numbering for finding out if endpoints are already there
                    over.Add(new ParametricPolyArc(a, param1, param2, j, i, closed, edgecount), count++, 0.000001);
                }
            }

            //find overlaps
            over.FindOverlaps(delegate(ParametricPolyArc a1, ParametricPolyArc a2)
            {
                //sometimes we do not want ends of neighboring arcs to be split because then
                //we will have trouble making closed polygons later - because the rounding
                //errors are too big.
                if (a1.PolyIndex == a2.PolyIndex)
                {
                    bool closed = a1.closed;
                    int loops = a1.numseg;

                    bool swap = false;

                    if (closed && a1.EdgeIndex == 0 && a2.EdgeIndex == loops - 1)
                    {
                        swap = true;
                    }
                    else if (closed && a2.EdgeIndex == 0 && a1.EdgeIndex == loops - 1)
                    {
                        swap = false;
                    }
                    else if (a1.EdgeIndex > a2.EdgeIndex)
                    {
                        swap = true;
                    }

                    if (swap)
                    {
                        ParametricPolyArc tempa = a1;
                        a1 = a2;
                        a2 = tempa;
                    }
                }

                //find the intersection between the two arcs in 2d
                List<Point2d> pi = Intersect2d.ArcArc(a1, a2);

                // When no true crossing is found, endpoints lying within 1e-6 of the other arc are
                // taken as the touch points.
                if (pi.Count <= 0)
                {
                    //see if end points are equalish
                    //needs this type of code since rounding errors make getting this right 
                    //difficult due to the fact that standard points are probably only accurate to ~.000001
                    if (a1.Distance(a2.Start) < 0.000001)
                    {
                        pi.Add(a2.Start);
                    }

                    if (a1.Distance(a2.End) < 0.000001)
                    {
                        pi.Add(a2.End);
                    }

                    if (a2.Distance(a1.Start) < 0.000001)
                    {
                        pi.Add(a1.Start);
                    }

                    if (a2.Distance(a1.End) < 0.000001)
                    {
                        pi.Add(a1.End);
                    }
                }

                foreach (Point2d p in pi)
                {
                    //find each intersection point and see where it lies within each arc
                    double t1 = ArcParam(a1, p);
                    double t2 = ArcParam(a2, p);

                    //how far is this intersection within the polygon itself? 0:1
                    //turn into being 0:1 within arc
                    double param1 = a1.StartParamInPoly + (a1.EndParamInPoly - a1.StartParamInPoly) * t1;
                    // Maps the local arc parameter into the polygon's 0..1 range. Example: range
                    // [0.25, 0.5] with t = 0.4 gives 0.35.
                    double param2 = a2.StartParamInPoly + (a2.EndParamInPoly - a2.StartParamInPoly) * t2;

                    // A touch at the shared joint of consecutive edges is already a split point,
                    // so it is not recorded again.
                    if (a1.IsNextEdge(a2) && Calc.Equals(param1, a1.EndParamInPoly))
                    {
                        //intersection at splits point
                    }
                    else
                    {
                        //save off intersection in the polygons split collection
                        //we will process this after we finish looping all possibilities
                        res[a1.PolyIndex].Add(param1);
                        res[a2.PolyIndex].Add(param2);
                    }
                }

                // Returning false on every call lets FindOverlaps visit all pairs.
                return false;
            });

            return res;
        }

        /// <summary>
        /// Calculate parameter of a straight line or an arc.
        /// </summary>
        /// <param name="a">Parameter on an arc or line.</param>
        /// <param name="pt">Point that tells param</param>
        /// <returns>Parameter
        /// </returns>
        private static double ArcParam(Arc2d a, Point2d pt)
        {
            // Line parameters come from Param directly. For curved arcs the arc is cut at pt and
            // the ratio of lengths is used, so the result is a fraction of arc length.
            if (a.Linear)
            {
                return a.Param(pt);
            }

            Arc2d na = new Arc2d(a);

            na.SetEnd(pt);

            return (na.Length) / a.Length;
        }

        /// <summary>
        /// Test if two parameters along an edge would be the the same if used by p.Eval - handles closed or open edges
        /// </summary>
        /// <param name="t0">Param 1</param>
        /// <param name="t1">Param 2</param>
        /// <param name="closed">If closed round off the parameters to zero</param>
        private static bool ParameterEquals(double t0, double t1, bool closed)
        {
            if (Calc.Equals(t0, t1))
            {
                return true;
            }

            // On a closed polygon, 0 and 1 are the same point.
            if (closed && Calc.Equals(Math.Abs(t1 - t0), 1))
            {
                return true;
            }

            return false;
        }

        #region FastInsideArc
        /// <summary>
        /// An container check that is a lot faster than the standard one by using an IntervalTree.
        /// </summary>
        internal class FastInsideArc
        {
            //a separate class so we have two params
            public class FArc : Arc2d
            {
                public Extents2d bb;
                public int idx;
                public int set;

                public FArc(Arc2d a, int idx, int set=0)
                    : base(a)
                {
                    bb = Extents;
                    this.idx = idx;
                    this.set = set;
                }
            }

            private IntervalTree<FArc> ty = new IntervalTree<FArc>();   //broad phase

            public FastInsideArc()
            {
            }

            /// <summary>
            /// Add a new arc to the datastructure. The datastructure is split by the y-range of the arcs. 
            /// This separates it into smaller collections to search for
            /// </summary>
            /// <param name="arc">The arc to add</param>
            /// <param name="idx">Index to the arc (for debugging)</param>
            public FArc Add(Arc2d arc, int idx = -1, int set=0)
            {
                FArc fa = new FArc(arc, idx, set);

                Extents2d bb = fa.Extents;
                //use y axis - don't want the tree to get too big if one is tall and one is horizontal!
                
                //the y-range is widened slightly so that points touching an arc are found
                ty.Add(fa, bb.Bottom - 0.00001, bb.Top + 0.00001);
                return fa;
            }

            public void Construct()
            {
                ty.Construct();
            }

            /// <summary>
            /// Test if a point is inside or on an arc. O(n)
            /// </summary>
            /// <param name="pnt">Point to test</param>
            /// <returns>Outside, On, Or Inside</returns>
            public Contain Contains(Point2d pnt)
            {
                // Only arcs whose widened y range covers pnt.y are candidates for the crossing
                // parity.
                List<FArc> cru = ty.Find(pnt.y);

                //count horizontal crossings
                bool nhc = false;

                //for each arc
                for (int i = 0; i < cru.Count; i++)
                {
                    FArc fa = cru[i];

                    //take care of bad data (really close)
                    if (fa.Distance(pnt) < 0.000001)
                    {
                        return Contain.On;
                    }

                    Direction dir;

                    // An edge's direction comes from how its endpoints are ordered in y, with x
                    // deciding when y is equal. A ray crossing counts only when the point lies on
                    // that side.
                    if (fa.Y2 > fa.Y1 || (fa.Y1 == fa.Y2 && fa.X2 > fa.X1))
                    {
                        dir = Direction.CCW;
                    }
                    else
                    {
                        dir = Direction.CW;
                    }

                    Side side = pnt.Side(fa.Start, fa.End);

                    if (fa.Linear)
                    {
                        if ((int)side == (int)dir &&
                            ((pnt.y >= fa.Y1 && pnt.y < fa.Y2) || (pnt.y >= fa.Y2 && pnt.y < fa.Y1)))
                        {
                            nhc = !nhc;
                        }

                        continue;
                    }

                    if (fa.Y1 == fa.Y2) //horizontal - handle with little difficulty
                    {
                        if (fa.SegmentContains(pnt))
                        {
                            nhc = !nhc;
                            continue;
                        }

                        if (fa.Direction != dir && ((fa.X1 < pnt.x && pnt.x < fa.X2) ||
                            (fa.X2 < pnt.x && pnt.x < fa.X1)) && fa.Y1 == pnt.y)
                        {
                            nhc = !nhc;
                        }

                        continue;
                    }

                    if (side == Side.Inside)
                    {
                        //vertical tangent(up or down), some horizontal part
                        //push out the line so we can test being on the line it will test non-colinear
                        if (fa.Direction == dir)
                        {
                            if ((pnt - fa.Start).DirectionalWith(-(pnt - fa.End), 0.000001))
                            {
                                nhc = !nhc;
                            }
                        }

                        continue;
                    }

                    if ((int)side == (int)dir)
                    {
                        if ((pnt.y >= fa.Y1 && pnt.y < fa.Y2) || (pnt.y >= fa.Y2 && pnt.y < fa.Y1))
                        {
                            if (!fa.SegmentContains(pnt))
                            {
                                nhc = !nhc;
                            }
                        }
                        else if (fa.SegmentContains(pnt))
                        {
                            nhc = !nhc;
                        }
                    }
                    else
                    {
                        if (fa.SegmentContains(pnt))
                        {
                            nhc = !nhc;
                        }
                    }
                }

                if (!nhc)
                {
                    return Contain.Outside;
                }

                return Contain.Inside;
            }

            public bool Union(FArc fa, bool nonzero = false)
            {
                // Evaluated just off the middle, so the point does not land on x1 when the arc is
                // symmetric.
                Point2d pnt = fa.Eval(0.52384957238497);//slightly off middle in case pnt.x == fa.X1

                bool hor = Calc.Equals(fa.Y1, fa.Y2, 0.00001);//horizontal tests

                List<FArc> cru = ty.Find(pnt.y);

                // forceadd makes the source arc produce a position even at its endpoints, so posx
                // is never null.
                FPos posx = FPos.Classify(fa, pnt, fa.idx, true);//middle point of src poly

                pnt.x = posx.x;

                int totcnt = 0;

                for (int i = 0; i < cru.Count; i++)
                {
                    // Arcs starting to the right of the test point cannot cross a ray pointing
                    // left, and the arc under test is skipped.
                    if (ReferenceEquals(cru[i], fa) || cru[i].bb.Left > pnt.x+0.0001)
                    {
                        continue;
                    }

                    if (Calc.Equals(cru[i].Y1, cru[i].Y2, 0.00001))//horizontal tests
                    {
                        // A horizontal arc counts only when the test arc is also horizontal and
                        // overlaps it in x.
                        if (hor && cru[i].bb.Left < pnt.x && cru[i].bb.Right > pnt.x)
                        {
                            //test points 1d
                            FPos posy = FPos.Classify(cru[i], pnt, cru[i].idx);

                            if (posx.CompareTo(posy) >= 0)
                            {
                                // Left edges add 1 and right edges subtract 1, so totcnt is a
                                // signed winding count of the edges ordered before posx.
                                totcnt += posy.leftedge ? 1 : -1;
                            }
                        }

                        continue;
                    }
                    else
                    {
                        //(x,y) is the closest point on the edge given an x part - tries to connect points
                        FPos posy = FPos.Classify(cru[i], pnt, cru[i].idx);

                        // Classify returns null for arcs whose crossing is excluded at an
                        // endpoint.
                        if (posy != null && posy.x <= pnt.x + 0.0001)
                        {
                            if (posx.CompareTo(posy) >= 0)
                            {
                                totcnt += posy.leftedge ? 1 : -1;
                            }
                        }
                    }
                }

                if (!nonzero)
                {
                    return posx.KeepEdgeUnion(totcnt);
                }

                return posx.KeepEdgeNonZero(totcnt);
            }

            public bool Intersect(FArc fa)
            {
                Point2d pnt = fa.MidPoint;

                // Intersect uses the default tolerance, while Union uses 1e-5 for this horizontal
                // test.
                bool hor = Calc.Equals(fa.Y1, fa.Y2);//horizontal tests

                List<FArc> cru = ty.Find(pnt.y);

                FPos posx = FPos.Classify(fa, pnt, fa.idx, true);//middle point of src poly

                pnt.x = posx.x;

                int totcnto = 0;
                int totcntt = 0;

                for (int i = 0; i < cru.Count; i++)
                {
                    if (ReferenceEquals(cru[i], fa) || cru[i].bb.Left > pnt.x+0.0001)
                    {
                        continue;
                    }

                    if (Calc.Equals(cru[i].Y1, cru[i].Y2))//horizontal tests
                    {
                        if (hor && cru[i].bb.Left < pnt.x && cru[i].bb.Right > pnt.x)
                        {
                            //test points 1d
                            FPos posy = FPos.Classify(cru[i], pnt, cru[i].idx);

                            if (posx.CompareTo(posy) >= 0)
                            {
                                if (posy.set == 0)
                                {
                                    totcnto += posy.leftedge ? 1 : -1;
                                }
                                else
                                {
                                    totcntt += posy.leftedge ? 1 : -1;
                                }
                            }
                        }

                        continue;
                    }
                    else
                    {
                        //(x,y) is the closest point on the edge given an x part - tries to connect points
                        FPos posy = FPos.Classify(cru[i], pnt, cru[i].idx);

                        if (posy != null && posy.x <= pnt.x+0.0001)
                        {
                            if (posx.CompareTo(posy) >= 0)
                            {
                                if (posy.set == 0)
                                {
                                    totcnto += posy.leftedge ? 1 : -1;
                                }
                                else
                                {
                                    totcntt += posy.leftedge ? 1 : -1;
                                }
                            }
                        }
                    }
                }

                // Winding counts are kept per set, so the edge is kept only when it lies inside
                // the other region.
                return posx.KeepEdgeIntersect(totcnto, totcntt);
            }

            internal class FPos : IComparable
            {
                public double x;
                public double ang;
                public bool leftedge;
                int idx;
                public int set;

                public FPos(double x, bool leftedge, int idx, double ang, int set = 0)
                {
                    this.x = x;
                    this.leftedge = leftedge;
                    this.idx = idx;
                    this.ang = ang;
                    this.set = set;
                }

                public static FPos Classify(FArc a, Point2d pt, int idx, bool forceadd = false)
                {
                    //exclude end points - adding one edge point, or the midpoint will connect polygons - good
                    //excluding both doesn't test polygons within polygons and gives bad results

                    double y = pt.y;
                    // Nudging x left by 1e-6 keeps an edge through pt from reading as lying to its
                    // right.
                    double x = pt.x - 0.000001;

                    if (Calc.Equals(a.Y1, a.Y2, 0.00001))
                    {
                        // A horizontal edge is placed at its midpoint x. It counts as a left edge
                        // when it runs toward -x, with angle π for that case and 0 otherwise.
                        bool l = a.X2 < a.X1;

                        return new FPos((a.X1 + a.X2) * 0.5, l, idx, l ? Math.PI : 0, a.set);
                    }

                    bool add = false;

                    if (Calc.Equals(y, a.Y1, 0.00001))
                    {
                        // A vertex exactly at y counts only for the edge extending upward from it,
                        // so two edges meeting there are not both counted.
                        add = y < a.Y2;
                    }
                    else if (Calc.Equals(y, a.Y2, 0.00001))
                    {
                        add = y < a.Y1;
                    }
                    else//outside does this positive
                    {
                        add = true;
                    }

                    if (forceadd | add)
                    {
                        //src poly + include endpoints for edge splits - there is code for midpoint and pt being same x
                        double xx = a.bb.Right < x ? a.bb.Left : a.GetX(y);

                        double ang = a.Start.Angle(a.End);

                        // Angles are folded into [0, π) so that opposite directions compare as
                        // equal.
                        if (ang > Math.PI)
                        {
                            ang -= Math.PI;
                        }

                        return new FPos(xx, a.Y2 < a.Y1, idx, ang, a.set);
                    }

                    return null;
                }

                public int CompareTo(object obj)
                {
                    double f1 = 0.0001;

                    FPos p1 = obj as FPos;

                    // When x positions agree within 1e-4, left edges sort first, then the larger
                    // angle, then idx, so the order is total and stable.
                    if (Calc.Equals(x, p1.x, f1))
                    {
                        //don't usually have many cases with small edges so 
                        //extra tests are not a performance hit - better accuracy

                        if (leftedge && !p1.leftedge)
                        {
                            return -1;
                        }

                        if (!leftedge && p1.leftedge)
                        {
                            return 1;
                        }

                        if (ang < p1.ang)
                        {
                            return 1;
                        }

                        if (ang > p1.ang)
                        {
                            return -1;
                        }

                        return idx.CompareTo(p1.idx);
                    }

                    if (x < p1.x)
                    {
                        return -1;
                    }

                    return 1;
                }

                /// <summary>
                /// Even-odd union: a left edge is kept when nothing is open to its left, and a
                /// right edge is kept when exactly one region is open.
                /// </summary>
                public bool KeepEdgeUnion(int totcnt)
                {
                    if (leftedge && totcnt == 0)
                    {
                        return true;
                    }

                    if (!leftedge && totcnt == 1)
                    {
                        return true;
                    }

                    return false;
                }

                public bool KeepEdgeNonZero(int totcnt)
                {
                    // A count of 0 keeps the edge on either side. A left edge is also kept at -1,
                    // and a right edge at 1.
                    if (totcnt == 0)
                    {
                        return true;
                    }

                    if (leftedge && totcnt == -1)
                    {
                        return true;
                    }

                    if (!leftedge && totcnt == 1)
                    {
                        return true;
                    }

                    return false;
                }

                public bool KeepEdgeIntersect(int cnt1, int cnt2)
                {
                    // A set 0 edge is kept where its own set has no cover (left edge, count 0) or
                    // only itself (right edge, count 1) while set 1 covers it; set 1 follows the
                    // mirrored rule.
                    if (set == 0 && leftedge && cnt1 == 0 && cnt2 > 0)
                    {
                        return true;
                    }

                    if (set == 1 && leftedge && cnt1 > 0 && cnt2 == 0)
                    {
                        return true;
                    }

                    if (set == 0 && !leftedge && cnt1 == 1 && cnt2 > 0)
                    {
                        return true;
                    }

                    if (set == 1 && !leftedge && cnt1 > 0 && cnt2 == 1)
                    {
                        return true;
                    }

                    return false;
                }
            }
        }
        #endregion

        #region Support Classes
        public class ParametricPolyArc : Arc2d
        {
            public double StartParamInPoly;
            public double EndParamInPoly;
            public int EdgeIndex;
            public int PolyIndex;

            /// <summary>
            /// This is an Arc That includes start and end parameters that indicate where in
            /// the source (polygon) it lies
            /// </summary>
            /// <param name="arc">Arc to wrap</param>
            /// <param name="par1">Start parameter</param>
            /// <param name="par2">End param</param>
            /// <param name="index">Edge index in source poly</param>
            public ParametricPolyArc(Arc2d arc, double par1, double par2, int index, int polyindex, bool closed, int numseg)
                : base(arc)
            {
                StartParamInPoly = par1;
                EndParamInPoly = par2;
                EdgeIndex = index;
                PolyIndex = polyindex;
                this.closed = closed;
                this.numseg = numseg;
            }

            internal bool IsNextEdge(PolyClip2d.ParametricPolyArc a2)
            {
                if (a2.PolyIndex != PolyIndex)
                {
                    return false;
                }

                if (a2.EdgeIndex == EdgeIndex + 1)
                {
                    return true;
                }

                if (closed &&
                    ((EdgeIndex == numseg - 1 && a2.EdgeIndex == 0)))
                {
                    return true;
                }

                return false;
            }

            public bool closed;
            public int numseg;
        }
        #endregion
    }
}
