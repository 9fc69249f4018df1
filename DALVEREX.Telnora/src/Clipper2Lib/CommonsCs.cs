/*
 * Enumerations for Clipper2 clipping: the Boolean operation, whether a path is subject or clip,
 * the fill rule, offset join and end styles, point-in-polygon answers, and internal per-vertex
 * flags.
 */
using System;

namespace Clipper2Lib
{
    public enum JoinType
    {
        Square,
        Round,
        Miter
    };

    public enum EndType
    {
        Polygon,
        Joined,
        Butt,
        Square,
        Round
    };

    public enum ClipType
    {
        None,
        Intersection,
        Union,
        Difference,
        Xor
    };

    public enum PathType
    {
        Subject,
        Clip
    };

    public enum FillRule
    {
        EvenOdd,
        NonZero,
        Positive,
        Negative
    };

    [Flags]
    public enum PointInPolygonResult
    {
        IsOn = 0,
        IsInside = 1,
        IsOutside = 2
    }

    internal enum HorzPosition
    {
        Bottom,
        Middle,
        Top
    }

    internal enum JoinWith
    {
        None,
        Left,
        Right
    }

    internal enum PipResult
    {
        Inside,
        Outside,
        OnEdge
    }

    /// <summary>
    /// The flags use separate bits so they can be combined; for example LocalMax | OpenEnd is 6.
    /// </summary>
    [Flags]
    internal enum VertexFlags
    {
        None = 0,
        OpenStart = 1,
        OpenEnd = 2,
        LocalMax = 4,
        LocalMin = 8
    }
}
