namespace Beveled
{
    /// <summary>
    /// Wraps the OpenGL depth-buffer switches as write-only properties; each set acts immediately
    /// on the current GL context.
    /// </summary>
    public class DepthHandler
    {
        public bool Write
        {
            set { OpenTK.Graphics.GL.DepthMask(value); }
        }
        public bool Read
        {
            set
            {
                if (value) OpenTK.Graphics.GL.Enable(OpenTK.Graphics.EnableCap.DepthTest);
                else OpenTK.Graphics.GL.Disable(OpenTK.Graphics.EnableCap.DepthTest);
            }
        }
    }
}
