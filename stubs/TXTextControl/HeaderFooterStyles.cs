// Stand-in for TX Text Control's HeaderFooterStyles enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	[System.Flags]
	public enum HeaderFooterStyles
	{
		UseTopBottomMargins = 1,
	}
}
