// Stand-in for TX Text Control's HeaderFooter (own code, written from what NordeLio's files call).
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// A header or footer: a text part of its own, with its own RichTextBox. While it is
	/// activated, the control's Selection, Find and editing act on it.
	/// </summary>
	public class HeaderFooter
	{
		readonly TextControl owner;

		internal HeaderFooter(TextControl owner, HeaderFooterType type)
		{
			this.owner = owner;
			Type = type;
			Box = owner.CreateTextBox();
			Selection = new Selection(() => Box);
			TextFields = new TextFieldCollection(owner, () => Box);
			PageNumberFields = new PageNumberFieldCollection();
		}

		internal RichTextBox Box { get; }

		public HeaderFooterType Type { get; }
		public Selection Selection { get; }
		public TextFieldCollection TextFields { get; }
		public PageNumberFieldCollection PageNumberFields { get; }

		public void Activate()
		{
			owner.ActivatePart(this);
		}

		public void Deactivate()
		{
			owner.DeactivatePart(this);
		}
	}
}
