namespace DALVEREX.Telnora {
  /// <summary>
  /// Provides a way for the user to pass a function to the numeric integration method.
  /// This delegate defines the function prothotype.
  /// </summary>
  /// <param name="x">Parameter to calculate the value</param>
  /// <returns>Calsulated values</returns>
  public delegate double IntegrationFunction(double x);
}
