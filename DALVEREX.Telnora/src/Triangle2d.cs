using System;


namespace DALVEREX.Telnora {
	// simple area region
	public class Triangle2d : IExtents2d
	{

		public Point2d P1;
		public Point2d P2;
		public Point2d P3;

		/// <summary>
		/// With copyPoints false the corners are shared references, and later changes to those
		/// points move the triangle.
		/// </summary>
		public Triangle2d(Point2d pt1, Point2d pt2, Point2d pt3, bool copyPoints = true)
		{
			if (copyPoints)
			{
				this.P1 = new Point2d(pt1);
				this.P2 = new Point2d(pt2);
				this.P3 = new Point2d(pt3);
			}
			else
			{
				this.P1 = pt1;
				this.P2 = pt2;
				this.P3 = pt3;
			}
		}

		public void GetBarycentricWeights(Point2d pos, out double u, out double v, out double w)
		{
			Calc.GetBarycentricWeights(pos, P1, P2, P3, out u, out v, out w);
		}


		/// <summary>
		///     Return the area of the triangle.
		/// </summary>
		public double Area
		{
			get
			{
				// Half the absolute cross product of two edge vectors, so the area is independent
				// of winding.
				return (Math.Abs(((P2.x-P3.x)*(P2.y-P1.y)-(P2.y-P3.y)*(P2.x-P1.x))*0.5));
			}
		}

		// IExtents2d interface
		public Extents2d Extents
		{
			get
			{
				Extents2d extents = new Extents2d(P1, P2);
				extents.Append(P3);
				return extents;
			}
		}
		
		private double SegPointDistance(Point2d segStart, Point2d segEnd, Point2d from)
		{
			// Projection parameter u of the point onto the segment; u is clamped to the nearer end
			// point outside [0,1].
			double segLenSqr = segStart.SquaredDistance(segEnd);

			// A near-zero-length segment is treated as a point, which avoids dividing by
			// segLenSqr.
			if (segLenSqr < 0.000000000001)
			{
				return from.Distance(segStart);
			}

			// parameterised coordinates (u) of the point on the seg "closest" to the from point
			// extends line param outside is truncated - result this point will always be on the seg
			double x0 = segStart.x;
			double y0 = segStart.y;
			double x1 = segEnd.x;
			double y1 = segEnd.y;
			double x2 = from.x;
			double y2 = from.y;
			double u = ((x0-x2)*(x0-x1)+(y0-y2)*(y0-y1))/segLenSqr;

			if (u < 0)
			{
				return from.Distance(segStart);
			}

			if (u > 1)
			{
				return from.Distance(segEnd);
			}

			return Math.Abs(((y0-y2)*(x1-x0)-(x0-x2)*(y1-y0))/segLenSqr*Math.Sqrt(segLenSqr));
		}

		/// <summary>
		///     Return the distance from point to triangle; 0 for points inside when insideIsZero is set
		/// </summary>
		/// <param name="from"></param>
		/// <param name="insideIsZero">Whether points inside should have the value 0 instead of the distance to the nearest edge</param>
		/// <returns></returns>
		public double Distance(Point2d from, bool insideIsZero)
		{
			// Alogrithm below won't work if from is inside triangle

			double dist1 = SegPointDistance(P1, P2, from);
			double dist2 = SegPointDistance(P2, P3, from);
			double dist3 = SegPointDistance(P3, P1, from);

			// Edge distances alone would be positive for interior points, so inside is reported
			// separately when asked.
			if (insideIsZero && Contains(from))
				return 0;

			return Math.Min(Math.Abs(dist1), Math.Min(Math.Abs(dist2), Math.Abs(dist3)));
		}

		/// <summary>
		///     True if the point is inside (or on border) the triangle.
		/// </summary>
		public bool Contains(Point2d pt)
		{
			double pte_t1 = (pt.x - P1.x)*(P3.y-P1.y) - (P3.x-P1.x)*(pt.y-P1.y);
			double pte_t2 = (pt.x - P2.x)*(P1.y-P2.y) - (P1.x-P2.x)*(pt.y-P2.y);
			double pte_t3 = (pt.x - P3.x)*(P2.y-P3.y) - (P2.x-P3.x)*(pt.y-P3.y);
			// Same sign for all three edge tests means inside for either winding; a zero, meaning
			// on an edge, counts as inside.
			return (pte_t1 >= 0 && pte_t2 >= 0 && pte_t3 >= 0 ||
				pte_t1 <= 0 && pte_t2 <= 0 && pte_t3 <= 0);
		}
	}
}
