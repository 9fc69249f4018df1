/*
 * Splits a region of polygon contours into y-monotone pieces, and optionally into smaller pieces
 * by further diagonals, using a half-edge graph built from the contours. PolyToDCEL turns each
 * contour into twin half-edges kept in angle-sorted rings around each node. ClassifyNodes labels
 * every node by its neighbours' heights and assigns chain sides. YMonotonizeFaces then sweeps the
 * nodes from top to bottom, adding diagonals to the same edge list. CollectFaces walks the rings
 * to read off the faces whose half-edges all lie in material, and Triangulate walks them again
 * after TriangulateMonotone adds more diagonals to each monotone face.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{

    public class Decompose2d
    {
        /// <summary>
        /// Coordinates are rounded to the number of decimals given by -log10 of this value, clamped
        /// at zero. For example, 1e-06 gives 6 decimals, and 1 or anything larger gives 0.
        /// </summary>
        public double RoundingAccuracy = 1e-06;

        /// <summary>
        /// Inserts node into the circular doubly linked ring headed by list and returns the ring's
        /// head. The ring is kept sorted by ascending Angle, with equal angles ordered longest
        /// first. An empty ring becomes node linked to itself. If node sorts before the head it
        /// becomes the new head. If the scan wraps all the way round, node is linked in before the
        /// head, which puts it at the tail, and the old head is returned.
        /// </summary>
        private TriEdge InsertionSort(TriEdge list, TriEdge node)
        {
            bool inserted = true;

            if (list == null)
            {
                node.Next = node;
                node.Prev = node;
                return node;
            }

            TriEdge f = list;
            double v = node.Angle;
            double w = f.Angle;
            // Advance past each edge with a smaller angle, or with the same angle and a greater
            // length. For example, with angles 0.1, 0.5 and 2.0, a new 0.7 stops at 2.0 and goes
            // between 0.5 and 2.0.
            while (v > w || ((v == w) && node.Length < f.Length))
            {
                f = f.Next;
                inserted = false;
                if (f == list)
                {
                    break;
                }
                w = f.Angle;
            }

            node.Prev = f.Prev;
            node.Next = f;
            f.Prev.Next = node;
            f.Prev = node;

            if (inserted)
                return node;

            return list;
        }

        /// <summary>
        /// Adds a pair of twin half-edges between from and to, both to edges and to the two nodes'
        /// angle rings. A contour edge also sets the contour links and marks only the from→to half
        /// as in material, so faces walked along reversed halves are dropped by CollectFaces. A
        /// diagonal marks both halves in material, so the faces on both of its sides can be kept.
        /// </summary>
        private void InsertEdge(TriNode from, TriNode to, bool diagonal, List<TriEdge> edges)
        {
            // Each half's angle is measured from its own source node, so the twins point in
            // opposite directions but share one length.
            TriEdge e1 = new TriEdge(from.Distance(to), from.Angle(to));
            TriEdge e2 = null;

            e2 = new TriEdge(from.Distance(to), to.Angle(from));

            e1.Twin = e2;
            e1.To = to;
            e1.Diagonal = diagonal;
            edges.Add(e1);

            e2.Twin = e1;
            e2.To = from;
            e2.Diagonal = diagonal;
            edges.Add(e2);

            if (!diagonal)
            {
                from.NextNode = to;
                to.PrevNode = from;
                e1.InMaterial = true;
                e2.InMaterial = false;
            }
            else
            {
                e1.InMaterial = true;
                e2.InMaterial = true;
            }

            // Putting each half into its source node's ring is what lets CollectFaces step from
            // one node's ring into the next.
            from.Edges = InsertionSort(from.Edges, e1);

            if (e2 != null)
                to.Edges = InsertionSort(to.Edges, e2);
        }


        /// <summary>
        /// Lists the faces of the half-edge graph whose half-edges are all in material, each as the
        /// sequence of nodes its walk reaches. Visited flags are reset first, so the method can be
        /// called again after more diagonals are added, as Triangulate does.
        /// </summary>
        private void CollectFaces(List<List<TriNode>> cntrs, List<TriNode> nodes, List<TriEdge> edges)
        {
            //erase visited flags in each edge
            int count = edges.Count;
            foreach (TriEdge x in edges)
            {
                TriEdge hedge = x;
                hedge.Visited = false;
            }

            foreach (TriEdge x in edges)
            {
                TriEdge hedge = x;
                if (!hedge.Visited)
                {
                    TriEdge first = hedge;
                    bool isInMaterial = true;

                    List<TriNode> cntr = new List<TriNode>();

                    TriEdge cur = hedge;
                    do
                    {
                        if (!cur.InMaterial)
                            isInMaterial = false;

                        cntr.Add(cur.To);

                        cur.Visited = true;
                        // Twin leaves the node just reached. Its Prev is the neighbouring outgoing
                        // edge in that node's angle order, and that edge continues the walk around
                        // the same face.
                        cur = cur.Twin.Prev;
                    }
                    while (cur != first);

                    // One half-edge outside material drops the whole face, which removes the faces
                    // traced along reversed contour halves.
                    if (isInMaterial)
                        cntrs.Add(cntr);
                }
            }
        }


        /// <summary>
        /// Converts one contour into nodes and closed-loop edges after rounding coordinates and
        /// dropping near-duplicate points. Contours left with fewer than 3 nodes add nothing to
        /// edges or nodestore. NodeIndex keeps the point's position in the original contour, so it
        /// can skip numbers.
        /// </summary>
        private void PolyToDCEL(Poly2d poly, List<TriEdge> edges, List<TriNode> nodestore, int contourindex)
        {

            // remove repeated vertices
            TriNode newn = null;
            TriNode ln = null;

            TriNode prev = null;

            List<TriNode> nodelist = new List<TriNode>();

            // With the default 1e-06, the log is -6 and negating it gives 6 decimals. Any value of
            // 1 or more gives 0 decimals after the Max clamp.
            int roundaccu = Math.Max(0, -(int)Math.Round(Math.Log(RoundingAccuracy, 10)));

            int cnt = poly.NodeCount;
            for (int i = 0; i < cnt; i++)
            {
                var pp = poly[i];
                newn = new TriNode(new Point2d(Math.Round(pp.x,roundaccu),Math.Round(pp.y,roundaccu)));
                newn.ContourIndex = contourindex;
                newn.NodeIndex = i;
                newn.Type = TriNodeType.Unknown;

                if (ln == null)
                {
                    ln = newn;
                    prev = newn;
                    nodelist.Add(newn);
                }
                else
                {
                    // Each point is compared against the last kept node. A run of points within
                    // 1e-6 of each other (squared distance below 1e-12) therefore collapses to its
                    // first point.
                    double dist = newn.SquaredDistance(ln);
                    if (dist >= 1e-12)
                    {
                        nodelist.Add(newn);
                        ln = newn;
                    }
                }
            }

            if (nodelist.Count > 2 && nodelist[0].SquaredDistance(nodelist[nodelist.Count - 1]) < 1e-12)
                // remove last node if it is nearly equal to the first
                nodelist.RemoveAt(nodelist.Count-1);

            // A loop needs three distinct points, and smaller contours are skipped without an
            // error.
            if (nodelist.Count < 3)
                return;
            
            cnt = nodelist.Count;
            // The modulo closes the loop with an edge from the last node back to the first.
            for (int i = 0; i < cnt; i++)
                InsertEdge(nodelist[i], nodelist[(i+1) % cnt], false, edges);

            nodestore.AddRange(nodelist);
        }


        /// <summary>
        /// Gives every node a type from the heights of its contour neighbours. It then walks each
        /// contour to set AbsoluteSide, which YMonotonizeFaces uses to route Regular nodes.
        /// </summary>
        private void ClassifyNodes(List<TriNode> arrnodes)
        {
            int aidx = -1;
            int cnt = arrnodes.Count;
            for (int i = 0; i < cnt; i++)
            {
                TriNode n = arrnodes[i];
                TriNode pn = n.PrevNode;
                TriNode nn = n.NextNode;

                var ve = (Point2d)nn - (Point2d)n;
                var vpe = (Point2d)pn - (Point2d)n;

                // Both neighbours are below, or the previous one is level and the next below, so n
                // is a local top. A turn angle over π from the previous to the next neighbour
                // gives Start. Otherwise a level previous neighbour gives Regular and anything
                // else gives Split.
                if (pn.y <= n.y && nn.y < n.y)
                {
                    // pn was tested before
                    double angle = vpe.AngleCCW(ve);
                    if (angle > Math.PI)
                    {
                        n.Type = TriNodeType.Start;
                        aidx = i;
                    }
                    else if (pn.y == n.y)
                    {
                        n.Type = TriNodeType.Regular;
                    }
                    else
                    {
                        n.Type = TriNodeType.Split;
                        aidx = i;
                    }

                }
                else if (pn.y >= n.y && nn.y > n.y)
                {
                    double angle = vpe.AngleCCW(ve);
                    if (angle > Math.PI)
                        n.Type = TriNodeType.End;
                    else if (pn.y == n.y)
                        n.Type = TriNodeType.Regular;
                    else
                        n.Type = TriNodeType.Merge;
                }
                else if (pn.y < n.y && nn.y == n.y && nn.x > n.x)
                {
                    n.Type = TriNodeType.Split;
                }
                else if (pn.y > n.y && nn.y == n.y && nn.x < n.x)
                {
                    n.Type = TriNodeType.Merge;
                }
                else
                {
                    n.Type = TriNodeType.Regular;
                }
            }

            TriNode startnode;
            Side currentSide;
            // Each contour is walked once, starting from the first Start or Split node in the list
            // whose side is still On, so contours without either type keep Side.On. The starting
            // node is Left. Every later node takes its side from the node before it: Left after a
            // Start or Split, Right after an End or Merge.
            foreach (TriNode n in arrnodes)
            {
                if ((n.Type == TriNodeType.Start || n.Type == TriNodeType.Split) && n.AbsoluteSide == Side.On)
                {
                    currentSide = Side.Left;
                    startnode = n;
                    TriNode cn = n;
                    do
                    {
                        cn.AbsoluteSide = currentSide;

                        if (cn.Type == TriNodeType.Split || cn.Type == TriNodeType.Start)
                            currentSide = Side.Left;
                        else if (cn.Type == TriNodeType.End || cn.Type == TriNodeType.Merge)
                            currentSide = Side.Right;

                        cn = cn.NextNode;
                    }
                    while (cn!=startnode);
                }
            }
        }

        /// <summary>
        /// Removes which from the sweep status list, and returns false when it was not there.
        /// </summary>
        private bool EraseFromList(LinkList<TriNode> list, TriNode which)
        {
            var item = list.Find(which);
            if (item==null)
                return false;

            list.Erase(item);
            return true;
        }

        /// <summary>
        /// Each status entry stands for the contour edge from that node to its NextNode. Returns
        /// the entry whose x from Calc.GetX at n's height is at most n.x and is the largest such x,
        /// or null if none qualifies. For example, with edges at x = 1, 4 and 7 and a node at x =
        /// 5, the edge at 4 is returned.
        /// </summary>
        private TriNode FindLeftEdge(LinkList<TriNode> tree, TriNode n)
        {
            TriNode res = null;
            double located = Double.NegativeInfinity;

            int c = tree.Count;

            double intx;
            foreach (TriNode edge in tree)
            {
                intx = Calc.GetX(edge, edge.NextNode, n.y);
                if (intx <= n.x && intx>located)
                {
                    res = edge;
                    located = intx;
                }
            }
            return res;
        }

        /// <summary>
        /// Defines the sweep order: higher y first, then smaller x, then the TriNodeType number.
        /// For example, (2,5) precedes (0,3), and (0,3) precedes (1,3). A negative result puts a
        /// first.
        /// </summary>
        private int CompareNode(TriNode a, TriNode b)
        {
            if (a.y == b.y)
            {
                int caseResult = a.x.CompareTo(b.x);
                if (caseResult != 0)
                {
                    return caseResult;
                }
                return ((int)a.Type - (int)b.Type);
            }
            return -a.y.CompareTo(b.y);
        }

        /// <summary>
        /// Sweeps the nodes from top to bottom, sorting the caller's list in place. Status list s
        /// holds the contour edges crossed by the sweep line, each carrying a helper node.
        /// Diagonals go from each Split node, and to each Merge helper that gets replaced. Each
        /// failed consistency check throws with its own number.
        /// </summary>
        private void YMonotonizeFaces(List<TriNode> nodes, List<TriEdge> edges)
        {
            LinkList<TriNode> s = new LinkList<TriNode>();

            // sort nodes to do handling
            nodes.Sort((TriNode a, TriNode b) =>
            {
                return CompareNode(a, b);
            }
            );

            string malf = "Decompose2d => invalid data or internal error";
            foreach (TriNode vertex in nodes)
            {
                TriNode helper;
                switch (vertex.Type)
                {
                    case TriNodeType.Start:
                        vertex.Helper = vertex;
                        s.AddLast(vertex);
                        break;
                    // The edge ending here starts at PrevNode. It leaves the status list after a
                    // diagonal to its helper if that helper is a Merge node.
                    case TriNodeType.End:
                        helper = vertex.PrevNode.Helper;
                        if (helper == null) throw new Exception(malf + " #1");
                        if (helper.Type == TriNodeType.Merge)
                            InsertEdge(vertex, vertex.PrevNode.Helper, true, edges);

                        if (!EraseFromList(s, vertex.PrevNode))
                            throw new Exception(malf + " #2");
                        break;
                    case TriNodeType.Regular:
                        // Left-side Regular nodes replace the edge above them with their own. All
                        // other Regular nodes, including those still marked On, only take over the
                        // helper of the edge to their left.
                        if (vertex.AbsoluteSide == Side.Left)
                        {
                            helper = vertex.PrevNode.Helper;
                            if (helper == null) throw new Exception(malf + " #3");
                            if (helper.Type == TriNodeType.Merge)
                                InsertEdge(vertex, vertex.PrevNode.Helper, true, edges);

                            if (!EraseFromList(s, vertex.PrevNode))
                                throw new Exception(malf + " #4");

                            vertex.Helper = vertex;
                            s.AddLast(vertex);
                        }
                        else
                        {
                            helper = FindLeftEdge(s, vertex);
                            if (helper == null) throw new Exception(malf + " #5");
                            if (helper.Helper.Type == TriNodeType.Merge)
                                InsertEdge(vertex, helper.Helper, true, edges);

                            helper.Helper = vertex;
                        }
                        break;
                    case TriNodeType.Split:
                        // A Split node always connects to the helper of the edge to its left, then
                        // becomes that helper and adds its own edge.
                        helper = FindLeftEdge(s, vertex);
                        if (helper == null) throw new Exception(malf + " #6");
                        InsertEdge(vertex, helper.Helper, true, edges);
                        helper.Helper = vertex;

                        s.AddLast(vertex);
                        vertex.Helper = vertex;
                        break;
                    case TriNodeType.Merge:
                        // A Merge node closes the edge from PrevNode, then becomes the helper of
                        // the edge to its left. It connects to any Merge helper it displaces on
                        // either side.
                        if (vertex.PrevNode.Helper.Type == TriNodeType.Merge)
                            InsertEdge(vertex, vertex.PrevNode.Helper, true, edges);

                        if (!EraseFromList(s, vertex.PrevNode))
                            throw new Exception(malf + " #7");

                        helper = FindLeftEdge(s, vertex);
                        if (helper == null) throw new Exception(malf + " #8");
                        if (helper.Helper.Type == TriNodeType.Merge)
                            InsertEdge(vertex, helper.Helper, true, edges);

                        helper.Helper = vertex;
                        break;
                    default:
                        throw new Exception("Decompose2d => Unknown vertex type when y monotonizing");
                }
            }
        }


        /// <summary>
        /// Builds the graph for all contours, numbering them in region order. The steps must run in
        /// this order: classification reads the contour links PolyToDCEL sets, and the sweep reads
        /// the resulting types and sides.
        /// </summary>
        private void YMonotonize(Region2d region, out List<TriEdge> edges, out List<TriNode> nodes)
        {
            edges = new List<TriEdge>();
            nodes = new List<TriNode>();

            int i=0;
            foreach (var poly in region.Polys)
            {
                PolyToDCEL(poly, edges, nodes, i++);
            }

            ClassifyNodes(nodes);

            YMonotonizeFaces(nodes, edges);
        }


        /// <summary>
        /// Turns each in-material face of the graph into a closed polygon of the new region, with
        /// vertices in face-walk order.
        /// </summary>
        private Region2d CollectRegion(List<TriEdge> edges, List<TriNode> nodes)
        {

            // now inner region is y-monotoned, no cross-edges now
            List<List<TriNode>> allpolys = new List<List<TriNode>>();
            CollectFaces(allpolys, nodes, edges);

            Region2d res = new Region2d();
            
            Poly2d p;
            foreach (List<TriNode> l in allpolys)
            {
                p = new Poly2d();
                foreach (TriNode t in l)
                {
                    p.Add(t);
                }
                p.Closed = true;

                res.AddRaw(p);
            }
            return res;
        }

        public Region2d YMonotonePieces(Region2d region)
        {
            List<TriEdge> edges;
            List<TriNode> nodes;

            YMonotonize(region, out edges, out nodes);

            return CollectRegion(edges, nodes);
        }

        /// <summary>
        /// After the monotone faces are collected, each one gets diagonals from TriangulateMonotone
        /// in the shared edge list, and the final face walk returns the faces those diagonals cut.
        /// AbsoluteSide is overwritten on the shared nodes, which matters no longer because the
        /// sweep has finished.
        /// </summary>
        public Region2d Triangulate(Region2d region)
        {
            List<TriEdge> edges;
            List<TriNode> nodes;

            YMonotonize(region, out edges, out nodes);


            // now inner region is y-monotoned, no cross-edges now
            List<List<TriNode>> allpolys = new List<List<TriNode>>();
            CollectFaces(allpolys, nodes, edges);

            foreach (List<TriNode> nodelist in allpolys)
            {
                TriangulateMonotone(edges, nodelist);
            }
            return CollectRegion(edges, nodes);
        }

        /// <summary>
        /// Adds diagonals inside one monotone face, given as its walked node list, and sorts that
        /// list in place. Nodes are split into two chains at the topmost and lowest node. They are
        /// then visited in sweep order with a stack of nodes still waiting for diagonals.
        /// </summary>
        private void TriangulateMonotone(List<TriEdge> edges, List<TriNode> nodes)
        {

            if (nodes.Count < 3)
                return;

            // find lowest and topmost node
            int lower = 0, upper = 0;
            int k = nodes.Count;
            for (int i = 1; i < k; i++)
            {
                if (CompareNode(nodes[i], nodes[lower]) > 0) lower = i;
                if (CompareNode(nodes[i], nodes[upper]) < 0) upper = i;
            }

            // point all nodes onto their right position into y-monotone contour
            {
                // Walking in face order from the top, nodes up to and including the lowest are
                // Left and the rest are Right. For example, with k = 5, upper = 1 and lower = 3,
                // indices 1, 2 and 3 are Left, and 4 and 0 are Right.
                int startnode = upper;
                Side currentSide = Side.Left;

                for (int i = 0; i < k; i++)
                {
                    nodes[startnode].AbsoluteSide = currentSide;

                    if (startnode == lower)
                        currentSide = Side.Right;

                    startnode = (startnode + 1) % k;
                }
            }

            nodes.Sort((TriNode a, TriNode b) =>
{
    return CompareNode(a, b);
}
		);


            Stack<TriNode> s = new Stack<TriNode>();
            s.Push(nodes[0]);
            s.Push(nodes[1]);


            // The lowest node, nodes[k - 1], is handled after the loop.
            for (int i = 2; i < k - 1; i++)
            {
                // On the opposite chain, the current node connects to every stacked node except
                // the bottom one. The stack then restarts with the previous node and the current
                // node.
                if (nodes[i].AbsoluteSide != s.Peek().AbsoluteSide)
                {
                    while (s.Count > 1)
                    {
                        TriNode last = s.Pop();
                        InsertEdge(nodes[i], last, true, edges);
                    }
                    s.Clear();
                    s.Push(nodes[i - 1]);
                    s.Push(nodes[i]);
                }
                else
                {
                    // On the same chain, popping continues while the popped node's Side against
                    // the line from the current node to the next stacked node equals its chain
                    // side. Each node popped inside the loop gets a diagonal, and the last popped
                    // node goes back under the current one.
                    TriNode last = s.Pop();
                    while (s.Count > 0 && last.Side(nodes[i], s.Peek(), 0) == last.AbsoluteSide)
                    {
                        last = s.Pop();
                        InsertEdge(nodes[i], last, true, edges);
                    }
                    s.Push(last);
                    s.Push(nodes[i]);
                }
            }

            if (s.Count > 0)
                s.Pop(); // pop left begin

            // The lowest node connects to every remaining stacked node except the bottom one.
            TriNode lastnode = nodes[k - 1];
            while (s.Count > 1)
                InsertEdge(lastnode, s.Pop(), true, edges);
        }

        /// <summary>
        /// A half-edge whose Next and Prev link the angle-sorted ring of half-edges leaving the
        /// same node. To is the node it points at and Twin is its reverse half. Visited is scratch
        /// state for CollectFaces.
        /// </summary>
        private class TriEdge
        {
            public TriNode To;         // Incident node
            public TriEdge Next;       // next edge
            public TriEdge Prev;       // prev edge
            public TriEdge Twin;       // twin of the arc 
            public bool Diagonal; // arc that was appended later
            public double Length;      // length of arc
            public double Angle;       // angle of arc
            public bool Visited;
            public bool InMaterial;

            public TriEdge(double length, double angle)
            {
                Twin = null;
                To = null;
                Next = Prev = null;
                Length = length;
                Angle = angle;
            }
        }

        /// <summary>
        /// A contour point carrying its contour neighbours, the head of its outgoing half-edge
        /// ring, its sweep type and its chain side. Helper is set while the node's edge to NextNode
        /// sits in the sweep status list. An AbsoluteSide of On means no side has been assigned.
        /// </summary>
        private class TriNode : Point2d
        {
            public TriNode NextNode;
            public TriNode PrevNode;
            public TriNode Helper;
            public TriEdge Edges;
            public TriNodeType Type;
            public int ContourIndex;
            public int NodeIndex;
            public Side AbsoluteSide = Side.On;


            public TriNode(Point2d srcpt)
                : base(srcpt)
            {
                Helper = null;
                Edges = null;
                AbsoluteSide = Side.On;
            }

            public override string ToString()
            {
                return "["+ Type + "]  cntr="+ContourIndex+" nidx="+NodeIndex+" ["+base.ToString()+"]";
            }
        }

        /// <summary>
        /// The numbering matters, because CompareNode uses it to order coincident nodes, with Start
        /// first and End last.
        /// </summary>
        private enum TriNodeType
        {
            Unknown = 0,
            Start = 1,
            Split = 2,
            Regular = 3,
            Merge = 4,
            End = 5,
        }
    }

}
