// Stand-in for TX Text Control's HeaderFooterCollection (own code, written from what NordeLio's files call).
using System;
using System.Collections.Generic;

namespace TXTextControl
{
	/// <summary>
	/// The headers and footers of the document. A type is a part (Header, Footer) and the pages
	/// it is for (FirstPage, EvenPage, OddPage; AllPages or no page bit: every page). A type
	/// without a part names the header and the footer; Add takes several page kinds at once
	/// (All adds the header and footer for all pages and for the first page).
	/// </summary>
	public class HeaderFooterCollection
	{
		const HeaderFooterType Parts = HeaderFooterType.Header | HeaderFooterType.Footer;
		const HeaderFooterType PageKinds = HeaderFooterType.FirstPage | HeaderFooterType.EvenPage | HeaderFooterType.OddPage;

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

		internal IList<HeaderFooter> Items
		{
			get { return parts; }
		}

		/// <summary>
		/// The header or footer of this type (the first of both, with no part given), or null.
		/// </summary>
		public HeaderFooter GetItem(HeaderFooterType type)
		{
			return parts.Find(p => Matches(p.Type, type));
		}

		/// <summary>
		/// Adds the headers and/or footers of the type that are not there yet; false if none was new.
		/// </summary>
		public bool Add(HeaderFooterType type)
		{
			if ((type & Parts) == 0) throw new ArgumentException("The type names neither a header nor a footer.", "type");
			bool added = false;
			foreach (HeaderFooterType part in new[] { HeaderFooterType.Header, HeaderFooterType.Footer })
			{
				if ((type & part) == 0) continue;
				foreach (HeaderFooterType page in PagesOf(type))
				{
					if (GetItem(part | page) != null) continue;
					HeaderFooter h = new HeaderFooter(owner, part | page);
					parts.Add(h);
					owner.AddPart(h);
					added = true;
				}
			}
			return added;
		}

		/// <summary>
		/// Removes the headers and footers of the type; what is not there is passed over.
		/// </summary>
		public void Remove(HeaderFooterType type)
		{
			foreach (HeaderFooter h in parts.FindAll(p => Matches(p.Type, type)))
			{
				parts.Remove(h);
				owner.RemovePart(h);
			}
		}

		internal void Clear()
		{
			foreach (HeaderFooter h in parts) owner.RemovePart(h);
			parts.Clear();
		}

		/// <summary>
		/// The page kinds of a type, all pages being no page bit.
		/// </summary>
		static List<HeaderFooterType> PagesOf(HeaderFooterType type)
		{
			List<HeaderFooterType> pages = new List<HeaderFooterType>();
			if ((type & HeaderFooterType.AllPages) != 0 || (type & PageKinds) == 0) pages.Add(HeaderFooterType.NoHeaderOrFooter);
			foreach (HeaderFooterType page in new[] { HeaderFooterType.FirstPage, HeaderFooterType.EvenPage, HeaderFooterType.OddPage })
			{
				if ((type & page) != 0) pages.Add(page);
			}
			return pages;
		}

		static bool Matches(HeaderFooterType have, HeaderFooterType asked)
		{
			if ((asked & Parts) != 0 && (asked & Parts & have) == 0) return false;
			return PagesOf(asked).Contains(have & PageKinds);
		}
	}
}
