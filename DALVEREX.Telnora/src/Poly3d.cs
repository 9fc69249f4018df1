using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	public class Poly3d
	{
		private List<Point3d> pts = new List<Point3d>();
		private bool closed = false;

		public bool Closed { get { return this.closed; } set { this.closed = value; } }

		public Poly3d()
		{
		}

		/// <summary>
		/// Deep copy: the points are copied too.
		/// </summary>
		public Poly3d(Poly3d tocopy)
		{
			foreach (Point3d p in tocopy.pts)
				pts.Add(new Point3d(p));
			closed = tocopy.closed;
		}

		/// <summary>
		/// The live list of points.
		/// </summary>
		public List<Point3d> Points { get { return pts; } }

		public Point3d this[int idx] { get { return pts[idx]; } }

		/// <summary>
		/// Number of segments: as many as points when closed, one less when open.
		/// </summary>
		public int EdgeCount
		{
			get
			{
				if (pts.Count < 2) return 0;
				return closed ? pts.Count : pts.Count - 1;
			}
		}

		/// <summary>
		/// Segment from point idx to the next point (the first point after the last).
		/// </summary>
		public Line3d Segment(int idx)
		{
			return new Line3d(pts[idx], pts[(idx + 1) % pts.Count]);
		}

		public void Reverse()
		{
			pts.Reverse();
		}

		/// <summary>
		/// The plane through the first point, with the Newell normal of the outline. Like
		/// Triangle3d.Normal the normal follows the clockwise winding, so a triangle and its
		/// ToPoly have the same plane side.
		/// </summary>
		public Plane3d Plane
		{
			get
			{
				Vector3d n = new Vector3d();
				for (int i = 0; i < pts.Count; i++)
				{
					Point3d a = pts[i];
					Point3d b = pts[(i + 1) % pts.Count];
					n.x += (b.y - a.y) * (a.z + b.z);
					n.y += (b.z - a.z) * (a.x + b.x);
					n.z += (b.x - a.x) * (a.y + b.y);
				}
				if (n.SquaredLength > 1e-24)
					n.Normalize();
				return new Plane3d(pts[0], n);
			}
		}

		public void Add(Point3d pt)
		{
			pts.Add(pt);
		}
		
		public void Clear()
		{
			pts.Clear();
			closed = false;
		}

		/// <summary>
		/// The color line is always written, even when there are no points and no polyline follows.
		/// </summary>
		public void WriteAutoCadScript(System.IO.StreamWriter sw, int colorindex)
		{
			sw.WriteLine("color " + colorindex.ToString());

			if (pts.Count == 0) return;

			sw.WriteLine("3dpoly");

			foreach (Point3d p in pts)
			{
				sw.WriteLine(Utilities.FormatPoint(p));
			}

			if (closed) sw.WriteLine("close");
			else sw.WriteLine("");
		}
	}
}
