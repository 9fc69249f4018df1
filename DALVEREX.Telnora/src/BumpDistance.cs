using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora {
  /// <summary>
  /// Class provides functionality for calculation of minimal distance between geometric objects
  /// </summary>
  public class BumpDistance {
    /// <summary>Provides a way for to pass an arc drawing function to the method.</summary>
    public delegate void DrawArcDelegate(Point2d p1, Point2d p2, int colorindex);
    /// <summary>Delegate member that draws an arc.</summary>
    public static DrawArcDelegate draw = null;
    /// <summary>
    /// Class defines the node
    /// </summary>
    class BumpNode : IComparable {
      /// <summary>Coordinates of the node</summary>
      public Point2d pt;
      /// <summary>Line associated with the node</summary>
      public Line2d l;
      /// <summary>Type of the node</summary>
      public int type;
      /// <summary>Node pointer in the linked list</summary>
      public LinkListNode<Line2d> aet;
      /// <summary>Ending node of the line</summary>
      public BumpNode end;
      /// <summary>
      /// Constructor initializes new instance of the class
      /// </summary>
      /// <param name="pt">Coordinates of the node</param>
      /// <param name="l">Line associated with the node</param>
      /// <param name="type">Type of the node</param>
      public BumpNode(Point2d pt, Line2d l, int type) {
        this.pt = pt;
        this.l = l;
        this.type = type;
      }
      /// <summary>
      /// Compares the current instance with another node and returns
      /// an integer that indicates whether the current bump node
      /// are lower in coordinates than another
      /// </summary>
      /// <param name="obj">The node to compare</param>
      /// <returns>A signed number indicating the relative values of this instance and value</returns>
      public int CompareTo(object obj) {
        // Nodes sort by y, with a 1e-06 tolerance. At equal y a line start (type 1) comes first,
        // then points (type 0), then line ends (type 2), so a point level with an endpoint still
        // sees that line as active.
        BumpNode n = (BumpNode)obj;

        if (Calc.Equals(this.pt.y, n.pt.y, 1e-06)) {
          if (this.type == n.type) return 0;
          if (this.type == 1) return -1;
          if (this.type == 2) return 1;
          if (this.type == 0 && n.type == 2) return -1;
        } else {
          if (this.pt.y < n.pt.y) return -1;
          if (this.pt.y > n.pt.y) return 1;
        }
        // Ties that no rule above settles sort after the other node, so two nodes can each report
        // being greater than the other.
        return 1;
      }
    }
    /// <summary>
    /// Rotate polygon to a given angle and updates the extents
    /// </summary>
    /// <param name="pl">Polygon provided for rotation</param>
    /// <param name="cosa">Cosinus of the angle</param>
    /// <param name="sina">Sinus of the angle</param>
    /// <param name="bb">Bounding box update for the rotated polygon</param>
    static void Rotate(Poly2d pl, double cosa, double sina, ref Extents2d bb) {
      // Rotation is done in place on the given polygon, and every rotated node widens the box
      // passed by reference.
      for (int i = 0; i < pl.NodeCount; i++) {
        // x is held in a temporary because the y update below still needs the old x.
        double x = pl[i].x * cosa - pl[i].y * sina;
        pl[i].y = pl[i].y * cosa + pl[i].x * sina;
        pl[i].x = x;
        bb.Append(pl[i]);
      }
    }
    /// <summary>
    /// Calculates the distance between two polygons along plate surface
    /// </summary>
    /// <param name="moving">List of the moving polygons</param>
    /// <param name="stationary">List of the stationary polygons</param>
    /// <param name="angle">Angle measures in radians</param>
    /// <param name="maxdist">Maximum distance to be checked</param>
    /// <param name="drawarc">Delegate responsive for arc drawing</param>
    /// <returns>Minimal distance between polygons</returns>
    public static double Distance(List<Poly2d> moving, List<Poly2d> stationary,
      double angle, double maxdist, DrawArcDelegate drawarc) {
      draw = drawarc;
      Extents2d bb1 = new Extents2d();
      Extents2d bb2 = new Extents2d();
      List<Poly2d> pl1 = new List<Poly2d>(), pl2 = new List<Poly2d>();
      // The negative angle rotates the shapes so that the given direction becomes the x axis, and
      // all gaps are then measured horizontally.
      double cosa = Math.Cos(-angle), sina = Math.Sin(-angle);
      foreach (Poly2d p in moving) {
        Poly2d p1 = p;
        // Copies are rotated so the caller's polygons are left as they were.
        Poly2d p2 = new Poly2d(p1);
        Rotate(p2, cosa, sina, ref bb1);
        pl1.Add(p2);
      }
      foreach (Poly2d p in stationary) {
        Poly2d p1 = p;
        Poly2d p2 = new Poly2d(p1);
        Rotate(p2, cosa, sina, ref bb2);
        pl2.Add(p2);
      }
      // The 1e-06 margin lets a gap exactly equal to maxdist still count as found.
      return Bump(pl1, pl2, maxdist + 1e-06, bb1, bb2);
    }

    /// <summary>
    /// Calculates the distance between two polygons along plate surface
    /// </summary>
    /// <param name="moving">List of the moving polygons</param>
    /// <param name="stationary">List of the stationary polygons</param>
    /// <param name="angle">Angle measures in radians</param>
    /// <param name="maxdist">Maximum distance to be checked</param>
    /// <param name="drawarc">Delegate responsive for arc drawing</param>
    /// <returns>Minimal distance between polygons</returns>
    public static double DistanceSafe(List<Poly2d> moving, List<Poly2d> stationary,
      double angle, double maxdist, DrawArcDelegate drawarc) {
      draw = drawarc;
      Extents2d bb1 = new Extents2d();
      Extents2d bb2 = new Extents2d();
      List<Poly2d> pl1 = new List<Poly2d>(), pl2 = new List<Poly2d>();
      double cosa = Math.Cos(-angle), sina = Math.Sin(-angle);
      foreach (Poly2d p in moving) {
        Poly2d p1 = p;
        Poly2d p2 = new Poly2d(p1);
        Rotate(p2, cosa, sina, ref bb1);
        pl1.Add(p2);
      }
      foreach (Poly2d p in stationary) {
        Poly2d p1 = p;
        Poly2d p2 = new Poly2d(p1);
        Rotate(p2, cosa, sina, ref bb2);
        pl2.Add(p2);
      }
      return BumpSafe(pl1, pl2, maxdist + 1e-06, bb1, bb2);
    }

    //
    // This is not a complete distance method.
    // It checks every polygon node against every edge of the other group.
    // The search implemented does not depend on convexity
    static double BumpSafe(List<Poly2d> moving, List<Poly2d> stationary, double mindist, Extents2d bb1, Extents2d bb2) {
      List<Point2d> pnts1 = new List<Point2d>(), pnts2 = new List<Point2d>();
      List<Line2d> lines1 = new List<Line2d>(), lines2 = new List<Line2d>();

      for (int i = 0; i < moving.Count; i++) {
        Poly2d p = moving[i];
        int count = p.NodeCount;
        for (int j = 0; j < count; j++) {
          Point2d p1 = p.Points[j];
          Point2d p2 = p.Points[(j + 1) % count];
          // Each edge is stored bottom to top, which the sweep needs because it tests Start.Y and
          // End.Y as the lower and upper ends.
          if (p1.y <= p2.y) lines1.Add(new Line2d(p1, p2));
          else lines1.Add(new Line2d(p2, p1));
          pnts1.Add(p1);
        }
      }

      for (int i = 0; i < stationary.Count; i++) {
        Poly2d p = stationary[i];
        int count = p.NodeCount;
        for (int j = 0; j < count; j++) {
          Point2d p1 = p.Points[j];
          Point2d p2 = p.Points[(j + 1) % count];
          if (p1.y <= p2.y) lines2.Add(new Line2d(p1, p2));
          else lines2.Add(new Line2d(p2, p1));
          pnts2.Add(p1);
        }
      }

      pnts1.Sort();
      pnts2.Sort();
      lines1.Sort(delegate (Line2d l1, Line2d l2) { return l1.Start.CompareTo(l2.Start); });
      lines2.Sort(delegate (Line2d l1, Line2d l2) { return l1.Start.CompareTo(l2.Start); });
      // Moving nodes are tested against stationary edges, then stationary nodes against moving
      // edges, since each pass alone misses some contacts.
      mindist = BumpOld(pnts1, lines2, mindist);
      // A result of zero or below means the groups already touch, so the second pass is skipped.
      if (mindist <= 0d) return mindist;
      mindist = BumpOld(pnts2, lines1, mindist);
      return mindist;
    }

    /// <summary>
    /// This returns a really bad distance of a point
    /// to be the one closest to the plane
    /// </summary>
    /// <param name="moving">List of the moving polygons</param>
    /// <param name="stationary">List of the stationary polygons</param>
    /// <param name="mindist">Maximum distance to be checked</param>
    /// <param name="bb1">Moving polygons bounding box</param>
    /// <param name="bb2">Stationary polygons bounding box</param>
    /// <returns>Approximated vertical distance</returns>
    static double Bump(List<Poly2d> moving, List<Poly2d> stationary, double mindist, Extents2d bb1, Extents2d bb2) {
      List<Point2d> pnts1 = new List<Point2d>(), pnts2 = new List<Point2d>();
      List<Line2d> lines1 = new List<Line2d>(), lines2 = new List<Line2d>();
      // Only edges with x between bminx and bmaxx can close the gap within mindist.
      double bminx = bb2.Left - mindist, bmaxx = bb1.Right + mindist;
      // Only the y band shared by both boxes can touch, widened by 1e-06 each way. With no overlap
      // the limit is returned unchanged.
      double bmaxy = Math.Min(bb1.Top, bb2.Top) + 1e-06;
      double bminy = Math.Max(bb1.Bottom, bb2.Bottom) - 1e-06;
      if (bmaxy < bminy) return mindist;
      for (int i = 0; i < moving.Count; i++) {
        Poly2d p = moving[i];
        int count = p.NodeCount;
        for (int j = 0; j < count; j++) {
          Point2d p1 = p[j];
          // The indexer is called with j - 1 and j + 1 at the ends of the range, so it must wrap
          // indices around.
          Point2d p2 = p[j - 1];
          Point2d p3 = p[j + 1];
          if (draw != null) draw(p1, p3, 1);
          // The moving group keeps only edges rising toward the next node. The stationary loop
          // below keeps falling edges and reverses them, so both lists run bottom to top.
          if ((Math.Max(p1.X, p3.X) > bminx) && (p3.Y > p1.Y) && (p3.Y > bminy) && (p1.Y < bmaxy)) {
            if (draw != null) draw(p1, p3, 6);
            lines1.Add(new Line2d(p1, p3));
          }
          // Nodes outside the band, or on a run that rises into a node and then falls, are
          // skipped. Of the rest, only non-right turns are kept.
          if ((p1.X < bminx) || (p2.Y > p1.Y && p3.Y < p1.Y) || (p1.Y < bminy) || (p1.Y > bmaxy)) { continue; }
          else if ((p3.Side(p2, p1, 1e-06) != Side.Right)) {
            if (draw != null) draw(p1, p1.Polar(0, -10), 2);
            pnts1.Add(p1);
          }
        }
      }

      for (int i = 0; i < stationary.Count; i++) {
        Poly2d p = stationary[i];
        int count = p.NodeCount;
        for (int j = 0; j < count; j++) {
          Point2d p1 = p[j];
          Point2d p2 = p[j - 1];
          Point2d p3 = p[j + 1];
          if (draw != null) draw(p1, p3, 1);
          if ((Math.Min(p1.X, p3.X) < bmaxx) && (p3.Y < p1.Y) && (p3.Y < bmaxy) && (p1.Y > bminy)) {
            if (draw != null) draw(p1, p3, 6);
            lines2.Add(new Line2d(p3, p1));
          }
          if ((p1.X > bmaxx) || (p2.Y < p1.Y && p3.Y > p1.Y) || (p1.Y < bminy) || (p1.Y > bmaxy)) { continue; }
          else if ((p3.Side(p2, p1, 1e-06) != Side.Right)) {
            if (draw != null) draw(p1, p1.Polar(0, -10), 2);
            pnts2.Add(p1);
          }
        }
      }

      pnts1.Sort();
      pnts2.Sort();
      lines1.Sort(delegate (Line2d l1, Line2d l2) { return l1.Start.CompareTo(l2.Start); });
      lines2.Sort(delegate (Line2d l1, Line2d l2) { return l1.Start.CompareTo(l2.Start); });
      // Same two-pass order and early exit on contact as in BumpSafe.
      mindist = Bump(pnts1, lines2, mindist);
      if (mindist <= 0d) return mindist;
      mindist = Bump(pnts2, lines1, mindist);
      return mindist;
    }

    /// <summary>
    /// This returns a really bad distance of a point
    /// to be the one closest to the plane
    /// </summary>
    /// <param name="pnts">Nodes of intesect bounding box</param>
    /// <param name="lines">Lines of intersect bounding box</param>
    /// <param name="mindist">Maximum distance to be checked</param>
    /// <returns>Approximated vertical distance</returns>
    static double Bump(List<Point2d> pnts, List<Line2d> lines, double mindist) {
      // This is a sweep in y. Lines enter the active list at their start node and leave at their
      // end node, and each point is measured only against the lines active at its height.
      List<BumpNode> nodes = new List<BumpNode>();

      // Build node tables
      for (int i = 0; i < pnts.Count; i++) nodes.Add(new BumpNode(pnts[i], null, 0));
      for (int i = 0; i < lines.Count; i++) {
        BumpNode start, end;
        end = new BumpNode(lines[i].End, lines[i], 2);
        nodes.Add(end);
        start = new BumpNode(lines[i].Start, lines[i], 1);
        // The start node hands its list position to its end node so the line can be erased
        // directly, without a search.
        start.end = end;
        nodes.Add(start);
      }
      nodes.Sort();
      // Llok for closest distance
      LinkList<Line2d> aet = new LinkList<Line2d>();
      foreach (BumpNode n in nodes) {
        if (n.type == 0) {
          foreach (Line2d l in aet) {
            // This is the horizontal gap from the point to the edge at the point's height.
            double dist = Math.Abs(n.pt.X - GetX(l, n.pt.Y));
            if (dist < mindist) mindist = dist;
            if (mindist <= 0d) return mindist;
          }
        } else if (n.type == 1) {
          LinkListNode<Line2d> pos = aet.AddFirst(n.l);
          n.end.aet = pos;
        } else aet.Erase(n.aet);
      }
      return mindist;
    }

    static double BumpOld(List<Point2d> pnts, List<Line2d> lines, double mindist) {
      foreach (Point2d s in pnts) {
        for (int i = 0; i < lines.Count; i++) {
          if (lines[i] == null) continue;
          // Lines sorted by start y whose top lies below the point are nulled out. Points come in
          // ascending y, so later points would never need those lines.
          if (lines[i].End.Y < s.Y) { lines[i] = null; continue; }
          // Lines are sorted by start, so once a line begins above the point, every later line
          // does as well.
          if (lines[i].Start.Y > s.Y) {
            break;
          }
          double dist = Math.Abs(s.X - GetX(lines[i], s.Y));
          if (dist < mindist) mindist = dist;
          if (mindist <= 0d) return mindist;
        }
      }
      return mindist;
    }

    static double GetX(Line2d l, double y) {
      double dx = l.End.x - l.Start.x;
      double dy = l.End.y - l.Start.y;
      // Heights outside the edge clamp to an endpoint, and this also avoids dividing by zero when
      // dy is 0.
      if (y >= l.End.Y) return l.End.X;
      if (y <= l.Start.Y) return l.Start.X;
      return (dx / dy) * (y - l.Start.y) + l.Start.x;
    }
  }
}
