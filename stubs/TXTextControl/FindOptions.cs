// Stand-in for TX Text Control's FindOptions enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	[System.Flags]
	public enum FindOptions
	{
		MatchCase = 1,
	}
}
