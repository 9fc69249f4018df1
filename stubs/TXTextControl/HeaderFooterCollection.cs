// Stand-in for TX Text Control's HeaderFooterCollection (own code, written from what NordeLio's files call).
using System.Collections.Generic;

namespace TXTextControl
{
	/// <summary>
	/// The headers and footers of the document. Showing, printing and saving them comes with the
	/// headers and footers issue; until then none is added.
	/// </summary>
	public class HeaderFooterCollection
	{
		readonly TextControl owner;
		readonly List<HeaderFooter> parts = new List<HeaderFooter>();

		internal HeaderFooterCollection(TextControl owner)
		{
			this.owner = owner;
		}

		public int Count
		{
			get { return parts.Count; }
		}

		public HeaderFooterStyles Styles { get; set; }

		/// <summary>
		/// The header or footer of exactly this type, or null.
		/// </summary>
		public HeaderFooter GetItem(HeaderFooterType type)
		{
			return parts.Find(p => p.Type == type);
		}

		public bool Add(HeaderFooterType type)
		{
			return false;
		}

		public void Remove(HeaderFooterType type)
		{
			parts.RemoveAll(p => p.Type == type);
		}

		internal void Clear()
		{
			parts.Clear();
		}
	}
}
