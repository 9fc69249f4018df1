// Stand-in for TX Text Control's TextFrame (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// A text frame. The stand-in reads no text frames, so none exists.
	/// </summary>
	public class TextFrame
	{
		internal TextFrame()
		{
		}
	}
}
