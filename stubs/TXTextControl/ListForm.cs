// Part of the TX Text Control stand-in (own code): the dialog behind TextControl.ListFormatDialog.
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// Bullets or numbers for the selected paragraphs, written as text in front of each of them.
	/// </summary>
	internal class ListForm : Form
	{
		static readonly Regex Mark = new Regex(@"^(\u2022 |\d+\. )");
		readonly RichTextBox box;
		readonly ComboBox kind = new ComboBox();

		internal ListForm(RichTextBox box)
		{
			this.box = box;
			Text = "Bullets and Numbering";
			kind.DropDownStyle = ComboBoxStyle.DropDownList;
			kind.Items.AddRange(new object[] { "None", "Bullets", "Numbers" });
			kind.SelectedIndex = 1;
			DialogLayout.Build(this, new string[] { "List" }, new Control[] { kind }, Apply);
		}

		void Apply()
		{
			string text = box.Text;
			int first = TextControl.Breaks(text, 0, box.SelectionStart);
			int last = TextControl.Breaks(text, 0, box.SelectionStart + box.SelectedText.Length);
			string[] lines = text.Split('\n');
			int start = 0;
			for (int i = 0; i < first; i++) start += lines[i].Length + 1;
			int number = 1;
			for (int i = first; i <= last && i < lines.Length; i++)
			{
				Match m = Mark.Match(lines[i]);
				string mark = kind.SelectedIndex == 1 ? "\u2022 " : kind.SelectedIndex == 2 ? number++ + ". " : "";
				box.Select(start, m.Length);
				box.SelectedText = mark;
				start += lines[i].Length - m.Length + mark.Length + 1;
			}
		}
	}
}
