/*
 * Computes minimum distances between 3D segments, lines and triangles. The closest-parameter solve
 * is used when both parameters fall in [0,1], and the smallest endpoint distance otherwise.
 */
using System;
using System.Linq;

namespace DALVEREX.Telnora {
	public static class Distance3d {
		public static double TriangleSegment(Triangle3d tri, Line3d seg) {
			var p = ClosestPair3d.TriangleSegment (tri, seg);
			return p.Item1.Distance (p.Item2);
		}
		/// <summary>
		/// ClosestParams gives the parameters of the mutual closest points. If either one falls
		/// outside 0..1, the true minimum involves an endpoint, so the four endpoint-to-other
		/// distances are compared instead. The same path is taken when ClosestParams returns false.
		/// </summary>
		public static double LineSegment(Line3d lin, Line3d seg) {
			double l1, l2;
			//	check for intersection first
			if (true == (lin.ClosestParams (seg, out l1, out l2))) {
				if (l1 >= 0 && l1 <= 1 && l2 >= 0 && l2 <= 1) {
					return lin.Eval (l1).Distance (seg.Eval (l2));
				}
			}
			return Calc.Min (
				lin.Distance (seg.Start),
				lin.Distance (seg.End),
				seg.Distance (lin.Start),
				seg.Distance (lin.End)
			);
		}
		/// <summary>
		/// Takes the minimum of LineSegment over the triangle's three edges.
		/// </summary>
		public static double TriangleLine(Triangle3d tri, Line3d lin) {
			var d1 = LineSegment(lin, new Line3d(tri.p1, tri.p2));
			var d2 = LineSegment(lin, new Line3d(tri.p2, tri.p3));
			var d3 = LineSegment(lin, new Line3d(tri.p3, tri.p1));
			return (Math.Min(d1, Math.Min(d2, d3)));
		}

		public static double SegmentSegment(Line3d seg1, Line3d seg2) {
			double l1, l2;
			//	check for intersection first
			if (true == (seg1.ClosestParams (seg2, out l1, out l2))) {
				if (l1 >= 0 && l1 <= 1 && l2 >= 0 && l2 <= 1) {
					return seg1.Eval (l1).Distance (seg2.Eval (l2));
				}
			}
			return Calc.Min (
				seg1.Distance (seg2.Start),
				seg1.Distance (seg2.End),
				seg2.Distance (seg1.Start),
				seg2.Distance (seg1.End)
			);
		}
	}
}
