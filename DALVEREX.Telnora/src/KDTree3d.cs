/*
 * Stores 3D positions in a kd-tree that splits on X, Y and Z in turn by depth, and answers
 * axis-aligned box queries. Nodes are added one at a time by a recursive insert that descends from
 * the root. The list constructor sends a shuffled copy of its input through that same path. A box
 * query first puts each pair of corner coordinates in order, then walks only the subtrees whose
 * side of each split can meet the box, appending matches to a caller's list.
 */
using System.Collections.Generic;

namespace DALVEREX.Telnora {

	/// <summary>
	/// 3D kd-tree of positions
	/// </summary>
	public class KDTree3d<T> where T : IPosition3d
	{
		// state
		private KDNode3d<T> root;
		/// <summary>
		/// Counts every inserted node, duplicates included, and Clear resets it to zero.
		/// </summary>
		private int size = 0;

		public KDTree3d()
		{}

		public KDTree3d(List<T> l)
		{
			// Shuffling a copy leaves the caller's list untouched and avoids the deep, list-like
			// tree that already sorted input would build.
			List<T> randomized = new List<T>(l);
			System.Random rnd = new System.Random();

			Calc.RandomShuffle(randomized, rnd);

			foreach (T t in randomized)
			{
				Insert(t);
			}
		}

		private KDNode3d<T> RecursiveInsert(ref T data, ref KDNode3d<T> node, int level)
		{
			if (node == null)
			{
				node = new KDNode3d<T>();
				node.Data = data;
				++size;

				if (root == null)
				{
					root = node;
				}
			}
			else
			{
				// The split axis comes from the level: 0 is X, 1 is Y and 2 is Z. Strictly smaller
				// coordinates go left and ties go right, which is why the range search also visits
				// the right side on equality.
				if ((level == 0 && data.X < node.Data.X) || (level == 1 && data.Y < node.Data.Y) || (level == 2 && data.Z < node.Data.Z))
				{
					node.Left = RecursiveInsert(ref data, ref node.Left, (level + 1) % 3);
				}
				else
				{
					node.Right = RecursiveInsert(ref data, ref node.Right, (level + 1) % 3);
				}
			}

			return node;
		}

		private void RecursiveGetRange(ref double x1, ref double y1, ref double z1, ref double x2, ref double y2, ref double z2, ref KDNode3d<T> node, ref List<T> res, int level)
		{
			if (node != null)
			{
				// The box test is inclusive on all six faces.
				if (x1 <= node.Data.X && node.Data.X <= x2 && y1 <= node.Data.Y && node.Data.Y <= y2 && z1 <= node.Data.Z && node.Data.Z <= z2)
					res.Add(node.Data);
				if (level == 0)
				{
					// The left subtree holds only values below the split, so it can match only
					// when x1 <= split. The right subtree holds values >= split, so it needs x2 >=
					// split. For example, a box with X in [5,8] at a node with X=3 skips the left
					// subtree.
					if (x1 <= node.Data.X)
					{
						RecursiveGetRange(ref x1, ref y1, ref z1, ref x2, ref y2, ref z2, ref node.Left, ref res, 1);
					}
					if (x2 >= node.Data.X)
					{
						RecursiveGetRange(ref x1, ref y1, ref z1, ref x2, ref y2, ref z2, ref node.Right, ref res, 1);
					}
				}
				else if (level == 1)
				{
					if (y1 <= node.Data.Y)
					{
						RecursiveGetRange(ref x1, ref y1, ref z1, ref x2, ref y2, ref z2, ref node.Left, ref res, 2);
					}
					if (y2 >= node.Data.Y)
					{
						RecursiveGetRange(ref x1, ref y1, ref z1, ref x2, ref y2, ref z2, ref node.Right, ref res, 2);
					}
				}
				else
				{
					if (z1 <= node.Data.Z)
					{
						RecursiveGetRange(ref x1, ref y1, ref z1, ref x2, ref y2, ref z2, ref node.Left, ref res, 0);
					}
					if (z2 >= node.Data.Z)
					{
						RecursiveGetRange(ref x1, ref y1, ref z1, ref x2, ref y2, ref z2, ref node.Right, ref res, 0);
					}
				}
			}
		}

		/// <summary>
		/// Matches are appended, so anything already in the caller's list stays.
		/// </summary>
		public void GetRange(double x1, double y1, double z1, double x2, double y2, double z2, ref List<T> res)
		{
			// Swapping lets callers give opposite corners in any order; for example, x1=8 and x2=5
			// becomes 5..8.
			if (x1 > x2)
			{
				double t = x1;
				x1 = x2;
				x2 = t;
			}
			if (y1 > y2)
			{
				double t = y1;
				y1 = y2;
				y2 = t;
			}
			if (z1 > z2)
			{
				double t = z1;
				z1 = z2;
				z2 = t;
			}
			RecursiveGetRange(ref x1, ref y1, ref z1, ref x2, ref y2, ref z2, ref root, ref res, 0);
		}

		public List<T> GetRange(Extents3d extents)
		{
			List<T> res = new List<T>();
			GetRange(extents.MinPoint.X, extents.MinPoint.Y, extents.MinPoint.Z, extents.MaxPoint.X, extents.MaxPoint.Y, extents.MaxPoint.Z, ref res);
			return res;
		}

		public KDNode3d<T> Insert(T data)
		{
			return RecursiveInsert(ref data, ref root, 0);
		}

		public void Clear()
		{
			size = 0;
			root = null;
		}

		public int Count
		{
			get { return size; }
		}
	}

	public class KDNode3d<T> where T : IPosition3d
	{
		// state
		public T Data;
		public KDNode3d<T> Left;
		public KDNode3d<T> Right;
	}
}
