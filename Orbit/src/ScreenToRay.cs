/*
 * Converts a pixel position into a unit view-ray direction for a camera. The camera axes give the
 * corners of an image rectangle at a pixel-scaled near distance, and these are blended bilinearly
 * by the pixel's fractional position. Viewport size and field of view are fixed at construction,
 * while the axes are read on each call.
 */
using System;
using DALVEREX.Telnora;

namespace Orbit {
    public class ScreenToRay {
        private Camera camera;
        private double width;
        private double height;
        private double near;

        public ScreenToRay(Camera camera, Angle fovy, int viewportWidth, int viewportHeight) {
            this.camera = camera;
            width = (double)viewportWidth;
            height = (double)viewportHeight;
            InitNear(fovy);
        }

        /// <summary>
        /// Height 600 and fovy 90 degrees give tan 45 = 1, so near is 300, the distance at which
        /// 600 pixels span the field of view.
        /// </summary>
        private void InitNear(Angle fovy) {
            //halv_viewport_height=near*tan(radian(fovy/2.0))
            near = height / 2.0 / Math.Tan((fovy / 2.0).InRadians);
        }

        public Vector3d ComputeRay(int x, int y) {
            Vector3d lefttop, righttop, leftbottom, rightbottom;
            ComputeCornerVectors(out lefttop, out righttop, out leftbottom, out rightbottom);
            double xfrac, yfrac;
            ComputeFractions(x, y, out xfrac, out yfrac);
            // The first two corners filled by ComputeCornerVectors are its bottom pair, so this
            // blend runs along the bottom edge, and yfrac 1, from y = 0, picks the upper row.
            Vector3d leftright_vec = MathUtil.Lerp(lefttop, righttop, xfrac);
            Vector3d leftright_bottom_vec = MathUtil.Lerp(leftbottom, rightbottom, xfrac);
            Vector3d cortheader_vec = MathUtil.Lerp(leftright_vec, leftright_bottom_vec, yfrac);
            cortheader_vec.Normalize();
            return cortheader_vec;
        }

        private void ComputeFractions(int x, int y, out double xfrac, out double yfrac) {
            // x = 0 maps to 0 and x = width-1 to 1; y is flipped so that row 0 is the top.
            xfrac = x / (width - 1);
            yfrac = 1.0 - ((y) / (height - 1));
        }

        private void ComputeCornerVectors(out Vector3d leftBottom, out Vector3d rightBottom, out Vector3d leftTop, out Vector3d rightTop) {
            Vector3d near_rectangle_vec = -camera.GetLocalZAxis() * near;
            Vector3d xvec = -camera.GetLocalXAxis();
            Vector3d yvec = -camera.GetLocalYAxis();
            Vector3d xhalv = xvec * width / 2.0;
            Vector3d yhalv = yvec * height / 2.0;

            leftBottom = near_rectangle_vec + xhalv + yhalv;
            rightBottom = near_rectangle_vec - xhalv + yhalv;
            leftTop = near_rectangle_vec + xhalv - yhalv;
            rightTop = near_rectangle_vec - xhalv - yhalv;
        }
    }
}
