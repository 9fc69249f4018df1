using System;
using System.Collections.Generic;
using System.Drawing;

namespace DALVEREX.Telnora
{
	/// <summary>
	/// Run-length raster: each row holds a list of filled spans of cells. Pos is the grid origin
	/// in cells, so cell (gx, gy) covers the world square from (Pos + g) * Gridsize.
	/// </summary>
	public class SpanGrid
	{
		/// <summary>
		/// A filled run of cells x1..x2 (both included) in one row.
		/// </summary>
		public class Interval
		{
			public int x1, x2;

			public Interval(int x1, int x2)
			{
				this.x1 = x1;
				this.x2 = x2;
			}
		}

		private List<Interval>[] rows;
		private int width;
		private double gridsize;
		private Point pos;

		public SpanGrid(Point pos, int width, int height, double gridsize)
		{
			this.pos = pos;
			this.width = width;
			this.gridsize = gridsize;
			rows = new List<Interval>[height];
			for (int i = 0; i < height; i++)
				rows[i] = new List<Interval>();
		}

		public int Width { get { return width; } }
		public int Height { get { return rows.Length; } }
		public double Gridsize { get { return gridsize; } }
		public Point Pos { get { return pos; } }

		/// <summary>
		/// Fills cells x1..x2 of row; spans that overlap or touch are merged, keeping the row
		/// sorted.
		/// </summary>
		public void Add(int row, int x1, int x2)
		{
			List<Interval> lst = rows[row];
			Interval n = new Interval(Math.Min(x1, x2), Math.Max(x1, x2));
			int i = 0;
			while (i < lst.Count && lst[i].x2 + 1 < n.x1) i++;
			while (i < lst.Count && lst[i].x1 <= n.x2 + 1)
			{
				n.x1 = Math.Min(n.x1, lst[i].x1);
				n.x2 = Math.Max(n.x2, lst[i].x2);
				lst.RemoveAt(i);
			}
			lst.Insert(i, n);
		}

		/// <summary>
		/// Number of spans in row.
		/// </summary>
		public int Count(int row)
		{
			return rows[row].Count;
		}

		public Interval GetInterval(int row, int i)
		{
			return rows[row][i];
		}

		/// <summary>
		/// World coordinates of the lower left corner of cell (gx, gy).
		/// </summary>
		public void GridToWorld(int gx, int gy, out double wx, out double wy)
		{
			wx = (pos.X + gx) * gridsize;
			wy = (pos.Y + gy) * gridsize;
		}
	}
}
