// Stand-in for TX Text Control's ImageSaveMode enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	public enum ImageSaveMode
	{
		ImageData,
	}
}
