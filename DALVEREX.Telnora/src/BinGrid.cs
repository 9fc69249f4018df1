using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	/// <summary>
	/// Occupancy grid stored as two shorts per cell: index 2*(y*w+x) holds the X run value and the
	/// next slot the Y run value. A value of -1 in both marks an occupied cell; any value of zero
	/// or more is free.
	/// </summary>
	public class BinGrid
	{
		public double gridsize = 1.0;
		private int h = 0;
		private int w = 0;
		private int dx = 0;
		private int dy = 0;
		private short[] grid = null;

		public BinGrid(int width, int height, int dx, int dy, double gridsize)
		{
			this.gridsize = gridsize;

			w = width;
			h = height;
			this.dx = dx;
			this.dy = dy;

			// Two shorts per cell, so a 4x3 grid allocates 24 entries.
			grid = new short[w * h * 2];

			for (int l = 0; l < grid.Length; l++)
				grid[l] = 0;
		}

		public BinGrid(BinGrid g)
		{
			gridsize = g.gridsize;
			w = g.w;
			h = g.h;
			dx = g.dx;
			dy = g.dy;
			grid = new short[w * h * 2];
			for (int a = 0; a < grid.Length; a++) grid[a] = g.grid[a];
		}

		public BinGrid(SpanGrid sgrid, double gridsize)
		{
			this.gridsize = gridsize;

			// Calc width, height
			double ww = sgrid.Width * sgrid.Gridsize;
			double hh = sgrid.Height * sgrid.Gridsize;

			// Calc num cells
			int xc = (int)Math.Floor((ww - 0.000000001) / (gridsize));
			int yc = (int)Math.Floor((hh - 0.000000001) / (gridsize));

			// Create visibility grid with 1 cell padding on each side
			w = xc + 2;
			h = yc + 2;
			dx = (int)(sgrid.Pos.X * sgrid.Gridsize / gridsize);
			dy = (int)(sgrid.Pos.Y * sgrid.Gridsize / gridsize);

			grid = new short[w * h * 2];

			// Intialize visibility grid
			int o = 0;
			while (o < grid.Length)
			{
				grid[o] = 0;
				o++;
			}

			// Render spans into grid
			o = 0;
			while (o < sgrid.Height)
			{
				int cnt = sgrid.Count(o);
				int i = 0;
				while (i < cnt)
				{
					SpanGrid.Interval intrv = sgrid.GetInterval(o, i);
					double wx1 = 0, wy1 = 0;
					double wx2 = 0, wy2 = 0;
					int bx1 = 0, by1 = 0;
					int bx2 = 0, by2 = 0;
					sgrid.GridToWorld(intrv.x1, o, out wx1, out wy1);
					// The far corner uses x2+1 and o+1 so the whole span cell is covered, then its
					// row in this grid is marked as well if it lands on a different row.
					sgrid.GridToWorld(intrv.x2 + 1, o + 1, out wx2, out wy2);
					WorldToGrid(wx1, wy1, out bx1, out by1);
					WorldToGrid(wx2, wy2, out bx2, out by2);
					Insert(by1, bx1, bx2);
					if (by2 != by1)
						Insert(by2, bx1, bx2);

					i++;
				}

				o++;
			}
		}

		public BinGrid(SpanGrid sgrid)
		{
			gridsize = sgrid.Gridsize;

			// Calc num cells
			int xc = sgrid.Width;
			int yc = sgrid.Height;

			// Create visibility grid
			w = xc;
			h = yc;
			dx = sgrid.Pos.X;
			dy = sgrid.Pos.Y;

			grid = new short[w * h * 2];

			// Intialize visibility grid
			int o = 0;
			while (o < grid.Length)
			{
				grid[o] = 0;
				o++;
			}

			// Render spans into grid
			o = 0;
			while (o < sgrid.Height)
			{
				int cnt = sgrid.Count(o);
				int i = 0;
				while (i < cnt)
				{
					SpanGrid.Interval intrv = sgrid.GetInterval(o, i);
					Insert(o, intrv.x1, intrv.x2);

					i++;
				}

				o++;
			}
		}

		public void Set(int x, int y)
		{
			// Occupied cells get -1 in both halves; the rectangle walks treat any negative value
			// as blocked and never overwrite it.
			grid[2 * (y * w + x)] = -1;
			grid[2 * (y * w + x) + 1] = -1;
		}

		public bool Get(int x, int y)
		{
			return (GetX(x, y) == -1);
		}

		public void SetX(int x, int y, short val)
		{
			grid[2 * (y * w + x)] = val;
		}

		public void SetY(int x, int y, short val)
		{
			grid[2 * (y * w + x) + 1] = val;
		}

		public short GetX(int x, int y)
		{
			return (grid[2 * (y * w + x)]);
		}

		public short GetY(int x, int y)
		{
			return (grid[2 * (y * w + x) + 1]);
		}


		public void Insert(int y, int x1, int x2)
		{
			// Endpoints may come in either order; the range is inclusive at both ends.
			if (x1 > x2)
				Calc.Swap<int>(ref x1, ref x2);
			for (int i = x1; i <= x2; i++)
			{
				Set(i, y); // Keep it simple - just set the goods
			}
		}

		/// <summary>
		/// Copies only occupied cells of g, shifted by dx,dy, and clips anything that falls outside
		/// this grid.
		/// </summary>
		public void Insert(BinGrid g, int dx, int dy)
		{
			for (int i = 0; i < g.Height(); i++)
			{
				for (int l = 0; l < g.Width(); l++)
				{
					int v = g.GetX(l, i);
					if (v >= 0) continue;
					if (l + dx >= w || l + dx < 0) continue;
					if (i + dy >= h || i + dy < 0) continue;
					Set(l + dx, i + dy);
				}
			}
		}

		public int Width()
		{
			return w;
		}

		public int Height()
		{
			return h;
		}

		public int DX()
		{
			return dx;
		}

		public int DY()
		{
			return dy;
		}

		// Grid to world coordinates
		public void GridToWorld(int gx, int gy, out double wx, out double wy)
		{
			wx = gx * gridsize + dx * gridsize;
			wy = gy * gridsize + dy * gridsize;  // Map coordinates are +y up, grid coordinates +y down
		}

		// World to grid coordinates
		public void WorldToGrid(double wx, double wy, out int gx, out int gy)
		{
			// Grid coordinates +y down
			gx = (int)(wx / gridsize - dx);
			gy = (int)(wy / gridsize - dy);
		}

		/// <summary>
		/// Finds the free axis-aligned rectangle of largest cell area. Free cells are overwritten
		/// with run lengths, so the grid no longer holds plain zeros afterwards; occupied cells
		/// stay -1.
		/// </summary>
		public Extents2d LargestRectangle()
		{
			int x = 0;

			// Y-walk to find longest height
			while (x < Width())
			{
				int dy = 0;
				int y = 0;
				while (y < Height())
				{
					dy++;
					if (GetY(x, y) >= 0)
						SetY(x, y, (short)dy);
					else dy = 0;
					y++;
				}

				x++;
			}

			// X-walk to find best width and fill in area
			int best = -1;
			int bestw = -1;
			int besth = -1;

			int bestx = -1;
			int besty = -1;

			int y2 = 0;
			while (y2 < Height())
			{
				// X walk to find best width for y coordinate
				int dx = 0;
				x = Width() - 1;
				// X run is counted right to left, so each free cell stores the free width from it
				// to the right edge of its row.
				while (x >= 0)
				{
					dx++;
					if (GetY(x, y2) >= 0)
						SetX(x, y2, (short)dx);
					else dx = 0;
					x--;
				}

				// Next we check all rectangles with inflection points as
				// a corner, we must do extra bird walking to calculate
				// if the max area is set (but it shouldn't be expensive)
				x = 0;
				while (x < Width())
				{
					int rw = GetX(x, y2);
					int rh = GetY(x, y2);

					// Skips a corner whose full run-length box cannot beat the current best area.
					if (rw >= 0 && rh >= 0 && rw * rh > best)
					{
						if (GetRectangle(rw, rh, x, y2, ref best, ref bestw, ref besth))
						{
							bestx = x;
							besty = y2;
						}
					}

					x++;
				}

				// Move up to next y walk
				y2++;
			}

			// best stays -1 only when no free cell was found; an empty Extents2d is returned.
			if (best < 0) // Bestw * besth == -1
				return new Extents2d();

			// Convert to world and fill in stuff
			double wx1, wy1;
			// besty+1 is used because the rectangle spans rows besty-besth+1 to besty, and its
			// world top edge sits one row past besty.
			GridToWorld(bestx, besty + 1, out wx1, out wy1);

			return new Extents2d(wx1, wy1, wx1 + bestw * gridsize, wy1 - (besth * gridsize));
		}

		/// <summary>
		/// From corner (x,y), steps back through earlier rows, narrowing the width to the smallest
		/// X run met, and keeps the tallest-width product. Returns true only when it beats the
		/// caller's best, which is updated through the ref arguments.
		/// </summary>
		private bool GetRectangle(int w, int h, int x, int y, ref int best, ref int bestw, ref int besth)
		{
			int hbest = -1;
			int hbestw = -1;
			int hbesth = -1;
			// Starting at j=0 means a single-row rectangle (height 1) is recorded here too.
			for (int j = 0; j < h; j++)
			{
				// Move down
				w = Math.Min(w, GetX(x, y - j));

				if ((j + 1) * w > hbest)
				{
					hbestw = w;
					hbesth = j + 1;
					hbest = hbesth * hbestw;
				}

				// Stops early once even the full remaining height at the current width cannot beat
				// either best.
				if (w * h < best || w * h < hbest)
				{
					break;
				}
			}

			if (hbest > best)
			{
				best = hbest;
				bestw = hbestw;
				besth = hbesth;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same search as GetRectangle, but a rectangle's shorter side puts it in a size class (0,
		/// 1 or 2 from size1..size3) and a candidate may not fall below the class of the current
		/// best.
		/// </summary>
		private bool GetRectangleInventory(int w, int h, int x, int y, ref int best, ref int bestw, ref int besth, int size1, int size2, int size3)
		{
			int hbest = -1;
			int hbestw = -1;
			int hbesth = -1;
			int hbestl = -1;
			int cursl = Math.Min(besth, bestw);

			int currsid = 0;
			if (Math.Abs(cursl - size3) < 0.000000001 || cursl > size3) // Size 3
				currsid = 2;
			else if (Math.Abs(cursl - size2) < 0.000000001 || cursl > size2) // Size 2
				currsid = 1;
			else currsid = 0;							// Size 1

			for (int j = 0; j < h; j++)
			{
				// Move down
				w = Math.Min(w, GetX(x, y - j));

				// Narrower than the smallest allowed size: no taller rectangle from here can
				// qualify.
				if (w < size1) break;

				cursl = Math.Min(w, j + 1);
				int hsid = 0;
				if (Math.Abs(cursl - size3) < 0.000000001 || cursl > size3) // Size 3
					hsid = 2;
				else if (Math.Abs(cursl - size2) < 0.000000001 || cursl > size2) // Size 2
					hsid = 1;
				else hsid = 0;							// Size 1

				if (hsid >= currsid && hsid >= hbestl && j + 1 >= size1 && (j + 1) * w > hbest)
				{
					hbestw = w;
					hbesth = j + 1;
					hbest = hbesth * hbestw;
					hbestl = hsid;
				}

				if (w * h < best || w * h < hbest)
				{
					break;
				}
			}

			if (hbest > best && hbestl >= currsid)
			{
				best = hbest;
				bestw = hbestw;
				besth = hbesth;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Grows each side of rect in turn until it bumps into bumppolys; each step uses the
		/// already-grown rectangle, so the order bottom, top, right, left matters.
		/// </summary>
		public static Extents2d ExpandRectangle(Extents2d rect, List<Poly2d> bumppolys, double gridsize)
		{
			double jumprad = 1 * 3 * gridsize;

			List<Poly2d> apolys = new List<Poly2d>();

			double dist;

			apolys.Add(rect.ToPoly());

			// Test bottom
			Extents2d rectangle = new Extents2d(rect);
			rectangle.Offset(jumprad * 1.1);
			dist = BumpDistance.Distance(apolys, bumppolys, 4.71238898038469, jumprad, null);
			rect.Bottom = rect.Bottom - dist;

			apolys[0] = rect.ToPoly();

			// Test top
			dist = BumpDistance.Distance(apolys, bumppolys, Calc.HalfPI, jumprad, null);
			rect.Top = rect.Top + dist;

			apolys[0] = rect.ToPoly();

			// Test right
			dist = BumpDistance.Distance(apolys, bumppolys, 0, jumprad, null);
			rect.Right = rect.Right + dist;

			apolys[0] = rect.ToPoly();

			// Test left
			dist = BumpDistance.Distance(apolys, bumppolys, Calc.PI, jumprad, null);
			rect.Left = rect.Left - dist;

			return new Extents2d(rect);
		}

		/// <summary>
		/// Repeatedly takes the best rectangle under the size-class rules, records it and marks its
		/// cells occupied, until none of at least size1 cells remains. The grid is consumed in the
		/// process.
		/// </summary>
		public List<Extents2d> NestRectangles(double size1d, double size2d, double size3d)
		{
			// Convert all sizes to grid
			int size1 = (int)(size1d / gridsize);
			int size2 = (int)(size2d / gridsize);
			int size3 = (int)(size3d / gridsize);

			List<Extents2d> grects = new List<Extents2d>();

			while (true)
			{
				// Y-walk to find longest height
				int x = 0;
				// Run lengths are recomputed each round because the previous round marked new
				// cells occupied.
				while (x < Width())
				{
					int dy = 0;
					int y = 0;
					while (y < Height())
					{
						dy++;
						if (GetY(x, y) >= 0)
							SetY(x, y, (short)dy);
						else dy = 0;
						y++;
					}

					x++;
				}

				// X-walk to find best width and fill in area
				int best = -1;
				int bestw = -1;
				int besth = -1;

				int bestx = -1;
				int besty = -1;

				int y2 = 0;

				while (y2 < Height())
				{
					// X walk to find best width for y coordinate
					int dx = 0;
					x = Width() - 1;
					while (x >= 0)
					{
						dx++;
						if (GetY(x, y2) >= 0)
							SetX(x, y2, (short)dx);
						else dx = 0;
						x--;
					}

					// Next we check all rectangles with inflection points as
					// a corner, we must do extra bird walking to calculate
					// if the max area is set (but it shouldn't be expensive)
					x = 0;
					while (x < Width())
					{
						int rw = GetX(x, y2);
						int rh = GetY(x, y2);

						if (rw >= size1 && rh >= size1 && rw * rh > best)
						{
							if (GetRectangleInventory(rw, rh, x, y2, ref best, ref bestw, ref besth, size1, size2, size3))
							{
								bestx = x;
								besty = y2;
							}
						}

						x++;
					}

					// Move up to next y walk
					y2++;
				}

				if (best < 0) // Bestw * besth == -1
				{
					break;
				}

				// Convert to world and fill in stuff
				double wx1, wy1;
				GridToWorld(bestx, besty + 1, out wx1, out wy1);
				grects.Add(new Extents2d(wx1, wy1, wx1 + bestw * gridsize, wy1 - (besth * gridsize)));

				// Mark off grids
				for (int i = 0; i < bestw; i++)
				{
					for (int l = 0; l < besth; l++)
						Set(i + bestx, besty - l);
				}
			}

			return grects;
		}
	}
}
