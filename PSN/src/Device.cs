using System.Drawing;
using System.Drawing.Drawing2D;
using DALVEREX.Telnora;

namespace PSN
{
    /// <summary>
    /// The output device the painting operators draw on. Paths arrive in device space.
    /// </summary>
    public abstract class Device
    {
        /// <summary>
        /// Erases the page (erasepage, and showpage once the page is done).
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// The page is finished and can be emitted (showpage, copypage).
        /// </summary>
        public abstract void PageDone();

        /// <summary>
        /// The page rectangle in device coordinates, used by clippath.
        /// </summary>
        public abstract void DefaultClip(out double x1, out double y1, out double x2, out double y2);

        /// <summary>
        /// The default transformation from user space to device space (initmatrix).
        /// </summary>
        public abstract Matrix2d DefaultMatrix { get; }

        /// <summary>
        /// Strokes a device-space path. lwt is the line width in user units and transform the
        /// current transformation matrix.
        /// </summary>
        public abstract void DrawPath(Path path, Color color, double lwt, Matrix2d transform);

        /// <summary>
        /// Fills a device-space path whose subpaths are all closed.
        /// </summary>
        public abstract void FillPath(Path path, Color color, FillMode fillmode);

        /// <summary>
        /// Places a bitmap: pos is the device-space origin, xaxis and yaxis the device-space points
        /// that the image's width and height corners map to.
        /// </summary>
        public abstract void DrawImage(Image img, Point2d pos, Point2d xaxis, Point2d yaxis);

        /// <summary>
        /// Text output of the interpreter.
        /// </summary>
        public abstract void Message(string txt);
    }
}
