using System;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Intersections of 3D objects.
    /// </summary>
    public static class Intersect3d
    {
        /// <summary>
        /// Where the segment crosses the plane; false if it does not reach the plane or runs
        /// parallel to it.
        /// </summary>
        public static bool PlaneLine(Plane3d plane, Line3d seg, out Point3d pt)
        {
            return plane.Intersect(seg, out pt);
        }

        /// <summary>
        /// Where the segment hits the triangle (Moeller-Trumbore); false if it misses or runs
        /// parallel to the triangle's plane.
        /// </summary>
        public static bool TriangleSegment(Triangle3d tri, Line3d seg, out Point3d pt)
        {
            pt = null;
            Vector3d dir = seg.Direction;
            Vector3d e1 = tri.p2 - tri.p1;
            Vector3d e2 = tri.p3 - tri.p1;
            Vector3d p = dir.Cross(e2);
            double det = e1.Dot(p);
            if (Math.Abs(det) < 1e-12)
                return false;
            double inv = 1.0 / det;
            Vector3d s = seg.Start - tri.p1;
            double u = s.Dot(p) * inv;
            if (u < 0 || u > 1)
                return false;
            Vector3d q = s.Cross(e1);
            double v = dir.Dot(q) * inv;
            if (v < 0 || u + v > 1)
                return false;
            double t = e2.Dot(q) * inv;
            if (t < 0 || t > 1)
                return false;
            pt = seg.Eval(t);
            return true;
        }
    }
}
