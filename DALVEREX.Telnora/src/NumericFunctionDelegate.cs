namespace DALVEREX.Telnora {
  /// <summary>
  /// Defines the method prototype to be used for 
  /// numerical calculations in the BB search method
  /// </summary>
  /// <param name="x">Parameter to calculate</param>
  /// <param name="userdata">Data to pass to calculations</param>
  /// <returns>User-defined function calculated value</returns>
  public delegate double NumericFunctionDelegate(double x, object userdata);
}
