using System;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// The side test of a point. It is an extension method, not a member of Point2d, because
    /// classes derived from Point2d use the Side enum by its simple name.
    /// </summary>
    public static class Point2dExtensions
    {
        /// <summary>
        /// Side of the point relative to the directed line a-b: Left (counter-clockwise turn),
        /// Right, or On when its distance to the line is within tol.
        /// </summary>
        public static Side Side(this Point2d p, Point2d a, Point2d b, double tol)
        {
            double dx = b.x - a.x, dy = b.y - a.y;
            double cross = dx * (p.y - a.y) - dy * (p.x - a.x);
            double len = Math.Sqrt(dx * dx + dy * dy);
            double dist = len > 0.0 ? cross / len : 0.0;
            if (dist > tol) return DALVEREX.Telnora.Side.Left;
            if (dist < -tol) return DALVEREX.Telnora.Side.Right;
            return DALVEREX.Telnora.Side.On;
        }

        /// <summary>
        /// Side of the point relative to the directed line a-b, with no tolerance.
        /// </summary>
        public static Side Side(this Point2d p, Point2d a, Point2d b)
        {
            return Side(p, a, b, 0.0);
        }
    }
}
