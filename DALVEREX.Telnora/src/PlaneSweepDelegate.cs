using System.Collections.Generic;

namespace DALVEREX.Telnora {
  /// <summary>
  /// Defines the sweep comparison delegate
  /// </summary>
  /// <param name="o1">First object to compare</param>
  /// <param name="o2">Second object to compare</param>
  /// <param name="id1">Index of the first object</param>
  /// <param name="id2">Index of the second object</param>
  /// <param name="result">List of intersections</param>
  /// <returns>Status of the sweep</returns>
  public delegate PlaneSweepResult PlaneSweepDelegate(IExtents2d o1, IExtents2d o2, int id1, int id2, ref List<PlaneSweepIntersection> result);
}
