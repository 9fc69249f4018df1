namespace DALVEREX.Telnora {
  /// <summary>
  /// Defines directions
  /// </summary>
  public enum Direction {
    /// <summary>
    /// Linear is the default value (0) and stands for no turning sense.
    /// </summary>
    Linear,
    CCW,
    CW
  }
}
