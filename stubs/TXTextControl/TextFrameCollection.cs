// Stand-in for TX Text Control's TextFrameCollection (own code, written from what NordeLio's files call).
using System.Collections.Generic;

namespace TXTextControl
{
	/// <summary>
	/// The text frames of the document; the stand-in reads none.
	/// </summary>
	public class TextFrameCollection
	{
		readonly List<TextFrame> frames = new List<TextFrame>();

		/// <summary>
		/// The selected text frame, or null.
		/// </summary>
		public TextFrame GetItem()
		{
			return frames.Count > 0 ? frames[0] : null;
		}
	}
}
