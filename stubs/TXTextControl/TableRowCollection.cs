// Stand-in for TX Text Control's TableRowCollection (own code, written from what NordeLio's files call).
using System;
using System.Collections.Generic;
using System.Text;

namespace TXTextControl
{
	/// <summary>
	/// The rows of a table; row numbers are 1-based. Rows are added and removed at the caret.
	/// </summary>
	public class TableRowCollection
	{
		readonly Table table;
		internal readonly List<TableRow> rows = new List<TableRow>();

		internal TableRowCollection(Table table)
		{
			this.table = table;
		}

		public int Count
		{
			get { return rows.Count; }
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
		/// The row at the caret, or null.
		/// </summary>
		public TableRow GetItem()
		{
			if (!table.HasCaret) return null;
			int row, column, offset;
			table.Caret(out row, out column, out offset);
			return rows[row];
		}

		public TableRow GetItem(int row)
		{
			return row >= 1 && row <= rows.Count ? rows[row - 1] : null;
		}

		/// <summary>
		/// Adds count empty rows before or after the row at the caret, formatted as that row; the
		/// caret stays where it is in the text.
		/// </summary>
		public bool Add(TableAddPosition position, int count)
		{
			if (!CanAdd || count < 1) return false;
			int row, column, offset;
			table.Caret(out row, out column, out offset);
			string text = table.Box.Text;
			int[] b = table.Bounds(text);
			int at = position == TableAddPosition.Before ? b[row] : b[row + 1];
			StringBuilder insert = new StringBuilder();
			if (at > text.Length)
			{
				at = text.Length;
				insert.Append('\n');
			}
			for (int i = 0; i < count; i++) insert.Append('\t', table.Widths.Count - 1).Append('\n');
			int selStart = table.Box.SelectionStart, selLength = table.Box.SelectedText.Length;
			table.Tables.Edit(at, () => table.Tables.Replace(at, 0, insert.ToString()));
			TableRow model = rows[row];
			for (int i = 0; i < count; i++) rows.Insert(position == TableAddPosition.Before ? row : row + 1, model.Copy(table));
			table.Box.Select(selStart >= at ? selStart + insert.Length : selStart, selLength);
			table.Tables.Redraw();
			return true;
		}

		/// <summary>
		/// Removes the rows the selection touches, or the row at the caret; removing all rows
		/// removes the table.
		/// </summary>
		public bool Remove()
		{
			if (!CanRemove) return false;
			string text = table.Box.Text;
			int[] b = table.Bounds(text);
			int selStart = table.Box.SelectionStart, selEnd = selStart + table.Box.SelectedText.Length;
			int first = table.RowAt(b, selStart);
			int last = table.RowAt(b, Math.Max(selStart, Math.Min(selEnd - 1, b[b.Length - 1] - 1)));
			if (last < 0) last = rows.Count - 1;
			if (first == 0 && last == rows.Count - 1) return table.Tables.Remove();
			int start = b[first], end = Math.Min(b[last + 1], text.Length);
			table.Tables.Edit(start, () => table.Tables.Replace(start, end - start, ""));
			rows.RemoveRange(first, last - first + 1);
			table.PutCaret(Math.Min(first, rows.Count - 1), 0, 0);
			table.Tables.Redraw();
			return true;
		}
	}
}
