using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	public class Poly3d
	{
		private List<Point3d> pts = new List<Point3d>();
		private bool closed = false;

		public bool Closed { get { return this.closed; } set { this.closed = value; } }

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
