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
    Right,
    /// <summary>
    /// Coincident (a point on a plane) and Inside (a point on a line) are other names of On.
    /// </summary>
    Coincident = On,
    Inside = On
  }
}
