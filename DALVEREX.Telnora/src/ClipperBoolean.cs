/*
 * Converts between Region2d/Poly2d and Clipper polygon types and runs boolean operations on them.
 * Union, EvenOdd, Intersect and Subtract use Clipper2's double-precision paths rounded to 6
 * decimal places. The integer-based helpers multiply coordinates by the shared static scale on the
 * way in and divide by it on the way out.
 */
using Clipper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DALVEREX.Telnora
{
  using CPolygon = List<Clipper.IntPoint>;
  using CPolygons = List<List<Clipper.IntPoint>>;
  using cc = Clipper2Lib;
  using cpd = Clipper2Lib.PathD;
  using cpsd = Clipper2Lib.PathsD;

  public class ClipperBoolean
  {
    public ClipperBoolean()
    {
    }

    
    /// <summary>
    /// Shared by Convert(Poly2d) and ToRegion(CPolygons): at 1e6, a coordinate of 1.5 becomes the
    /// integer 1500000, so changing it between the two calls misplaces the results.
    /// </summary>
    public static double scale = 1e6;
    public static Region2d Union(Region2d r)
    {
      return ToRegion(
              cc.Clipper.Union(
                ClipperBoolean.Convert(r),
                new cc.PathsD(),
                Clipper2Lib.FillRule.NonZero,
                6));
    }

    /// <summary>
    /// Unions the region with itself under the even-odd rule, so areas covered an even number of
    /// times drop out.
    /// </summary>
    public static Region2d EvenOdd(Region2d r)
    {
      return ToRegion(
              cc.Clipper.Union(
                ClipperBoolean.Convert(r),
                new cc.PathsD(),
                Clipper2Lib.FillRule.EvenOdd, 
                6));
    }
    public static Region2d Union(Poly2d pl)
    {
      Region2d srcRegion = new Region2d(new Poly2d[] { pl });

      return Union(srcRegion);
    }
    public static Region2d Intersect( Region2d r1, Region2d r2)
    {
      return ToRegion(
              cc.Clipper.Intersect(
                Convert(r1), Convert(r2),
                Clipper2Lib.FillRule.NonZero, 6));
    }
    public static Region2d Subtract(Region2d r1, Region2d r2)
    {
      return ToRegion(
        cc.Clipper.Difference(
          Convert(r1), Convert(r2),
          Clipper2Lib.FillRule.NonZero, 6));
    }

    public static Region2d ToRegion(cpsd r)
    {
      Region2d r2 = new Region2d();
      foreach (cpd ccpo in r)
      {
        Poly2d pol = ClipperBoolean.ToPoly(ccpo);
        pol.Closed = true;
        r2.Add(pol);
      }
      return r2;
    }
    public static Poly2d ToPoly(cpd r1) {
      Poly2d r2 = new Poly2d();
      foreach (Clipper2Lib.PointD p in r1)
      {
        r2.Add(new Point2d(p.x, p.y));
      }
      return r2;
    }

    /// <summary>
    /// Polygons with no edges are skipped; the loop runs to NodeCount inclusive, so each path gets
    /// NodeCount + 1 points.
    /// </summary>
    public static cpsd Convert(Region2d r) { 
      cpsd r2 = new cpsd();
      foreach (Poly2d pol1 in r)
      {
        if (pol1.EdgeCount > 0)
        {
          cpd r3 = new cpd();
          for (int i = 0; i <= pol1.NodeCount; i++) {
            Point2d p = pol1[i];
            r3.Add(new Clipper2Lib.PointD(p.x, p.y));
          }
          r2.Add(r3);
        }
      }
      return r2;
    }

    public static CPolygons Convert(Poly2d p) {
      CPolygons r = new CPolygons();
      CPolygon o = new CPolygon();
      for (int i = 0; i <= p.NodeCount; i++)
      {
        Point2d n = p[i];
        o.Add(new IntPoint(n.x * scale, n.y * scale));
      }
      r.Add(o);
      return r;

    }

    /// <summary>
    /// The 1.415 distance is in scaled integer units, which is about 1.415e-6 drawing units at a
    /// scale of 1e6.
    /// </summary>
    public static CPolygons Clean(CPolygons r)
    {
      return Clipper.Clipper.CleanPolygons(r, 1.415);
    }
    public static CPolygon Clean(CPolygon r)
    {
      return Clipper.Clipper.CleanPolygon(r, 1.415);
    }

    /// <summary>
    /// All input paths are added as clip paths and unioned with the non-zero fill rule.
    /// </summary>
    public static CPolygons Union2(CPolygons r1)
    {
      Clipper.Clipper c1 = new Clipper.Clipper(0);
      c1.AddPaths(r1, PolyType.ptClip, true);

      CPolygons r = new CPolygons();
      c1.Execute(ClipType.ctUnion, r, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
      return r;
    }

    /// <summary>
    /// Divides by scale to return to drawing units and marks every output polygon as closed.
    /// </summary>
    public static Region2d ToRegion( CPolygons r )
    {
      Region2d res = new Region2d();
      foreach (CPolygon cp in r)
      {
        Poly2d pp = new Poly2d();
        foreach (IntPoint ip in cp)
        {
          pp.Add(new Point2d( ip.X / scale, ip.Y / scale ));
        }
        pp.Closed = true;
        res.Add(pp);
      }
      return res;
    }


  }


}
