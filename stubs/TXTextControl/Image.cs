// Stand-in for TX Text Control's Image (own code, written from what NordeLio's files call).
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace TXTextControl
{
	/// <summary>
	/// An image in the text: made empty (the file is then asked for when it is added) or from a
	/// file and the 1-based index of the import filter for its format. Size is the image's own
	/// size in twips, scaling in percent. In the text it stands as one placeholder character.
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

		internal string FileName { get; set; }
		internal int FilterIndex { get; }

		public ImageSaveMode SaveMode { get; set; }
		public bool Moveable { get; set; }
		public bool Sizeable { get; set; }
		public Size Size { get; internal set; }
		public int HorizontalScaling { get; set; } = 100;
		public int VerticalScaling { get; set; } = 100;

		/// <summary>
		/// The image file's bytes, PNG or JPEG (other formats are turned into PNG).
		/// </summary>
		internal byte[] Data { get; private set; }
		internal bool IsJpeg { get; private set; }
		internal System.Drawing.Image Picture { get; private set; }
		internal Anchor Anchor { get; set; }

		/// <summary>
		/// The printed size in 1/100 inch.
		/// </summary>
		internal SizeF ShownSize
		{
			get { return new SizeF(Size.Width * HorizontalScaling / 1440f, Size.Height * VerticalScaling / 1440f); }
		}

		/// <summary>
		/// Takes the image from the bytes of an image file; the size comes from its pixels and
		/// resolution (96 dpi when it has none).
		/// </summary>
		internal void Load(byte[] bytes)
		{
			using (MemoryStream stream = new MemoryStream(bytes))
			using (System.Drawing.Image read = System.Drawing.Image.FromStream(stream))
			{
				Picture = new Bitmap(read);
				IsJpeg = read.RawFormat.Equals(ImageFormat.Jpeg);
				if (IsJpeg || read.RawFormat.Equals(ImageFormat.Png))
				{
					Data = bytes;
				}
				else
				{
					using (MemoryStream png = new MemoryStream())
					{
						Picture.Save(png, ImageFormat.Png);
						Data = png.ToArray();
					}
				}
				float dpiX = read.HorizontalResolution > 1 ? read.HorizontalResolution : 96;
				float dpiY = read.VerticalResolution > 1 ? read.VerticalResolution : 96;
				Size = new Size((int)System.Math.Round(read.Width * 1440 / dpiX), (int)System.Math.Round(read.Height * 1440 / dpiY));
			}
		}
	}
}
