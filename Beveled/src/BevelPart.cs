/*
 * Models a beveled part as ribbons, each a pair of closed 2D outlines for the bottom and top faces
 * joined by connections, and turns them into 3D data for display and editing. A 2D point (x, y)
 * becomes a 3D point (x, height, -y), with the bottom face at -Thickness/2 and the top at
 * +Thickness/2. Outline segments, snap points and triangulated surfaces are built on first request
 * and then reused. Picked 3D points are mapped back to 2D and matched to an outline within 0.01,
 * which lets connections be created, listed and deleted as parameter pairs on the outlines.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Telnora;
using OpenTK.Graphics;

namespace Beveled
{
    public class BevelPart
    {
        /// <summary>
        /// Picks which outline of a ribbon, top or bottom, TriangulateSurface walks, so one routine
        /// builds both surfaces.
        /// </summary>
        delegate Poly2d GetPoly(Ribbon ribbon);

        /// <summary>
        /// Full distance between the two faces; the part is centered on height zero, so each face
        /// lies half of this away from it.
        /// </summary>
        public readonly double Thickness;
        public List<Ribbon> Ribbons;
        /// <summary>
        /// These results are computed once, on first request, and reused; nothing in this class
        /// clears them.
        /// </summary>
        private List<Line3d> lines;
        private Cache<Connection, Point3d> midpointCache;
        private List<Pair<Point3d, Poly2d>> magnetoPoints;
        private Region2d topsurface;
        private Region2d btmsurface;
        
        public BevelPart(double thickness, IEnumerable<Ribbon> ribbons)
        {
            this.Thickness = thickness;
            Ribbons = new List<Ribbon>(ribbons);

            // For a connection, finds the first ribbon whose list holds it, evaluates the top
            // outline at TopParam and the bottom at BottomParam, lifts each to its face height and
            // returns the midpoint of the joining 3D line.
            this.midpointCache = new Cache<Connection, Point3d>(conn =>
            {
                Ribbon ribbon = null;
                foreach (Ribbon candidate in ribbons)
                    if (candidate.Connections.Contains(conn))
                    {
                        ribbon = candidate;
                        break;
                    }

                Point2d top = ribbon.Top.Eval(conn.TopParam);
                Point2d btm = ribbon.Bottom.Eval(conn.BottomParam);

                Point3d top3D = From2DTo3D(top, BottomY + Thickness);
                Point3d btm3D = From2DTo3D(btm, BottomY);

                Line3d line = new Line3d(top3D, btm3D);
                return line.MidPoint;
            });
        }

        /// <summary>
        /// Fits the outlines into a 2-unit box around the origin: extents 4 wide and 2 high
        /// centered at (3, 1) give a translation by (-3, -1) and a scale of 2 / 4 = 0.5.
        /// </summary>
        public BevelPart Normalize()
        {
            Extents2d extents = new Extents2d();
            foreach (Ribbon ribbon in Ribbons)
            {
                extents.Append(ribbon.Top.Extents);
                extents.Append(ribbon.Bottom.Extents);
            }

            Matrix2d matrix = Matrix2d.CreateTranslation(-extents.Center.x, -extents.Center.y);
            double max = Math.Max(extents.Width, extents.Height);
            double scale = 2 / max;
            matrix *= Matrix2d.CreateScaling(scale, scale);

            foreach (Ribbon ribbon in Ribbons)
            {
                ribbon.Top.Transform(matrix);
                ribbon.Bottom.Transform(matrix);
            }

            // The existing ribbon polylines are transformed in place and handed to the new part,
            // and the thickness is scaled by the same factor so proportions hold (0.2 becomes 0.1
            // at scale 0.5).
            return new BevelPart(scale * Thickness, Ribbons);
        }

        /// <summary>
        /// Emits the bottom outline at BottomY and then the top at the top height for each ribbon,
        /// as flat 3D segments.
        /// </summary>
        public List<Line3d> ComputeVectorizedGeometry()
        {
            if (lines == null)
            {
                lines = new List<Line3d>();
                foreach (Ribbon ribbon in Ribbons)
                {
                    foreach (Arc2d arc in ribbon.Bottom)
                        lines.AddRange(LinesFromArc(arc, BottomY));
                    foreach (Arc2d arc in ribbon.Top)
                        lines.AddRange(LinesFromArc(arc, BottomY + Thickness));
                }
            }
            return lines;
        }

        /// <summary>
        /// Thickness 0.1 gives a bottom face at -0.05 and a top face at 0.05.
        /// </summary>
        private double BottomY
        {
            get { return -Thickness / 2; }
        }

        private double TopY
        {
            get { return BottomY + this.Thickness; }
        }

        /// <summary>
        /// A straight arc yields exactly one segment; a curved one is split by Vectorize.
        /// </summary>
        private IEnumerable<Line3d> LinesFromArc(Arc2d arc, double y)
        {
            List<Line3d> lines = new List<Line3d>();
            if (arc.Linear)
                lines.Add(new Line3d(From2DTo3D(arc.Start, y), From2DTo3D(arc.End, y)));
            else
                lines.AddRange(Vectorize(arc, y));
            return lines;
        }

        /// <summary>
        /// Samples the arc at parameters 0 to 1 in steps of about 5 degrees: a 90 degree sweep
        /// gives 18 steps and 19 points; any sweep under 5 degrees gives one step, so only the two
        /// ends.
        /// </summary>
        private IEnumerable<Point2d> Vectorize(Arc2d arc)
        {
            List<Point2d> points = new List<Point2d>();
            int step = (int)(arc.SweepAngle / Angle.Degrees(5).InRadians);
            if (step < 1) step = 1;
            double stepSize = 1 / (double)step;
            for (int i = 0; i <= step; ++i)
            {
                double param = i * stepSize;
                arc.Eval(param);
                points.Add(arc.Eval(param));
            }
            return points;
        }

        /// <summary>
        /// Same stepping as the point version but returns step segments joining consecutive
        /// samples, so a 90 degree arc becomes 18 segments at height y.
        /// </summary>
        private IEnumerable<Line3d> Vectorize(Arc2d arc, double y)
        {
            List<Line3d> lines = new List<Line3d>();
            int step = (int)(arc.SweepAngle / Angle.Degrees(5).InRadians);
            if (step < 1) step = 1;
            double stepSize = 1 / (double)step;
            for (int i = 0; i < step; ++i)
            {
                double param = i * stepSize;
                Point3d start = From2DTo3D(arc.Eval(param), y);
                Point3d end = From2DTo3D(arc.Eval(param + stepSize), y);
                lines.Add(new Line3d(start, end));
            }
            return lines;
        }

        /// <summary>
        /// The 2D y turns into negative 3D z: (1, 2) at height 0.5 becomes (1, 0.5, -2).
        /// </summary>
        private Point3d From2DTo3D(Point2d point2d, double y)
        {
            return new Point3d(point2d.x, y, -point2d.y);
        }

        /// <summary>
        /// Computed on first request for each connection and reused afterwards.
        /// </summary>
        public Point3d GetMidPoint(Connection conn)
        {
            return midpointCache[conn];
        }

        private Pair<Point3d, Poly2d> MagnetoPoint(Point2d point2d, Poly2d poly2d, double y)
        {
            Point3d p3 = From2DTo3D(point2d, y);
            return new Pair<Point3d, Poly2d>(p3, poly2d);
        }
        
        /// <summary>
        /// Removes the connection from every ribbon's list.
        /// </summary>
        public void DeleteConnection(Connection connection)
        {
            foreach (Ribbon ribbon in Ribbons)
                ribbon.Connections.Remove(connection);
        }

        /// <summary>
        /// Pairs every connection with its midpoint, so a pick near that point can name the
        /// connection to delete.
        /// </summary>
        public List<Pair<Point3d, Connection>> ComputeDeletePoints()
        {
            List<Pair<Point3d, Connection>> points = new List<Pair<Point3d, Connection>>();
            foreach (Ribbon ribbon in Ribbons)
                foreach (Connection conn in ribbon.Connections)
                    points.Add(new Pair<Point3d, Connection>(GetMidPoint(conn), conn));
            return points;
        }
        
        /// <summary>
        /// Snap points are the start and midpoint of each outline arc, lifted to that outline's
        /// face height and tagged with the outline they lie on.
        /// </summary>
        public List<Pair<Point3d, Poly2d>> ComputeMagnetoPoints()
        {
            if (magnetoPoints == null)
            {
                List<Pair<Point3d, Poly2d>> points = new List<Pair<Point3d, Poly2d>>();
                foreach (Ribbon ribbon in Ribbons)
                {
                    foreach (Arc2d arc in ribbon.Bottom)
                    {
                        points.Add(MagnetoPoint(arc.Start, ribbon.Bottom, BottomY));
                        points.Add(MagnetoPoint(arc.MidPoint, ribbon.Bottom, BottomY));
                    }
                    foreach (Arc2d arc in ribbon.Top)
                    {
                        points.Add(MagnetoPoint(arc.Start, ribbon.Top, TopY));
                        points.Add(MagnetoPoint(arc.MidPoint, ribbon.Top, TopY));
                    }
                }
                magnetoPoints = points;
            }
            return magnetoPoints;
        }

        /// <summary>
        /// Connects two picked points only when one lies on the bottom face and the other on the
        /// top face; otherwise it does nothing.
        /// </summary>
        public void CreateConnection(Point3d onePoint, Point3d anotherPoint)
        {
            if (onePoint == null || anotherPoint == null)
                return;
            
            // Orders the pair so the lower point is taken as the bottom end whatever order the
            // caller passed.
            Point3d vert = onePoint, horiz = anotherPoint;
            if (vert.y > horiz.y)
                Calc.Swap<Point3d>(ref vert, ref horiz);
            
            // top is horiz, bottom is vert
            if (!Calc.Equals(vert.y, BottomY))
                return;
            if (!Calc.Equals(horiz.y, TopY))
                return;
            
            // Both ends are projected back to 2D to look up parameters on the outlines.
            Point2d bottomPoint = new Point2d(vert.x, -vert.z);
            Point2d horizPoint = new Point2d(horiz.x, -horiz.z);
            
            // The connection goes to the first ribbon whose bottom and top outlines both lie
            // within 0.01 of the projected ends; an exception from a lookup skips that ribbon.
            foreach (Ribbon ribbon in Ribbons)
            {
                double? bp;
                try
                {
                    bp = GetParam(ribbon.Bottom, bottomPoint);
                }
                catch
                {
                    continue;
                }
                double? tp;
                try
                {
                    tp = GetParam(ribbon.Top, horizPoint);
                }
                catch
                {
                    continue;
                }
                if (tp != null && bp != null)
                {
                    TryAddConnection(ribbon, tp.Value, bp.Value);
                    return;
                }
            }
        }

        private void TryAddConnection(Ribbon ribbon, double top, double bottom)
        {
            Connection connection = new Connection(top, bottom);
            ribbon.Connections.Add(connection);
        }

        /// <summary>
        /// Returns the outline parameter of the closest point if it lies within 0.01 of the given
        /// point, and null otherwise.
        /// </summary>
        private static double? GetParam(Poly2d poly, Point2d point)
        {
            Point2d closest = poly.ClosestPoint(point);
            if (closest.Distance(point) < 0.01)
                return poly.Param(closest);
            return null;
        }

        /// <summary>
        /// Writes one line per ribbon holding its top and bottom parameter pairs separated by
        /// spaces; a ribbon without connections still gives an empty line.
        /// </summary>
        public string GetConnectionListString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (Ribbon ribbon in Ribbons)
            {
                foreach (Connection conn in ribbon.Connections)
                    sb.AppendFormat("{0} {1} ", conn.TopParam.ToString().Replace(",", "."), conn.BottomParam.ToString().Replace(",", "."));
                sb.Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The box corners come from the vectorized outlines, taken coordinate by coordinate.
        /// </summary>
        public Point3d GetMinPoint()
        {
            return Apply(Math.Min, Double.MaxValue);
        }

        public Point3d GetMaxPoint()
        {
            return Apply(Math.Max, Double.MinValue);
        }

        delegate double CoordFunc(double d1, double d2);
        /// <summary>
        /// Folds func over every segment end for x, y and z separately; with no segments the
        /// initial value comes back in each coordinate.
        /// </summary>
        private Point3d Apply(CoordFunc func, double initial)
        {
            double x = initial, y = initial, z = initial;
            List<Line3d> lines = ComputeVectorizedGeometry();
            
            foreach (Line3d line in lines)
            {
                x = func(x, line.Start.x);
                x = func(x, line.End.x);
                y = func(y, line.Start.y);
                y = func(y, line.End.y);
                z = func(z, line.Start.z);
                z = func(z, line.End.z);
            }

            return new Point3d(x, y, z);
        }

        public Region2d TriangulateTopSurface()
        {
            if (topsurface == null)
                topsurface = TriangulateSurface(ribbon => ribbon.Top);
            return topsurface;
        }

        public Region2d TriangulateBottomSurface()
        {
            if (btmsurface == null)
                btmsurface = TriangulateSurface(ribbon => ribbon.Bottom);
            return btmsurface;
        }

        /// <summary>
        /// Each ribbon's chosen outline is sampled into points and added as one closed polygon, and
        /// the whole region is then cleaned, normalized and triangulated.
        /// </summary>
        private Region2d TriangulateSurface(GetPoly getpoly)
        {
            Region2d region = new Region2d();
            foreach (Ribbon ribbon in Ribbons)
            {
                List<Point2d> points = new List<Point2d>();

                foreach (Arc2d arc in getpoly(ribbon))
                    points.AddRange(Vectorize(arc));

                Poly2d poly = new Poly2d(points);
                poly.Closed = true;
                region.Add(poly);
            }
            region.Clean(1e-06);
            region.Normalize();
            Decompose2d d2d = new Decompose2d();
            return d2d.Triangulate(region);
        }

        /// <summary>
        /// Connects the picked point to the nearest point on the opposite outline of the ribbon it
        /// lies on; a pick off every ribbon does nothing.
        /// </summary>
        public void CreateClosestPossibleConnection(Point3d point3d)
        {
            Ribbon ribbon = FindRibbonFromPoint(point3d);
            if (ribbon == null)
                return;

            Point3d oppositePoint = FindOppositePoint(point3d, ribbon);
            CreateConnection(point3d, oppositePoint);
        }

        private Point3d FindOppositePoint(Point3d point3d, Ribbon ribbon)
        {
            Poly2d opposite = OppositePoly(point3d, ribbon);
            Point2d p2d = From3DTo2D(point3d);
            Point2d close = opposite.ClosestPoint(p2d);
            // Negating the height gives the opposite face because the faces are symmetric about
            // zero.
            Point3d opp3d = From2DTo3D(close, -point3d.y);
            return opp3d;
        }

        private static Poly2d OppositePoly(Point3d point3d, Ribbon ribbon)
        {
            // A positive height means the top face, so the opposite outline is the bottom one.
            Poly2d opposite = point3d.y > 0 ? ribbon.Bottom : ribbon.Top;
            return opposite;
        }

        /// <summary>
        /// Returns the first ribbon whose top or bottom outline lies within 0.01 of the point in
        /// plan view, or null.
        /// </summary>
        private Ribbon FindRibbonFromPoint(Point3d point3d)
        {
            Point2d projectedPoint = From3DTo2D(point3d);
            foreach (Ribbon candidate in Ribbons)
                if (CloseEnough(projectedPoint, candidate.Top) || CloseEnough(projectedPoint, candidate.Bottom))
                    return candidate;
            return null;
        }

        private static bool CloseEnough(Point2d projectedPoint, Poly2d poly)
        {
            return poly.Distance(projectedPoint) < 0.01;
        }
        
        /// <summary>
        /// Reverses From2DTo3D and drops the height.
        /// </summary>
        private Point2d From3DTo2D(Point3d point3d)
        {
            return new Point2d(point3d.x, -point3d.z);
        }

        /// <summary>
        /// Returns the segments of the outline arc closest to the pick, taken on the top outline
        /// when the pick is at top height and on the bottom otherwise, or null when no ribbon is
        /// near.
        /// </summary>
        public List<Line3d> GetEntityVectorList(Point3d pickpoint)
        {
            Ribbon ribbon = FindRibbonFromPoint(pickpoint);
            if (ribbon == null) 
                return null;
            
            Point2d p2d = From3DTo2D(pickpoint);
            
            if (IsTopPoint(pickpoint))
            {
                Arc2d arc = ribbon.Top.Arc(ribbon.Top.ClosestSegment(p2d));
                return new List<Line3d>(Vectorize(arc, pickpoint.y));
            }

            Arc2d arc2 = ribbon.Bottom.Arc(ribbon.Bottom.ClosestSegment(p2d));
            return new List<Line3d>(Vectorize(arc2, pickpoint.y));
        }

        private bool IsTopPoint(Point3d pickpoint)
        {
            return Calc.Equals(pickpoint.y, TopY);
        }
    }
}
