/*
 * Models an ellipse or elliptical arc as a center, a major-axis vector whose length is the major
 * radius, the minor/major ratio, and a start and end parameter. A parameter t places a point at (a
 * cos t, b sin t) in the axis frame before rotation and translation. The value constructors and
 * Transform end in Normalize, which keeps the ratio at most 1 by swapping the axes. Eval, Extents,
 * Perpendicular and TangentPoint work in that local axis frame and map their results back.
 * Flatten, ArcFit and ToRegion turn the curve into polylines of line or arc segments, while a
 * second group converts to and from the implicit conic equation, builds ellipses from five points
 * and finds common tangents through dual conics.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// The full-ellipse state is encoded as startparam exactly 0.0 and endparam exactly 2π. Any
    /// other pair is treated as an arc by IsArc, so code that writes the parameters must keep those
    /// exact values for the curve to stay closed.
    /// </summary>
    public class Ellipse2d : Geometry2d
    {
		/// <summary>
		/// Held by reference: the Center property hands out and accepts this same object, so
		/// outside changes to it move the ellipse.
		/// </summary>
		private Point2d center;
        /// <summary>
        /// Its direction gives the rotation of the ellipse and its length the major radius;
        /// MinorAxis and MinorRadius are derived from it.
        /// </summary>
        private Vector2d majoraxis;
        /// <summary>
        /// Minor radius divided by major radius. Normalize keeps it at or below 1, so MinorRadius
        /// does not exceed MajorRadius after normalization.
        /// </summary>
        private double axisratio;
        /// <summary>
        /// Start and end are parametric angles, not polar angles; ParamToAngle and AngleToParam
        /// convert between the two. An arc runs counterclockwise from startparam to endparam, and
        /// endparam may be smaller than startparam when the arc wraps past zero.
        /// </summary>
        private double startparam;
        private double endparam;

        /// <summary>
        /// Builds a full ellipse with radius1 along the x axis. Example: radius1 = 2, radius2 = 4
        /// gives ratio 2, so Normalize makes the major length 4, sets the ratio to 0.5 and rotates
        /// the axis by H_PI.
        /// </summary>
        public Ellipse2d(Point2d center, double radius1, double radius2)
        {
            this.center = new Point2d(center);
            majoraxis = Vector2d.CreateFromAngleAndLength(0.0, radius1);
            axisratio = radius2/radius1;
            startparam = 0.0; 
            endparam = 2.0*Math.PI;
            Normalize();
        }

#region member functions

        /// <summary>
        /// Same as the three-argument form, but radius1 lies along the given angle.
        /// </summary>
        public Ellipse2d(Point2d center, double radius1, double radius2, double angle)
        {
            this.center = new Point2d(center);
            majoraxis = Vector2d.CreateFromAngleAndLength(angle, radius1);
            axisratio = radius2/radius1;
            startparam = 0.0; 
            endparam = 2.0*Math.PI;
            Normalize();
        }

        /// <summary>
        /// startangle and endangle are polar angles relative to the major axis. They are converted
        /// to parameters here with the still unnormalized ratio, and Normalize then shifts both by
        /// H_PI if it swaps the axes.
        /// </summary>
        public Ellipse2d(Point2d center, double radius1, double radius2, double angle, 
            double startangle, double endangle)
        {
            this.center = new Point2d(center);
            majoraxis = Vector2d.CreateFromAngleAndLength(angle, radius1);
            axisratio = radius2/radius1;
            startparam = AngleToParam(startangle); 
            endparam = AngleToParam(endangle);
            Normalize();
        }

        /// <summary>
        /// Takes e's ratio and parameters as they are, without calling Normalize, so a full-ellipse
        /// 0/2π pair stays exact.
        /// </summary>
        public Ellipse2d(Ellipse2d e) : base(e)
        {
            center = new Point2d(e.center);
            majoraxis = new Vector2d(e.majoraxis);
            axisratio = e.axisratio;
            startparam = e.startparam;
            endparam = e.endparam;
        }

		/// <summary>
		/// When the ratio exceeds 1, the stored axis is the shorter one. The axis length is
		/// multiplied by the ratio to become the longer radius, the ratio is inverted, the axis is
		/// rotated by H_PI, and arc parameters are shifted back by H_PI to match the new frame.
		/// Example: length 2 with ratio 2 becomes length 4 with ratio 0.5. A ratio of 1 or less is
		/// left alone.
		/// </summary>
		public void Normalize()
		{
			if(axisratio > 1.0)
			{
				majoraxis.Length = majoraxis.Length*axisratio;
				axisratio = 1.0/axisratio;
				// Full ellipses skip the shift, because moving 0 and 2π would make IsArc report an
				// arc.
				if(IsArc())
				{
					startparam -= Constants.H_PI;
					endparam -= Constants.H_PI;
					startparam = Calc.NormalizeAngle(startparam);
					endparam = Calc.NormalizeAngle(endparam);
				}
                majoraxis.Transform(Matrix2d.CreateRotation(Constants.H_PI));
			}
		}
		#region Circumfrance
		/// <summary>
		/// Returns false only for that exact pair; a start equal to the end, for instance, counts
		/// as an arc.
		/// </summary>
		public bool IsArc()
		{
			if (startparam == 0.0 && endparam == 2.0*Math.PI) 
				return false;
			return true;
		}

		/// <summary>
		/// Arc length with tolerance 1e-6, recomputed by numeric integration on each access.
		/// </summary>
		public double Length
		{
			get { return ComputeLength(1e-6); }
		}

		/// <summary>
		/// Integrates the speed of the parametric point, sqrt(a²sin²t + b²cos²t), over the
		/// parameter range with Calc.IntegrateSimpson, passing 10000 and tol through. For a circle
		/// of radius 1 the integrand is 1, so the full result is the width of the range.
		/// </summary>
		public double ComputeLength(double tol)
		{
			double sp, ep;
			IntegrationFunction fn, fn2;
            double a = MajorRadius;
            double b = MinorRadius;
            fn = delegate(double t)
            {
                double s = Math.Sin(t);
                double c = Math.Cos(t);
                return Math.Sqrt(a * a * s * s + (b * b * c * c));
            };

            // A full ellipse integrates over the whole period from 0 to PIx2.
            if (!IsArc())
                return Calc.IntegrateSimpson(fn, 0.0, Constants.PIx2, 10000, tol);

			sp = startparam;
			ep = endparam;
			// A wrapped arc such as start 5 and end 1 is integrated from 5 to 1 + PIx2, so the
			// range stays increasing.
			if (sp > ep)
				ep += Constants.PIx2;
            fn2 = delegate(double t)
            {
                double s = Math.Sin(t);
                double c = Math.Cos(t);
                return Math.Sqrt(a * a * s * s + (b * b * c * c));
            };

            return Calc.IntegrateSimpson(fn2, sp, ep, 10000, tol);
		}
		#endregion

		#region Axes
		public Vector2d MajorAxis
		{
			get { return new Vector2d(majoraxis); }
		}

		/// <summary>
		/// Left normal of the major axis rescaled to the minor radius; Eval's sin term uses the
		/// same direction, (-sin, cos) of the axis angle.
		/// </summary>
		public Vector2d MinorAxis
		{
			get 
			{ 
				Vector2d v = majoraxis.LeftNormal;
				v.Length = majoraxis.Length*axisratio;
				return v;
			}
		}

		/// <summary>
		/// Tests only which side of the chord from Start to End the point lies on, so it decides
		/// membership only for points on the ellipse itself; any point not left of that chord
		/// passes. For a full ellipse every point passes.
		/// </summary>
		public bool IsEllipsePointOnArc(Point2d pt)
		{
			if (IsArc()) return (pt.Side(Start, End) != Side.Left);
			return true;
		}

		/// <summary>
		/// Converts a parameter t to the polar angle of its point, measured from the major axis,
		/// using tan(angle) = ratio·tan(t). Atan returns values within half a turn, so parameters
		/// strictly between H_PI and PIh3 get PI added to land in the right half-plane; the two
		/// values where tan is unbounded are returned directly. Example with ratio 0.5: t = π/4
		/// gives atan(0.5) ≈ 0.4636.
		/// </summary>
		public double ParamToAngle(double param)
		{
			param = Calc.NormalizeAngle(param);
			if(Calc.Equals(param, Constants.H_PI)) return Constants.H_PI;
			if(Calc.Equals(param, Constants.PIh3)) return Constants.PIh3;

			double ang = Math.Atan(axisratio*Math.Tan(param));
			if (param > Constants.H_PI && param < Constants.PIh3) ang += Constants.PI;
			
			return Calc.NormalizeAngle(ang);
		}

		/// <summary>
		/// Inverse of ParamToAngle, using tan(t) = (a/b)·tan(angle), with the same half-plane
		/// correction and special cases. Example with a = 2, b = 1: angle atan(0.5) gives
		/// atan(2·0.5) = π/4.
		/// </summary>
		public double AngleToParam(double ang)
		{
			ang = Calc.NormalizeAngle(ang);
			if(Calc.Equals(ang, Constants.H_PI)) return Constants.H_PI;
			if(Calc.Equals(ang, Constants.PIh3)) return Constants.PIh3;
			double par = Math.Atan(MajorRadius*Math.Tan(ang)/MinorRadius);
			if (ang > Constants.H_PI && ang < Constants.PIh3) par += Constants.PI;
			
			return Calc.NormalizeAngle(par);
		}

		/// <summary>
		/// Chains translation by the negated center, rotation by the negated major-axis angle and
		/// scaling by 1/a and 1/b. Applied in that order, points on the ellipse land on the unit
		/// circle.
		/// </summary>
		public Matrix2d UnitCircleMatrix
		{
			get
			{
				return Matrix2d.CreateTranslation(-center.x, -center.y)*
					Matrix2d.CreateRotation(-majoraxis.Angle)*
					Matrix2d.CreateScaling(1.0/MajorRadius, 1.0/MinorRadius);
			}
		}

		/// <summary>
		/// The same chain without scaling: it maps world coordinates into the axis frame, with the
		/// ellipse centered at the origin and its major axis on x. Both ArcFit overloads build
		/// their curves in that frame and apply the inverse at the end.
		/// </summary>
		public Matrix2d OrthoMatrix
		{
			get
			{
				return Matrix2d.CreateTranslation(-center.x, -center.y)*
					Matrix2d.CreateRotation(-MajorAxis.Angle);
			}
		}

		/// <summary>
		/// Start and End are captured and transformed before the axes change, because the new
		/// parameters are recovered from where those points land relative to the new center and
		/// major axis. A uniform matrix is applied to the center and both axis vectors directly; a
		/// non-uniform one changes axis directions and goes through NonUniformTransform. Normalize
		/// runs before the parameters are rebuilt, since it may rotate the major axis.
		/// </summary>
		public override void Transform(Matrix2d matrix)
		{
			Point2d pt1 = Start, pt2 = End;
			if(IsArc()) 
			{
				pt1.Transform(matrix);
				pt2.Transform(matrix);
			}

			if(!matrix.IsUniform()) 
				NonUniformTransform(matrix);
			else
			{
				center.Transform(matrix);
				Vector2d v = MinorAxis;
				majoraxis.Transform(matrix);
				v.Transform(matrix);
				// The ratio is re-derived from the transformed vectors; equal scaling of both
				// lengths leaves it unchanged.
				axisratio = v.Length/majoraxis.Length;
			}
			Normalize();
			if(IsArc())
			{
				double ang = MajorAxis.Angle;
				// A mirror reverses orientation, so the transformed end becomes the new start and
				// the arc keeps running counterclockwise.
				if (matrix.IsMirroring())
				{
					startparam = AngleToParam(center.Angle(pt2) - ang);
					endparam = AngleToParam(center.Angle(pt1) - ang);
				}
				else
				{
					startparam = AngleToParam(center.Angle(pt1) - ang);
					endparam = AngleToParam(center.Angle(pt2) - ang);
				}
			}
		}

		public double MajorRadius
		{
			get { return majoraxis.Length; }
		}

		public double MinorRadius
		{
			get { return majoraxis.Length*axisratio; }
		}

		/// <summary>
		/// Evaluated on each access, so the returned point is a new object and changing it does not
		/// affect the ellipse.
		/// </summary>
		public Point2d Start
		{
			get { return Eval(startparam); }
		}

		public Point2d End
		{
			get { return Eval(endparam); }
        }

        /// <summary>
        /// Places (a cos t, b sin t) in the axis frame, rotates it by the major-axis angle and adds
        /// the center. Example: center (0, 0), a = 2, b = 1, axis angle 0 and t = π/2 give (0, 1).
        /// </summary>
        public Point2d Eval(double param)
        {
            double a = MajorRadius;
            double b = MinorRadius;
            double angle = majoraxis.Angle;
            double cosa = Math.Cos(angle);
            double sina = Math.Sin(angle);
            double cost = Math.Cos(param);
            double sint = Math.Sin(param);
            return new Point2d(cost * a * cosa - sint * b * sina + center.x, sint * b * cosa + cost * a * sina + center.y);
        }

        /// <summary>
        /// A counterclockwise test from startparam to endparam, which covers arcs that wrap past
        /// zero; a full ellipse includes every parameter.
        /// </summary>
        public bool IsParamIncluded(double par)
        {
            if (!IsArc()) return true;
            return Calc.IsAngleBetween(par, startparam, endparam, Direction.CCW);
        }

        /// <summary>
        /// The box edges are reached where the x or y coordinate of Eval has zero derivative. par1
        /// solves tan t = -(b/a)·tan(angle) for the x extremes, and par2 solves tan t =
        /// b/(a·tan(angle)) for the y extremes, each with a partner PI away. For an arc, only the
        /// extremes inside it count, plus the two endpoints. Example: angle 0 gives par1 = 0, and
        /// since b/0 is infinity in double arithmetic, par2 = π/2, so the box spans ±a by ±b.
        /// </summary>
        public override Extents2d Extents
        {
            get
            {
                Extents2d ext = new Extents2d();
                double majorradius = MajorRadius;
                double minorradius = MinorRadius;
                double angle = MajorAxis.Angle;

                double par1 = -Math.Atan(minorradius * Math.Tan(angle) / majorradius);
                double par2 = Math.Atan(minorradius / (majorradius * Math.Tan(angle)));

                if (IsArc())
                {
                    ext.Append(Eval(startparam));
                    ext.Append(Eval(endparam));
                    if (IsParamIncluded(par2)) ext.Append(Eval(par2));
                    if (IsParamIncluded(par2 + Constants.PI)) ext.Append(Eval(par2 + Constants.PI));
                    if (IsParamIncluded(par1)) ext.Append(Eval(par1));
                    if (IsParamIncluded(par1 + Constants.PI)) ext.Append(Eval(par1 + Constants.PI));
                }
                else
                {
                    ext.Append(Eval(par2));
                    ext.Append(Eval(par2 + Constants.PI));
                    ext.Append(Eval(par1));
                    ext.Append(Eval(par1 + Constants.PI));
                }
                return ext;
            }
        }

        /// <summary>
        /// The focal distance from the center is sqrt(a² - b²) along the major axis; posetive picks
        /// the focus in the axis direction and false the opposite one. Example: a = 5, b = 3 put
        /// the foci 4 units either side.
        /// </summary>
        public Point2d Foci(bool posetive)
        {
            double majorradius = MajorRadius;
            double minorradius = MinorRadius;
            double linearradius = Math.Sqrt(majorradius * majorradius - minorradius * minorradius);
            double angle = MajorAxis.Angle;

            if (posetive)
            {
                return center.Polar(angle, linearradius);
            }
            else
            {
                return center.Polar(angle, -linearradius);
            }
        }

        /// <summary>
        /// Polar angle of the start point relative to the major axis. For a full ellipse the raw
        /// parameter 0.0 is returned, which is the same angle.
        /// </summary>
        public double StartAngle
        {
            get
            {
                if (IsArc())
                    return ParamToAngle(startparam);
                else
                    return startparam;
            }
        }

        /// <summary>
        /// For a full ellipse this returns 2π unchanged rather than passing it through
        /// ParamToAngle.
        /// </summary>
        public double EndAngle
        {
            get
            {
                if (IsArc())
                    return ParamToAngle(endparam);
                else
                    return endparam;
            }
        }

        /// <summary>
        /// Writes one command or input per line. The sequence is a color line, the ellipse command,
        /// "a" for the arc option when needed, and "c" for the center option. Then follow the
        /// center, the end of the major axis and the end of the minor axis at H_PI from it. For
        /// arcs, the start and end angles are converted from radians to degrees.
        /// </summary>
        public void WriteAutoCADScript(System.IO.StreamWriter stream, int colorindex)
        {
            stream.WriteLine("color " + colorindex.ToString());
            stream.WriteLine("ellipse");
            bool arc = IsArc();
            if (arc)
                stream.WriteLine("a");
            stream.WriteLine("c");
            stream.WriteLine(Utilities.FormatPoint(center));
            stream.WriteLine(Utilities.FormatPoint(center.Polar(MajorAxis.Angle, MajorRadius)));
            stream.WriteLine(Utilities.FormatPoint(center.Polar(MajorAxis.Angle + Constants.H_PI, MinorRadius)));
            if (arc)
            {
                stream.WriteLine(Utilities.FormatReal(StartAngle * (180.0 / Math.PI)));
                stream.WriteLine(Utilities.FormatReal(EndAngle * (180.0 / Math.PI)));
            }
        }

		#endregion

		#region General Transforms
		/// <summary>
		/// Moving only the center is enough, because the axis vector and the parameters are
		/// relative to it.
		/// </summary>
		public override void Translate(double dx, double dy)
		{
			center.Translate(dx, dy);
		}

		/// <summary>
		/// Mirroring, scaling and rotation all go through Transform, so arc parameters are rebuilt
		/// from the transformed endpoints and mirrored arcs have their ends swapped.
		/// </summary>
		public override void Mirror(Point2d p1, Point2d p2)
		{
			Transform(Matrix2d.CreateMirroring(p1, p2));
		}

		public override void Scale(double fac)
		{
			Transform(Matrix2d.CreateScaling(fac));
		}

		public override void Scale(double fac, Point2d scale_center)
		{
			Transform(Matrix2d.CreateScaling(fac, scale_center));
		}

		public override void Rotate(double angle)
		{
			Transform(Matrix2d.CreateRotation(angle));
		}

		public override void Rotate(double angle, Point2d rot_center)
		{
			Transform(Matrix2d.CreateRotation(angle, rot_center));
		}
		#endregion

		#region operators

		/// <summary>
		/// Shows the stored fields as they are, with parameters rather than polar angles.
		/// </summary>
		public override string ToString()
		{
			return center.ToString() + " " +
				majoraxis.ToString() +
				" ratio=" + Utilities.FormatReal(axisratio) +
				" sp=" + Utilities.FormatReal(startparam) +
				" ep=" + Utilities.FormatReal(endparam);
		}

		/// <summary>
		/// The region boundary is the arc-fitted polyline from ArcFit(tol), so tol bounds how far
		/// its arcs stray from the ellipse at the sampled check points.
		/// </summary>
		public override Region2d ToRegion(double tol)
		{
			Region2d res = new Region2d();
			Poly2d pl = ArcFit(tol);
			res.AddRaw(pl);
			return res;
		}

		#endregion

		#region Algorithms
		
		#region Flatten
		/// <summary>
		/// inspos is the node ending the current chord, and its predecessor starts it; they
		/// correspond to parameters t1 and t2. The ellipse point at the middle parameter is
		/// measured against that chord by its signed perpendicular offset, a cross product over the
		/// chord length. When the offset exceeds tol, the point is inserted before inspos and each
		/// half is refined: the first half ends at the new node, the second still at inspos.
		/// </summary>
		private void RecursiveFlatten(LinkList<Point2d> res, double t1, double t2, 
			LinkListNode<Point2d> inspos, double tol)
		{
			Point2d pp = inspos.Prev.Data;
			Point2d pn = inspos.Data;
			double x1 = pp.x;
			double y1 = pp.y;
			double x2 = pn.x;
			double y2 = pn.y;
			double tmid = (t2 + t1)/2.0;
			Point2d pmid = Eval(tmid);
			// For a full ellipse Start and End coincide, so this is 0/0 = NaN. NaN <= tol is
			// false, which forces the first midpoint in and leaves two real chords to refine.
			double dist = ((y1 - pmid.y)*(x2 - x1) - (x1 - pmid.x)*(y2 - y1))/pp.Distance(pn);
            if (dist <= tol) return;
			LinkListNode<Point2d> newpos = res.Insert(inspos, pmid);
			RecursiveFlatten(res, t1, tmid, newpos, tol);
			RecursiveFlatten(res, tmid, t2, inspos, tol);
		}

		/// <summary>
		/// Seeds the list with Start and End, then refines between them. The loop adds PIx2 until
		/// the end parameter is at or past the start, so refinement runs counterclockwise over the
		/// arc.
		/// </summary>
		public Poly2d Flatten(double tol)
		{
			LinkList<Point2d> res = new LinkList<Point2d>();
			res.AddLast(Start);
			LinkListNode<Point2d> last = res.AddLast(End);
			double sp = startparam, ep = endparam;
			while (sp > ep) 
				ep += Constants.PIx2;
			RecursiveFlatten(res, sp, ep, last, tol);

			// If ellipse, remove last point
			bool closed = false;
			// On a full ellipse the last point repeats the first, so it is dropped and the
			// polyline is marked closed instead.
			if (!IsArc()) 
			{
				if (res.Count > 2)
					res.EraseLast();
				closed = true;
			}

			Poly2d pl = new Poly2d();
			foreach (Point2d pt in res) 
				pl.Add(pt);
			pl.Closed = closed;
			return pl;
		}
		#endregion

		#region Relational

        /// <summary>
        /// Picks the nearest of the normal feet from Perpendicular. On an arc the two endpoints
        /// compete as well, since the nearest point of an arc may be one of its ends.
        /// </summary>
        public Point2d ClosestPoint(Point2d from)
        {
            Point2d[] pl = Perpendicular(from);
            Point2d res = pl[0];
            for (int i = 1; i < pl.Length; i++)
                    if(from.SquaredDistance(pl[i]) < from.SquaredDistance(res))
                        res = pl[i];

            if (IsArc())
            {
                if (Start.SquaredDistance(from) < res.SquaredDistance(from)) res = Start;
                if (End.SquaredDistance(from) < res.SquaredDistance(from)) res = End;
            }
            return res;
        }

		/// <summary>
		/// Finds the points of the ellipse where the line to from is normal to the curve. The point
		/// is moved into a frame where the ellipse is centered and axis-aligned, with major radius
		/// 1 and minor radius c1. A point (x, y) of x² + y²/c1² = 1 is such a foot when x = u/(t+1)
		/// and y = c1²v/(t+c1²) for a multiplier t. Putting these into the curve equation gives the
		/// quartic solved here, with a3 through a_1 as the coefficients of t⁴ down to t⁰.
		/// </summary>
		public Point2d[] Perpendicular(Point2d from)
		{
			Matrix2d m=Matrix2d.CreateTranslation(-center.x, -center.y)*
				Matrix2d.CreateRotation(-majoraxis.Angle)*
				Matrix2d.CreateScaling(1.0/MajorRadius);

			Point2d ip=new Point2d(from);
			ip.Transform(m);

			double c1=axisratio;

			double u=ip.x;
			double v=ip.y;

			double a3 = 1.0;
			double a2 = 2.0*c1*c1+2;
			double a1 = c1*c1*c1*c1 + 4*c1*c1 + 1 - u*u - c1*c1*v*v;
			double a0 = 2*c1*c1*c1*c1 + 2*c1*c1 - 2*u*u*c1*c1 - 2*v*v*c1*c1;
			double a_1 = c1*c1*c1*c1 - u*u*c1*c1*c1*c1 - c1*c1*v*v;

			List<double> parlst=new List<double>();
			Calc.SolveQuartic(a3, a2, a1, a0, a_1, parlst);

			List<Point2d> r=new List<Point2d>();
			Matrix2d mmi=m.Inverse;
			foreach(double pr in parlst)
			{
				double t=pr;
				double t1=t+1;
				double t2=t+c1*c1;
				// Roots at -1 or -c1² would make a denominator zero, so they give no point.
				if(Math.Abs(t1)==0 || Math.Abs(t2)==0)
					continue;

				Point2d pt=new Point2d(u/t1, (c1*c1*v)/t2); 
				
				pt.Transform(mmi);
				r.Add(pt);
			}
			return r.ToArray(); 
		}

		/// <summary>
		/// Cases map to parameters 0, H_PI, PI and PIh3. q is first reduced with Calc.Mod(q, 4),
		/// and any other result falls to the default, which matches case 0.
		/// </summary>
		public Point2d Quadrant(int q)
		{
			q = Calc.Mod(q, 4);
			switch (q)
			{
				case 0:
	                return Eval(0);
				case 1:
					return Eval(Constants.H_PI);
				case 2:
					return Eval(Constants.PI);
				case 3:
					return Eval(Constants.PIh3);
                default:
                    return Eval(0);
			}
		}

		/// <summary>
		/// For an arc, a new ellipse is built with the same axes and polar start angle, its length
		/// searched to half of this arc's length, and its end is returned. A full ellipse answers
		/// Quadrant(2), the point at parameter PI.
		/// </summary>
		public Point2d MidPoint
		{
			get
			{
				double len = Length;
				if (!IsArc()) 
				{
					return Quadrant(2);
				}
                return CreateFromLength(center, MajorAxis.Length, MinorAxis.Length, ParamToAngle(startparam), len/2.0, MajorAxis.Angle).End;
			}
		}

		public override double Distance(Point2d from)
		{
			Point2d pt = ClosestPoint(from);
			return pt.Distance(from);
		}

		#endregion

		#region Static Constructors
		/// <summary>
		/// Solves for the end parameter numerically. fn writes a trial value into e1's end
		/// parameter and returns how far the resulting length is from the target. Calc.FindMin
		/// searches that over one full turn from the start parameter, with 1e-6 and 1000 passed
		/// through. The initial end angle startangle + PI only seeds the object and is overwritten
		/// by the search result.
		/// </summary>
		public static Ellipse2d CreateFromLength(Point2d center, double radius1, double radius2, 
			double startangle, double length, double angle)
		{
            Ellipse2d e1 = new Ellipse2d(center, radius1, radius2, angle, startangle, startangle + Constants.PI);

            double param;
            NumericFunctionDelegate fn = delegate(double val, object userdata)
            {
                e1.endparam = val;
                return Math.Abs(e1.ComputeLength(1e-6) - length);
            };
			
			Calc.FindMin(fn, null, 1e-6, 1000, e1.startparam, e1.startparam + Constants.PIx2, out param);
			
            e1.endparam = param;
            return e1;
		}


		#endregion

		#region Tangent Stuff
		/// <summary>
		/// Finds where a tangent from the point from touches the ellipse. from is rotated into the
		/// axis frame as (x, y), and a and b become the squared radii. The touching points lie on
		/// the polar line b·x·X + a·y·Y = a·b, rewritten as X = k·Y + m and substituted into b·X² +
		/// a·Y² = a·b to give a quadratic in Y. Of up to two roots, the point on the requested side
		/// of the line from from to the center is returned; a single root serves as both
		/// candidates, and no root returns null.
		/// </summary>
		public Point2d TangentPoint(Point2d from, Side side)
		{

            Point2d p;
            Point2d p1;
            Point2d p2;

			double angle=MajorAxis.Angle;
			double c=Math.Cos(angle);
			double s=Math.Sin(angle);

			double x = (from.x-center.x)*c+ (from.y-center.y)*s;
			double y = -(from.x-center.x)*s+ (from.y-center.y)*c;
			double a = MajorAxis.Length;
			a *= a;
			double b = MinorAxis.Length;
			b *= b;

			double q4 = b*x;
			double q3 = a*y;
			double q2 = -a*b;
			double k=-q3/q4;
			double m=-q2/q4;

			double a2 = b*k*k+a;
			double a1 = 2.0*b*k*m;
			double a0 = b*m*m-a*b;
			List<double> prl = new List<double>();
			int rr=Calc.SolveQuadric(a2,a1,a0, prl);
			if(rr > 0)
			{
				p = Point2d.Origo;
				double pr = prl[0];
				// tmpy is the axis-frame X along the major axis and pr the axis-frame Y; the next
				// two lines rotate them back by the major-axis angle and add the center.
				double tmpy=(k*pr + m);
				p.x = tmpy*c - pr*s + center.x;
				p.y = tmpy*s + pr*c + center.y;
			}
			else 
				p=null;

			if(rr > 1)
			{
				p1 = Point2d.Origo;
				double pr = prl[1];
				double tmpy=(k*pr + m);
				p1.x = tmpy*c - pr*s + center.x;
				p1.y = tmpy*s + pr*c + center.y;
			}
			else
				p1 = null;

			if(p1==null) 
				p1=p; 

			if(p==null && p1==null)
				return null;

			if(p.Side(from, center) == side)
				return p;

			return p1;
		}
		#endregion

        #region Split Voids
		/// <summary>
		/// When the split point lies on the arc, both parts are rebuilt through the angle
		/// constructor, from the start angle to the split point's polar angle and from there to the
		/// end angle, all relative to the major axis. Otherwise part1 is a copy of the whole curve
		/// and part2 a copy collapsed to the end parameter.
		/// </summary>
		public void Split(double param, out Ellipse2d part1, out Ellipse2d part2)
		{
			Point2d pt = Eval(param);
			if (IsEllipsePointOnArc(pt))
			{
                double ang = MajorAxis.Angle;
                double majorradius = MajorAxis.Length;
                double minorradius = majorradius*axisratio;
                part1 = new Ellipse2d(center, majorradius, minorradius, ang,
                    ParamToAngle(startparam), center.Angle(pt) - ang);
                part2 = new Ellipse2d(center, majorradius, minorradius, ang,
                    center.Angle(pt) - ang, ParamToAngle(endparam));
			}
			else	
			{
                part1 = new Ellipse2d(this);
                part2 = new Ellipse2d(this);

				part2.startparam = endparam;
				part2.endparam = endparam;
			}
		}

        /// <summary>
        /// Each cut is normalized and shifted into the window starting at the start parameter. Only
        /// cuts strictly inside the span are kept, the arc's own ends are added, and the sorted
        /// list yields consecutive pieces; on a full ellipse the last piece wraps to the first cut
        /// through i % p.Count. Pieces of length 1e-6 or less are dropped. Example: arc 1..3 with
        /// cuts {2, 5} gives p = {1, 2, 3} and pieces 1..2 and 2..3; a full ellipse cut at {1, 4}
        /// gives 1..4 and 4..1.
        /// </summary>
        public List<Ellipse2d> Split(IEnumerable<double> param)
        {
            List<double> p = new List<double>();
            List<Ellipse2d> segs = new List<Ellipse2d>();

            double sp = startparam, ep = endparam;

            // The end is unwrapped so every comparison below works on one increasing range.
            if (ep < sp) ep += Constants.PIx2;

            foreach (double d in param)
            {
                double t = (double)d;
                double tmp = Calc.NormalizeAngle(t);

                if (tmp < sp) tmp += Constants.PIx2;
                if (tmp > sp && tmp < ep)
                    p.Add(tmp);
            }

            if (IsArc())
            {
                p.Add(sp);
                p.Add(ep);
            }

            p.Sort();

            // With fewer than two entries, the whole curve is added as one copy.
            if (p.Count <= 1)
                segs.Add(new Ellipse2d(this));

            for (int i = 1; i <= p.Count; i++)
            {
                if (IsArc() && i == p.Count) 
                    break;
                Ellipse2d el = new Ellipse2d(this);
                el.startparam = p[i - 1];
                el.endparam = p[i % p.Count];
                el.Normalize();
                if(el.Length > 1e-6)
                    segs.Add(el);
            }
            return segs;
        }

        public List<Ellipse2d> Split(params double[] param)
        {
            return Split(new List<double>(param));
        }
		#endregion
	
		/// <summary>
		/// Both setters only normalize with Calc.NormalizeAngle; writing through them bypasses
		/// Normalize and does not compare against the other end of the arc.
		/// </summary>
		public double StartParam
		{
			get { return startparam; }
            set { startparam = Calc.NormalizeAngle(value); }
		}

		public double EndParam
		{
			get { return endparam; }
			set { endparam = Calc.NormalizeAngle(value); }
		}

		/// <summary>
		/// Returns and stores the object itself, so callers share it with the ellipse.
		/// </summary>
		public Point2d Center
		{
			get { return center; }
			set { center = value; }
		}

		#region Tangent
		/// <summary>
		/// The direction from where to Calc.Bisect of where and the two foci, turned back by H_PI,
		/// is returned as the tangent angle. This uses the reflection property that the normal at a
		/// point of an ellipse bisects the angle to the foci.
		/// </summary>
		public double Tangent(Point2d where)
		{
			Point2d res = Calc.Bisect(where, Foci(true), Foci(false));
			return Calc.NormalizeAngle(where.Angle(res) - Constants.H_PI);
		}
		#endregion

        /// <summary>
        /// Approximates the ellipse by 4·iNumArcs circular arcs built in the axis frame. The first
        /// quadrant is sampled at iNumArcs + 1 points from (a, 0) to (0, b), whose curvature steps
        /// linearly from a/b² at the major vertex to b/a² at the minor vertex. One arc is fitted
        /// per interval and the quadrant is mirrored into the other three. For an arc, the result
        /// is then cut to the stored parameter range, and it is finally mapped to world
        /// coordinates.
        /// </summary>
        public Poly2d ArcFit(int iNumArcs)
        {
            // Fewer than 2 arcs per quadrant would leave no middle samples, so the count is raised
            // to 2.
            if (iNumArcs < 2) iNumArcs = 2;

            List<Point2d> pts = new List<Point2d>();
            List<Point2d> centersList = new List<Point2d>();
            List<double> radiusList = new List<double>();

            double majorRadius = MajorRadius;
            double minorRadius = MinorRadius;

            double ma2 = majorRadius * majorRadius;
            double mi2 = minorRadius * minorRadius;
            double m = majorRadius * minorRadius;

            double i3_m = 1.0 / (mi2 - ma2);

            pts.Add(new Point2d(majorRadius, 0.0F));

            double dama2 = majorRadius / mi2;
            double dami2 = minorRadius / ma2;

            double di = 1.0 / (double)iNumArcs;
            for (int i = 1; i < iNumArcs; ++i)
            {
                // rc2 is the target curvature for sample i. Since the curvature at parameter t is
                // ab/(a²sin²t + b²cos²t)^(3/2), rc4 recovers a²sin²t + b²cos²t for that curvature.
                // rc3 is then |cos t|, and (rc4 - mi2)·i3_m equals -sin²t, hence the Abs before
                // rc1 = |sin t|.
                double ii = i * di;
                double khsi = 1.0 - ii;
                double rc2 = khsi * dama2 + ii * dami2;
                double rc4 = Math.Pow(m / rc2, 2.0F/3.0F);
                double rc3 = Math.Sqrt(Math.Abs((rc4 - ma2)*i3_m));
                double rc1 = Math.Sqrt(Math.Abs((rc4 - mi2)*i3_m));
                pts.Add(new Point2d(majorRadius * rc3, minorRadius * rc1));
            }

            pts.Add(new Point2d(0.0, minorRadius));

            // The first arc passes through pts[1], pts[0] and pts[1] mirrored across the x axis.
            // The symmetric triple puts its center on the major axis, so its tangent at (a, 0) is
            // perpendicular to that axis, like the ellipse's.
            Arc2d arc = Arc2d.Create3p(new Point2d(pts[1].x, -pts[1].y), pts[0], pts[1]);

            centersList.Add(arc.Center);
            radiusList.Add(arc.Radius);

            int iIter1 = iNumArcs - 1;

            int j = 0;
            // Each middle arc passes through three consecutive samples, and arc i later spans
            // pts[i] to pts[i+1] about that center.
            for (int i = 1, k = 2; i < iIter1; ++j, ++i, ++k)
            {
                arc = Arc2d.Create3p(pts[j], pts[i], pts[k]);
                centersList.Add(arc.Center);
                radiusList.Add(arc.Radius);
            }

            // The last arc is made symmetric about the minor axis in the same way, using
            // pts[iIter1] mirrored across the y axis.
            arc = Arc2d.Create3p(new Point2d(-pts[iIter1].x, pts[iIter1].y),
                pts[iNumArcs], pts[iIter1]);

            centersList.Add(arc.Center);
            radiusList.Add(arc.Radius);

            int iNumberOfElements = centersList.Count;

            // The three loops append quadrants two, three and four by mirroring across the y axis,
            // through the origin and across the x axis. The reversed loops keep points in
            // counterclockwise order, leaving 4n + 1 points for 4n centers, with the last point
            // equal to the first.
            for (int i = iNumberOfElements - 1; i >= 0; --i)
            {
                centersList.Add(new Point2d(-centersList[i].x, centersList[i].y));
                pts.Add(new Point2d(-pts[i].x, pts[i].y));
                radiusList.Add(radiusList[i]);
            }

            for (int i = 0; i < iNumberOfElements; ++i)
            {
                centersList.Add(new Point2d(-centersList[i].x, -centersList[i].y));
                pts.Add(new Point2d(-pts[i + 1].x, -pts[i + 1].y));
                radiusList.Add(radiusList[i]);
            }

            for (int i = iNumberOfElements - 1; i >= 0; --i)
            {
                centersList.Add(new Point2d(centersList[i].x, -centersList[i].y));
                pts.Add(new Point2d(pts[i].x, -pts[i].y));
                radiusList.Add(radiusList[i]);
            }

            Poly2d res = new Poly2d();

            for (int i = 0; i < centersList.Count; ++i)
            {
                // Each arc runs counterclockwise from pts[i] to pts[i+1] about its fitted center.
                Arc2d aa = Arc2d.CreateCSE(centersList[i], pts[i], pts[i + 1], Direction.CCW);
                res.Add(aa);                
            }
            res.Closed = true;

            // The closed polyline is split at the point nearest the start parameter's axis-frame
            // position. The first piece is then split at the point nearest the end parameter's
            // position, and res becomes the leading piece of that second split.
            if (IsArc())
            {
                Point2d startpt = new Point2d(Math.Cos(startparam) * MajorRadius, Math.Sin(startparam) * MinorRadius);
                double par = res.Param(res.ClosestPoint(startpt));
                Poly2d part1, part2, part3;
                res.Split(par, out part1, out part2);

                Point2d endpt = new Point2d(Math.Cos(endparam) * MajorRadius, Math.Sin(endparam) * MinorRadius);
                par = part1.Param(part1.ClosestPoint(endpt));
                part1.Split(par, out part2, out part3);
                res = part2;
            }

            res.Transform(OrthoMatrix.Inverse);

            return res;
        }

        /// <summary>
        /// where and where.Next hold one arc segment in the axis frame covering parameters
        /// startparam to endparam. The arc is checked against the ellipse points at a quarter and
        /// at three quarters of that range. If either is farther than tolerance, the arc is
        /// replaced by two three-point arcs meeting at the middle parameter, and only the halves
        /// whose check point failed are refined again.
        /// </summary>
        private void ArcFitSubDivide(LinkList<PolyPoint2d> pts, LinkListNode<PolyPoint2d> where, double majrad, double minrad,
			double startparam, double endparam, double tolerance)
		{
            Arc2d arc1 = new Arc2d(where.Data, where.Next.Data, where.Data.Bulge);
            double par1 = startparam + (endparam - startparam)*0.25;
            double par2 = startparam + (endparam - startparam)*0.75;
            Point2d pt1 = new Point2d(Math.Cos(par1) * majrad, Math.Sin(par1) * minrad);
            Point2d pt2 = new Point2d(Math.Cos(par2) * majrad, Math.Sin(par2) * minrad);
            
			double dist1 = arc1.Distance(pt1);
			double dist2 = arc1.Distance(pt2);

			if(dist1 > tolerance || dist2 > tolerance)
			{
				//not good enought, so we add an midpoint on the arc.
				double par3 = startparam + (endparam - startparam)*0.5;
				Point2d pt3 = new Point2d(Math.Cos(par3) * majrad, Math.Sin(par3) * minrad);
				Arc2d arc2 = Arc2d.Create3p(arc1.Start, pt1, pt3);
				Arc2d arc3 = Arc2d.Create3p(pt3, pt2, arc1.End);

				where.Data.Bulge = arc2.Bulge;
				// Insert places the new node ahead of its position argument, between where and its
				// old successor. where keeps the first arc's bulge and the new node carries the
				// second's, and midpos reads it back for the second half.
				pts.Insert(where.Next, new PolyPoint2d(arc3.Start.x, arc3.Start.y, arc3.Bulge));

				LinkListNode<PolyPoint2d> midpos = where.Next;
				if(dist1 > tolerance)
					ArcFitSubDivide(pts, where, majrad, minrad, startparam, par3, tolerance);
				if(dist2 > tolerance)
					ArcFitSubDivide(pts, midpos, majrad, minrad, par3, endparam, tolerance);
			}
		}

        /// <summary>
        /// Builds the fit in the axis frame from parameters and maps it to world coordinates at the
        /// end. A full ellipse fits the upper half from (a, 0) over (0, b) to (-a, 0) and adds the
        /// lower half as a mirror. An arc wider than PI starts from two arcs meeting at its middle
        /// parameter and a narrower one from a single arc, before ArcFitSubDivide refines each
        /// against tol.
        /// </summary>
        public Poly2d ArcFit(double tol)
        {
            double minorradius = MinorRadius;
            double majorradius = MajorRadius;
            
            Poly2d pl = new Poly2d();
            double endpar = endparam;
            double startpar = startparam;
            // Unwrapping makes alpha the positive span; for example, start 5 and end 1 give 1 +
            // PIx2 - 5.
            if (endpar < startpar) endpar += Constants.PIx2;
            double alpha = endpar - startpar;

            LinkList<PolyPoint2d> pts = new LinkList<PolyPoint2d>();
            
            //Full ellipse
            if(!IsArc())
            {
                //Create Arc2d between 0.0 and 180.0
                Arc2d arc = Arc2d.Create3p(new Point2d(majorradius, 0.0), new Point2d(0.0, 
                    minorradius), new Point2d(-majorradius, 0.0));

                pts.AddLast(new PolyPoint2d(arc.Start.x, arc.Start.y, arc.Bulge));
                pts.AddLast(new PolyPoint2d(arc.End.x, arc.End.y, 0.0));

                ArcFitSubDivide(pts, pts.First, majorradius, minorradius, 0.0, Math.PI, tol);

                foreach (PolyPoint2d ppt in pts)
                    pl.AddRaw(ppt);

                // The copy mirrored across the x axis is reversed, so it continues from (-a, 0)
                // back toward (a, 0) before it is appended and the polyline is closed.
                Poly2d m = new Poly2d(pl);
                m.Mirror(Point2d.Origo, new Point2d(100.0, 0.0));
                m.Reverse();
                pl.Add(m);
                pl.Pop();
                pl.Closed = true;
            }
            else if(alpha > Math.PI)
            {
                //Arc is more than 180 degrees, create 2 arcs split at the middle
                double midpar = startpar + (endpar - startpar)*0.5;
                double par1 = startpar + (endpar - startpar)*0.25;
                double par2 = startpar + (endpar - startpar)*0.75;

                Arc2d arc1 = Arc2d.Create3p(new Point2d(Math.Cos(startpar) * majorradius, Math.Sin(startpar) * minorradius), 
                    new Point2d(Math.Cos(par1) * majorradius, Math.Sin(par1) * minorradius), 
                    new Point2d(Math.Cos(midpar) * majorradius, Math.Sin(midpar) * minorradius));
                Arc2d arc2 = Arc2d.Create3p(new Point2d(Math.Cos(midpar) * majorradius, Math.Sin(midpar) * minorradius), 
                    new Point2d(Math.Cos(par2) * majorradius, Math.Sin(par2) * minorradius), 
                    new Point2d(Math.Cos(endpar) * majorradius, Math.Sin(endpar) * minorradius));

                pts.AddLast(new PolyPoint2d(arc1.Start.x, arc1.Start.y, arc1.Bulge));
                pts.AddLast(new PolyPoint2d(arc2.Start.x, arc2.Start.y, arc2.Bulge));
                pts.AddLast(new PolyPoint2d(arc2.End.x, arc2.End.y, 0.0));

                LinkListNode<PolyPoint2d> second = pts.First.Next;
                ArcFitSubDivide(pts, pts.First, majorradius, minorradius, startpar, midpar, tol);
                ArcFitSubDivide(pts, second, majorradius, minorradius, midpar, endpar, tol);

                foreach (PolyPoint2d ppt in pts)
                    pl.AddRaw(ppt);
            }
            else
            {
                //Arc is no more than 180 degrees
                double midpar = startpar + (endpar - startpar)*0.5;
                Arc2d arc1 = Arc2d.Create3p(new Point2d(Math.Cos(startpar) * majorradius, Math.Sin(startpar) * minorradius), 
                    new Point2d(Math.Cos(midpar) * majorradius, Math.Sin(midpar) * minorradius), 
                    new Point2d(Math.Cos(endpar) * majorradius, Math.Sin(endpar) * minorradius));

                pts.AddLast(new PolyPoint2d(arc1.Start.x, arc1.Start.y, arc1.Bulge));
                pts.AddLast(new PolyPoint2d(arc1.End.x, arc1.End.y, 0.0));

                ArcFitSubDivide(pts, pts.First, majorradius, minorradius, startpar, endpar, tol);
                foreach (PolyPoint2d ppt in pts)
                    pl.AddRaw(ppt);
            }
            pl.Transform(OrthoMatrix.Inverse);
            return pl;
        }
		#endregion
#endregion
		#region Private methods

		#region Arc functions
        /// <summary>
        /// Maps the ellipse under a general linear part by transforming its two semi-axis vectors
        /// and re-deriving the principal axes. d[0], d[1] and d[2], d[3] are the images of the
        /// major and minor semi-axes. AA, BB and CC/2 form the symmetric matrix whose eigenvalues
        /// are the squared new radii and whose major direction is 0.5·atan2(CC, AA - BB). The
        /// translation reaches only the center. Example: a unit circle at angle 0 under m00 = 2,
        /// m11 = 1 gives AA = 4, BB = 1, CC = 0, so radii 2 and 1, angle 0 and ratio 0.5.
        /// </summary>
        private void NonUniformTransform(Matrix2d matrix)
        {
            double angle = majoraxis.Angle;
            double big = majoraxis.Length;
            double small = axisratio * big;

            double sinofa = Math.Sin(angle);
            double cosofa = Math.Cos(angle);

            double[] d = new double[4];
            d[0] = matrix.m00 * big * cosofa + matrix.m01 * big * sinofa;
            d[1] = matrix.m10 * big * cosofa + matrix.m11 * big * sinofa;
            d[2] = matrix.m00 * -small * sinofa + matrix.m01 * small * cosofa;
            d[3] = matrix.m10 * -small * sinofa + matrix.m11 * small * cosofa;

            double AA = d[0] * d[0] + d[2] * d[2];
            double BB = d[1] * d[1] + d[3] * d[3];
            double CC = (d[0] * d[1] + d[2] * d[3])*2.0;

            double HH = AA - BB;
            double rr1 = 0.0;
            double rr2 = 0.0;

            // With no cross term, the axes are already aligned with x and y, and the larger of AA
            // and BB decides which one is major.
            if (Calc.Equals(CC, 0.0))
            {
                if (HH <= 0.0) 
                    angle = Constants.H_PI; 
                else
                    angle = 0.0;

                rr1 = AA; rr2 = BB;
            }
            else
            {
                // With equal diagonal entries, the eigenvalues are AA ± CC/2 and the axes lie at
                // H_PI·0.5.
                if (Calc.Equals(HH, 0.0))
                {
                    rr1 = AA + CC * 0.5; rr2 = AA - CC * 0.5;
                    angle = Constants.H_PI * 0.5;
                }
                else
                {
                    // dis·|HH| equals sqrt(HH² + CC²), so rr1 and rr2 are (AA + BB ± that)/2 when
                    // HH is positive and trade places when it is negative; the HH test below
                    // undoes that trade.
                    double dis = 1.0 + CC*CC/(HH*HH);
                    if (dis < 0.0)
                        dis = 0.0;
                    else
                        dis = Math.Sqrt(dis);

                    rr1 = 0.5 * (AA + BB + dis * HH);
                    rr2 = 0.5 * (AA + BB - dis * HH);
                    angle = 0.5 * Math.Atan2(CC, HH);
                }
            }

            // A slightly negative value is clamped to zero before the square root.
            if (rr1 < 0.0)
                rr1 = 0.0;
            else 
                rr1 = Math.Sqrt(rr1);

            if (rr2 < 0.0)
                rr2 = 0.0;
            else 
                rr2 = Math.Sqrt(rr2);

            if (HH <= 0.0)
            {
                small = rr1; big = rr2;
            }
            else
            {
                small = rr2; big = rr1;
            }

            // If the larger radius still ended up in small, the two are swapped and the axis is
            // turned by H_PI to match.
            if (big < small)
            {
                double dd = big;
                big = small;
                small = dd;
                angle = angle + Constants.H_PI;
            }
			
            axisratio = small / big;
            majoraxis.x = big * Math.Cos(angle);
            majoraxis.y = big * Math.Sin(angle);

            center.Transform(matrix);
        }
		#endregion

		#endregion	

		#region old
		/// <summary>
		/// Area of the whole ellipse, π·a·b; arc limits are ignored.
		/// </summary>
		public double Area
		{
			get { return (Math.PI*MajorAxis.Length*MinorAxis.Length); }
		}


        /// <summary>
        /// Parameter of the point's polar direction from the center, relative to the major axis; pt
        /// need not lie on the ellipse, because only its direction counts.
        /// </summary>
        public double Param(Point2d pt)
        {
            return AngleToParam(center.Angle(pt) - MajorAxis.Angle);
        }

        /// <summary>
        /// Fraction along the parameter span, 0 at the start and 1 at the end, with both the span
        /// and par unwrapped past zero. Example: start 1, end 3 and par 2 give 0.5. A par below the
        /// start is first raised by PIx2, so for an arc, values outside it come out above 1.
        /// </summary>
        public double Param01(double par)
        {
            double sp = StartParam;
            double ep = EndParam;
            if (ep < sp) ep += Constants.PIx2;

            if (par < sp) par += Constants.PIx2;
            return (par - sp) / (ep - sp);
        }

        /// <summary>
        /// Produces A x² + B xy + C y² + D x + E y + F = 0 for the whole ellipse, ignoring arc
        /// limits. The squared radii enter the axis-frame form b²X² + a²Y² = a²b², which is rotated
        /// by the major-axis angle and shifted to the center. Example: center (0, 0), a = 2, b = 1
        /// and angle 0 give A = 1, B = 0, C = 4, D = E = 0, F = -4.
        /// </summary>
        public void GetEquation(
                        out double A,
                        out double B,
                        out double C,
                        out double D,
                        out double E,
                        out double F)
        {
            double angle = MajorAxis.Angle;
            double majorradius = MajorRadius;
            double minorradius = MinorRadius;

            // Squares while keeping the sign, so a negative radius gives a negative square and
            // zero stays zero.
            majorradius = majorradius < 0.0 ? -majorradius * majorradius :
                majorradius > 0.0 ? majorradius * majorradius : 0.0;
            minorradius = minorradius < 0.0 ? -minorradius * minorradius :
                minorradius > 0.0 ? minorradius * minorradius : 0.0;

            double cosa = Math.Cos(-angle);
            double sina = Math.Sin(-angle);
            double x1 = Center.x;
            double y1 = Center.y;

            A = majorradius * sina * sina + minorradius * cosa * cosa;
            B = 2.0 * (majorradius - minorradius) * cosa * sina;
            C = majorradius * cosa * cosa + minorradius * sina * sina;
            D = -2.0 * (majorradius * sina * sina + minorradius * cosa * cosa) * x1 - 2.0 * (majorradius - minorradius) * cosa * sina * y1;
            E = -2.0 * (majorradius - minorradius) * cosa * sina * x1 - 2.0 * (majorradius * cosa * cosa + minorradius * sina * sina) * y1;
            F = (majorradius * sina * sina + minorradius * cosa * cosa) * x1 * x1 + 2.0 * (majorradius - minorradius) * cosa * sina * x1 * y1 + (majorradius * cosa * cosa + minorradius * sina * sina) * y1 * y1 - majorradius * minorradius;
        }

        /// <summary>
        /// Returns the coefficients in the order A, B, C, D, E, F.
        /// </summary>
        public double[] GetEquation()
        {
            double[] v = new double[6];
            GetEquation(out v[0], out v[1], out v[2], out v[3], out v[4], out v[5]);
            return v;
        }

        /// <summary>
        /// Returns null unless Calc.GetConicType reports an ellipse or circle. k is the absolute
        /// determinant of the full 3×3 conic matrix, ss the determinant of its quadratic part, and
        /// the center is where both partial derivatives vanish. Each radius is sqrt(k/(λ·ss)) for
        /// an eigenvalue λ = (ll ± tt)/2, the smaller λ giving r1. Example: x² + 4y² - 4 = 0 gives
        /// k = 16, ss = 4, tt = 3, so r1 = 2, r2 = 1.
        /// </summary>
        public static Ellipse2d CreateFromEquation(
            double A,
            double B,
            double C,
            double D,
            double E,
            double F)
        {
            ConicType ct = Calc.GetConicType(A, B, C, D, E, F);
            if (ct != ConicType.Ellipse && ct != ConicType.Circle)
                return null;

            double k = A * (C * F - E * E * 0.25) - B * (B * F - D * E * 0.5) * 0.25 + D * (B * E * 0.5 - C * D) * 0.25;
            if (k < 0)
                k = -k;
            double ss = A * C - B * B * 0.25;

            Point2d pc = new Point2d(
                (E * B - 2.0 * C * D) / (4.0 * ss),
                (D * B - 2.0 * A * E) / (4.0 * ss)
                );

            double ll = A + C;
            double tt = Math.Sqrt(ll * ll - 4.0 * ss);

            double pma = (ll + tt) * ss / (2.0 * k);
            double mpa = (ll - tt) * ss / (2.0 * k);
            double r1 = 1.0 / Math.Sqrt(mpa);
            double r2 = 1.0 / Math.Sqrt(pma);

            double q = C - A;
            // The axis angle comes from the cross term and is 0 when B = 0 and C > A, as in the
            // example above.
            double angle = -0.5 * Math.Atan2(B, q);

            return new Ellipse2d(pc, r1, r2, angle);
        }

        /// <summary>
        /// Returns b - a turned counterclockwise by a right angle, (a.y - b.y, b.x - a.x), without
        /// normalizing.
        /// </summary>
        private Point2d cross(Point2d a, Point2d b)
        {
            return new Point2d(a.y - b.y, b.x - a.x);
        }

        /// <summary>
        /// Works in homogeneous coordinates with w = 1. The cross product of two points gives the
        /// line through them, and that of two lines gives their intersection, here the meeting
        /// point of lines p1p2 and p4p5. Expanded products of that point, lines p2p3 and p3p4 and
        /// the outer points p1 and p5 give the six conic coefficients. They are scaled so the first
        /// nonzero one among A to E becomes 1; if all five are zero null is returned, and
        /// CreateFromEquation also returns null for non-elliptic conics.
        /// </summary>
        public static Ellipse2d CreateFrom5Points(Point2d p1, Point2d p2, Point2d p3, 
            Point2d p4, Point2d p5)
        {
            Vector3d P1 = new Vector3d(p1.x, p1.y, 1.0);
            Vector3d P2 = new Vector3d(p2.x, p2.y, 1.0);
            Vector3d P3 = new Vector3d(p3.x, p3.y, 1.0);
            Vector3d P4 = new Vector3d(p4.x, p4.y, 1.0);
            Vector3d P5 = new Vector3d(p5.x, p5.y, 1.0);

            //Intersect Lines
            Vector3d l12 = P1.Cross(P2);
            Vector3d l23 = P2.Cross(P3);
            Vector3d l34 = P3.Cross(P4);
            Vector3d l45 = P4.Cross(P5);
            Vector3d ip1245 = l12.Cross(l45);

            double ip1245_x = ip1245.x;
            double ip1245_y = ip1245.y;
            double ip1245_z = ip1245.z;

            double l23_x = l23.x;
            double l23_y = l23.y;
            double l23_z = l23.z;

            double l34_x = l34.x;
            double l34_y = l34.y;
            double l34_z = l34.z;

            double P1_x = P1.x;
            double P1_y = P1.y;
            double P1_z = P1.z;

            double P5_x = P5.x;
            double P5_y = P5.y;
            double P5_z = P5.z;

            double P5y_P1z = P5_y * P1_z;
            double P5z_P1y = P5_z * P1_y;
            double P5z_P1z = P5_z * P1_z;
            double P5y_P1y = P5_y * P1_y;
            double P5x_P1z = P5_x * P1_z;
            double P5z_P1x = P5_z * P1_x;
            double P5x_P1x = P5_x * P1_x;
            double P5y_P1x = P5_y * P1_x;
            double P5x_P1y = P5_x * P1_y;

            double l23_x_l34_x = l23_x * l34_x;
            double l23_x_l34_y = l23_x * l34_y;
            double l23_x_l34_z = l23_x * l34_z;
            double l23_y_l34_x = l23_y * l34_x;
            double l23_y_l34_y = l23_y * l34_y;
            double l23_y_l34_z = l23_y * l34_z;
            double l23_z_l34_x = l23_z * l34_x;
            double l23_z_l34_y = l23_z * l34_y;
            double l23_z_l34_z = l23_z * l34_z;

            double conicA = -ip1245_x * l23_x_l34_x * P5y_P1z + ip1245_x * l23_x_l34_x * P5z_P1y
                - ip1245_y * l23_y_l34_x * P5y_P1z - ip1245_y * l23_z_l34_x * P5z_P1z
                + ip1245_y * l23_x_l34_y * P5z_P1y + ip1245_y * l23_x_l34_z * P5z_P1z
                + ip1245_z * l23_y_l34_x * P5y_P1y + ip1245_z * l23_z_l34_x * P5z_P1y
                - ip1245_z * l23_x_l34_y * P5y_P1y - ip1245_z * l23_x_l34_z * P5y_P1z;

            double conicC = ip1245_x * l23_z_l34_y * P5z_P1z + ip1245_x * l23_x_l34_y * P5x_P1z
                - ip1245_x * l23_y_l34_z * P5z_P1z - ip1245_x * l23_y_l34_x * P5z_P1x
                + ip1245_y * l23_y_l34_y * P5x_P1z - ip1245_y * l23_y_l34_y * P5z_P1x
                + ip1245_z * l23_y_l34_z * P5x_P1z + ip1245_z * l23_y_l34_x * P5x_P1x
                - ip1245_z * l23_z_l34_y * P5z_P1x - ip1245_z * l23_x_l34_y * P5x_P1x;

            double conicF = ip1245_x * l23_z_l34_x * P5y_P1x + ip1245_x * l23_z_l34_y * P5y_P1y
                - ip1245_x * l23_x_l34_z * P5x_P1y - ip1245_x * l23_y_l34_z * P5y_P1y
                - ip1245_y * l23_z_l34_x * P5x_P1x - ip1245_y * l23_z_l34_y * P5x_P1y
                + ip1245_y * l23_x_l34_z * P5x_P1x + ip1245_y * l23_y_l34_z * P5y_P1x
                - ip1245_z * l23_z_l34_z * P5x_P1y + ip1245_z * l23_z_l34_z * P5y_P1x;

            double conicB = ip1245_x * l23_z_l34_x * P5z_P1z + ip1245_x * l23_x_l34_x * P5x_P1z
                - ip1245_x * l23_x_l34_y * P5y_P1z - ip1245_x * l23_x_l34_z * P5z_P1z
                - ip1245_x * l23_x_l34_x * P5z_P1x + ip1245_x * l23_y_l34_x * P5z_P1y
                + ip1245_y * l23_y_l34_x * P5x_P1z - ip1245_y * l23_y_l34_y * P5y_P1z
                - ip1245_y * l23_z_l34_y * P5z_P1z - ip1245_y * l23_x_l34_y * P5z_P1x
                + ip1245_y * l23_y_l34_y * P5z_P1y + ip1245_y * l23_y_l34_z * P5z_P1z
                - ip1245_z * l23_y_l34_z * P5y_P1z - ip1245_z * l23_y_l34_x * P5x_P1y
                - ip1245_z * l23_y_l34_x * P5y_P1x - ip1245_z * l23_z_l34_x * P5z_P1x
                + ip1245_z * l23_z_l34_y * P5z_P1y + ip1245_z * l23_x_l34_y * P5x_P1y
                + ip1245_z * l23_x_l34_y * P5y_P1x + ip1245_z * l23_x_l34_z * P5x_P1z;

            double conicD = -ip1245_x * l23_z_l34_x * P5y_P1z + ip1245_x * l23_x_l34_x * P5y_P1x
                + ip1245_x * l23_x_l34_y * P5y_P1y + ip1245_x * l23_x_l34_z * P5z_P1y
                - ip1245_x * l23_x_l34_x * P5x_P1y - ip1245_x * l23_y_l34_x * P5y_P1y
                + ip1245_y * l23_y_l34_x * P5y_P1x + ip1245_y * l23_z_l34_x * P5z_P1x
                + ip1245_y * l23_z_l34_x * P5x_P1z + ip1245_y * l23_z_l34_y * P5z_P1y
                - ip1245_y * l23_x_l34_y * P5x_P1y - ip1245_y * l23_x_l34_z * P5z_P1x
                - ip1245_y * l23_x_l34_z * P5x_P1z - ip1245_y * l23_y_l34_z * P5y_P1z
                + ip1245_z * l23_y_l34_z * P5y_P1y + ip1245_z * l23_z_l34_z * P5z_P1y
                - ip1245_z * l23_z_l34_x * P5x_P1y - ip1245_z * l23_z_l34_y * P5y_P1y
                - ip1245_z * l23_z_l34_z * P5y_P1z + ip1245_z * l23_x_l34_z * P5y_P1x;

            double conicE = -ip1245_x * l23_z_l34_x * P5z_P1x - ip1245_x * l23_z_l34_y * P5y_P1z
                - ip1245_x * l23_z_l34_y * P5z_P1y - ip1245_x * l23_x_l34_y * P5x_P1y
                + ip1245_x * l23_x_l34_z * P5x_P1z + ip1245_x * l23_y_l34_z * P5y_P1z
                + ip1245_x * l23_y_l34_z * P5z_P1y + ip1245_x * l23_y_l34_x * P5y_P1x
                - ip1245_y * l23_y_l34_x * P5x_P1x - ip1245_y * l23_y_l34_y * P5x_P1y
                + ip1245_y * l23_z_l34_y * P5x_P1z + ip1245_y * l23_x_l34_y * P5x_P1x
                + ip1245_y * l23_y_l34_y * P5y_P1x - ip1245_y * l23_y_l34_z * P5z_P1x
                - ip1245_z * l23_y_l34_z * P5x_P1y + ip1245_z * l23_z_l34_z * P5x_P1z
                + ip1245_z * l23_z_l34_x * P5x_P1x + ip1245_z * l23_z_l34_y * P5y_P1x
                - ip1245_z * l23_z_l34_z * P5z_P1x - ip1245_z * l23_x_l34_z * P5x_P1x;

            //Normalize coefficients
            if(conicA != 0)
            {
                conicB=conicB/conicA;
                conicC=conicC/conicA;
                conicD=conicD/conicA;
                conicE=conicE/conicA;
                conicF=conicF/conicA;
                conicA=1.0;
            }
            else if(conicB != 0)
            {
                conicC=conicC/conicB;
                conicD=conicD/conicB;
                conicE=conicE/conicB;
                conicF=conicF/conicB;
                conicB=1.0;
            }
            else if(conicC != 0)
            {
                conicD=conicD/conicC;
                conicE=conicE/conicC;
                conicF=conicF/conicC;
                conicC=1.0;
            }
            else if(conicD != 0)
            {
                conicE=conicE/conicD;
                conicF=conicF/conicD;
                conicD=1.0;
            }
            else if(conicE != 0)
            {
                conicF=conicF/conicE;
                conicE=1.0;
            }
            else
            {
                return null;
            }

            return Ellipse2d.CreateFromEquation(conicA, conicB, conicC, 
                    conicD, conicE, conicF);
        }

        /// <summary>
        /// Same coefficients as GetEquation, wrapped for the Conic2d routines used by DualConic and
        /// CommonTangents.
        /// </summary>
        public Conic2d ToConic()
        {
            double a;
            double b;
            double c;
            double d;
            double e;
            double f;
            GetEquation(out a, out b, out c, out d, out e, out f);
            return new Conic2d(a, b, c, d, e, f);
        }

        /// <summary>
        /// Takes points at parameters 0 to 4 and the tangent line at each, drawn to a second point
        /// 10 units along Tangent. Each line is replaced by its polar point with respect to
        /// respectto's conic, and a conic is fitted through the five results. The poles of all
        /// tangent lines of a conic lie on another conic, so five samples fix it.
        /// </summary>
        public Conic2d DualConic(Ellipse2d respectto)
        {
            Point2d pt1 = Eval(0.0);
            Point2d pt2 = Eval(1.0);
            Point2d pt3 = Eval(2.0);
            Point2d pt4 = Eval(3.0);
            Point2d pt5 = Eval(4.0);
            Line2d line1 = new Line2d(pt1, pt1.Polar(Tangent(pt1), 10.0));
            Line2d line2 = new Line2d(pt2, pt2.Polar(Tangent(pt2), 10.0));
            Line2d line3 = new Line2d(pt3, pt3.Polar(Tangent(pt3), 10.0));
            Line2d line4 = new Line2d(pt4, pt4.Polar(Tangent(pt4), 10.0));
            Line2d line5 = new Line2d(pt5, pt5.Polar(Tangent(pt5), 10.0));

            Conic2d other = respectto.ToConic();

            pt1 = other.PolarPoint(line1);
            pt2 = other.PolarPoint(line2);
            pt3 = other.PolarPoint(line3);
            pt4 = other.PolarPoint(line4);
            pt5 = other.PolarPoint(line5);
            return Conic2d.CreateFrom5Points(pt1, pt2, pt3, pt4, pt5);
        }

        /// <summary>
        /// Focal-sum test over the whole ellipse: a point is inside or on it when its distances to
        /// the foci add to at most 2a. Example: a = 5, b = 3 give the center a focal sum of 8,
        /// which passes.
        /// </summary>
        public bool Contains(Point2d pt)
        {
            return Foci(false).Distance(pt) + Foci(true).Distance(pt) <= MajorRadius * 2.0;
        }

        /// <summary>
        /// Points on this ellipse come from meeting its conic with with.DualConic(this), and points
        /// on with from meeting its conic with DualConic(with). Every pairing is tested, and a line
        /// p1p2 is kept when its direction matches, up to a half turn, both curves' tangents at
        /// those points.
        /// </summary>
        public Line2d[] CommonTangents(Ellipse2d with)
        {
            Conic2d a = DualConic(with);
            Conic2d b = with.DualConic(this);
            List<Point2d> abipt1 = Intersect2d.ConicConic(ToConic(), b);
            List<Point2d> abipt2 = Intersect2d.ConicConic(with.ToConic(), a);
            List<Line2d> res = new List<Line2d>();
            foreach(Point2d p1 in abipt1)
                foreach(Point2d p2 in abipt2)
                {
                    double angp1=Tangent(p1);
                    double angp2=with.Tangent(p2);
                    double angp1p2 = p1.Angle(p2);
                    if((Calc.AngleEquals(angp1, angp1p2) || Calc.AngleEquals(angp1+Math.PI, angp1p2)) 
                        && (Calc.AngleEquals(angp2, angp1p2) || Calc.AngleEquals(angp2+Math.PI, angp1p2)))
                    {
                        res.Add(new Line2d(p1, p2));
                    }
                }
            return res.ToArray();
        }
        #endregion
	}
}
