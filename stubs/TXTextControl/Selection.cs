// Stand-in for TX Text Control's Selection (own code, written from what NordeLio's files call).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// The selected text of one text part, as a live view over its RichTextBox: the control's
	/// Selection follows the part being edited (the main text, or an active header or footer),
	/// a HeaderFooter's Selection always its own part. Positions are 0-based character indexes;
	/// a line break counts as one character.
	/// </summary>
	public class Selection
	{
		readonly Func<RichTextBox> box;

		internal Selection(Func<RichTextBox> box)
		{
			this.box = box;
			ParagraphFormat = new ParagraphFormat(box);
		}

		public int Start
		{
			get { return box().SelectionStart; }
			set { RichTextBox b = box(); b.SelectionStart = Math.Max(0, Math.Min(value, b.TextLength)); }
		}

		public int Length
		{
			get { return box().SelectionLength; }
			set { RichTextBox b = box(); b.SelectionLength = Math.Max(0, Math.Min(value, b.TextLength - b.SelectionStart)); }
		}

		/// <summary>
		/// The selected text; setting it replaces the selection, and the caret follows the new text.
		/// </summary>
		public string Text
		{
			get { return box().SelectedText; }
			set { box().SelectedText = value ?? ""; }
		}

		public bool Bold
		{
			get { return Style(FontStyle.Bold); }
			set { SetStyle(FontStyle.Bold, value); }
		}

		public bool Italic
		{
			get { return Style(FontStyle.Italic); }
			set { SetStyle(FontStyle.Italic, value); }
		}

		public FontUnderlineStyle Underline
		{
			set { SetStyle(FontStyle.Underline, value != FontUnderlineStyle.None); }
		}

		public string FontName
		{
			get { return CurrentFont.Name; }
			set { Font f = CurrentFont; box().SelectionFont = new Font(value, f.Size, f.Style); }
		}

		/// <summary>
		/// Font size in twips (20 per point).
		/// </summary>
		public int FontSize
		{
			get { return (int)Math.Round(CurrentFont.SizeInPoints * 20); }
			set { Font f = CurrentFont; box().SelectionFont = new Font(f.FontFamily, value / 20f, f.Style); }
		}

		public Color ForeColor
		{
			get { return box().SelectionColor; }
			set { box().SelectionColor = value; }
		}

		public ParagraphFormat ParagraphFormat { get; }

		Font CurrentFont
		{
			get { RichTextBox b = box(); return b.SelectionFont ?? b.Font; }
		}

		bool Style(FontStyle style)
		{
			return (CurrentFont.Style & style) != 0;
		}

		void SetStyle(FontStyle style, bool on)
		{
			Font f = CurrentFont;
			box().SelectionFont = new Font(f, on ? f.Style | style : f.Style & ~style);
		}
	}
}
