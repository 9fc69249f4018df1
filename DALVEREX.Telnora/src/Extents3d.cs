using System;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// For objects that can report their 3D extents.
    /// </summary>
    public interface IExtents3d
    {
        Extents3d Extents { get; }
    }

    /// <summary>
    /// For objects with a 3D position.
    /// </summary>
    public interface IPosition3d
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    } 

    /// <summary>
    /// Axis-parallel box around 3D geometry, the 3D form of Extents2d.
    /// </summary>
    public class Extents3d
    {
        private double minx, miny, minz, maxx, maxy, maxz;
        private bool valid;

        /// <summary>
        /// Empty extents; Valid is false until something is appended.
        /// </summary>
        public Extents3d()
        {
            valid = false;
            minx = miny = minz = maxx = maxy = maxz = 0.0;
        }

        public Extents3d(Extents3d e)
        {
            valid = e.valid;
            minx = e.minx; miny = e.miny; minz = e.minz;
            maxx = e.maxx; maxy = e.maxy; maxz = e.maxz;
        }

        /// <summary>
        /// Box of two corners, given in any order.
        /// </summary>
        public Extents3d(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            minx = Math.Min(x1, x2); maxx = Math.Max(x1, x2);
            miny = Math.Min(y1, y2); maxy = Math.Max(y1, y2);
            minz = Math.Min(z1, z2); maxz = Math.Max(z1, z2);
            valid = true;
        }

        public Extents3d(Point3d p1, Point3d p2) : this(p1.x, p1.y, p1.z, p2.x, p2.y, p2.z)
        {
        }

        public bool Valid { get { return valid; } }

        public Point3d MinPoint { get { return new Point3d(minx, miny, minz); } }
        public Point3d MaxPoint { get { return new Point3d(maxx, maxy, maxz); } }

        public double DX { get { return maxx - minx; } }
        public double DY { get { return maxy - miny; } }
        public double DZ { get { return maxz - minz; } }

        /// <summary>
        /// Grows to include e. Invalid e is ignored, and invalid extents copy e.
        /// </summary>
        public void Append(Extents3d e)
        {
            if (!e.valid)
                return;
            if (valid)
            {
                minx = Math.Min(minx, e.minx); maxx = Math.Max(maxx, e.maxx);
                miny = Math.Min(miny, e.miny); maxy = Math.Max(maxy, e.maxy);
                minz = Math.Min(minz, e.minz); maxz = Math.Max(maxz, e.maxz);
            }
            else
            {
                minx = e.minx; miny = e.miny; minz = e.minz;
                maxx = e.maxx; maxy = e.maxy; maxz = e.maxz;
                valid = true;
            }
        }

        /// <summary>
        /// Moves every side out by dist. As in Extents2d, a negative dist shrinks each axis at most
        /// to its centre.
        /// </summary>
        public void Offset(double dist)
        {
            double ox = Math.Max(-DX / 2.0, dist);
            double oy = Math.Max(-DY / 2.0, dist);
            double oz = Math.Max(-DZ / 2.0, dist);
            minx -= ox; maxx += ox;
            miny -= oy; maxy += oy;
            minz -= oz; maxz += oz;
        }

        /// <summary>
        /// True if the boxes share any point; touching boxes overlap.
        /// </summary>
        public bool Overlaps(Extents3d e)
        {
            if (!e.valid || !valid ||
                e.minx > maxx || e.maxx < minx ||
                e.miny > maxy || e.maxy < miny ||
                e.minz > maxz || e.maxz < minz) return false;
            return true;
        }
    }
}
