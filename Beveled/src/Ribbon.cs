/*
 * Pairs the top and bottom outlines of one ribbon with the connections between them. Evaluated 3D
 * points are cached per parameter value, separately for each outline, using the same 2D-to-3D
 * mapping as BevelPart.
 */
using System.Collections.Generic;
using DALVEREX.Telnora;

namespace Beveled
{
    public class Ribbon
    {
        public readonly Poly2d Top;
        public readonly Poly2d Bottom;
        public List<Connection> Connections = new List<Connection>();

        private Dictionary<double, Point3d> topEvalCache = new Dictionary<double, Point3d>();
        private Dictionary<double, Point3d> btmEvalCache = new Dictionary<double, Point3d>();

        public Ribbon(Poly2d top, Poly2d bottom)
        {
            this.Top = top;
            this.Bottom = bottom;
        }

        public Point3d TopEval(double param, double y)
        {
            return Eval(Top, topEvalCache, param, y);
        }

        public Point3d BottomEval(double param, double y)
        {
            return Eval(Bottom, btmEvalCache, param, y);
        }

        /// <summary>
        /// The cache key is the parameter alone, so the height given on the first call for a
        /// parameter is the one returned later, whatever y is passed afterwards.
        /// </summary>
        private Point3d Eval(Poly2d poly, Dictionary<double, Point3d> evalCache, double param, double y)
        {
            if (!evalCache.ContainsKey(param))
            {
                Point2d pt2 = poly.Eval(param);
                evalCache[param] = new Point3d(pt2.x, y, -pt2.y);
            }
            return evalCache[param];
        }
    }
}
