// Stand-in for TX Text Control's NumberFormat enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	public enum NumberFormat
	{
		PageNumber,
	}
}
