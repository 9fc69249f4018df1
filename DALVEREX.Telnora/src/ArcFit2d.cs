/*
 * Simplifies a polyline by replacing runs of nodes with single arcs wherever the run stays within
 * tol of a circle through its first, middle and last nodes. Compute walks forward from the current
 * node and binary-searches the farthest end node that IsArc accepts. It then emits one arc node or
 * copies the nodes unchanged, and continues from that end node. IsArc builds the candidate arc,
 * rejects sharp turns through AngleTooLarge and tests every original segment against it. A closed
 * input is opened for the fit and closed again before returning.
 */
using System;

namespace DALVEREX.Telnora
{
    internal static class ArcFit2d
    {
        /// <summary>
        /// Polylines with two or fewer nodes come back as a copy.
        /// </summary>
        internal static Poly2d Compute(Poly2d vec, double tol)
        {
            if (vec.NodeCount <= 2) 
                return new Poly2d(vec);
            bool closed = false;
            // For closed input the first node is appended so the closing segment is fitted too;
            // the extra node on vec and the matching last node on res are popped again at the end.
            if (vec.Closed)
            {
                closed = true;
                vec.Closed = false;
                vec.AddRaw(vec[0]);
            }
            Poly2d res = new Poly2d();
            res.Add(vec[0]);
            int c = 0;
            int n = vec.NodeCount;
            while (c < n - 2)
            {
                int lo = c;
                int hi = n - 1;
                // Binary search over the end index: the whole remaining span is tried first, then
                // mi moves halfway toward hi on success or halfway toward lo on failure. Example
                // with n = 10 and c = 0: 9 fails, 4 fits, 6 fails and 5 fits, giving lo = 5.
                int mi = hi;
                while (lo + 1 < hi)
                {
                    if (mi - c < 2)
                        break; 
                    if (IsArc(ref vec, c, mi, tol))
                    {
                        lo = mi;
                        mi = (mi + hi) / 2;
                    }
                    else
                    {
                        hi = mi;
                        mi = (lo + mi) / 2;
                    }
                }
                // Fewer than two nodes past c cannot form an arc, so a single node is copied and c
                // advances by one.
                if (lo - c < 2)
                {
                    ++c;
                    res.Add(vec[c]);
                }
                else
                {
                    if (IsArc(ref vec, c, lo, tol))
                    {
                        res.Add(Arc2d.Create3p(vec[c], vec[(c + lo) / 2], vec[lo]));
                        // The new last node takes lo's own bulge, so the segment leaving lo keeps
                        // its shape.
                        res.Last.Bulge = vec[lo].Bulge;
                    }
                    else
                    {
                        // If the span does not fit, its nodes are copied unchanged.
                        for (int i = c + 1; i <= lo; ++i)
                            res.Add(vec[i]);
                    }

                    c = lo;
                }
            }
            // The main loop stops once c reaches n - 2, so the final node is added here unless a
            // fitted span already ended on it.
            if (c == vec.NodeCount - 2)
                res.Add(vec[c + 1]);
            if (closed)
            {
                vec.Pop();
                vec.Closed = true;
                res.Pop();
                res.Closed = true;
            }
            return res;
        }

        private static bool IsArc(ref Poly2d vec, int x, int y, double tol)
        {
            // Coincident start, middle or end nodes cannot define an arc, so they are rejected.
            if (vec[x].x == vec[y].x && vec[x].y == vec[y].y) 
                return false;
            else if (vec[x].Equals(vec[(x + y) / 2], tol)) 
                return false;
            else if (vec[x].Equals(vec[y], tol)) 
                return false;
            else if (vec[y].Equals(vec[(x + y) / 2], tol)) 
                return false;
            Arc2d at = Arc2d.Create3p(vec[x], vec[(x + y) / 2], vec[y]);
            if (!at.Linear)
            {
                double r = at.Radius;
                if (r <= tol) 
                    return false;
                // Small circles get a stricter tolerance: with tol = 1 and r = 4, tol becomes 0.2.
                if (r < tol * 5) 
                    tol = r / 20;
                if (at.SweepAngle > System.Math.PI) 
                    return false;
                if (AngleTooLarge(vec[x], vec[(x + y) / 2], vec[y]))
                    return false;
            }
            // Each original segment, taken with its bulge, must have its start, midpoint and end
            // within tol of the candidate arc.
            for (int i = x; i < y; ++i)
            {
                Arc2d a = new Arc2d((Point2d)vec[i], (Point2d)vec[i + 1], vec[i].Bulge);
                double d1 = at.Distance(a.Start),
                       d2 = at.Distance(a.MidPoint),
                       d3 = at.Distance(a.End),
                       max = System.Math.Max(d1, System.Math.Max(d2, d3));
                if (max > tol) 
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when the chords p1→p2 and p2→p3 differ in direction by more than a right angle, as
        /// measured by DiffrentialAngle.
        /// </summary>
        private static bool AngleTooLarge(Point2d p1, Point2d p2, Point2d p3)
        {
            Vector2d v1 = p2 - p1;
            Vector2d v2 = p3 - p2;
            if (v1.DiffrentialAngle(v2) > System.Math.PI / 2)
                return true;
            return false;
        }
    }
}
