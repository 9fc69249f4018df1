/*
 * Finds the geometry nearest to a point among those added. Each geometry is stored with the
 * extents it had when added. FromPoint scans all pairs and skips the exact distance calculation
 * for any geometry whose box is already farther than the best match found so far. The list is
 * reordered at random before the first query that follows any Add.
 */
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    public class Closest2d<Geometry> where Geometry: Geometry2d
    {
        #region -- Public ------------------------------------

        public void Add(Geometry geometry)
        {
            pairs.Add(new Pair<Geometry, Extents2d>(geometry, geometry.Extents));
            shuffle = true;
        }

        public void AddRange(IEnumerable<Geometry> geometries)
        {
            foreach (Geometry geometry in geometries) Add(geometry);
        }

        public void Remove(Geometry geometry)
        {
            // Matching is by reference only; a geometry that is not present leaves the list
            // unchanged.
            Pair<Geometry, Extents2d> f = null;
            foreach (Pair<Geometry, Extents2d> p in pairs)
            if(object.ReferenceEquals(p.First,geometry))
                {
                    f = p;
                    break;
                }
            pairs.Remove(f);
        }
        
        /// <summary>
        /// Get the closest geometry from a point.
        /// </summary>
        /// <param name="point">Source point</param>
        /// <returns>Closest geometry to the source point</returns>
        public Geometry FromPoint(Point2d point)
        {
            EnsureShuffled();
            Geometry closest = default(Geometry);
            double dmin = double.MaxValue;
            Geometry geometry;
            Extents2d extents;
            double d;
            foreach (Pair<Geometry, Extents2d> p in pairs)
            {
                geometry = p.First;
                // The first pair always gets an exact distance, which seeds dmin. With no
                // geometries added the result is default(Geometry).
                if (closest == null)
                {
                    closest = geometry;
                    dmin = geometry.Distance(point);
                }
                else
                {
                    extents = p.Second;
                    // A box is never farther than the geometry inside it, so a box beyond dmin
                    // plus 1e-6 rules the geometry out. Example: with dmin = 2, a geometry whose
                    // box is 2.5 away is skipped without calling Distance.
                    if (extents.Distance(point) > dmin + 0.000001) 
                        continue;
                    d = geometry.Distance(point);
                    // The comparison is strict, so when distances are equal the geometry met first
                    // in the shuffled order is kept.
                    if (d < dmin)
                    {
                        closest = geometry;
                        dmin = d;
                    }
                }
            }
            return closest;
        }
        #endregion
        //===========================================
        #region -- Private -----------------------------------

        private List<Pair<Geometry, Extents2d>> pairs = new List<Pair<Geometry, Extents2d>>();
        /// <summary>
        /// Add sets this so the next FromPoint reshuffles; Remove leaves it as it is.
        /// </summary>
        private bool shuffle = true;

        private void EnsureShuffled()
        {
            if (shuffle)
            {
                shuffle = false;
                Calc.RandomShuffle<Pair<Geometry, Extents2d>>(pairs);
            }
        }

        #endregion
    }
}
