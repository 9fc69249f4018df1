// Stand-in for TX Text Control's TableCell (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// A table cell, read from the text when asked. Start is the 1-based position of the
	/// cell's first character in the main text; Row and Column are 1-based.
	/// </summary>
	public class TableCell
	{
		readonly TableRow row;
		readonly int column;

		internal TableCell(TableRow row, int column)
		{
			this.row = row;
			this.column = column;
		}

		public string Text
		{
			get
			{
				int start, length;
				string text = Range(out start, out length);
				return start < 0 ? "" : text.Substring(start, length);
			}
		}

		public int Start
		{
			get { int start, length; Range(out start, out length); return start + 1; }
		}

		public int Length
		{
			get { int start, length; Range(out start, out length); return length; }
		}

		public int Row
		{
			get { return row.Table.Rows.rows.IndexOf(row) + 1; }
		}

		public int Column
		{
			get { return column + 1; }
		}

		internal Table Table
		{
			get { return row.Table; }
		}

		public TableCellFormat CellFormat
		{
			get { return row.Formats[column]; }
			set { row.Formats[column] = value ?? new TableCellFormat(); }
		}

		/// <summary>
		/// Selects the text of the cell.
		/// </summary>
		public void Select()
		{
			int start, length;
			Range(out start, out length);
			if (start >= 0) row.Table.Box.Select(start, length);
		}

		/// <summary>
		/// The main text, and where the cell is in it (start -1 once the row is gone).
		/// </summary>
		string Range(out int start, out int length)
		{
			Table table = row.Table;
			string text = table.Box.Text;
			int k = table.Rows.rows.IndexOf(row);
			if (k < 0 || column >= table.Widths.Count)
			{
				start = -1;
				length = 0;
				return text;
			}
			table.CellRange(text, table.Bounds(text), k, column, out start, out length);
			return text;
		}
	}
}
