/*
 * Joins directed line segments into closed polygons. Add gives each segment its own start and end
 * JoinNode. Compute first merges nodes lying within 1e-6 of each other, so segments that share an
 * endpoint also share a node. It then takes each unused edge and follows connected edges until the
 * chain returns to its starting point. At every node SelectNext picks the outgoing edge with the
 * smallest clockwise angle from the reversed incoming direction, and only chains that close are
 * added to the region.
 */
using System;

namespace DALVEREX.Telnora
{
    internal class CellJoin
    {
        /// <summary>
        /// A merged endpoint: its location and the edges that start or end there.
        /// </summary>
        internal class JoinNode : IComparable
        {
            public Point2d pt;
            public LinkList<JoinEdge> edges = new LinkList<JoinEdge>();

            public JoinNode()
            {
            }

            /// <summary>
            /// Shares n's edge list rather than building a new one, so an edge inserted through
            /// either node appears in both.
            /// </summary>
            public JoinNode(JoinNode n)
            {
                pt = n.pt;
                edges = n.edges;
            }

            public void Add(JoinEdge e, bool start)
            {
                pt = new Point2d(start ? e.l.Start : e.l.End);
                edges.Insert(null, e);
            }

            /// <summary>
            /// Points within 1e-6 compare as equal; otherwise Point2d's own ordering decides.
            /// </summary>
            public int CompareTo(object obj)
            {
                JoinNode n = obj as JoinNode;
                if (pt.Distance(n.pt) < 0.000001) return 0;
                return pt.CompareTo(n.pt);
            }
        }

        internal class JoinEdge
        {
            public Line2d l;
            public JoinNode start = null, end = null;
            /// <summary>
            /// Set once the edge has joined a chain; Compute and SelectNext skip used edges.
            /// </summary>
            public bool used = false;

            public JoinEdge(Line2d l)
            {
                this.l = new Line2d(l);
            }

            public JoinEdge(JoinEdge e)
            {
                l = new Line2d(e.l);
                start = new JoinNode(e.start);
                end = new JoinNode(e.end);
                used = e.used;
            }
        }


        LinkList<JoinEdge> edges = new LinkList<JoinEdge>();
        LinkList<JoinNode> nodes = new LinkList<JoinNode>();
        Region2d region = new Region2d();

        public void Add(Line2d l)
        {
            // Zero-length segments are ignored.
            if (l.Length <= 0) return;
            JoinEdge e = new JoinEdge(l);
            JoinNode s = new JoinNode(), f = new JoinNode();
            s.Add(e, true); f.Add(e, false);
            e.start = s; e.end = f;
            edges.Insert(null, e);
            nodes.Insert(null, s);
            nodes.Insert(null, f);
        }

        public Region2d Compute()
        {
            MergeNodes();
            // Each edge is removed from the list as it is visited, and edges already consumed by
            // an earlier chain are skipped.
            while (edges.Count > 0)
            {
                JoinEdge e = edges.First.Data;
                edges.Erase(edges.First);
                if (e.used) continue;
                Join(e);
            }
            return region;
        }

        private void Join(JoinEdge e)
        {
            Poly2d poly = new Poly2d();
            while (e != null)
            {
                poly.Add(e.l);
                e.used = true;
                // The chain closes as soon as its current end returns within 1e-6 of its start.
                if (poly.Start.Distance(poly.End) <= 0.000001)
                {
                    poly.Closed = true;
                    break;
                }
                e = SelectNext(e);
            }
            // A chain that ends because SelectNext found no edge stays open and is discarded, but
            // its edges remain marked used.
            if (poly.EdgeCount > 0 && poly.Closed) region.Add(poly);
        }

        private JoinEdge SelectNext(JoinEdge e)
        {
            double a = Calc.NormalizeAngle(e.l.Angle + System.Math.PI);
            JoinEdge sel = null;
            double mindiff = 0.0;
            foreach (JoinEdge e1 in e.end.edges)
            {
                // Skips e's reverse twin (the same two nodes swapped), edges already used, and
                // edges that end rather than start at e's end node.
                if (e1.start == e.end && e1.end == e.start) continue;
                else if (e1.used == true) continue;
                else if (e1.start != e.end) continue;
                double a2 = e1.l.Angle;
                double diff = Calc.AngularDifferance(a, a2, Direction.CW);
                if (sel == null || diff < mindiff)
                {
                    mindiff = diff;
                    sel = e1;
                }
            }
            return sel;
        }

        private void MergeNodes()
        {
            // After sorting, each node absorbs every following node within 1e-6. The later node's
            // edges are repointed to it and appended to its list, the later node is erased, and n1
            // advances only when the next node is farther away.
            nodes.Sort();
            LinkListNode<JoinNode> n1 = nodes.First;
            while (n1 != null)
            {
                LinkListNode<JoinNode> n2 = n1.Next;
                if (n2 == null) return;
                if (n2.Data.pt.Distance(n1.Data.pt) < 0.000001)
                {
                    foreach(JoinEdge e in n2.Data.edges)
                    {
                        if(e.start==n2.Data) e.start=n1.Data;
                        else if(e.end==n2.Data) e.end=n1.Data;
                        n1.Data.edges.Insert(null, e);
                    }
                    nodes.Erase(n2);
                }
                else n1 = n1.Next;
            }
        }
    }
}
