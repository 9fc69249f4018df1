// Stand-in for Clipper 6's IntPoint (namespace Clipper), the integer point the old Clipper API
// works on. Written here from what 004's ClipperBoolean and SkylineInt call; the Clipper2
// package does the real clipping (see Clipper.cs).
namespace Clipper
{
    /// <summary>
    /// A point with integer coordinates.
    /// </summary>
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Rounds the coordinates to the nearest integers.
        /// </summary>
        public IntPoint(double x, double y)
        {
            X = (long)System.Math.Round(x);
            Y = (long)System.Math.Round(y);
        }

        public IntPoint(IntPoint pt)
        {
            X = pt.X;
            Y = pt.Y;
        }

        public static implicit operator global::Clipper2Lib.Point64(IntPoint p)
        {
            return new global::Clipper2Lib.Point64(p.X, p.Y);
        }

        public static implicit operator IntPoint(global::Clipper2Lib.Point64 p)
        {
            return new IntPoint(p.X, p.Y);
        }
    }
}
