// Stand-in for TX Text Control's Button enum (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// The buttons a ButtonBar can show. 0 (default) is an empty place.
	/// </summary>
	public enum Button
	{
		New = 1,
		Open,
		Save,
		Print,
		PrintPreview,
		Cut,
		Copy,
		Paste,
		Undo,
		Redo,
		Find,
		About,
		Cancel,
	}
}
