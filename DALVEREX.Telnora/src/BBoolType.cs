namespace DALVEREX.Telnora {
/// <summary>
/// A boolean operation for Boolean2d: it orders the sweep events and decides which edges lie on
/// the boundary of the result.
/// </summary>
public abstract class BBoolType {
	/// <summary>
	/// Sweep order of the events.
	/// </summary>
	public int CompareBnode(BNode a, BNode b) {
		return a.CompareTo(b);
	}

	/// <summary>
	/// sum0 and sum1 count, per set, the regions open just left of the edge (+1 for each left
	/// edge passed, -1 for each right edge). Crossing the edge changes the count of its own set
	/// by one: up for a left edge, down for a right one. The edge is kept where the result is
	/// inside on one side of it and outside on the other.
	/// </summary>
	public bool KeepEdge(int set, bool leftedge, int sumAll, int sum0, int sum1) {
		int d = leftedge ? 1 : -1;
		bool before = Inside(sum0 > 0, sum1 > 0);
		bool after = set == 0 ? Inside(sum0 + d > 0, sum1 > 0) : Inside(sum0 > 0, sum1 + d > 0);
		return before != after;
	}

	/// <summary>
	/// Whether a place covered (or not) by the two sets is inside the result.
	/// </summary>
	protected abstract bool Inside(bool in0, bool in1);
}
}
