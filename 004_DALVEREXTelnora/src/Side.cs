namespace DALVEREX.Telnora {
  /// <summary>
  /// Defines sides
  /// </summary>
  public enum Side {
    /// <summary>
    /// On is the default value (0), used when a point lies on the line.
    /// </summary>
    On,
    Left,
    Right
  }
}
