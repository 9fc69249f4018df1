// Stand-in for TX Text Control's TextFieldCollection (own code, written from what NordeLio's files call).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// The text fields of one text part. Add puts a field at the input position, that is just
	/// behind the current selection, which itself stays as it is.
	/// </summary>
	public class TextFieldCollection
	{
		readonly TextControl owner;
		readonly Func<RichTextBox> box;
		readonly List<TextField> fields = new List<TextField>();

		internal TextFieldCollection(TextControl owner, Func<RichTextBox> box)
		{
			this.owner = owner;
			this.box = box;
		}

		public bool Add(TextField textField)
		{
			RichTextBox b = box();
			int at = b.SelectionStart + b.SelectionLength;
			int selStart = b.SelectionStart, selLength = b.SelectionLength;
			b.Select(at, 0);
			b.SelectedText = textField.Text;
			b.Select(selStart, selLength);
			textField.Attach(owner, b, at);
			fields.Add(textField);
			return true;
		}

		internal void Clear()
		{
			foreach (TextField f in fields) f.Detach();
			fields.Clear();
		}
	}
}
