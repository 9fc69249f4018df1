// Stand-in for TX Text Control's HeaderFooterType enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// A part bit (Header, Footer) combined with page bits (FirstPage, EvenPage, OddPage, AllPages).
	/// A value without page bits means all pages; a value without part bits means both parts.
	/// </summary>
	[System.Flags]
	public enum HeaderFooterType
	{
		NoHeaderOrFooter = 0,
		Header = 1,
		Footer = 2,
		FirstPage = 4,
		EvenPage = 8,
		OddPage = 16,
		AllPages = 32,
		FirstPageHeader = FirstPage | Header,
		FirstPageFooter = FirstPage | Footer,
		All = Header | Footer | FirstPage | AllPages,
	}
}
