namespace DALVEREX.Telnora {
  /// <summary>
  /// Defines interface IExtents2d to provide an object with minimax extents. 
  /// </summary>
  public interface IExtents2d {
    /// <summary>
    /// Gets the extents of the object.
    /// </summary>
    Extents2d Extents { get; }
  }
}
