using DALVEREX.Telnora;

namespace Orbit {
    /// <summary>
    /// Moves the camera into its surrounding space.
    /// Camera position and camera direction are changed.
    /// </summary>
    public class TranslateToCam : MousePanOrbit.IContext {
        public delegate int GetViewportHeight();
        private Camera cam;
        private GetViewportHeight getViewportHeight;
        private bool allinside=true;
        private double materialdistance=1.0;

        public TranslateToCam(Camera cam, GetViewportHeight viewportHeightGetter) {
            this.cam = cam;
            this.getViewportHeight = viewportHeightGetter;
        }

        /// <summary>
        /// Translates the camera left and right.
        /// Positive units number move towords +x.
        /// </summary>
        public void HorisontalPan(int units) {
            // Speed scales with the distance to visible geometry, so panning feels the same at any
            // zoom level.
            double speed=materialdistance*CameraConfig.PanHorisontalSpeed;
            if (speed<CameraConfig.MinPanHorisontalSpeed) speed=CameraConfig.MinPanHorisontalSpeed;
            cam.SlideHorisontally(-speed*units);
        }

        /// <summary>
        /// Translates the camera up and down.
        /// Positive units number move towards +y.
        /// </summary>
        public  void VerticalPan(int units) {
            double speed=materialdistance*CameraConfig.PanVerticalSpeed;
            if (speed<CameraConfig.MinPanVerticalSpeed) speed=CameraConfig.MinPanVerticalSpeed;
            cam.SlideAlongHeadAxis(speed * units);
        }

        public void EnableCloseupMode() {
            allinside=false;
        }

        public void DisableCloseupMode() {
            allinside=true;
        }

        public void SetMaterialDistance(double distance) {
            materialdistance = distance;
        }

        /// <summary>
        /// Orbits the camera horisontally. The center of rotation can be switched 
        /// to the world center or some point in front of the camera.
        /// </summary>
        public void HorisontalOrbit(int units) {
            Angle angle = Angle.Degrees(units) * CameraConfig.OrbitHorisontalSpeed;
            // In the default mode the camera orbits the world axis. In closeup mode it orbits a
            // point materialdistance ahead.
            if (allinside)
                cam.OrbitAroundVertical(0.0, 0.0, angle);
            else
                cam.OrbitAroundVertical(materialdistance, angle);
        }

        /// <summary>
        /// Orbits the camera vertically. The center of rotation can be switched 
        /// to the world center or some point in front of the camera.
        /// </summary>
        public void VerticalOrbit(int units) {
            // This uses OrbitHorisontalSpeed, not OrbitVerticalSpeed. Closeup mode passes the
            // negated angle.
            Angle angle = -Angle.Degrees(units) *CameraConfig.OrbitHorisontalSpeed;
            if (allinside)
                cam.OrbitAroundHorisontal(Point3d.Origo, angle);
            else
                cam.OrbitAroundHorisontal(materialdistance, -angle);
        }

        /// <summary>
        /// Translates the camera forward and backwards.
        /// </summary>
        public void Move(int units, Vector3d dir) {
            // Negative units zoom out at a fixed rate. Zoom-in slows as geometry gets closer.
            double speed = units<0? CameraConfig.ZoomOutSpeed  : materialdistance * CameraConfig.ZoomInSpeed;
            cam.Move(speed*units*dir);
        }

        public bool OrbitWholePart {
            get { return allinside; }
        }



        public int ViewportHeight {
            get { return getViewportHeight.Invoke(); }
        }

        public int NoseYSign {
            get {
                return SignOf(cam.GetLocalZAxis().y);
            }
        }

        public int HeadYSign {
            get { return SignOf(cam.GetLocalYAxis().y); }
        }

        private int SignOf(double d) {
            // Zero counts as -1.
            return (d > 0) ? 1 : -1;
        }
    }
}
