// Stand-in for TX Text Control's PageNumberFieldCollection (own code, written from what NordeLio's files call).
using System.Collections.Generic;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// The page number fields of a header or footer. Add puts a field at the input position, that
	/// is just behind the current selection, which itself stays as it is; on screen it shows its
	/// start number, printed the number of the page.
	/// </summary>
	public class PageNumberFieldCollection
	{
		readonly TextControl owner;
		readonly RichTextBox box;
		readonly List<PageNumberField> fields = new List<PageNumberField>();

		internal PageNumberFieldCollection(TextControl owner, RichTextBox box)
		{
			this.owner = owner;
			this.box = box;
		}

		public bool Add(PageNumberField pageNumberField)
		{
			int at = System.Math.Min(box.SelectionStart + box.SelectionLength, box.TextLength);
			int selStart = box.SelectionStart, selLength = box.SelectionLength;
			string text = pageNumberField.StartNumber.ToString();
			box.Select(at, 0);
			box.SelectedText = text;
			box.Select(selStart, selLength);
			Place(pageNumberField, at);
			return true;
		}

		/// <summary>
		/// Makes the field own the text at a position of the box (its number, already there).
		/// </summary>
		internal void Place(PageNumberField field, int at)
		{
			field.Anchor = owner.AddAnchor(box, at, field.StartNumber.ToString().Length);
			fields.Add(field);
		}

		/// <summary>
		/// The fields whose number is still in the text.
		/// </summary>
		internal List<PageNumberField> Items
		{
			get
			{
				fields.RemoveAll(f => f.Anchor.Box == null);
				return fields;
			}
		}
	}
}
