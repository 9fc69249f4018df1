using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	/// <summary>
	/// 1D interval stabbing index (centered interval tree). Intervals are added first; Construct
	/// builds the tree, and Find lists the items whose closed interval holds a value.
	/// </summary>
	public class IntervalTree<T>
	{
		private class Entry
		{
			public T item;
			public double lo, hi;
		}

		private class Node
		{
			public double center;
			public Node left, right;
			// the intervals holding center, sorted by lo ascending and by hi descending
			public List<Entry> byLo, byHi;
		}

		private List<Entry> entries = new List<Entry>();
		private Node root = null;
		private bool built = false;

		/// <summary>
		/// Adds an item with its interval [lo, hi].
		/// </summary>
		public void Add(T item, double lo, double hi)
		{
			entries.Add(new Entry { item = item, lo = Math.Min(lo, hi), hi = Math.Max(lo, hi) });
			built = false;
		}

		/// <summary>
		/// Builds the tree from everything added so far.
		/// </summary>
		public void Construct()
		{
			root = Build(entries);
			built = true;
		}

		private static Node Build(List<Entry> list)
		{
			if (list.Count == 0)
				return null;
			// the median of the endpoints splits the intervals roughly in half
			List<double> ends = new List<double>();
			foreach (Entry e in list)
			{
				ends.Add(e.lo);
				ends.Add(e.hi);
			}
			ends.Sort();
			Node node = new Node();
			node.center = ends[ends.Count / 2];
			List<Entry> l = new List<Entry>(), r = new List<Entry>(), here = new List<Entry>();
			foreach (Entry e in list)
			{
				if (e.hi < node.center) l.Add(e);
				else if (e.lo > node.center) r.Add(e);
				else here.Add(e);
			}
			node.byLo = new List<Entry>(here);
			node.byLo.Sort((a, b) => a.lo.CompareTo(b.lo));
			node.byHi = new List<Entry>(here);
			node.byHi.Sort((a, b) => b.hi.CompareTo(a.hi));
			node.left = Build(l);
			node.right = Build(r);
			return node;
		}

		/// <summary>
		/// The items whose interval holds v (ends included). Builds the tree first if items were
		/// added since the last Construct.
		/// </summary>
		public List<T> Find(double v)
		{
			if (!built)
				Construct();
			List<T> res = new List<T>();
			Node node = root;
			while (node != null)
			{
				if (v < node.center)
				{
					foreach (Entry e in node.byLo)
					{
						if (e.lo > v) break;
						res.Add(e.item);
					}
					node = node.left;
				}
				else
				{
					foreach (Entry e in node.byHi)
					{
						if (e.hi < v) break;
						res.Add(e.item);
					}
					node = node.right;
				}
			}
			return res;
		}
	}
}
