// Stand-in for TX Text Control's TableRowCollection (own code, written from what NordeLio's files call).
using System.Collections.Generic;

namespace TXTextControl
{
	/// <summary>
	/// The rows of a table; row numbers are 1-based.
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
			get { return false; }
		}

		public bool CanRemove
		{
			get { return false; }
		}

		/// <summary>
		/// The row at the caret, or null.
		/// </summary>
		public TableRow GetItem()
		{
			return null;
		}

		public TableRow GetItem(int row)
		{
			return row >= 1 && row <= rows.Count ? rows[row - 1] : null;
		}

		/// <summary>
		/// Adds count rows before or after the row at the caret.
		/// </summary>
		public bool Add(TableAddPosition position, int count)
		{
			return false;
		}

		/// <summary>
		/// Removes the selected rows, or the row at the caret.
		/// </summary>
		public bool Remove()
		{
			return false;
		}
	}
}
