/*
 * Computes convex hulls of 2D points in two ways. Melkman and MelkmanPoly run the same deque pass
 * over a polygon's vertices in their stored order; the first returns hull indices into the input
 * and the second returns a new Poly2d of those vertices. GrahamScan and GrahamScanPoly pick a base
 * point, sort the rest by angle around it and keep a stack of hull points. The Poly variant merges
 * two lists first and returns a closed polygon. Every method decides turns by comparing
 * Point2d.Side with Side.Right.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DALVEREX.Telnora
{
    public static class ConvexHull2d
    {
        /// <summary>
        /// Dq is a deque held in 2m + 1 slots, starting near the middle. Each end moves outward by
        /// one per push, at most m - 3 times, so the indices stay within 1 to 2m - 2. After each
        /// step both ends hold the newest hull vertex. At least three nodes are needed because
        /// V[0], V[1] and V[2] are read directly.
        /// </summary>
        public static int[] Melkman(Poly2d V)
        {
            Side RIGHT = Side.Right;
            int m = V.NodeCount;

            int[] Dq = new int[2 * m + 1];
            int bot0 = m - 2;
            int top0 = bot0 + 3;
            Dq[bot0] = Dq[top0] = 2;
            // Orders vertices 0 and 1 by the side of edge 0→1 on which vertex 2 lies, which fixes
            // one orientation for the deque.
            if (V[2].Side(V[0], V[1], 0) == RIGHT)
            {
                Dq[bot0 + 1] = 0;
                Dq[bot0 + 2] = 1;
            }
            else
            {
                Dq[bot0 + 1] = 1;
                Dq[bot0 + 2] = 0;
            }

            int i = 3;
            while (i < m)
            {
                // A vertex to the right of both the bottom edge and the top edge lies inside the
                // current hull and is skipped. Otherwise each end pops until the vertex is to the
                // right of its end edge, and then the vertex is pushed at both ends.
                if (V[i].Side(V[Dq[bot0]], V[Dq[bot0 + 1]], 0) == RIGHT	&& V[i].Side(V[Dq[top0 - 1]], V[Dq[top0]], 0) == RIGHT)
                {
                    i++;
                    continue;
                }
                while (!(V[i].Side(V[Dq[bot0]], V[Dq[bot0 + 1]], 0) == RIGHT))
                    bot0++;
                Dq[--bot0] = i;
                while (!(V[i].Side(V[Dq[top0 - 1]], V[Dq[top0]], 0) == RIGHT))
                    top0--;
                Dq[++top0] = i;
                i++;
            }

            // Copy the points
            int[] points = new int[top0 - bot0];
            // Copies the top0 - bot0 entries from Dq[bot0 + 1] through Dq[top0], leaving out
            // Dq[bot0] because it repeats Dq[top0].
            for (i = 1; !(i > top0 - bot0); i++)
                points[i - 1] = Dq[bot0 + i];

            return points;
        }

        /// <summary>
        /// Runs the same pass as Melkman but returns the hull vertices, taken from V.Points, as a
        /// Poly2d.
        /// </summary>
        public static Poly2d MelkmanPoly(Poly2d V)
        {
            Side RIGHT = Side.Right;
            int m = V.NodeCount;

            int[] Dq = new int[2 * m + 1];
            int bot0 = m - 2;
            int top0 = bot0 + 3;
            Dq[bot0] = Dq[top0] = 2;
            if (V[2].Side(V[0], V[1], 0) == RIGHT)
            {
                Dq[bot0 + 1] = 0;
                Dq[bot0 + 2] = 1;
            }
            else
            {
                Dq[bot0 + 1] = 1;
                Dq[bot0 + 2] = 0;
            }

            int i = 3;
            while (i < m)
            {
                if (V[i].Side(V[Dq[bot0]], V[Dq[bot0 + 1]], 0) == RIGHT
                    && V[i].Side(V[Dq[top0 - 1]], V[Dq[top0]], 0) == RIGHT)
                {
                    i++;
                    continue;
                }

                while (!(V[i].Side(V[Dq[bot0]], V[Dq[bot0 + 1]], 0) == RIGHT))
                    bot0++;
                Dq[--bot0] = i;
                while (!(V[i].Side(V[Dq[top0 - 1]], V[Dq[top0]], 0) == RIGHT))
                    top0--;
                Dq[++top0] = i;
                i++;
            }

            Poly2d ch = new Poly2d();
            for (i = 1; !(i > top0 - bot0); i++)
                ch.Add(V.Points[Dq[bot0 + i]]);

            return ch;
        }

        public static List<Point2d> GrahamScan(List<Point2d> inpts)
        {
            List<Point2d> output = new List<Point2d>();

            // fewer than three points are returned as they are
            if (inpts.Count < 3)
            {
                output.AddRange(inpts);
                return output;
            }

            LinkList<Point2d> pts = new LinkList<Point2d>();
            foreach (Point2d p in inpts) pts.AddLast(p);

            // Find the lowest point, and cull it from the list
            LinkListNode<Point2d> n = pts.First, low = pts.First;
            // The base point is the minimum under Point2d's < operator; among equal points, the
            // first one found is kept.
            for (n = n.Next; n != null; n = n.Next)
                if (n.Data < low.Data)
                    low = n;
            Point2d basept = low.Data;

            // remove the base point from the list
            pts.Erase(low);
            // Orders points by Point2d.Angle from the base point, breaking ties by distance so
            // that nearer points come first.
            pts.Sort(delegate(Point2d a, Point2d b)
            {
                double thetaa = basept.Angle(a);
                double thetab = basept.Angle(b);
                if (thetaa == thetab)
                {
                    double radiusa = basept.Distance(a);
                    double radiusb = basept.Distance(b);
                    return Math.Sign(radiusa - radiusb);
                }
                else return Math.Sign(thetaa - thetab);
            });

            // do Graham's scan
            output.Add(basept);
            output.Add(pts.First.Data);
            pts.Erase(pts.First);

            while (pts.Count > 0)
            {
                // Pops the top while it is not to the right of the segment from the point below it
                // to the next candidate. The Count > 2 guard means the base point and the first
                // sorted point are never removed.
                while (output.Count > 2 && !(output[output.Count - 1].Side(output[output.Count - 2], pts.First.Data, 0) == Side.Right))
                    output.RemoveAt(output.Count - 1);

                output.Add(pts.First.Data);
                pts.Erase(pts.First);
            }

            int m = output.Count;
            // Each hull entry is replaced with a new Point2d built from it, so the list holds no
            // instances taken from inpts.
            for (int i = 0; i < m; i++)
                output[i] = new Point2d(output[i]);

            return output;
        }

        /// <summary>
        /// Runs the GrahamScan steps over pts1 and pts2 combined and returns the hull as a closed
        /// Poly2d of new Point2d objects.
        /// </summary>
        public static Poly2d GrahamScanPoly(List<Point2d> pts1, List<Point2d> pts2)
        {
            // the hull return value
            List<Point2d> output = new List<Point2d>();

            // combine into one list
            LinkList<Point2d> pts = new LinkList<Point2d>();
            Point2d p;
            foreach (Point2d n in pts1)
            {
                p = (Point2d)n;
                pts.AddLast(p);
            }
            foreach (Point2d n in pts2)
            {
                p = (Point2d)n;
                pts.AddLast(p);
            }

            // Find the lowest point and remove it from the list
            LinkListNode<Point2d> n2 = pts.First;
            LinkListNode<Point2d> low = pts.First;
            for (n2 = n2.Next; n2 != null; n2 = n2.Next)
            {
                if (n2.Data < low.Data)
                    low = n2;
            }
            Point2d basept = low.Data;
            // Remove the base point from the list
            pts.Erase(low);
            // Sort the list by angle about the base point
            pts.Sort(delegate(Point2d a, Point2d b)
            {
                double thetaa = (double)basept.Angle(a);
                double thetab = (double)basept.Angle(b);
                if (thetaa == thetab)
                {
                    double radiusa = (double)basept.Distance(a);
                    double radiusb = (double)basept.Distance(b);
                    return Math.Sign(radiusa - radiusb);
                }
                else return Math.Sign(thetaa - thetab);
            });

            // put the baspt at the top of the hull
            output.Add(basept);
            output.Add(pts.First.Data);
            pts.Erase(pts.First);

            // do Graham Scan
            while (pts.Count > 0)
            {
                while (output.Count > 2 && !(output[output.Count - 1].Side(output[output.Count - 2], pts.First.Data, 0.0) == Side.Right))
                {
                    output.RemoveAt(output.Count - 1);
                }

                output.Add(pts.First.Data);
                pts.Erase(pts.First);
            }

            // Wrap it up in a poly, and return it
            Poly2d rval = new Poly2d();
            foreach (Point2d i in output)
                rval.Add(new Point2d(i));
            rval.Closed = true;
            return rval;
        }
    }
}
