/*
 * Finds the closest pair of points between 2D arcs, segments and polygons, and returns it as a
 * Line2d that runs from the first shape to the second. Each method first returns a zero-length
 * line when an intersection test finds contact. Otherwise it keeps the candidate pair with the
 * smallest squared distance. ArcArc and ArcSegment hand arcs flagged Linear to SegmentSegment.
 * PolyPoly tries every pair of edges through ArcArc. PolyPoly2 prunes the edges of the second
 * polygon with a GeometryGridArc2d and a search window that shrinks as the best distance falls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVEREX.Telnora {
	public static class ClosestPoints2d {
		/// <summary>
		/// The returned line starts on a1 and ends on a2. When only a1 is Linear, ArcSegment
		/// returns a line running from a2 to the segment, so Reverse flips it back to a1 to a2.
		/// </summary>
		public static Line2d ArcArc(Arc2d a1, Arc2d a2, bool checkZeroIntersect = true) {
			if (a1.Linear) {
				if (a2.Linear) {
					return SegmentSegment(new Line2d(a1.Start, a1.End), new Line2d(a2.Start, a2.End));
				} else {
					var ret = ArcSegment(a2, new Line2d(a1.Start, a1.End), checkZeroIntersect);
					ret.Reverse();
					return (ret);
				}
			}
			if (a2.Linear) {
				return ArcSegment(a1, new Line2d(a2.Start, a2.End), checkZeroIntersect);
			}
			var r1 = a1.Radius;
			var r2 = a2.Radius;
			var a = a1.Center.Angle(a2.Center);
			double d, minDist = double.MaxValue;
			var c1 = a1.Center;
			var c2 = a2.Center;
			Point2d ptOnArc1 = null, ptOnArc2 = null;
			//
			//	special check for circle inside - other
			//	0 intersection means they are in each other
			//	since arcs are not always inside circles
			//
			if (checkZeroIntersect && (r1 + r2) * (r1 + r2) >= c1.SquaredDistance(c2)) {
				Point2d p1, p2;
				var n = Intersect2d.ArcArc(a1, a2, out p1, out p2);
				if(n > 0) {
					return new Line2d (p1, p1);
				}
			}
			// Each circle has two candidate points on the line through both centres: one at angle
			// a and one at the negated radius. In the unit-circle example above, (1,0) and (4,0)
			// give squared distance 9, so the distance is 3. A candidate counts only if it lies
			// within the arc's sweep.
			var pPlus1 = c1.Polar(a, r1);
			var pMinus1 = c1.Polar(a, -r1);
			var pPlus2 = c2.Polar(a, r2);
			var pMinus2 = c2.Polar(a, -r2);
			var pPlus1OnArc = a1.IsCirclePointOnArc (pPlus1);
			var pMinus1OnArc = a1.IsCirclePointOnArc (pMinus1);
			var pPlus2OnArc = a2.IsCirclePointOnArc (pPlus2);
			var pMinus2OnArc = a2.IsCirclePointOnArc (pMinus2);
			if (pPlus1OnArc) {
				if (pPlus2OnArc && (d = pPlus1.SquaredDistance (pPlus2)) < minDist) {
					minDist = d;
					ptOnArc1 = pPlus1;
					ptOnArc2 = pPlus2;
				}
				if (pMinus2OnArc && (d = pPlus1.SquaredDistance (pMinus2)) < minDist) {
					minDist = d;
					ptOnArc1 = pPlus1;
					ptOnArc2 = pMinus2;
				}
			}
			if (pMinus1OnArc) {
				if (pPlus2OnArc && (d = pMinus1.SquaredDistance (pPlus2)) < minDist) {
					minDist = d;
					ptOnArc1 = pMinus1;
					ptOnArc2 = pPlus2;
				}
				if (pMinus2OnArc && (d = pMinus1.SquaredDistance (pMinus2)) < minDist) {
					minDist = d;
					ptOnArc1 = pMinus1;
					ptOnArc2 = pMinus2;
				}
			}
			// The endpoint tests cover arcs whose sweep excludes the centre-line points. Each
			// endpoint of one arc is paired with its closest point on the other arc.
			var p = a1.ClosestPoint (a2.Start);
			if ((d = p.SquaredDistance (a2.Start)) < minDist) {
				minDist = d;
				ptOnArc1 = p;
				ptOnArc2 = a2.Start;
			}
			p = a1.ClosestPoint (a2.End);
			if ((d = p.SquaredDistance (a2.End)) < minDist) {
				minDist = d;
				ptOnArc1 = p;
				ptOnArc2 = a2.End;
			}
			//	other side
			p = a2.ClosestPoint (a1.Start);
			if ((d = p.SquaredDistance (a1.Start)) < minDist) {
				minDist = d;
				ptOnArc1 = a1.Start;
				ptOnArc2 = p;
			}
			p = a2.ClosestPoint (a1.End);
			if ((d = p.SquaredDistance (a1.End)) < minDist) {
				minDist = d;
				ptOnArc1 = a1.End;
				ptOnArc2 = p;
			}
			return (new Line2d (ptOnArc1, ptOnArc2));
		}

		public static Line2d ArcSegment(Arc2d a1, Line2d lin, bool checkZeroIntersect = true) {
			if (a1.Linear) {
				return SegmentSegment(new Line2d(a1.Start, a1.End), lin, checkZeroIntersect);
			}
			//	special check for circle inside - segment
			//	0 intersection means it is inside
			//	since arcs are not always inside circles
			if (checkZeroIntersect) {
				Point2d p0, p1;
				var n = Intersect2d.ArcSegment(a1, lin, out p0, out p1);
				if(n > 0) {
					return new Line2d (p0, p0);
				}
			}

			var c = a1.Center;
			var r = a1.Radius;
			// The candidate comes from the foot of the perpendicular from the centre to the
			// infinite line, projected out onto the circle. For a unit circle at the origin and a
			// segment from (-2,3) to (2,3), the foot is (0,3), the circle point is (0,1), u = 0.5,
			// and the squared distance is 4.
			var pt = lin.ClosestPointInfinite (c);
			var a = c.Angle (pt);
			var pOnCircle = c.Polar (a, r);
			Point2d ptOnArc = null, ptOnLin = null;
			double d;
			var minDist = double.MaxValue;
			if (a1.IsCirclePointOnArc (pOnCircle)) {
				var u = lin.Param (pt);
				// The perpendicular foot is used only if it falls inside the segment, that is 0 <=
				// u <= 1. Otherwise only the endpoint pairings below are tried.
				if ((u >= 0) && (u <= 1)) {
					ptOnArc = pOnCircle;
					ptOnLin = pt;
					minDist = pOnCircle.SquaredDistance (pt);
				}
			}
			//	consider segment endpoints
			var p = a1.ClosestPoint (lin.Start);
			if ((d = p.SquaredDistance (lin.Start)) < minDist) {
				minDist = d;
				ptOnArc = p;
				ptOnLin = lin.Start;
			}
			p = a1.ClosestPoint (lin.End);
			if ((d = p.SquaredDistance (lin.End)) < minDist) {
				minDist = d;
				ptOnArc = p;
				ptOnLin = lin.End;
			}
			//	other side
			p = lin.ClosestPoint (a1.Start);
			if ((d = p.SquaredDistance (a1.Start)) < minDist) {
				minDist = d;
				ptOnArc = a1.Start;
				ptOnLin = p;
			}
			p = lin.ClosestPoint (a1.End);
			if ((d = p.SquaredDistance (a1.End)) < minDist) {
				minDist = d;
				ptOnArc = a1.End;
				ptOnLin = p;
			}
			return (new Line2d (ptOnArc, ptOnLin));
		}

		public static Line2d SegmentSegment(Line2d l1, Line2d l2, bool checkZeroIntersect = true) {
			//	intersecting segments have zero distance
			if (checkZeroIntersect) {
				Point2d pt;
				if (Intersect2d.SegmentSegment(l1, l2, out pt)) {
					return new Line2d (pt, pt);
				}
			}

			// When the segments do not cross, the closest pair always has at least one segment
			// endpoint in it. So all four endpoint-to-segment projections are tried, seeded with
			// l1.Start.
			var ptOn1 = l1.Start;
			var ptOn2 = l2.ClosestPoint (ptOn1);
			var minDist = ptOn1.SquaredDistance (ptOn2);

			var p = l1.End;
			var cp = l2.ClosestPoint (p);
			var d = cp.SquaredDistance (p);
			if (d < minDist) {
				minDist = d;
				ptOn1 = p;
				ptOn2 = cp;
			}

			p = l2.End;
			cp = l1.ClosestPoint (p);
			d = cp.SquaredDistance (p);
			if (d < minDist) {
				minDist = d;
				ptOn1 = cp;
				ptOn2 = p;
			}

			p = l2.Start;
			cp = l1.ClosestPoint (p);
			d = cp.SquaredDistance (p);
			if (d < minDist) {
				minDist = d;
				ptOn1 = cp;
				ptOn2 = p;
			}

			return new Line2d (ptOn1, ptOn2);
		}

		/// <summary>
		/// Tries every edge pair, so the cost is EdgeCount1 × EdgeCount2 ArcArc calls. Returns null
		/// when either polygon has no edges.
		/// </summary>
		public static Line2d PolyPoly(Poly2d p1, Poly2d p2) {
			Line2d ret = null;
			for (var i = 0; i < p1.EdgeCount; i++) {
				var arc1 = p1.Arc (i);
				for (var j = 0; j < p2.EdgeCount; j++) {
					var l = ArcArc (arc1, p2.Arc (j));
					if (ret == null) {
						ret = l;
					} else {
						if (l.Length < ret.Length) {
							ret = l;
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// A stopdist of zero or more returns as soon as a line that short is found; the default -1
		/// never stops early. A mindist of zero or more caps the search window around each edge.
		/// </summary>
		public static Line2d PolyPoly2(Poly2d p1, Poly2d p2, double stopdist = -1, double mindist = -1) {
			if (p1.EdgeCount == 0 || p2.EdgeCount == 0) {
				throw new Exception ("ClosestPoint2d.PolyPoly2() called for empty polygon");
			}
			//	build up list
			var l1 = new List<Pair<Arc2d, Extents2d>>();
			var l2 = new List<Pair<Arc2d, Extents2d>>();
			var bb = new Extents2d();
			foreach (var arc in p1) {
				var ext = arc.Extents;
				// The 0.0001 padding keeps edges lying exactly on a box or cell border from being
				// missed by overlap tests.
				ext.Offset(0.0001); //	so grid will not missout
				bb.Append (ext);
				l1.Add (new Pair<Arc2d, Extents2d> (arc, ext));
			}
			foreach (var arc in p2) {
				var ext = arc.Extents;
				ext.Offset(0.0001); //	so grid will not missout
				bb.Append (ext);
				l2.Add (new Pair<Arc2d, Extents2d> (arc, ext));
			}
			//	sort by extent
			l1.Sort((a, b) => a.Second.Center.Distance(bb.Center).CompareTo(b.Second.Center.Distance (bb.Center)));
			l2.Sort((a, b) => a.Second.Center.Distance(bb.Center).CompareTo(b.Second.Center.Distance (bb.Center)));
			//	current min
			var currmin = ArcArc (l1[0].First, l2[0].First);
			var grid = new GeometryGridArc2d (bb, 10, 10);
			foreach (var p in l2) {
				grid.Add (p.First);
			}
			//	iterate through each arc
			foreach (var arc in l1) {
				// The window is this edge's padded extents grown by the current best length. Only
				// edges of p2 whose extents overlap it can be closer.
				var ext = new Extents2d (arc.Second);
				if (mindist >= 0) {
					ext.Offset (Math.Min (currmin.Length, mindist));
				} else {
					ext.Offset (currmin.Length);
				}
				foreach (var a in grid.Collect(ext, true)) {
					// Collect with settag true has just stored the grid's recorded extents in each
					// arc's Tag, and this cast reads them back.
					var exta = (Extents2d)a.Tag;
					if (ext.Overlaps (exta)) {
						// The cheaper Distance2d.ArcArc acts as a filter. The full ArcArc runs
						// only when the edge pair beats the current best.
						if (Distance2d.ArcArc (arc.First, a, true) < currmin.Length) {
							currmin = ArcArc (arc.First, a);
						}
						if (currmin.Length <= stopdist) {
							return currmin;
						}
					}
				}
			}
			return currmin;
		}
	}
}
