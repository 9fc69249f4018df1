using System;
using DALVEREX.Telnora;
using Orbit;
using Xunit;

namespace Beveled.Tests
{
    /// <summary>
    /// A camera 4 back from the origin on +z, looking at it along -z, driven as the window drives it.
    /// </summary>
    public class OrbitTests
    {
        private Camera cam = new Camera();
        private TranslateToCam ctx;
        private MousePanOrbit mouse;

        public OrbitTests()
        {
            cam.Move(new Vector3d(0, 0, 4));
            ctx = new TranslateToCam(cam, () => 601);
            mouse = new MousePanOrbit(ctx);
        }

        private static void Near(double x, double y, double z, Vector3d v)
        {
            Assert.Equal(x, v.x, 6);
            Assert.Equal(y, v.y, 6);
            Assert.Equal(z, v.z, 6);
        }

        private void AssertLooksAtOrigin(double distance)
        {
            Vector3d p = cam.Position;
            Assert.Equal(distance, p.Length, 6);
            Near(-p.x / distance, -p.y / distance, -p.z / distance, -cam.GetLocalZAxis());
        }

        [Fact]
        public void PanDragSlidesCameraAgainstTheMouse()
        {
            // 10 pixels right and 10 down, at 0.0012 units per pixel for material distance 1.
            mouse.MouseButtonPanDown(100, 100);
            mouse.MouseMoveTo(110, 110);
            mouse.MouseButtonPanUp(110, 110);
            Near(-0.012, 0.012, 4, cam.Position);

            mouse.MouseMoveTo(300, 300);
            Near(-0.012, 0.012, 4, cam.Position);
        }

        [Fact]
        public void OrbitDragTurnsCameraAroundOrigin()
        {
            // 100 pixels right at 0.3 degrees per pixel: 30 degrees around the vertical axis.
            mouse.MouseOrbitDown(400, 100);
            mouse.MouseMoveTo(500, 100);
            Near(-2, 0, 4 * Math.Cos(Math.PI / 6), cam.Position);
            AssertLooksAtOrigin(4);

            // 100 pixels down: 30 degrees over the horizontal axis, up and looking down.
            mouse.MouseMoveTo(500, 200);
            mouse.MouseOrbitUp(500, 200);
            Assert.Equal(2, cam.Position.y, 6);
            AssertLooksAtOrigin(4);
        }

        [Fact]
        public void WheelMovesAlongRayWithDistanceScaledSpeed()
        {
            Vector3d centre = new ScreenToRay(cam, Angle.Degrees(40), 801, 601).ComputeRay(400, 300);
            mouse.MouseWheel(120, centre);
            Near(0, 0, 4 - 0.36, cam.Position);
            ctx.SetMaterialDistance(2);
            mouse.MouseWheel(120, centre);
            Near(0, 0, 4 - 0.36 - 0.72, cam.Position);
            // Zooming out ignores the material distance.
            mouse.MouseWheel(-120, centre);
            Near(0, 0, 4 - 0.36 - 0.72 + 0.24, cam.Position);
        }

        [Fact]
        public void ScreenToRayCentreIsViewAxisAndEdgesAreHalfTheFieldOfView()
        {
            mouse.MouseOrbitDown(400, 100);
            mouse.MouseMoveTo(450, 150);
            ScreenToRay rays = new ScreenToRay(cam, Angle.Degrees(40), 801, 601);
            Vector3d axis = -cam.GetLocalZAxis();
            Near(axis.x, axis.y, axis.z, rays.ComputeRay(400, 300));

            Vector3d top = rays.ComputeRay(400, 0);
            Assert.Equal(Math.Cos(Angle.Degrees(20).InRadians), top.Dot(axis), 6);
            Assert.True(top.Dot(cam.GetLocalYAxis()) > 0);
            Assert.True(rays.ComputeRay(0, 300).Dot(cam.GetLocalXAxis()) < 0);
        }

        [Fact]
        public void DistanceComputerFindsNearestVisibleEdgeOfSample()
        {
            var mesh = Sample.Load().Normalize().ComputeVectorizedGeometry();
            // The bottom outline's front edge lies at z = 0.6.
            double d = DistanceComputer.ComputeDistance(Angle.Degrees(40), cam, 12, 0.0001, 800, 600, mesh);
            Assert.Equal(3.4, d, 6);

            // Looking away nothing is visible: the far distance comes back.
            cam.Turn(Angle.Degrees(180));
            Assert.Equal(12, DistanceComputer.ComputeDistance(Angle.Degrees(40), cam, 12, 0.0001, 800, 600, mesh));
        }
    }
}
