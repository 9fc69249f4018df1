// Stand-in for TX Text Control's Table (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// A table of the main text (filled in by the tables issue).
	/// </summary>
	public class Table
	{
		internal Table()
		{
			Rows = new TableRowCollection(this);
			Columns = new TableColumnCollection(this);
			Cells = new TableCellCollection(this);
		}

		/// <summary>
		/// 1 for a table in the main text; tables are not nested here.
		/// </summary>
		public int NestedLevel { get; internal set; } = 1;

		public TableRowCollection Rows { get; }
		public TableColumnCollection Columns { get; }
		public TableCellCollection Cells { get; }

		/// <summary>
		/// Selects the whole table.
		/// </summary>
		public void Select()
		{
		}
	}
}
