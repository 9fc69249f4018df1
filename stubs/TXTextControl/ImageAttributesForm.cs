// Part of the TX Text Control stand-in (own code): the dialog behind TextControl.ImageAttributesDialog.
using System;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// The size of the selected image: width and height in millimetres or scaling in percent;
	/// with "keep proportions" one follows the other.
	/// </summary>
	internal class ImageAttributesForm : Form
	{
		readonly Image image;
		readonly NumericUpDown width = new NumericUpDown { Name = "width", DecimalPlaces = 1, Maximum = 10000 };
		readonly NumericUpDown height = new NumericUpDown { Name = "height", DecimalPlaces = 1, Maximum = 10000 };
		readonly NumericUpDown scaleX = new NumericUpDown { Name = "scaleX", Minimum = 1, Maximum = 10000 };
		readonly NumericUpDown scaleY = new NumericUpDown { Name = "scaleY", Minimum = 1, Maximum = 10000 };
		readonly CheckBox proportional = new CheckBox { Name = "proportional", Checked = true };
		bool updating;

		internal ImageAttributesForm(Image image)
		{
			this.image = image;
			Text = "Image";
			scaleX.Value = Math.Max(1, image.HorizontalScaling);
			scaleY.Value = Math.Max(1, image.VerticalScaling);
			ShowSize();
			width.ValueChanged += (s, e) => FromSize(width, image.Size.Width, scaleX, scaleY);
			height.ValueChanged += (s, e) => FromSize(height, image.Size.Height, scaleY, scaleX);
			scaleX.ValueChanged += (s, e) => FromScale(scaleX, scaleY);
			scaleY.ValueChanged += (s, e) => FromScale(scaleY, scaleX);
			DialogLayout.Build(this, new string[] { "Width (mm)", "Height (mm)", "Horizontal scaling (%)", "Vertical scaling (%)", "Keep proportions" },
				new Control[] { width, height, scaleX, scaleY, proportional }, Apply);
		}

		static decimal Millimetres(int twips, decimal scale)
		{
			return Math.Round(twips * scale / 100 * 25.4m / 1440, 1);
		}

		void ShowSize()
		{
			updating = true;
			width.Value = Math.Min(width.Maximum, Millimetres(image.Size.Width, scaleX.Value));
			height.Value = Math.Min(height.Maximum, Millimetres(image.Size.Height, scaleY.Value));
			updating = false;
		}

		void FromSize(NumericUpDown size, int twips, NumericUpDown scale, NumericUpDown other)
		{
			if (updating || twips <= 0) return;
			decimal percent = Math.Max(1, Math.Round(size.Value * 1440 / 25.4m / twips * 100));
			updating = true;
			scale.Value = Math.Min(scale.Maximum, percent);
			if (proportional.Checked) other.Value = scale.Value;
			updating = false;
			ShowSize();
		}

		void FromScale(NumericUpDown scale, NumericUpDown other)
		{
			if (updating) return;
			updating = true;
			if (proportional.Checked) other.Value = scale.Value;
			updating = false;
			ShowSize();
		}

		void Apply()
		{
			image.HorizontalScaling = (int)scaleX.Value;
			image.VerticalScaling = (int)scaleY.Value;
		}
	}
}
