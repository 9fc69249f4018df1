namespace DALVEREX.Telnora {
	/// <summary>
	/// Interface for a point with effective X and Y coordinates
	/// </summary>
  public interface IPosition2d {
    /// <summary>
    /// Gets the X coordinate.
    /// </summary>
    double X { get; }
    /// <summary>
    /// Gets the Y coordinate.
    /// </summary>
    double Y { get; }
  }
}
