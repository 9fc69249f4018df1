// Stand-in for TX Text Control's TableColumnCollection (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// The columns of a table (in the text: the tabs of each row). Columns are added and removed
	/// at the caret.
	/// </summary>
	public class TableColumnCollection
	{
		readonly Table table;

		internal TableColumnCollection(Table table)
		{
			this.table = table;
		}

		public int Count
		{
			get { return table.Widths.Count; }
		}

		public bool CanAdd
		{
			get { return table.HasCaret; }
		}

		public bool CanRemove
		{
			get { return table.HasCaret; }
		}

		/// <summary>
		/// Adds an empty column left or right of the column at the caret; the two share that
		/// column's width. The caret stays in its cell.
		/// </summary>
		public bool Add(TableAddPosition position)
		{
			if (!CanAdd) return false;
			int row, column, offset;
			table.Caret(out row, out column, out offset);
			int added = position == TableAddPosition.Before ? column : column + 1;
			table.Tables.Edit(table.Start, () =>
			{
				for (int k = table.Rows.rows.Count - 1; k >= 0; k--)
				{
					string text = table.Box.Text;
					int start, length;
					table.CellRange(text, table.Bounds(text), k, column, out start, out length);
					table.Tables.Replace(position == TableAddPosition.Before ? start : start + length, 0, "\t");
				}
			});
			int half = table.Widths[column] / 2;
			table.Widths[column] -= half;
			table.Widths.Insert(added, half);
			foreach (TableRow r in table.Rows.rows) r.Formats.Insert(added, r.Formats[column].Copy());
			table.PutCaret(row, position == TableAddPosition.Before ? column + 1 : column, offset);
			table.Tables.Redraw();
			return true;
		}

		/// <summary>
		/// Removes the column at the caret with its text; removing the last column removes the table.
		/// </summary>
		public bool Remove()
		{
			if (!CanRemove) return false;
			if (table.Widths.Count == 1) return table.Tables.Remove();
			int row, column, offset;
			table.Caret(out row, out column, out offset);
			bool last = column == table.Widths.Count - 1;
			table.Tables.Edit(table.Start, () =>
			{
				for (int k = table.Rows.rows.Count - 1; k >= 0; k--)
				{
					string text = table.Box.Text;
					int start, length;
					table.CellRange(text, table.Bounds(text), k, column, out start, out length);
					// The cell goes with the tab that parts it from its neighbour.
					if (last && start > 0 && text[start - 1] == '\t') table.Tables.Replace(start - 1, length + 1, "");
					else if (!last && start + length < text.Length && text[start + length] == '\t') table.Tables.Replace(start, length + 1, "");
				}
			});
			table.Widths.RemoveAt(column);
			foreach (TableRow r in table.Rows.rows) r.Formats.RemoveAt(column);
			table.PutCaret(row, last ? column - 1 : column, 0);
			table.Tables.Redraw();
			return true;
		}
	}
}
