namespace DALVEREX.Telnora
{
    /// <summary>
    /// Flat-topped, flat-bottomed trapezoid; left and right x are given at both the bottom and the
    /// top.
    /// </summary>
    public class Trapezoid
    {
        public double XBotLeft, XBotRight, XTopLeft, XTopRight;
        public double YBottom, YTop;
        // To deal with a pervasive bug from floating point fuzz we bug fix it with these:
        public bool AlreadyMerged;

        public Trapezoid(double xbot1, double xbot2, double ybot, double xtop1, double xtop2, double ytop)
        {
            XBotLeft = xbot1; XBotRight = xbot2; YBottom = ybot; XTopLeft = xtop1; XTopRight = xtop2; YTop = ytop;
        }

        /// <summary>
        /// Nodes go bottom-left, bottom-right, top-right, top-left, which runs CCW when YTop is
        /// above YBottom.
        /// </summary>
        public Poly2d ToCCWPoly()
        {
            Poly2d res = new Poly2d();
            res.Add(XBotLeft, YBottom);
            res.Add(XBotRight, YBottom);
            res.Add(XTopRight, YTop);
            res.Add(XTopLeft, YTop);
            res.Closed = true;
            res.Direction = Direction.CCW;
            return res;
        }
    }
}
