using System;
using System.IO;
using DALVEREX.Telnora;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using Xunit;

namespace Beveled.Tests
{
    /// <summary>
    /// The normalised sample: the top outline's first edge runs from (-0.8, 0.1, 0.5) to (0.8, 0.1, 0.5),
    /// the bottom one's from (-0.8, -0.1, 0.6) to (0.8, -0.1, 0.6).
    /// </summary>
    public class EditingTests
    {
        private BevelPart part = Sample.Load().Normalize();

        [Fact]
        public void ClosestPossibleConnectionJoinsPointToNearestOppositePoint()
        {
            part.CreateClosestPossibleConnection(new Point3d(0.2, 0.1, 0.5));
            Assert.Equal(9, part.Ribbons[0].Connections.Count);
            Connection added = part.Ribbons[0].Connections[8];
            // 50 along both outlines (of 271.42 on top, 302.83 at the bottom), in plan units.
            Assert.Equal(50 / 271.4159, added.TopParam, 4);
            Assert.Equal(50 / 302.8319, added.BottomParam, 4);

            // A point off every outline connects nothing.
            part.CreateClosestPossibleConnection(new Point3d(0, 0.1, 0));
            Assert.Equal(9, part.Ribbons[0].Connections.Count);
            Assert.Equal(4, part.Ribbons[1].Connections.Count);
        }

        /// <summary>
        /// The real window (needs a display: xvfb-run) gets left clicks, after its first frame, at the
        /// pixels where GL drew the given points; then it closes.
        /// </summary>
        class Clicks : BeveledWindow
        {
            private Point3d[] points;

            public Clicks(BevelPart part, params Point3d[] points) : base(part)
            {
                this.points = points;
            }

            protected override void OnRenderFrame(FrameEventArgs e)
            {
                base.OnRenderFrame(e);
                Matrix4d projection, view;
                GL.GetDouble(GetPName.ProjectionMatrix, out projection);
                GL.GetDouble(GetPName.ModelviewMatrix, out view);
                foreach (Point3d p in points)
                {
                    OpenTK.Vector3d ndc = OpenTK.Vector3d.TransformPerspective(new OpenTK.Vector3d(p.x, p.y, p.z), view * projection);
                    OnMouseDown(new MouseButtonEventArgs((int)((ndc.X + 1) / 2 * ClientSize.Width),
                        (int)((1 - ndc.Y) / 2 * ClientSize.Height), MouseButton.Left, true));
                }
                // A frame may still come before the window closes: click once only.
                points = new Point3d[0];
                Exit();
            }
        }

        [Fact]
        public void WindowClicksDeleteAndAddConnectionsAndWriteListAtClose()
        {
            var crosses = part.ComputeDeletePoints();
            Assert.Equal(12, crosses.Count);
            // The first connection joins the middles of the first top and bottom edges.
            Assert.Equal(0, crosses[0].First.x, 6);
            Assert.Equal(0, crosses[0].First.y, 6);
            Assert.Equal(0.55, crosses[0].First.z, 6);
            // The bottom outline's first point, (10, 0) in plan, snaps to the top's first, (10, 5).
            Point3d snap = part.ComputeMagnetoPoints()[0].First;

            StringWriter output = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(output);
            using (Clicks window = new Clicks(part, crosses[0].First, snap))
                window.Run(30.0);
            Console.SetOut(stdout);

            string[] lines = output.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal(3, lines.Length);
            Assert.Equal(16, lines[0].Trim().Split(' ').Length);
            // The first connection (40 / 271.42 on top) is gone, the added one (0, 0) comes last.
            Assert.StartsWith("0.3092", lines[0]);
            Assert.EndsWith(" 0 0 ", lines[0]);
            Assert.Equal("0 0 0.25 0.25 0.5 0.5 0.75 0.75 ", lines[1]);
            Assert.Equal("", lines[2]);
        }

        [Fact]
        public void EntityVectorListIsPickedArcAtPickedHeight()
        {
            var edge = part.GetEntityVectorList(new Point3d(0.2, 0.1, 0.5));
            Assert.Single(edge);
            Assert.Equal(-0.8, edge[0].Start.x, 6);
            Assert.Equal(0.8, edge[0].End.x, 6);
            Assert.Equal(0.5, edge[0].End.z, 6);

            // The top's first R5 corner, centred on (90, 10), picked at its middle: steps of about
            // 5 degrees from (90, 5) to (95, 10).
            double c = 5 * Math.Sqrt(0.5) * 0.02;
            var corner = part.GetEntityVectorList(new Point3d(0.8 + c, 0.1, 0.4 + c));
            Assert.InRange(corner.Count, 17, 18);
            Assert.Equal(0.8, corner[0].Start.x, 6);
            Assert.Equal(0.5, corner[0].Start.z, 6);
            Assert.Equal(0.9, corner[corner.Count - 1].End.x, 6);
            Assert.Equal(0.4, corner[corner.Count - 1].End.z, 6);

            var bottom = part.GetEntityVectorList(new Point3d(0.2, -0.1, 0.6));
            Assert.Single(bottom);
            Assert.Equal(-0.1, bottom[0].Start.y, 9);
            Assert.Equal(0.6, bottom[0].Start.z, 6);

            Assert.Null(part.GetEntityVectorList(new Point3d(0, 0.1, 0)));
        }

        [Fact]
        public void MagnetoEffectFindsNearestMagnetWithinRadius()
        {
            MagnetoEffect magneto = new MagnetoEffect();
            magneto.MagnetRadius = VisualConfig.MagnetoRadius;
            magneto.AddMagnet("a", 100, 100);
            magneto.AddMagnet("b", 120, 100);
            Assert.Equal("a", magneto.WhichMagnet(105, 110));
            Assert.Equal("b", magneto.WhichMagnet(116, 100));
            Assert.Null(magneto.WhichMagnet(100, 131));
            magneto.DeleteMagnet("a");
            Assert.Equal("b", magneto.WhichMagnet(105, 110));
            magneto.ClearMagnets();
            Assert.Null(magneto.WhichMagnet(120, 100));
        }
    }
}
