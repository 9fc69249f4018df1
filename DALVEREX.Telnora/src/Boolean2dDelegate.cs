namespace DALVEREX.Telnora {
  /// <summary>
  /// Provides a way for the user to pass a progress function to the method.
  /// </summary>
  /// <param name="info">String text information to report</param>
  /// <param name="percent">Completeness in percents</param>
  public delegate void Boolean2dProgressDelegate(string info, double percent);
}
