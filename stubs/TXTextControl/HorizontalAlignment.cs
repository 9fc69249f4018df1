// Stand-in for TX Text Control's HorizontalAlignment enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	public enum HorizontalAlignment
	{
		Left,
		Right,
	}
}
