using System;

namespace DALVEREX.Telnora
{
	/// <summary>
	/// Enumerates the possible results of intersections search
	/// </summary>
	[Flags()]
	public enum PlaneSweepResult {
		/// <summary>
		/// These are flag bits, so StopSweep can be combined with either of the found results.
		/// </summary>
		IntersectionsFound=1,
		NoIntersectionsFound=2,
		StopSweep=4
	}
}
