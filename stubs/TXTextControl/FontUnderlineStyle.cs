// Stand-in for TX Text Control's FontUnderlineStyle enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	public enum FontUnderlineStyle
	{
		None,
	}
}
