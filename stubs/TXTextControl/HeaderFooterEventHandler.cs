// Stand-in for TX Text Control's HeaderFooterEventHandler (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	public delegate void HeaderFooterEventHandler(object sender, HeaderFooterEventArgs e);
}
