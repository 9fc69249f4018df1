// Stand-in for TX Text Control's StreamType enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	[System.Flags]
	public enum StreamType
	{
		RichTextFormat = 1,
		MSWord = 2,
		PlainText = 4,
		HTMLFormat = 8,
		All = RichTextFormat | MSWord | PlainText | HTMLFormat,
	}
}
