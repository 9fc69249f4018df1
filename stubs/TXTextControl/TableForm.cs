// Part of the TX Text Control stand-in (own code): the dialog behind TextControl.TableFormatDialog.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// Text distances of the selected cells, minimum height of their rows (both in 1/100 inch;
	/// the table keeps twips) and the on-screen gridlines.
	/// </summary>
	internal class TableForm : Form
	{
		readonly TextControl owner;
		readonly List<TableCell> cells;
		readonly NumericUpDown top = new NumericUpDown();
		readonly NumericUpDown bottom = new NumericUpDown();
		readonly NumericUpDown height = new NumericUpDown();
		readonly CheckBox gridLines = new CheckBox();

		internal TableForm(TextControl owner, List<TableCell> cells)
		{
			this.owner = owner;
			this.cells = cells;
			Text = "Table Properties";
			top.Maximum = bottom.Maximum = height.Maximum = 1000;
			TableCell first = cells[0];
			top.Value = Inch100(first.CellFormat.TopTextDistance);
			bottom.Value = Inch100(first.CellFormat.BottomTextDistance);
			height.Value = Inch100(first.Table.Rows.GetItem(first.Row).MinimumHeight);
			gridLines.Checked = owner.Tables.GridLines;
			DialogLayout.Build(this, new string[] { "Top text distance (1/100 in)", "Bottom text distance (1/100 in)", "Minimum row height (1/100 in)", "Gridlines" },
				new Control[] { top, bottom, height, gridLines }, Apply);
		}

		static int Inch100(int twips)
		{
			return Math.Max(0, Math.Min(1000, (int)Math.Round(twips / 14.4)));
		}

		void Apply()
		{
			foreach (TableCell c in cells)
			{
				c.CellFormat = new TableCellFormat { TopTextDistance = (int)Math.Round((int)top.Value * 14.4), BottomTextDistance = (int)Math.Round((int)bottom.Value * 14.4) };
				c.Table.Rows.GetItem(c.Row).MinimumHeight = (int)Math.Round((int)height.Value * 14.4);
			}
			owner.Tables.GridLines = gridLines.Checked;
		}
	}
}
