namespace PSN
{
    /// <summary>
    /// The kind of segment that starts at a path point.
    /// </summary>
    public enum PathPointType
    {
        /// <summary>A moveto point, or the end point of the last segment.</summary>
        None,
        /// <summary>A straight line starts at this point.</summary>
        LineTo,
        /// <summary>A Bezier curve starts here; two CurveCtrl points and the end point follow.</summary>
        CurveTo,
        /// <summary>A control point of a Bezier curve.</summary>
        CurveCtrl
    }
}
