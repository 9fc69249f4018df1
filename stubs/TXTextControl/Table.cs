// Stand-in for TX Text Control's Table (own code, written from what NordeLio's files call).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// A table of the main text. Its text stands in the main text as one paragraph per row,
	/// the cells of a row parted by tab characters; the table knows where its first row starts,
	/// its rows (with their formats) and its columns (with their widths).
	/// </summary>
	public class Table
	{
		internal readonly TableCollection Tables;
		internal readonly List<int> Widths = new List<int>();

		/// <summary>
		/// Index of the first character of the first row in the main text.
		/// </summary>
		internal int Start;

		internal Table(TableCollection tables, int start, int rows, IList<int> widths)
		{
			Tables = tables;
			Start = start;
			Rows = new TableRowCollection(this);
			Columns = new TableColumnCollection(this);
			Cells = new TableCellCollection(this);
			Widths.AddRange(widths);
			for (int i = 0; i < rows; i++) Rows.rows.Add(new TableRow(this, widths.Count));
		}

		/// <summary>
		/// 1 for a table in the main text; tables are not nested here.
		/// </summary>
		public int NestedLevel { get; internal set; } = 1;

		public TableRowCollection Rows { get; }
		public TableColumnCollection Columns { get; }
		public TableCellCollection Cells { get; }

		internal RichTextBox Box
		{
			get { return Tables.Box; }
		}

		/// <summary>
		/// Selects the whole table.
		/// </summary>
		public void Select()
		{
			string text = Box.Text;
			int[] b = Bounds(text);
			Box.Select(b[0], Math.Min(b[b.Length - 1], text.Length) - b[0]);
		}

		/// <summary>
		/// Where the rows are in text: element k is the start of row k (0-based), the last one
		/// the end of the table (just behind the last row's line break).
		/// </summary>
		internal int[] Bounds(string text)
		{
			int n = Rows.rows.Count;
			int[] b = new int[n + 1];
			int at = Start;
			for (int k = 0; k < n; k++)
			{
				b[k] = at;
				int nl = at < text.Length ? text.IndexOf('\n', at) : -1;
				at = nl < 0 ? text.Length + 1 : nl + 1;
			}
			b[n] = at;
			return b;
		}

		/// <summary>
		/// The 0-based row that holds position p of text, or -1.
		/// </summary>
		internal int RowAt(int[] b, int p)
		{
			if (p < b[0] || p >= b[b.Length - 1]) return -1;
			int k = 0;
			while (k + 1 < b.Length - 1 && b[k + 1] <= p) k++;
			return k;
		}

		/// <summary>
		/// The 0-based column that holds position p of row k: the number of tabs before it.
		/// </summary>
		internal int ColumnAt(string text, int[] b, int k, int p)
		{
			int c = 0;
			for (int i = b[k]; i < p && i < text.Length; i++)
			{
				if (text[i] == '\t') c++;
			}
			return Math.Min(c, Widths.Count - 1);
		}

		/// <summary>
		/// Start and length of the cell (0-based row and column) in text. The last cell takes the
		/// rest of the row; a cell the row has no tab for is empty, at the end of the row.
		/// </summary>
		internal void CellRange(string text, int[] b, int row, int column, out int start, out int length)
		{
			int end = Math.Min(b[row + 1] - 1, text.Length);
			int at = b[row];
			for (int c = 0; c < column; c++)
			{
				int tab = text.IndexOf('\t', at, end - at);
				if (tab < 0)
				{
					start = end;
					length = 0;
					return;
				}
				at = tab + 1;
			}
			if (column < Widths.Count - 1)
			{
				int tab = text.IndexOf('\t', at, end - at);
				if (tab >= 0) end = tab;
			}
			start = at;
			length = end - at;
		}

		/// <summary>
		/// Whether the caret of the main text is in this table.
		/// </summary>
		internal bool HasCaret
		{
			get { return Tables.GetItem() == this; }
		}

		/// <summary>
		/// Row and column of the caret, and its place in the cell.
		/// </summary>
		internal void Caret(out int row, out int column, out int offset)
		{
			string text = Box.Text;
			int[] b = Bounds(text);
			int p = Box.SelectionStart;
			row = Math.Max(0, RowAt(b, p));
			column = ColumnAt(text, b, row, p);
			int start, length;
			CellRange(text, b, row, column, out start, out length);
			offset = Math.Max(0, Math.Min(p - start, length));
		}

		/// <summary>
		/// Puts the caret into a cell (0-based), offset characters into its text.
		/// </summary>
		internal void PutCaret(int row, int column, int offset)
		{
			string text = Box.Text;
			int[] b = Bounds(text);
			row = Math.Max(0, Math.Min(row, Rows.rows.Count - 1));
			column = Math.Max(0, Math.Min(column, Widths.Count - 1));
			int start, length;
			CellRange(text, b, row, column, out start, out length);
			Box.Select(start + Math.Min(offset, length), 0);
		}
	}
}
