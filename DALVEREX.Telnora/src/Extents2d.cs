using System;

namespace DALVEREX.Telnora
{
	/// <summary>
	/// Extents2d definieren ein achsenparalleles Rechteck, das eine Geometrie umschliesst
	/// </summary>
	public class Extents2d : Geometry2d
	{
		private double left, right, top, bottom;
		private bool valid;


		/// <summary>
		/// Default constructor for Extents2d.
		/// </summary>
		public Extents2d()
		{
			valid = false;
			// Invalid extents keep all sides at zero, and their Width, Height and Area read as 0.
			left = right = top = bottom = 0.0;
		}

		/// <summary>
		/// Copycontructor
		/// </summary>
		/// <param name="e">Object that will be copied</param>
		public Extents2d(Extents2d e) : base(e)
		{
			valid = e.valid;
			left = e.left;
			right = e.right;
			top = e.top;
			bottom = e.bottom;
		}

		/// <summary>
		/// Create Extents from two points.
		/// </summary>
		/// <param name="x1">x-Value from point 1</param>
		/// <param name="y1">y-Value from point 1</param>
		/// <param name="x2">x-Value from point 2</param>
		/// <param name="y2">y-Value from point 2</param>
		public Extents2d(double x1, double y1, double x2, double y2)
		{
			// Min and max sort the corners, so the two points may be given in any order.
			left = Math.Min(x1, x2);
			right = Math.Max(x1, x2);

			bottom = Math.Min(y1, y2);
			top = Math.Max(y1, y2);

			valid = true;
		}

		/// <summary>
		/// Create Extents from two points.
		/// </summary>
		/// <param name="p1">Point 1</param>
		/// <param name="p2">Point 2</param>
		public Extents2d(Point2d p1, Point2d p2)
		{
			left = Math.Min(p1.x, p2.x);
			right = Math.Max(p1.x, p2.x);

			bottom = Math.Min(p1.y, p2.y);
			top = Math.Max(p1.y, p2.y);

			valid = true;
		}


		/// <summary>
		/// Extents um weiteren Punkt erweitern.
		/// </summary>
		/// <param name="p">Punkt, der aufgenommen wird</param>
		public void Append(Point2d p)
		{
			// The first point of invalid extents sets all four sides, because growing from the
			// 0,0,0,0 defaults would wrongly pull in the origin.
			if(valid)
			{
				if(p.x > right) right = p.x;
				if(p.x < left) left = p.x;
				if(p.y > top) top = p.y;
				if(p.y < bottom) bottom = p.y;
			}
			else
			{
				left = right = p.x;
				top = bottom = p.y;
				valid = true;
			}
		}

		/// <summary>
		/// Extents um andere Extents erweitern.
		/// </summary>
		/// <param name="e">Parameter von Extents</param>
		public void Append(Extents2d e)
		{
			// Appending invalid extents leaves this box unchanged.
			if(e.valid)
			{
				// When this box is invalid, it copies the other box instead of merging, for the
				// same reason as with a single point.
				if(valid)
				{
					if(e.left < left) left = e.Left;
					if(e.right > right) right = e.Right;
					if(e.top > top) top = e.top;
					if(e.bottom < bottom) bottom = e.bottom;
				}
				else
				{
					left = e.left;
					right = e.right;
					top = e.top;
					bottom = e.bottom;
					valid = true;
				}
			}
		}

		/// <summary>
		/// unten links
		/// </summary>
		public Point2d BottomLeft
		{
			get { return new Point2d(left, bottom); }
		}

		/// <summary>
		/// unten rechts
		/// </summary>
		public Point2d BottomRight
		{
			get { return new Point2d(right, bottom); }
		}
        
		/// <summary>
		/// oben links
		/// </summary>
		public Point2d TopLeft
		{
			get { return new Point2d(left, top); }
		}

		/// <summary>
		/// oben rechts
		/// </summary>
		public Point2d TopRight
		{
			get { return new Point2d(right, top); }
		}

		/// <summary>
		/// Flaeche
		/// </summary>
		public double Area
		{
			get { return Width * Height; }
		}

		/// <summary>
		/// Laenge
		/// </summary>
		public double Length
		{
			// This is the perimeter: for a 3 by 2 box it is 3*2 + 2*2 = 10.
			get { return Width * 2.0 + Height * 2.0; }
		}

		/// <summary>
		/// Breite
		/// </summary>
		public double Width
		{
			get { return right - left; }
		}

		/// <summary>
		/// Hoehe
		/// </summary>
		public double Height
		{
			get { return top - bottom; }
		}

		/// <summary>
		/// Offset
		/// </summary>
		/// <param name="dist">Abstand</param>
		public void Offset(double dist)
		{
			// Each offset is clamped at minus half the size, so a negative dist can shrink the box
			// to its centre line but never turn it inside out. For a width of 4 and dist -3, off_x
			// is -2, so left and right meet at the centre.
			double off_x = Math.Max(-Width / 2.0, dist);
			double off_y = Math.Max(-Height / 2.0, dist);

			left -= off_x;
			right += off_x;
            
			bottom -= off_y;
			top += off_y;
		}

		/// <summary>
		/// Left property of Extents2d
		/// </summary>
		public double Left { set { left = value; } get { return left; } }
		/// <summary>
		/// Right property of Extents2d
		/// </summary>
		public double Right { set { right = value; } get { return right; } }
		/// <summary>
		/// Top property of Extents2d
		/// </summary>
		public double Top { set { top = value; } get { return top; } }
		/// <summary>
		/// Bottom property of Extents2d
		/// </summary>
		public double Bottom { set { bottom = value; } get { return bottom; } }

		/// <summary>
		/// Gibt true zurueck, falls sich Extents ueberlappen
		/// </summary>
		/// <param name="ext">Extents die geprueft werden</param>
		/// <returns>bool</returns>
		public bool Overlaps(Extents2d ext)
		{
			// The comparisons are strict, so boxes that share only an edge or a corner count as
			// overlapping.
			if (!ext.valid || !valid ||
				ext.left > right ||
				ext.right < left ||
				ext.top < bottom ||
				ext.bottom > top) return false;

			return true;
		}

		/// <summary>
		/// Gibt die Flaeche der Ueberlappung zurueck.
		/// </summary>
		/// <param name="ext">Extents2d</param>
		/// <returns>double</returns>
		public double OverlapArea(Extents2d ext)
		{
			if (!valid || !ext.valid) return 0.0;
			
			double l = Math.Max(left, ext.left);
			double r = Math.Min(right, ext.right);
			// Touching edges count as no overlap here, which gives an area of 0, while Overlaps
			// still returns true for them.
			if (l >= r) return 0.0;

			double b = Math.Max(bottom, ext.bottom);
			double t = Math.Min(top, ext.top);
			if (b >= t) return 0.0;

			return (r - l) * (t - b);
		}
    
		/// <summary>
		/// Verschiebung
		/// </summary>
		/// <param name="dx">Value to move in X axis</param>
		/// <param name="dy">Value to move in Y axis</param>
		public override void Translate(double dx,double dy)
		{
			// Translate does not check valid, so it also shifts the placeholder zeros of invalid
			// extents.
			left += dx;
			right += dx;
			top += dy;
			bottom += dy;
		}

		/// <summary>
		/// Testing if Point2d is in Extents2d
		/// </summary>
		/// <param name="pt">Point which will be tested</param>
		/// <returns>bool</returns>
		public bool Contains(Point2d pt)
		{
			// Points on the border count as inside.
			if (!valid ||
				pt.x < left ||
				pt.x > right ||
				pt.y < bottom ||
				pt.y > top) return false;

			return true;
		}

		/// <summary>
		/// Testing if Extents are in this Extents2d
		/// </summary>
		/// <param name="ex">Extents to test rsp. to contain</param>
		/// <returns>bool</returns>
		public bool Contains(Extents2d ex)
		{
			if (!valid) return false;
			if (!ex.Valid) return false;
			if (ex.left < left) return false;
			if (ex.right > right) return false;
			if (ex.top > top) return false;
			if (ex.bottom < bottom) return false;

			return true;
		}

		/// <summary>
		/// Reset to empty, invalid extents
		/// </summary>
		public void Clear()
		{
			valid = false;
			left = right = top = bottom = 0.0;
		}

		/// <summary>
		/// Transformation by a given transformation matrix
		/// </summary>
		/// <param name="matrix">Transformation matrix</param>
		public override void Transform(Matrix2d matrix)
		{
			// Only the bottom-left and top-right corners are mapped, then re-sorted by Append.
			// Under a rotation or shear the other two corners can land outside the result, so this
			// is a box through two mapped corners, not a box around the mapped rectangle.
			Point2d bl = new Point2d(left, bottom);
			Point2d tr = new Point2d(right, top);
			bl.Transform(matrix);
			tr.Transform(matrix);
			// Clear resets valid, so the first Append takes its point as the new box and the
			// second one widens it. Without it the old bounds would survive the transform.
			Clear();
			Append(bl);
			Append(tr);
		}

		/// <summary>
		/// Extents property of Extents2d
		/// </summary>
		public override Extents2d Extents
		{
			// This returns a copy, so changing the result never alters this box.
			get { return new Extents2d(this); }
		}

		/// <summary>
		/// Mirroring about a user-defined axis
		/// </summary>
		/// <param name="p1">Start point of mirror axis</param>
		/// <param name="p2">End point of mirror axis</param>
		public override void Mirror(Point2d p1,Point2d p2)
		{
			Point2d bl = BottomLeft;
			Point2d tr = TopRight;
			bl.Mirror(p1, p2);
			tr.Mirror(p1, p2);
			Clear();
			Append(bl);
			Append(tr);
		}

		/// <summary>
		/// get Center of this Extents2d
		/// </summary>
		public Point2d Center
		{
			get { return new Point2d((right + left) / 2.0, (top + bottom) / 2.0); }
		}

		/// <summary>
		/// Scale by a given value
		/// </summary>
		/// <param name="fac">Scale factor</param>
		public override void Scale(double fac)
		{
			// Scaling is about the origin, so the box moves as well as resizing. A negative factor
			// swaps the order of left and right and of bottom and top, and nothing re-sorts them.
			left *= fac;
			right *= fac;
			top *= fac;
			bottom *= fac;
		}

		/// <summary>
		/// Scale by a given value with a user-defined center
		/// </summary>
		/// <param name="fac">Scale factor</param>
		/// <param name="scale_center">Scale center</param>
		public override void Scale(double fac,Point2d scale_center)
		{
			Point2d bl = BottomLeft;
			Point2d tr = TopRight;
			bl.Scale(fac,scale_center);
			tr.Scale(fac,scale_center);
			Clear();
			Append(bl);
			Append(tr);
		}

		/// <summary>
		/// Rotation around (0, 0)
		/// </summary>
		/// <param name="angle">Rotation angle (radians)</param>
		public override void Rotate(double angle)
		{
			Point2d bl = BottomLeft;
			Point2d tr = TopRight;
			bl.Rotate(angle);
			tr.Rotate(angle);
			Clear();
			Append(bl);
			Append(tr);
		}

		/// <summary>
		/// Rotation around an user-defined center
		/// </summary>
		/// <param name="angle">Rotation angle (radians)</param>
		/// <param name="rot_center">Rotation center</param>
		public override void Rotate(double angle,Point2d rot_center)
		{
			Point2d bl = BottomLeft;
			Point2d tr = TopRight;
			bl.Rotate(angle,rot_center);
			tr.Rotate(angle,rot_center);
			Clear();
			Append(bl);
			Append(tr);
		}

		/// <summary>
		/// Writing AutoCAD Script.
		/// </summary>
		/// <param name="sw">Writing info in this file</param>
		/// <param name="colorindex">Color of draw region</param>
		public void WriteAutoCADScript(System.IO.StreamWriter sw, int colorindex)
		{
			// The script draws the box as a rectangle in the given colour index, using two
			// opposite corners.
			sw.WriteLine("color " + colorindex.ToString());
			sw.WriteLine("rectangle");
			sw.WriteLine(Utilities.FormatPoint(BottomLeft));
			sw.WriteLine(Utilities.FormatPoint(TopRight));
		}

		/// <summary>
		/// check if Extents are valid
		/// </summary>
		public bool Valid
		{
			get { return valid; }
		}

		/// <summary>
		/// Override ToString()
		/// </summary>
		/// <returns>Return string</returns>
		public override string ToString()
		{
			return Utilities.FormatReal(left) + "," +
				Utilities.FormatReal(bottom) + " - " +
				Utilities.FormatReal(right) + "," +
				Utilities.FormatReal(top);
		}

		/// <summary>
		/// Distance from point to this Extents2d
		/// </summary>
		/// <param name="pt">Point2d</param>
		/// <param name="insidezero">bool</param>
		/// <returns>value of double</returns>
		public double Distance(Point2d pt, bool insidezero)
		{
			// Empty extents are infinitely far from every point, so a caller picking the nearest
			// geometry never selects them.
			if (!valid) return Double.PositiveInfinity;

			double top = Top;
			double bottom = Bottom;
			double right = Right;
			double left = Left;

			// Calculate Coordinates relative to the rectangle (ClipFlags)
			ClipFlags outcode = 0;
			if (pt.y > top) outcode |= ClipFlags.North;
			if (pt.y < bottom) outcode |= ClipFlags.South;
			if (pt.x < left) outcode |= ClipFlags.West;
			if (pt.x > right) outcode |= ClipFlags.East;

			switch (outcode)
			{
				case ClipFlags.North:
					return (pt.y - top);
				case ClipFlags.South:
					return (bottom - pt.y);
				case ClipFlags.West:
					return (left - pt.x);
				case ClipFlags.East:
					return (pt.x - right);
				case ClipFlags.NorthWest:
					return (Calc.Hypot(pt.x - left, pt.y - top));
				case ClipFlags.NorthEast:
					return (Calc.Hypot(pt.x - right, pt.y - top));
				case ClipFlags.SouthWest:
					return (Calc.Hypot(pt.x - left, pt.y - bottom));
				case ClipFlags.SouthEast:
					return (Calc.Hypot(pt.x - right, pt.y - bottom));
			}

			// No outcode matched, so the point is inside or on the border.
			if (insidezero) return 0.0;

			// Inside, the result is the gap to the nearest side. With left 0, right 10, bottom 0,
			// top 4 and the point (3,1), this gives min(3,7,1,3) = 1.
			return Math.Min(Math.Min(pt.x - left, right - pt.x), Math.Min(pt.y - bottom, top - pt.y));
		}

		/// <summary>
		/// Distance from point to this Extents2d 
		/// </summary>
		/// <param name="from">Point2d</param>
		/// <returns>value of double</returns>
		public override double Distance(Point2d from)
		{
			return Distance(from, false);
		}

		/// <summary>
		/// Make Extents2d to region2d with given tolerance 
		/// </summary>
		/// <param name="tol">Tolerance</param>
		/// <returns>Region2d</returns>
		public override Region2d ToRegion(double tol)
		{
			Region2d reg = new Region2d();

			Poly2d poly = new Poly2d();
			// The corners are added counter-clockwise, starting at the bottom left, and the ring
			// is closed. The tolerance is not used, because a rectangle needs no approximation.
			poly.Add(this.BottomLeft);
			poly.Add(this.BottomRight);
			poly.Add(this.TopRight);
			poly.Add(this.TopLeft);
			poly.Closed = true;
			reg.AddRaw(poly);

			return reg;
		}

	}
}
