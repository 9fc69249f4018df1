// Stand-in for TX Text Control's BinaryStreamType enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	public enum BinaryStreamType
	{
		RichTextFormat,
	}
}
