// Stand-in for TX Text Control's TableCellFormat (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// The format of a table cell; distances in twips.
	/// </summary>
	public class TableCellFormat
	{
		public int TopTextDistance { get; set; }
		public int BottomTextDistance { get; set; }

		internal TableCellFormat Copy()
		{
			return new TableCellFormat { TopTextDistance = TopTextDistance, BottomTextDistance = BottomTextDistance };
		}
	}
}
