/*
 * Windows Forms page setup dialog that edits a text control's paper size, orientation and paper
 * tray through its print document's printer settings. ShowDialog(TextControl) must run first: it
 * stores the text control, print document, margins, page size and printer settings in fields,
 * fills the tray and paper lists, picks the orientation from the document tags, and only then
 * attaches the paper and orientation handlers. Those handlers rewrite printerSettings.PaperSize
 * and call adjustPreview, which keeps the preview box in the paper's proportions. The margin boxes
 * write into the stored PageMargins object, and okButton_Click assigns it back to the text
 * control. On OK the print document is saved twice, once by okButton_Click and once to a per-user
 * file, and a page size that differs by != is copied to the text control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NordeLio
{
	public partial class PageSetup : System.Windows.Forms.Form
	{
		/// <summary>
		/// textControl, printDocument, printerSettings, paperSize and pageMargins stay null until
		/// ShowDialog(TextControl) sets them, so a handler that reads them must not run before that
		/// call.
		/// </summary>
		private TXTextControl.TextControl textControl;
		private TXTextControl.PrintDocument printDocument;
		private TXTextControl.PrinterSettings printerSettings;
		/// <summary>
		/// Page size of the text control when the dialog opened. After OK it is compared with
		/// printerSettings.PaperSize to decide whether the text control's page size is replaced.
		/// </summary>
		private TXTextControl.PaperSize paperSize;
		/// <summary>
		/// Margins object taken from the text control. The TextChanged handlers edit its sides, and
		/// okButton_Click assigns it back.
		/// </summary>
		private TXTextControl.PageMargins pageMargins;
		/// <summary>
		/// Preview box whose size adjustPreview and pageControl_SizeChanged keep in the paper's
		/// proportions.
		/// </summary>
		private System.Windows.Forms.PictureBox pageControl = new System.Windows.Forms.PictureBox();
		private System.Windows.Forms.StatusBar statusBarPanel;
		private System.Windows.Forms.GroupBox groupBoxMargin;
		private System.Windows.Forms.GroupBox groupBoxPaper;
		private System.Windows.Forms.GroupBox groupBoxPapperOrientation;
		private System.Windows.Forms.RadioButton radioButtonLandscape;
		private System.Windows.Forms.RadioButton radioButtonPortrait;
		private System.Windows.Forms.GroupBox groupBoxPapperTray;
		private System.Windows.Forms.CheckedListBox checkedListBoxPaperTray;
		private System.Windows.Forms.ComboBox comboBoxPapperFormat;
		private System.Windows.Forms.TextBox textBoxTopMargin;
		private System.Windows.Forms.TextBox textBoxLeftMargin;
		private System.Windows.Forms.TextBox textBoxBottomMargin;
		private System.Windows.Forms.TextBox textBoxRightMargin;
		private System.Windows.Forms.Label labelWidthText;
		private System.Windows.Forms.Label labelPaperWidth;
		private System.Windows.Forms.Label labelPaperHeight;
		private System.Windows.Forms.Label labelHeightText;
		private System.Windows.Forms.Label labelPrinterDeviceName;
		private System.Windows.Forms.GroupBox groupBoxPrinterDevice;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button buttonReset;

		private System.Windows.Forms.Button buttonSelectPrinter;
		/// <summary>
		/// Designer container, which Dispose releases when it is not null.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Builds the controls only. The text control and printer data arrive later through
		/// ShowDialog(TextControl).
		/// </summary>
		public PageSetup()
		{
			InitializeComponent();

			this.pageControl.BackColor = Color.MediumBlue;

			// 25.4 mm == 1 inch = 1440 units
			double Ratio = 1440.0 / 25.4;

			// set paper format 
			if(pageMargins != null)
			{
				this.pageControl.Width = (int)(pageMargins.Left + pageMargins.Right);
				this.pageControl.Height = (int)(pageMargins.Top + pageMargins.Bottom);
			}
		}

		/// <summary>
		/// Notifications where the check state does not change are ignored. The list index is cast
		/// straight to PaperTray, so the tray list must be in the same order as that enum.
		/// </summary>
		private void checkedListBoxPaperTray_ItemCheck(
			object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// ItemCheck fires before the state changes, so CurrentValue and NewValue differ when a
			// box is really toggled.
			if(e.CurrentValue == e.NewValue)
				return;

			// The tray is taken from the selected row, not from e.Index, which is the row whose
			// box is being toggled.
			this.printerSettings.PaperTray = 
				(TXTextControl.PaperTray)checkedListBoxPaperTray.SelectedIndex;
		}

		/// <summary>
		/// Writes the current printer setup to the same per-user file that OK writes in ShowDialog.
		/// A failure is only reported.
		/// </summary>
		private void buttonReset_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.printDocument.Save(System.Windows.Forms.Application.UserAppDataPath + "\\DefaultPrinter.PaperSetDoc");
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "DORROTRA Report");
			}
		}
		private void buttonSelectPrinter_Click(object sender, System.EventArgs e)
		{
			// The printer dialog's result is not read, and nothing on this form is refreshed after
			// it closes.
			this.printerSettings.ShowDialog();
		}
		/// <summary>
		/// Returns while printerSettings is still unset, before ShowDialog has run. The combo index
		/// is parsed as a PaperKind value, so the list order must match that enum.
		/// </summary>
		private void comboBoxPapperFormat_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.printerSettings == null)
				return;

			TXTextControl.DocumentTagCollection documentTags = this.printerSettings.DocumentTags;

			// For example, index 8 gives the string "8", which Enum.Parse reads as the PaperKind
			// whose numeric value is 8.
			TXTextControl.PaperSize paperSize = new TXTextControl.PaperSize(
				(TXTextControl.PaperKind)System.Enum.Parse(
				typeof(TXTextControl.PaperKind), this.comboBoxPapperFormat.SelectedIndex.ToString()));

			printerSettings.PaperSize = paperSize;

			// check whether paper size has been changed
			if(documentTags.Count < 3)
			{
				// Orientation, labels and preview are refreshed only while fewer than three
				// document tags exist. ShowDialog uses the same test for a predefined size.
				this.radioButtonPortrait.Checked = true;
				// If Portrait was not already checked, setting it above runs
				// radioButtonPortrait_CheckedChanged, which can swap printerSettings.PaperSize.
				// These labels still show the local size as parsed from the list.
				this.labelPaperWidth.Text = paperSize.Width.ToString();
				this.labelPaperHeight.Text = paperSize.Height.ToString();

				// adjust preview
				adjustPreview();
			}
		}
		/// <summary>
		/// Checking one radio button clears the other, so both CheckedChanged handlers run on a
		/// switch, and the Checked test lets only the newly checked one act. Both are attached only
		/// at the end of ShowDialog(TextControl), after printerSettings is set.
		/// </summary>
		private void radioButtonLandscape_CheckedChanged(object sender, System.EventArgs e)
		{
			// Puts the longer side first, so 2100 x 2970 becomes 2970 x 2100. A size that is
			// already wide is rebuilt unchanged.
			if(this.radioButtonLandscape.Checked)
			{
				if(this.printerSettings.PaperSize.Width < this.printerSettings.PaperSize.Height)
				{
					this.printerSettings.PaperSize = new TXTextControl.PaperSize(
						this.printerSettings.PaperSize.Height, 
						this.printerSettings.PaperSize.Width);
				}
				else
				{
					this.printerSettings.PaperSize = new TXTextControl.PaperSize(
						this.printerSettings.PaperSize.Width, 
						this.printerSettings.PaperSize.Height);
				}

				// adjust preview
				adjustPreview();
			}
		}
		private void radioButtonPortrait_CheckedChanged(object sender, System.EventArgs e)
		{
			// Mirror of the landscape case: the shorter side becomes the width.
			if(this.radioButtonPortrait.Checked)
			{
				// Example: 2970 x 2100 is wider than tall, so it becomes 2100 x 2970, while a
				// square 2100 x 2100 is rebuilt unchanged.
				if(this.printerSettings.PaperSize.Width > this.printerSettings.PaperSize.Height)
				{
					this.printerSettings.PaperSize = new TXTextControl.PaperSize(
						this.printerSettings.PaperSize.Height, 
						this.printerSettings.PaperSize.Width);
				}
				else
				{
					this.printerSettings.PaperSize = new TXTextControl.PaperSize(
						this.printerSettings.PaperSize.Width, 
						this.printerSettings.PaperSize.Height);
				}
				
				// adjust preview
				adjustPreview();
			}
		}
		/// <summary>
		/// Call this overload rather than the plain ShowDialog. It captures the text control, its
		/// margins and page size, and the printer settings that every handler here reads.
		/// </summary>
		public void ShowDialog(TXTextControl.TextControl textControl)
		{
			// save references to the textControl
			// and the relevant printing settings
			this.textControl					= textControl;
			this.printDocument					= textControl.Print;
			this.pageMargins					= textControl.PageMargins; 
			this.paperSize						= textControl.PageSize;
			// Every handler reads printerSettings. comboBoxPapperFormat_SelectedIndexChanged
			// checks it for null, while the radio handlers rely on being attached after this
			// assignment.
			this.printerSettings				= this.printDocument.PrinterSettings;

			// get the document tags
			TXTextControl.DocumentTagCollection documentTags = this.printerSettings.DocumentTags;

			// fill the paper trays combo control
			checkedListBoxPaperTray.Items.AddRange(this.printerSettings.PaperTrays);
			// The printer must report at least one tray, because selecting index 0 in an empty
			// list throws.
			checkedListBoxPaperTray.SelectedIndex = 0;

			// fill the paper sizes list
			comboBoxPapperFormat.Items.AddRange(this.printerSettings.PaperSizes);

			// This local shadows the field. The field keeps the text control's original page size
			// for the comparison after OK.
			TXTextControl.PaperSize paperSize;

			// is landscape or portrait or?
			if((documentTags.Count == 2) && (documentTags["Landscape"] == "1"))
			{
				// Landscape is chosen only when exactly two document tags exist and Landscape is
				// "1". The printer size is then swapped so width and height fit that orientation.
				this.radioButtonLandscape.Checked = true;
				paperSize = new TXTextControl.PaperSize(
					this.printerSettings.PaperSize.Height, 
					this.printerSettings.PaperSize.Width);
			}
			else
			{
				// Any other tag combination, including no tags, ends up portrait, keeping the
				// printer's width and height in the order reported.
				this.radioButtonPortrait.Checked = true;
				paperSize = new TXTextControl.PaperSize(
					this.printerSettings.PaperSize.Width, 
					this.printerSettings.PaperSize.Height);
			}

			// set the correct paper size
			this.printerSettings.PaperSize = paperSize;

			// is predefined paper size?
			if(documentTags.Count < 3)
			{
				// This runs for predefined sizes only. FindStringExact gives -1 for a name not in
				// the list, which leaves nothing selected.
				this.labelPaperWidth.Text = paperSize.Width.ToString();
				this.labelPaperHeight.Text = paperSize.Height.ToString();

				// select current paper size
				this.comboBoxPapperFormat.SelectedIndex = 
					comboBoxPapperFormat.FindStringExact(paperSize.PaperName);
			}

			// set printer label
			this.labelPrinterDeviceName.Text = "Name: " + this.printerSettings.PrinterName;

			// adjust preview
			adjustPreview();

			// The handlers are attached only here, so setting SelectedIndex and Checked above does
			// not run them. A second call on the same form adds the list items and these handlers
			// again.
			this.comboBoxPapperFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxPapperFormat_SelectedIndexChanged);
			this.radioButtonLandscape.CheckedChanged += new System.EventHandler(this.radioButtonLandscape_CheckedChanged);
			this.radioButtonPortrait.CheckedChanged += new System.EventHandler(this.radioButtonPortrait_CheckedChanged);

			// show the page set dialog box
			if(ShowDialog() == DialogResult.OK)
			{
				// save default printer setup in the users directory
				try
				{
					// Runs only after OK. A save failure is reported, and the page size below is
					// still applied.
					printDocument.Save(
						System.Windows.Forms.Application.UserAppDataPath + "\\DefaultPrinter.PaperSetDoc");
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
				}

				// if paper format has been changed
				if(this.paperSize != this.printerSettings.PaperSize)
					this.textControl.PageSize	= this.printerSettings.PaperSize;
			}
		}
		/// <summary>
		/// Gives the preview's longer side 1000 and keeps the paper's aspect ratio with integer
		/// division. For 2100 x 2970 the width is 2100 * 1000 / 2970 = 707.
		/// </summary>
		private void adjustPreview()
		{
			double Ratio = 1440.0 / 25.4;

			// adjust preview
			if(this.printerSettings.PaperSize.Height > this.printerSettings.PaperSize.Width)
			{
				pageControl.Width = 
					this.printerSettings.PaperSize.Width * 1000 / this.printerSettings.PaperSize.Height;
				pageControl.Height = 1000;
			}
			else
			{
				// Wide and square paper land here: 2970 x 2100 gives 1000 x 707, and 2100 x 2100
				// gives 1000 x 1000. Paper of 0 x 0 also lands here, and its integer division by
				// zero throws.
				pageControl.Width = 1000;
				pageControl.Height = 
					this.printerSettings.PaperSize.Height * 1000 / this.printerSettings.PaperSize.Width;
			}
		}

		/// <summary>
		/// In portrait the height is kept and the width follows the paper ratio; in landscape it is
		/// the reverse. A height of 500 on 2100 x 2970 paper gives a width of 353.
		/// </summary>
		private void pageControl_SizeChanged(object sender, System.EventArgs e)
		{
			double Ratio = 1440.0 / 25.4;

			// adjust preview
			if(this.printerSettings.PaperSize.Height > this.printerSettings.PaperSize.Width)
			{
				// Assigning Width inside this handler raises SizeChanged again. That pass computes
				// the same width from the unchanged height, so the sizing settles.
				pageControl.Width = 
					this.printerSettings.PaperSize.Width * pageControl.Height / this.printerSettings.PaperSize.Height;
				pageControl.Height = pageControl.Height;
			}
			else
			{
				pageControl.Width = pageControl.Width;
				// Landscape example: a width of 600 on 2970 x 2100 paper gives 2100 * 600 / 2970 =
				// 424, with the fraction dropped.
				pageControl.Height = 
					this.printerSettings.PaperSize.Height * pageControl.Width / this.printerSettings.PaperSize.Width;
			}
		}
		/// <summary>
		/// Releases the designer container only when disposing is true. The base form then disposes
		/// its controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.statusBarPanel                  = new System.Windows.Forms.StatusBar();
			this.groupBoxMargin                  = new System.Windows.Forms.GroupBox();
			this.groupBoxPaper                   = new System.Windows.Forms.GroupBox();
			this.checkedListBoxPaperTray         = new System.Windows.Forms.CheckedListBox();
			this.comboBoxPapperFormat            = new System.Windows.Forms.ComboBox();
			this.groupBoxPapperOrientation       = new System.Windows.Forms.GroupBox();
			this.radioButtonLandscape            = new System.Windows.Forms.RadioButton();
			this.radioButtonPortrait             = new System.Windows.Forms.RadioButton();
			this.groupBoxPapperTray              = new System.Windows.Forms.GroupBox();
			this.textBoxTopMargin                = new System.Windows.Forms.TextBox();
			this.textBoxLeftMargin               = new System.Windows.Forms.TextBox();
			this.textBoxBottomMargin             = new System.Windows.Forms.TextBox();
			this.textBoxRightMargin              = new System.Windows.Forms.TextBox();
			this.labelWidthText                  = new System.Windows.Forms.Label();
			this.labelPaperWidth                 = new System.Windows.Forms.Label();
			this.labelPaperHeight                = new System.Windows.Forms.Label();
			this.labelHeightText                 = new System.Windows.Forms.Label();
			this.labelPrinterDeviceName          = new System.Windows.Forms.Label();
			this.groupBoxPrinterDevice           = new System.Windows.Forms.GroupBox();
			this.okButton                        = new System.Windows.Forms.Button();
			this.cancelButton                    = new System.Windows.Forms.Button();
			this.buttonReset                     = new System.Windows.Forms.Button();
			this.buttonSelectPrinter             = new System.Windows.Forms.Button();
			this.groupBoxMargin.SuspendLayout();
			this.groupBoxPaper.SuspendLayout();
			this.groupBoxPapperOrientation.SuspendLayout();
			this.groupBoxPapperTray.SuspendLayout();
			this.groupBoxPrinterDevice.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBarPanel
			// 
			this.statusBarPanel.Location = new System.Drawing.Point(0, 251);
			this.statusBarPanel.Name = "statusBarPanel";
			this.statusBarPanel.Size = new System.Drawing.Size(282, 22);
			// 
			// groupBoxMargin
			// 
			this.groupBoxMargin.Controls.Add(this.textBoxTopMargin);
			this.groupBoxMargin.Controls.Add(this.textBoxLeftMargin);
			this.groupBoxMargin.Controls.Add(this.textBoxBottomMargin);
			this.groupBoxMargin.Controls.Add(this.textBoxRightMargin);
			this.groupBoxMargin.Location = new System.Drawing.Point(8, 128);
			this.groupBoxMargin.Name = "groupBoxMargin";
			this.groupBoxMargin.Size = new System.Drawing.Size(266, 84);
			this.groupBoxMargin.TabIndex = 26;
			this.groupBoxMargin.TabStop = false;
			this.groupBoxMargin.Text = "Margin (ignored; processor of results will set margins)";
			// 
			// groupBoxPaper
			// 
			this.groupBoxPaper.Controls.Add(this.checkedListBoxPaperTray);
			this.groupBoxPaper.Controls.Add(this.comboBoxPapperFormat);
			this.groupBoxPaper.Controls.Add(this.groupBoxPapperOrientation);
			this.groupBoxPaper.Controls.Add(this.groupBoxPapperTray);
			this.groupBoxPaper.Controls.Add(this.labelWidthText);
			this.groupBoxPaper.Controls.Add(this.labelPaperWidth);
			this.groupBoxPaper.Controls.Add(this.labelPaperHeight);
			this.groupBoxPaper.Controls.Add(this.labelHeightText);
			this.groupBoxPaper.Location = new System.Drawing.Point(8, 53);
			this.groupBoxPaper.Name = "groupBoxPaper";
			this.groupBoxPaper.Size = new System.Drawing.Size(266, 69);
			this.groupBoxPaper.TabIndex = 25;
			this.groupBoxPaper.TabStop = false;
			this.groupBoxPaper.Text = "Paper";
			// 
			// checkedListBoxPaperTray
			// 
			this.checkedListBoxPaperTray.Location = new System.Drawing.Point(151, 195);
			this.checkedListBoxPaperTray.MultiColumn = true;
			this.checkedListBoxPaperTray.Name = "checkedListBoxPaperTray";
			this.checkedListBoxPaperTray.Size = new System.Drawing.Size(120, 34);
			// 
			// comboBoxPapperFormat
			// 
			this.comboBoxPapperFormat.Location = new System.Drawing.Point(10, 16);
			this.comboBoxPapperFormat.Name = "comboBoxPapperFormat";
			this.comboBoxPapperFormat.Size = new System.Drawing.Size(143, 21);
			// 
			// groupBoxPapperOrientation
			// 
			this.groupBoxPapperOrientation.Controls.Add(this.radioButtonLandscape);
			this.groupBoxPapperOrientation.Controls.Add(this.radioButtonPortrait);
			this.groupBoxPapperOrientation.Location = new System.Drawing.Point(8, 195);
			this.groupBoxPapperOrientation.Name = "groupBoxPapperOrientation";
			this.groupBoxPapperOrientation.Size = new System.Drawing.Size(136, 34);
			this.groupBoxPapperOrientation.TabIndex = 0;
			this.groupBoxPapperOrientation.TabStop = false;
			this.groupBoxPapperOrientation.Text = "Orientation";
			// 
			// radioButtonLandscape
			// 
			this.radioButtonLandscape.Location = new System.Drawing.Point(64, 9);
			this.radioButtonLandscape.Name = "radioButtonLandscape";
			this.radioButtonLandscape.Size = new System.Drawing.Size(72, 24);
			this.radioButtonLandscape.TabIndex = 4;
			this.radioButtonLandscape.Text = "Landscape";
			// 
			// radioButtonPortrait
			// 
			this.radioButtonPortrait.Location = new System.Drawing.Point(8, 9);
			this.radioButtonPortrait.Name = "radioButtonPortrait";
			this.radioButtonPortrait.Size = new System.Drawing.Size(56, 24);
			this.radioButtonPortrait.TabIndex = 7;
			this.radioButtonPortrait.Text = "Portrait";
			// 
			// groupBoxPapperTray
			// 
			this.groupBoxPapperTray.Controls.Add(this.checkedListBoxPaperTray);
			this.groupBoxPapperTray.Location = new System.Drawing.Point(150, 174);
			this.groupBoxPapperTray.Name = "groupBoxPapperTray";
			this.groupBoxPapperTray.Size = new System.Drawing.Size(275, 208);
			this.groupBoxPapperTray.TabIndex = 0;
			this.groupBoxPapperTray.TabStop = false;
			this.groupBoxPapperTray.Text = "Paper tray";
			// 
			// textBoxTopMargin
			// 
			this.textBoxTopMargin.Enabled = false;
			this.textBoxTopMargin.Location = new System.Drawing.Point(48, 13);
			this.textBoxTopMargin.Name = "textBoxTopMargin";
			this.textBoxTopMargin.Size = new System.Drawing.Size(72, 20);
			this.textBoxTopMargin.TabIndex = 0;
			this.textBoxTopMargin.TextChanged += new EventHandler(this.textBoxTopMargin_TextChanged);
			this.textBoxTopMargin.Validating += new CancelEventHandler(this.textBoxTopMargin_Validating);
			// 
			// textBoxLeftMargin
			// 
			this.textBoxLeftMargin.Enabled = false;
			this.textBoxLeftMargin.Location = new System.Drawing.Point(128, 32);
			this.textBoxLeftMargin.Name = "textBoxLeftMargin";
			this.textBoxLeftMargin.Size = new System.Drawing.Size(72, 20);
			this.textBoxLeftMargin.TabIndex = 0;
			this.textBoxLeftMargin.TextChanged += new EventHandler(this.textBoxLeftMargin_TextChanged);
			this.textBoxLeftMargin.Validating += new CancelEventHandler(this.textBoxLeftMargin_Validating);
			// 
			// textBoxBottomMargin
			// 
			this.textBoxBottomMargin.Enabled = false;
			this.textBoxBottomMargin.Location = new System.Drawing.Point(48, 54);
			this.textBoxBottomMargin.Name = "textBoxBottomMargin";
			this.textBoxBottomMargin.Size = new System.Drawing.Size(72, 20);
			this.textBoxBottomMargin.TabIndex = 0;
			this.textBoxBottomMargin.TextChanged += new EventHandler(this.textBoxBottomMargin_TextChanged);
			this.textBoxBottomMargin.Validating += new CancelEventHandler(this.textBoxBottomMargin_Validating);
			// 
			// textBoxRightMargin
			// 
			this.textBoxRightMargin.Enabled = false;
			this.textBoxRightMargin.Location = new System.Drawing.Point(8, 32);
			this.textBoxRightMargin.Name = "textBoxRightMargin";
			this.textBoxRightMargin.Size = new System.Drawing.Size(72, 20);
			this.textBoxRightMargin.TabIndex = 0;
			this.textBoxRightMargin.TextChanged += new EventHandler(this.textBoxRightMargin_TextChanged);
			this.textBoxRightMargin.Validating += new CancelEventHandler(this.textBoxRightMargin_Validating);
			// 
			// labelWidthText
			// 
			this.labelWidthText.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.labelWidthText.Location = new System.Drawing.Point(158, 16);
			this.labelWidthText.Name = "labelWidthText";
			this.labelWidthText.Size = new System.Drawing.Size(48, 20);
			this.labelWidthText.TabIndex = 0;
			this.labelWidthText.Text = "Width:";
			this.labelWidthText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelPaperWidth
			// 
			this.labelPaperWidth.BackColor = System.Drawing.SystemColors.ButtonHighlight;
			this.labelPaperWidth.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelPaperWidth.Location = new System.Drawing.Point(206, 16);
			this.labelPaperWidth.Name = "labelPaperWidth";
			this.labelPaperWidth.Size = new System.Drawing.Size(50, 20);
			this.labelPaperWidth.TabIndex = 0;
			this.labelPaperWidth.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelPaperHeight
			// 
			this.labelPaperHeight.BackColor = System.Drawing.SystemColors.ButtonHighlight;
			this.labelPaperHeight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelPaperHeight.Location = new System.Drawing.Point(206, 40);
			this.labelPaperHeight.Name = "labelPaperHeight";
			this.labelPaperHeight.Size = new System.Drawing.Size(50, 20);
			this.labelPaperHeight.TabIndex = 0;
			this.labelPaperHeight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelHeightText
			// 
			this.labelHeightText.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.labelHeightText.Location = new System.Drawing.Point(158, 40);
			this.labelHeightText.Name = "labelHeightText";
			this.labelHeightText.Size = new System.Drawing.Size(48, 20);
			this.labelHeightText.TabIndex = 0;
			this.labelHeightText.Text = "Height:";
			this.labelHeightText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelPrinterDeviceName
			// 
			this.labelPrinterDeviceName.Location = new System.Drawing.Point(3, 19);
			this.labelPrinterDeviceName.Name = "labelPrinterDeviceName";
			this.labelPrinterDeviceName.Size = new System.Drawing.Size(183, 18);
			this.labelPrinterDeviceName.TabIndex = 0;
			this.labelPrinterDeviceName.Text = "Printer name";
			// 
			// groupBoxPrinterDevice
			// 
			this.groupBoxPrinterDevice.Controls.Add(this.labelPrinterDeviceName);
			this.groupBoxPrinterDevice.Location = new System.Drawing.Point(8, 12);
			this.groupBoxPrinterDevice.Name = "groupBoxPrinterDevice";
			this.groupBoxPrinterDevice.Size = new System.Drawing.Size(266, 40);
			this.groupBoxPrinterDevice.Text = "Printer";
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(9, 220);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 28;
			this.okButton.Text = "OK";
			
			this.okButton.BackColor = System.Drawing.SystemColors.Control;
			okButton.BackgroundImage = global::NordeLio.Properties.Resources.button_blank_blue;
			okButton.Size = new System.Drawing.Size(75, 23);
			okButton.ForeColor = System.Drawing.SystemColors.Desktop;
			okButton.FlatStyle = FlatStyle.Popup;
			okButton.UseVisualStyleBackColor = false;
			this.okButton.Click += new EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(9, 195);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 29;
			this.cancelButton.Text = "Cancel";
			
			this.cancelButton.BackColor = System.Drawing.SystemColors.Control;
			cancelButton.BackgroundImage = global::NordeLio.Properties.Resources.button_blank_blue;
			cancelButton.Size = new System.Drawing.Size(75, 23);
			cancelButton.ForeColor = System.Drawing.SystemColors.Desktop;
			cancelButton.FlatStyle = FlatStyle.Popup;
			cancelButton.UseVisualStyleBackColor = false;

			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			// 
			// buttonReset
			// 
			this.buttonReset.Location = new System.Drawing.Point(9, 170);
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.TabIndex = 30;
			this.buttonReset.Text = "Reset";
			
			this.buttonReset.BackColor = System.Drawing.SystemColors.Control;
			buttonReset.BackgroundImage = global::NordeLio.Properties.Resources.button_blank_blue;
			buttonReset.Size = new System.Drawing.Size(75, 23);
			buttonReset.ForeColor = System.Drawing.SystemColors.Desktop;
			buttonReset.FlatStyle = FlatStyle.Popup;
			buttonReset.UseVisualStyleBackColor = false;
			
			this.buttonReset.Click += new EventHandler(this.buttonReset_Click);
			// 
			// buttonSelectPrinter
			// 
			this.buttonSelectPrinter.Location = new System.Drawing.Point(9, 145);
			this.buttonSelectPrinter.Name = "buttonSelectPrinter";
			this.buttonSelectPrinter.TabIndex = 31;
			this.buttonSelectPrinter.Text = "Printer";
			
			this.buttonSelectPrinter.BackColor = System.Drawing.SystemColors.Control;
			buttonSelectPrinter.BackgroundImage = global::NordeLio.Properties.Resources.button_blank_blue;
			buttonSelectPrinter.Size = new System.Drawing.Size(75, 23);
			buttonSelectPrinter.ForeColor = System.Drawing.SystemColors.Desktop;
			buttonSelectPrinter.FlatStyle = FlatStyle.Popup;
			buttonSelectPrinter.UseVisualStyleBackColor = false;
			
			this.buttonSelectPrinter.Click += new EventHandler(this.buttonSelectPrinter_Click);
			// 
			// PageSetup
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(284, 272);
			this.ControlBox = false;
			this.Controls.Add(this.statusBarPanel);
			this.Controls.Add(groupBoxMargin);
			this.Controls.Add(this.groupBoxPaper);
			this.Controls.Add(this.groupBoxPrinterDevice);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.buttonReset);
			this.Controls.Add(this.buttonSelectPrinter);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Page Setup";
			this.groupBoxMargin.ResumeLayout(false);
			this.groupBoxMargin.PerformLayout();
			this.groupBoxPaper.ResumeLayout(false);
			this.groupBoxPaper.PerformLayout();
			this.groupBoxPapperOrientation.ResumeLayout(false);
			this.groupBoxPapperTray.ResumeLayout(false);
			this.groupBoxPrinterDevice.ResumeLayout(false);
			this.ResumeLayout(false);

		}
#endregion

		private void textBoxTopMargin_Validating(object sender, CancelEventArgs e)
		{
			// An emptied box is set to "0", which raises TextChanged and sets this margin to zero.
			if(this.textBoxTopMargin.Text == "")
				this.textBoxTopMargin.Text = "0";

			try
			{
			}
			catch
			{}
		}

		/// <summary>
		/// Same as the top margin. e.Cancel is never set, so focus can always leave any of these
		/// boxes.
		/// </summary>
		private void textBoxLeftMargin_Validating(object sender, CancelEventArgs e)
		{
			if(this.textBoxLeftMargin.Text == "")
				this.textBoxLeftMargin.Text = "0";

			try
			{
			}
			catch
			{}
		}

		private void textBoxBottomMargin_Validating(object sender, CancelEventArgs e)
		{
			if(this.textBoxBottomMargin.Text == "")
				this.textBoxBottomMargin.Text = "0";

			try
			{
			}
			catch
			{}
		}

		private void textBoxRightMargin_Validating(object sender, CancelEventArgs e)
		{
			if(this.textBoxRightMargin.Text == "")
				this.textBoxRightMargin.Text = "0";

			try
			{
			}
			catch
			{}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Pushes the edited margins back to the text control, then saves the print document.
			// Errors are only shown.
			try
			{
				this.textControl.PageMargins = this.pageMargins;
				// This Save takes no path, and ShowDialog(TextControl) saves again to the per-user
				// file once this form returns OK.
				this.printDocument.Save();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			// Setting DialogResult closes this modal form and makes ShowDialog() return OK. It is
			// set even when the save above failed.
			this.DialogResult = DialogResult.OK;
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{

		}

		private void textBoxTopMargin_TextChanged(object sender, EventArgs e)
		{
			// Text that is not a whole number, including an empty box, throws in Convert.ToInt32.
			// The exception is swallowed and the margin keeps its last value.
			try
			{
				// Negative values are stored as typed, so "-5" gives -5. A number beyond the int
				// range throws OverflowException, which is also swallowed.
				this.pageMargins.Top = Convert.ToInt32(this.textBoxTopMargin.Text);
			}
			catch
			{}
		}

		/// <summary>
		/// Same parsing as the top margin, written to Left.
		/// </summary>
		private void textBoxLeftMargin_TextChanged(object sender, EventArgs e)
		{
			try
			{
				this.pageMargins.Left = Convert.ToInt32(this.textBoxLeftMargin.Text);
			}
			catch
			{}
		}

		private void textBoxBottomMargin_TextChanged(object sender, EventArgs e)
		{
			try
			{
				this.pageMargins.Bottom = Convert.ToInt32(this.textBoxBottomMargin.Text);
			}
			catch
			{}
		}

		private void textBoxRightMargin_TextChanged(object sender, EventArgs e)
		{
			try
			{
				this.pageMargins.Right = Convert.ToInt32(this.textBoxRightMargin.Text);
			}
			catch
			{}
		}
	}
}
