/*
 * Models a 2D quadratic Bézier curve by its start, control and end points, using the Bernstein
 * form Q(t) = (1−t)²P0 + 2t(1−t)P1 + t²P2 for t in [0,1]. Point evaluation drives adaptive
 * flattening into a polyline, and region conversion is built on that. Closest-point queries solve
 * a cubic for the parameters where Q(t) − p is perpendicular to the tangent, then add the
 * endpoints as candidates; Distance and GetParam build on that. Length uses a closed-form
 * arc-length integral and extents use per-axis derivative roots, while the transform methods apply
 * each operation to the three points.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{

	public class QuadraticBezier2d : Geometry2d
	{
		/// <summary>
		/// The curve passes through start and end; ctrl only pulls it and generally lies off the
		/// curve.
		/// </summary>
		private Point2d start;
		private Point2d ctrl;
		private Point2d end;

		public QuadraticBezier2d(Point2d start, Point2d ctl, Point2d end)
		{
			this.start = start;
			this.ctrl  = ctl;
			this.end   = end;
		}

		public QuadraticBezier2d(QuadraticBezier2d toCopy)
			: base(toCopy)
		{
			start = toCopy.start;
			ctrl = toCopy.ctrl;
			end = toCopy.end;
		}

		public QuadraticBezier2d(double xstart, double ystart, double xctrl, double yctrl, double xend, double yend)
		{
			start = new Point2d(xstart, ystart);
			ctrl = new Point2d(xctrl, yctrl);
			end = new Point2d(xend, yend);
		}

		public Point2d Start
		{
			get { return start; }
		}
		public Point2d End
		{
			get { return end; }
		}
		public Point2d Control
		{
			get { return ctrl; }
		}


		/// <summary>
		/// On [0,1] the minimum distance lies either at an interior perpendicular foot or at an
		/// endpoint, so both endpoints join the candidates.
		/// </summary>
		public Point2d ClosestPoint(Point2d pt)
		{
			List<Point2d> perpendicular = GetPerpendicular(pt);
			perpendicular.Add(start);
			perpendicular.Add(end);
			if (perpendicular.Count == 0)
			{
				return pt.ClosestPoint(new Point2d[] { start, end });
			}
			return pt.ClosestPoint(perpendicular);
		}


		public double Length
		{
			get
			{
				// with Q(t) = (X(t), Y(t)), A = (P2-2P1+P0), B = 2(P1-P0) and C = P0, 
				// the arclength equation is integral from 0 to 1 of:
				//
				// sqrt(4.0*A.Length^2*t^2 + 4.0*A.Dot(B)*t + B.Length^2)*dt
				//
				// which becomes, with u = 2.0*A.Dot(B)/(4.0*A.Length^2),
				// k = ((4.0*A.Length^2)*u^2 + 4.0*A.Dot(B)*u + B.Length^2):
				//
				// sqrt(4.0*A.Length^2)*integral from 0 to 1 of sqrt((t + u)^2 + k)*dt
				//
				// which gets simpler to calculate after setting v = (t + u)/sqrt(k): 
				//
				// sqrt(4.0*A.Length^2*k)*integral from u*sqrt(1/k) to (1+u)*sqrt(1/k) of sqrt(v^2 + 1)*dt

				double Px0 = start.X;
				double Py0 = start.Y;
				double Px1 = ctrl.X;
				double Py1 = ctrl.Y;
				double Px2 = end.X;
				double Py2 = end.Y;
				// dP0 is Q'(0) = 2(P1−P0), and dPx1/dPy1 is P2−2P1+P0. So Q'(t) = dP0 + 2·dP1·t,
				// and |Q'(t)|² = A·t² + B·t + C with the A, B and C built below.
				double dPx0 = 2.0 * (Px1 - Px0);
				double dPy0 = 2.0 * (Py1 - Py0);
				double dPx1 = Px2 - 2.0*Px1 + Px0;
				double dPy1 = Py2 - 2.0*Py1 + Py0;
				double A = 4.0 * (dPx1*dPx1 + dPy1*dPy1);
				double d = Math.Sqrt((Px2 - Px0) * (Px2 - Px0) + (Py2 - Py0) * (Py2 - Py0));
				// A near zero means the second difference almost vanishes: the control point sits
				// near the chord midpoint and the curve is a straight segment, so its length is
				// the chord d. For example, (0,0),(1,0),(2,0) gives dPx1 = 0, A = 0 and length 2.
				if (A < 1.0e-06)
				{
					return d;
				}
				else
				{
					double B = 4.0*(dPx0*dPx1 + dPy0*dPy1);
					double C = dPx0*dPx0 + dPy0*dPy0;

					// Since A+B+C = |Q'(1)|², L1 = 2√A·|Q'(1)| and L6 = 2√A·|Q'(0)|. L2 = 2A+B and
					// B are the derivative of At²+Bt+C at t=1 and at t=0, and L5 is its
					// discriminant. The return line is the antiderivative of √(At²+Bt+C) taken at
					// t=1 minus its value at t=0.
					double L1 = 2.0 * Math.Sqrt(A * (A + B + C));
					double L2 = 2.0 * A + B;
					double L5 = B*B - 4.0*A*C;
					double L6 = 2.0*Math.Sqrt(A * C);

					return (L1*L2 - L5 * Math.Log(L2 + L1) - (B*L6 - L5 * Math.Log(B + L6))) / (8.0 * Math.Pow(A, 1.5));
				}
			}
		}

		// Flattening algorithm, according to "Adaptive Subdivision and the Length
        // and Energy of Bezier Curves"
        // by Sederberg & Farouki Computer Aided Geometric Design, 1992
		public Poly2d Flatten(double tol)
		{
			// The list starts with the two endpoints, and the recursion fills in parameter
			// midpoints between them.
			Poly2d p2 = new Poly2d();
			LinkList<Point2d> res = new LinkList<Point2d>();
			res.AddLast(Eval(0));
			res.AddLast(Eval(1));
			Flatten(0, 1, tol, res, res.Last);
			foreach (Point2d p in res)
				p2.Add(p);
			return p2;
		}
		private void Flatten(double par1, double par2, double acc, LinkList<Point2d> res, LinkListNode<Point2d> pos)
		{
			// pos is the list node holding Q(par2). The left half is given the newly inserted
			// midpoint node as its own par2 node, which keeps the points ordered by parameter.
			double pm = (par1 + par2) / 2.0;
			Point2d p1 = Eval(par1);
			Point2d p2 = Eval(par2);
			Point2d pm_eval = Eval(pm);
			Line2d split_line = new Line2d(p1, p2);
			// A span counts as a straight segment once the curve midpoint lies within acc of the
			// chord Q(par1)–Q(par2); otherwise it is halved. For example, with (0,0),(2,2),(4,0)
			// the first midpoint Q(0.5) = (2,1) lies 1 from the chord, so any tol below 1 forces a
			// split.
			if (split_line.Distance(pm_eval) <= acc &&
                 split_line.Distance(Eval(par1 + (par2 - par1) * 0.5)) <= acc)
			{
				return;
			}
			LinkListNode<Point2d> newpos = res.Insert(pos, pm_eval);
			Flatten(par1, pm, acc, res, newpos);
			Flatten(pm, par2, acc, res, pos);
		}

		public override Region2d ToRegion(double tol)
		{
			Region2d reg = new Region2d();
			// tol bounds how far the polygon strays from the curve, so the region's accuracy
			// follows the flattening.
			Poly2d p = Flatten(tol);
			reg.Add(p);
			return reg;
		}



		public void Split(double t, out QuadraticBezier2d part1, out QuadraticBezier2d part2)
		{
			// A t outside (0,1) gives a single-point piece plus the whole curve instead of
			// extrapolating.
			if (t <= 0)
			{
				part1 = new QuadraticBezier2d(start, start, start);
				part2 = new QuadraticBezier2d(start, ctrl, end);
				return;
			}
			if (t >= 1)
			{
				part1 = new QuadraticBezier2d(start, ctrl, end);
				part2 = new QuadraticBezier2d(end, end, end);
				return;
			}
			// This is de Casteljau's split. It interpolates start→ctrl and ctrl→end at t, then
			// interpolates between those two results; that last point is Q(t) and the first two
			// become the new control points. For example, (0,0),(2,2),(4,0) at t=0.5 gives (1,1),
			// (3,1) and Q=(2,1), so part1 is (0,0),(1,1),(2,1) and part2 is (2,1),(3,1),(4,0).
			double partialX11 = Calc.Interpolate(start.X, ctrl.X, t);
			double partialY11 = Calc.Interpolate(start.Y, ctrl.Y, t);
			double partialX22 = Calc.Interpolate(ctrl.X, end.X, t);
			double partialY22 = Calc.Interpolate(ctrl.Y, end.Y, t);
			double partialX12 = Calc.Interpolate(partialX11, partialX22, t);
			double partialY12 = Calc.Interpolate(partialY11, partialY22, t);

			part1 = new QuadraticBezier2d(start.X, start.Y, partialX11, partialY11, partialX12, partialY12);
			part2 = new QuadraticBezier2d(partialX12, partialY12, partialX22, partialY22, end.X, end.Y);
		}

		public Point2d Eval(double t)
		{
			// The three Bernstein weights sum to 1; at t=0.5 they are 0.25, 0.5 and 0.25.
			double t1 = 1.0 - t;
			double btem1 = t1 * t1;
			double btem2 = 2.0 * t * t1;
			double btem3 = t * t;

			return new Point2d(btem1 * start.X + btem2 * ctrl.X + btem3 * end.X,
								btem1 * start.Y + btem2 * ctrl.Y + btem3 * end.Y);
		}

		public double GetParam(Point2d p, double tol = 1.0e-6)
		{
			// iterate at most twice to get best estimate
			for (int j = 0; j < 2; j++)
			{
				// x coords
				double A = end.X - 2.0*ctrl.X + start.X;
				double B = 2.0*ctrl.X - 2.0*start.X;
				double C = start.X - p.X;

				// Solves x(t) − p.X = A·t² + B·t + C = 0 using only the x coordinate and returns
				// the first root inside [0,1]. If there is none, p is replaced by its closest
				// point on the curve and the solve runs once more; 0 is returned if that also
				// fails.
				double[] roots = RealPolynomial.SolveQuadric(A, B, C, 0.0);
				foreach (double t in roots)
				{
					if (t >= 0.0 && t <= 1.0)
					{
						return t;
					}
				}

				p = ClosestPoint(p);
			}

			return 0;
		}

		public List<Point2d> GetPerpendicular(Point2d p)
		{
			double x0 = start.X;
			double y0 = start.Y;
			double x1 = ctrl.X;
			double y1 = ctrl.Y;
			double x2 = end.X;
			double y2 = end.Y;

			// c4, c3, c2 and c1 are the t³, t², t and constant coefficients of 2·(Q(t) − p)·Q'(t).
			// Its roots are where the offset to p is perpendicular to the tangent, that is, the
			// stationary points of the squared distance; the factor 2 does not move the roots.
			double c4 = 4.0 * y2 * y2 +
				(8.0 * y0 - 16.0 * y1) * y2 +
				16.0 * y1 * y1 - 16.0 * y0 * y1 + 4.0 * y0 * y0 +
				4.0 * x2 * x2 +
				(8.0 * x0 - 16.0 * x1) * x2 +
				16.0 * x1 * x1 - 16.0 * x0 * x1 + 4.0 * x0 * x0;

			double c3 = (12.0 * y1 - 12.0 * y0) * y2 -
				24.0 * y1 * y1 +
				36.0 * y0 * y1 -
				12.0 * y0 * y0 +
				(12.0 * x1 - 12.0 * x0) * x2 -
				24.0 * x1 * x1 +
				36.0 * x0 * x1 -
				12.0 * x0 * x0;

			double c2 = (4.0 * y0 - 4.0 * p.Y) * y2 +
				8.0 * y1 * y1 +
				(8.0 * p.Y - 24.0 * y0) * y1 +
				12.0 * y0 * y0 -
				4.0 * p.Y * y0 +
				(4.0 * x0 - 4.0 * p.X) * x2 +
				8.0 * x1 * x1 +
				(8.0 * p.X - 24.0 * x0) * x1 +
				12.0 * x0 * x0 -
				4.0 * p.X * x0;

			double c1 =
				(4.0 * y0 - 4.0 * p.Y) * y1 -
				4.0 * y0 * y0 +
				4.0 * p.Y * y0 +
				(4.0 * x0 - 4.0 * p.X) * x1 -
				4.0 * x0 * x0 +
				4.0 * p.X * x0;

			// Only roots in the curve's own span [0,1] are kept, so the list may be empty, for
			// example when the nearest approach lies beyond an endpoint.
			double[] roots = RealPolynomial.SolveCubic(c4, c3, c2, c1, 1.0e-06);
			List<Point2d> L = new List<Point2d>();
			foreach (double t in roots)
			{
				if (t >= 0 && t <= 1)
				{
					L.Add(Eval(t));
				}
			}

			return L;
		}






		public double ParamAt(Point2d p)
		{
			double A, B, C;

			// The quadratic is solved in the coordinate along which the chord start→end spans
			// more.
			if (Math.Abs(end.X - start.X) > Math.Abs(end.Y - start.Y))
			{
				A = end.X - 2.0 * ctrl.X + start.X;
				B = 2.0 * ctrl.X - 2.0 * start.X;
				C = start.X - p.X;
			}
			else
			{
				A = end.Y - 2.0 * ctrl.Y + start.Y;
				B = 2.0 * ctrl.Y - 2.0 * start.Y;
				C = start.Y - p.Y;
			}

			double[] roots = RealPolynomial.SolveQuadric(A, B, C, 0.0);
			// With no real root the result falls back to 0.5, and a single root is returned as is.
			// With two roots, the one whose point lies nearer p wins, which chooses between the
			// two places the curve reaches the same coordinate.
			if (roots.Length == 0)
			{
				return 0.5;
			}
			else if (roots.Length == 1)
			{
				return roots[0];
			}
			else
			{
				if (Eval(roots[0]).SquaredDistance(p) < Eval(roots[1]).SquaredDistance(p))
					return roots[0];
				else
					return roots[1];
			}
		}

        //------------------------------------------------------
        // Extents computation module
        // Given a quadratic bezier control parameters, it calculates
        // the extents of the shape in 2D, including start and end points
        //------------------------------------------------------
        public override Extents2d Extents
        {
            get
			{
				return GetExtents(start.X, start.Y, ctrl.X, ctrl.Y, end.X, end.Y);
			}
        }

        public Vector2d EndTangent
        {
            get
            {
                return Tangent(1);
            }
        }
        public Vector2d StartTangent
        {
            get
            {
                return Tangent(0);
            }
        }

        public Vector2d Tangent(double t)
        {
            // Gives the unit direction of travel; at the ends this runs along start→ctrl and
            // ctrl→end.
            Vector2d v = GetDerivative(t);
            v.Normalize();
            return v;
        }

        public Vector2d GetDerivative(double t)
        {
            // At t=0 this is 2(P1−P0) and at t=1 it is 2(P2−P1).
            double xx = ((2 * end.X) - (4 * ctrl.X) + (2 * start.X)) * t + (2 * ctrl.X) - (2 * start.X);
            double yy = ((2 * end.Y) - (4 * ctrl.Y) + (2 * start.Y)) * t + (2 * ctrl.Y) - (2 * start.Y);

            return new Vector2d(xx, yy);
        }

        public Extents2d GetExtents(double x0, double y0, double x1, double y1, double x2, double y2)
        {
            double tValueForX = 0;
            double tValueForY = 0;

            double xA = ((2 * (x2 - 2 * x1 + x0)));
            double xB = (2 * (x1 - x0));
            double yA = 2 * (y2 - 2 * y1 + y0);
            double yB = (2 * (y1 - y0));

            double intersectionPointX, intersectionPointY;

            // Starts from the two endpoints, which lie on the curve; interior extremes along each
            // axis are appended below.
            Extents2d tValues = new Extents2d(x0, y0, x2, y2);
            //------------------------------------------------------
            // Get points for X
            // STEP 1: Differentiate 
            //dx/dt 	=(2(x2 − 2x1 + x0))t + (2(x1 − x0))
            //dx/dt	    = xA * t + xB
            // STEP 2: Solve LinearEquation to get "t" at point of intersection
            // 0 = xA * t + xB
            // STEP 3: Calculate "t"
            // t 		= -xB / xA
            //STEP 4: Pass t to Beizier equation for both x and y
            //------------------------------------------------------

            double[] roots = RealPolynomial.SolveLinear(xA, xB);

            if (roots == null || roots.Length == 0)
            {
                //no intersection
            }
            else
            {
                tValueForX = roots[0];
            }

            // The bounds are strict because t = 0 or 1 would repeat an endpoint, and when no root
            // is returned tValueForX stays 0 and is skipped. For example, x0=0, x1=3, x2=2 gives
            // xA=−8, xB=6 and t=0.75, where x=2.25 reaches past the end at 2.
            if (tValueForX > 0 && tValueForX < 1)
            {
                Eval(x0, y0, x1, y1, x2, y2, tValueForX, out intersectionPointX, out intersectionPointY);
                tValues.Append(new Point2d(intersectionPointX, intersectionPointY));
            }

            //// Get points for Y
            roots = RealPolynomial.SolveLinear(yA, yB);

            if (roots == null || roots.Length == 0)
            {
                //no intersection
            }
            else
            {
                tValueForY = roots[0];
            }

            if (tValueForY > 0 && tValueForY < 1)
            {
                Eval(x0, y0, x1, y1, x2, y2, tValueForY, out intersectionPointX, out intersectionPointY);
                tValues.Append(new Point2d(intersectionPointX, intersectionPointY));
            }

            return tValues;
        }

        /// <summary>
        /// Evaluates the same Bernstein form on raw coordinates, so GetExtents works on its
        /// arguments and not only on this curve's fields.
        /// </summary>
        public static void Eval(double x0, double y0, double x1, double y1, double x2, double y2, double t, out double x, out double y)
        {
            double tp = 1.0 - t;
            double xt1 = tp * tp;
            double xt2 = 2.0 * t * tp;
            double xt3 = t * t;

            x = xt1 * x0 + xt2 * x1 + xt3 * x2;
            y = xt1 * y0 + xt2 * y1 + xt3 * y2;
        }

        //------------------END QUADBEZIER EXTENTS--------------



        public void GetDerivativeCoefficients(out double t1x, out double t0x, out double t1y, out double t0y)
		{
			// Per axis, Q'(t) = t1·t + t0: t1 is the slope coefficient and t0 is the derivative at
			// t=0.
			t1x = 2 * end.X - 4 * ctrl.X + 2 * start.X;
			t0x = 2 * ctrl.X - 2 * start.X;
			t1y = 2 * end.Y - 4 * ctrl.Y + 2 * start.Y;
			t0y = 2 * ctrl.Y - 2 * start.Y;
		}
		public Vector2d Normal(double t)
		{
			double t1x, t0x, t1y, t0y;
			GetDerivativeCoefficients(out t1x, out t0x, out t1y, out t0y);
			double dx = t1x * t + t0x;
			double dy = t1y * t + t0y;
			Vector2d v = new Vector2d(dx, dy);
			// Turning the derivative by −π/2 radians gives a vector perpendicular to the tangent,
			// on a fixed side relative to the direction of travel.
			v.Rotate(-Math.PI / 2.0);
			v.Normalize();
			return v;
		}

		public void Reverse()
		{
			// Swapping only the ends is enough to reverse the curve, because a quadratic Bézier
			// has the same control point in either direction.
			Calc.Swap(ref start, ref end);
		}

		public override double Distance(Point2d pt)
		{
			// Rests on ClosestPoint, so the endpoints are included as candidates.
			return ClosestPoint(pt).Distance(pt);
		}
		public override void Transform(Matrix2d matrix)
		{
			// Rotations, mirrors, scales and translations of the control points carry the whole
			// curve with them, because Bézier curves are affine-invariant.
			start.Transform(matrix);
			ctrl.Transform(matrix);
			end.Transform(matrix);
		}
		public override void Rotate(double angle)
		{
			start.Rotate(angle);
			ctrl.Rotate(angle);
			end.Rotate(angle);
		}
		public override void Rotate(double angle, Point2d rot_center)
		{
			start.Rotate(angle, rot_center);
			ctrl.Rotate(angle, rot_center);
			end.Rotate(angle, rot_center);
		}
		public override void Mirror(Point2d p1, Point2d p2)
		{
			start.Mirror(p1, p2);
			ctrl.Mirror(p1, p2);
			end.Mirror(p1, p2);
		}
		public override void Scale(double fac)
		{
			start.Scale(fac);
			ctrl.Scale(fac);
			end.Scale(fac);
		}
		public override void Scale(double fac, Point2d scale_center)
		{
			start.Scale(fac, scale_center);
			ctrl.Scale(fac, scale_center);
			end.Scale(fac, scale_center);
		}
		public override void Translate(double dx, double dy)
		{
			start.Translate(dx, dy);
			ctrl.Translate(dx, dy);
			end.Translate(dx, dy);
		}
	}

}
