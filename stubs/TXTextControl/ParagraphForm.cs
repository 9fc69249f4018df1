// Part of the TX Text Control stand-in (own code): the dialog behind TextControl.ParagraphFormatDialog.
using System;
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
		readonly ComboBox alignment = new ComboBox();
		readonly NumericUpDown left = new NumericUpDown();
		readonly NumericUpDown right = new NumericUpDown();

		internal ParagraphForm(RichTextBox box)
		{
			this.box = box;
			Text = "Paragraph";
			alignment.DropDownStyle = ComboBoxStyle.DropDownList;
			alignment.Items.AddRange(new object[] { "Left", "Center", "Right" });
			alignment.SelectedIndex = box.SelectionAlignment == System.Windows.Forms.HorizontalAlignment.Center ? 1 : box.SelectionAlignment == System.Windows.Forms.HorizontalAlignment.Right ? 2 : 0;
			left.Maximum = right.Maximum = 1000;
			left.Value = box.SelectionIndent * 100 / 96;
			right.Value = box.SelectionRightIndent * 100 / 96;
			DialogLayout.Build(this, new string[] { "Alignment", "Left indent (1/100 in)", "Right indent (1/100 in)" }, new Control[] { alignment, left, right }, Apply);
		}

		void Apply()
		{
			System.Windows.Forms.HorizontalAlignment[] a = { System.Windows.Forms.HorizontalAlignment.Left, System.Windows.Forms.HorizontalAlignment.Center, System.Windows.Forms.HorizontalAlignment.Right };
			box.SelectionAlignment = a[alignment.SelectedIndex];
			box.SelectionIndent = (int)left.Value * 96 / 100;
			box.SelectionRightIndent = (int)right.Value * 96 / 100;
		}
	}
}
