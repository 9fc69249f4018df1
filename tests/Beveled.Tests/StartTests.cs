using OpenTK;
using OpenTK.Graphics.OpenGL;
using Xunit;

namespace Beveled.Tests
{
    /// <summary>
    /// Opens the real window on the normalised sample (needs a display: xvfb-run), lets it draw one
    /// frame and reads the shown pixels back.
    /// </summary>
    public class StartTests
    {
        class OneFrame : BeveledWindow
        {
            public byte[] Pixels;

            public OneFrame(BevelPart part) : base(part) { }

            protected override void OnRenderFrame(FrameEventArgs e)
            {
                base.OnRenderFrame(e);
                Pixels = new byte[ClientSize.Width * ClientSize.Height * 3];
                // Mesa's software renderer (under Xvfb) keeps the frame in the back buffer after the swap.
                GL.ReadBuffer(ReadBufferMode.Back);
                GL.PixelStore(PixelStoreParameter.PackAlignment, 1);
                GL.ReadPixels(0, 0, ClientSize.Width, ClientSize.Height, PixelFormat.Rgb, PixelType.UnsignedByte, Pixels);
                Exit();
            }
        }

        [Fact]
        public void WindowDrawsPartFacesAndConnections()
        {
            byte[] p;
            using (OneFrame window = new OneFrame(Sample.Load().Normalize()))
            {
                window.Run(30.0);
                p = window.Pixels;
            }
            int faces = 0, connections = 0;
            for (int i = 0; i < p.Length; i += 3)
            {
                int r = p[i], g = p[i + 1], b = p[i + 2];
                // Teal faces (RGBTopTriangles, RGBBottomTriangles) over the grey floor; the sky
                // never has green 40 above red with green and blue this close.
                if (g > r + 40 && System.Math.Abs(g - b) < 10)
                    faces++;
                // Red rulings (RGBConnection to RGBConnectionBottom).
                if (r > g + 50 && r > b + 50)
                    connections++;
            }
            Assert.True(faces > p.Length / 3 / 20, "faces cover " + faces + " pixels");
            Assert.True(connections > 50, "connections cover " + connections + " pixels");
        }
    }
}
