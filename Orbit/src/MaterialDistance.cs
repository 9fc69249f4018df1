/*
 * Accumulates the nearest depth of line geometry inside a view frustum. Each line passed to
 * TakeLineIntoAccount is clipped against the frustum's six planes, the remaining endpoints are
 * measured along the view direction, and the smallest depth seen so far is kept.
 * GetMaterialDistance is read after all lines have been fed in.
 */
using System;
using DALVEREX.Telnora;

namespace Orbit {
    public class MaterialDistance {

        private ViewFrustum frustum;
        /// <summary>
        /// Starts at the far distance, so only points nearer than the far plane ever lower it.
        /// </summary>
        private double distance;
        private bool distanceUpdated=false;
        private Plane3d[] planes = null;
        public double DefaultDistance=1;
        public double max=Double.MinValue;

        public MaterialDistance(ViewFrustum frustum) {
            this.frustum = frustum;
            distance = frustum.Far;
            DefaultDistance = frustum.Far;
        }

        public delegate void Feedback(Point3d start, Point3d end, Plane3d[] planes);
        public Feedback FeedbackCallback = null;

        public double GetMaterialDistance() {
            // Falls back to DefaultDistance when no endpoint came nearer than the far distance,
            // including when every line was clipped away or no line was given.
            if (distanceUpdated) return distance; else return DefaultDistance;
        }

        public void TakeLineIntoAccount(Line3d line) {
            if (planes == null) {
                planes = new Plane3d[6] {
                    frustum.FarPlane(),
                    frustum.NearPlane(),
                    frustum.TopPlane(),
                    frustum.BottomPlane(),
                    frustum.LeftPlane(),
                    frustum.RightPlane()
                };
            }
            foreach (Plane3d plane in planes) {
                line = SegmentHalfplaneSubtract.ClipAgainstPlane(plane.Origo, plane.Normal, line);
                if (line == null) return;
            }


            if (FeedbackCallback != null) FeedbackCallback.Invoke(line.Start, line.End, planes);

            TakeIntoAccount(line.Start);
            TakeIntoAccount(line.End);
        }


        private void TakeIntoAccount(Point3d point) {

            // CameraDirection is normalized, so the length equals the absolute depth: a camera at
            // the origin looking along (0,0,-1) and a point (3,4,-5) give 5.
            Vector3d temp = frustum.CameraDirection * frustum.CameraDirection.Dot(point.ToVector()-frustum.CameraPosition.ToVector());
            var dist= temp.Length;
            if (distance>dist) {
                distanceUpdated=true;
                distance=dist;
            }
            if (max==double.MinValue || distance>max) {
                max=distance;
            }
        }
    }
}
