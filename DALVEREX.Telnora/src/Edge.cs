/*
 * Directed records of a quad-edge. The four records of one QuadEdge, indexed 0 to 3, stand for an
 * edge, its dual a quarter turn on, the reversed edge and the reversed dual. Rot, InvRot and Sym
 * move between them by index arithmetic modulo 4, and next holds the ONext ring around the origin.
 * Every other traversal is composed from these, and Splice is the single operation that joins or
 * separates rings.
 */
namespace DALVEREX.Telnora
{
    public class Edge
    {
        public QuadEdge qedge;
        public Edge next;
        public Point2d pt;
        public int idx;
        /// <summary>
        /// Position of this record in the owner's edge list.
        /// </summary>
        public LinkListNode<Edge> node;

        public Edge Rot()
        {
            int r = idx;
            // Adds one modulo 4, so index 3 wraps to 0.
            r = r < 3 ? r + 1 : r - 3;
            return qedge.edges[r];
        }

        public Edge InvRot()
        {
            int r = idx;
            r = r > 0 ? r - 1 : r + 3;
            return qedge.edges[r];
        }

        public Edge Sym()
        {
            int r = idx;
            // Adds two modulo 4, pairing 0 with 2 and 1 with 3.
            r = r < 2 ? r + 2 : r - 2;
            return qedge.edges[r];
        }

        public Edge ONext()
        {
            return next;
        }

        public Edge OPrev()
        {
            return Rot().ONext().Rot();
        }

        public Edge DNext()
        {
            return Sym().ONext().Sym();
        }

        public Edge DPrev()
        {
            return InvRot().ONext().InvRot();
        }

        public Edge LNext()
        {
            return InvRot().ONext().Rot();
        }

        public Edge LPrev()
        {
            return ONext().Sym();
        }

        public Edge RNext()
        {
            return Rot().ONext().InvRot();
        }

        public Edge RPrev()
        {
            return Sym().ONext();
        }

        /// <summary>
        /// Builds a new Point2d from pt, whereas Org2d returns pt itself.
        /// </summary>
        public Point2d Org()
        {
            return new Point2d(pt);
        }

        public Point2d Dest()
        {
            return Sym().Org();
        }

        public Point2d Org2d()
        {
            return pt;
        }

        public Point2d Dest2d()
        {
            return Sym().Org2d();
        }

        /// <summary>
        /// Sets the origin of this record and of its Sym, which gives the edge both endpoints.
        /// </summary>
        public void EndPoints(Point2d or, Point2d de)
        {
            pt = or;
            Sym().pt = de;
        }

        public static Edge MakeEdge()
        {
            QuadEdge q = new QuadEdge();
            return q.edges[0];
        }

        public static void DeleteEdge(Edge e)
        {
            Splice(e, e.OPrev());
            Splice(e.Sym(), e.Sym().OPrev());
        }

        /// <summary>
        /// Exchanges the ONext links of a and b and of their dual records. This merges two separate
        /// origin rings into one or splits one ring into two, and a second call with the same
        /// arguments undoes the first.
        /// </summary>
        public static void Splice(Edge a, Edge b)
        {
            Edge alpha = a.ONext().Rot();
            Edge beta = b.ONext().Rot();
            Edge t2 = b.ONext();
            Edge t1 = a.ONext();
            Edge t3 = beta.ONext();
            Edge t4 = alpha.ONext();
            a.next = t2;
            b.next = t1;
            alpha.next = t3;
            beta.next = t4;
        }
    }
}
