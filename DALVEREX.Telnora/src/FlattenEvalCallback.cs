namespace DALVEREX.Telnora {
  /// <summary>
  /// Defines the function prototype for the flatten method
  /// </summary>
  /// <param name="param">Parameter the point depends on</param>
  /// <returns>The calculated point</returns>
  public delegate Point2d FlattenEvalCallback(double param);
}
