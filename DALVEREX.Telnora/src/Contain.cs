namespace DALVEREX.Telnora {
  /// <summary>
  /// Where a point lies relative to an outline.
  /// </summary>
  public enum Contain {
    /// <summary>
    /// Outside is the default value (0).
    /// </summary>
    Outside,
    Inside,
    On
  }
}
