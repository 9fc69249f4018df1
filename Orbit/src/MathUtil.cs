/*
 * Stateless vector and geometry helpers for the camera code: interpolation, rotations, closest
 * segments between lines, rays and points, and small scalar formulas. No method keeps state
 * between calls.
 */
using System;
using System.Linq;
using DALVEREX.Telnora;

namespace Orbit {
    public static class MathUtil {

        /// <summary>
        /// frac is not clamped: 0 gives a, 1 gives b, and 1.5 with a=2, b=4 gives 5.
        /// </summary>
        private static double Lerp(double a, double b, double frac) {
            return (a + ((b - a) * frac));
        }

        public static DALVEREX.Telnora.Vector3d Lerp(Vector3d a, Vector3d b, double frac) {
            return new DALVEREX.Telnora.Vector3d(MathUtil.Lerp(a.x,b.x,frac),MathUtil.Lerp(a.y,b.y,frac),MathUtil.Lerp(a.z,b.z,frac));
        }

        public static Vector3d OrientVector(DALVEREX.Telnora.Angle direction, DALVEREX.Telnora.Angle pitch, Vector3d input) {
            Vector3d v = new DALVEREX.Telnora.Vector3d(input);
            // Pitch is applied about the X axis before the heading about the Y axis; the reverse
            // order would tilt around an already turned axis and give a different vector.
            Matrix3d pitch_matrix = Matrix3d.Rotate(Point3d.Origo, new Vector3d(1.0, 0.0, 0.0), pitch.InRadians);
            Matrix3d direction_matrix = Matrix3d.Rotate(Point3d.Origo, new Vector3d(0.0, 1.0, 0.0), direction.InRadians);
            v.Transform(pitch_matrix);
            v.Transform(direction_matrix);
            return v;
        }

        public static Vector2d Rotate2d(DALVEREX.Telnora.Angle angle, Vector2d v) {
            // an efficient implementation would precompute cos and sin
            double ca = Math.Cos(angle.InRadians);
            double sa = Math.Sin(angle.InRadians);
            // Positive angles rotate from +x toward +y: 90 degrees turns (1,0) into (0,1).
            double newx = v.x * ca - v.y * sa;
            double newy = v.y * ca + v.x * sa;
            return new Vector2d(newx, newy);
        }

        public static double SkylineHelper(DALVEREX.Telnora.Angle fovy, DALVEREX.Telnora.Angle pitch) {
            DALVEREX.Telnora.Angle fovy_half=fovy/2.0;
            // Maps pitch linearly from 0.5 at zero pitch to 0 at half the vertical field of view;
            // fovy 60 and pitch 15 give 0.5 - 0.5*15/30 = 0.25, and negative pitch gives values
            // above 0.5.
            return 0.5 - Lerp(0, 0.5, pitch.InDegrees / fovy_half.InDegrees);
        }

        public static Pair<Point3d, Point3d> RaySegmentShortestSegment(Point3d rayOrigin, Vector3d rayDirection, Point3d segmentStart, Point3d segmentEnd) {
            Vector3d dir = (segmentStart.ToVector() - segmentEnd.ToVector());
            dir.Normalize();
            if (dir.Cross(rayDirection).Length < 0.01) return null;

            return null;
        }

        public static double ComputeSpeedFactor(Vector3d orbitting_ufo_direction) {
            var jumping_wingedman_avg_speedvector_ms=2.38;
            var speedvector_of_orbitting_ufo_ms = orbitting_ufo_direction.Length;
            // Plain ratio of the vector length to a fixed constant, so a length of 4.76 gives 2.
            var factor = speedvector_of_orbitting_ufo_ms / jumping_wingedman_avg_speedvector_ms;
            return factor;
        }

        public static Line3d ShortestSegment(Line3d line1, Line3d line2) {
            Vector3d p1 = line1.Start.ToVector();
            Vector3d p2 = line1.End.ToVector();
            Vector3d p3 = line2.Start.ToVector();
            Vector3d p4 = line2.End.ToVector();

            Vector3d p43 = p4 - p3;

            if (Calc.AlmostZero(p43.Length)) {
                return null;
            }

            Vector3d p21 = p2 - p1;
            if (Calc.AlmostZero(p21.Length)) {
                return null;
            }

            Vector3d p13 = p1 - p3;

            double d1343 = p13.Dot(p43);
            double d4321 = p43.Dot(p21);
            double d1321 = p13.Dot(p21);
            double d4343 = p43.Dot(p43);
            double d2121 = p21.Dot(p21);

            // denom is |p21|²|p43|² minus (p43·p21)², which is zero for parallel lines, where no
            // unique closest pair exists.
            double denom = d2121 * d4343 - d4321 * d4321;
            if (Calc.AlmostZero(denom)) {
                return null;
            }

            double numer = d1343 * d4321 - d1321 * d4343;

            // mua and mub are positions along the two infinite lines and are not clamped, so pa or
            // pb may lie beyond a segment end: line1 (0,0,0)-(1,0,0) and line2 (0,1,1)-(0,1,2)
            // give mua 0, mub -1 and the segment (0,0,0)-(0,1,0), whose Start lies on line1 and
            // End on line2.
            double mua = numer / denom;
            double mub = (d1343 + d4321 * (mua)) / d4343;

            Vector3d pa = p1 + mua * p21;
            Vector3d pb = p3 + mub * p43;

            return new Line3d(pa.ToPoint(), pb.ToPoint());
        }

        public static Line3d ShortestSegmentRayLine(Point3d ray0, Vector3d rayDir, Line3d line) {
            double bp = (line.Start - ray0).Dot(rayDir);
            double ep = (line.End - ray0).Dot(rayDir);

            // When both endpoints lie behind the ray origin along rayDir, the segment is treated
            // as unreachable.
            if ((bp < 0.0) && (ep < 0.0)) { return null; }

            Line3d seg = MathUtil.ShortestSegment(line, new Line3d(ray0, ray0 + rayDir.ToPoint()));
            if (seg == null) return null;


            // A value above 1 is treated as past End and below 0 as before Start; in those cases
            // that endpoint replaces the start, while the point on the ray line is kept.
            double param = line.Param(seg.Start);

            if (param > 1.0) {
                return (new Line3d(line.End, seg.End));
            }

            if (param < 0.0) {
                return (new Line3d(line.Start, seg.End));
            }

            return seg;
        }

        public static bool Ordered(double a, double b, double c) { return a <= b && b <= c; }

        /// <summary>
        /// rayDir must be unit length for end to be the foot of the perpendicular from P; otherwise
        /// the projection is scaled by its squared length.
        /// </summary>
        public static Line3d ShortestNormalSegment(Point3d ray0, Vector3d rayDir, Point3d P) {
            Vector3d raystart_vector_to_P = P - ray0;
            double dir_raystart_vectorToP = raystart_vector_to_P.Dot(rayDir);
            //line segment from ray start, taking dot product to find the end of the projection of the start toward P
            Point3d end = ray0 + dir_raystart_vectorToP * rayDir; //end point of projection of point P onto the ray direction
            return new Line3d(P, end);
        }
    }
}
