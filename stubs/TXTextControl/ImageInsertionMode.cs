// Stand-in for TX Text Control's ImageInsertionMode enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	public enum ImageInsertionMode
	{
		AddBestFit,
	}
}
