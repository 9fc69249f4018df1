// Stand-in for TX Text Control's PageNumberField (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// The number of the page a header or footer is printed on, counted from StartNumber.
	/// </summary>
	public class PageNumberField
	{
		public PageNumberField(int startNumber, NumberFormat numberFormat)
		{
			StartNumber = startNumber;
			NumberFormat = numberFormat;
		}

		public int StartNumber { get; }
		public NumberFormat NumberFormat { get; }

		internal Anchor Anchor { get; set; }

		/// <summary>
		/// The text of the field on a page (1-based).
		/// </summary>
		internal string TextOn(int page)
		{
			return (StartNumber + page - 1).ToString();
		}
	}
}
