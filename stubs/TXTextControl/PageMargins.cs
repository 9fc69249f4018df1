// Stand-in for TX Text Control's PageMargins (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// Page margins in 1/100 inch.
	/// </summary>
	public class PageMargins
	{
		public PageMargins(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Left { get; }
		public int Top { get; }
		public int Right { get; }
		public int Bottom { get; }
	}
}
