using System;
using System.Collections.Generic;
namespace DALVEREX.Telnora
{
	public class Matrix2d
	{
		/// <summary>
		/// Column layout: (m00,m10) is the x axis, (m01,m11) is the y axis and (m02,m12) is the
		/// origin, so a point (x,y) maps to (m00*x+m01*y+m02, m10*x+m11*y+m12).
		/// </summary>
		public double m00, m10;
		public double m01, m11;
		public double m12, m02;
		public Matrix2d(Matrix2d m)
		{
			m00=m.m00;
			m01=m.m01;
			m02=m.m02;
			m10=m.m10;
			m11=m.m11;
			m12=m.m12;
		}
		public Matrix2d()
		{
			//some defaults
			SetIdentity();
		}
		public Matrix2d(double xaxis_x,double xaxis_y,
			double yaxis_x,double yaxis_y,
			double dx,double dy)
		{
			m00=xaxis_x;
			m10=xaxis_y;
			m01=yaxis_x;
			m11=yaxis_y;
			m02=dx;
			m12=dy;
		}	
		public void SetIdentity()
		{
			m00=1;
			m01=0;
			m10=0;
			m11=1;
			m02=0;
			m12=0;
		}
		/// <summary>
		/// a*b applies a first and then b, so chained factors read left to right in the order they
		/// act on a point.
		/// </summary>
		public static Matrix2d operator *(Matrix2d a,Matrix2d b)
		{
			// accually in we get reversed order!!! therfore (b*a)
			return new Matrix2d(
				b.m00*a.m00+b.m01*a.m10,     // (old) xaxis
				b.m10*a.m00+b.m11*a.m10,     // (old) xaxis
				b.m00*a.m01+b.m01*a.m11,     // (old) yaxis
				b.m10*a.m01+b.m11*a.m11,     // (old) yaxis
				b.m00*a.m02+b.m01*a.m12+b.m02,// (old) origin=(old)origin+transformedorigin
				b.m10*a.m02+b.m11*a.m12+b.m12 );
		}
		public static Matrix2d CreateRotation(double radians)
		{
			double si=Math.Sin(radians);
			double co=Math.Cos(radians);
			return new Matrix2d(co,si,-si,co,0,0);
		}
		/// <summary>
		/// The translation is origo minus the rotated origo, which keeps origo fixed; for 90
		/// degrees about (1,0) it is (1,-1), and (1,0) rotates to (0,1) and then moves back to
		/// (1,0).
		/// </summary>
		public static Matrix2d CreateRotation(double radians,Point2d origo)
		{
			double si=Math.Sin(radians);
			double co=Math.Cos(radians);
			return new Matrix2d(	 co,si,
				-si,co,
				-origo.x*co+origo.y*si+origo.x,
				-origo.x*si-origo.y*co+origo.y );
		}
		// a uniform scaling
		public static Matrix2d CreateScaling(double scale)
		{
			return new Matrix2d(
				scale,0,
				0,scale,
				0,0);
		}
		// a uniform scaling
		public static Matrix2d CreateScaling(double scale,Point2d origo)
		{
			// Because * applies its left operand first, this moves origo to zero, scales, then
			// moves it back, giving scale*(p-origo)+origo.
			return Matrix2d.CreateTranslation(-origo.x,-origo.y)*
				Matrix2d.CreateScaling(scale)*
				Matrix2d.CreateTranslation(origo.x,origo.y);
		}
		// a diagonal scaling
		public static Matrix2d CreateScaling(double xfactor,double yfactor)
		{
			return new Matrix2d(
				xfactor,0,
				0,yfactor,
				0,0);
		}
		// a diagonal scaling
		public static Matrix2d CreateScaling(double xfactor,double yfactor,Point2d origo)
		{
			return Matrix2d.CreateTranslation(-origo.x,-origo.y)*
				Matrix2d.CreateScaling(xfactor,yfactor)*
				Matrix2d.CreateTranslation(origo.x,origo.y);
		}

		public Vector2d XAxis{
			get{
				return new Vector2d(m00,m10);
			}
		}
		public Vector2d YAxis{
			get{
				return new Vector2d(m01,m11);
			}
		}

		// assumes non-skewed transform !!!
		public bool IsMirroring()
		{
			// A negative determinant means orientation flips; CreateScaling(1,-1) gives -1.
			return (m00*m11-m10*m01) < 0;
		}
		// assumes non-skewed transform !!!
		public bool IsUniform()
		{
			return Calc.Equals(XAxis.Length, YAxis.Length);
		}

		public static Matrix2d CreateMirroring(Point2d p1,Point2d p2)
		{
			// Moves p1 to zero, turns by -a, flips y, turns back by a and returns to p1, where a
			// comes from p1.Angle(p2).
			double a=p1.Angle(p2);
			return Matrix2d.CreateTranslation(-p1.x,-p1.y)
				*Matrix2d.CreateRotation(-a)
				*Matrix2d.CreateScaling(1,-1)
				*Matrix2d.CreateRotation(a)
				*Matrix2d.CreateTranslation(p1.x,p1.y);
		}
		public static Matrix2d CreateTranslation(double dx,double dy)
		{
			return new Matrix2d(
				1,0,
				0,1,
				dx,dy);
		}
		// extract scaling, and rotation, as they are assumed to be in this order
		// ie. matrix=[ESFR]
		public Matrix2d ExtractScaling()
		{
			// Takes the axis lengths as the scale factors and drops the rotation and translation.
			return CreateScaling(XAxis.Length, YAxis.Length);
		}
		public Matrix2d ExtractRotation()
		{
			Vector2d x = XAxis;
			// Unit-length axes leave only the direction part, with no translation.
			x.Normalize();
			Vector2d y = YAxis;
			y.Normalize();

			return new Matrix2d(
				x.x, x.y,
				y.x, y.y,
				0, 0);
		}
		public Matrix2d ExtractTranslation()
		{
			return CreateTranslation(m02,m12);
		}

		public double Determinant
		{
			get {
				return m00*m11-m01*m10;
			}
		}
		public bool IsInvertible
		{
			get
			{
				return ! Calc.Equals(Determinant, 0.0, 1e-40);
			}
		}

		public Matrix2d Inverse
		{
			get {
				double det=Determinant;  
				if (Calc.Equals(det, 0.0, 1e-40))
					throw new Exception("Zero determinat matrix cannot be inverted");
				// The 2x2 part is the adjugate over det, and the origin is -A⁻¹·t, so the new
				// matrix undoes this one's translation.
				return new Matrix2d(
					m11/det,-m10/det,
					-m01/det,m00/det,
					(m01*m12-m11*m02)/det,(m10*m02-m00*m12)/det);
			}
		}

		public override string ToString()
		{
			return "Matrix2d:{{"	// format is: matrix={{x.x,x.y},{y.x,y.y},{o.x,o.y}}
				+Utilities.FormatReal(m00)+","+Utilities.FormatReal(m10)+"},{"
				+Utilities.FormatReal(m01)+","+Utilities.FormatReal(m11)+"},{"
				+Utilities.FormatReal(m02)+","+Utilities.FormatReal(m12)
				+"}}";
		}

		public Matrix2d Transposed
		{
			get
			{
				// Swaps m10 and m01 in the 2x2 part only; the translation is set to zero.
				Matrix2d m = new Matrix2d(this.m00, this.m01, this.m10, this.m11, 0, 0);

				return m;
			}
		}

		public int Eigenvalues(out double l1, out double l2)
		{
			// a and b are -trace and det, the coefficients of the characteristic polynomial
			// l²+a·l+b.
			double a = -this.m00 - this.m11;
			double b = this.m00 * this.m11 - this.m10 * this.m01;
			List<double> l = new List<double>();

			DALVEREX.Telnora.Calc.SolveQuadric(1, a, b, l);

			// Out values with no root stay 0; the return value tells how many of them are valid.
			l1 = 0.0; l2 = 0.0;
			if (l.Count > 0) l1 = l[0];
			if (l.Count > 1) l2 = l[1];

			return l.Count;
		}

		public Vector2d Eigenvector(double l)
		{
			// v and w are each perpendicular to one row of (A - l·I); the longer one is kept
			// because it is the less degenerate choice.
			Vector2d v = new Vector2d(
				m01,
				l-m00);
			Vector2d w = new Vector2d(
				l-m11,
				m10);
			if (w.Length > v.Length) v = w;
			v.Normalize();

			return v;
		}

		public double this[int idx]
		{	// %user friendly indexing for matrix access
			get
			{
				// Index order matches the constructor parameters: x axis, then y axis, then
				// origin.
				switch(idx){
				case 0: return m00;
				case 1: return m10;
				case 2: return m01;
				case 3: return m11;
				case 4: return m02;
				case 5: return m12;
				default:
					throw new Exception("Invalid index in this[]/Matrix2d");
				}
			}
		}
		public Vector2d ExtractTranslationVector()
		{
			Matrix2d tr=ExtractTranslation(); 
			return new Vector2d(tr.m02,tr.m12);
		}
	}
}
