// Stand-in for TX Text Control's TableRow (own code, written from what NordeLio's files call).
using System.Collections.Generic;

namespace TXTextControl
{
	/// <summary>
	/// A table row.
	/// </summary>
	public class TableRow
	{
		internal readonly List<TableCell> cells = new List<TableCell>();

		/// <summary>
		/// Gives every cell of the row the format.
		/// </summary>
		public TableCellFormat CellFormat
		{
			set { foreach (TableCell c in cells) c.CellFormat = value; }
		}

		/// <summary>
		/// Minimum row height in twips.
		/// </summary>
		public int MinimumHeight { get; set; }

		/// <summary>
		/// Selects the whole row.
		/// </summary>
		public void Select()
		{
		}
	}
}
