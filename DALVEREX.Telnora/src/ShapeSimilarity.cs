using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// <pre>
    /// Determines the similarity between two polylines.
    /// 
    /// From "Measuring the similarity of geometric objects using turning functions", Sharir, Efrat and others.
    ///   
    /// This method attempts to find the similarity between two shapes, and if it is found, you can make the shapes
    /// match each other by rotating one of them.
    /// The algorithm determines the similarity between two shapes by determining the turning angle for
    /// a shape for each edge. Once you have a turning angle for each edge, you can create a turning
    /// function which plots the angular change between each edge. A shape with no similarity will have
    /// a very different angular curve to a shape that is very similar.
    /// 
    /// Performance:
    /// The less edges that both shapes have, the faster the comparison will be.
    /// 
    /// Useful links:
    ///     http://en.wikipedia.org/wiki/Turning_function
    /// </pre>
    /// </summary>
    public class ShapeSimilarity
    {
        #region Turning Function

        /// <summary>
        /// Calculate the turns for each edge in the polygon.
        /// Take turning angles at each edge and properly normalize them.
        /// </summary>
        /// <param name="p">Polygon to analyze</param>
        /// <returns>A collection of turns that forms something to compare with other related objects</returns>
        static Turnrep poly_to_turn_rep(Poly2d p)
        {
            int n;
            double theta, cum_theta = 0, c_len = 0;

            Turnrep t = new Turnrep(p.NodeCount);

            for (n = 0; n < t.N; n++)
            {
                // The modulo wraps to node 0, so the polygon is treated as closed even if the last
                // node does not repeat the first.
                int j = (n + 1) % t.N;
                double dx = p[j].x - p[n].x, dy = p[j].y - p[n].y;

                // Each heading is brought within π of the previous one, so theta is a continuous
                // turning angle rather than being wrapped into (-π, π].
                t.Legs[n].Theta = theta = Turn(Math.Atan2(dy, dx), cum_theta);
                t.TotalLen += t.Legs[n].Len = Math.Sqrt(dx * dx + dy * dy);
                cum_theta = theta;
            }

            for (n = 0; n < t.N; n++)
            {
                // S is the fraction of perimeter before each leg. Example: legs of length 1, 1 and
                // 2 give 0, 0.25 and 0.5.
                t.Legs[n].S = c_len / t.TotalLen;
                c_len += t.Legs[n].Len;
            }

            return t;
        }

        /// <summary>
        /// Create a new rotated turnrep. T is the current representation and to is the source.
        /// </summary>
        /// <param name="t">Current representation</param>
        /// <param name="to">Source turn that we will clone from</param>
        /// <returns>Cloned turn</returns>
        static Turnrep rotate_turn_rep(Turnrep t, int to)
        {
            double c_len;
            int i, j;

            Turnrep r = new Turnrep(t.N);
            r.N = t.N;
            r.TotalLen = t.TotalLen;

            for (i = 0, j = to; i < r.N; i++, j++)
            {
                // The accessors wrap index j past N and add 2π or 1 for each full lap, so the
                // rotated sequence stays continuous.
                r.Legs[i].Theta = t.Theta(j);
                r.Legs[i].Len = t.Len(j);
                r.Legs[i].S = t.S(j);
            }

            // S is recomputed so the rotated representation starts at 0 again.
            for (i = 0, c_len = 0; i < r.N; i++)
            {
                r.Legs[i].S = c_len / r.TotalLen;
                c_len += r.Legs[i].Len;
            }

            return r;
        }

        #endregion

        #region Distance Calculation

        static void init_vals(Turnrep f, Turnrep g, out double ht0, out double slope, out double a)
        {
            int n, l;
            double cur_s = 0.0;
            int e = 1, h = 1;
            ht0 = a = 0.0;

            // Starting slope of the squared-difference integral with respect to the shift t.
            slope = g.S(1) < f.S(1) ? 0 : -Sqr(g.Theta(0) - f.Theta(0));

            // Merges the breakpoints of f and g in order of s. Along the way it adds up the
            // integral of the angle difference (a) and of its square (ht0) at zero shift.
            for (n = 0, l = f.N + g.N - 1; n < l; n++)
            {
                double fac = g.Theta(e - 1) - f.Theta(h - 1);
                if (f.S(h) <= g.S(e))
                {
                    double ds = f.S(h) - cur_s;
                    a += ds * fac;
                    ht0 += ds * fac * fac;
                    if (f.S(h + 1) > g.S(e)) slope += Sqr(f.Theta(h) - g.Theta(e - 1));
                    cur_s = f.S(h++);
                }
                else
                {
                    double ds = g.S(e) - cur_s;
                    a += ds * fac;
                    ht0 += ds * fac * fac;
                    if (g.S(e + 1) >= f.S(h)) slope -= Sqr(g.Theta(e) - f.Theta(h - 1));
                    cur_s = g.S(e++);
                }
            }
        }

        void add_event(Turnrep f, Turnrep g, int fi, int gi)
        {
            double t;
            // Shifts beyond one full perimeter are ignored.
            if ((t = f.S(fi) - g.S(gi)) > 1.0) return;

            // _evt is a 1-based binary min-heap on T; slot 0 is unused, and the new entry sifts up
            // from the end.
            int qe = ++_nEvents;

            // _evt must have more slots than the largest number of events queued at once.
            // CalculateInternal sizes it to both node counts plus 2.
            while (qe / 2 > 0 && _evt[qe / 2].T > t)
            {
                _evt[qe] = new EventRec(_evt[qe / 2]);
                qe /= 2;
            }
            _evt[qe].T = t; _evt[qe].Fi = fi; _evt[qe].Gi = gi;
        }

        EventRec next_event()
        {
            EventRec e = new EventRec(_evt[1]);
            // The last element is taken out and sifted down from the root to fill the slot left by
            // the minimum.
            EventRec l = new EventRec(_evt[_nEvents--]);

            int c, j;
            for (j = 1; 2 * j <= _nEvents; j = c)
            {
                c = 2 * j;
                if (c < _nEvents && _evt[c].T > _evt[c + 1].T) c++;
                if (l.T <= _evt[c].T) break;
                _evt[j] = new EventRec(_evt[c]);
            }
            _evt[j] = new EventRec(l);
            return e;
        }

        void init_events(Turnrep f, Turnrep g)
        {
            _nEvents = 0;
            int l;
            int e = l = 1;
            // Queues one event for each breakpoint of g, with the first breakpoint of f that lies
            // past it.
            while (l <= g.N)
            {
                while (f.S(e) <= g.S(l)) e++;
                add_event(f, g, e, l); l++;
            }
        }

        double h_t0min(Turnrep f, Turnrep g, double hc0, double slope, double alpha, out double minThetaStar)
        {
            minThetaStar = alpha;
            // h(t, θ) = h(t) − θ², minimised at θ = a − 2πt. The starting value uses θ = alpha at
            // t = 0.
            double hmin = hc0 - minThetaStar * minThetaStar;

            double cur_t = 0;
            while (_nEvents > 0)
            {
                EventRec e = next_event();
                // Between events h grows linearly with slope, so it can be advanced straight to
                // the next event.
                hc0 += ((e.T - cur_t) * slope);
                double th = alpha - 2 * Math.PI * e.T;
                double ht = hc0 - th * th;
                if (ht < hmin) { hmin = ht; minThetaStar = th; }
                // At an event, a breakpoint of f crosses one of g, and the slope changes by twice
                // the product of the two turning jumps.
                slope += 2 * (f.Theta(e.Fi - 1) - f.Theta(e.Fi)) * (g.Theta(e.Gi - 1) - g.Theta(e.Gi));
                cur_t = e.T;
                // Queues the next breakpoint of f against the same breakpoint of g.
                add_event(f, g, e.Fi + 1, e.Gi);
            }
            return hmin;
        }

        #endregion

        #region Utility Functions

        static double Sqr(double x) { return x * x; }
        static double Turn(double a, double baseang)
        {
            while (a - baseang < -Math.PI) a += (2.0 * Math.PI);
            while (a - baseang >= Math.PI) a -= (2.0 * Math.PI);
            return a;
        }

        #endregion
        #region Utility Classes

        internal class Leg
        {
            public double Theta;
            public double Len;
            public double S;
        }

        internal class Turnrep
        {
            public int N;
            public double TotalLen;
            public List<Leg> Legs = new List<Leg>();

            public Turnrep(int n)
            {
                this.N = n;
                for (int i = 0; i < n; i++)
                {
                    Legs.Add(new Leg());
                }
            }

            public double Len(int i) { return Legs[i % N].Len; }
            /// <summary>
            /// i / N counts the full laps past N; each lap adds 2π to theta and 1 to S.
            /// </summary>
            public double Theta(int i) { return Legs[i % N].Theta + (i / N) * 2 * Math.PI; }
            public double S(int i) { return Legs[i % N].S + (i / N); }
        }

        internal class EventRec
        {
            public double T;
            public int Fi, Gi;

            public EventRec()
            {
            }

            public EventRec(EventRec e)
            {
                T = e.T;
                Fi = e.Fi;
                Gi = e.Gi;
            }
        };

        #endregion

        #region Data
        private List<EventRec> _evt;
        /// <summary>
        /// Number of events held in _evt; it belongs to the instance, like _evt.
        /// </summary>
        private int _nEvents = 0;
        #endregion

        #region Public Functions
        /// <summary>
        /// Determine the similarity between two outlines.
        /// If a shape is very similar the difference could be zero or close to zero depending on the number of edges in the shape (resolution)
        /// </summary>
        /// <param name="pf">Polyline 1</param>
        /// <param name="pg">Polyline 2</param>
        /// <param name="rot">The found rotation to fit one onto the other</param>
        /// <returns>The distance between the shapes, or zero if they are the same</returns>
        public static double Calculate(Poly2d pf, Poly2d pg, out double rot)
        {
            ShapeSimilarity ss = new ShapeSimilarity();
            return ss.CalculateInternal(pf, pg, out rot);
        }

        public static double Calculate(Poly2d pf, Poly2d pg)
        {
            ShapeSimilarity ss = new ShapeSimilarity();
            double rot;
            double d = ss.CalculateInternal(pf, pg, out rot);
            return d;
        }

        double CalculateInternal(Poly2d pf, Poly2d pg, out double rot)
        {
            _evt = new List<EventRec>();
            _nEvents = 0;

            // Size of the event heap; the heap is 1-based, so slot 0 is never used.
            int n = pf.NodeCount + pg.NodeCount + 2;

            for (int i = 0; i < n; i++)
            {
                _evt.Add(new EventRec());
            }

            Turnrep g, f;
            double hc0, slope, a;

            // convert both patterns
            g = poly_to_turn_rep(pg);
            f = poly_to_turn_rep(pf);

            //f is the rotated one
            init_vals(f, g, out hc0, out slope, out a);
            init_events(f, g);
            double hmin = h_t0min(f, g, hc0, slope, a, out rot);

            // Brings the best angle into [−π, π).
            rot = Turn(rot, 0);

            // Rounding can push hmin slightly below zero, and such values are reported as 0.
            return (hmin > 0) ? Math.Sqrt(hmin) : 0;
        }
        #endregion
    }
}
