/*
 * Represents one curve (Arc2d) as an event in a bottom-to-top sweep. The constructor orders the
 * end points into bot and top. CompareTo sorts add events by bot and remove events by top. GetX
 * gives the curve's x at a given height; CompareTo and CompareAel both use it to place curves left
 * to right. twin links the add and remove nodes of one curve, and ael holds the node's entry in
 * the active list.
 */
namespace DALVEREX.Telnora {
using System;

public class BNode: IComparable {
	public Arc2d arc;
	public Point2d bot;
	public Point2d top;
	public bool addnode;
	public bool leftedge = false;
	public int side;

	public LinkListNode<BNode> twin = null;
	public LinkListNode<BNode> ael = null;

	public BNode(Arc2d a, bool add) {
		addnode = add;
		bot = a.Start;
		top = a.End;
		// When Start sorts after End, the ends are swapped and leftedge is set, so leftedge
		// records that the curve runs from top to bottom.
		if (top.CompareTo(bot) < 0) {
			bot = a.End;
			top = a.Start;
			leftedge = true;
		}
	
		arc = a;
		// side is the sign GetX applies to the half-chord: 0 for lines and for curves with both
		// ends at one height, otherwise -1 or +1 from the direction and leftedge.
		if (arc.Direction == Direction.Linear)
			side = 0;
		else if (bot.y == top.y)		// for non linear (start, end) == (end, start)
			side = 0;					// bot, top are on the same y-level
		else if (leftedge && arc.Direction == Direction.CCW)
			side = - 1;
		else if (!leftedge && arc.Direction == Direction.CW)
			side = - 1;
		else
			side = 1;
	}
	
	public int CompareTo(object obj) {
		BNode b = (BNode)obj;
		Point2d pa = addnode ? bot : top;
		Point2d pb = b.addnode ? b.bot : b.top;
		int com;
	
		com = pa.CompareTo(pb);
		if (com != 0)
			return com;

		// At the same point a remove event sorts before an add event.
		if (addnode && !b.addnode)
			return 1;
		if (! addnode && b.addnode)
			return -1;
		// Two remove events at one point compare equal, so their relative order is left to
		// the sort.
		if (! addnode && ! b.addnode)
			return 0;

		// Two add events at one point are compared at the middle height of whichever curve has the
		// lower top; tops at y 4 and 6 over a shared bottom at y 0 give y = 2.
		double y = (b.top.y + b.bot.y) / 2;
		if (top.y < b.top.y) {
			y = (top.y + bot.y) / 2;
		}
		double x1 = GetX(y);
		double x2 = b.GetX(y);
		if (x1 < x2) {
			return -1;
		}
		if (x1 > x2) {
			return 1;
		}
		if (leftedge) {
			return -1;
		}
		return 1;
	}
	
	public double GetX(double y) {
		if (side == 0) {
			// linear
			double dx = arc.End.x - arc.Start.x;
			double dy = arc.End.y - arc.Start.y;
			if (dy == 0.0)
				return arc.Start.x + dx / 2.0;
			if (Math.Abs(y - arc.Start.y) <= 1e-9)
				return arc.Start.x;
			if (Math.Abs(y - arc.End.y) <= 1e-9)
				return arc.End.x;
			if (dx == 0.0)
				return arc.Start.x;
			// A line through (0,0) and (2,4) at y = 1 gives 1 / (4/2) + 0 = 0.5.
			return ((y - arc.Start.y) / (dy / dx)) + arc.Start.x;
		}
		if (Math.Abs(y - arc.Start.y) <= 1e-9)
			return arc.Start.x;
		if (Math.Abs(y - arc.End.y) <= 1e-9)
			return arc.End.x;

		double dis = Math.Abs(y - arc.Center.y);
		double rad = arc.Radius;
		if (dis >= rad)
			return arc.Center.x;	// points in the middle...

		// On a circle with centre (0,0) and radius 5, y = 3 gives a half-chord of 4, so x is 4 or
		// -4 depending on side.
		double xvalue = Math.Sqrt(rad * rad - dis * dis);
		return arc.Center.x + xvalue * side;
	}

	public int CompareAel(BNode b) {
		// A positive result means this node goes after b: it does when they share a bottom point,
		// or when b lies to the left at this node's bottom height.
		if (b.bot.CompareTo(bot) == 0)
			return 1;
		
		double x = b.GetX(bot.y);
		if (x < bot.x)
			return 1;
		
		return -1;
	}
	
}
}
