/*
 * Describes a perspective view volume by camera position, direction, up vector, near and far
 * distances, vertical field of view and viewport size, and builds its six bounding planes on
 * demand. The fields must be set before any plane method is called, because each plane is computed
 * from their current values.
 */
using System;
using DALVEREX.Telnora;

namespace Orbit {
    public class ViewFrustum {
        public double Near;
        public double Far;
        public int ViewportWidth;
        public int ViewportHeight;
        public DALVEREX.Telnora.Angle FovY;
        public Point3d CameraPosition;
        private Vector3d cameraDirection;
        public Vector3d CameraHead;

        public Vector3d CameraDirection {
            get { return cameraDirection; }
            // Normalizing on assignment lets plane placement and depth measurement treat the
            // direction as a unit vector.
            set { cameraDirection = value; cameraDirection.Normalize(); }
        }

        public Plane3d FarPlane() {
            Point3d FarPoint = PointInFrontOfCamera(Far);
            // The far normal faces back toward the camera and the near normal faces forward, so
            // for both planes the positive side is the space between them.
            Vector3d normal = -CameraDirection;
            return new Plane3d(FarPoint, normal);
        }


        public Plane3d NearPlane() {
            Point3d NearPoint = PointInFrontOfCamera(Near);
            Vector3d normal = CameraDirection;
            return new Plane3d(NearPoint, normal);
        }

        /// <summary>
        /// Informs about the position and direction of the camera.
        /// </summary>
        private void AsCamera(out Point3d origin, out Vector3d normal) {
            origin = new Point3d(CameraPosition);
            normal = new Vector3d(CameraDirection);
        }

        public Plane3d TopPlane() {
            Point3d CameraOrigin;
            Vector3d normal;
            AsCamera(out CameraOrigin, out normal);
            normal = -CameraYAxis;
            // Tilts the negated up axis about the camera X axis by half the vertical field of
            // view; BottomPlane mirrors this with the up axis and the negated angle.
            normal.Transform(Matrix3d.Rotate(Point3d.Origo, CameraXAxis, FovY.InRadians / 2.0));
            return new Plane3d(CameraOrigin, normal);
        }

        public Plane3d BottomPlane() {
            Point3d CameraOrigin;
            Vector3d normal;
            AsCamera(out CameraOrigin, out normal);
            normal = CameraYAxis;
            normal.Transform(Matrix3d.Rotate(Point3d.Origo, CameraXAxis, -FovY.InRadians / 2.0));
            return new Plane3d(CameraOrigin, normal);
        }

        private Vector3d CameraXAxis {
            get {
                // Direction cross head, which is unit length only when both are unit vectors and
                // perpendicular.
                return CameraDirection.Cross(CameraHead);
            }
        }

        private Vector3d CameraYAxis {
            get { return new Vector3d(CameraHead); }
        }

        public Plane3d LeftPlane() {
            return VerticalPlane(+1);
        }

        private DALVEREX.Telnora.Angle FovX {
            get {
                // tan(fovx/2)/tan(fovy/2)=Width/Height;
                // fovx=2*atan(Width/Height*tan(fovy/2));
                DALVEREX.Telnora.Angle FovX = DALVEREX.Telnora.Angle.Radians(2.0 * Math.Atan((double)ViewportWidth * Math.Tan(FovY.InRadians / 2.0) / (double)ViewportHeight));
                return FovX;
            }
        }

        // +1 for left, -1 for right
        private Plane3d VerticalPlane(int xsign) {
            Point3d CameraOrigin;
            Vector3d normal;
            AsCamera(out CameraOrigin, out normal);
            normal = CameraXAxis;
            // xsign picks which way the X axis is turned about the up vector by half the
            // horizontal field of view.
            normal.Transform(Matrix3d.Rotate(CameraOrigin, CameraHead, xsign * FovX.InRadians / 2.0));
            return new Plane3d(CameraOrigin, normal);
        }

        public Plane3d RightPlane() {
            Plane3d Left = VerticalPlane(-1);
            // Turns the other way and flips the normal, mirroring LeftPlane across the view
            // direction.
            return new Plane3d(Left.Origo, -Left.Normal);
        }

        private Point3d PointInFrontOfCamera(double distance) {
            var p = (CameraPosition.ToVector() + CameraDirection * distance).ToPoint();
            return p;
        }

    }
}
