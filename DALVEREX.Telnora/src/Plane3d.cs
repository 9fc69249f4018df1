using System;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Plane through a point with a normal. Side gives Right for points on the normal side and
    /// Left for points behind the plane.
    /// </summary>
    public class Plane3d
    {
        private Point3d origo;
        private Vector3d normal;

        public Plane3d(Point3d origo, Vector3d normal)
        {
            this.origo = new Point3d(origo);
            this.normal = new Vector3d(normal);
        }

        /// <summary>
        /// The point the plane was built from.
        /// </summary>
        public Point3d Origo { get { return origo; } }

        /// <summary>
        /// The plane normal as given to the constructor.
        /// </summary>
        public Vector3d Normal { get { return normal; } }

        /// <summary>
        /// Signed distance of pt from the plane, positive on the normal side.
        /// </summary>
        private double SignedDistance(Point3d pt)
        {
            return normal.Dot(pt - origo) / normal.Length;
        }

        public Side Side(Point3d pt)
        {
            return Side(pt, 0.0);
        }

        /// <summary>
        /// Points within tol of the plane are Coincident.
        /// </summary>
        public Side Side(Point3d pt, double tol)
        {
            double d = SignedDistance(pt);
            if (d > tol)
                return DALVEREX.Telnora.Side.Right;
            if (d < -tol)
                return DALVEREX.Telnora.Side.Left;
            return DALVEREX.Telnora.Side.Coincident;
        }

        /// <summary>
        /// Orthogonal projection of pt onto the plane.
        /// </summary>
        public Point3d ClosestPoint(Point3d pt)
        {
            double d = SignedDistance(pt);
            return pt + normal * (-d / normal.Length);
        }

        /// <summary>
        /// Where the line through the segment meets the plane. Returns true when that point lies
        /// on the segment; a segment parallel to the plane gives false and Origo.
        /// </summary>
        public bool Intersect(Line3d seg, out Point3d pt)
        {
            Vector3d dir = seg.Direction;
            double den = normal.Dot(dir);
            if (Math.Abs(den) < 1e-20)
            {
                pt = Point3d.Origo;
                return false;
            }
            double t = normal.Dot(origo - seg.Start) / den;
            pt = seg.Eval(t);
            return t >= 0 && t <= 1;
        }
    }
}
