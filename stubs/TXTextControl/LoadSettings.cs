// Stand-in for TX Text Control's LoadSettings (own code, written from what NordeLio's files call).
using System.Drawing;

namespace TXTextControl
{
	/// <summary>
	/// Filled by TextControl.Load: the file loaded ("" until a load succeeds) and the page size
	/// and margins the document carries.
	/// </summary>
	public class LoadSettings
	{
		public string LoadedFile { get; internal set; } = "";
		public PageMargins PageMargins { get; internal set; } = TextControl.DefaultMargins;
		public Size PageSize { get; internal set; } = TextControl.DefaultPageSize;
	}
}
