using System;
using System.Collections;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// A set of outlines: outer boundaries, holes and open polylines.
    /// </summary>
    public class Region2d : IEnumerable<Poly2d>
    {
        private List<Poly2d> polys = new List<Poly2d>();

        #region Constructors
        /// <summary>
        /// Empty region.
        /// </summary>
        public Region2d()
        {
        }

        /// <summary>
        /// Region holding copies of the given outlines.
        /// </summary>
        public Region2d(params Poly2d[] _polys)
        {
            foreach (Poly2d p in _polys)
                Add(p);
        }

        /// <summary>
        /// Deep copy.
        /// </summary>
        public Region2d(Region2d r)
        {
            foreach (Poly2d p in r.polys)
                Add(p);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The live list of outlines.
        /// </summary>
        public List<Poly2d> Polys { get { return polys; } }

        public int Count { get { return polys.Count; } }

        public Poly2d this[int idx] { get { return polys[idx]; } }
        #endregion

        #region Functions
        /// <summary>
        /// Adds a copy of the outline.
        /// </summary>
        public void Add(Poly2d p)
        {
            polys.Add(new Poly2d(p));
        }

        /// <summary>
        /// Adds the outline itself, with no copy.
        /// </summary>
        public void AddRaw(Poly2d p)
        {
            polys.Add(p);
        }

        public void Clear()
        {
            polys.Clear();
        }

        /// <summary>
        /// Cleans every outline with the given accuracy and drops those left without an edge.
        /// </summary>
        public void Clean(double acc)
        {
            foreach (Poly2d p in polys)
                p.Clean(acc);
            polys.RemoveAll(p => p.NodeCount < 2);
        }

        /// <summary>
        /// Orients the closed outlines by nesting: outlines inside an even number of others
        /// (outer boundaries) counter-clockwise, the others (holes) clockwise. Open polylines
        /// are left as they are.
        /// </summary>
        public void Normalize()
        {
            List<Poly2d> closed = polys.FindAll(p => p.Closed && p.EdgeCount > 0);
            List<bool> reverse = new List<bool>();
            foreach (Poly2d p in closed)
            {
                // A point on an edge's middle is tested; it is on no other outline unless they
                // overlap.
                Point2d test = p.Arc(0).MidPoint;
                int depth = 0;
                foreach (Poly2d q in closed)
                    if (q != p && q.Contains(test))
                        depth++;
                Direction want = depth % 2 == 0 ? Direction.CCW : Direction.CW;
                reverse.Add(p.Direction != want);
            }
            for (int i = 0; i < closed.Count; i++)
                if (reverse[i])
                    closed[i].Reverse();
        }

        /// <summary>
        /// Boolean union of all outlines.
        /// </summary>
        public Region2d Union()
        {
            Boolean2d b = new Boolean2d();
            b.Add(this, 0);
            return b.Compute(Boolean2d.BUnion);
        }

        /// <summary>
        /// Rotate all outlines about the origin.
        /// </summary>
        public void Rotate(double angle)
        {
            foreach (Poly2d p in polys)
                p.Rotate(angle);
        }

        /// <summary>
        /// Scale all outlines about the origin.
        /// </summary>
        public void Scale(double fac)
        {
            foreach (Poly2d p in polys)
                p.Scale(fac);
        }

        public IEnumerator<Poly2d> GetEnumerator()
        {
            return polys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return polys.GetEnumerator();
        }
        #endregion
    }
}
