// Stand-in for TX Text Control's InputPosition (own code, written from what NordeLio's files call).
using System.Drawing;

namespace TXTextControl
{
	/// <summary>
	/// Where the caret is, in pixels from the top left of the whole (unscrolled) text.
	/// </summary>
	public class InputPosition
	{
		internal InputPosition(Point location)
		{
			Location = location;
		}

		public Point Location { get; }
	}
}
