// Stand-in for TX Text Control's StatusBar (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// Shows page, line, column and zoom of the TextControl it is connected to
	/// (TextControl.StatusBar).
	/// </summary>
	public class StatusBar : System.Windows.Forms.StatusBar
	{
	}
}
