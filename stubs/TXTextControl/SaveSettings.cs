// Stand-in for TX Text Control's SaveSettings (own code, written from what NordeLio's files call).
using System.Drawing;

namespace TXTextControl
{
	/// <summary>
	/// Page size and margins written with the document; left unset, the control's own are written.
	/// </summary>
	public class SaveSettings
	{
		public PageMargins PageMargins { get; set; }
		public Size PageSize { get; set; }
	}
}
