// Part of the TX Text Control stand-in for TextControl (own code, written from what NordeLio's
// files call): paragraph indents and tab stops.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// Mono's RichTextBox neither keeps nor shows indents and tab stops, so the control keeps
	/// them, one ParagraphIndents per paragraph of each box: read from the RTF when it is loaded,
	/// following the box's changes (a paragraph that is broken passes its indents on, paragraphs
	/// joined keep those of the first), written into the RTF, used by the print layout.
	/// </summary>
	public partial class TextControl
	{
		readonly Dictionary<RichTextBox, List<ParagraphIndents>> indents = new Dictionary<RichTextBox, List<ParagraphIndents>>();

		/// <summary>
		/// The indents of each paragraph of a box.
		/// </summary>
		internal List<ParagraphIndents> IndentsOf(RichTextBox box)
		{
			List<ParagraphIndents> list;
			if (!indents.TryGetValue(box, out list)) indents[box] = list = new List<ParagraphIndents>();
			int count = Breaks(box.Text, 0, box.TextLength) + 1;
			if (list.Count > count) list.RemoveRange(count, list.Count - count);
			while (list.Count < count) list.Add(list.Count > 0 ? list[list.Count - 1].Copy() : new ParagraphIndents());
			return list;
		}

		/// <summary>
		/// The indents of the paragraphs that the selection of the active part touches.
		/// </summary>
		internal List<ParagraphIndents> SelectedIndents()
		{
			string text = active.Text;
			int start = active.SelectionStart;
			int first = Breaks(text, 0, start);
			return IndentsOf(active).GetRange(first, Breaks(text, start, start + active.SelectedText.Length) + 1);
		}

		/// <summary>
		/// The line breaks of text from from to to: the 0-based paragraph of position to, for from 0.
		/// </summary>
		internal static int Breaks(string text, int from, int to)
		{
			int count = 0;
			for (int i = from; i < to && i < text.Length; i++)
			{
				if (text[i] == '\n') count++;
			}
			return count;
		}

		/// <summary>
		/// Called by MoveAnchors: the text of old from prefix to oldEnd became that of now from
		/// prefix to newEnd.
		/// </summary>
		void MoveIndents(RichTextBox box, string old, string now, int prefix, int oldEnd, int newEnd)
		{
			List<ParagraphIndents> list;
			if (!indents.TryGetValue(box, out list)) return;
			int p = Math.Min(Breaks(old, 0, prefix), list.Count - 1);
			if (p < 0) return;
			list.RemoveRange(p + 1, Math.Min(Breaks(old, prefix, oldEnd), list.Count - p - 1));
			for (int i = Breaks(now, prefix, newEnd); i > 0; i--) list.Insert(p + 1, list[p].Copy());
		}

		public void ParagraphFormatDialog()
		{
			using (ParagraphForm f = new ParagraphForm(active, SelectedIndents()))
			{
				if (f.ShowDialog(FindForm()) == DialogResult.OK) OnTextChanged();
			}
		}

		public void TabDialog()
		{
			using (TabForm f = new TabForm(SelectedIndents()))
			{
				if (f.ShowDialog(FindForm()) == DialogResult.OK) OnTextChanged();
			}
		}
	}
}
