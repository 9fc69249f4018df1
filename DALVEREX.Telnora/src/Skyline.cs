using System;
using System.Collections.Generic;


namespace DALVEREX.Telnora
{
    public class Skyline
    {
        private double ang;
        private List<Line2d> lines = new List<Line2d>();
        private Extents2d box = new Extents2d();
        public Skyline(double ang)
        {
            this.ang = ang;
        }
        public void Add(Line2d l)
        {
            // Lines are rotated so that the view direction becomes vertical. The Length check
            // drops degenerate lines, and vertical lines are dropped because they have no
            // x-extent.
            l.Rotate(ang);
            if (l.Length <= 1e-06)
                return;
            if (l.Start.X == l.End.X)
                return;
            // Every stored line runs left to right, so Start.X is always less than End.X.
            if (l.Start.X > l.End.X)
                l.Reverse();
            this.box.Append(l.Extents);
            this.lines.Add(l);
        }
        public Poly2d Compute()
        {
            // Edges are inserted in order of Start.X, so the backward search in InsertEdge can
            // stop at the first skyline segment starting to the left.
            this.lines.Sort((Line2d a, Line2d b) => { return a.Start.X.CompareTo(b.Start.X); });
            LinkList<Line2d> Sky = new LinkList<Line2d>();
            Point2d p1 = new Point2d(this.box.BottomLeft);
            Point2d p2 = new Point2d(this.box.BottomRight);
            // The baseline sits one unit below the lowest point, so any real edge is above it.
            // Compute later drops the leftover baseline pieces using a 0.1 margin.
            p1.y--;  // put it below the bottom
            p2.y--;
            Sky.AddLast(new Line2d(p1, p2)); // Set the skyline to include the initial baseline

            foreach (Line2d l in this.lines)
            {
                if (Calc.Equals(l.Start.X, l.End.X, 0.00001))
                    continue;
                InsertEdge(l, Sky);
            }
            Poly2d poly = new Poly2d();
            foreach (Line2d l in Sky)
            {
                if (l.Start.y < (p1.y + 0.1) || l.End.y < (p1.y + 0.1))
                    continue;
                if (Calc.Equals(l.Start.X, l.End.X, 0.00001))
                    continue;
                poly.Add(l);
            }
            // The outline is rotated back into the caller's original frame.
            poly.Rotate(-this.ang);
            return poly;
        }
        private void InsertEdge(Line2d l, LinkList<Line2d> skyline)
        {
            LinkListNode<Line2d> n = skyline.Last;
            // The search stops at First, so the baseline node is never skipped.
            for (; n != skyline.First; n = n.Prev)
            {
                Line2d s = (Line2d)(n.Data);
                if (l.Start.X < s.Start.X)
                    continue;
                // Skyline is sorted by line.start.x so we can stop when we hit the
                // first line that is starting to the "left" (ie 
                // lower x value) than the line in question.
                break;
            }
            while (n != null)
            {
                if (l == null)
                    break;
                if (l.Length <= 1e-06)
                    break;
                Line2d s = (Line2d)(n.Data);
                if (s.Start.X >= l.End.X)
                    break;
                // ---------------------------------------------------
                // If the new line extends beyond the current line then truncate the endpoint
                // of the line in question to fit the existing line
                // and define a new line that starts at the truncated point
                // and set it as the current line.
                double fxat = Calc.GetY(l.Start, l.End, s.End.x);
                Line2d trunc = null;
                // The part beyond this segment becomes trunc and is handled against the following
                // nodes in the next pass.
                if (l.End.X > s.End.X)
                {
                    Point2d p = new Point2d(s.End.X, fxat);
                    trunc = new Line2d(p, l.End);
                    l.End = p;
                }
                // Determine where the new line starts and stops
                // in relation to the current line.
                Point2d ss = new Point2d(l.Start.x, Calc.GetY(s.Start, s.End, l.Start.x));
                Point2d se = new Point2d(l.End.x, Calc.GetY(s.Start, s.End, l.End.x));
                double ds = l.Start.Y - ss.y;
                double de = l.End.Y - se.y;

                // the new line falls on or above the existing line, so it replaces that part of the existing line
                if (ds > -1e-06 && de > -1e-06)
                {
                    Line2d skpt1 = new Line2d(s.Start, ss);
                    Line2d skl = new Line2d(l.Start, l.End);
                    Line2d skpt2 = new Line2d(se, s.End);
                    // Erase returns the node after the erased one. Each Insert puts its line
                    // before that node, so the pieces stay in left-to-right order.
                    n = skyline.Erase(n);
                    if (skpt1.Length > 1e-06)
                        skyline.Insert(n, skpt1);
                    if (skl.Length > 1e-06)
                        skyline.Insert(n, skl);
                    if (skpt2.Length > 1e-06)
                        skyline.Insert(n, skpt2);
                    l = trunc;                    
                }
                // the new line is below the existing line, ignore it.
                else if (ds < 1e-06 && de < 1e-06)
                {
                    n = n.Next;
                    l = trunc;
                    continue;
                }
                //  determine where the new and old lines interect and insert the crossing at that point.
                //  remove the portion of the new line outside the crossing
                else
                {
                    Point2d pt;
                    // When the lines do not actually cross within tolerance, this segment stays as
                    // it is and the loop moves on.
                    if (!Intersect2d.SegmentSegment(l, s, out pt))
                    {
                        n = n.Next;
                        l = trunc;
                        continue;
                    }
                    if (ds > 0)
                    {
                        Line2d pt1 = new Line2d(s.Start, ss);
                        Line2d skl = new Line2d(l.Start, pt);
                        Line2d skpt2 = new Line2d(pt, s.End);
                        n = skyline.Erase(n);
                        if (pt1.Length > 1e-06)
                            skyline.Insert(n, pt1);
                        if (skl.Length > 1e-06)
                            skyline.Insert(n, skl);
                        if (skpt2.Length > 1e-06)
                            skyline.Insert(n, skpt2);
                        l = trunc;
                        continue;
                    }
                    else
                    {
                        Line2d pt1 = new Line2d(s.Start, pt);
                        Line2d skl = new Line2d(pt, l.End);
                        Line2d skpt2 = new Line2d(se, s.End);
                        n = skyline.Erase(n);
                        if (pt1.Length > 1e-06)
                            skyline.Insert(n, pt1);
                        if (skl.Length > 1e-06)
                            skyline.Insert(n, skl);
                        if (skpt2.Length > 1e-06)
                            skyline.Insert(n, skpt2);
                        l = trunc;
                        continue;
                    }
                }
            }
        }
    }
}
