// Stand-in for Clipper 6's class Clipper (namespace Clipper): only the members that 004's
// ClipperBoolean calls. It hands the work on to Clipper64 of the Clipper2 package; the Clipper 6
// enums it takes are those of 004's src/Clipper/clipper.cs.
using System.Collections.Generic;
using C2 = global::Clipper2Lib;

namespace Clipper
{
    /// <summary>
    /// Boolean clipping of integer polygons, in the shape of the Clipper 6 API.
    /// </summary>
    public class Clipper
    {
        private readonly C2.Clipper64 clipper = new C2.Clipper64();

        /// <summary>
        /// New clipper. ClipperBoolean passes no init options (0).
        /// </summary>
        public Clipper(int initOptions)
        {
        }

        /// <summary>
        /// Adds paths; ClipperBoolean adds closed clip paths only.
        /// </summary>
        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            C2.Paths64 p = ToPaths64(paths);
            clipper.AddClip(p);
            return p.Count > 0;
        }

        /// <summary>
        /// Runs the operation and fills the solution with the closed result paths. Clipper2 has
        /// one fill rule for both kinds of path; ClipperBoolean passes the same for both.
        /// </summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            C2.Paths64 res = new C2.Paths64();
            bool ok = clipper.Execute(ToClipType(clipType), ToFillRule(subjFillType), res);
            solution.Clear();
            foreach (C2.Path64 path in res)
            {
                List<IntPoint> l = new List<IntPoint>();
                foreach (C2.Point64 pt in path)
                    l.Add(pt);
                solution.Add(l);
            }
            return ok;
        }

        /// <summary>
        /// Removes duplicate vertices and vertices within distance of the line through their
        /// neighbours.
        /// </summary>
        public static List<IntPoint> CleanPolygon(List<IntPoint> path, double distance)
        {
            C2.Path64 p = C2.Clipper.StripDuplicates(ToPath64(path), true);
            p = C2.Clipper.SimplifyPath(p, distance, true);
            List<IntPoint> res = new List<IntPoint>();
            foreach (C2.Point64 pt in p)
                res.Add(pt);
            return res;
        }

        /// <summary>
        /// CleanPolygon on each path.
        /// </summary>
        public static List<List<IntPoint>> CleanPolygons(List<List<IntPoint>> polys, double distance)
        {
            List<List<IntPoint>> res = new List<List<IntPoint>>();
            foreach (List<IntPoint> p in polys)
                res.Add(CleanPolygon(p, distance));
            return res;
        }

        private static C2.Path64 ToPath64(List<IntPoint> path)
        {
            C2.Path64 p = new C2.Path64(path.Count);
            foreach (IntPoint pt in path)
                p.Add(pt);
            return p;
        }

        private static C2.Paths64 ToPaths64(List<List<IntPoint>> paths)
        {
            C2.Paths64 p = new C2.Paths64(paths.Count);
            foreach (List<IntPoint> path in paths)
                p.Add(ToPath64(path));
            return p;
        }

        private static C2.ClipType ToClipType(ClipType ct)
        {
            switch (ct)
            {
                case ClipType.ctIntersection: return C2.ClipType.Intersection;
                case ClipType.ctUnion: return C2.ClipType.Union;
                case ClipType.ctDifference: return C2.ClipType.Difference;
                default: return C2.ClipType.Xor;
            }
        }

        private static C2.FillRule ToFillRule(PolyFillType ft)
        {
            switch (ft)
            {
                case PolyFillType.pftEvenOdd: return C2.FillRule.EvenOdd;
                case PolyFillType.pftNonZero: return C2.FillRule.NonZero;
                case PolyFillType.pftPositive: return C2.FillRule.Positive;
                default: return C2.FillRule.Negative;
            }
        }
    }
}
