using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using Color = System.Drawing.Color;
using System.Xml.Serialization;

namespace DALVEREX.Telnora
{
    public class Triangle3d
    {
        public Point3d p1, p2, p3;
        public Triangle3d(Point3d p1, Point3d p2, Point3d p3)
        {
            // Each corner is copied so that Translate on this triangle never moves points owned by
            // the caller.
            this.p1 = new Point3d(p1);
            this.p2 = new Point3d(p2);
            this.p3 = new Point3d(p3);
        }
        public Triangle3d(Triangle3d tocopy)
        {
            p1 = new Point3d(tocopy.p1);
            p2 = new Point3d(tocopy.p2);
            p3 = new Point3d(tocopy.p3);
        }
        public Vector3d Normal
        {
            get
            {
                // The cross product is taken as (p3-p1) x (p2-p1), so the normal follows the
                // clockwise winding p1, p3, p2; swapping the operands flips every derived plane. A
                // degenerate triangle keeps its near-zero vector instead of being divided by
                // almost nothing.
                Vector3d n = (p3 - p1).Cross(p2 - p1);                
                if (n.SquaredLength > 1e-12)
                    n.Normalize();
                return n;
            }
        }
        public Plane3d Plane
        {
            get
            {
                Vector3d normal = Normal;
                Plane3d p = new Plane3d(p1, normal);
                return p;
            }
            
        }
        public double Area
        {
            get
            {
                // The area comes from the three side lengths alone, so it does not depend on
                // orientation.
                return Calc.TriangleArea(p1.Distance(p2), p2.Distance(p3), p3.Distance(p1));
            }
        }
        public double Length
        {
            get { return p1.Distance(p2) + p2.Distance(p3) + p3.Distance(p1); }
        }
        public double ShortestSide
        {
            get
            {
                return Math.Min(p1.Distance(p2), Math.Min(p2.Distance(p3), p3.Distance(p1)));
            }
        }
        public override string ToString()
        {
            return p1.ToString() + " " + p2.ToString() + " " + p3.ToString();
        }
        public Point3d Centroid
        {
            get
            {
                return new Point3d((p1.x + p2.x + p3.x) / 3, (p1.y + p2.y + p3.y) / 3, (p1.z + p2.z + p3.z) / 3);
            }
        }
        public void Translate(double x, double y, double z)
        {
            p1.x += x; p1.y += y; p1.z += z;
            p2.x += x; p2.y += y; p2.z += z;
            p3.x += x; p3.y += y; p3.z += z;
        }
        public void Translate(Vector3d v)
        {
            Translate(v.x, v.y, v.z);
        }
        /// <summary>
        /// The polygon gets the same point order, so its winding and plane side match this
        /// triangle.
        /// </summary>
        public Poly3d ToPoly()
        {
            Poly3d p = new Poly3d();
            p.Closed = true;
            p.Add(p1);
            p.Add(p2);
            p.Add(p3);
            return p;
        }
    }
}
