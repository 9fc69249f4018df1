// Stand-in for TX Text Control's ParagraphFormat (own code, written from what NordeLio's files call).
using System;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// The paragraph attributes of a Selection, applied to the paragraphs it touches.
	/// </summary>
	public class ParagraphFormat
	{
		readonly Func<RichTextBox> box;

		internal ParagraphFormat(Func<RichTextBox> box)
		{
			this.box = box;
		}

		public HorizontalAlignment Alignment
		{
			get { return box().SelectionAlignment == System.Windows.Forms.HorizontalAlignment.Right ? HorizontalAlignment.Right : HorizontalAlignment.Left; }
			set { box().SelectionAlignment = value == HorizontalAlignment.Right ? System.Windows.Forms.HorizontalAlignment.Right : System.Windows.Forms.HorizontalAlignment.Left; }
		}
	}
}
