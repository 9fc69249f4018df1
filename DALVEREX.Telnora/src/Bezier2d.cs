/*
 * Models a cubic Bezier curve from four control points and converts it to and from other geometry.
 * Eval gives the point at parameter t, and every other method builds on it or on the control
 * points. Flatten and ArcFit both halve the parameter range recursively, adding split values to a
 * linked list so it stays in order: Flatten turns that list into a polyline, and ArcFit turns each
 * interval into a three-point arc. CreateFromArc does the reverse, and the transform methods move
 * all four control points in place.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	public class Bezier2d : Geometry2d
	{
		/// <summary>
		/// p0 and p3 are the two ends the curve passes through, and Start and End map to them. p1
		/// and p2 are the inner control points that shape the curve.
		/// </summary>
		private Point2d p0 = Point2d.Origo, p1 = Point2d.Origo, p2 = Point2d.Origo, p3 = Point2d.Origo;
		
		public Bezier2d() 
		{
		}

		/// <summary>
		/// Each control point is copied into a new Point2d rather than sharing b's instances.
		/// </summary>
		public Bezier2d(Bezier2d b)
		{
			p0 = new Point2d(b.p0);
			p1 = new Point2d(b.p1);
			p2 = new Point2d(b.p2);
			p3 = new Point2d(b.p3);
		}

		public Bezier2d(Point2d p0, Point2d p1, Point2d p2, Point2d p3)
		{
			this.p0 = new Point2d(p0);
			this.p1 = new Point2d(p1);
			this.p2 = new Point2d(p2);
			this.p3 = new Point2d(p3);
		}
		public Bezier2d(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3)
		{
			p0 = new Point2d(x0,y0);
			p1 = new Point2d(x1,y1);
			p2 = new Point2d(x2,y2);
			p3 = new Point2d(x3,y3);
		}

		public Point2d P0
		{
			get { return p0; }
			set { p0 = value; }
		}
		public Point2d P1
		{
			get { return p1; }
			set { p1 = value; }
		}
		public Point2d P2
		{
			get { return p2; }
			set { p2 = value; }
		}
		public Point2d P3
		{
			get { return p3; }
			set { p3 = value; }
		}

		public Point2d Start
		{
			get { return p0; }
			set { p0 = value; }
		}
		public Point2d End
		{
			get { return p3; }
			set { p3 = value; }
		}

		/// <summary>
		/// Evaluate curve
		/// </summary>
		public Point2d Eval(double t)
		{
			// ttt is 1-t, so the four terms are the cubic Bernstein weights. At t=0.5 the weights
			// are 1/8, 3/8, 3/8 and 1/8, giving (p0+3p1+3p2+p3)/8. t=0 returns p0 and t=1 returns
			// p3.
			double ttt = 1-t;
			return((ttt*ttt*ttt)*p0 + 3*t*(ttt*ttt)*p1 + 3*t*t*ttt*p2 + (t*t*t)*p3);
		}

		/// <summary>
		/// To arc recursive
		/// </summary>
		public Poly2d ArcFit(double tol)
		{
			Poly2d p2d = new Poly2d();
			// The list starts as {0,1}, and FlattenArc inserts split values between them. Each
			// neighbouring pair of values then becomes one arc through its start, middle and end
			// points. Each arc starts where the previous one ended, so the arcs join up.
			LinkList<double> tval = new LinkList<double>();
			tval.AddLast(0.0);
			tval.AddLast(1.0);
			FlattenArc(0,1,tol,tval,tval.Last);
			LinkListNode<double> ln = tval.First;
			Point2d strtpt = Eval(ln.Data);
			double pt = ln.Data;
			ln = ln.Next;
			while(ln!=null)
			{
				Point2d endpt = Eval(ln.Data);
				Point2d midpt = Eval((pt+ln.Data)/2.0);
				p2d.Add(Arc2d.Create3p(strtpt,midpt,endpt));
				strtpt = endpt;
				pt = ln.Data;
				ln = ln.Next;
			}
			return(p2d);
		}
		/// <summary>
		/// Fits one arc through the points at par1, the middle and par2, and stops if sampled
		/// points lie within acc of it. Otherwise it splits the interval in half and recurses.
		/// </summary>
		private void FlattenArc(double par1, double par2, double acc, LinkList<double> res, LinkListNode<double> pos)
		{
			double midpar = (par1+par2)/2.0;
			double tools = par1+((par2-par1)*0.25);
			Point2d strtpt = Eval(par1);
			Point2d endpt = Eval(par2);
			Point2d pt1 = Eval(midpar);
			Point2d pt2 = Eval(tools);
			Arc2d arc = Arc2d.Create3p(strtpt,pt1,endpt);
			if(arc.Linear)
			{
				if(arc.Distance(pt1)<=acc && arc.Distance(pt2)<=acc) return;
			}
			else
			{
				double par3 = par1+((par2-par1)*0.75);
				Point2d pt3 = Eval(par3);
				if(arc.Distance(pt2)<=acc && arc.Distance(pt3)<=acc) return;
			}
			// The new value goes ahead of pos. For example, {0,1} becomes {0,0.5,1}. The left half
			// then inserts ahead of the 0.5 node and the right half ahead of the 1 node, which
			// gives {0,0.25,0.5,0.75,1}.
			LinkListNode<double> anch = res.Insert(pos,midpar);
			// recursive
			FlattenArc(par1,midpar,acc,res,anch);
			FlattenArc(midpar,par2,acc,res,pos);
		}

		public Poly2d Flatten(double tol)
		{
			Poly2d p2d = new Poly2d();
			LinkList<Point2d> tval = new LinkList<Point2d>();
			tval.AddLast(Eval(0.0));
			tval.AddLast(Eval(1.0));
			Flatten(0,1,tol,tval,tval.Last);
			foreach(Point2d pt in tval)
				p2d.Add(pt);
			return(p2d);
		}

		/// <summary>
		/// Accepts the chord from par1 to par2 when the middle point and the quarter point are both
		/// within acc of it. Otherwise it splits the interval in half the same way FlattenArc does,
		/// storing points instead of parameters.
		/// </summary>
		private void Flatten(double par1, double par2, double acc, LinkList<Point2d> res, LinkListNode<Point2d> pos)
		{
			double midpar = (par1+par2)/2.0;
			Point2d strtpt = Eval(par1);
			Point2d endpt = Eval(par2);
			Point2d midpt = Eval(midpar);
			Line2d line = new Line2d(strtpt,endpt);
			if(line.Distance(midpt)<=acc)
			{
				Point2d midpt2 = Eval(par1+((par2-par1)*0.25));
				if(line.Distance(midpt2)<=acc) return;
			}
			LinkListNode<Point2d> anch = res.Insert(pos,midpt);
			// recursive
			Flatten(par1,midpar,acc,res,anch);
			Flatten(midpar,par2,acc,res,pos);
		}

		public static List<Bezier2d> CreateFromArc(Arc2d a)
		{
			List<Bezier2d> list = new List<Bezier2d>();
			if(a.Linear)
			{
				// Placing the inner points at thirds of a linear arc gives a straight cubic.
				list.Add(new Bezier2d(a.Start, a.Eval(1.0/3.0), a.Eval(2.0/3.0), a.End));
				return(list);
			}
			// Each segment spans at most a quarter turn. For example, a sweep of 3π/4 gives
			// ceil(1.5)=2 segments of 3π/8 each.
			double segcnt = Math.Ceiling(a.SweepAngle/(Math.PI/2.0));
			if(segcnt<=0) return(list);
			double segang = a.SweepAngle/segcnt;
			// For clockwise arcs the step is negated, so the angles decrease from StartAngle.
			if(a.Direction==Direction.CW) segang = -segang;
			double r = a.Radius;
			double xc = a.Center.X;
			double yc = a.Center.Y;
			double _X = 1.0-Math.Cos(segang/2.0);
			double _Y = Math.Tan(segang/2.0);
			double d = Math.Sqrt(1.0+_Y*_Y)-1.0+_X;
			// kappa is the handle length as a fraction of the radius. For a quarter turn,
			// _X≈0.2929, _Y=1 and d≈0.7071, so kappa≈0.5523. It is odd in segang, so a negative
			// step also flips the handles.
			double kappa = (4.0/3.0)*_X*_Y/d;
			double ang1 = a.StartAngle;
			for(int i=0;i<segcnt;i++)
			{
				double ang2 = ang1+segang;
				double sin = Math.Sin(ang1);
				double cos = Math.Cos(ang1);
				Point2d p0 = new Point2d((cos*r)+xc, (sin*r)+yc);
				// p1 is p0 moved along the tangent (-sin, cos) by kappa·r. p2 is p3 moved back
				// along the tangent at ang2 by the same amount.
				Point2d p1 = new Point2d(((cos-(kappa*sin))*r)+xc, ((sin+(kappa*cos))*r)+yc);
				sin = Math.Sin(ang2);
				cos = Math.Cos(ang2);
				Point2d p2 = new Point2d(((cos+(kappa*sin))*r)+xc, ((sin-(kappa*cos))*r)+yc);
				Point2d p3 = new Point2d((cos*r)+xc, (sin*r)+yc);
				ang1 = ang2;
				list.Add(new Bezier2d(p0,p1,p2,p3));
			}
			return(list);
		}

		/// <summary>
		/// Split
		/// </summary>
		public void Split(double t, out Bezier2d bez1, out Bezier2d bez2)
		{
			// These are de Casteljau steps. Each level interpolates neighbouring points at t, and
			// the third level equals Eval(t). bez1 covers the parameter range [0,t] and bez2
			// covers [t,1].
			Point2d p01 = p0+((p1-p0)*t);
			Point2d p12 = p1+((p2-p1)*t);
			Point2d p23 = p2+((p3-p2)*t);
			Point2d p02 = p01+((p12-p01)*t);
			Point2d p13 = p12+((p23-p12)*t);
			Point2d pmt = Eval(t);
			bez1 = new Bezier2d(p0,p01,p02,pmt);
			bez2 = new Bezier2d(pmt,p13,p23,p3);
		}

		private void ExtentsSolver(double p0, double p1, double p2, double p3, out double _min, out double _max, bool inx)
		{
			// a, b and c are the coefficients of the derivative of one coordinate of the curve.
			// Roots in [0,1] are where that coordinate turns around. These roots and the two end
			// values together give its minimum and maximum.
			double a = 9*p1-9*p2+3*p3-3*p0;
			double b = 6*p0-12*p1+6*p2;
			double c = 3*p1-3*p0;
			List<double> list = new List<double>();
			List<double> tlist = new List<double>();
			Calc.SolveQuadric(a,b,c,tlist);
			foreach(double d in tlist)
			{
				double t = d;
				if(t>=0 && t<=1)
				{
					// inx selects whether the x or the y coordinate is collected.
					if(inx) list.Add(Eval(t).x);
					else list.Add(Eval(t).y);
				}
			}
			if(inx)
			{
				list.Add(this.p0.x);
				list.Add(this.p3.x);
			}
			else
			{
				list.Add(this.p0.y);
				list.Add(this.p3.y);
			}
			double[] array = list.ToArray();
			_min = Calc.Min(array);
			_max = Calc.Max(array);
		}
		/// <summary>
		/// Extents of the Bezier2d.
		/// </summary>
		public override Extents2d Extents
		{
			get
			{
				// The box comes from the curve itself rather than from its control points, so it
				// can be tighter than the control-point bounds.
				double p0x=p0.x, p0y=p0.y;
				double p1x=p1.x, p1y=p1.y;
				double p2x=p2.x, p2y=p2.y;
				double p3x=p3.x, p3y=p3.y;
				double xmin,xmax;
				ExtentsSolver(p0x,p1x,p2x,p3x,out xmin,out xmax,true);
				double ymin,ymax;
				ExtentsSolver(p0y,p1y,p2y,p3y,out ymin,out ymax,false);
				Extents2d extr = new Extents2d(xmin,ymin,xmax,ymax);
				return(extr);
			}
		}

		/// <summary>
		/// Transforms the geometry by a Matrix2D.
		/// The ment of the function is to transfom it by as matrix
		/// </summary>		
		public override void Transform(Matrix2d matrix)
		{
			// Applying each operation to the four control points moves the whole curve the same
			// way, since a Bezier curve follows its control points under these transforms.
			p0.Transform(matrix);
			p1.Transform(matrix);
			p2.Transform(matrix);
			p3.Transform(matrix);
		}

		/// <summary>
		/// Translates the geometry in x and y direction.
		/// </summary>		
		public override void Translate(double dx, double dy)
		{
			p0.Translate(dx,dy);
			p1.Translate(dx,dy);
			p2.Translate(dx,dy);
			p3.Translate(dx,dy);
		}

		/// <summary>
		/// Mirrors a geometry.
		/// </summary>		
		public override void Mirror(Point2d m1, Point2d m2)
		{
			p0.Mirror(m1,m2);
			p1.Mirror(m1,m2);
			p2.Mirror(m1,m2);
			p3.Mirror(m1,m2);
		}

		/// <summary>
		/// Scales the geometry
		/// The ment of this scaling function is to scale  with a scale factor,
		/// from origo.
		/// </summary>		
		public override void Scale(double fac)
		{
			p0.Scale(fac);
			p1.Scale(fac);
			p2.Scale(fac);
			p3.Scale(fac);
		}

		/// <summary>
		/// Scales the geometry
		/// The ment of this scaling function is to scale  with a scale factor,
		/// from a scale center point.
		/// </summary>		
		public override void Scale(double fac, Point2d scale_center)
		{
			p0.Scale(fac,scale_center);
			p1.Scale(fac,scale_center);
			p2.Scale(fac,scale_center);
			p3.Scale(fac,scale_center);
		}

		/// <summary>
		/// Rotates the geometry.
		/// </summary>		
		public override void Rotate(double angle, Point2d rot_center)
		{
			p0.Rotate(angle,rot_center);
			p1.Rotate(angle,rot_center);
			p2.Rotate(angle,rot_center);
			p3.Rotate(angle,rot_center);
		}

		/// <summary>
		/// Rotates the geometry.
		/// </summary>		
		public override void Rotate(double angle)
		{
			p0.Rotate(angle);
			p1.Rotate(angle);
			p2.Rotate(angle);
			p3.Rotate(angle);
		}

		public override double Distance(Point2d from)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override Region2d ToRegion(double tol)
		{
			// The region is bounded by the arc-fitted poly, so tol controls how far its edge may
			// stray from the curve.
			Poly2d poly = ArcFit(tol);
			Region2d r = new Region2d();
			r.Add(poly);
			return(r);
		}
	}
}
