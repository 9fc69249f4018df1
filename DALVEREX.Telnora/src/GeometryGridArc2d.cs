/*
 * Fixed xcnt × ycnt grid over a bounding box that buckets Arc2d edges for region queries. Add
 * stores each arc, with its extents, in the cells whose centres lie within Dist of the arc.
 * Collect gathers arcs from the cells an extents box covers and filters them by extents overlap.
 * It can also write each arc's stored extents into Arc2d.Tag, which PolyPoly2 reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVEREX.Telnora {
	public class GeometryGridArc2d {
		List<Pair<Extents2d, Arc2d>>[,] grid;
		Extents2d box;

		public Extents2d Extents => box;

		int xcnt = 0, ycnt = 0;
		double DX = 0, DY = 0, Dist = 0;

		List<Arc2d> all = new List<Arc2d> ();
		/// <summary>
		/// Copy constructor. Cell lists and their extents are new objects, but the Arc2d instances
		/// are shared with the source grid.
		/// </summary>
		public GeometryGridArc2d(GeometryGridArc2d g) {
			all.AddRange (g.all);
			box = new Extents2d (g.box);
			xcnt = g.xcnt;
			ycnt = g.ycnt;
			DX = g.DX;
			DY = g.DY;
			Dist = g.Dist;
			grid = new List<Pair<Extents2d, Arc2d>> [xcnt, ycnt];
			for (var i = 0; i < xcnt; i++) {
				for (var j = 0; j < ycnt; j++) {
					if (g.grid [i, j] != null) {
						grid [i, j] = new List<Pair<Extents2d, Arc2d>> ();
						foreach (var p in g.grid [i, j]) {
							grid [i, j].Add (new Pair<Extents2d, Arc2d> (new Extents2d (p.First), p.Second));
						}
					}
				}
			}
		}

		public GeometryGridArc2d(Poly2d pl, int xcnt, int ycnt) {
			box = pl.Extents;
			this.xcnt = xcnt;
			this.ycnt = ycnt;
			DX = box.Width / xcnt;
			DY = box.Height / ycnt;
			Dist = Math.Sqrt (DX / 2 * (DX / 2) + DY / 2 * (DY * 2));
			grid = new List<Pair<Extents2d, Arc2d>> [xcnt, ycnt];
			foreach (var arc in pl) {
				Add (arc);
			}
		}

		public GeometryGridArc2d(Extents2d box, int xcnt, int ycnt) {
			this.box = box;
			this.xcnt = xcnt;
			this.ycnt = ycnt;
			DX = box.Width / xcnt;
			DY = box.Height / ycnt;
			Dist = Math.Sqrt (DX / 2 * (DX / 2) + DY / 2 * (DY * 2));
			grid = new List<Pair<Extents2d, Arc2d>> [xcnt, ycnt];
		}

		public void Add(Arc2d pl) {
			all.Add (pl);
			var extents = pl.Extents;
			// Extents are mapped to cell indices in proportion to the box. With Left 0, Width 100
			// and xcnt 10, a left edge at 35 gives 3.5 and then cell 3. The int cast truncates
			// toward zero, and the clamps keep parts outside the box on the border cells.
			var left = (int)((extents.Left - box.Left) / box.Width * xcnt);
			var right = (int)((extents.Right - box.Left) / box.Width * xcnt);
			var bottom = (int)((extents.Bottom - box.Bottom) / box.Height * ycnt);
			var top = (int)((extents.Top - box.Bottom) / box.Height * ycnt);
			//	clamp
			var l = Calc.Clamp (left, 0, xcnt - 1);
			right = Calc.Clamp (right, 0, xcnt - 1);
			bottom = Calc.Clamp (bottom, 0, ycnt - 1);
			top = Calc.Clamp (top, 0, ycnt - 1);
			for (var i = l; i <= right; i++) {
				for (var j = bottom; j <= top; j++) {
					var pt = new Point2d (box.Left + i * DX + DX * 0.5, box.Bottom + j * DY + DY * 0.5);
					//	check to see if within
					if (!(pl.Distance (pt) > Dist)) {
						if (grid [i, j] == null) {
							grid [i, j] = new List<Pair<Extents2d, Arc2d>> ();
						}
						grid [i, j].Add (new Pair<Extents2d, Arc2d> (extents, pl));
					}
				}
			}
		}

		public List<Arc2d> Collect(int x, int y) {
			var ret = new List<Arc2d> ();
			x = Calc.Clamp(x, 0, xcnt - 1);
			y = Calc.Clamp(y, 0, ycnt - 1);
			var ls = grid [x, y];
			if (ls == null) {
				return ret;
			}
			foreach (var l in ls) {
				ret.Add (l.Second);
			}
			return ret;
		}

		/// <summary>
		/// Returns an empty list when either count is zero or less. The Set stops an arc stored in
		/// several cells from being returned more than once.
		/// </summary>
		public List<Arc2d> Collect(Extents2d bb, bool settag = false) {
			if (xcnt <= 0 || ycnt <= 0) {
				return new List<Arc2d>();
			}
			var left = (int)((bb.Left - box.Left) / box.Width * xcnt);
			var right = (int)((bb.Right - box.Left) / box.Width * xcnt);
			var bottom = (int)((bb.Bottom - box.Bottom) / box.Height * ycnt);
			var top = (int)((bb.Top - box.Bottom) / box.Height * ycnt);
			//	clamp
			var l = Calc.Clamp (left, 0, xcnt - 1);
			right = Calc.Clamp (right, 0, xcnt - 1);
			bottom = Calc.Clamp (bottom, 0, ycnt - 1);
			top = Calc.Clamp (top, 0, ycnt - 1);
			var lines = new Set<Arc2d>();
			for (var i = l; i <= right; i++) {
				for (var j = bottom; j <= top; j++) {
					var ls = grid [i, j];
					if (ls != null) {
						foreach (var p in ls) {
							if (bb.Overlaps (p.First)) {
								if (settag) {
									// This writes into the shared arc objects, so a later Collect
									// with settag overwrites the value.
									p.Second.Tag = p.First;
								}
								lines.Add (p.Second);
							}
						}
					}
				}
			}
			return lines.ToList();
		}

		/// <summary>
		/// Returns the internal list itself, so changes by the caller affect this grid.
		/// </summary>
		public List<Arc2d> ToList() {
			return all;
		}

		public Extents2d GetGrid(int x, int y) {
			return new Extents2d (
				box.Left + x * DX, box.Bottom + y * DY,
				box.Left + x * DX + DX, box.Bottom + y * DY + DY
			);
		}
		public List<Extents2d> GetGrids() {
			var ls = new List<Extents2d> ();
			for (var i = 0; i < xcnt; i++) {
				for (var j = 0; j < ycnt; j++) {
					ls.Add (new Extents2d (
						box.Left + i * DX, box.Bottom + j * DY,
						box.Left + i * DX + DX, box.Bottom + j * DY + DY)
					);
				}
			}
			return ls;
		}
	}
}
