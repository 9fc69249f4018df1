// Stand-in for TX Text Control's TableColumnCollection (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// The columns of a table.
	/// </summary>
	public class TableColumnCollection
	{
		readonly Table table;

		internal TableColumnCollection(Table table)
		{
			this.table = table;
		}

		public int Count { get; internal set; }

		public bool CanAdd
		{
			get { return false; }
		}

		public bool CanRemove
		{
			get { return false; }
		}

		/// <summary>
		/// Adds a column left or right of the column at the caret.
		/// </summary>
		public bool Add(TableAddPosition position)
		{
			return false;
		}

		/// <summary>
		/// Removes the column at the caret.
		/// </summary>
		public bool Remove()
		{
			return false;
		}
	}
}
