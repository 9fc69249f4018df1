// Stand-in for TX Text Control's TextField (own code, written from what NordeLio's files call).
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// A piece of text kept up to date by the program: once added to a text part, setting Text
	/// rewrites it where it stands (without raising Changed). The field is let go when the text
	/// at its place no longer is its own (edited over, or the document reloaded).
	/// </summary>
	public class TextField
	{
		string text = "";
		TextControl owner;
		RichTextBox box;
		int start;

		public string Text
		{
			get { return text; }
			set
			{
				string now = value ?? "";
				if (now == text) return;
				if (box != null)
				{
					if (start + text.Length <= box.TextLength && box.Text.Substring(start, text.Length) == text)
					{
						owner.ReplaceQuietly(box, start, text.Length, now);
					}
					else
					{
						box = null;
					}
				}
				text = now;
			}
		}

		internal void Attach(TextControl owner, RichTextBox box, int start)
		{
			this.owner = owner;
			this.box = box;
			this.start = start;
		}

		internal void Detach()
		{
			box = null;
		}
	}
}
