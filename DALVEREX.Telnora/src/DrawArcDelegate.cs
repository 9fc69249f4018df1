namespace DALVEREX.Telnora {
  /// <summary>
  /// Provides a way for the user to pass an arc drawing function to the method.
  /// </summary>
  public delegate void DrawArcDelegate(Arc2d a, int colorindex);
}
