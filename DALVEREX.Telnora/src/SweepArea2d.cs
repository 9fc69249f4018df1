/*
 * Computes the area a planar region covers while it is slid along a vector. Compute turns the
 * region so the slide runs along +x, then cuts each polygon into y-monotone chains, first
 * splitting curved arcs at their top and bottom points. Each chain becomes a closed band: the
 * chain moved by the slide length, followed by the unmoved chain reversed. The bands can overlap,
 * so Compute can union them before turning the result back.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    public class SweepArea2d
    {
        public static Region2d Compute(Region2d reg, Vector2d slide, bool trim = true)
        {
            Region2d res = new Region2d(reg);
            double angle = slide.Angle;
            // Turning by the negative slide angle lets every later step work with a purely
            // horizontal shift of slide.Length.
            res.Rotate(-angle); // align slide with x-dir
            res = SlideHorizontal(res, slide.Length);
            // Neighbouring bands share edges and overlap, so trim merges them into one region;
            // with trim false the raw bands are returned.
            if (trim)
                res = res.Union();
            res.Rotate(angle);
            return res;
        }

        static void MakeClosed(Region2d res)
        {
            foreach (var ply in res)
            {
                if (ply.Closed == false && ply.NodeCount >= 1)
                {
                    Poly2d rpl = new Poly2d(ply);
                    rpl.Reverse();
                    ply.Add(rpl, false);
                    ply.Pop();
                    ply.Closed = true;
                }
            }
        }


        /// <summary>
        /// A y-monotone chain swept sideways covers exactly the strip between its start and end
        /// positions. The band is that outline: the shifted chain first, then the original chain
        /// walked backwards to close the loop.
        /// </summary>
        static List<Poly2d> SlideHorizontal(Poly2d ply, double dist)
        {
            var ymonos = MakeYMonotone(ply);
            List<Poly2d> plys = new List<Poly2d>();
            for (int i = 0; i < ymonos.Count; i++)
            {
                Poly2d pl = new Poly2d(ymonos[i]);
                Poly2d rpl = new Poly2d(ymonos[i]);
                rpl.Reverse();
                pl.Translate(dist, 0);
                Poly2d newpl = new Poly2d();
                newpl.Add(pl, false);
                newpl.Add(rpl, false);
                newpl.Closed = true;
                newpl.Direction = Direction.CCW; // assumes orig was CCW
                plys.Add(newpl);
            }
            return plys;
        }

        /// <summary>
        /// Polygons are handled independently, and all their bands go into one region.
        /// </summary>
        static Region2d SlideHorizontal(Region2d reg, double dist)
        {
            Region2d res = new Region2d();
            foreach (var p in reg) {
                res.Polys.AddRange(SlideHorizontal(p, dist)); }
            return res;
        }


        /// <summary>
        /// Cuts the polygon into chains at every node that is a local extreme, meaning it is below
        /// both neighbours or above both by Point2d's ordering. No chain can then turn back in y.
        /// </summary>
        static List<Poly2d> MakeYMonotone(Poly2d pl)
        {
            // Arcs can bulge above or below their end nodes, so they are split at their circle's
            // top and bottom points first; otherwise the node test below would miss those turning
            // points.
            pl = InsertYExtremePointsForArcs(pl);
            int np = pl.NodeCount;
            Poly2d cur = new Poly2d();
            List<Poly2d> plys = new List<Poly2d>();
            int c = 0;
            // Starting a closed polygon at its lowest node makes the first chain begin at an
            // extreme. An open polyline starts at node 0.
            if (pl.Closed)
                c = FindLowestPoint(pl);
            for (int i = 1; i <= pl.NodeCount; i++)
            {
                Point2d a = pl.Points[Calc.Mod(c - 1, np)],
                    b = pl.Points[c],
                    d = pl.Points[Calc.Mod(c + 1, np)];
                // For an open polyline, the neighbours of the first and last node wrap around
                // through Calc.Mod.
                if ((b < a && b < d) || (b > a && b > d))
                {
                    if (cur.EdgeCount >= 1)
                        plys.Add(cur);
                    cur = new Poly2d();
                }
                // Each step adds the arc that leaves node c, so a chain runs from one extreme node
                // to the next.
                cur.Add(pl.Arc(c));
                c = (c + 1) % np;
            }
            if (cur.EdgeCount >= 1)
                plys.Add(cur);
            return plys;
        }

        /// <summary>
        /// Returns a linear arc unchanged; a curved arc is split at the points where its circle is
        /// highest and lowest, if the arc passes them. For centre (0,0) and radius 2, those points
        /// are (0,2) and (0,-2).
        /// </summary>
        public static List<Arc2d> MakeYMonotone(Arc2d a)
        {
            List<Arc2d> arcs = new List<Arc2d>();
            if (a.Linear)
            {
                arcs.Add(a);
                return arcs;
            }
            Point2d c = a.Center;
            double r = a.Radius;
            Point2d up = new Point2d(c.x, c.y + r);
            Point2d down = new Point2d(c.x, c.y - r);
            List<double> splitpars = new List<double>(); // needs to be sorted
            if (a.IsCirclePointOnArc(up))
                splitpars.Add(a.Param(up));
            if (a.IsCirclePointOnArc(down))
                splitpars.Add(a.Param(down));
            foreach (var arc in a.Split(splitpars))
            {
                // Pieces shorter than 1e-6 are dropped so a split at an arc end leaves no empty
                // arc.
                if (arc.Length > 1e-6) // not sure if this would ever happen
                    arcs.Add(arc);
            }
            return arcs;
        }

        /// <summary>
        /// Rebuilds the polygon from y-monotone arcs and skips arcs shorter than 1e-6.
        /// </summary>
        static Poly2d InsertYExtremePointsForArcs(Poly2d pl)
        {
            Poly2d ret = new Poly2d();
            foreach (var arc in pl)
            {
                if (arc.Length < 1e-6) // or <= 0 would probably be fine
                {
                    continue;
                }
                var arcs = MakeYMonotone(arc);
                foreach (var a in arcs) ret.Add(a); // add all our new arcs to ret
            }
            // For a closed input, the last arc ends where the first begins, so the final node
            // repeats the first one. It is popped before the polygon is marked closed.
            if (pl.Closed)
            {
                ret.Pop();
                ret.Closed = true;
            }
            return ret;
        }

        static void SplitUpAndDown(List<Poly2d> ymonos, out List<Poly2d> upmono, out List<Poly2d> downmono)
        {
            upmono = new List<Poly2d>();
            downmono = new List<Poly2d>();
            foreach (var mono in ymonos)
            {
                if (mono.Start.Y < mono.End.Y)
                    upmono.Add(mono);
                else if (mono.Start.Y == mono.End.Y) // flat lines - screw it and assume bottom edge
                {
                    if (mono.Start.X < mono.End.X) // flat lines - screw it and assume bottom edge
                        upmono.Add(mono);
                    else
                        downmono.Add(mono);
                }
                else
                    downmono.Add(mono);
            }
            downmono.Reverse();
        }

        /// <summary>
        /// Returns the index of the least point by Point2d's ordering; on ties the earliest index
        /// wins.
        /// </summary>
        static int FindLowestPoint(Poly2d pl)
        {
            int c = 0;
            Point2d lowest = pl.Points[c];
            int np = pl.NodeCount;
            for (int i = 1; i < np; i++)
            {
                if (pl.Points[i] < lowest)
                {
                    c = i;
                    lowest = pl.Points[i];
                }
            }
            return c;
        }
    }
}
