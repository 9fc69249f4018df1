using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora {
    /// <summary>
    /// Even-odd point-in-outline test. Each segment that counts as crossing a ray from the point
    /// flips the result.
    /// </summary>
    public class InsidePoly2d {
        private const double OCCTOL = 1e-6;
        internal class IPSeg : IComparable {
            public Arc2d a;
            public Extents2d e;
            public IPSeg(Arc2d a) {
                this.a = new Arc2d(a);
                e = a.Extents;
            }
            public int CompareTo(object obj) {
                // Never returns 0, so sorting by box bottom does not depend on a consistent tie
                // order.
                if (e.Bottom < (obj as DALVEREX.Telnora.InsidePoly2d.IPSeg).e.Bottom)
                    return -1;
                else
                    return 1;
            }
        }
        private List<IPSeg> segs = new List<IPSeg>();
        public void Add(Region2d r) {
            for (int i = 0; i < r.Count; i++)
                Add(r[i]);
        }
        public void Add(Poly2d pl) {
            for (int i = 0; i < pl.EdgeCount; i++)
                Add(pl.Arc(i));
        }
        public void Add(Arc2d a) {
            // Horizontal straight segments are skipped, since they cannot cross a horizontal ray
            // in the even-odd count.
            if (a.Start.y == a.End.y && a.Linear) return;
            segs.Add(new IPSeg(a));
        }
        public void Add(Line2d l) {
            Arc2d a = new Arc2d(l.Start, l.End, 0);
            Add(a);
        }

        /// <summary>
        /// Must be called after the last Add and before Inside. Inside stops early once a box
        /// bottom is above the point, which depends on this order.
        /// </summary>
        public void Prepare() {
            segs.Sort();
        }

        public bool Inside(Point2d pnt) {
            bool b = false;
            bool p;
            foreach (IPSeg s in segs) {
                if (s.e.Bottom > pnt.y)
                    break;
                p = false;
                if (s.e.Bottom <= pnt.y && s.e.Top >= pnt.y) {
                    Arc2d a = s.a;
                    Direction d;
                    // Upward segments count as CCW and downward ones as CW. A level arc counts as
                    // CCW when it runs in increasing x.
                    if (a.Y2 > a.Y1 || (a.Y1 == a.Y2 && a.X2 > a.X1))
                        d = Direction.CCW;
                    else
                        d = Direction.CW;
                    // How is this case solved for lines? Hmm voila, the line is surely linear.
                    Side sd = pnt.Side(a.Start, a.End, 0);
                    if (a.Linear) {
                        if (sd == (Side)d)
                            if (pnt.y >= a.Y1 && pnt.y < a.Y2 || pnt.y >= a.Y2 && pnt.y < a.Y1) {
                                b = !b;
                            }
                    }
                    else {
                        if (a.Y1 == a.Y2) {
                            if (a.SegmentContains(pnt)) {
                                b = !b;
                            }
                            else {
                                if (a.Direction != d && ((a.X1 < pnt.x && pnt.x < a.X2) || (a.X2 < pnt.x && pnt.x < a.X1)) && a.Y1 == pnt.y) {
                                    b = !b;
                                }
                            }
                        }
                        else {
                            // Compulsory side test, bottom and top treated differently (probably temporary - think of a universal solution)
                            // We should also test if vector from pnt to start, and pnt to end are opposing that of the segments.

                            if (sd == DALVEREX.Telnora.Side.On) {
                                // This should never happen for Polyline - may happen for regions IF someone is foolish enough to place the
                                // point on a shared segment - bad, bad choice...
                                // Must determine if segment start and end is located in the proper direction.
                                if (a.Direction == d && (pnt - a.Start).DirectionalWith(-(pnt - a.End), OCCTOL)) {
                                    b = !b;
                                }
                            }
                            else if (sd == (Side)d) {
                                // The point is within the chord's y range and on the expected
                                // side. A crossing counts only if it is not inside the arc's
                                // bulge.
                                if ((pnt.y >= a.Y1 && pnt.y < a.Y2) || (pnt.y >= a.Y2 && pnt.y < a.Y1)) { // Converging
                                    if (!a.SegmentContains(pnt)) {
                                        b = !b;
                                    }
                                }
                                else if (a.SegmentContains(pnt)) {
                                    b = !b;
                                }
                            }
                            else {
                                // Outside the y range or on the other side, only a point inside
                                // the bulge means the arc crosses the ray.
                                if (a.SegmentContains(pnt)) {
                                    b = !b;
                                }
                            }
                        }
                    }
                }
            }
            return b;
        }
    }
}
