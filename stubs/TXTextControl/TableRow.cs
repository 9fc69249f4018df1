// Stand-in for TX Text Control's TableRow (own code, written from what NordeLio's files call).
using System;
using System.Collections.Generic;

namespace TXTextControl
{
	/// <summary>
	/// A table row: the formats of its cells and its minimum height. Which row it is comes
	/// from its place in the table.
	/// </summary>
	public class TableRow
	{
		internal readonly Table Table;
		internal readonly List<TableCellFormat> Formats = new List<TableCellFormat>();

		internal TableRow(Table table, int columns)
		{
			Table = table;
			for (int i = 0; i < columns; i++) Formats.Add(new TableCellFormat());
		}

		/// <summary>
		/// Gives every cell of the row the format.
		/// </summary>
		public TableCellFormat CellFormat
		{
			set
			{
				for (int i = 0; i < Formats.Count; i++) Formats[i] = value ?? new TableCellFormat();
			}
		}

		/// <summary>
		/// Minimum row height in twips.
		/// </summary>
		public int MinimumHeight { get; set; }

		/// <summary>
		/// Selects the whole row, its line break too.
		/// </summary>
		public void Select()
		{
			int k = Table.Rows.rows.IndexOf(this);
			if (k < 0) return;
			string text = Table.Box.Text;
			int[] b = Table.Bounds(text);
			Table.Box.Select(b[k], Math.Min(b[k + 1], text.Length) - b[k]);
		}

		/// <summary>
		/// A new row with copies of this row's formats, for a table.
		/// </summary>
		internal TableRow Copy(Table table)
		{
			TableRow row = new TableRow(table, 0) { MinimumHeight = MinimumHeight };
			foreach (TableCellFormat f in Formats) row.Formats.Add(f.Copy());
			return row;
		}
	}
}
