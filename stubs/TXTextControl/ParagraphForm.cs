// Part of the TX Text Control stand-in (own code): the dialog behind TextControl.ParagraphFormatDialog.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// Alignment and indents (in 1/100 inch) of the selected paragraphs.
	/// </summary>
	internal class ParagraphForm : Form
	{
		readonly RichTextBox box;
		readonly List<ParagraphIndents> paragraphs;
		readonly ComboBox alignment = new ComboBox();
		readonly NumericUpDown left = new NumericUpDown { Name = "left" };
		readonly NumericUpDown right = new NumericUpDown { Name = "right" };
		readonly NumericUpDown firstLine = new NumericUpDown { Name = "firstLine" };

		internal ParagraphForm(RichTextBox box, List<ParagraphIndents> paragraphs)
		{
			this.box = box;
			this.paragraphs = paragraphs;
			Text = "Paragraph";
			alignment.DropDownStyle = ComboBoxStyle.DropDownList;
			alignment.Items.AddRange(new object[] { "Left", "Center", "Right" });
			alignment.SelectedIndex = box.SelectionAlignment == System.Windows.Forms.HorizontalAlignment.Center ? 1 : box.SelectionAlignment == System.Windows.Forms.HorizontalAlignment.Right ? 2 : 0;
			left.Maximum = right.Maximum = firstLine.Maximum = 1000;
			firstLine.Minimum = -1000;
			left.Value = (decimal)Math.Round(paragraphs[0].Left / 14.4);
			right.Value = (decimal)Math.Round(paragraphs[0].Right / 14.4);
			firstLine.Value = (decimal)Math.Round(paragraphs[0].FirstLine / 14.4);
			DialogLayout.Build(this, new string[] { "Alignment", "Left indent (1/100 in)", "Right indent (1/100 in)", "First line indent (1/100 in)" }, new Control[] { alignment, left, right, firstLine }, Apply);
		}

		void Apply()
		{
			System.Windows.Forms.HorizontalAlignment[] a = { System.Windows.Forms.HorizontalAlignment.Left, System.Windows.Forms.HorizontalAlignment.Center, System.Windows.Forms.HorizontalAlignment.Right };
			box.SelectionAlignment = a[alignment.SelectedIndex];
			foreach (ParagraphIndents p in paragraphs)
			{
				p.Left = (int)left.Value * 144 / 10;
				p.Right = (int)right.Value * 144 / 10;
				p.FirstLine = (int)firstLine.Value * 144 / 10;
			}
		}
	}
}
