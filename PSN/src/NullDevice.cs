/*
 * Implements the device as a sink: painting, page and message calls do nothing, and the clip is
 * empty.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using DALVEREX.Telnora;

namespace PSN
{
    /// <summary>
    /// The device set by nulldevice: it draws nothing and has an identity default matrix.
    /// </summary>
    public class NullDevice : Device
    {
        public NullDevice() { }

        public override void Clear() { }

        public override void PageDone() { }

        /// <summary>
        /// The page rectangle collapses to a single point at the origin, so clippath yields an area
        /// of zero size.
        /// </summary>
        public override void DefaultClip(out double x1, out double y1, out double x2, out double y2)
        {
            x1 = 0.0;
            y1 = 0.0;
            x2 = 0.0;
            y2 = 0.0;
        }

        public override Matrix2d DefaultMatrix
        {
            // A new matrix is built on each read, so changing the returned one does not affect
            // later reads.
            get { return new Matrix2d(); }
        }

        public override void DrawPath(Path path, Color color, double lwt, Matrix2d transform) { }

        public override void FillPath(Path path, Color color, FillMode fillmode) { }

        public override void DrawImage(Image img, Point2d pos, Point2d xaxis, Point2d yaxis) { }

        public override void Message(string txt) { }
    }
}
