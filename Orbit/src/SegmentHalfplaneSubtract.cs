using System.Linq;
using DALVEREX.Telnora;

namespace Orbit {
    public class SegmentHalfplaneSubtract {
        /// <summary>
        /// Keeps the part of the segment on the positive side of the normal. A point lying exactly
        /// on the plane counts as outside.
        /// </summary>
        public static Line3d ClipAgainstPlane(Point3d pointOnPlane, Vector3d planeNormal, Line3d segment) {
            Point3d start = segment.Start;
            Point3d end = segment.End;

            double projStart = Project(pointOnPlane, planeNormal, start);
            double projEnd = Project(pointOnPlane, planeNormal, end);

            if (BothPositive(projStart, projEnd)) return segment;
            if (BothNegative(projStart, projEnd)) return null;

            Point3d intersectionPoint = IntersectionPoint(pointOnPlane, planeNormal, segment);
            // Exactly one end is inside here, and the kept piece runs from that end to the plane.
            if (projStart > 0.0) {
                return new Line3d(start, intersectionPoint);
            } else {
                return new Line3d(intersectionPoint, end);
            }
        }

        private static Point3d IntersectionPoint(Point3d pointOnPlane, Vector3d planeNormal, Line3d segment) {
            Plane3d patt = new Plane3d(pointOnPlane, planeNormal);
            Point3d ret = Point3d.Origo;
            // If Intersect fails, ret stays Origo.
            patt.Intersect(segment, out ret);
            return ret;
        }

        private static bool BothNegative(double projA, double projB) {
            return projA <= 0 && projB <= 0;
        }

        private static bool BothPositive(double projA, double projB) {
            return projA > 0 && projB > 0;
        }

        /// <summary>
        /// Returns the projection of a difference vector between
        /// a point on the plane and any arbitrary point onto the plane normal.
        /// The result is equivalent to calling the following sequence:
        /// 1. Create a new vector A from a diffrence betwen the plane origin and the point
        /// 2. Project vector A onto the plane normal
        /// 3. Return the length of the projection
        /// </summary>
        private static double Project(Point3d pointOnPlane, Vector3d normal, Point3d point) {
            double d = normal.Dot(point.ToVector() - pointOnPlane.ToVector());
            return d;
        }
    }
}
