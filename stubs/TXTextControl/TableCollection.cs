// Stand-in for TX Text Control's TableCollection (own code, written from what NordeLio's files call).
using System.Collections;
using System.Collections.Generic;

namespace TXTextControl
{
	/// <summary>
	/// The tables of the main text. The table model (tables kept in the text, RTF \trowd...\row)
	/// comes with the tables issue; until then there are no tables and none can be added.
	/// </summary>
	public class TableCollection : IEnumerable
	{
		readonly TextControl owner;
		readonly List<Table> tables = new List<Table>();

		internal TableCollection(TextControl owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Whether the cell borders that are not printed show on screen.
		/// </summary>
		public bool GridLines { get; set; } = true;

		/// <summary>
		/// Whether a table can be inserted at the caret.
		/// </summary>
		public bool CanAdd
		{
			get { return false; }
		}

		/// <summary>
		/// The table at the caret, or null.
		/// </summary>
		public Table GetItem()
		{
			return null;
		}

		public bool Add(int rows, int columns)
		{
			return false;
		}

		/// <summary>
		/// Removes the table at the caret.
		/// </summary>
		public bool Remove()
		{
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return tables.ToArray().GetEnumerator();
		}

		internal void Clear()
		{
			tables.Clear();
		}
	}
}
