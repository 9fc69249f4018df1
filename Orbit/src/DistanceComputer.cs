/*
 * Estimates how far ahead of a camera the nearest visible mesh geometry lies. A view frustum is
 * built from the camera and projection settings, and each line is clipped to it by
 * MaterialDistance. The smallest depth of the surviving endpoints along the view direction is
 * returned, or the far-plane distance when no endpoint lies nearer.
 */
using System.Collections.Generic;
using DALVEREX.Telnora;

namespace Orbit {
    public class DistanceComputer {

        public static double ComputeDistance(DALVEREX.Telnora.Angle fovy, Orbit.Camera cam, double far_plane_distance, double near_plane_distance, int viewport_width, int viewport_height, List<DALVEREX.Telnora.Line3d> mesh) {
            ViewFrustum frustum = BuildFrustum(fovy, cam, viewport_width, viewport_height, far_plane_distance, near_plane_distance);
            MaterialDistance materialdistance = new MaterialDistance(frustum);
            materialdistance.DefaultDistance = far_plane_distance;
            
            foreach (var orbit_line in mesh) {
                materialdistance.TakeLineIntoAccount(orbit_line);
            }
            var dist = materialdistance.GetMaterialDistance();
            return dist;
        }

        private static ViewFrustum BuildFrustum(DALVEREX.Telnora.Angle fovy, Orbit.Camera cam, int viewport_width, int viewport_height, double far_plane_distance, double near_plane_distance) {
            ViewFrustum frustum = new ViewFrustum();
            // The camera looks down its negative local Z axis, so the frustum direction is that
            // axis negated, and its local Y axis serves as the up vector.
            frustum.CameraDirection = -cam.GetLocalZAxis();
            frustum.CameraHead = cam.GetLocalYAxis();
            frustum.CameraPosition = cam.Position.ToPoint();
            frustum.Far = far_plane_distance;
            frustum.Near = near_plane_distance;
            frustum.FovY = fovy;
            frustum.ViewportWidth = viewport_width;
            frustum.ViewportHeight = viewport_height;
            return frustum;
        }
    }
}
