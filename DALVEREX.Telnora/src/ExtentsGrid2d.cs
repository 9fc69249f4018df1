/*
 * Spatial hash of square cells, CellWidth on a side, with no fixed bounds. Each cell is keyed by a
 * "row_col" string and holds pairs of (extents at insertion, object). Add, Remove and the region
 * query all walk every cell covered by an extents box through ForeachCellOverlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVEREX.Telnora {
	public class ExtentsGrid2d<T> where T : IExtents2d {

		Cache<string, Set<Pair<Extents2d, T>>> grid;
		public readonly double CellWidth;
		public ExtentsGrid2d(double cellwidth) {
			CellWidth = cellwidth;
			// The Cache factory gives an empty set for any cell not yet used, so lookups never
			// need a null check.
			grid = new Cache<string, Set<Pair<Extents2d, T>>>(s => new Set<Pair<Extents2d, T>> ());
		}

		public void Add(T obj) {
			var ext = obj.Extents;
			var op = new CellOp ((int row, int col) => {
				grid [IndexName (row, col)].Add (new Pair<Extents2d, T> (ext, obj));
			});
			ForeachCellOverlapping (ext, op);
		}

		/// <summary>
		/// Visits the cells covered by the object's current Extents and drops entries that hold
		/// this exact instance. If the extents changed after Add, entries left in the old cells
		/// stay behind.
		/// </summary>
		public void Remove(T obj) {
			var ext = obj.Extents;
			var op = new CellOp ((int row, int col) => {
				var lst = new List<Pair<Extents2d, T>>();
				foreach (var p in grid[IndexName(row, col)]) {
					if (object.ReferenceEquals (p.Second, obj)) {
						lst.Add (p);
					}
				}
				grid[IndexName(row, col)].RemoveRange(lst);
			});
			ForeachCellOverlapping (ext, op);
		}

		/// <summary>
		/// An object that spans several cells is stored in each of them, so the Set keeps a single
		/// copy of it in the result.
		/// </summary>
		public Set<T> FindOverlapping(Extents2d extents) {
			var overlapping = new Set<T> ();
			var op = new CellOp ((int row, int col) => {
				foreach (var pair in grid[IndexName(row, col)]) {
					if (pair.First.Overlaps (extents)) {
						overlapping.Add (pair.Second);
					}
				}
			});
			ForeachCellOverlapping (extents, op);
			return overlapping;
		}

		/// <summary>
		/// Only the one cell holding the point is searched. Row comes from Y and column from X, as
		/// in GetIndices.
		/// </summary>
		public Set<T> FindOverlapping(Point2d pt) {
			var row = CoordinateToIndex (pt.Y);
			var col = CoordinateToIndex (pt.X);
			var ret = new Set<T>();
			foreach (var e in grid[IndexName(row, col)]) {
				if (e.First.Contains (pt)) {
					ret.Add (e.Second);
				}
			}
			return ret;
		}

		void ForeachCellOverlapping(Extents2d extents, CellOp cellop) {
			GetIndices (extents, out var bottom, out var top, out var left, out var right);
			for (var row = bottom; row <= top; row++) {
				for (var col = left; col <= right; col++) {
					cellop (row, col);
				}
			}
		}

		string IndexName(int row, int col) {
			return row.ToString () + "_" + col.ToString ();
		}

		void GetIndices(Extents2d extents, out int bottom, out int top, out int left, out int right) {
			bottom = CoordinateToIndex(extents.Bottom);
			top = CoordinateToIndex(extents.Top);
			left = CoordinateToIndex(extents.Left);
			right = CoordinateToIndex(extents.Right);
		}

		/// <summary>
		/// Floor, not truncation, so negatives map correctly. With CellWidth 10, -3 goes to cell -1
		/// and 25 to cell 2.
		/// </summary>
		int CoordinateToIndex(double coordinate) {
			return (int)Math.Floor(coordinate / CellWidth);
		}
		delegate void CellOp(int row, int col);
	}
}
