// Part of the TX Text Control stand-in (own code): where an image or a page number field stands.
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// A piece of a text box's text that belongs to an object (an image's placeholder character,
	/// a page number field's number). The control moves it along when text before it changes and
	/// lets it go (Box = null) when its own text is edited.
	/// </summary>
	internal class Anchor
	{
		internal Anchor(RichTextBox box, int start, int length)
		{
			Box = box;
			Start = start;
			Length = length;
		}

		internal RichTextBox Box { get; set; }
		internal int Start { get; set; }
		internal int Length { get; }
	}
}
