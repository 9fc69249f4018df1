/*
 * Builds the Minkowski sum of polygon A with the point reflection of B by convolution. Compute
 * splits both into y-monotone pieces and convolves each pair. For each pair, ConvolveMonotone
 * places edges of one piece at the convex vertices of the other, splits those segments where they
 * cross, merges equal endpoints into a graph and traces one face. The output holds one outline per
 * pair of pieces; the outlines are not merged.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	public class Convolve2d
	{
		/// <summary>
		/// OrgIdx is the edge's index in its own polygon, which is also its start vertex index.
		/// DX/DY is the straight start-to-end delta, so bulges are not carried into segments.
		/// </summary>
		private class MinkEdge
		{
			public bool Primary;		// In A or B
			public double Angle;		// Edge angle
			public double DX;				// Delta edge x
			public double DY;				// Delta edge y
			public int OrgIdx;			// Original index to identify edge

			public override string ToString()
			{
				string s = "";
				if (Primary) s = "A"; else s = "B";
				s += OrgIdx.ToString();
				s += "[" + Angle.ToString() + "]";
				return (s);
			}
		}

		/// <summary>
		/// Edges holds both incoming and outgoing edges at this point. Outgoing tells them apart by
		/// comparing the node reference with Start.
		/// </summary>
		internal class TravNode
		{
			public Point2d Pos;
			public LinkList<TravEdge> Edges = new LinkList<TravEdge>();

			public override string ToString()
			{
				return (Pos.ToString() + " [" + Edges.Count + "]");
			}

		}

		internal class TravEdge
		{
			public Line2d Line;
			public TravNode Start, End;

			public bool Outgoing(TravNode fromnode)
			{
				if (fromnode == Start) return (true);
				else return (false);
			}
		}

		/// <summary>
		/// True when the turn from v1 to v2 and the turn from v2 to v3 have opposite signs. Two
		/// straight turns both give 0, which also meets dv1 == -dv2.
		/// </summary>
		private bool IsTurningPoint(Poly2d pol, int idx)
		{
			Vector2d v1 = (Point2d)pol[idx] - (Point2d)pol[Calc.Mod(idx - 1, pol.NodeCount)];
			Vector2d v2 = (Point2d)pol[Calc.Mod(idx + 1, pol.NodeCount)] - (Point2d)pol[idx];
			Vector2d v3 = (Point2d)pol[Calc.Mod(idx + 2, pol.NodeCount)] - (Point2d)pol[Calc.Mod(idx + 1, pol.NodeCount)];
			int dv1 = Math.Sign(v1.DiffrentialAngle(v2));
			int dv2 = Math.Sign(v2.DiffrentialAngle(v3));
			if (dv1 == -dv2)
				return (true);	// Sign changed
			else return (false);
		}

		private Poly2d NegatePoly(Poly2d p)
		{
			Poly2d outp = new Poly2d();
			foreach (PolyPoint2d pp in p.Points)
			{
				// Negating both coordinates is a 180° rotation, which keeps the winding, so each
				// bulge stays valid unchanged.
				outp.Add(-pp.x, -pp.y, pp.Bulge);
			}
			outp.Closed = true;

			return (outp);
		}

		public List<Poly2d> Compute(Poly2d A, Poly2d B)
		{
			List<Poly2d> amono = new List<Poly2d>();
			List<Poly2d> bmono = new List<Poly2d>();
			List<Poly2d> aout = new List<Poly2d>();

			// Convert A to +, B to - so we get clockwise motions
			B = NegatePoly(B);

			// Get each object as monotonically y xon contour
			GetMonotonePieces(A, B, amono, bmono);

			// Convolve (minkowski)
			foreach (Poly2d p1 in amono)
			{
				// With m pieces of A and n of B, the list ends with m*n polygons.
				foreach (Poly2d p2 in bmono)
				{
					Poly2d pout = ConvolveMonotone(p1, p2);
					aout.Add(pout);
				}
			}

			// Stash it
			return (aout);
		}

		private static void GetMonotonePieces(Poly2d ain, Poly2d bin, List<Poly2d> amono, List<Poly2d> bmono)
		{
			// Create monotone curve
			Decompose2d decomp = new Decompose2d();
			Region2d r = new Region2d();
			r.Add(ain);
			Region2d rout = decomp.YMonotonePieces(r);

			amono.AddRange(rout.Polys);

			r.Clear();
			r.Add(bin);
			rout = decomp.YMonotonePieces(r);

			bmono.AddRange(rout.Polys);
		}

		private List<MinkEdge> CreateEdgeList(Poly2d a, Poly2d b)
		{
			int cnt;

			List<MinkEdge> edges = new List<MinkEdge>();

			// Add poly a
			cnt = 0;
			foreach (Arc2d arc in a)
			{
				MinkEdge me = new MinkEdge();
				me.Angle = arc.Start.Angle(arc.End);
				me.Primary = true;
				me.OrgIdx = cnt++;
				me.DX = arc.End.x - arc.Start.x;
				me.DY = arc.End.y - arc.Start.y;
				edges.Add(me);
			}

			// Add poly b
			cnt = 0;
			foreach (Arc2d arc in b)
			{
				MinkEdge me = new MinkEdge();
				me.Angle = arc.Start.Angle(arc.End);
				me.Primary = false;
				me.OrgIdx = cnt++;
				me.DX = arc.End.x - arc.Start.x;
				me.DY = arc.End.y - arc.Start.y;
				edges.Add(me);
			}

			// Sort
			edges.Sort(delegate(MinkEdge ae, MinkEdge be)
			{
				return ae.Angle.CompareTo(be.Angle);
			});

			return (edges);
		}

		// Input is separated into monotone pieces, so this
		// inner method can assume so.
		private Poly2d ConvolveMonotone(Poly2d a, Poly2d b)
		{
			// Poly A is primary
			// Poly B is secondary, etc.

			// Construct edge angle list and get sorted
			List<MinkEdge> edges = CreateEdgeList(a, b);

			// Run edges through plane sweep to get arrangement
			// faces, edges and nodes. Initialize by going through each pair of A-B edges
			PlaneSweep2d sweep = new PlaneSweep2d();
			// sweepid and lines.Count both start at 0 and advance together. A sweep id is
			// therefore also the index of its segment in lines, which the sort and the split below
			// depend on.
			List<Line2d> lines = new List<Line2d>(); int lcnt = 0;
			GetSlideSegs(a, b, edges, true, sweep, lines, ref lcnt);
			GetSlideSegs(b, a, edges, false, sweep, lines, ref lcnt);

			// Resolve intersections
			double eps = 0.000001;
			List<PlaneSweepIntersection> result = new List<PlaneSweepIntersection>();
			List<Line2d> splitted = new List<Line2d>();
			sweep.Sweep(new PlaneSweepDelegate(this.PlaneSweepCallback), ref result);

			// The callback stores each crossing once for each segment. Sorting by ID1, then by
			// parameter along that segment, lists every segment's split points in order.
			result.Sort(delegate(PlaneSweepIntersection ai, PlaneSweepIntersection bi)
			{
				if (ai.ID1 != bi.ID1)
					return (ai.ID1.CompareTo(bi.ID1));
				else
				{
					return (lines[ai.ID1].Param(ai.Point).CompareTo(lines[bi.ID1].Param(bi.Point)));
				}
			});

			// Create resulting set of edges:
			int scnt = lines.Count;
			int resi = 0;
			int q;
			Line2d sl;
			// Walks the segments in id order in step with the sorted results, cutting each segment
			// at its points and dropping pieces of 1e-6 or less. Example: (0,0)–(4,0) with
			// crossings at x=1 and x=3 gives three pieces.
			for (q = 0; q < scnt; q++)
			{
				sl = lines[q];
				Point2d prevpt = sl.Start;
				while (resi < result.Count && result[resi].ID1 == q)
				{
					if (prevpt.Distance(result[resi].Point) > eps)
						splitted.Add(new Line2d(prevpt, result[resi].Point));
					prevpt = result[resi].Point;
					resi++;
				}

				if (prevpt.Distance(sl.End) > eps)
					splitted.Add(new Line2d(prevpt, sl.End));
			}

			// Traverse graph
			LinkList<TravNode> nodes = CreateTraversal(splitted);

			// Trace face
			TravNode start = (TravNode)nodes.First.Data;
			Poly2d pout;
			TravNode startnode = start;
			TravEdge first = null;
			// The trace starts at the first node in sorted order, leaving it by its outgoing edge
			// with the smallest angle.
			foreach (TravEdge e in start.Edges)
			{
				if (e.Outgoing(start))
				{
					if (first == null)
						first = e;
					else
					{
						if (e.Line.Angle < first.Line.Angle)
							first = e;
					}
				}
			}

			if (first == null)
				throw (new Exception("Unable to find start edge of contour"));

			pout = TracePoly(nodes, startnode, first);

			return (pout);
		}

		private bool IsReflex(Poly2d pol, int idx)
		{
			// Any result other than Side.Right counts as reflex, including a vertex on the line
			// through its neighbours.
			return (pol[idx].Side(pol[idx - 1], pol[idx + 1], 0) != Side.Right);
		}

		// Get sliding segments
		private void GetSlideSegs(Poly2d a, Poly2d b, List<MinkEdge> edges, bool prim, PlaneSweep2d sweep, List<Line2d> lines, ref int sweepid)
		{
			for (int i = 0; i < edges.Count; i++)
			{
				MinkEdge cur = edges[i];
				if (cur.Primary == prim)
				{
					// First find vertex edge determines corner
					int v = ((cur.OrgIdx) + 1) % a.NodeCount;

					// Test for reflex -- possibly inefficiant, but handles edge cases
					if (IsReflex(a, v) == true) continue; // No segments for reflex vertices

					// Now find segments starting with b start vertices
					int e = i;
					// Walks the angle-sorted list cyclically from cur until it reaches the edge of
					// a that leaves v. Each edge of b met on the way lies in the direction range
					// between a's edges into and out of v. Each such edge is copied to start at av
					// plus b's start vertex.
					Point2d av = a.Points[v];
					do
					{
						MinkEdge oe = edges[e];
						// In a do-while, continue jumps to the condition, so e still advances; on
						// the first pass this steps past cur itself.
						if (oe.Primary == prim) continue;

						Point2d bv = b.Points[oe.OrgIdx];
						Line2d ln = new Line2d(av.x + bv.x, av.y + bv.y, av.x + bv.x + oe.DX, av.y + bv.y + oe.DY);

						// Stash for -- 
						sweep.Add(ln, sweepid++);
						lines.Add(ln);
					}
					while (edges[e = ((e + 1) % edges.Count)].Primary != prim || edges[e].OrgIdx != v);
				}
			}
		}

		// When plane sweep finds intersections...
		internal PlaneSweepResult PlaneSweepCallback(IExtents2d o1, IExtents2d o2, int id1, int id2, ref List<PlaneSweepIntersection> result)
		{
			// Check for overlap
			Line2d l1 = o1 as Line2d;
			Line2d l2 = o2 as Line2d;
			// Segments joined end to start exactly are neighbours in the chain, not crossings.
			if (l1.Y2 == l2.Y1 && l1.X2 == l2.X1)
				return (PlaneSweepResult.NoIntersectionsFound);
			else if (l2.Y2 == l1.Y1 && l2.X2 == l1.X1)
				return (PlaneSweepResult.NoIntersectionsFound);

			Point2d it;
			if (Intersect2d.SegmentSegment(l1, l2, out it))
			{
				result.Add(new PlaneSweepIntersection(it, id1, id2));
				result.Add(new PlaneSweepIntersection(it, id2, id1));
				return (PlaneSweepResult.IntersectionsFound);
			}
			else
			{
				return (PlaneSweepResult.NoIntersectionsFound);
			}
		}

		private LinkList<TravNode> CreateTraversal(List<Line2d> splitted)
		{
			LinkList<TravNode> nodes = new LinkList<TravNode>();

			// Create node/edge list
			foreach (Line2d l in splitted)
			{
				TravNode tn1 = new TravNode();
				TravNode tn2 = new TravNode();
				TravEdge te = new TravEdge();
				te.End = tn2;
				te.Start = tn1;
				te.Line = l;
				tn1.Edges.AddLast(te);
				tn2.Edges.AddLast(te);
				tn1.Pos = l.Start;
				tn2.Pos = l.End;
				nodes.AddLast(tn1);
				nodes.AddLast(tn2);
			}

			// Sort points
			nodes.Sort(delegate(TravNode na, TravNode nb)
			{
				return (na.Pos.CompareTo(nb.Pos));
			});

			// Merge points - make sure all coincident points have the same object
			double yeps = 0.000000001;
			LinkListNode<TravNode> it, it2;
			double blim;
			it = nodes.First;
			while (it != null)
			{
				blim = it.Data.Pos.y + yeps;
				it2 = it.Next;
				// The inner scan stops at the first node more than yeps higher in y, so it depends
				// on the sort grouping nodes by y. Nodes within 1e-6 are folded into it: their
				// edges are redirected and moved over.
				while (it2 != null && it2.Data.Pos.y < blim)
				{
					if (it2.Data.Pos.SquaredDistance(it.Data.Pos) < 0.000000000001)
					{
						// Coincide, merge 
						foreach (TravEdge te in it2.Data.Edges)
						{
							if (te.Outgoing(it2.Data))
								te.Start = it.Data;
							else
								te.End = it.Data;
							it.Data.Edges.AddLast(te);
						}

						it2 = nodes.Erase(it2);
					}
					else
						it2 = it2.Next;
				}

				it = it.Next;
			}

			// Sort edges in each node by angle
			it = nodes.First;
			while (it != null)
			{
				// Edges are ordered by the direction in which they leave the node, with incoming
				// edges reversed. A node with two edges needs no sort, because the cyclic next
				// edge is simply the other one.
				if (it.Data.Edges.Count > 2)
				{
					it.Data.Edges.Sort(delegate(TravEdge ea, TravEdge eb)
					{
						double aa, ba;
						if (ea.Outgoing(it.Data)) aa = ea.Line.Angle;
						else aa = ea.Line.End.Angle(ea.Line.Start);
						if (eb.Outgoing(it.Data)) ba = eb.Line.Angle;
						else ba = eb.Line.End.Angle(eb.Line.Start);

						return (aa.CompareTo(ba));
					});
				}

				it = it.Next;
			}

			return (nodes);
		}

		private Poly2d TracePoly(LinkList<TravNode> nodes, TravNode startnode, TravEdge lastedge)
		{
			Poly2d pout = new Poly2d();

			pout.Add(lastedge.Line);

			while (true)
			{
				TravNode curnode = (TravNode)lastedge.End;
				LinkListNode<TravEdge> lineedge = curnode.Edges.Find(lastedge);
				LinkListNode<TravEdge> nextedge = lineedge;

				if (lineedge == null)
					throw (new Exception("Convolution error"));

				// Steps cyclically from the arriving edge to the next edge in angle order that
				// leaves this node. Returning to the arriving edge means the node has no outgoing
				// edge, and the method throws.
				while (true)
				{
					nextedge = nextedge.Next;
					if (nextedge == null) nextedge = curnode.Edges.First;
					if (nextedge == lineedge)
					{
						throw (new Exception("Failed to traverse contour"));
					}

					if (((TravEdge)nextedge.Data).Outgoing(curnode))
					{
						lastedge = nextedge.Data;
						break;
					}
				}

				pout.Add(((TravEdge)lastedge).Line);

				if (((TravEdge)lastedge).End == startnode)
				{
					// We are done with face trace
					break;
				}
			}

			pout.Pop();

			pout.Closed = true;

			return (pout);
		}
	}
}
