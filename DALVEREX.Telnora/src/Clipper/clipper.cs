namespace Clipper
{
    /// <summary>
    /// Boolean operation and the role of each input path in a Clipper clip.
    /// </summary>
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
    public enum PolyType { ptSubject, ptClip };
    //By far the most widely used winding rules for polygon filling are
    //EvenOdd & NonZero (GDI, GDI+, XLib, OpenGL, Cairo, AGG, Quartz, SVG, Gr32)
    //Others rules include Positive, Negative and ABS_GTR_EQ_TWO (only in OpenGL)
    //see http://glprogramming.com/red/chapter11.html
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }

    internal enum EdgeSide { esLeft, esRight };
    internal enum CLDirection { dRightToLeft, dLeftToRight };

    public enum JoinType { jtSquare, jtRound, jtMiter };

    /// <summary>
    /// How path ends are treated when offsetting; the closed kinds treat the path as a loop.
    /// </summary>
    public enum EndType
    {
        etClosedPolygon,
        etClosedLine,
        etOpenButt,
        etOpenSquare,
        etOpenRound
    };

    /// <summary>
    /// Another set of end kinds for offsetting.
    /// </summary>
    public enum EndType_
    {
        etClosed,
        etButt,
        etSquare,
        etRound
    };
}
