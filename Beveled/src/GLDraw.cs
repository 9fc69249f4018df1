/*
 * GLDraw.Begin starts an OpenGL primitive and returns one shared instance whose Dispose ends it,
 * so a using block brackets drawing calls.
 */
using System;
using OpenTK.Graphics.OpenGL;

namespace Beveled
{
    public class GLDraw : IDisposable
    {
        private GLDraw()
        {
        }

        private static GLDraw drawer = new GLDraw();

        public static GLDraw Begin(BeginMode mode)
        {
            GL.Begin(mode);
            return drawer;
        }

        public void Dispose()
        {
            GL.End();
        }
    }
}
