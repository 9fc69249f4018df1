using System;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;

using Orbit;
using DALVEREX.Telnora;
using Vector3d = DALVEREX.Telnora.Vector3d;

namespace Beveled
{
    /// <summary>
    /// Draws a normalised part under the orbit camera; the right button orbits, the middle button
    /// pans and the wheel moves towards the cursor.
    /// </summary>
    public class BeveledWindow : GameWindow
    {
        private BevelPart part;
        private Camera cam = new Camera();
        private TranslateToCam ctx;
        private MousePanOrbit mpo;

        public BeveledWindow(BevelPart part)
            : base(800, 600, new GraphicsMode(32, 24, 0, 0), "Beveled")
        {
            this.part = part;
            ctx = new TranslateToCam(cam, () => ClientSize.Height);
            mpo = new MousePanOrbit(ctx);

            // The camera starts at the origin inside the part: step back and look down on it.
            cam.Move(new Vector3d(0, 0, 4));
            cam.OrbitAroundHorisontal(Point3d.Origo, Angle.Degrees(-30));
        }

        protected override void OnLoad(EventArgs e)
        {
            // Render enables blending for the translucent faces but leaves the function to us.
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.Enable(EnableCap.Blend);
        }

        protected override void OnResize(EventArgs e)
        {
            GL.Viewport(0, 0, ClientSize.Width, ClientSize.Height);
        }

        protected override void OnRenderFrame(FrameEventArgs e)
        {
            Matrix4d projection = Matrix4d.CreatePerspectiveFieldOfView(VisualConfig.FieldOfViewVertical.InRadians,
                ClientSize.Width / (double)ClientSize.Height, VisualConfig.NearPlaneDistance, VisualConfig.FarPlaneDistance);
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadMatrix(ref projection);

            // The camera looks along its negative local z axis, as ScreenToRay and DistanceComputer assume.
            Vector3d eye = cam.Position, target = eye - cam.GetLocalZAxis(), up = cam.GetLocalYAxis();
            Matrix4d view = Matrix4d.LookAt(eye.x, eye.y, eye.z, target.x, target.y, target.z, up.x, up.y, up.z);
            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadMatrix(ref view);

            Render.Backdrop(cam);
            Render.DrawChecker();
            Render.DrawSurfaces(part);
            Render.ConnectionLines(part);
            SwapBuffers();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            UpdateMaterialDistance();
            if (e.Button == MouseButton.Right)
                mpo.MouseOrbitDown(e.X, e.Y);
            if (e.Button == MouseButton.Middle)
                mpo.MouseButtonPanDown(e.X, e.Y);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (e.Button == MouseButton.Right)
                mpo.MouseOrbitUp(e.X, e.Y);
            if (e.Button == MouseButton.Middle)
                mpo.MouseButtonPanUp(e.X, e.Y);
        }

        protected override void OnMouseMove(MouseMoveEventArgs e)
        {
            mpo.MouseMoveTo(e.X, e.Y);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            UpdateMaterialDistance();
            // CameraConfig's zoom speeds count WinForms' 120 units per notch; OpenTK counts notches.
            Vector3d ray = new ScreenToRay(cam, VisualConfig.FieldOfViewVertical, ClientSize.Width, ClientSize.Height).ComputeRay(e.X, e.Y);
            mpo.MouseWheel(e.Delta * 120, ray);
        }

        /// <summary>
        /// Pan and zoom speeds scale with the distance to the nearest visible edge; close to the
        /// part the camera orbits a point that far ahead instead of the origin.
        /// </summary>
        private void UpdateMaterialDistance()
        {
            double d = DistanceComputer.ComputeDistance(VisualConfig.FieldOfViewVertical, cam, VisualConfig.FarPlaneDistance,
                VisualConfig.NearPlaneDistance, ClientSize.Width, ClientSize.Height, part.ComputeVectorizedGeometry());
            ctx.SetMaterialDistance(d);
            if (d < VisualConfig.CloseUpDistance)
                ctx.EnableCloseupMode();
            else
                ctx.DisableCloseupMode();
        }
    }
}
