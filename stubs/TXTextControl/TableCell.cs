// Stand-in for TX Text Control's TableCell (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// A table cell. Start is the 1-based position of the cell's first character in the text.
	/// </summary>
	public class TableCell
	{
		TableCellFormat format = new TableCellFormat();

		public string Text { get; internal set; } = "";
		public int Start { get; internal set; }
		public int Length { get; internal set; }
		public int Row { get; internal set; }
		public int Column { get; internal set; }

		public TableCellFormat CellFormat
		{
			get { return format; }
			set { format = value ?? new TableCellFormat(); }
		}

		/// <summary>
		/// Selects the text of the cell.
		/// </summary>
		public void Select()
		{
		}
	}
}
