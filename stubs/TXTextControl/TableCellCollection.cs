// Stand-in for TX Text Control's TableCellCollection (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// The cells of a table; row and column numbers are 1-based.
	/// </summary>
	public class TableCellCollection
	{
		readonly Table table;

		internal TableCellCollection(Table table)
		{
			this.table = table;
		}

		/// <summary>
		/// The cell at the caret, or null.
		/// </summary>
		public TableCell GetItem()
		{
			if (!table.HasCaret) return null;
			int row, column, offset;
			table.Caret(out row, out column, out offset);
			return new TableCell(table.Rows.rows[row], column);
		}

		public TableCell GetItem(int row, int column)
		{
			TableRow r = table.Rows.GetItem(row);
			return r != null && column >= 1 && column <= table.Widths.Count ? new TableCell(r, column - 1) : null;
		}
	}
}
