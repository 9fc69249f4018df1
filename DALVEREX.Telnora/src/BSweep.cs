/*
 * Splits a set of curves so that they meet only at end points. Add snaps each curve to a 1e-6 grid
 * and queues an add and a remove event for it. Compute sorts these events and walks them upward,
 * keeping an active list of curves whose remove event is still pending. Each new curve is first
 * cut at its circle's top or bottom point, then tested against every active curve. Any curve that
 * has to be cut is replaced by its two pieces, which Insert puts back into the sorted queue. The
 * surviving curves are returned once the queue is empty.
 */
namespace DALVEREX.Telnora {
using System;
using System.Collections.Generic;
using System.Windows.Forms;

public class BSweep {
	#region fields

	/// <summary>
	/// Box padding, set to 1/fixpnt + 1e-6 = 2e-6.
	/// </summary>
	private double fuzz;

	private LinkList<Arc2d> arcs = new LinkList<Arc2d>();
	private LinkList<BSweepNode> nodes = new LinkList<BSweepNode>();

	static double fixpnt = 1000000.0;

	#endregion

	#region inner structures

	/// <summary>
	/// Sweep event whose position is a corner of the padded box: an add node sits at (Left, Bottom)
	/// and a remove node at (Right, Top). Nodes sort by y, then x, with add before remove at one
	/// spot.
	/// </summary>
	class BSweepNode: IComparable {
		public double x, y;
		public Extents2d box;
		public bool addnode;

		public LinkListNode<Arc2d> arc;					// have to delete this one
		public LinkListNode<BSweepNode> twin = null;	// also insert this one
		public LinkListNode<BSweepNode> aeltwin = null;	// from ael....

		public BSweepNode(LinkListNode<Arc2d> a, bool add, LinkListNode<BSweepNode> _twin, double fuzz) {
			twin = _twin;
			addnode = add;
			arc = a;
			box = a.Data.Extents;
			box.Right += fuzz;
			box.Top += fuzz;
			if (addnode) {
				x = box.Left;
				y = box.Bottom;
			} else {
				x = box.Right;
				y = box.Top;
			}
		}

		public int CompareTo(object obj) {
			BSweepNode b = (BSweepNode)obj;
			if (y < b.y) {
				return -1;
			} else if (y > b.y) {
				return 1;
			} else if (x < b.x) {
				return -1;
			} else if (x > b.x) {
				return 1;
			} else if (addnode && ! b.addnode) {
				return -1;
			} else if (!addnode && b.addnode) {
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// IntersectOnA means a1's curve must be cut at the returned point, and IntersectOnB means a2's
	/// curve must be. A crossing sets both flags.
	/// </summary>
	[Flags]
	public enum BIntersectResult {
		IntersectOnA=0x0001,
		IntersectOnB=0x0002,
		NoIntersection=0x0004
	}

	#endregion

	#region methods

	public BSweep() {
		fuzz = 1.0 / fixpnt + 1e-6;
	}

	/// <summary>
	/// Rounds to the nearest multiple of 1/fixpnt, half away from zero: -2.0000007 becomes
	/// -2000000.7 - 0.5 = -2000001.2, truncated to -2000001, giving -2.000001.
	/// </summary>
	public static double Snap(double x) {
		return (Math.Truncate(x * fixpnt + (x < 0.0 ? (- 0.5) : 0.5))) / fixpnt;
	}
	
	public static void Snap(Point2d p) {
		p.x = Snap(p.x);
		p.y = Snap(p.y);
	}

  /// <summary>
  /// Compares the two points in whole grid units; the casts truncate toward zero.
  /// </summary>
  private bool IsEqual(Point2d a, Point2d b) {
		long ax = (long)(a.x * fixpnt);
		long ay = (long)(a.y * fixpnt);
		long bx = (long)(b.x * fixpnt);
		long by = (long)(b.y * fixpnt);
		return ax == bx && ay == by;
	}

	/// <summary>
	/// Works on a copy, so the caller's curve is not snapped. Curves that collapse to one grid
	/// point are dropped. Events are queued unsorted here and sorted in Compute.
	/// </summary>
	public void Add(Arc2d a) {
		Arc2d b = new Arc2d(a);
		b.Tag = a.Tag;
		Snap(b.Start);
		Snap(b.End);
		if (IsEqual(b.Start, b.End)) {
			return;
		} 
		LinkListNode<Arc2d> ls = arcs.Insert(null, b);
		LinkListNode<BSweepNode> n1 = nodes.Insert(null, new BSweepNode(ls, true, null, fuzz));
		LinkListNode<BSweepNode> n2 = nodes.Insert(null, new BSweepNode(ls, false, null, fuzz));

		n1.Data.twin = n2;
		n2.Data.twin = n1;
	}
	
	/// <summary>
	/// Keeps the queue sorted during Compute by linear search. The remove node's search starts
	/// after the add node, so a remove never precedes its own add.
	/// </summary>
	public void Insert(Arc2d arc) {
		LinkListNode<Arc2d> ls = arcs.Insert(null, arc);
		BSweepNode a1 = new BSweepNode(ls, true, null, fuzz);
		BSweepNode a2 = new BSweepNode(ls, false, null, fuzz);
		
		LinkListNode<BSweepNode> n1 = null, n2 = null, node = nodes.First;
		for (;node != null; node = node.Next) {
			if (a1.CompareTo(node.Data) < 0) {
				break;
			}
		}
		n1 = nodes.Insert(node, a1);
		node = n1.Next;
		for (;node != null; node = node.Next) {
			if (a2.CompareTo(node.Data) < 0) {
				break;
			}
		}
		n2 = nodes.Insert(node, a2);
		a1.twin = n2;
		a2.twin = n1;
	}

	#region intersect
	// check arc a1 with arc a2 (a2 insert into the row first)
	//
	private BIntersectResult Intersect(BSweepNode a1, BSweepNode a2, out Point2d pt) {
		// Only x extents are compared here, because the sweep order already brings the two boxes
		// together in y.
		pt = a1.arc.Data.Start;
		if (a1.box.Left > a2.box.Right || a1.box.Right < a2.box.Left)
			return BIntersectResult.NoIntersection;

		Arc2d arcOne = a1.arc.Data;
		Arc2d arcTwo = a2.arc.Data;

		// an arc can never intersect with its touching arc
		//
		if (!IsEqual(arcTwo.Start, arcOne.Start) && !IsEqual(arcTwo.Start, arcOne.End) && a1.box.Contains(arcTwo.Start)) {
			pt = arcOne.ClosestPoint(arcTwo.Start);
			Snap(pt);
			if (IsEqual(pt,arcTwo.Start)) {
				return BIntersectResult.IntersectOnA;
			}
		}
		if (!IsEqual(arcTwo.End, arcOne.Start) && !IsEqual(arcTwo.End, arcOne.End) && a1.box.Contains(arcTwo.End)) {
			pt = arcOne.ClosestPoint(arcTwo.End);
			Snap(pt);
			if (IsEqual(pt,arcTwo.End)) {
				return BIntersectResult.IntersectOnA;
			}
		}
		// no intersection if the end point of one arc is a starting point of another
		if (!IsEqual(arcOne.Start, arcTwo.Start) && !IsEqual(arcOne.Start, arcTwo.End) && a2.box.Contains(arcOne.Start)) {
			pt = arcTwo.ClosestPoint(arcOne.Start);
			Snap(pt);
			if (IsEqual(pt,arcOne.Start)) {
				return BIntersectResult.IntersectOnB;
			}
		}
		if (!IsEqual(arcOne.End, arcTwo.Start) && !IsEqual(arcOne.End, arcTwo.End) && a2.box.Contains(arcOne.End)) {
			pt = arcTwo.ClosestPoint(arcOne.End);
			Snap(pt);
			if (IsEqual(pt, arcOne.End)) {
				return BIntersectResult.IntersectOnB;
			}
		}
		Point2d pt2;
		// Only the first crossing point is used. If it lands on any end point, the case is treated
		// as no crossing, because end contacts are the checks above.
		int inum = Intersect2d.ArcArc(arcOne, arcTwo, out pt, out pt2);
		if (inum > 0) {
			Snap(pt);
			if (IsEqual(pt, arcOne.Start) || IsEqual(pt, arcOne.End) || IsEqual(pt,arcTwo.Start) || IsEqual(pt,arcTwo.End)) {
				return BIntersectResult.NoIntersection;
			}
			return BIntersectResult.IntersectOnA | BIntersectResult.IntersectOnB;
		}
		return BIntersectResult.NoIntersection;
	}

	public List<Arc2d> Compute(Boolean2dProgressDelegate progress) {
		List<Arc2d> ret = new List<Arc2d>();
		LinkList<BSweepNode> ael = new LinkList<BSweepNode>();
	
		nodes.Sort();
		int count = 0;
	
		while (nodes.Count > 0) {
		
			// Reports the number of remaining events once every 100 events.
			if (progress != null && count == 0) progress("Intersect", nodes.Count);
			count = (count+1) % 100;
		
			BSweepNode node = nodes.First.Data;
			nodes.Erase(nodes.First);

			// A remove event drops its curve from the active list through the entry stored by the
			// add event.
			if (!node.addnode) {
				ael.Erase(node.aeltwin);
			} else {
				// A curve cut at its top or bottom is not added; its pieces arrive later as new
				// events.
				if (MakeYMonotone(node)) {
					continue;
				}
			
				LinkListNode<BSweepNode> row = ael.First;
				bool addok = true;
				Point2d pt = Point2d.Origo;

				while (row != null) {
					BIntersectResult inum = Intersect(node, row.Data, out pt);
					if ((inum & BIntersectResult.NoIntersection) == BIntersectResult.NoIntersection) {
						row = row.Next;
						continue;
					}
					// The active curve is cut: its pending remove event and its stored curve are
					// deleted, its pieces are queued, and the loop goes on with the row returned
					// by Erase.
					if ((inum & BIntersectResult.IntersectOnB) == BIntersectResult.IntersectOnB) {
						nodes.Erase(row.Data.twin);
						arcs.Erase(row.Data.arc);
						Arc2d arc = row.Data.arc.Data;
						Arc2d a2d1 = Arc2d.CreateCSE(arc.Center, arc.Start, pt, arc.Direction);
						Arc2d a2d2 = Arc2d.CreateCSE(arc.Center, pt, arc.End, arc.Direction);
						a2d2.Tag = a2d1.Tag = arc.Tag;
						this.Insert(a2d1);
						this.Insert(a2d2);
						row = ael.Erase(row);
					}
					// The new curve is cut instead, so it never joins the active list, and testing
					// stops for this event.
					if ((inum & BIntersectResult.IntersectOnA) == BIntersectResult.IntersectOnA) {
						addok = false;
						nodes.Erase(node.twin);
						arcs.Erase(node.arc);
						Arc2d arc = node.arc.Data;
						Arc2d a2d1 = Arc2d.CreateCSE(arc.Center, arc.Start, pt, arc.Direction);
						Arc2d a2d2 = Arc2d.CreateCSE(arc.Center, pt, arc.End, arc.Direction);
						a2d2.Tag = a2d1.Tag = arc.Tag;
						this.Insert(a2d1);
						this.Insert(a2d2);
						break;
					}
				}// while (row)
				// The add node's entry is stored on the remove node, so that the remove event can
				// erase it.
				if (addok) {
					node.twin.Data.aeltwin = ael.Insert(null, node);
				}
			}
		} //while (nodes.Count)
	
		foreach (Arc2d a in arcs) {
			ret.Add(a);
		}
			
		return ret;
	}
	#endregion

	// for y-monotone processing
	//
	private bool MakeYMonotone(BSweepNode n) {
		Arc2d arc = n.arc.Data;

		if (arc.Direction == Direction.Linear)
			return false;
		// The circle's top and bottom points, snapped; with centre (0,0) and radius 2 these are
		// (0,2) and (0,-2).
		Point2d top = arc.Center;
		Point2d bot = arc.Center;

		top.y += arc.Radius;
		bot.y -= arc.Radius;
		Snap(top);
		Snap(bot);
		// insert points in the middle if the point is not in the start/end of the arc
		bool found = false;
		Point2d split = top;
		if (arc.IsCirclePointOnArc(top)) {
			split = top;
			if (!IsEqual(arc.Start, split) && !IsEqual(arc.End, split)) found = true;
		}
		if (!found && arc.IsCirclePointOnArc(bot)) {
			split = bot;
			if (!IsEqual(arc.Start, split) && !IsEqual(arc.End, split)) found = true;
		}
		// At most one cut is made per call, with top checked first; the pieces are checked again
		// when their own add events come up.
		if (found) {
			nodes.Erase(n.twin);
			arcs.Erase(n.arc);
	
			Arc2d a2d1 = Arc2d.CreateCSE(arc.Center, arc.Start, split, arc.Direction);
			Arc2d a2d2 = Arc2d.CreateCSE(arc.Center, split, arc.End, arc.Direction);
			a2d1.Tag = a2d2.Tag = arc.Tag;
			Insert(a2d1);
			Insert(a2d2);
			return true;
		}
		return false;		
	}
	
	/// <summary>
	/// Looks for n's twin among the pending events. It shows a message if a remove node's add twin
	/// is still queued, or if an add node's remove twin is absent.
	/// </summary>
	private void SanityCheck(BSweepNode n, string s) {
		foreach (BSweepNode bn in nodes) {
			if (bn == n) {
				continue;
			}
			if (bn == n.twin.Data && ! n.addnode) {
				MessageBox.Show(s + "  Error in nodes sorting add after del");
				return;
			} 
			if (bn == n.twin.Data && n.addnode) {
				return;
			}
		}
		if (n.addnode) {
			MessageBox.Show(s + "  Error in nodes sorting del node missing");
		}
	}
	#endregion
}
}
