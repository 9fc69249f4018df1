/*
 * Computes a boolean combination of polygon sets. Add tags every edge with its set number. Compute
 * runs BSweep so that edges meet only at end points, then sweeps them again with winding counts so
 * the chosen BBoolType can decide which edges to keep. Join links the kept edges into polygons.
 */
namespace DALVEREX.Telnora {
using System;
using System.Collections.Generic;

public class Boolean2d {
	#region fields

	private List<Arc2d> arcs = new List<Arc2d>();
	private Extents2d  box = new Extents2d();
	private BBoolType BoolOp = null;

	public Boolean2dProgressDelegate Progress = null;
	public DrawArcDelegate DrawArc = null;

	/// <summary>
	/// Shared operation objects, passed to Compute to pick the operation.
	/// </summary>
	public static BBoolType BUnion = new BBoolUnion();
	public static BBoolType BIntersect = new BBoolIntersect();
	public static BBoolType BXor = new BBoolXOr();
	#endregion

	#region methods

	public Boolean2d() {

	}

	public void Add(Region2d r, int set) {
		for (int i = 0; i < r.Count;i++)
			Add(r[i],set);
	}

	/// <summary>
	/// The set number is stored in each edge's Tag, where AddToAel later reads it.
	/// </summary>
	public void Add(Poly2d pl, int set) {
		for (int i = 0; i < pl.EdgeCount; i++) {
			Arc2d a = pl.Arc(i);
			a.Tag = set;
			arcs.Add(a);
		}
	}

	public Region2d Compute(BBoolType op) {
		BoolOp = op;
		BSweep bs = new BSweep();
		for (int i = 0; i < arcs.Count;i++) 
			bs.Add(arcs[i]);
		// arcs is replaced by the split curves, and Sweep then replaces it again with the kept
		// ones.
		arcs = bs.Compute(Progress);
		Sweep();
		return Join();
	}

	private void Sweep() {
		LinkList<BNode> nodes = new LinkList<BNode>();
		foreach (Arc2d a in arcs) {
			BNode n1 = new BNode(a, true);
			BNode n2 = new BNode(a, false);
			LinkListNode<BNode> linkn1 = nodes.Insert(null, n1);
			LinkListNode<BNode> linkn2 = nodes.Insert(null, n2);
			n1.twin = linkn2;
			n2.twin = linkn1;
		}
		// Event order comes from the operation's comparer; each remove event erases the active
		// entry stored on its add twin.
		nodes.Sort(BoolOp.CompareBnode);
		LinkList<BNode> ael = new LinkList<BNode>();
		arcs.Clear();
		foreach (BNode n in nodes) {
			if (!n.addnode) {
				ael.Erase(n.twin.Data.ael);
				continue;
			}
			if (AddToAel(n, ael))
				arcs.Add(n.arc);
		}
	}

	private bool AddToAel(BNode n, LinkList<BNode> ael) {
		int sumall = 0;
		int sum1 = 0;
		int sum2 = 0;
		LinkListNode<BNode> row = ael.First;
		for (; row != null; row = row.Next) {
			if (n.CompareAel(row.Data) < 0) {
				break;
			}
			// Each active edge to the left counts +1 if it runs top to bottom and -1 otherwise;
			// sum1 counts set 0 only, and sum2 counts all other sets.
			sumall += row.Data.leftedge ? 1 : -1;
			if ((int)row.Data.arc.Tag == 0)
				sum1 += row.Data.leftedge ? 1 : -1;
			else if ((int)row.Data.arc.Tag != 0)
				sum2 += row.Data.leftedge ? 1 : -1;
		}
		n.ael = ael.Insert(row, n);
		// n stays in the active list whatever KeepEdge answers, so later edges still count it.
		return BoolOp.KeepEdge((int)n.arc.Tag, n.leftedge, sumall, sum1, sum2);
	}

	private Region2d Join() {
		Join2d join = new Join2d();
		foreach (Arc2d ar in arcs)
			join.Add(ar);
		// A first join with tolerance 0 closes what it can. Open results are joined again with
		// tolerance 0.001, and only closed polygons go through Normalize. Open ones are appended
		// after it.
		Region2d r =  join.Compute(0);


		join = new Join2d();
		Region2d re = new Region2d();
		for (int i = 0; i < r.Count; i++) {
			if (r[i].Closed)
				re.Add(new Poly2d(r[i]));
			else
				join.Add(new Poly2d(r[i]));
		}
		Region2d re2 = join.Compute(0.001);
		for (int i = 0; i < re2.Count; i++) {
			if (re2[i].Closed)
				re.Add(new Poly2d(re2[i]));
		}
		re.Normalize();
		for (int i = 0; i < re2.Count; i++) {
			if (!re2[i].Closed)
				re.Add(new Poly2d(re2[i]));
		}
		return re;		
	}

	#endregion
}
}
