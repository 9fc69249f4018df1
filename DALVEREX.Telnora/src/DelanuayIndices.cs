using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	/// <summary>
	/// Result of AlgoDelaunayTriangulation: three indices into the input points per triangle.
	/// </summary>
	public class DelanuayIndices
	{
		public List<int> TriangleIndices = new List<int>();
	}
}
