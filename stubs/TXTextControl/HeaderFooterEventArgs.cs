// Stand-in for TX Text Control's HeaderFooterEventArgs (own code, written from what NordeLio's files call).
using System;

namespace TXTextControl
{
	public class HeaderFooterEventArgs : EventArgs
	{
		internal HeaderFooterEventArgs(HeaderFooter headerFooter)
		{
			HeaderFooter = headerFooter;
		}

		public HeaderFooter HeaderFooter { get; }
	}
}
