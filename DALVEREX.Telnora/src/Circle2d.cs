using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;


namespace DALVEREX.Telnora {
    // --------------------------------------------------------------------
    #region Poly2dEnumerator

    /// <summary>
    /// Special poly2d enumerator for arc2ds, not the points.
    /// </summary>
    internal class PolyArc2dEnumerator : IEnumerator<Arc2d> {
        int index;
        Poly2d poly;

        internal PolyArc2dEnumerator(Poly2d source) {
            index = -1;
            poly =  source;
        }

        public Arc2d Current {
            get { return poly.Arc(index); }
        }

        public void Dispose() {
        }


        object IEnumerator.Current {
            get { return poly.Arc(index); }
        }
        
        public bool MoveNext() {
            index++;
            // Iterates one arc per edge, index 0 to EdgeCount-1. Current before the first MoveNext
            // or after the end passes an out-of-range index to Arc.
            if (index >= poly.EdgeCount) return false;
            else return true;
        }

        public void Reset() {
            index = -1;
        }
    }


    #endregion Poly2dEnumerator




    // --------------------------------------------------------------------
    #region Circle2d

    public class Circle2d : Geometry2d, ICircular2d {

        #region Private Attributes

        private Point2d center;
        private double radius;

        #endregion Private Attributes




        // --------------------------------------------------------------------
        #region Constructors

        /// <summary>
        /// Default circle with center at origin and unit radius.
        /// </summary>
        public Circle2d() {
            radius = 1.0;
            center = new Point2d(0.0, 0.0);
        }

        /// <summary>
        /// Copy Circle2d.
        /// </summary>
        /// <param name="c"></param>
        public Circle2d(Circle2d c)
            : base(c) {
            center = new Point2d(c.Center);
            radius = c.radius;
        }
        
        /// <summary>
        /// Circle from center coordinates and radius
        /// </summary>
        /// <param name="x">Center x coordinate</param>
        /// <param name="y">Center y coordinate</param>
        /// <param name="radius">Radius</param>
        /// <remarks>This should probably be deprecated in favor of
        /// the Circle2d(Point, double) or even the
        /// CreateFromCenterAndPoint() method.
        /// </remarks>
        public Circle2d(double x, double y, double radius) {
            center = new Point2d(x, y);
            this.radius = radius;
        }

        /// <summary>
        /// Circle from center and radius
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        public Circle2d(Point2d center, double radius) {
            this.center = new Point2d(center);
            this.radius = radius;
        }

        #endregion Constructors




        // --------------------------------------------------------------------
        #region Properties

        /// <summary>
        /// Gets and sets Circle Area property.  Setting the property re-sizes
        /// the circle by adjusting the radius and leaving the center around 
        /// the same.
        /// </summary>
        public double Area {
            get {
                return radius * radius * Math.PI;
            }
            set {
                // Abs makes a negative area give the same radius as its magnitude.
                radius = Math.Sqrt(Math.Abs(value) / Math.PI);
            }
        }

        /// <summary>
        /// Creates a circle from 3 points.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <param name="p3">Third point.</param>
        /// <returns>A circle input by three points < or = to 3 points.</returns>
        public static Circle2d CreateFrom3Points(Point2d p1, Point2d p2, Point2d p3) {
            // Coincident points collapse the three-point case to a diameter circle through the two
            // distinct points. Note the p2-p3 test uses a looser tolerance (1e-6 squared distance)
            // than the p1 tests (1e-12).
            if (p1.SquaredDistance(p2) < 1e-12 || p1.SquaredDistance(p3) < 1e-12)
                return CreateFrom2Points(p2, p3);
            else if (p2.SquaredDistance(p3) < 1e-6)
                return CreateFrom2Points(p1, p3);
            else {
                double a = p2.x - p1.x;
                double b = p2.y - p1.y;
                double c = p3.x - p1.x;
                double d = p3.y - p1.y;
                double e = a * (p1.x + p2.x) + b * (p1.y + p2.y);
                double f = c * (p1.x + p3.x) + d * (p1.y + p3.y);
                // g is twice the cross product of (p2-p1) and (p3-p2); it is zero exactly when the
                // three points are collinear, so no finite center exists.
                double g = 2.0 * (a * (p3.y - p2.y) - b * (p3.x - p2.x));
                if (g == 0.0)
                    throw new ArgumentException("Trying to create a circle throug 3 collinear points");
                // Center from the two perpendicular-bisector equations a*x+b*y=e/2 and
                // c*x+d*y=f/2, solved by Cramer's rule. Example: p1=(0,0), p2=(2,0), p3=(0,2)
                // gives e=4, f=4, g=8, center (1,1).
                double x = (d * e - b * f) / g;
                double y = (a * f - c * e) / g;
                double dx = p1.x - x;
                double dy = p1.y - y;
                // Despite the name, this is the radius itself, not its square; for the example
                // above it is sqrt(2).
                double rsqr = Math.Sqrt(dx * dx + dy * dy);
                return new Circle2d(x, y, rsqr);
            }
        }

        /// <summary>
        /// Creates a circle from two points.
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static Circle2d CreateFrom2Points(Point2d p1, Point2d p2) {
            return new Circle2d((p1.x + p2.x) / 2, (p1.y + p2.y) / 2, p1.Distance(p2) / 2.0);
        }
        
        /// <summary>
        /// Creates a circle from a center and a point.
        /// </summary>
        /// <param name="center"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Circle2d CreateFromCenterAndPoint(Point2d center, Point2d pt) {
            return new Circle2d(center, pt.Distance(center));
        }

        /// <summary>
        /// Gets and sets Circle Length property.  Setting the property re-sizes 
        /// the circle by adjusting the radius around the center.
        /// </summary>
        public double Length {
            get {
                return 2.0 * Math.PI * radius;
            }
            set {
                // Negative length is taken by magnitude, as for Area.
                radius = Math.Abs(value) / (2.0 * Math.PI);
            }
        }

        public Point2d ClosestPoint(Point2d from) {
            // Projects the direction from the center out to the circle. If from equals the center,
            // the angle comes from center.Angle for a zero vector, so the chosen point depends on
            // that.
            return center.Polar(center.Angle(from), radius);
        }
      
        public override double Distance(Point2d from) {
            return Math.Abs(Calc.Hypot(center.x - from.x, center.y - from.y) - radius);
        }

        public override void Transform(Matrix2d matrix) {
            // A point on the circle is transformed with the center so the new radius reflects the
            // matrix's scale. Under non-uniform scaling the result stays a circle measured along
            // that one direction.
            Point2d p = new Point2d(center.x + radius, center.y);

            center.Transform(matrix);
            p.Transform(matrix);

            radius = center.Distance(p);
        }

        public override Extents2d Extents
        {
            get
            {
                return new Extents2d(center.x - radius, center.y - radius, center.x + radius, center.y + radius);
            }
        }

        /// <summary>
        /// Flattens the circle into a Poly2d.
        /// </summary>
        /// <param name="tol">Specifies the tolerance.</param>
        /// <param name="mode">Inside, Outside, Average.</param>
        /// <returns>Returns the flattened circle, as a Poly2d.</returns>
        /// <remarks>
        /// FlattenMode specifies if the discretization of the poly should pass on the outside, inside,
        /// or average location of the circle.  In order to find this, the arc is discretized in 
        /// quadrants and the flatten function is called on that segment.
        /// </remarks>
        public Poly2d Flatten(double tol, FlattenMode mode){
            Poly2d ret = new Poly2d();
            // tan(pi/8) is the bulge of a quarter arc (tan of a quarter of its 90-degree sweep),
            // so each Arc2d below spans one quadrant counter-clockwise.
            double stan = Math.Tan(Math.PI / 8.0);
            // For Inside mode the reverse flag passed to Arc2d.Flatten is set.
            bool rv = (mode == FlattenMode.Inside);
            int startct;
            Arc2d arc = new Arc2d(Quadrant(0), Quadrant(1), stan);
            startct = ret.NodeCount;
            arc.Flatten(ret, tol, mode, rv, false);
            // If Flatten added no nodes for a quadrant, its start point is added so every quadrant
            // contributes at least one vertex. The closed poly then has at least four.
            if (startct == ret.NodeCount) ret.Add(arc.Start);

            arc = new Arc2d(Quadrant(1), Quadrant(2), stan);
            startct = ret.NodeCount;
            arc.Flatten(ret, tol, mode, rv, false);
            if (startct == ret.NodeCount) ret.Add(arc.Start);

            arc = new Arc2d(Quadrant(2), Quadrant(3), stan);
            startct = ret.NodeCount;
            arc.Flatten(ret, tol, mode, rv, false);
            if (startct == ret.NodeCount) ret.Add(arc.Start);

            arc = new Arc2d(Quadrant(3), Quadrant(0), stan);
            startct = ret.NodeCount;
            arc.Flatten(ret, tol, mode, rv, false);
            if (startct == ret.NodeCount) ret.Add(arc.Start);

            ret.Closed = true;
            return ret;
        }

        /// <summary>
        /// Returns the quadrant of the circle.
        /// </summary>
        /// <param name="q">Integer indicator for quadrant.</param>
        /// <returns>Forth quadrant is 3, etc.</returns>
        public Point2d Quadrant(int q) {
            // Any integer is reduced to 0-3, so Quadrant(4) equals Quadrant(0) and Quadrant(-1)
            // equals Quadrant(3); the default branch is not reached.
            q = Calc.Mod(q, 4);
            switch (q) {
                case 0:
                    return new Point2d(center.x + radius, center.y);
                case 1:
                    return new Point2d(center.x, center.y + radius);
                case 2:
                    return new Point2d(center.x - radius, center.y);
                case 3:
                    return new Point2d(center.x, center.y - radius);
                default:
                    throw new Exception("Unknown quadrant");
            }
        }

        public void WriteAutoCADScript(StreamWriter sw, int colorindex) {            
            sw.WriteLine("color {0}",colorindex);
            sw.WriteLine("circle");
            sw.WriteLine(Utilities.FormatPoint(center));
            sw.WriteLine(Utilities.FormatReal(radius));
        }
                
        //---Translate
        public override void Translate(double dx, double dy) {
            center.Translate(dx, dy);
        }

        //---Mirror
        public override void Mirror(Point2d p1, Point2d p2) {
            // Reflection keeps the radius, so only the center moves.
            center.Mirror(p1, p2);
        }

        //---Rotate
        public override void Rotate(double angle){
            Center.Rotate(angle);
        }

        //---Rotate
        public override void Rotate(double angle, Point2d rot_center)
        {
            center.Rotate(angle, rot_center);
        }

        //---Scale
        public override void Scale(double fac){
            // Scaling about the origin moves the center too; fac is not taken by magnitude, so a
            // negative fac gives a negative radius.
            radius = radius * fac;
            center.Scale(fac);
        }

        //---Scale
        public override void Scale(double fac, Point2d scale_center)
        {
            radius = (radius * fac);
            center.Scale(fac, scale_center);
        }

        /// <summary>
        /// Returns the tangent point for a given side of a circle starting at a
        /// given point.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="side"></param>
        /// <returns>The tangent point for a given side.</returns>
        /// <remarks>Tangent cannot be calculated if from point is inside the
        /// circle.  In this case it returns NULL.</remarks>
        public Point2d TangentPoint(Point2d from, Side side) {
            double d = center.Distance(from);
            double teta;
            // From a point on or inside the circle there is no tangent and null is returned.
            // Callers must check the result.
            if (d <= radius) return null;
            // teta is the angle at the center between the line to from and the radius to the
            // tangent point, i.e. acos(radius/d).
            teta = Math.PI / 2.0 - Math.Asin(radius / d);
            if (side == Side.Left)
                return center.Polar(center.Angle(from) - teta, radius);
            else if (side == Side.Right)
                return center.Polar(center.Angle(from) + teta, radius);
            else return null;
        }

        /// <summary>
        /// This function returns the lines used to define the common tangents
        /// between two circles.  There are a possible 4 common tangents between
        /// two circles, although two of the tangents can be converged into a 
        /// single line, so the possible number of lines returned is
        /// 1 - 4.
        /// </summary>
        /// <param name="c2">Second circle used in the analysis.</param>
        /// <returns>An array containing1 - 4 lines.</returns>
        /// <remarks>
        /// This function accounts for point and small circle cases, where the
        /// radius of the circle is less than 1e-6.
        /// It accounts for equal radius circles by just offesting the center
        /// point in +/- PiOver2 to get the two tangents.
        /// </remarks>
        public Line2d[] CommonTangents(Circle2d c2)
        {
            List<Line2d> ret = new List<Line2d>();
            double       cc;
            double       dist;
            double       topcc;
            double       minElementSize = 0.000001;
            double       oppang;
            
            // Concentric or coincident centers fall through and return an empty array.
            if (center.SquaredDistance(c2.center) > 1e-12) { //concentric circles has no common tangent
                if (radius <= minElementSize) {
                    // A point-sized circle is treated as its center; if that center lies inside
                    // c2, TangentPoint returns null and the line is built with a null end.
                    ret.Add(new Line2d(center, c2.TangentPoint(center, Side.Left)));
                    ret.Add(new Line2d(center, c2.TangentPoint(center, Side.Right)));
                    return ret.ToArray();
                }
                if (c2.radius < minElementSize) {
                    ret.Add(new Line2d(TangentPoint(c2.Center, Side.Left), c2.center));
                    ret.Add(new Line2d(TangentPoint(c2.Center, Side.Right), c2.center));
                    return ret.ToArray();
                }
                if (Math.Abs(radius - c2.radius) < minElementSize) {
                    ret.Add( new Line2d(center.Polar(center.Angle(c2.center) + Math.PI / 2.0, radius),
				                      c2.center.Polar(center.Angle(c2.center) + Math.PI / 2.0, c2.radius)));
                    ret.Add( new Line2d(center.Polar(center.Angle(c2.center) - Math.PI / 2.0, radius),
				                      c2.center.Polar(center.Angle(c2.center) - Math.PI / 2.0, c2.radius)));
                }
                else {
                    dist = center.Distance(c2.Center);
                    //get the distance from the top of the cone to the center of the small circle (varible cc)
                    cc = dist * radius / (c2.radius - radius);
                    if (cc == 0.0) return null;
                    // Asin needs |radius/cc| below 1; otherwise the circles overlap such that
                    // these outer tangents do not exist, and null is returned instead of an array.
                    if (Math.Abs(radius / cc) >= 1.0) return null;
                    topcc = Math.Asin(radius / cc);
                    // oppang is the angle at each center between the center line and the radius to
                    // the tangent point; both circles use the same angle because outer tangents
                    // are parallel to their radii directions.
                    oppang = Math.PI / 2.0 - topcc;
                    ret.Add(new Line2d(center.Polar(c2.center.Angle(center) + oppang, radius),
					                 c2.center.Polar(c2.center.Angle(center) + oppang, c2.radius)));
                    ret.Add(new Line2d(center.Polar(c2.center.Angle(center) - oppang, radius),
					                 c2.center.Polar(c2.center.Angle(center) - oppang, c2.radius)));
                }
                //find the solutions to the equations that define the two tangencys
                //that do not so through the cone intersection point.  Thjs should only
                //be calculated when one of the two circles do not contain the other.
                dist = center.Distance(c2.center);
                // Inner (crossing) tangents exist only when the circles are fully separate, so
                // this adds the second pair only then, giving up to four lines.
                if (dist > radius + c2.radius) {
                    double ag1 = center.Angle(c2.center);
                    // p is the internal homothety center, dividing the center line in the ratio
                    // radius : c2.radius. Example: dist=10, radii 1 and 4 puts p at 2 from this
                    // center and 8 from c2's.
                    Point2d p = center.Polar(ag1, radius / c2.radius * (dist / (1 + radius / c2.radius)));
                    Point2d l1p1, l1p2, l2p1, l2p2;
                    double glen = center.Distance(p);
                    // Same tangent-from-external-point angle as TangentPoint, measured from the
                    // direction to p.
                    double gang = Math.PI / 2.0 - Math.Asin(radius / glen);
                    l1p1 = center.Polar(center.Angle(p) + gang, radius);
                    l2p2 = center.Polar(center.Angle(p) - gang, radius);
                    glen = c2.center.Distance(p);
                    gang = Math.PI / 2.0 - Math.Asin(c2.radius / glen);
                    l1p2 = c2.center.Polar(c2.center.Angle(p) + gang,c2.radius); 
                    l2p1 = c2.center.Polar(c2.center.Angle(p) - gang,c2.radius);
                    ret.Add(new Line2d(l1p1, l1p2));
                    ret.Add(new Line2d(l2p1, l2p2));
                }
            }

            return ret.ToArray();
        }

        ///<summary>
        /// Return a string representing the circle.
        ///</summary>
        public override string ToString() {
            return center.ToString() + " radius=" +
                Utilities.FormatReal(radius);
        }

        public override Region2d ToRegion(double tol) {
            Poly2d poly = new Poly2d();
            Region2d ret = new Region2d();
            // Two half-circle arcs with bulge 1.0 (180 degrees each) describe the circle exactly,
            // so tol is not used.
            poly.Add(center.x + radius, center.y, 1.0);
            poly.Add(center.x - radius, center.y, 1.0);
            poly.Closed = true;
            ret.AddRaw(poly);
            return ret;
        }

        public bool Contains(Point2d p) {
            // Points exactly on the circle count as inside.
            if (center.SquaredDistance(p) <= radius * radius)
                return true;
            return false;
        }

        ///<summary>
        ///Split the circle into two arcs, at specified parameters.
        ///</summary>
        public void Split(double param1, double param2, out Arc2d arc1, out Arc2d arc2) {
            Point2d p1 = center.Polar(param1, radius);
            Point2d p2 = center.Polar(param2, radius);
            // arc1 and arc2 together cover the full circle, meeting at both split points.
            arc1 = Arc2d.CreateCSE(center, p1, p2, Direction.CCW);
            arc2 = Arc2d.CreateCSE(center, p2, p1, Direction.CCW);
        }

        ///<summary>
        /// Split the circle into multiple arcs, at specified parameters.
        ///</summary>
        public List<Arc2d> Split(IEnumerable<double> param) {
            List<double> parl = new List<double>(param);
            List<Arc2d> ret = new List<Arc2d>();
            // At least two parameters are needed to produce a closed set of arcs.
            if (parl.Count < 2)
                throw new Exception("Cannot split circle with less than two parameters");
            // Parameters are angles in radians; after sorting, each arc runs counter-clockwise
            // from the previous angle, and the first arc wraps from the largest angle back to the
            // smallest. Duplicate angles give zero-length arcs.
            parl.Sort();
            Point2d p1 = Center.Polar(parl[parl.Count - 1], radius);
            for (int i = 0; i < parl.Count; i++) {
                Point2d p2 = center.Polar(parl[i], radius);
                ret.Add(Arc2d.CreateCSE(center, p1, p2, Direction.CCW));
                p1 = p2;
            }
            return ret;
        }

        public List<Arc2d> Split(params double[] param) {
            return Split(new List<double>(param));            
        }

        #endregion  Methods




        // --------------------------------------------------------------------
        #region Public Properties

        public double Radius{
            get { return radius; } 
            // The setter takes the value as given, unlike Area and Length which take the
            // magnitude.
            set { radius = value; }
        }
        
        public Point2d Center
        {
            get { return center; }
            // The value is copied so later changes to the caller's point do not move this circle,
            // while the getter returns the internal instance itself.
            set { center = new Point2d(value); }
        }
        #endregion Public Properties
    }
    #endregion Circle2d



}
