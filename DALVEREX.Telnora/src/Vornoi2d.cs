/*
 * Builds a Delaunay triangulation of a point set incrementally on the quad-edge structure and
 * derives Voronoi output from it. The constructor encloses all points in a large frame triangle
 * and inserts them in list order. Insert uses Locate to find the face holding a point, connects
 * the point to that face's corners, then flips edges with Swap wherever the InCircle test fails.
 * The edges list keeps one record per undirected edge. Lines, Circles and Triangles read that list
 * and leave out every edge touching a frame corner, and Cells hands the Voronoi segments to
 * CellJoin to assemble closed cells.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    public class Vornoi2d
    {
        /// <summary>
        /// Edge where the next Locate walk begins; each Insert leaves it at the edge found for the
        /// last point.
        /// </summary>
        private Edge startedge;
        /// <summary>
        /// The three frame edges; their origins are the frame corners that the output methods
        /// filter out.
        /// </summary>
        private Edge ea, eb, ec;
        public LinkList<Edge> edges = new LinkList<Edge>();

        public Vornoi2d(List<Point2d> pnts)
        {
            Extents2d ext = new Extents2d();
            foreach (Point2d pt in pnts)
            {
                Point2d ptr = pt;
                ext.Append(ptr);
            }
            ext.Offset(1.0);
            // Frame corners come from the padded extents: if those span 0..10 in x and 0..4 in y,
            // the corners are (-5,0), (15,0) and (5,8).
            double h = ext.Height;
            double w = ext.Width;
            Point2d low = new Point2d(ext.BottomLeft.X - w * 0.5, ext.BottomLeft.Y);
            Point2d high = new Point2d(ext.BottomRight.X + w * 0.5, ext.BottomLeft.Y);
            Point2d mid = new Point2d(ext.Center.X, ext.BottomLeft.Y + h * 2.0);
            ea = Edge.MakeEdge();
            ea.node = edges.AddLast(ea);
            ea.EndPoints(low, high);
            eb = Edge.MakeEdge();
            eb.node = edges.AddLast(eb);
            // Splicing each edge's Sym into the next edge's origin ring links low→high→mid→low
            // into one triangle.
            Edge.Splice(ea.Sym(), eb);
            eb.EndPoints(high, mid);
            ec = Edge.MakeEdge();
            ec.node = edges.AddLast(ec);
            Edge.Splice(eb.Sym(), ec);
            ec.EndPoints(mid, low);
            Edge.Splice(ec.Sym(), ea);
            startedge = ea;
            foreach (Point2d pt in pnts)
            {
                Point2d ptr = pt;
                Insert(ptr);
            }
        }

        public List<Line2d> Lines(bool vornoi)
        {
            List<Line2d> lines = new List<Line2d>();
            foreach (Edge e in edges)
            {
                Point2d p1 = e.Org2d();
                Point2d p2 = e.Dest2d();
                if (p1.Equals(ea.Org2d(), 0.000001) || p1.Equals(eb.Org2d(), 0.000001) || p1.Equals(ec.Org2d(), 0.000001))
                {
                    continue;
                }
                if (p2.Equals(ea.Org2d(), 0.000001) || p2.Equals(eb.Org2d(), 0.000001) || p2.Equals(ec.Org2d(), 0.000001))
                {
                    continue;
                }
                // The two ends of a Voronoi segment are the circumcentres of the triangles on
                // either side of e. One passes through p1, p2 and e.ONext().Dest2d(), and the
                // other is built the same way from r2.
                if (vornoi)
                {
                    Edge r = e.Rot();
                    // Rot adds 1 to the index, Sym adds 2 and InvRot subtracts 1, a net change of
                    // 2, so r2 is e.Sym(): the same edge reversed.
                    Edge r2 = r.Sym().InvRot();
                    Point2d c1 = new Point2d(e.ONext().Dest2d());
                    Point2d v1 = Circle2d.CreateFrom3Points(p1, p2, c1).Center;
                    Point2d p3 = r2.Org2d();
                    Point2d p4 = r2.Dest2d();
                    Point2d c2 = new Point2d(r2.ONext().Dest2d());
                    Point2d v2 = Circle2d.CreateFrom3Points(p3, p4, c2).Center;
                    Line2d l=new Line2d(v1,v2);
                    lines.Add(l);
                }
                else lines.Add(new Line2d(p1, p2));
	        }
            return lines;
        }

        public List<Circle2d> Circles()
        {
            List<Circle2d> circles = new List<Circle2d>();
            foreach (Edge e in edges)
            {
                Point2d p1 = e.Org2d();
                Point2d p2 = e.Dest2d();
                if (p1.Equals(ea.Org2d(), 0.000001) || p1.Equals(eb.Org2d(), 0.000001) || p1.Equals(ec.Org2d(), 0.000001))
                {
                    continue;
                }
                if (p2.Equals(ea.Org2d(), 0.000001) || p2.Equals(eb.Org2d(), 0.000001) || p2.Equals(ec.Org2d(), 0.000001))
                {
                    continue;
                }
                Point2d c1 = new Point2d(e.ONext().Dest2d());
                // A triangle can be reached from more than one of its edges, so the same circle
                // may appear several times.
                circles.Add(Circle2d.CreateFrom3Points(p1, p2, c1));
            }
            return circles;
        }

        /// <summary>
        /// Flat list of corners, three per triangle, with the same possible repetition as Circles.
        /// </summary>
        public List<Point2d> Triangles()
        {
            List<Point2d> pts = new List<Point2d>();
            foreach (Edge e in edges)
            {
                Point2d p1 = e.Org2d();
                Point2d p2 = e.Dest2d();
                if (p1.Equals(ea.Org2d(), 0.000001) || p1.Equals(eb.Org2d(), 0.000001) || p1.Equals(ec.Org2d(), 0.000001))
                {
                    continue;
                }
                if (p2.Equals(ea.Org2d(), 0.000001) || p2.Equals(eb.Org2d(), 0.000001) || p2.Equals(ec.Org2d(), 0.000001))
                {
                    continue;
                }
                pts.Add(p1);
                pts.Add(p2);
                pts.Add(e.ONext().Dest2d());
            }
            return pts;
        }

        public List<Poly2d> Cells()
        {
            CellJoin cj = new CellJoin();
            // Each segment is added in both directions so that both cells bordering it can use it
            // when CellJoin traces loops.
            foreach (Line2d l1 in Lines(true))
            {
                Line2d l2 = new Line2d(l1);
                l2.Reverse();
                cj.Add(l1);
                cj.Add(l2);
            }
            Region2d r = cj.Compute();
            return r.Polys;
        }

        #region -- private -----------------------------------

        private void Insert(Point2d x)
        {
            Edge e = Locate(x);
            startedge = e;
            // Points within 1e-6 of an existing vertex are ignored.
            if (x.Equals(e.Org2d(), 0.000001) || x.Equals(e.Dest2d(), 0.000001))
            {
                return;
            }
            // New edge from e's origin to x, spliced into e's origin ring. b keeps it so the loops
            // below can tell when they have gone all the way round.
            Edge t = Edge.MakeEdge();
            t.node = edges.AddLast(t);
            t.EndPoints(e.Org(), x);
            Edge.Splice(t, e);
            Edge b = t;
            // Connects x to each remaining corner of the face that contained it, making a fan of
            // triangles around x.
            do
            {
                t = Connect(e, t.Sym());
                e = t.OPrev();
            } while (e.LNext() != b);
            // For each edge e opposite x: if d's far vertex lies right of e and x lies inside the
            // circle through e.Org, that vertex and e.Dest, then e is flipped and tested again.
            // The walk ends when it comes back to b.
            for (; ; )
            {
                Edge d = e.OPrev();
                if (RightOf(d.Dest2d(), e) && InCircle(e.Org2d(), d.Dest2d(), e.Dest2d(), x))
                {
                    Swap(e);
                    e = e.OPrev();
                }
                else if (e.ONext() == b)
                {
                    break;
                }
                else
                {
                    e = e.ONext().LPrev();
                }
            }
        }

        /// <summary>
        /// Adds an edge from a's destination to b's origin, spliced after a.LNext() at one end and
        /// at b at the other, which splits the face to a's left.
        /// </summary>
        private Edge Connect(Edge a, Edge b)
        {
            Edge q = Edge.MakeEdge();
            q.node = edges.AddLast(q);
            Edge.Splice(q, a.LNext());
            Edge.Splice(q.Sym(), b);
            q.EndPoints(a.Dest(), b.Org());
            return q;
        }

        /// <summary>
        /// Flips e inside the quadrilateral made by its two triangles. Both ends are detached, then
        /// reattached after t1.LNext() and t2.LNext(), and the endpoints move to the far vertices
        /// of t1 and t2.
        /// </summary>
        private void Swap(Edge e)
        {
            // adjacent edges
            Edge t1 = e.OPrev(), t2 = e.Sym().OPrev();
            // reconnect
            Edge.Splice(e, t1);
            Edge.Splice(e.Sym(), t2);

            Edge.Splice(e, t1.LNext());
            Edge.Splice(e.Sym(), t2.LNext());
            e.EndPoints(t1.Dest(), t2.Dest());
        }

        /// <summary>
        /// Twice the signed area of abc, positive when a, b and c run counterclockwise: (0,0),
        /// (1,0), (0,1) gives 1.
        /// </summary>
        private double TriArea(Point2d a, Point2d b, Point2d c)
        {
            return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
        }

        /// <summary>
        /// Sign of the lifted determinant: true when d lies strictly inside the circle through a, b
        /// and c taken counterclockwise. Cocircular points give zero and return false, so Insert
        /// does not flip them.
        /// </summary>
        private bool InCircle(Point2d a, Point2d b, Point2d c, Point2d d)
        {
            return (a.x * a.x + a.y * a.y) * TriArea(b, c, d) -
                (b.x * b.x + b.y * b.y) * TriArea(a, c, d) +
                (c.x * c.x + c.y * c.y) * TriArea(a, b, d) -
                (d.x * d.x + d.y * d.y) * TriArea(a, b, c) > 0.0;
        }

        private bool ccw(Point2d a, Point2d b, Point2d c)
        {
            return TriArea(a, b, c) > 0.0;
        }

        /// <summary>
        /// x, Dest and Org running counterclockwise means x is strictly right of e, travelling from
        /// Org to Dest.
        /// </summary>
        private bool RightOf(Point2d x, Edge e)
        {
            return ccw(x, e.Dest2d(), e.Org2d());
        }

        private bool LeftOf(Point2d x, Edge e)
        {
            return ccw(x, e.Org2d(), e.Dest2d());
        }

        /// <summary>
        /// True when x lies within 1e-6 of the segment between e's endpoints.
        /// </summary>
        private bool OnEdge(Point2d x, Edge e)
        {
            Line2d l = new Line2d(e.Org2d(), e.Dest2d());
            return l.Distance(x) < 0.000001;
        }

        /// <summary>
        /// Walks from startedge toward x. It turns to Sym when x is on the right, and otherwise
        /// steps to ONext or DPrev while x is not right of them. It returns an edge that has x at
        /// an endpoint, or one with x not right of it and no further step available.
        /// </summary>
        private Edge Locate(Point2d x)
        {
            Edge e = startedge;
            while (true)
            {
                if (x.Equals(e.Org2d(), 0.000001) || x.Equals(e.Dest2d(), 0.000001))
                    return e;
                else if (RightOf(x, e))
                {
                    e = e.Sym();
                }
                else if (!RightOf(x, e.ONext()))
                {
                    e = e.ONext();
                }
                else if (!RightOf(x, e.DPrev()))
                {
                    e = e.DPrev();
                }
                else
                {
                    return e;
                }
            }
        }
        #endregion
    }
}
