using System;

namespace DALVEREX.Telnora {
  /// <summary>
  /// Defines the clip flags
  /// </summary>
  [Flags()]
  public enum ClipFlags {
    /// <summary>North</summary>
    North = 1,
    /// <summary>South</summary>
    South = 2,
    /// <summary>West</summary>
    West = 4,
    /// <summary>East</summary>
    East = 8,
    /// <summary>NorthWest</summary>
    NorthWest = North | West,
    /// <summary>SouthWest</summary>
    SouthWest = South | West,
    /// <summary>NorthEast</summary>
    NorthEast = North | East,
    /// <summary>SouthEast</summary>
    SouthEast = South | East
  }
}
