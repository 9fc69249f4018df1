// Stand-in for TX Text Control's Image (own code, written from what NordeLio's files call).
using System.Drawing;

namespace TXTextControl
{
	/// <summary>
	/// An image in the text: made empty (the file is then asked for when it is added) or from a
	/// file and the 1-based index of the import filter for its format. Size is in twips,
	/// scaling in percent.
	/// </summary>
	public class Image
	{
		public Image()
		{
		}

		public Image(string fileName, int filterIndex)
		{
			FileName = fileName;
			FilterIndex = filterIndex;
		}

		internal string FileName { get; }
		internal int FilterIndex { get; }

		public ImageSaveMode SaveMode { get; set; }
		public bool Moveable { get; set; }
		public bool Sizeable { get; set; }
		public Size Size { get; internal set; }
		public int HorizontalScaling { get; set; } = 100;
		public int VerticalScaling { get; set; } = 100;
	}
}
