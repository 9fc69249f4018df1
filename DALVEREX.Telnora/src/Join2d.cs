using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Class to compute the result of polyline joining.
    /// </summary>
    public class Join2d
    {
        /// <summary>
        /// Add a region to be joined.
        /// </summary>
        /// <param name="r">Region to add.</param>
        public void Add(Region2d r)
        {
            for (int i = 0; i < r.Count; i++) Add(r[i]);
        }

        /// <summary>
        /// Add an arc to be joined.
        /// </summary>
        /// <param name="a">Arc to add.</param>
        public void Add(Arc2d a)
        {
            // Lines and arcs are wrapped as single-segment polylines so every edge holds a Poly2d.
            Poly2d p = new Poly2d();
            p.Add(a);
            Add(p);
        }

        /// <summary>
        /// Add a line to be joined.
        /// </summary>
        /// <param name="l">Line to add.</param>
        public void Add(Line2d l)
        {
            Poly2d p = new Poly2d();
            p.Add(l);
            Add(p);
        }

        /// <summary>
        /// Add a polyline to be joined.
        /// </summary>
        /// <param name="p">Polyline to add.</param>
        public void Add(Poly2d p)
        {
            // Polylines with zero or negative Length add no edge.
            if (p.Length <= 0) return;
            // create nodes and edge, add to lists
            JoinEdge e = new JoinEdge(p);
            // Each polyline gets its own two end nodes. Ends that coincide exactly with ends of
            // other polylines are merged later in MergeNodes.
            JoinNode sn = new JoinNode();
            JoinNode en = new JoinNode();
            // add nodes to edge
            sn.Add(e, true);
            en.Add(e, false);
            // make link from edge to nodes
            e.start = sn;
            e.end = en;
            // add to member lists
            edges.Insert(null, e);
            nodes.Insert(null, sn);
            nodes.Insert(null, en);
        }

        /// <summary>
        /// Calculate the results of joining the polylines added.
        /// </summary>
        /// <param name="_joindist">Maximum join distance.</param>
        /// <returns>The resulting joined polylines.</returns>
        public Region2d Compute(double _joindist)
        {
            // save join distance and square of it
            joindist = _joindist;
            // Kept squared so it can be compared with squared distances without square roots.
            joindistsqr = joindist * joindist;
            // remove overlapped nodes
            MergeNodes();
            // place nodes in kd-tree
            if (joindist > 0)
            {
                // MergeNodes has already run, so only merged nodes go in the tree. With a join
                // distance of 0 the tree stays empty and only exactly coincident ends join.
                foreach (JoinNode nn in nodes)
                {
                    kd.Insert(nn);
                }
            }
            // join all edges
            JoinEdge edge;
            while (edges.Count > 0)
            {
                // Edges already consumed by an earlier chain are still in the list and are skipped
                // through their used flag.
                edge = edges.First.Data;
                edges.Erase(edges.First);
                // next if this edge is already used
                if (edge.used) continue;
                // set start node visited to true to start join chain
                edge.used = true;
                // Marking the start lets the chain recognise a return to its own start as a closed
                // loop.
                edge.start.visited = true;
                Join(edge);
            }
            return region;
        }

        private void Join(JoinEdge e)
        {
            // Closed polylines are output as a copy and never chained with others.
            if (e.pl.Closed)
            {
                // closed loop, add as region
                Poly2d p = new Poly2d(e.pl);
                region.Add(p);
            }
            else
            {
                // start chain
                LinkList<JoinEdge> visited = new LinkList<JoinEdge>();
                visited.Insert(null, e);
                JoinNode next_node = visited.Last.Data.end;
                next_node.visited = true;
                while (e != null)
                {
                    e = SelectNext(e, next_node);
                    // select next or try next chain
                    if (e == null)
                    {
                        // When the forward end is a dead end, the chain tries to grow from the
                        // start of its first edge instead. It is then reversed so growth continues
                        // at the tail.
                        e = SelectNext(visited.First.Data, visited.First.Data.start);
                        if (e != null)
                        {
                            // reverse chain
                            visited.Reverse();
                            // Every edge's nodes are swapped and its polyline reversed, so start
                            // and end keep following the chain direction.
                            for (LinkListNode<JoinEdge> it = visited.First; it != null; it = it.Next)
                            {
                                JoinNode sn = it.Data.start;
                                it.Data.start = it.Data.end;
                                it.Data.end = sn;
                                it.Data.pl.Reverse();
                            }
                            next_node = visited.Last.Data.end;
                        }
                    }

                    // break if no next
                    if (e == null) break;

                    // determine if we need to reverse the edge and add it
                    Point2d e2n = new Point2d(next_node.X, next_node.Y);
                    // An edge can be reached at either end. It is flipped so that its start is the
                    // end nearer next_node.
                    double s = e.pl.Start.SquaredDistance(e2n);
                    double en = e.pl.End.SquaredDistance(e2n);
                    if (en < s)
                    {
                        // swap start and end of edge
                        JoinNode sn = e.start;
                        e.start = e.end;
                        e.end = sn;
                        e.pl.Reverse();
                    }
                    // add to visited
                    visited.Insert(null, e);
                    e.used = true;

                    // update next node
                    next_node = visited.Last.Data.end;

                    // loop has closed
                    visited.Last.Data.start.visited = true;

                    // Reaching a visited node means the chain met its start or itself, so the
                    // collected edges are written out.
                    if (next_node.visited)
                    {
                        // finalize edges
                        region.Add(AddVisitedEdges(visited));

                        // get last edge
                        e = visited.Count > 0 ? visited.Last.Data : null;
                        if (e != null) next_node = e.end;
                    }
                    else next_node.visited = true;
                }

                // finalize edges
                if (visited.Count > 0) region.Add(AddVisitedEdges(visited));
            }
        }

        private Poly2d AddVisitedEdges(LinkList<JoinEdge> visited)
        {
            // finalize first edge
            Poly2d o = new Poly2d();
            // Edges are taken from the tail and each is reversed, so the output runs backwards
            // along the chain.
            LinkListNode<JoinEdge> f = visited.Last;
            visited.Erase(f);
            AddToPoly(o, f.Data);
            // just take the visited edges(not closed)
            while (f != null)
            {
                if (o.Start.SquaredDistance(o.End) == 0)
                {
                    break;
                }
                f = visited.Last;
                if (f == null) break;
                visited.Erase(f);
                AddToPoly(o, f.Data);
            }
            // Ends within the join distance, inclusive, make the polyline closed.
            if (o.Start.SquaredDistance(o.End) <= joindistsqr)
            {
                o.Pop();
                o.Closed = true;
            }
            return o;
        }

        private void AddToPoly(Poly2d pl, JoinEdge e)
        {
            Poly2d p = new Poly2d(e.pl);
            p.Reverse();
            pl.Add(p);
        }

        private JoinEdge SelectNext(JoinEdge e, JoinNode next_node)
        {
            LinkList<JoinEdge> next_edges = new LinkList<JoinEdge>();
            // create list of unused edges
            foreach (object ne in next_node.edges)
            {
                JoinEdge pe = (JoinEdge)ne;
                if (!pe.used) next_edges.AddLast(pe);
            }

            // if there is another edge at this node, return it
            JoinEdge ret = SelectNext(e, next_node, next_edges);

            // try to find another node that is under the max join distance
            if (joindist > 0 && ret == null && next_node.edges.Count <= 1)
            {
                // Gaps are bridged only at a dead end, a node with at most one edge. The query is
                // a square of half-width joindist, so diagonal neighbours up to joindist·√2 away
                // qualify; for example, 1.41 when joindist is 1.
                List<JoinNode> nbors = new List<JoinNode>();
                kd.GetRange(next_node.X - joindist, next_node.Y - joindist, 
                    next_node.X + joindist, next_node.Y + joindist, ref nbors);
                if (nbors.Count > 0)
                {
                    // add unused edges from neighbor nodes
                    next_edges.Clear();
                    foreach (JoinNode nn in nbors)
                    {
                        foreach (object ne in nn.edges)
                        {
                            JoinEdge pe = (JoinEdge)ne;
                            if (!pe.used) next_edges.AddLast(pe);
                        }
                    }
                    // get match
                    ret = SelectNext(e, next_node, next_edges);
                }
            }
            return ret;
        }

        private JoinEdge SelectNext(JoinEdge e, JoinNode next_node, LinkList<JoinEdge> edges)
        {
            // Leaving through the edge's start uses the first arc's start tangent turned by π.
            // Otherwise the last arc's end tangent is used.
            Arc2d a1 = e.pl.Arc(0);
            Arc2d a2 = e.pl.Arc(e.pl.EdgeCount - 1);
            // determine exit tangent
            double t1 = e.start == next_node ? a1.StartTangent - Math.PI : a2.EndTangent;
            Point2d p1 = (e.start == next_node) ? a1.Start : a2.End;
            // Only lifts negative angles into range; it does not reduce angles of 2π or more.
            for (; t1 < 0; t1 += 2 * Math.PI) { }
            JoinEdge ret = null;
            double min = 0;

            foreach (JoinEdge ne in edges)
            {
                // determine approach tangent for this edge
                Arc2d na1 = ne.pl.Arc(0);
                Arc2d na2 = ne.pl.Arc(ne.pl.EdgeCount - 1);
                // determine distance to start of next
                double nd1 = na1.Start.SquaredDistance(p1);
                // determine distance to end of next
                double nd2 = na2.End.SquaredDistance(p1);
                // determine correct approach tangent
                double t2 = nd1 <= nd2 ? na1.StartTangent : na2.EndTangent - Math.PI;
                // Each candidate is entered at its end nearer p1. Entering at its end flips that
                // end's tangent by π.
                for (; t2 < 0; t2 += 2 * Math.PI) { }
                // determine angular diff between exit tangent and next approach tangent
                double d = Calc.AngularDifferance(t1, t2, Direction.CW);
                // The smallest clockwise turn from the exit tangent wins, so a straight
                // continuation scores 0. On a tie the earlier candidate is kept.
                if (ret == null || d < min)
                {
                    min = d;
                    ret = ne;
                }
            }
            return ret;
        }

        private void MergeNodes()
        {
            // Sorting by y, then x, puts identical positions next to each other, so one pass
            // merges them. Only exact equality counts.
            nodes.Sort();
            for (LinkListNode<JoinNode> n1 = nodes.First; n1 != null; )
            {
                LinkListNode<JoinNode> n2 = n1.Next;
                if (n2 == null) break;
                // n1 is not advanced after a merge, so a third coincident node is merged into it
                // too.
                if (n2.Data.CompareTo(n1.Data) == 0)
                {
                    // move edges from node2 to node1
                    foreach (JoinEdge e in n2.Data.edges)
                    {
                        if (e.start == n2.Data) e.start = n1.Data;
                        else if (e.end == n2.Data) e.end = n1.Data;
                        n1.Data.edges.Insert(null, e);
                    }
                    // erase duff node
                    nodes.Erase(n2);
                }
                else n1 = n1.Next;
            }
        }

        private LinkList<JoinEdge> edges = new LinkList<JoinEdge>();
        private LinkList<JoinNode> nodes = new LinkList<JoinNode>();
        private KDTree2d<JoinNode> kd = new KDTree2d<JoinNode>();
        private Region2d region = new Region2d();
        private double joindist;
        private double joindistsqr;

        internal class JoinNode : IPosition2d, IComparable
        {
            private double x;
            private double y;

            public JoinNode() { }

            public JoinNode(JoinNode n)
            {
                x = n.x;
                y = n.y;
                visited = n.visited;
                edges = n.edges;
            }

            public void Add(JoinEdge e, bool start)
            {
                // The node takes its position from the polyline's start or end.
                x = start ? e.pl.Start.x : e.pl.End.x;
                y = start ? e.pl.Start.y : e.pl.End.y;
                edges.Insert(null, e);
            }

            #region IPosition2d Members

            public double X { get { return x; } }

            public double Y { get { return y; } }

            #endregion

            #region IComparable Members

            public int CompareTo(object obj)
            {
                JoinNode p = obj as JoinNode;
                // Orders by y first, then by x, matching the sort MergeNodes relies on.
                if (y < p.y) return -1;
                else if (y > p.y) return 1;
                else if (x < p.x) return -1;
                else if (x > p.x) return 1;
                else return 0;
            }

            #endregion

            public LinkList<JoinEdge> edges = new LinkList<JoinEdge>();
            public bool visited = false;
        }

        internal class JoinEdge
        {
            public JoinEdge(Poly2d _pl)
            {
                pl = _pl;
            }

            public JoinEdge(JoinEdge e)
            {
                pl = new Poly2d(e.pl);
                start = new JoinNode(e.start);
                end = new JoinNode(e.end);
                used = e.used;
            }

            public Poly2d pl;
            public JoinNode start = null;
            public JoinNode end = null;
            public bool used = false;
        }
    }
}
