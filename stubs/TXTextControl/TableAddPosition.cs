// Stand-in for TX Text Control's TableAddPosition enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	public enum TableAddPosition
	{
		Before,
		After,
	}
}
