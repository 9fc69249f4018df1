/*
 * Represents a circular arc or a straight segment in 3d by storing a 2d arc in a local plane, plus
 * that plane's Normal and signed offset Z. WorldMatrix is built from Normal and Z. It maps local
 * 2d coordinates into world space, and its inverse maps them back, so ToPlane and ToWorld wrap
 * almost every query: points go into the plane, the Arc2d does the geometry, and results are
 * lifted out again. The three-point constructors take the plane from the triangle start–on–end and
 * call CreateLine when the points are nearly collinear. Transform and Split rebuild arcs from
 * three world points through that same constructor.
 */
using System;
using System.Linq;
namespace DALVEREX.Telnora
{
    /// <summary>
    ///  this is a 3d arc
    ///  Bulge = tan( theta/4 )
    /// </summary>
    public class Arc3d : IExtents3d
  {
    /// <summary>
    /// Geometry in local plane coordinates; every world-space result passes through ToWorld, so
    /// replacing it without matching Normal and Z moves the arc.
    /// </summary>
    public Arc2d Arc;
    /// <summary>
    /// Plane normal; together with Z it fixes WorldMatrix, so changing it alone re-orients the
    /// stored arc.
    /// </summary>
    public Vector3d Normal;
    /// <summary>
    /// Signed distance of the arc's plane from the origin along Normal, passed as the offset to
    /// Matrix3d.ArbitraryAxis.
    /// </summary>
    private double Z;


    #region Construction

    /// <summary>
    /// Copy constructor; Arc and Normal are copied into new objects, so the two arcs can be edited
    /// independently.
    /// </summary>
    public Arc3d(Arc3d a)
    {
      Arc = new Arc2d(a.Arc);
      Normal = new Vector3d(a.Normal);
      Z = a.Z;
    }

    /// <summary>
    /// Puts a copy of the 2d arc on a plane whose Normal is the world Z axis, with z as the plane
    /// offset.
    /// </summary>
    public Arc3d(Arc2d arc, double z)
    {
      Arc = new Arc2d(arc);
      Z = z;
      Normal = new Vector3d(0, 0, 1);
    }

    public Arc3d(Point3d start, Point3d on, Point3d end)
    {
      Line3d line = new Line3d(start, end);
      // A missing middle point, or one within 1e-6 of the infinite line through start and end,
      // gives no usable plane, so a straight segment is built instead.
      if (on==null || line.DistanceInfinite( on ) < 1e-6)
      {
        CreateLine( start, end );
        return;
      }

      Triangle3d tri = new Triangle3d(start, on, end);
      Normal = tri.Normal;
      Normal.Normalize();
      Plane3d pl = new Plane3d(Point3d.Origo, Normal);
      // Z is the distance from start to the plane through the origin with this normal, negated
      // when start lies on its Left side; for example, if start is 5 units from that plane, Z is 5
      // or -5.
      Z = start.Distance(pl.ClosestPoint(start));
      if (pl.Side(start) == Side.Left)
        Z = -Z;
      // The inverse world matrix carries the three points into the plane frame, where they lie in
      // the local plane, so only their x and y feed the 2d three-point fit.
      Matrix3d mat = WorldMatrix.Inverse;
      Point3d start2 = new Point3d(start);
      Point3d on2 = new Point3d(on);
      Point3d end2 = new Point3d(end);
      start2.Transform(mat);
      on2.Transform(mat);
      end2.Transform(mat);
      Arc = Arc2d.Create3p(new Point2d(start2.x, start2.y),
                           new Point2d(on2.x, on2.y),
                           new Point2d(end2.x, end2.y));
    }
    /// <summary>
    /// Same as the three-point constructor, except that acc replaces the fixed 1e-6 collinearity
    /// threshold and is also passed on to the 2d fit.
    /// </summary>
    public Arc3d(Point3d start, Point3d on, Point3d end, double acc)
    {
      Line3d line = new Line3d(start, end);
      if ( on==null || line.DistanceInfinite( on ) < acc)
      {
        CreateLine( start, end );
        return;
      }

      Triangle3d tri = new Triangle3d(start, on, end);
      Normal = tri.Normal;
      Normal.Normalize();
      Plane3d pl = new Plane3d(Point3d.Origo, Normal);
      Z = start.Distance(pl.ClosestPoint(start));
      if (pl.Side(start) == Side.Left)
        Z = -Z;
      Matrix3d mat = WorldMatrix.Inverse;
      Point3d start2 = new Point3d(start);
      Point3d on2 = new Point3d(on);
      Point3d end2 = new Point3d(end);
      start2.Transform(mat);
      on2.Transform(mat);
      end2.Transform(mat);
      Arc = Arc2d.Create3p(new Point2d(start2.x, start2.y),
                            new Point2d(on2.x, on2.y),
                            new Point2d(end2.x, end2.y), acc );

    }
    // creates a line
    public Arc3d(Point3d start, Point3d end)
    {
      CreateLine( start, end );
    }

    // startpoint, endpoint and tangentvector in start
    public Arc3d(Point3d start, Point3d end, Vector3d tangent)
    {
      // The point start + tangent, together with start and end, fixes the plane; a tangent along
      // the start–end line gives a straight segment.
      Point3d on = start + tangent;
      Line3d line = new Line3d(start, end);
      if (line.DistanceInfinite(on) < 1e-6)
      {
        CreateLine(start, end);
        return;
      }

      Triangle3d tri = new Triangle3d(start, on, end);
      Normal = tri.Normal;
      Normal.Normalize();
      Plane3d pl = new Plane3d(Point3d.Origo, Normal);
      Z = start.Distance(pl.ClosestPoint(start));
      if (pl.Side(start) == Side.Left)
        Z = -Z;
      Matrix3d mat = WorldMatrix.Inverse;
      Point3d start2 = new Point3d(start);
      Point3d end2 = new Point3d(end);
      start2.Transform(mat);
      end2.Transform(mat);
      on.Transform(mat);

      Point2d start22 = new Point2d( start2.x, start2.y );
      Point2d on22 = new Point2d( on.x, on.y );
      Point2d end22 = new Point2d( end2.x, end2.y );
      // The start direction in the plane is the angle from start toward the transformed tangent
      // point, and CreateSED builds the arc from start, end and that angle.
      double startAngle = start22.Angle( on22 );
      Arc = Arc2d.CreateSED(start22, end22, startAngle);
    }

    #endregion  Construction

    /// <summary>
    /// Transforms this arc, by a transformation matrix. translation not applied.
    /// </summary>
    /// <param name="mat"></param>
    public void Transform(Matrix3d mat)
    {
      // The arc is rebuilt from its transformed start, mid and end points, so its direction is
      // kept; a matrix that makes them collinear turns the arc into a straight segment.
      Point3d start = StartPoint;
      Point3d mid = MidPoint;
      Point3d end = EndPoint;
      start.Transform( mat );
      mid.Transform( mat );
      end.Transform( mat );
      Arc3d grr2 = new Arc3d(start, mid, end);
      Arc = grr2.Arc;
      Normal = grr2.Normal;
      Z = grr2.Z;
    }

    // start can be moved, but end is untouched.
    public void SetStart(Point3d pt)
    {
      // The point is projected into the arc's plane first, so any component along Normal is
      // dropped.
      Arc.SetStart( ToPlane(pt ));
    }
    public void SetEnd(Point3d pt)
    {
      Arc.SetEnd( ToPlane( pt ));
    }

    // get startpoint
    public Point3d StartPoint
    {
      get
      {
        return ToWorld(Arc.Start);
      }
    }

    public Point3d EndPoint
    {
      get
      {
        return ToWorld(Arc.End);
      }
    }
    // get midpoint
    public Point3d MidPoint
    {
      get
      {
        return ToWorld( Arc.MidPoint );
      }
    }
    // center point
    public Point3d Center
    {
      get
      {
        return ToWorld( Arc.Center );
      }
    }
    public double Length
    {
      get
      {
        return Arc.Length;
      }
    }

    public double Radius
    {
      get
      {
        return Arc.Radius;
      }
    }

    // performs a line, assumes start != end have been performed,
    // and renders the z-values;
    private void CreateLine(Point3d start, Point3d end)
    {
      // renact the normal, not is (0,0,0);
      double dx = Math.Abs( end.X - start.X );
      double dy = Math.Abs( end.Y - start.Y );

      // A helper point one unit off start, along X or Y depending on which span is smaller, forms
      // a triangle with start and end whose normal is perpendicular to the segment; for start
      // (0,0,0) and end (0,10,0), dx 0 < dy 10 picks (1,0,0).
      Triangle3d tri = new Triangle3d(
        dx < dy ? new Point3d( start.X + 1, start.Y, start.Z ) : 
                  new Point3d( start.X, start.Y + 1, start.Z ),
        start,
        end);
      Normal = tri.Normal;
      // A normal shorter than 0.5 marks a degenerate triangle, and the world Z axis is used
      // instead.
      if (Normal.Length < .5)
        Normal = new Vector3d(0, 0, 1);
      Plane3d pl = new Plane3d(Point3d.Origo, Normal);
      Z = start.Distance(pl.ClosestPoint(start));
      if (pl.Side(start) == Side.Left)
        Z = -Z;
      Matrix3d mat = WorldMatrix.Inverse;
      Point3d start2 = new Point3d(start);
      Point3d end2 = new Point3d(end);
      start2.Transform(mat);
      end2.Transform(mat);
      // The segment is stored as an Arc2d between the two in-plane endpoints, with 0 as its third
      // argument.
      Arc = new Arc2d(new Point2d(start2.x, start2.y),
                      new Point2d(end2.x, end2.y), 0);
    }

    public Matrix3d WorldMatrix
    {
      get
      {
        // This is recomputed from Normal and Z on every access, which is why loops such as Flatten
        // and Split keep a local copy.
        return Matrix3d.ArbitraryAxis(Normal, Z);
      }
    }

    // returns sweep angle
    public double SweepAngle
    {
      get
      {
        return Arc.SweepAngle;
      }
    }

    public double Bulge
    {
      get
      {
        return Arc.Bulge;
      }
      set
      {
        Arc.Bulge = value;
      }
    }

    public bool Linear
    {
      get
      {
        return Arc.Linear;
      }
    }

    // reverse direction of this arc
    public void Reverse()
    {
      Arc.Reverse();
    }

    public Extents3d Extents
    {
      get
      {
        // A straight segment's box is simply the box of its two endpoints.
        if (Linear)
          return new Extents3d(StartPoint, EndPoint);

        // 2d
        Matrix3d backToWorld = WorldMatrix;
        Matrix3d toOrthogonal = backToWorld * Matrix3d.Rotate(Point3d.Origo, Vector3d.XAxis, -Math.PI / 2);

        Arc2d localArc = this.Arc;
        // A clockwise arc is reversed on a copy, so the ellipse's parameter range runs
        // counterclockwise over the same points without changing this arc.
        if (localArc.Direction != Direction.CCW)
        {
          localArc = new Arc2d(localArc);
          localArc.Reverse();
        }

        // The arc is modelled as an elliptical segment with equal radii so its 2d extents can be
        // taken after transforming. One copy goes through the world matrix for the X and Y ranges;
        // the other goes through the world matrix combined with a -90° rotation about X, and that
        // copy's vertical range supplies the third coordinate range.
        Ellipse2d circle1 = new Ellipse2d(localArc.Center,
                                          localArc.Radius, localArc.Radius,
                                          0);
        circle1.StartParam = localArc.StartAngle;
        circle1.EndParam = localArc.EndAngle;
        Ellipse2d circle2 = new Ellipse2d(circle1);
        Matrix2d mat3 = backToWorld.AsMatrix2d();
        circle1.Transform(mat3);
        Matrix2d mat4 = toOrthogonal.AsMatrix2d();
        circle2.Transform(mat4);
        Extents2d e1 = circle1.Extents;
        Extents2d e2 = circle2.Extents;
        return new Extents3d(e1.Left, e1.Bottom, e2.Bottom,
                             e1.Right, e1.Top, e2.Top);
      }
    }

    public Point2d ToPlane(Point3d pt)
    {
      // ToPlane discards the local z after the inverse transform, so a point off the plane is
      // projected onto it; ToWorld places points at local z 0.
      Matrix3d m1 = WorldMatrix;
      Point3d temp = new Point3d(pt);
      temp.Transform( m1.Inverse );
      return new Point2d( temp.x, temp.y );
    }
    public Point3d ToWorld(Point2d pt)
    {
      Point3d temp = new Point3d(pt.x, pt.y, 0);
      Matrix3d m1 = WorldMatrix;
      temp.Transform(m1);
      return temp;
    }

    // evalutes at param in 3d
    public Point3d Eval(double param)
    {
      return ToWorld( Arc.Eval( param ) );
    }

    // returns param closest to the point
    public double Param(Point3d pt)
    {
      return Arc.Param(ToPlane(pt));
    }

    // returns closest point to given point
    public Point3d ClosestPoint(Point3d frompt)
    {
      return ToWorld(Arc.ClosestPoint(ToPlane(frompt)));
    }

    // returns tangent vector (in 3d)
    public Vector3d Tangent(double param)
    {
      // Arc.Tangent gives a direction angle at the in-plane point; it becomes a unit vector in the
      // local XY plane and is then carried into world space.
      double lt = Arc.Tangent(Arc.Eval(param));
      Vector3d v1 = new Vector3d(Math.Cos(lt), Math.Sin(lt), 0);
      v1.Transform(WorldMatrix);
      return v1;
    }

    // returns distance of given point to arc.
    public double Distance(Point3d pt)
    {
      // The closest point is found after projecting pt into the plane, but the distance is
      // measured from the original 3d point, so any offset from the plane is included.
      Point3d t1 = ClosestPoint(pt);
      return pt.Distance(t1);
    }

    // splits at given param
    public void Split(double param, out Arc3d arc1, out Arc3d arc2)
    {
      // arccircle.split
      Arc2d arc11, arc22;
      // Each half is lifted to world space as start, mid and end points and rebuilt through the
      // three-point constructor, which recomputes its own plane.
      Arc.Split(param, out arc11, out arc22);
      Matrix3d mat = WorldMatrix;
      Point3d start = new Point3d(arc11.Start);
      Point3d mid = new Point3d(arc11.MidPoint);
      Point3d end = new Point3d(arc11.End);
      start.Transform(mat);
      mid.Transform(mat);
      end.Transform(mat);
      arc1 = new Arc3d(start, mid, end);
      start = new Point3d(arc22.Start);
      mid = new Point3d(arc22.MidPoint);
      end = new Point3d(arc22.End);
      start.Transform(mat);
      mid.Transform(mat);
      end.Transform(mat);
      arc2 = new Arc3d(start, mid, end);
    }

    // return new arc, where parameters are not hardcoded into circle
    public Arc3d Split(double par1, double par2)
    {
      // The middle point is evaluated at the average parameter; for example, par1 0.2 and par2 0.6
      // make the new arc pass through Eval(0.4).
      double par = (par1 + par2)*0.5;
      return new Arc3d( Eval( par1 ), Eval( par ), Eval( par2 ) );
    }

        /// <summary>
        /// Returns a polygon defined by this arc, with a given tolerance.
        /// </summary>
        /// <param name="tol"></param>
        /// <returns>Poly3d</returns>
        public Poly3d Flatten(double tol, FlattenMode mode)
        {
          // Flattening happens in the plane; each node is lifted to world space and the Closed
          // flag is copied over.
          Poly2d r1 = Arc.Flatten( tol, mode );
          Poly3d r2 = new Poly3d();
          Matrix3d mat = WorldMatrix;
          for (int i = 0; i < r1.NodeCount; i++)
          {
            Point3d pt = new Point3d( (Point2d)r1[i] );
            pt.Transform(mat);
            r2.Add(pt);
          }
          r2.Closed = r1.Closed;
          return r2;
        }

        public Poly3d Flatten(double tol, double maxDeltaAngle)
        {
          // Same as the other overload, but the 2d flattening is limited by maxDeltaAngle instead
          // of a FlattenMode.
          Poly2d r1 = Arc.Flatten(tol, maxDeltaAngle );
          Poly3d r2 = new Poly3d();
          Matrix3d mat = WorldMatrix;
          for (int i = 0; i < r1.NodeCount; i++)
          {
            Point3d pt = new Point3d((Point2d)r1[i]);
            pt.Transform(mat);
            r2.Add(pt);
          }
          r2.Closed = r1.Closed;
          return r2;
        }


        #region Sweeping
        /// <summary>
        /// For a sweep below π/4 with directions less than 1° apart, plain interpolation is
        /// returned. Otherwise both vectors and the normal are taken into the plane frame,
        /// interpolated there by the 2d arc, and the result is transformed back.
        /// </summary>
        public Vector3d InterpolateVectors(Vector3d startDir, Vector3d endDir, double t, bool linlength = false, bool swingTiltAlgorithm = false)
        {
          Vector3d v1 = new Vector3d(startDir);
          Vector3d v2 = new Vector3d(endDir);

          // small sweeps with nearly parallel vectors
          if (SweepAngle < Math.PI / 4 && v1.Angle(v2) < Math.PI / 180.0)
            return v1.Interpolate(v2, t);

          Vector3d planenormal = new Vector3d(Normal);
          Matrix3d world = WorldMatrix;
          Matrix3d toPlane = world.Inverse;
          v1.Transform(toPlane);
          v2.Transform(toPlane);
          // The sign of the plane-frame normal's z is handed to Arc.InterpolateVectors as a flag.
          planenormal.Transform(toPlane);
          // compute in plane.
          Vector3d res = Arc.InterpolateVectors(v1, v2, t, swingTiltAlgorithm, planenormal.z > 0.0);
          res.Transform(world);
          if (linlength)
          {
            // With linlength, the result length is interpolated linearly between the input
            // lengths; for example, lengths 2 and 4 at t = 0.25 give 2.5.
            double len1 = startDir.Length;
            double len2 = endDir.Length;
            res.Length = len1 + (len2 - len1) * t;
          }
          return res;
        }

        #endregion

        /// <summary>
        /// Returns a copy of the arc in its own plane.
        /// </summary>
        /// <returns></returns>
        public Arc2d To2dArc()
    {
      // The copy keeps callers from changing this arc through the returned object.
      return new Arc2d(Arc);
    }
    /// <summary>
    /// Projection to 2d arc, highly cpu intensive ( unless `tis a line ).
    /// </summary>
    /// <param name="acc">Acceptable error. 0 returns exact arc</param>
    /// <returns>The new Arc2d.</returns>
    public Arc2d ToArc2d(double acc = 0.0)
    {
            // Start, mid and end are evaluated in world space and their z is dropped, so the
            // result is the arc through their projections onto the world XY plane; a positive acc
            // is passed to the fit.
            if (acc <= 0)
                return Arc2d.Create3p(new Point2d(StartPoint.x,StartPoint.y),
                           new Point2d(MidPoint.x,MidPoint.y),
                           new Point2d(EndPoint.x,EndPoint.y));
            else
                return Arc2d.Create3p(new Point2d(StartPoint.x,StartPoint.y),
                                      new Point2d(MidPoint.x,MidPoint.y),
                                      new Point2d(EndPoint.x,EndPoint.y),acc);
    }

    }
}
