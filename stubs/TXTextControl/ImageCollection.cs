// Stand-in for TX Text Control's ImageCollection (own code, written from what NordeLio's files call).

namespace TXTextControl
{
	/// <summary>
	/// The images of the text. Placing, showing and saving images comes with the images issue;
	/// until then Add inserts nothing.
	/// </summary>
	public class ImageCollection
	{
		readonly TextControl owner;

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
		/// Inserts the image at a text position (-1: the caret).
		/// </summary>
		public bool Add(Image image, int textPosition)
		{
			return false;
		}

		public bool Add(Image image, HorizontalAlignment alignment, int textPosition, ImageInsertionMode insertionMode)
		{
			return false;
		}

		/// <summary>
		/// The selected image, or null.
		/// </summary>
		public Image GetItem()
		{
			return null;
		}
	}
}
