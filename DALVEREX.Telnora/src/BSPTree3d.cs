using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using Color = System.Drawing.Color;
using System.Xml.Serialization;

namespace DALVEREX.Telnora
{
    public class BSPTree3d
    {
        public Plane3d Partition;
        public List<Poly3d> Coincident;
        public BSPTree3d Left;
        public BSPTree3d Right;

        public int Count
        {
            get
            {
                int count = 1;
                if (Left != null)
                    count += Left.Count;
                if (Right != null)
                    count += Right.Count;
                return count;     
            }
        }
        public int Depth
        {
            get
            {
                int d1 = 0, d2 = 0;
                if (Left != null)
                    d1 = Left.Depth;
                if (Right != null)
                    d2 = Right.Depth;
                return (1 + Math.Max(d2, d1));
            }
        }

        /// <summary>
        /// The first polygon's plane becomes the partition. Polygons lying in that plane stay at
        /// this node, and polygons that cross it are split so that each child list holds only one
        /// side. An empty list returns null, which marks an empty subtree.
        /// </summary>
        public static BSPTree3d Build(List<Poly3d> polys)
        {
            if (polys.Count == 0)
                return null;
            BSPTree3d node = new BSPTree3d();
            node.Partition = polys[0].Plane;
            node.Coincident = new List<Poly3d>();

            List<Poly3d> inside = new List<Poly3d>();
            List<Poly3d> outside = new List<Poly3d>();

            foreach (Poly3d ply in polys)
            {
                PolyClass cls = Classify(ply, node.Partition);
                switch (cls)
                {
                    case PolyClass.Inside:
                        inside.Add(ply);
                        break;
                    case PolyClass.Outside:
                        outside.Add(ply);
                        break;
                    case PolyClass.Coincident:
                        node.Coincident.Add(ply);
                        break;
                    case PolyClass.Spanning:
                        Poly3d back, front;
                        // The out arguments are passed as (front, back) but Split declares them
                        // (back, front), so "front" receives the Left-side pieces and goes to
                        // inside, in line with Classify. Pieces with fewer than three points after
                        // splitting are dropped.
                        Split(ply, node.Partition, out front, out back);
                        if (front.Points.Count >= 3)
                            inside.Add(front);
                        if (back.Points.Count >= 3)
                            outside.Add(back);
                        break;
                    default:
                        break;
                }
            }
            BSPTree3d L = Build(inside);
            if (L != null)
                node.Left = L;
            BSPTree3d R = Build(outside);
            if (R != null)
                node.Right = R;
            return node;
        }

        static List<Poly3d> Invert(List<Poly3d> inpolys)
        {
            List<Poly3d> outpolys = new List<Poly3d>();
            foreach (Poly3d ply in inpolys)
            {
                Poly3d p = new Poly3d(ply);
                p.Reverse();
                outpolys.Add(p);
            }
            return outpolys;
        }
        /// <summary>
        /// The result keeps the parts of m2 that lie inside the m1 tree and the parts of m1 inside
        /// the m2 tree. Both inputs must be closed solids whose winding matches the plane
        /// orientation.
        /// </summary>
        public static List<Poly3d> Intersect(List<Poly3d> m1, List<Poly3d> m2)
        {
            List<Poly3d> res = new List<Poly3d>();
            BSPTree3d t1 = BSPTree3d.Build(m1);
            BSPTree3d t2 = BSPTree3d.Build(m2);
            BSPTree3d.CollectInside(t1, m2, res);
            BSPTree3d.CollectInside(t2, m1, res);            
            return res;
        }
        public static void Intersect(List<Poly3d> m1, List<Poly3d> m2, out List<Poly3d> from1, out List<Poly3d> from2)
        {
            from1 = new List<Poly3d>();
            from2 = new List<Poly3d>();
            BSPTree3d t1 = BSPTree3d.Build(m1);
            BSPTree3d t2 = BSPTree3d.Build(m2);
            BSPTree3d.CollectInside(t1, m2, from1);
            BSPTree3d.CollectInside(t2, m1, from2);
        }
        /// <summary>
        /// Inverting the second solid turns its inside into its outside, so A minus B becomes A
        /// intersected with the complement of B.
        /// </summary>
        public static List<Poly3d> Subtract(List<Poly3d> subtractfrom, List<Poly3d> subtractwith)
        {
            return BSPTree3d.Intersect(subtractfrom, BSPTree3d.Invert(subtractwith));
        }
        public static void Subtract(List<Poly3d> subtractfrom, List<Poly3d> subtractwith,
                                     out List<Poly3d> from1, out List<Poly3d> from2)
        {
            BSPTree3d.Intersect(subtractfrom, BSPTree3d.Invert(subtractwith), out from1, out from2);
        }
        /// <summary>
        /// This uses De Morgan's law: A union B equals the complement of (complement A intersected
        /// with complement B).
        /// </summary>
        public static List<Poly3d> Union(List<Poly3d> m1, List<Poly3d> m2)
        {
            List<Poly3d> neg1 = BSPTree3d.Invert(m1);
            List<Poly3d> neg2 = BSPTree3d.Invert(m2);

            return BSPTree3d.Invert(Intersect(neg1, neg2));
        }
        public static void Union(List<Poly3d> m1, List<Poly3d> m2,
                                   out List<Poly3d> from1, out List<Poly3d> from2)
        {
            List<Poly3d> neg1 = BSPTree3d.Invert(m1);
            List<Poly3d> neg2 = BSPTree3d.Invert(m2);
            BSPTree3d.Intersect(neg1, neg2, out from1, out from2);
            from1 = BSPTree3d.Invert(from1);
            from2 = BSPTree3d.Invert(from2);
        }

        /// <summary>
        /// Polygons that reach a missing Left child are kept as inside. Polygons that reach a
        /// missing Right child are dropped as outside. Coincident polygons are always dropped, so
        /// faces shared by both solids vanish from the result.
        /// </summary>
        public static void CollectInside(BSPTree3d bsp, List<Poly3d> plys, List<Poly3d> result)
        {
            List<Poly3d> inside = new List<Poly3d>();
            List<Poly3d> outside = new List<Poly3d>();
            foreach (Poly3d ply in plys)
            {
                PolyClass cls = BSPTree3d.Classify(ply, bsp.Partition);
                switch (cls)
                {
                    case PolyClass.Inside:
                        inside.Add(ply);
                        break;
                    case PolyClass.Outside:
                        outside.Add(ply);
                        break;
                    case PolyClass.Spanning:
                        Poly3d back, front;
                        BSPTree3d.Split(ply, bsp.Partition, out front, out back);
                        if (front.Points.Count >= 3)
                            inside.Add(front);
                        if (back.Points.Count >= 3)
                            outside.Add(back);
                        break;
                    case PolyClass.Coincident:
                        break;
                    default:
                        break;
                }
            }
            if (inside.Count > 0)
            {
                if (bsp.Left == null)
                {
                    foreach (Poly3d ply in inside)
                        result.Add(ply);
                }
                else
                {
                    BSPTree3d.CollectInside(bsp.Left, inside, result);
                }
            }
            if (outside.Count > 0)
            {
                if (bsp.Right == null)
                    return;
                BSPTree3d.CollectInside(bsp.Right, outside, result);
            }
        }

        private enum PolyClass
        {
            None,
            Coincident,
            Inside,
            Outside,
            Spanning
        }

        /// <summary>
        /// The loop starts at the first vertex that is not on the plane, so the starting side is
        /// known. If every vertex is coincident, both outputs are the input polygon itself rather
        /// than a copy.
        /// </summary>
        static void Split(Poly3d pl, Plane3d plane, out Poly3d back, out Poly3d front)
        {
            back = new Poly3d();
            front = new Poly3d();
            back.Closed = true; front.Closed = true;
            if (pl.Points.Count <= 1)
                return;
            int n = 0;
            Side side = plane.Side(pl[n], 0.000001);
            while (side == Side.Coincident)
            {
                n = n + 1;
                if (n >= pl.Points.Count)
                {
                    back = pl;
                    front = pl;
                    return;
                }
                side = plane.Side(pl[n], 0.000001);
            }
            for (int i = 0; i < pl.Points.Count; i++)
            {
                int j = (n + 1) % pl.Points.Count;
                Point3d pi = pl.Points[n];
                Point3d pj = pl.Points[j];
                Side sidej = plane.Side(pj, 0.000001);
                Point3d pi2;
                // At a sign change the crossing point is added to both pieces, closing the old
                // side and opening the new one. Vertices on the plane go to the current side.
                if (sidej != Side.Coincident && sidej != side && Intersect3d.PlaneLine(plane, new Line3d(pi, pj), out pi2))
                {
                    AddPointOnSide(pi2, back, front, side);
                    side = sidej;
                    AddPointOnSide(pi2, back, front, side);
                }
                AddPointOnSide(pj, back, front, side);
                n = j;
            }
        }

        /// <summary>
        /// A point within 0.001 of the previous point on the same side is skipped, which stops a
        /// crossing point that lands on a vertex from being added twice.
        /// </summary>
        static void AddPointOnSide(Point3d pt, Poly3d back, Poly3d front, Side side)
        {
            if (side == Side.Left)
            {
                if (back.Points.Count > 0
                    && back[back.Points.Count - 1].Distance(pt) < 0.001)
                    return;
                back.Add(pt);
            }
            else if (side == Side.Right)
            {
                if (front.Points.Count >0 
                    && front[front.Points.Count - 1].Distance(pt) < 0.001)
                    return;
                front.Add(pt);
            }
            else
                throw new Exception("Invalid side in AddPointOnSide");
        }

        /// <summary>
        /// Bit 1 marks a vertex on the Left and bit 2 a vertex on the Right. If no bits are set,
        /// every vertex lies within 1e-6 of the plane.
        /// </summary>
        static PolyClass Classify(Poly3d ply, Plane3d partition)
        {
            int flags = 0;
            foreach (Point3d p in ply.Points)
            {
                Side s = partition.Side(p, 0.000001);
                if (s == Side.Left)
                    flags |= 1;
                else if (s == Side.Right)
                    flags |= 2;
                if (flags == 3)
                    break;
            }
            switch (flags)
            {
                case (0):
                    return BSPTree3d.PolyClass.Coincident;
                case (1):
                    return BSPTree3d.PolyClass.Inside;
                case (2):
                    return BSPTree3d.PolyClass.Outside;
                case (3):
                    return BSPTree3d.PolyClass.Spanning;
                default:
                    return BSPTree3d.PolyClass.None;
            }
        }

        public BSPTree3d()
        {
        }
    }
}
