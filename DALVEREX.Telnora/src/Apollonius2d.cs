/*
 * Finds circles tangent to three given lines, points or circles (the Apollonius problem), or
 * tangent to two of them with a fixed radius. Each public entry point classifies every input as
 * 'C', 'L' or 'P' and sorts those letters into a code such as "CLP". It then dispatches to one
 * private solver per code, passing centres, radii or line endpoints pulled out by small accessor
 * helpers. Each solver writes candidate centres and radii into three caller-owned arrays from
 * index 0 and returns how many it wrote. Most solvers try every combination of tangency signs,
 * reduce the conditions to linear equations plus one quadratic, and keep its real roots.
 * Near-duplicate circles are removed before the results become Circle2d objects.
 */
using System;
using System.Collections.Generic;

///////////////////////////////////////////////////////////////////////////////
// Purpose: Create solutions to Apollonius 'T+T+T' problem set.
//          A generalized solution for all geometric elements is solved for.
//
// Elements: Line2d, Point2d, and Circle2d.
//
// To create all of the solutions:
//
//       List<Circle2d> cc = Apollonius2d.ComputeTanTanTan(e1,e2,e3);
//
//    1) Problem can be over determined and not have a solution.
//    2) Problem can overlap with another and then have an infinite number
//       of solutions, this code does not handle such cases.
///////////////////////////////////////////////////////////////////////////////

namespace DALVEREX.Telnora {
	
	/// <summary>
	/// Stateless static solver; all working data lives in locals and in the three output arrays
	/// that each public method allocates.
	/// </summary>
	public
	class Apollonius2d {
		/// <summary>
		/// Orders pairs by their type letter only, in character order, so 'C' sorts before 'L' and
		/// 'L' before 'P'; the geometry itself is never compared.
		/// </summary>
		private static Comparison<Pair<Geometry2d, char>> _csCompare =
			delegate(Pair<Geometry2d, char> p1, Pair<Geometry2d, char> p2) {
				if (p1.Second < p2.Second) return -1;
				else if (p1.Second > p2.Second) return 1;
				else return 0;
			};

		/// <summary>
		/// The only answer is the circle through the three points, built by
		/// Circle2d.CreateFrom3Points; any exception it throws counts as no solution, so the result
		/// is 0 or 1.
		/// </summary>
		private static int SolvePointPointPoint(
	   double x1,double y1,
		double x2,double y2,
		double x3,double y3,
		double[] x,double[] y,double[] r)
{
	Circle2d circle;
	try {
		circle = Circle2d.CreateFrom3Points(new Point2d(x1,y1),new Point2d(x2,y2),new Point2d(x3,y3));
	}
	catch (Exception) {
		return 0;
	}
	x[0] = circle.Center.x;
	y[0] = circle.Center.y;
	r[0] = circle.Radius;
	return 1;
}

		/// <summary>
		/// Copies the roots of A·R² + B·R + C = 0 found by Calc.SolveQuadric into arr and returns
		/// their count; callers pass two-element arrays and read only the first cnt entries.
		/// </summary>
		private static int SolveQuad(
		 double A,double B,double C,double [] arr) {
			List<double> roots = new List<double>();
			int cnt = Calc.SolveQuadric(A, B, C, roots);
			for (int i = 0; i < cnt; i++) {
				arr[i] = roots[i];
			}
			return cnt;
		}

		/// <summary>
		/// Handles circles (x1,y1,r1) and (x2,y2,r2) plus the line through the two given points. A
		/// tangent circle with centre (X,Y) and radius R is at distance R ± ri from each centre and
		/// at signed distance ±R from the line. Subtracting the two circle conditions cancels X²,
		/// Y² and R², leaving a linear equation. Together with the line condition it gives X and Y
		/// as linear functions of R, which go back into the first circle's condition as a quadratic
		/// in R.
		/// </summary>
		private static int SolveCircleCircleLine(
			double x1,double y1,double r1,
			double x2,double y2,double r2,
			double x3a,double y3a,double x3b,double y3b,
			double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l,m,n,o,p,q,s,t,v,w,z,ae;
			double ss1,ss2,ss3;
			double[] arr = new double[2];
			int numSol;

			// e, f and h are the coefficients of the linear equation from subtracting the two
			// circle conditions; its R term g is added per sign choice below.
			e = 2.0*(x1-x2);
			f = 2.0*(y1-y2);
			h = x1*x1+y1*y1-r1*r1-(x2*x2+y2*y2-r2*r2);
			// a·X + b·Y + c = 0 is the line through the two points, with normal (a,b) of length d;
			// points (0,0) and (2,0) give a=0, b=2, c=0, d=2, the x axis.
			a = y3a-y3b;
			b = x3b-x3a;
			c = -y3a*b-x3a*a;
			d = Math.Sqrt(a*a+b*b);

			i = a;
			k = b;
			m = -c;

			n = e*k-f*i;
			// n is the determinant of the two linear equations. It is zero when the line's normal
			// is parallel to the vector between the centres, equal centres included, and then no
			// solutions are reported.
			if (Calc.Equals(n,0.0)) return 0;
			// The centre is X = o + p·R, Y = q + s·R; (o,q) is its position for R = 0, and t, v
			// give that point relative to the first centre.
			o = (k*h-f*m)/n;
			q = (-i*h+e*m)/n;
			t = o-x1;
			v = q-y1;
			numSol = 0;
			// ss1 and ss2 choose internal or external tangency with each circle, and ss3 chooses
			// the side of the line, so eight quadratics are solved.
			for (int s1 = 0; s1 < 2; s1++) {
				if (s1 == 0) ss1 = -1.0; else ss1 = 1.0;
				for (int s2 = 0; s2 < 2; s2++) {
					if (s2 == 0) ss2 = -1.0; else ss2 = 1.0;
					g = 2.0*(ss1*r1-ss2*r2);
					for (int s3 = 0; s3 < 2; s3++) {
						if (s3 == 0) ss3 = -1.0; else ss3 = 1.0;
						l = ss3*d;
						p = (-k*g+f*l)/n;
						s = (i*g-e*l)/n;
						// Substituting X and Y into (X−x1)² + (Y−y1)² = (R ± r1)² gives w·R² + z·R
						// + ae = 0.
						w = p*p+s*s-1.0;
						z = 2.0*(t*p+v*s-ss1*r1);
						ae = t*t+v*v-r1*r1;
						int quadNum = SolveQuad(w,z,ae,arr);
						for (int j = 0; j < quadNum; j++) {
							// Only positive roots are usable radii; zero and negative roots are
							// dropped.
							if (arr[j] > 0.0) {
								r[numSol] = arr[j];
								x[numSol] = o+p*arr[j];
								y[numSol] = q+s*arr[j];
								numSol++;
							}
						}
					}
				}
			}
			return numSol;
		}

		/// <summary>
		/// Handles two points and a line. Being at distance R from both points gives a linear
		/// equation with no R term, and signed distance ±R to the line gives a second one. Their
		/// solution moves linearly with R, and requiring distance R to the first point gives a
		/// quadratic in R for each side of the line.
		/// </summary>
		private static int SolveLinePointPoint(
			double x1,double y1,
			double x2,double y2,
			double xl1,double yl1,double xl2,double yl2,
			double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l,m,n,o,p,q,s,t,v,w,z,ae;
			double[] arr = new double[2];
			int numSol;

			e = 2.0*(x1-x2);
			f = 2.0*(y1-y2);
			g = x1*x1+y1*y1-(x2*x2+y2*y2);

			a = yl1-yl2;
			b = xl2-xl1;
			c = -yl1*b-xl1*a;
			d = Math.Sqrt(a*a+b*b);

			h = a;
			i = b;
			l = -c;
			m = e*i-f*h;

			// m is the determinant. It is zero, within 1e-12, when the line is perpendicular to
			// the segment between the points or the points coincide.
			if (Calc.Equals(m,0.0,1.0e-12)) return 0;

			n = (i*g-f*l)/m;
			p = (-h*g+e*l)/m;
			// (n,p) is the centre for R = 0, where the perpendicular bisector meets the line; s
			// and t give it relative to the first point.
			s = n-x1;
			t = p-y1;
			numSol = 0;
			for (int s1 = 0; s1 < 2; s1++) {
				if (s1 == 0) ae = -1.0; else ae = 1.0;
				k = ae*d;
				o = f*k/m;
				q = -e*k/m;
				v = o*o+q*q-1.0;
				w = 2.0*(s*o+t*q);
				// These come from (X−x1)² + (Y−y1)² = R²; z has no radius term because a point has
				// radius zero.
				z = s*s+t*t;

				int quadNum = SolveQuad(v,w,z,arr);
				for (int j = 0; j < quadNum; j++) {
					if (arr[j] > 0.0) {
						r[numSol] = arr[j];
						x[numSol] = n+o*arr[j];
						y[numSol] = p+q*arr[j];
						numSol++;
					}
				}
			}
			return numSol;
		}

		/// <summary>
		/// Handles points (x1,y1) and (x2,y2) and circle (x3,y3,r3). The first point's condition is
		/// subtracted from the second point's and from the circle's, giving two linear equations.
		/// Only the circle equation has an R term, and its sign ss (internal or external tangency)
		/// is looped over.
		/// </summary>
		private static int SolveCirclePointPoint(
			double x1,double y1,
			double x2,double y2,
			double x3,double y3,double r3,
			double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l,m,n,o,p,q,s,ss;
			double[] arr = new double[2];
			int numSol;

			a = 2.0*(x1-x2);
			b = 2.0*(y1-y2);
			c = x1*x1+y1*y1-(x2*x2+y2*y2);
			d = 2.0*(x1-x3);
			e = 2.0*(y1-y3);
			g = x1*x1+y1*y1-(x3*x3+y3*y3-r3*r3);
			// h is zero when the three centres are collinear or two of them coincide, since the
			// two equations then have parallel normals.
			h = a*e-b*d;
			if (Calc.Equals(h,0.0)) return 0;

			// (i,l) is the centre for R = 0 and (k,m) its change per unit R; n and o give the base
			// point relative to the first point.
			i = (e*c-b*g)/h;
			l = (-d*c+a*g)/h;
			n = i-x1;
			o = l-y1;
			numSol = 0;
			for (int s1 = 0; s1 < 2; s1++) {
				if (s1 == 0) ss = -1.0; else ss = 1.0;

				f = 2.0*ss*r3;
				k = b*f/h;
				m = -a*f/h;
				p = k*k+m*m-1.0;
				q = 2.0*(n*k+o*m);
				s = n*n+o*o;

				int quadNum = SolveQuad(p,q,s,arr);
				for (int j = 0; j < quadNum; j++) {
					if (arr[j] > 0.0) {
						r[numSol] = arr[j];
						x[numSol] = i+k*arr[j];
						y[numSol] = l+m*arr[j];
						numSol++;
					}
				}
			}
			return numSol;
		}

		/// <summary>
		/// Handles point (x1,y1), a line and circle (x3,y3,r3). Point-minus-circle gives one linear
		/// equation and signed distance to the line gives another. asef picks internal or external
		/// tangency and ssscType the side of the line, so four quadratics in R are solved.
		/// </summary>
		private static int SolveCircleLinePoint(
			double x1,double y1,
			double x2a,double y2a,double x2b,double y2b,
			double x3,double y3,double r3,
			double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l,m,n,o,p,q,s,t,v,w,z,ae;
			double asef,ssscType;
			double[] arr = new double[2];
			int numSol;

			e = 2.0*(x1-x3);
			f = 2.0*(y1-y3);
			h = x1*x1+y1*y1-(x3*x3+y3*y3-r3*r3);
			a = y2a-y2b;
			b = x2b-x2a;
			c = -y2a*b-x2a*a;
			d = Math.Sqrt(a*a+b*b);

			i = a;
			k = b;
			m = -c;
			n = e*k-f*i;
			// n is zero when the line's normal is parallel to the vector from the point to the
			// circle's centre.
			if (Calc.Equals(n,0.0)) return 0;

			o = (k*h-f*m)/n;
			q = (-i*h+e*m)/n;
			t = o-x1;
			v = q-y1;
			numSol = 0;

			for (int s1 = 0; s1 < 2; s1++) {
				if (s1 == 0) asef = -1.0; else asef = 1.0;
				g = 2.0*asef*r3;

				for (int s2 = 0; s2 < 2; s2++) {
					if (s2 == 0) ssscType = -1.0; else ssscType = 1.0;
					l = ssscType*d;

					p = (-k*g+f*l)/n;
					s = (i*g-e*l)/n;
					w = p*p+s*s-1.0;
					// z and ae have no radius terms because the quadratic uses the point's own
					// condition (X−x1)² + (Y−y1)² = R².
					z = 2.0*(t*p+v*s);
					ae = t*t+v*v;

					int quadNum = SolveQuad(w,z,ae,arr);
					for (int sq = 0; sq < quadNum; sq++) {
						if (arr[sq] > 0.0) {
							r[numSol] = arr[sq];
							x[numSol] = o+p*arr[sq];
							y[numSol] = q+s*arr[sq];
							numSol++;
						}
					}
				}
			}
			return numSol;
		}

		/// <summary>
		/// Handles a point followed by two circles. Both circle conditions are subtracted from the
		/// point's, giving two linear equations whose R terms c and g carry the tangency signs. The
		/// point's condition then yields the quadratic in R.
		/// </summary>
		private static int SolveCircleCirclePoint(
      double x1,double y1,
		double x2,double y2,double r2,
		double x3,double y3,double r3,
		double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l,m,n,o,p,q,s,t;
			double ss1,ss2;
			double[] arqarr = new double[2];
			int numSol;

			a = 2.0*(x1-x2);
			b = 2.0*(y1-y2);
			d = x1*x1+y1*y1-(x2*x2+y2*y2-r2*r2);
			e = 2.0*(x1-x3);
			f = 2.0*(y1-y3);
			h = x1*x1+y1*y1-(x3*x3+y3*y3-r3*r3);

			i = a*f-b*e;
			// i is zero when the point and both centres are collinear or two of them coincide.
			if (Calc.Equals(i,0.0)) return 0;

			k = (f*d-b*h)/i;
			m = (-e*d+a*h)/i;
			o = k-x1;
			p = m-y1;
			numSol = 0;

			// Four sign combinations, internal or external for each circle, each with up to two
			// positive roots.
			for (int m1 = 0; m1 < 2; m1++) {
				if (m1 == 0) ss1 = -1.0; else ss1 = 1.0;
				c = 2.0*ss1*r2;
				for (int m2 = 0; m2 < 2; m2++) {
					if (m2 == 0) ss2 = -1.0; else ss2 = 1.0;
					g = 2.0*ss2*r3;
					l = (-f*c+b*g)/i;
					n = (e*c-a*g)/i;
					q = l*l+n*n-1.0;
					s = 2.0*(o*l+p*n);
					t = o*o+p*p;
					int quadNum = SolveQuad(q,s,t,arqarr);

					for (int m3 = 0; m3 < quadNum; m3++) {
						if (arqarr[m3] > 0.0) {
							r[numSol] = arqarr[m3];
							x[numSol] = k+l*arqarr[m3];
							y[numSol] = m+n*arqarr[m3];
							numSol++;
						}
					}
				}
			}
			return numSol;
		}

		private static int SolveCircleLineLine(
		double x1,double y1,double r1,
		double x2a,double y2a,double x2b,double y2b,
		double x3a,double y3a,double x3b,double y3b,
		double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l,m,n,o,p,q,s,t,v,w,z,ae,asef;
			double[] arr1 = new double[2];
			double[] arr2 = new double[2];
			double[] arr = new double[2];
			int quadnum;
			int numSol = 0;

			// c·X + d·Y = f and g·X + h·Y = k are the two lines, a and b the lengths of their
			// normals, and l their determinant, which is zero for parallel lines.
			c = y2a-y2b;
			d = x2b-x2a;
			a = Math.Sqrt(c*c+d*d);
			f = y2a*d+x2a*c;
			g = y3a-y3b;
			h = x3b-x3a;
			b = Math.Sqrt(g*g+h*h);
			k = y3a*h+x3a*g;
			l = c*h-d*g;

			// For parallel lines, any tangent circle sits midway between them with radius X, half
			// the gap. Normalising both constants and flipping the second by the sign of the
			// normals' dot product makes the direction of each line irrelevant. For example, y=0
			// and y=4 give X=2.
			if (Calc.Equals(l,0.0)) {
				double dn = c;
				double M = d;
				double N = -f;
				double A = g;
				double B = h;
				double C = -k;
				double X = Math.Abs(N/Math.Sqrt(dn*dn+M*M)-Math.Sign(dn*A+M*B)*C/Math.Sqrt(A*A+B*B))/2.0;
				double dist1 = Math.Abs(dn*x1+M*y1+N)/Math.Sqrt(dn*dn+M*M);
				double dist2 = Math.Abs(A*x1+B*y1+C)/Math.Sqrt(A*A+B*B);
				// Gives up when the circle's centre is farther than the gap 2X from either line
				// and also farther than r1 from both lines.
				if ((dist1 > 2.0*X || dist2 > 2.0*X) && dist1 > r1 && dist2 > r1)
					return 0;

				// M = 0 means the first line is vertical, so the quadratic is solved for y.
				if (Calc.Equals(M,0.0)) {
					t = 1.0;
					v = -2.0*y1;
					for (int m1 = 0; m1 < 2; m1++) {
						if (m1 == 0) z = -1.0; else z = 1.0;
						// m is the x of the line parallel to the first at offset z·X, and o = X ±
						// r1 is the required distance to the circle's centre. (m − x1)² + (y −
						// y1)² = o² then gives t·y² + v·y + w = 0.
						m = (z*X*Math.Sqrt(dn*dn+M*M)-N)/dn;
						q = m-x1;
						for (int m2 = 0; m2 < 2; m2++) {
							if (m2 == 0) ae = -1.0; else ae = 1.0;
							o = X+ae*r1;
							w = y1*y1-o*o+q*q;
							quadnum = SolveQuad(t,v,w,arr1);
							for (int m3 = 0; m3 < quadnum; m3++) {
								r[numSol] = X;
								// x is set to the midline between the two vertical lines. Roots
								// here are coordinates rather than radii, so there is no sign
								// check, but a y equal to the circle centre's y is skipped.
								x[numSol] = -(N/dn+C/A)/2.0;
								y[numSol] = arr1[m3];
								if (!Calc.Equals(y[numSol],y1))
									numSol++;
							}
						}
					}
					return numSol;
				}
				else {
					// n is the slope and m the intercept of the line parallel to the first at
					// offset z·X; the centre must lie on it.
					n = -dn/M;
					for (int m1 = 0; m1 < 2; m1++) {
						if (m1 == 0) z = -1.0; else z = 1.0;
						m = (z*X*Math.Sqrt(dn*dn+M*M)-N)/M;
						q = m-y1;
						t = n*n+1.0;
						v = 2.0*(q*n-x1);
						for (int m2 = 0; m2 < 2; m2++) {
							if (m2 == 0) ae = -1.0; else ae = 1.0;
							o = X+ae*r1;
							w = x1*x1+q*q-o*o;
							quadnum = SolveQuad(t,v,w,arr2);
							for (int m3 = 0; m3 < quadnum; m3++) {
								r[numSol] = X;
								x[numSol] = arr2[m3];
								y[numSol] = m+n*arr2[m3];
								// A candidate is kept only if it is also at distance X from the
								// second line and is not the circle's centre itself.
								dist2 = Math.Abs(A*x[numSol]+B*y[numSol]+C)/Math.Sqrt(A*A+B*B);
								if (Calc.Equals(dist2,X) &&
									(!Calc.Equals(y[numSol],y1) ||
									!Calc.Equals(x[numSol],x1)))
									numSol++;
							}
						}
					}
					return numSol;
				}
			}
			else {
				// (m,o) is where the two lines cross. The centre moves from there by (n,p)·R, with
				// e and i as signed normal lengths that pick a side of each line.
				m = (h*f-d*k)/l;
				o = (-g*f+c*k)/l;

				q = m-x1;
				s = o-y1;

				for (int m1 = 0; m1 < 2; m1++) {
					if (m1 == 0) z = -1.0; else z = 1.0;
					e = z*a;
					for (int m2 = 0; m2 < 2; m2++) {
						if (m2 == 0) ae = -1.0; else ae = 1.0;
						i = ae*b;

						for (int m3 = 0; m3 < 2; m3++) {
							if (m3 == 0) asef = -1.0; else asef = 1.0;
							n = (-h*e+d*i)/l;
							p = (g*e-c*i)/l;

							t = n*n+p*p-1.0;
							// The quadratic comes from (X−x1)² + (Y−y1)² = (R ± r1)², with asef
							// choosing the tangency; only positive R are kept.
							v = 2.0*(q*n+s*p-asef*r1);
							w = q*q+s*s-r1*r1;

							quadnum = SolveQuad(t,v,w,arr);
							for (int j = 0; j < quadnum; j++) {
								if (arr[j] > 0.0) {
									r[numSol] = arr[j];
									x[numSol] = m+n*arr[j];
									y[numSol] = o+p*arr[j];
									numSol++;
								}
							}
						}
					}
				}
				return numSol;
			}
		}

		private static int SolveLineLineLine(
			double l1x1,double l1y1,double l1x2,double l1y2,
			double l2x1,double l2y1,double l2x2,double l2y2,
			double l3x1,double l3y1,double l3x2,double l3y2,
		double[] x,double[] y,double[] r)
		{
			// Each line is normalised to a unit normal, (l,m,n), (o,p,q) and (s,t,v), so that l·X
			// + m·Y + n is a signed distance. A centre equidistant from all three satisfies d1 =
			// ±d2 and d1 = ±d3. When the lines form a triangle, the four sign pairs give its
			// incircle and excircles.
			double a = l1y1-l1y2;
			double b = l1x2-l1x1;
			double c = -l1y1*b-l1x1*a;
			double d = l2y1-l2y2;
			double e = l2x2-l2x1;
			double f = -l2y1*e-l2x1*d;
			double g = l3y1-l3y2;
			double h = l3x2-l3x1;
			double i = -l3y1*h-l3x1*g;

			double k = Math.Sqrt(a*a+b*b);
			double l = a/k;
			double m = b/k;
			double n = c/k;
			k = Math.Sqrt(d*d+e*e);
			double o = d/k;
			double p = e/k;
			double q = f/k;
			k = Math.Sqrt(g*g+h*h);
			double s = g/k;
			double t = h/k;
			double v = i/k;

			double a1, b1, c1, a2, b2, c2;
			int numSol = 0;

			// Pair one: d1 = d2 and d1 = d3, solved by Cramer's rule. A zero determinant k skips
			// the pair, and the radius is the distance to the first line.
			a1 = l-o;
			a2 = l-s;
			b1 = m-p;
			b2 = m-t;
			c1 = q-n;
			c2 = v-n;
			k = a1*b2-a2*b1;
			if (!Calc.Equals(k,0.0)) {
				x[numSol] = (c1*b2-c2*b1)/k;
				y[numSol] = (a1*c2-a2*c1)/k;
				r[numSol] = new Line2d(l1x1,l1y1,l1x2,l1y2).Distance(new Point2d(x[numSol],y[numSol]));
				numSol++;
			}

			// Pair two: d1 = −d2, keeping d1 = d3 from the previous a2, b2 and c2.
			a1 = l+o;
			b1 = m+p;
			c1 = -q-n;
			k = a1*b2-a2*b1;
			if (!Calc.Equals(k,0.0)) {
				x[numSol] = (c1*b2-c2*b1)/k;
				y[numSol] = (a1*c2-a2*c1)/k;
				r[numSol] = new Line2d(l1x1,l1y1,l1x2,l1y2).Distance(new Point2d(x[numSol],y[numSol]));
				numSol++;
			}

			// Pair three: d1 = −d2 and d1 = −d3.
			a2 = l+s;
			b2 = m+t;
			c2 = -v-n;
			k = a1*b2-a2*b1;
			if (!Calc.Equals(k,0.0)) {
				x[numSol] = (c1*b2-c2*b1)/k;
				y[numSol] = (a1*c2-a2*c1)/k;
				r[numSol] = new Line2d(l1x1,l1y1,l1x2,l1y2).Distance(new Point2d(x[numSol],y[numSol]));
				numSol++;
			}

			// Pair four: d1 = d2 and d1 = −d3.
			a1 = l-o;
			b1 = m-p;
			c1 = q-n;
			k = a1*b2-a2*b1;
			if (!Calc.Equals(k,0.0)) {
				x[numSol] = (c1*b2-c2*b1)/k;
				y[numSol] = (a1*c2-a2*c1)/k;
				r[numSol] = new Line2d(l1x1,l1y1,l1x2,l1y2).Distance(new Point2d(x[numSol],y[numSol]));
				numSol++;
			}
			return numSol;
		}

		/// <summary>
		/// Handles three circles. Subtracting the second and third conditions from the first gives
		/// two linear equations. sssType, ssSign and sssPar choose the tangency for circles one,
		/// two and three, making eight quadratics in R.
		/// </summary>
		private static int SolveCircleCircleCircle(
			double x1,double y1,double r1,
			double x2,double y2,double r2,
			double x3,double y3,double r3,
			double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l,m,n,o,p,q,s,t;
			double sssType,ssSign,sssPar;
			double[] ary = new double[2];
			int numSol;

			a = 2.0*(x1-x2);
			b = 2.0*(y1-y2);
			d = x1*x1+y1*y1-r1*r1-(x2*x2+y2*y2-r2*r2);
			e = 2.0*(x1-x3);
			f = 2.0*(y1-y3);
			h = x1*x1+y1*y1-r1*r1-(x3*x3+y3*y3-r3*r3);

			i = a*f-b*e;
			// i is zero when the three centres are collinear or two of them coincide.
			if (Calc.Equals(i,0.0)) return 0;
			k = (f*d-b*h)/i;
			m = (-e*d+a*h)/i;
			o = k-x1;
			p = m-y1;
			numSol = 0;
			for (int ss = 0; ss < 2; ss++) {
				if (ss == 0) sssType = -1.0; else sssType = 1.0;
				for (int signAssigned = 0; signAssigned < 2; signAssigned++) {
					if (signAssigned == 0) ssSign = -1.0; else ssSign = 1.0;
					c = 2.0*(sssType*r1-ssSign*r2);
					for (int par = 0; par < 2; par++) {
						if (par == 0) sssPar = -1.0; else sssPar = 1.0;
						g = 2.0*(sssType*r1-sssPar*r3);

						l = (-f*c+b*g)/i;
						n = (e*c-a*g)/i;
						q = l*l+n*n-1.0;
						s = 2.0*(o*l+p*n-sssType*r1);
						t = o*o+p*p-r1*r1;

						int quadRootNumber = SolveQuad(q,s,t,ary);
						for (int s1 = 0; s1 < quadRootNumber; s1++) {
							if (ary[s1] > 0.0) {
								r[numSol] = ary[s1];
								x[numSol] = k+l*ary[s1];
								y[numSol] = m+n*ary[s1];
								numSol++;
							}
						}
					}
				}
			}
			return numSol;
		}

		/// <summary>
		/// Handles point (x1,y1) and two lines, following the layout of the circle-line-line solver
		/// with the circle shrunk to radius zero.
		/// </summary>
		private static int SolveLineLinePoint(
			double x1,double y1,
			double x2a,double y2a,double x2b,double y2b,
			double x3a,double y3a,double x3b,double y3b,
			double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l,m,n,o,p,q,s,t,v,w,z,ssref,ss;
			double[] arr = new double[2];
			double[] ary = new double[2];
			double[] ary2 = new double[2];
			int quadrootnum;
			int numSol = 0;

			c = y2a-y2b;
			d = x2b-x2a;
			a = Math.Sqrt(c*c+d*d);
			f = y2a*d+x2a*c;
			g = y3a-y3b;
			h = x3b-x3a;
			b = Math.Sqrt(g*g+h*h);
			k = y3a*h+x3a*g;
			l = c*h-d*g;

			if (Calc.Equals(l,0.0)) {
				double dn = c;
				double M = d;
				double N = -f;
				double A = g;
				double B = h;
				double C = -k;

				double n1 = N/Math.Sqrt(dn*dn+M*M);
				double c1 = C/Math.Sqrt(A*A+B*B);
				double X = Math.Abs(n1-Math.Sign(dn*A+M*B)*c1)/2.0;
				double dist1 = Math.Abs(dn*x1+M*y1+N)/Math.Sqrt(dn*dn+M*M);
				double dist2 = Math.Abs(A*x1+B*y1+C)/Math.Sqrt(A*A+B*B);
				// For parallel lines, a point farther than the gap 2X from either line lies
				// outside the strip between them.
				if (dist1 > 2.0*X || dist2 > 2.0*X)
					return 0;

				o = X;
				// For a vertical first line, the centre's x is m on the offset line and y comes
				// from (m − x1)² + (y − y1)² = X². These roots are kept without checking the
				// second line.
				if (Calc.Equals(M,0.0)) {
					t = 1.0;
					v = -2.0*y1;
					for (int s1 = 0; s1 < 2; s1++) {
						if (s1 == 0) ssref = -1.0; else ssref = 1.0;
						m = (ssref*X*Math.Sqrt(dn*dn+M*M)-N)/dn;
						q = m-x1;
						w = y1*y1-o*o+q*q;
						quadrootnum = SolveQuad(t,v,w,ary2);
						for (int quadnum = 0; quadnum < quadrootnum; quadnum++) {
							r[numSol] = X;
							x[numSol] = m;
							y[numSol] = ary2[quadnum];
							numSol++;
						}
					}
					return numSol;
				}
				else {
					// Otherwise the centre lies on y = m + n·x at offset ±X from the first line
					// and at distance X from the point.
					n = -dn/M;
					for (int s1 = 0; s1 < 2; s1++) {
						if (s1 == 0) ssref = -1.0; else ssref = 1.0;
						m = (ssref*X*Math.Sqrt(dn*dn+M*M)-N)/M;
						q = m-y1;
						t = n*n+1.0;
						v = 2.0*(q*n-x1);
						w = x1*x1+q*q-o*o;

						quadrootnum = SolveQuad(t,v,w,ary);
						for (int quadnum = 0; quadnum < quadrootnum; quadnum++) {
							r[numSol] = X;
							x[numSol] = ary[quadnum];
							y[numSol] = m+n*ary[quadnum];
							numSol++;
						}
					}
					return numSol;
				}
			}
			else {
				// For non-parallel lines, the centre is (m,o) + (n,p)·R as in the circle-line-line
				// solver, and R² = (X−x1)² + (Y−y1)² gives a quadratic with no radius terms.
				m = (h*f-d*k)/l;
				o = (-g*f+c*k)/l;
				q = m-x1;
				s = o-y1;
				for (int s1 = 0; s1 < 2; s1++) {
					if (s1 == 0) ssref = -1.0; else ssref = 1.0;
					e = ssref*a;
					for (int s2 = 0; s2 < 2; s2++) {
						if (s2 == 0) ss = -1.0; else ss = 1.0;
						i = ss*b;
						n = (-h*e+d*i)/l;
						p = (g*e-c*i)/l;

						t = n*n+p*p-1.0;
						v = 2.0*(q*n+s*p);
						w = q*q+s*s;

						quadrootnum = SolveQuad(t,v,w,arr);

						for (int j = 0; j < quadrootnum; j++) {
							if (arr[j] > 0.0) {
								r[numSol] = arr[j];
								x[numSol] = m+n*arr[j];
								y[numSol] = o+p*arr[j];
								numSol++;
							}
						}
					}
				}
				return numSol;
			}
		}

		/// <summary>
		/// Takes the fixed radius r0 and two lines. k and l are each line's constant shifted by ±r0
		/// times its normal length, so a·X + b·Y = k and d·X + e·Y = l are offset parallels. Their
		/// intersection, found by Cramer's rule with determinant g, is a centre. Four offset
		/// combinations give up to four centres, and exactly parallel lines (g = 0) give none.
		/// </summary>
		private static int SolveLineLine(
		double r0,
			double l1x1, double l1y1, double l1x2, double l1y2,
			double l2x1, double l2y1, double l2x2, double l2y2,
			double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l;
			int numSol = 0;

			a = l1y1-l1y2;
			b = l1x2-l1x1;
			c = -l1y1*b-l1x1*a;
			h = Math.Sqrt(a*a+b*b);
			d = l2y1-l2y2;
			e = l2x2-l2x1;
			f = -l2y1*e-l2x1*d;
			i = Math.Sqrt(d*d+e*e);

			k = r0*h-c;
			l = r0*i-f;
			g = a*e-d*b;
			if (g != 0.0) {
				x[numSol] = (e*k-b*l)/g;
				y[numSol] = (a*l-d*k)/g;
				r[numSol] = r0;
				numSol++;
			}

			k = r0*h-c;
			l = -r0*i-f;
			g = a*e-d*b;
			if (g != 0.0) {
				x[numSol] = (e*k-b*l)/g;
				y[numSol] = (a*l-d*k)/g;
				r[numSol] = r0;
				numSol++;
			}

			k = -r0*h-c;
			l = r0*i-f;
			g = a*e-d*b;
			if (g != 0.0) {
				x[numSol] = (e*k-b*l)/g;
				y[numSol] = (a*l-d*k)/g;
				r[numSol] = r0;
				numSol++;
			}

			k = -r0*h-c;
			l = -r0*i-f;
			g = a*e-d*b;
			if (g != 0.0) {
				x[numSol] = (e*k-b*l)/g;
				y[numSol] = (a*l-d*k)/g;
				r[numSol] = r0;
				numSol++;
			}
			return numSol;
		}

		/// <summary>
		/// Takes the fixed radius r0 and two circles. The centre must be h = r0 − m·r1 from the
		/// first centre and r0 − n·r2 from the second. Subtracting the two conditions gives the
		/// line a·X + b·Y = c, where c adds the cross term 2·r0·(m·r1 − n·r2) to d.
		/// </summary>
		private static int  SolveCircleCircle(
			double r0,
			double x1,double y1,double r1,
			double x2,double y2,double r2,
			double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l,m,n;
			double[] arr = new double[2];
			int quadrootnum;
			int numSol = 0;

			a = 2.0*(x1-x2);
			b = 2.0*(y1-y2);
			d = x1*x1+y1*y1-r1*r1-(x2*x2+y2*y2-r2*r2);
			// The line is solved for y when b ≠ 0 and put into the first circle's distance
			// condition. Each of the four sign pairs adds up to two centres.
			if (b != 0.0) {
				e = -a/b;
				i = 1.0+e*e;

				for (int base1 = 0; base1 < 2; base1++) {
					if (base1 == 0) m = -1.0; else m = 1.0;
					h = r0-m*r1;
					for (int index = 0; index < 2; index++) {
						if (index == 0) n = -1.0; else n = 1.0;
						c = 2.0*r0*(m*r1-n*r2)+d;
						f = c/b;
						g = f-y1;
						k = 2.0*(e*g-x1);
						l = x1*x1+g*g-h*h;

						quadrootnum = SolveQuad(i,k,l,arr);
						for (int j = 0; j < quadrootnum; j++) {
							r[numSol] = r0;
							x[numSol] = arr[j];
							y[numSol] = f+e*arr[j];
							numSol++;
						}
					}
				}
			}
			else {
				// When b is 0 the centres share y, the line is vertical and e is zero, so x = f
				// and the quadratic is in y.
				e = -b/a;
				i = 1.0+e*e;

				for (int base1 = 0; base1 < 2; base1++) {
					if (base1 == 0) m = -1.0; else m = 1.0;
					h = r0-m*r1;
					for (int index = 0; index < 2; index++) {
						if (index == 0) n = -1.0; else n = 1.0;
						c = 2.0*r0*(m*r1-n*r2)+d;
						f = c/a;
						g = f-x1;
						k = 2.0*(e*g-y1);
						l = y1*y1+g*g-h*h;

						quadrootnum = SolveQuad(i,k,l,arr);
						for (int j = 0; j < quadrootnum; j++) {
							r[numSol] = r0;
							x[numSol] = f+e*arr[j];
							y[numSol] = arr[j];
							numSol++;
						}
					}
				}
			}
			return numSol;
		}

		/// <summary>
		/// Takes the fixed radius r0, a circle and a line. The centre lies on the line offset by
		/// ±r0 (intercept f) and at distance r0 − m·r1 from the circle's centre. A non-vertical
		/// line (b ≠ 0) is written as y = f + e·x; a vertical one is solved for y instead.
		/// </summary>
		private static int SolveCircleLine(
			double r0,
			double x1,double y1,double r1,
			double l1x1,double l1y1,double l1x2,double l1y2,
			double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l,m,n;
			double[] arr = new double[2];
			int quadrootnum;
			int numSol = 0;

			a = l1y1-l1y2;
			b = l1x2-l1x1;
			c = -l1y1*b-l1x1*a;
			d = Math.Sqrt(a*a+b*b);
			if (b != 0.0) {
				e = -a/b;
				i = 1.0+e*e;
				for (int base1 = 0; base1 < 2; base1++) {
					if (base1 == 0) n = -1.0; else n = 1.0;
					f = (n*r0*d-c)/b;
					g = f-y1;
					k = 2.0*(e*g-x1);
					for (int index = 0; index < 2; index++) {
						if (index == 0) m = -1.0; else m = 1.0;

						h = r0-m*r1;
						l = x1*x1+g*g-h*h;

						quadrootnum = SolveQuad(i,k,l,arr);
						for (int j = 0; j < quadrootnum; j++) {
							r[numSol] = r0;
							x[numSol] = arr[j];
							y[numSol] = f+e*arr[j];
							numSol++;
						}
					}
				}
			}
			else {
				e = -b/a;
				i = 1.0+e*e;
				for (int base1 = 0; base1 < 2; base1++) {
					if (base1 == 0) n = -1.0; else n = 1.0;
					f = (n*r0*d-c)/a;
					g = f-x1;
					k = 2.0*(e*g-y1);
					for (int index = 0; index < 2; index++) {
						if (index == 0) m = -1.0; else m = 1.0;

						h = r0-m*r1;
						l = y1*y1+g*g-h*h;

						quadrootnum = SolveQuad(i,k,l,arr);
						for (int j = 0; j < quadrootnum; j++) {
							r[numSol] = r0;
							x[numSol] = f+e*arr[j];
							y[numSol] = arr[j];
							numSol++;
						}
					}
				}
			}
			return numSol;
		}

		/// <summary>
		/// Treats the point as a radius-zero circle. c = 2·r0·m·r1 + d comes from subtracting the
		/// point condition |P − p|² = r0² from the circle condition.
		/// </summary>
		private static int SolveCirclePoint(
			double r0,
			double x1,double y1,double r1,
			double x2,double y2,
			double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l,m;
			double[] arr = new double[2];
			int quadrootnum;
			int numSol = 0;

			a = 2.0*(x1-x2);
			b = 2.0*(y1-y2);
			d = x1*x1+y1*y1-r1*r1-(x2*x2+y2*y2);
			if (b != 0.0) {
				e = -a/b;
				i = 1.0+e*e;

				for (int base1 = 0; base1 < 2; base1++) {
					if (base1 == 0) m = -1.0; else m = 1.0;
					h = r0-m*r1;
					c = 2.0*r0*m*r1+d;
					f = c/b;
					g = f-y1;
					k = 2.0*(e*g-x1);
					l = x1*x1+g*g-h*h;

					quadrootnum = SolveQuad(i,k,l,arr);
					for (int j = 0; j < quadrootnum; j++) {
						r[numSol] = r0;
						x[numSol] = arr[j];
						y[numSol] = f+e*arr[j];
						numSol++;
					}
				}
			}
			else {
				e = -b/a;
				i = 1.0+e*e;

				for (int base1 = 0; base1 < 2; base1++) {
					if (base1 == 0) m = -1.0; else m = 1.0;
					h = r0-m*r1;
					c = 2.0*r0*m*r1+d;
					f = c/a;
					g = f-x1;
					k = 2.0*(e*g-y1);
					l = y1*y1+g*g-h*h;

					quadrootnum = SolveQuad(i,k,l,arr);
					for (int j = 0; j < quadrootnum; j++) {
						r[numSol] = r0;
						x[numSol] = f+e*arr[j];
						y[numSol] = arr[j];
						numSol++;
					}
				}
			}
			return numSol;
		}

		/// <summary>
		/// Places the centre on the line offset by ±r0 and at distance r0 from the point, giving up
		/// to two centres per side.
		/// </summary>
		private static int SolveLinePoint(
			double r0,
			double l1x1,double l1y1,double l1x2,double l1y2,
			double x1,double y1,
		double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i,k,l;
			double[] arr = new double[2];
			int quadrootnum;
			int numSol = 0;

			a = l1y1-l1y2;
			b = l1x2-l1x1;
			c = -l1y1*b-l1x1*a;
			d = Math.Sqrt(a*a+b*b);

			if (b != 0.0) {
				e = -a/b;
				h = 1.0+e*e;
				for (int s1 = 0; s1 < 2; s1++) {
					if (s1 == 0) l = -1.0; else l = 1.0;
					f = (l*r0*d-c)/b;

					g = f-y1;
					i = 2.0*(e*g-x1);
					k = x1*x1+g*g-r0*r0;

					quadrootnum = SolveQuad(h,i,k,arr);
					for (int j = 0; j < quadrootnum; j++) {
						r[numSol] = r0;
						x[numSol] = arr[j];
						y[numSol] = f+e*arr[j];
						numSol++;
					}
				}
			}
			else {
				e = -b/a;
				h = 1.0+e*e;
				for (int s1 = 0; s1 < 2; s1++) {
					if (s1 == 0) l = -1.0; else l = 1.0;
					f = (l*r0*d-c)/a;
					g = f-x1;
					i = 2.0*(e*g-y1);
					k = y1*y1+g*g-r0*r0;

					quadrootnum = SolveQuad(h,i,k,arr);
					for (int j = 0; j < quadrootnum; j++) {
						r[numSol] = r0;
						x[numSol] = f+e*arr[j];
						y[numSol] = arr[j];
						numSol++;
					}
				}
			}
			return numSol;
		}

		/// <summary>
		/// Places the centre on the perpendicular bisector a·X + b·Y = c at distance r0 from the
		/// first point. Points (0,0) and (2,0) with r0 = 1 take the b = 0 branch: x = e = 1 and y²
		/// = 0, so the centre is (1,0).
		/// </summary>
		private static int SolvePointPoint(
			double r0,
			 double x1,double y1,
			 double x2,double y2,
			 double[] x,double[] y,double[] r)
		{
			double a,b,c,d,e,f,g,h,i;
			double[] arr = new double[2];
			int arrgRootNumber;
			int numSol = 0;

			a = 2.0*(x1-x2);
			b = 2.0*(y1-y2);
			c = x1*x1+y1*y1-(x2*x2+y2*y2);

			if (b != 0.0) {
				d = -a/b;
				e = c/b;
				f = e-y1;
				g = 1.0+d*d;
				h = 2.0*(d*f-x1);
				i = x1*x1+f*f-r0*r0;

				arrgRootNumber = SolveQuad(g,h,i,arr);
				for (int j = 0; j < arrgRootNumber; j++) {
					r[numSol] = r0;
					x[numSol] = arr[j];
					y[numSol] = e+d*arr[j];
					numSol++;
				}
			}
			else {
				d = -b/a;
				e = c/a;
				f = e-x1;
				g = 1.0+d*d;
				h = 2.0*(d*f-y1);
				i = y1*y1+f*f-r0*r0;

				arrgRootNumber = SolveQuad(g,h,i,arr);
				for (int j = 0; j < arrgRootNumber; j++) {
					r[numSol] = r0;
					x[numSol] = e+d*arr[j];
					y[numSol] = arr[j];
					numSol++;
				}
			}
			return numSol;
		}
	
	/// <summary>
	/// The tests run in this order, so an object matching several gets the first letter. Anything
	/// else gets '?', which matches no solver code, so the public methods throw.
	/// </summary>
	private static char ObjectChar(Geometry2d a) {
		if (a is Line2d) return 'L';
		else if (a is ICircular2d) return 'C';
		else if (a is IPosition2d) return 'P';
		else return '?';
	}

	/// <summary>
	/// Points and lines count as radius 0.
	/// </summary>
	private static double ObjectRadius(Geometry2d obj) {
		if (obj is ICircular2d) return ((ICircular2d)obj).Radius;
		else return 0.0;
	}

	/// <summary>
	/// Keeps an entry only if no later entry matches it in x, y and r under Calc.Equals, so the
	/// last copy survives. For entries A, B, A′ with A ≈ A′, the result is B, A′ and the count is
	/// 2.
	/// </summary>
	private static int FilterEqualCircles(int numsol,ref double[] xs,ref double[] ys, ref double[] rs) {
		int a,b,e;
		double[] xs2 = new double[8];
		double[] ys2 = new double[8];
		double[] rs2 = new double[8];
		e = 0;
		for (a = 0; a < numsol; a++) {
			bool addIt = true;
			for (b = a + 1; b < numsol; b++) {
				if (Calc.Equals(xs[a],xs[b]) &&
					Calc.Equals(ys[a],ys[b]) &&
					Calc.Equals(rs[a],rs[b]))
					{
					addIt = false;
					break;
					}
			}
			if (addIt) {
				xs2[e] = xs[a];
				ys2[e] = ys[a];
				rs2[e] = rs[a];
				e++;
			}
		}
		
		// The caller's arrays are replaced through ref; entries past the returned count stay zero.
		xs = xs2;
		ys = ys2;
		rs = rs2;

		return e;
	}

	/// <summary>
	/// Endpoints exist only for lines; callers read them only for slots whose code letter is 'L'.
	/// </summary>
	private static Point2d ObjectStart(Geometry2d o) {
		if (o is Line2d) return ((Line2d)o).Start;
		else return null;
	}

	private static Point2d ObjectEnd(Geometry2d e) {
		if (e is Line2d) return ((Line2d)e).End;
		else return null;
	}

	/// <summary>
	/// Lines get null here; callers read x and y only for circle or point slots.
	/// </summary>
	private static Point2d ObjectCenter(Geometry2d e) {
		if (e is ICircular2d) return ((ICircular2d)e).Center;
		else if (e is Point2d) return (Point2d)e;
		else return null;
	}

		/// <summary>
		/// Arcs flagged Linear become lines first. Inputs circle, point and line give letters C, P
		/// and L, which sort to "CLP".
		/// </summary>
		public static List<Circle2d> ComputeTanTanTan(Geometry2d e1, Geometry2d e2, Geometry2d e3) {
			e1 = ConvertLinearArcToLine(e1);
			e2 = ConvertLinearArcToLine(e2);
			e3 = ConvertLinearArcToLine(e3);

			double[] xs = new double[8];
			double[] ys = new double[8];
			double[] rs = new double[8];

			int solutions = 0;
			 List<Pair<Geometry2d,char>> pairs = new List<Pair<Geometry2d,char>>();
			 pairs.Add(new Pair<Geometry2d,char>(e1,ObjectChar(e1)));
			 pairs.Add(new Pair<Geometry2d,char>(e2,ObjectChar(e2)));
			 pairs.Add(new Pair<Geometry2d,char>(e3,ObjectChar(e3)));

			 // List.Sort is not stable, so two inputs of the same kind may come out in either
			 // order.
			 pairs.Sort(_csCompare);
			 
			int i;

			string code = "";
			code += pairs[0].Second;
			code += pairs[1].Second;
			code += pairs[2].Second;
			// Only the accessors that fit each slot's kind return data: a centre for circles and
			// points, endpoints for lines, and radius 0 unless circular.
			Point2d a = ObjectCenter(pairs[0].First);
			Point2d b = ObjectCenter(pairs[1].First);
			Point2d c = ObjectCenter(pairs[2].First);

			Point2d aStart = ObjectStart(pairs[0].First);
			Point2d aEnd = ObjectEnd(pairs[0].First);
			
			Point2d bStart = ObjectStart(pairs[1].First);
			Point2d bEnd = ObjectEnd(pairs[1].First);
			
			Point2d cStart = ObjectStart(pairs[2].First);
			Point2d cEnd = ObjectEnd(pairs[2].First);
			
			double aRad = ObjectRadius(pairs[0].First);
			double bRad = ObjectRadius(pairs[1].First);
			double cRad = ObjectRadius(pairs[2].First);

			// Solvers with a point take it first, so the mixed codes pass slots in reverse; "CLP"
			// sends point c, line b and circle a.
			if (code == "CCC") solutions = SolveCircleCircleCircle(a.x,a.y,aRad,b.x,b.y,bRad,c.x,c.y,cRad,xs,ys,rs);
			else if (code == "CCL") solutions = SolveCircleCircleLine(a.x,a.y,aRad,b.x,b.y,bRad,cStart.x,cStart.y,cEnd.x,cEnd.y,xs,ys,rs);
			else if (code == "CLL") solutions = SolveCircleLineLine(a.x,a.y,aRad,bStart.x,bStart.y,bEnd.x,bEnd.y,cStart.x,cStart.y,cEnd.x,cEnd.y,xs,ys,rs);
			else if (code == "CCP") solutions = SolveCircleCirclePoint(c.x,c.y,a.x,a.y,aRad,b.x,b.y,bRad,xs,ys,rs);
			else if (code == "CLP") solutions = SolveCircleLinePoint(c.x,c.y,bStart.x,bStart.y,bEnd.x,bEnd.y,a.x,a.y,aRad,xs,ys,rs);
			else if (code == "CPP") solutions = SolveCirclePointPoint(c.x,c.y,b.x,b.y,a.x,a.y,aRad,xs,ys,rs);
			else if (code == "LLL") solutions = SolveLineLineLine(aStart.x,aStart.y,aEnd.x,aEnd.y,bStart.x,bStart.y,bEnd.x,bEnd.y,cStart.x,cStart.y,cEnd.x,cEnd.y,xs,ys,rs);
			else if (code == "LLP") solutions = SolveLineLinePoint(c.x,c.y,bStart.x,bStart.y,bEnd.x,bEnd.y,aStart.x,aStart.y,aEnd.x,aEnd.y,xs,ys,rs);
			else if (code == "LPP") solutions = SolveLinePointPoint(c.x,c.y,b.x,b.y,aStart.x,aStart.y,aEnd.x,aEnd.y,xs,ys,rs);
			else if (code == "PPP") solutions = SolvePointPointPoint(c.x,c.y,b.x,b.y,a.x,a.y,xs,ys,rs);
			else throw new Exception("Non valid objects to Apollonius2d.Compute");
			
			// Different sign choices can produce the same circle, so duplicates are removed before
			// building Circle2d objects.
			solutions = FilterEqualCircles(solutions,ref xs,ref ys,ref rs);

			List<Circle2d> mySets = new List<Circle2d>();
			for (i = 0; i < solutions; i++) mySets.Add(new Circle2d(xs[i],ys[i],rs[i]));
			
			return mySets;
		}

		/// <summary>
		/// An Arc2d marked Linear is replaced by a Line2d over its endpoints so it is classified as
		/// 'L'; every other input is returned unchanged.
		/// </summary>
		private static Geometry2d ConvertLinearArcToLine(Geometry2d e3) {
			Arc2d arc = e3 as Arc2d;
			if (arc != null && arc.Linear) {
				e3 = new Line2d(arc.Start,arc.End);
			}
			return e3;
		}

		// Objects should be Circle2d, Line2d, or Point2d
		public static List<Circle2d> ComputeTanTanRadius(Geometry2d e1,Geometry2d e2, double rad) {
			// Fixed-radius variant for two inputs. Linear arcs are not converted here. Each solver
			// receives rad and writes it as every result's radius, so only centres differ.
			double[] xs = new double[8];
			double[] ys = new double[8];
			double[] rs = new double[8];

			int solutions = 0;
			 List<Pair<Geometry2d,char>> pairs = new List<Pair<Geometry2d,char>>();
			 pairs.Add(new Pair<Geometry2d,char>(e1,ObjectChar(e1)));
			 pairs.Add(new Pair<Geometry2d,char>(e2,ObjectChar(e2)));
			 pairs.Sort(_csCompare);
			 
			int i;

			string code = "";
			code += pairs[0].Second;
			code += pairs[1].Second;
			Point2d a = ObjectCenter(pairs[0].First);
			Point2d b = ObjectCenter(pairs[1].First);

			Point2d aStart = ObjectStart(pairs[0].First);
			Point2d aEnd = ObjectEnd(pairs[0].First);
			
			Point2d bStart = ObjectStart(pairs[1].First);
			Point2d bEnd = ObjectEnd(pairs[1].First);

			double aRad = ObjectRadius(pairs[0].First);
			double bRad = ObjectRadius(pairs[1].First);

			// Sorting leaves the circle or line in slot a for mixed codes, so arguments pass in
			// slot order.
			if (code == "PP") solutions = SolvePointPoint(rad,a.x,a.y,b.x,b.y,xs,ys,rs);
			else if (code == "LL") solutions = SolveLineLine(rad,aStart.x,aStart.y,aEnd.x,aEnd.y,bStart.x,bStart.y,bEnd.x,bEnd.y,xs,ys,rs);
			else if (code == "CC") solutions = SolveCircleCircle(rad,a.x,a.y,aRad,b.x,b.y,bRad,xs,ys,rs);
			else if (code == "CL") solutions = SolveCircleLine(rad,a.x,a.y,aRad,bStart.x,bStart.y,bEnd.x,bEnd.y,xs,ys,rs);
			else if (code == "CP") solutions = SolveCirclePoint(rad,a.x,a.y,aRad,b.x,b.y,xs,ys,rs);
			else if (code == "LP") solutions = SolveLinePoint(rad,aStart.x,aStart.y,aEnd.x,aEnd.y,b.x,b.y,xs,ys,rs);
			else throw new Exception("Invalid objects sent to SolveTanTanRadius(...)");
			
			// Removes repeated centres before the Circle2d objects are built.
			solutions = FilterEqualCircles(solutions,ref xs,ref ys,ref rs);

			List<Circle2d> mySets = new List<Circle2d>();
			for (i = 0; i < solutions; i++) mySets.Add(new Circle2d(xs[i],ys[i],rs[i]));
			
			return mySets;
		}
	}
}
