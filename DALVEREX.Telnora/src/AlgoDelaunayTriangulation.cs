using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	/// <summary>
	/// Delaunay triangulation of points (Bowyer-Watson): each point is inserted into a large
	/// enclosing triangle, the triangles whose circumcircle holds it are removed and the hole is
	/// refilled with triangles to the new point.
	/// </summary>
	public static class AlgoDelaunayTriangulation<T> where T : IPosition2d
	{
		private class Tri
		{
			public int a, b, c;
			public double cx, cy, r2;

			public Tri(int a, int b, int c, double[] xs, double[] ys)
			{
				this.a = a; this.b = b; this.c = c;
				double ax = xs[a], ay = ys[a], bx = xs[b], by = ys[b], qx = xs[c], qy = ys[c];
				double d = 2 * (ax * (by - qy) + bx * (qy - ay) + qx * (ay - by));
				double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = qx * qx + qy * qy;
				cx = (a2 * (by - qy) + b2 * (qy - ay) + c2 * (ay - by)) / d;
				cy = (a2 * (qx - bx) + b2 * (ax - qx) + c2 * (bx - ax)) / d;
				r2 = (ax - cx) * (ax - cx) + (ay - cy) * (ay - cy);
			}
		}

		/// <summary>
		/// Triangulates pts; the result holds three indices into pts per triangle.
		/// </summary>
		public static DelanuayIndices Calculate(IList<T> pts)
		{
			DelanuayIndices res = new DelanuayIndices();
			int n = pts.Count;
			if (n < 3)
				return res;

			double[] xs = new double[n + 3];
			double[] ys = new double[n + 3];
			double minx = double.MaxValue, miny = double.MaxValue, maxx = double.MinValue, maxy = double.MinValue;
			for (int i = 0; i < n; i++)
			{
				xs[i] = pts[i].X; ys[i] = pts[i].Y;
				minx = Math.Min(minx, xs[i]); maxx = Math.Max(maxx, xs[i]);
				miny = Math.Min(miny, ys[i]); maxy = Math.Max(maxy, ys[i]);
			}
			// super triangle, far outside all points
			double size = Math.Max(Math.Max(maxx - minx, maxy - miny), 1.0) * 20.0;
			double mx = (minx + maxx) / 2, my = (miny + maxy) / 2;
			xs[n] = mx - size; ys[n] = my - size;
			xs[n + 1] = mx + size; ys[n + 1] = my - size;
			xs[n + 2] = mx; ys[n + 2] = my + size;

			List<Tri> tris = new List<Tri>();
			tris.Add(new Tri(n, n + 1, n + 2, xs, ys));

			for (int i = 0; i < n; i++)
			{
				double px = xs[i], py = ys[i];
				List<Tri> bad = new List<Tri>();
				foreach (Tri t in tris)
				{
					double dx = px - t.cx, dy = py - t.cy;
					if (dx * dx + dy * dy < t.r2)
						bad.Add(t);
				}
				// The hole's border is made of the edges that belong to exactly one bad triangle.
				Dictionary<long, int[]> edges = new Dictionary<long, int[]>();
				foreach (Tri t in bad)
				{
					int[][] es = { new[] { t.a, t.b }, new[] { t.b, t.c }, new[] { t.c, t.a } };
					foreach (int[] e in es)
					{
						long key = (long)Math.Min(e[0], e[1]) * (n + 3) + Math.Max(e[0], e[1]);
						if (edges.ContainsKey(key))
							edges[key] = null;
						else
							edges[key] = e;
					}
					tris.Remove(t);
				}
				foreach (int[] e in edges.Values)
					if (e != null)
						tris.Add(new Tri(e[0], e[1], i, xs, ys));
			}

			foreach (Tri t in tris)
			{
				if (t.a >= n || t.b >= n || t.c >= n)
					continue;
				res.TriangleIndices.Add(t.a);
				res.TriangleIndices.Add(t.b);
				res.TriangleIndices.Add(t.c);
			}
			return res;
		}
	}
}
