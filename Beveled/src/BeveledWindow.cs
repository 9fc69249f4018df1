using System;
using System.Collections.Generic;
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
    /// pans and the wheel moves towards the cursor. The left button edits the connections: a click
    /// on a connection's delete cross removes it, a click on a snap point adds one; the list is
    /// written to standard output when the window closes.
    /// </summary>
    public class BeveledWindow : GameWindow
    {
        private BevelPart part;
        private Camera cam = new Camera();
        private TranslateToCam ctx;
        private MousePanOrbit mpo;
        private MagnetoEffect snap = new MagnetoEffect();
        private MagnetoEffect crosses = new MagnetoEffect();
        private Drawer<List<Line3d>> picking = new Drawer<List<Line3d>>();
        private Point3d picked;
        private DepthHandler depth = new DepthHandler();

        public BeveledWindow(BevelPart part)
            : base(800, 600, new GraphicsMode(32, 24, 0, 0), "Beveled")
        {
            this.part = part;
            ctx = new TranslateToCam(cam, () => ClientSize.Height);
            mpo = new MousePanOrbit(ctx);
            snap.MagnetRadius = VisualConfig.MagnetoRadius;
            crosses.MagnetRadius = VisualConfig.DeleteCrossSize / 2;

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

            // The overlays show through the part; Backdrop turns the depth test on again.
            depth.Read = false;
            picking.OnPaint(DrawPicking);
            // The magnets sit at the pixels where this frame draws the snap points and crosses.
            Matrix4d viewProjection = view * projection;
            snap.ClearMagnets();
            foreach (Pair<Point3d, Poly2d> point in part.ComputeMagnetoPoints())
            {
                OpenTK.Vector2d pixel = ToPixel(point.First, viewProjection);
                snap.AddMagnet(point.First, (int)pixel.X, (int)pixel.Y);
            }
            DrawCrosses(viewProjection);
            SwapBuffers();
        }

        /// <summary>
        /// Where a point is drawn, in window pixels from the top left as the mouse events count them.
        /// </summary>
        private OpenTK.Vector2d ToPixel(Point3d point, Matrix4d viewProjection)
        {
            OpenTK.Vector3d ndc = OpenTK.Vector3d.TransformPerspective(new OpenTK.Vector3d(point.x, point.y, point.z), viewProjection);
            return new OpenTK.Vector2d((ndc.X + 1) / 2 * ClientSize.Width, (1 - ndc.Y) / 2 * ClientSize.Height);
        }

        private void DrawPicking(List<Line3d> lines)
        {
            Render.SetColor(VisualConfig.RGBPicking);
            using (GLDraw.Begin(BeginMode.Lines))
                foreach (Line3d line in lines)
                {
                    GL.Vertex3(line.Start.x, line.Start.y, line.Start.z);
                    GL.Vertex3(line.End.x, line.End.y, line.End.z);
                }
            GL.PointSize((float)VisualConfig.PickPointSize);
            using (GLDraw.Begin(BeginMode.Points))
                GL.Vertex3(picked.x, picked.y, picked.z);
        }

        /// <summary>
        /// A cross of DeleteCrossSize pixels at each connection's midpoint, drawn in window pixels;
        /// each is also the magnet that a click deletes its connection through.
        /// </summary>
        private void DrawCrosses(Matrix4d viewProjection)
        {
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0, ClientSize.Width, ClientSize.Height, 0, -1, 1);
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.LoadIdentity();

            double arm = VisualConfig.DeleteCrossSize / 2;
            crosses.ClearMagnets();
            Render.SetColor(VisualConfig.RGBConnection);
            using (GLDraw.Begin(BeginMode.Lines))
                foreach (Pair<Point3d, Connection> cross in part.ComputeDeletePoints())
                {
                    OpenTK.Vector2d pixel = ToPixel(cross.First, viewProjection);
                    crosses.AddMagnet(cross.Second, (int)pixel.X, (int)pixel.Y);
                    GL.Vertex2(pixel.X - arm, pixel.Y - arm);
                    GL.Vertex2(pixel.X + arm, pixel.Y + arm);
                    GL.Vertex2(pixel.X - arm, pixel.Y + arm);
                    GL.Vertex2(pixel.X + arm, pixel.Y - arm);
                }

            // Give the frame's own matrices back, as Render's screen-space drawing does.
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            UpdateMaterialDistance();
            if (e.Button == MouseButton.Right)
                mpo.MouseOrbitDown(e.X, e.Y);
            if (e.Button == MouseButton.Middle)
                mpo.MouseButtonPanDown(e.X, e.Y);
            if (e.Button == MouseButton.Left)
            {
                Connection connection = (Connection)crosses.WhichMagnet(e.X, e.Y);
                Point3d point = (Point3d)snap.WhichMagnet(e.X, e.Y);
                if (connection != null)
                    part.DeleteConnection(connection);
                else if (point != null)
                    part.CreateClosestPossibleConnection(point);
            }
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
            picked = (Point3d)snap.WhichMagnet(e.X, e.Y);
            if (picked != null)
                picking.TurnOn(part.GetEntityVectorList(picked));
            else
                picking.TurnOff();
        }

        protected override void OnClosed(EventArgs e)
        {
            Console.Write(part.GetConnectionListString());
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
