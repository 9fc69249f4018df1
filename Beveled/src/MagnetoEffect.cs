/*
 * Keeps screen-space snap points, each tagged with an owner object, and returns the owner of the
 * nearest point within MagnetRadius. A lookup table lets a magnet be removed by its owner.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Telnora;

namespace Beveled
{
    /** Magneto effect stores points as "magnets" and queries which magnet a given point is closest to
     **/
    public class MagnetoEffect
    {
        private List<Point2d> magnets = new List<Point2d>();
        private Dictionary<object, Point2d> lookup = new Dictionary<object, Point2d>();

        public double MagnetRadius = 5;

        public void AddMagnet(object o, int x, int y)
        {
            Point2d p = new Point2d(x, y);
            magnets.Add(p);
            p.Tag = o;
            lookup[o] = p;
        }

        /// <summary>
        /// Distance equal to the radius still counts; with radius 5, magnets at distances 3 and 4
        /// return the first one's owner, and on a tie the earlier magnet wins.
        /// </summary>
        public object WhichMagnet(int x, int y)
        {
            object result = null;
            double dist = Double.MaxValue;
            Point2d p = new Point2d(x, y);
            foreach (Point2d p2 in magnets)
            {
                double d = p.Distance(p2);
                if (d <= MagnetRadius && d < dist)
                {
                    result = p2.Tag;
                    dist = d;
                }
            }
            return result;
        }

        public void ClearMagnets()
        {
            magnets.Clear();
            lookup.Clear();
        }

        /// <summary>
        /// The owner must have been added, or the dictionary lookup throws.
        /// </summary>
        public void DeleteMagnet(object magnet)
        {
            magnets.Remove(lookup[magnet]);
        }
    }
}
