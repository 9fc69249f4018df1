/*
 * Keeps a path as a list of subpaths, with the last one as the current subpath. Each subpath holds
 * PathPoints, and a point's Type names the segment that starts at it. MoveTo starts a subpath or
 * reuses one, LineTo and CurveTo tag the current point and append to it, ClosePath and CloseAll
 * set Closed, and ToGraphicsPath copies each subpath into a GraphicsPath.
 */
namespace PSN {
using System;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using DALVEREX.Telnora;

public class Path
{
	List<SubPath> subpaths = new List<SubPath>();

	// Creates a new path
	public Path() {}

	// Copy constructor
	public Path(Path p)
	{
		foreach (SubPath sp in p.subpaths)
			subpaths.Add(new SubPath(sp));
	}
	public List<SubPath> SubPaths { get { return subpaths; } }

	public SubPath CurrentSubPath
	{
		get
		{
			int n = subpaths.Count;
			// With no subpaths there is no current point, so LineTo, CurveTo and CurrentPoint fail
			// with nocurrentpoint until a MoveTo runs.
			if (n == 0)
				throw new Stop(PostScriptError.nocurrentpoint, "no current point exists");
			return (SubPath) (subpaths[n-1]);
		}
	}

	public PathPoint CurrentPoint { get { return CurrentSubPath.CurrentPoint; } }

	public void MoveTo(Point2d pt)
	{
		// A last subpath with fewer than two points holds only a lone moveto, so it is cleared and
		// reused rather than left behind empty.
		if (subpaths.Count > 0 && (CurrentSubPath.Points).Count < 2)
			CurrentSubPath.Clear();
		else
			subpaths.Add(new SubPath());
		
		CurrentSubPath.Points.Add(new PathPoint(pt.x,pt.y, PathPointType.None));
	}

	public void LineTo(Point2d pt)
	{
		PathPoint p = CurrentPoint;
		// The segment type goes on the start point and the new point stays None. For example,
		// moveto A then lineto B stores [A:LineTo, B:None].
		p.Type = PathPointType.LineTo;
		CurrentSubPath.Points.Add(new PathPoint(pt.x,pt.y, (PathPointType) PathPointType.None));
	}

	public void CurveTo(Point2d p1, Point2d p2, Point2d p3)
	{
		PathPoint p = CurrentPoint;
		p.Type = PathPointType.CurveTo;
		SubPath sp = CurrentSubPath;
		// There are three appended points, CurveCtrl, CurveCtrl and end, which is why pathforall
		// steps i by 3 after a CurveTo point.
		sp.Points.Add(new PathPoint(p1.x,p1.y, PathPointType.CurveCtrl));
		sp.Points.Add(new PathPoint(p2.x,p2.y, PathPointType.CurveCtrl));
		sp.Points.Add(new PathPoint(p3.x,p3.y, PathPointType.None));
	}

	public Point2d ClosePath()
	{
		// Returns null when there is nothing to close, including an already closed subpath;
		// otherwise it returns the subpath's first point.
		if (subpaths.Count == 0) return null;
		SubPath sp = CurrentSubPath;
		// Return NULL if adding a close line doesn't
		// change the shape. Lines of zero length are ignored.
		if ((sp.Points).Count < 2  ||  sp.Closed)
			return null;
		sp.Closed = true;
		return (Point2d) ((sp.Points)[0]);
	}

	public void CloseAll()
	{
		foreach (SubPath sp in subpaths)
			sp.Closed = true;
	}

	public void Clear()
	{
		subpaths.Clear();
	}

	public void Reverse()
	{
		throw new Stop(PostScriptError.unregistered, "Path reverse not yet implemented");
	}

	public GraphicsPath ToGraphicsPath()
	{
		GraphicsPath gp = new GraphicsPath();
		foreach (SubPath sp in subpaths)
			sp.AppendToGraphicsPath(gp);

		return gp;
	}
}
} // namespace PSN
