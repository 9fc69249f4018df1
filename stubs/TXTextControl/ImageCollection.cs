// Stand-in for TX Text Control's ImageCollection (own code, written from what NordeLio's files call).
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// The images of the text. An image stands in its text part as one placeholder character,
	/// a square with a dot (U+25A3): Mono's RichTextBox cannot show pictures, so the screen
	/// shows that character, while printing, the print preview and RTF files have the picture.
	/// </summary>
	public class ImageCollection
	{
		internal const char Placeholder = '\u25A3';

		readonly TextControl owner;
		readonly List<Image> images = new List<Image>();

		internal ImageCollection(TextControl owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// The image formats that can be inserted, as a file dialog filter: description|pattern|...
		/// </summary>
		public string ImportFilters
		{
			get { return "Portable Network Graphics (*.png)|*.png|JPEG (*.jpg)|*.jpg;*.jpeg|Windows Bitmap (*.bmp)|*.bmp|Graphics Interchange Format (*.gif)|*.gif"; }
		}

		/// <summary>
		/// Inserts the image at a text position of the part being edited (-1: at the selection,
		/// which it replaces). An image made without a file asks for one; false if none is chosen.
		/// </summary>
		public bool Add(Image image, int textPosition)
		{
			if (image.FileName == null)
			{
				using (OpenFileDialog dialog = new OpenFileDialog())
				{
					dialog.Filter = ImportFilters + "|All files (*.*)|*.*";
					if (dialog.ShowDialog(owner.FindForm()) != DialogResult.OK) return false;
					image.FileName = dialog.FileName;
				}
			}
			image.Load(File.ReadAllBytes(image.FileName));
			RichTextBox box = owner.ActiveBox;
			if (textPosition >= 0) box.Select(System.Math.Min(textPosition, box.TextLength), 0);
			int at = box.SelectionStart;
			box.SelectedText = Placeholder.ToString();
			Place(image, box, at);
			return true;
		}

		/// <summary>
		/// Inserts the image; AddBestFit scales it down to the width of the page's text area.
		/// </summary>
		public bool Add(Image image, HorizontalAlignment alignment, int textPosition, ImageInsertionMode insertionMode)
		{
			if (!Add(image, textPosition)) return false;
			int width = owner.PageSize.Width - owner.PageMargins.Left - owner.PageMargins.Right;
			if (insertionMode == ImageInsertionMode.AddBestFit && image.ShownSize.Width > width)
			{
				image.HorizontalScaling = image.VerticalScaling = (int)(width * 1440L / image.Size.Width);
			}
			return true;
		}

		/// <summary>
		/// The selected image: the one selected alone, or the one just before (or else just
		/// behind) the caret; or null.
		/// </summary>
		public Image GetItem()
		{
			RichTextBox box = owner.ActiveBox;
			int start = box.SelectionStart;
			if (box.SelectionLength > 1) return null;
			foreach (int at in box.SelectionLength == 1 ? new[] { start } : new[] { start - 1, start })
			{
				Image found = Items.Find(i => i.Anchor.Box == box && i.Anchor.Start == at);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>
		/// Makes the image own the placeholder character at a position of a box.
		/// </summary>
		internal void Place(Image image, RichTextBox box, int at)
		{
			image.Anchor = owner.AddAnchor(box, at, 1);
			images.Add(image);
		}

		/// <summary>
		/// The images whose placeholder is still in the text.
		/// </summary>
		internal List<Image> Items
		{
			get
			{
				images.RemoveAll(i => i.Anchor.Box == null);
				return images;
			}
		}

		/// <summary>
		/// The images of one text part, in text order.
		/// </summary>
		internal List<Image> In(RichTextBox box)
		{
			List<Image> found = Items.FindAll(i => i.Anchor.Box == box);
			found.Sort((a, b) => a.Anchor.Start.CompareTo(b.Anchor.Start));
			return found;
		}

		internal void Clear()
		{
			foreach (Image i in images) owner.RemoveAnchor(i.Anchor);
			images.Clear();
		}
	}
}
