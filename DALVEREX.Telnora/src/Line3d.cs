/*
 * A 3D line segment from Start to End with projection, distance and closest-parameter queries,
 * script output and transformation. Parameters run from 0 at Start to 1 at End, and Eval turns a
 * parameter back into a point, so Param, ClosestPoint and ClosestParams all share that scale.
 */
using System.IO;

namespace DALVEREX.Telnora
{
    public class Line3d
    {
        #region Constructors
        public Line3d()
        {
            // Both ends start at Point3d.Origo, giving a zero-length segment.
            p0 = Point3d.Origo;
            p1 = Point3d.Origo;
        }

        public Line3d(Line3d tocopy)
        {
            p0 = new Point3d(tocopy.p0);
            p1 = new Point3d(tocopy.p1);
        }

        public Line3d(Point3d pt1, Point3d pt2)
        {
            p0 = new Point3d(pt1);
            p1 = new Point3d(pt2);
        }
        #endregion
        //===========================================
        #region Acsessors
        public Point3d Start
        {
            get { return p0; }
            set
            {
                p0 = new Point3d(value);
            }
        }
        public Point3d End
        {
            get { return p1; }
            set { p1 = value; }
        }
        public Point3d MidPoint
        {
            get { return new Point3d((p0.x + p1.x) / 2.0, (p0.y + p1.y) / 2.0, (p0.z + p1.z) / 2.0); }
        }
        #endregion
        //===========================================
        #region Public
        public double DistanceInfinite(Point3d pt)
        {
            Vector3d p0p1 = p1 - p0;
            double len = p0p1.Length;
            if (len < 0.000001)
                return p0.Distance(p1);
            Vector3d p0p = pt - p0;
            // The cross product's length is the parallelogram area, and dividing it by the base
            // length leaves the height, which is the distance to the infinite line. Example: p0
            // (0,0,0), p1 (2,0,0) and pt (1,3,0) give a cross product length of 6, and 6 / 2 = 3.
            Vector3d cr = p0p1.Cross(p0p);
            return cr.Length / p0p1.Length;
        }
        public double Length
        {
            get { return Start.Distance(End); }
        }
        /// <summary>
        /// Unclamped projection parameter: with Start (0,0,0), End (2,0,0) and point (3,1,0) it
        /// gives 2 / 4 = 0.5 for x = 1 would be the midpoint, and here 6 / 4 = 1.5, beyond End.
        /// </summary>
        public double Param(Point3d point)
        {
            Vector3d a = this.End - this.Start;
            Vector3d b = point - this.Start;
            return a.Dot(b) / a.SquaredLength;
        }
        /// <summary>
        /// The point of the segment nearest to pt: the projection, clamped to Start and End.
        /// </summary>
        public Point3d ClosestPoint(Point3d pt)
        {
            Vector3d a = p1 - p0;
            if (a.SquaredLength == 0)
                return new Point3d(p0);
            // The same projection clamped to [0, 1], so the point (3,1,0) from the example above
            // maps to End. A zero-length segment returns a copy of p0.
            return Eval(Calc.Clamp(a.Dot(pt - p0) / a.SquaredLength, 0.0, 1.0));
        }
        /// <summary>
        /// Distance from pt to the segment (not to the infinite line).
        /// </summary>
        public double Distance(Point3d pt)
        {
            return pt.Distance(ClosestPoint(pt));
        }
        /// <summary>
        /// Linear interpolation; parameters outside [0, 1] extrapolate along the line.
        /// </summary>
        public Point3d Eval(double param)
        {
            double x = p0.x + (p1.x - p0.x) * param;
            double y = p0.y + (p1.y - p0.y) * param;
            double z = p0.z + (p1.z - p0.z) * param;
            return new Point3d(x, y, z);
        }
        public override string ToString()
        {
            return Utilities.FormatPoint(p0) + " " + Utilities.FormatPoint(p1);
        }
        /// <summary>
        /// Writes a color line, then a line command with both endpoints, then an empty line.
        /// </summary>
        public void WriteAutoCADScript(StreamWriter sw, int colorindex)
        {
            sw.WriteLine("color " + colorindex);
            sw.WriteLine("line {0} {1}", Utilities.FormatPoint(p0), Utilities.FormatPoint(p1));
            sw.WriteLine("");
        }
        public Vector3d Direction
        {
            get { return p1 - p0; }
        }
        /// <summary>
        /// Parameters of the closest points on the two infinite lines, not clamped to the segments:
        /// par1 on this line and par2 on l2. D = a*c - b*b is zero for parallel directions, and
        /// below 1e-6 the method returns false with par1 = 0. Example: this line (0,0,0)-(1,0,0)
        /// and l2 (0,1,-1)-(0,1,1) give a = 1, b = 0, c = 4, d = 0, e = 2 and D = 4, so par1 = 0
        /// and par2 = 0.5, the points (0,0,0) and (0,1,0).
        /// </summary>
        public bool ClosestParams(Line3d l2, out double par1, out double par2)
        {
	        Vector3d	s1,s2;
        	
	        s1 = p1 - p0;
	        s2 = l2.p1 - l2.p0;
        		
	        Vector3d w0 = p0 - l2.p0;
        	
	        double a = s1.Dot(s1);
	        double b = s1.Dot(s2);
	        double c = s2.Dot(s2);
	        double d = s1.Dot(w0);
	        double e = s2.Dot(w0);
	        double D = a*c - b*b;
        	
	        par1 = 0;
	        par2 = 0;
	        double sc, tc;
	        if (D < 0.000001)
	        {
		        sc = 0;
		        tc = b>c ? d/b : e/c;
		        par1 = sc;
		        par2 = tc;
		        return false;
	        }
	        else
	        {
		        sc = (b*e - c*d) / D;
		        tc = (a*e - b*d) / D;
		        par1 = sc;
		        par2 = tc;
		        return true;
	        }
        }
        public void Transform(Matrix3d mat)
        {
            // Each endpoint is passed to Point3d.Transform with the same matrix.
            p0.Transform(mat);
            p1.Transform(mat);
        }
        #endregion
        //===========================================
        #region Private
        private Point3d p0;
        private Point3d p1;
        #endregion
    }        
}
