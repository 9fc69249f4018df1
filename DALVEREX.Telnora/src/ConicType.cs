/*
 * Enumerates conic section kinds, including degenerate line pairs and imaginary or complex forms.
 */
namespace DALVEREX.Telnora {
  /// <summary>
  /// Defines the conic types
  /// </summary>
  public enum ConicType {
    /// <summary>
    /// Other has value zero, so it is the default of an unset ConicType.
    /// </summary>
    Other,
    Circle,
    Ellipse,
    Parabola,
    Hyperbola,
    ImaginaryCircle,
    ImaginaryEllipse,
    IntersectingLines,
    ComplexIntersectingLines,
    CoincidentLines,
    ParallelLines,
    ComplexParallelLines
  }
}
