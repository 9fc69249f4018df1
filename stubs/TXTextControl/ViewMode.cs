// Stand-in for TX Text Control's ViewMode enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	public enum ViewMode
	{
		PageView,
	}
}
