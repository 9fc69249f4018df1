/*
 * Uniform grid of Line2d segments over a slightly enlarged box. Segments are registered in every
 * cell they pass through by a cell-stepping walk, Traverse(Line2d, Action). The other Traverse
 * overloads and Collect reuse that walk to report the segments stored in the cells a line or ray
 * crosses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVEREX.Telnora {
	public class SegmentGrid {
		List<Line2d>[,] grid;
		Extents2d box, clipbox;
		int xcnt = 0, ycnt = 0;
		List<Line2d> all = new List<Line2d> ();
		public SegmentGrid(Extents2d box, int xcnt, int ycnt) {
			// The box is enlarged by 0.1 and lines are clipped to a box enlarged by only 0.05.
			// Clipped endpoints therefore land strictly inside the grid box, and their cell
			// indices stay in range without clamping.
			this.box = new Extents2d (box);
			this.clipbox = new Extents2d (box);
			//	add fuzz
			this.box.Offset (0.1);
			this.clipbox.Offset (0.05);
			this.xcnt = xcnt;
			this.ycnt = ycnt;
			grid = new List<Line2d> [xcnt, ycnt];
		}

		public Extents2d GetBox(int x, int y) {
			var dx = this.box.Width / xcnt;
			var dy = this.box.Height / ycnt;
			var xoff = x * dx;
			var yoff = y * dy;
			return new Extents2d (
				this.box.Left + xoff, this.box.Bottom + yoff,
				this.box.Left + xoff + dx, this.box.Bottom + yoff + dy
			);
		 }

		public void Add(Line2d l) {
			all.Add (l);
			Traverse (l, (x, y) => {
				if (grid[x, y] == null) {
					grid [x, y] = new List<Line2d> ();
				}
				grid [x, y].Add (l);
			});
		}
		/// <summary>
		/// Walks the cells of two copies of l offset by +fuzz and -fuzz and stores l in each. A
		/// cell crossed by both copies receives l twice.
		/// </summary>
		public void Add(Line2d l, double fuzz) {
			all.Add (l);
			var ofuz = l.Offset (fuzz);
			var ofuz2 = l.Offset (-fuzz);
			Traverse (ofuz, (x, y) => {
				if (grid [x, y] == null) {
					grid [x, y] = new List<Line2d> ();
				}
				grid [x, y].Add (l);
			});
			Traverse (ofuz2, (x, y) => {
				if (grid [x, y] == null) {
					grid [x, y] = new List<Line2d> ();
				}
				grid [x, y].Add (l);
			});
		}


		/// <summary>
		/// A callback returning true stops only the scan of the current cell, and the walk
		/// continues into later cells. The segment that returned true is not marked visited, so it
		/// can be reported again from another cell.
		/// </summary>
		public void Traverse(Line2d l, Func<Line2d, int, int, bool> callback) {
			var visited = new Set<Line2d> ();
			Traverse (l, (x, y) => {
				var lines = grid [x, y];
				if (lines != null) {
					foreach (var li in lines) {
						if (!visited.Contains (li)) {
							if (callback (li, x, y)) {
								return;
							}
							visited.Add (li);
						}
					}
				}
			});
		}

		public void Traverse(Point2d start, Vector2d dir, Func<Line2d, int, int, bool> callback) {
			var visited = new Set<Line2d>();
			dir.Normalize();
			// The ray is extended by the box diagonal, which is long enough to leave the grid from
			// any start point inside it.
			var ptend = start + dir * (box.BottomLeft.Distance(box.TopRight));
			var lend = new Line2d(start, ptend);
			Traverse(lend, (x, y) => {
				var lines = grid[x, y];
				if (lines != null) {
					foreach (var li in lines) {
						if (!visited.Contains(li)) {
							if (callback(li, x, y)) {
								return;
							}
							visited.Add(li);
						}
					}
				}
			});
		}

		public List<Line2d> Collect(Line2d l) {
			var visited = new Set<Line2d>();
			Traverse(l, (x, y) => {
				var lines = grid[x, y];
				if (lines!=null) {
					foreach (var li in lines) {
						visited.Add(li);
					}
				}
			});
			return visited.ToList();
		}

		//
		//	traverses anywhere that the line crosses the grid box
		//	even in single contact
		//
		public void Traverse(Line2d l, Action<int, int> callback) {
			var x0 = l.Start.x;
			var y0 = l.Start.y;
			var x1 = l.End.x;
			var y1 = l.End.y;
			// A segment that misses the clip box visits no cells.
			if (!Calc.ClipLine (ref x0, ref y0, ref x1, ref y1, clipbox.Left, clipbox.Bottom, clipbox.Right, clipbox.Top)) {
				return;
			}
			// Endpoints are converted to fractional cell units. dtx is the step in segment
			// parameter t, from 0 to 1, needed to cross one column. For gridx0 2.3 and gridx1 5.8,
			// dx is 3.5, dtx is about 0.286, and tmaxx = 0.7 × 0.286 = 0.2.
			var gridx0 = (x0 - box.Left) / box.Width * xcnt;
			var gridx1 = (x1 - box.Left) / box.Width * xcnt;
			var gridy0 = (y0 - box.Bottom) / box.Height * ycnt;
			var gridy1 = (y1 - box.Bottom) / box.Height * ycnt;
			var dx = Math.Abs (gridx1 - gridx0);
			var dy = Math.Abs (gridy1 - gridy0);
			int x = (int)Math.Floor (gridx0);
			int y = (int)Math.Floor (gridy0);
			var endx = (int)Math.Floor (gridx1);
			var endy = (int)Math.Floor (gridy1);
			var dtx = 1.0 / dx;
			var dty = 1.0 / dy;
			int inx, iny;
			double tmaxx, tmaxy;
			// For zero extent on an axis, 1.0/0 gives positive infinity for dtx. tmax on that axis
			// never becomes the smaller value, so that index never changes.
			if (dx == 0) {
				inx = 0;
				tmaxx = dtx;
			} else if (gridx1 > gridx0) {
				inx = 1;
				tmaxx = (Math.Floor (gridx0) + 1 - gridx0) * dtx;
			} else {
				inx = -1;
				tmaxx = (gridx0 - Math.Floor (gridx0)) * dtx;
			}
			if (dy == 0) {
				iny = 0;
				tmaxy = dty;
			} else if (gridy1 > gridy0) {
				iny = 1;
				tmaxy = (Math.Floor (gridy0) + 1 - gridy0) * dty;
			} else {
				iny = -1;
				tmaxy = (gridy0 - Math.Floor (gridy0)) * dty;
			}
			while (true) {
				callback (x, y);
				//	check break
				if (x == endx && y == endy) {
					break;
				}
				// Steps to whichever cell border the segment reaches first; a tie moves in x
				// first. Every cell the segment touches is visited, ending when the end cell is
				// reached.
				if (tmaxx <= tmaxy) {
					x += inx;
					tmaxx += dtx;
				} else if (tmaxy <= tmaxx) {
					y += iny;
					tmaxy += dty;
				}
			}
		}
	}
}
