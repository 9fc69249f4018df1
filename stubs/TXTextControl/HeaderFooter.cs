// Stand-in for TX Text Control's HeaderFooter (own code, written from what NordeLio's files call).
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// A header or footer: a text part of its own, with its own RichTextBox, shown above or below
	/// the main text. While it is activated (by Activate or by clicking into it), the control's
	/// Selection, Find and editing act on it.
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
			PageNumberFields = new PageNumberFieldCollection(owner, Box);
		}

		internal RichTextBox Box { get; }

		public HeaderFooterType Type { get; }
		public Selection Selection { get; }
		public TextFieldCollection TextFields { get; }
		public PageNumberFieldCollection PageNumberFields { get; }

		/// <summary>
		/// What the part is called on screen, e.g. "First page header".
		/// </summary>
		internal string Title
		{
			get
			{
				string part = (Type & HeaderFooterType.Header) != 0 ? "header" : "footer";
				if ((Type & HeaderFooterType.FirstPage) != 0) return "First page " + part;
				if ((Type & HeaderFooterType.EvenPage) != 0) return "Even page " + part;
				if ((Type & HeaderFooterType.OddPage) != 0) return "Odd page " + part;
				return char.ToUpper(part[0]) + part.Substring(1);
			}
		}

		public void Activate()
		{
			if (owner.ActiveBox != Box) owner.ActivatePart(this);
			owner.Invalidate();
		}

		/// <summary>
		/// Makes the main text the part being edited again.
		/// </summary>
		public void Deactivate()
		{
			owner.DeactivatePart(this);
			if (Box.Focused) owner.FocusBody();
			owner.Invalidate();
		}
	}
}
