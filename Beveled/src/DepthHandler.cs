/*
 * Write-only switches over OpenGL depth state: Write sets the depth mask and Read turns depth
 * testing on or off.
 */
namespace Beveled
{
    public class DepthHandler
    {
        public bool Write
        {
            set { OpenTK.Graphics.OpenGL.GL.DepthMask(value); }
        }
        public bool Read
        {
            set
            {
                if (value) OpenTK.Graphics.OpenGL.GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.DepthTest);
                else OpenTK.Graphics.OpenGL.GL.Disable(OpenTK.Graphics.OpenGL.EnableCap.DepthTest);
            }
        }
    }
}
