// Stand-in for TX Text Control's PageNumberFieldCollection (own code, written from what NordeLio's files call).
using System.Collections.Generic;

namespace TXTextControl
{
	/// <summary>
	/// The page number fields of a header or footer.
	/// </summary>
	public class PageNumberFieldCollection
	{
		internal readonly List<PageNumberField> fields = new List<PageNumberField>();

		public bool Add(PageNumberField pageNumberField)
		{
			fields.Add(pageNumberField);
			return true;
		}
	}
}
