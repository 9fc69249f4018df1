using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using Color = System.Drawing.Color;
using System.Xml.Serialization;

namespace DALVEREX.Telnora
{
    public class Triangle3d : IExtents3d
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
        /// Box around the three corners, a new instance on every call.
        /// </summary>
        public Extents3d Extents
        {
            get
            {
                Extents3d e = new Extents3d(p1, p2);
                e.Append(new Extents3d(p3, p3));
                return e;
            }
        }
        /// <summary>
        /// The point of the triangle (its inside included) nearest to p, found by the Voronoi
        /// region of p: a corner, an edge or the face.
        /// </summary>
        public Point3d ClosestPoint(Point3d p)
        {
            Vector3d ab = p2 - p1, ac = p3 - p1, ap = p - p1;
            double d1 = ab.Dot(ap), d2 = ac.Dot(ap);
            if (d1 <= 0 && d2 <= 0) return new Point3d(p1);
            Vector3d bp = p - p2;
            double d3 = ab.Dot(bp), d4 = ac.Dot(bp);
            if (d3 >= 0 && d4 <= d3) return new Point3d(p2);
            double vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0)
                return p1 + ab * (d1 / (d1 - d3));
            Vector3d cp = p - p3;
            double d5 = ab.Dot(cp), d6 = ac.Dot(cp);
            if (d6 >= 0 && d5 <= d6) return new Point3d(p3);
            double vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0)
                return p1 + ac * (d2 / (d2 - d6));
            double va = d3 * d6 - d5 * d4;
            if (va <= 0 && (d4 - d3) >= 0 && (d5 - d6) >= 0)
                return p2 + (p3 - p2) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            double denom = 1.0 / (va + vb + vc);
            return p1 + ab * (vb * denom) + ac * (vc * denom);
        }
        /// <summary>
        /// Triangle-box overlap by the separating axis test: the three box axes, the triangle
        /// normal and the nine edge cross products. Touching counts as overlap.
        /// </summary>
        public bool Intersects(Extents3d box)
        {
            Point3d mn = box.MinPoint, mx = box.MaxPoint;
            Point3d c = new Point3d((mn.x + mx.x) / 2, (mn.y + mx.y) / 2, (mn.z + mx.z) / 2);
            Vector3d h = new Vector3d(box.DX / 2, box.DY / 2, box.DZ / 2);
            Vector3d[] v = { p1 - c, p2 - c, p3 - c };
            Vector3d[] e = { v[1] - v[0], v[2] - v[1], v[0] - v[2] };
            Vector3d[] axes = { Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis };
            System.Collections.Generic.List<Vector3d> tests = new System.Collections.Generic.List<Vector3d>(axes);
            tests.Add(e[0].Cross(e[1]));
            foreach (Vector3d a in axes)
                foreach (Vector3d ed in e)
                    tests.Add(a.Cross(ed));
            foreach (Vector3d ax in tests)
            {
                if (ax.SquaredLength < 1e-24) continue;
                double q0 = v[0].Dot(ax), q1 = v[1].Dot(ax), q2 = v[2].Dot(ax);
                double r = h.x * Math.Abs(ax.x) + h.y * Math.Abs(ax.y) + h.z * Math.Abs(ax.z);
                if (Math.Min(q0, Math.Min(q1, q2)) > r || Math.Max(q0, Math.Max(q1, q2)) < -r)
                    return false;
            }
            return true;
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
