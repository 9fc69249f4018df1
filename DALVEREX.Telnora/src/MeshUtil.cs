namespace DALVEREX.Telnora
{
	// Used to specify axis for methods like twist.
	public enum TwistMode
	{
		/// <summary>
		/// Axis to twist around.
		/// </summary>
		XAxis,
		YAxis,
		ZAxis
	}

	// Used to specify which set (or none) of triangle splits to discard.
	public enum TriangleSplitFlags
	{
		None = 0,
		PrimaryTrianglesOnly = 1,
		DiscardBackTriangles = 2,
		DiscardFrontTriangles = 4
	}

	// Callback used to scan overlapping triangles (potential collisions) coming from a BVH search.
	public delegate bool OverScanCallback<T>(T a, T b);
}
