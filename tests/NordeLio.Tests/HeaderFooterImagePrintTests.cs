/*
 * Drives the program's main form through a FormDriver: menu handlers and private methods are
 * called by name, modal dialogs are answered by a callback passed to WithDialog, and the checks
 * read the text control and the RTF written by SaveFile or by a report run. For printing, the
 * checks read the PDF that the print queue produces. Report prepares a run the way a command-line
 * start does: it writes the data and template into the driver's folder, stores the three file
 * settings, then loads the tags, opens the template and runs the report, in that order. Each test
 * owns one FormDriver in a using block. The print test also needs a PDF printer writing into ~/PDF
 * and the pdftotext tool.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using TXTextControl;
using Xunit;

namespace NordeLio.Tests
{
	public class HeaderFooterImagePrintTests
	{
		/// <summary>
		/// Runs a report of the given data and template (RTF) into result.rtf, as the start with
		/// a command line does.
		/// </summary>
		static string Report(FormDriver d, string data, string template)
		{
			string result = Path.Combine(d.Dir, "result.rtf");
			// All three settings are stored before the three calls below, so RunReport finds its
			// data, template and result file set; LoadTags and FileOpen get the paths under d.Dir
			// of the names given to d.File.
			d.Set("datafile", d.File("data.rig", data));
			d.Set("template", d.File("template.tig", template));
			d.Set("resfile", result);
			d.Call("LoadTags", Path.Combine(d.Dir, "data.rig"));
			d.Call("FileOpen", Path.Combine(d.Dir, "template.tig"));
			d.Call("RunReport");
			return result;
		}

		static System.Windows.Forms.Button Button(Form f, string text)
		{
			// Only the form's direct controls are searched, so buttons inside group boxes are not
			// found; First throws when no button has exactly this text.
			return f.Controls.OfType<System.Windows.Forms.Button>().First(b => b.Text == text);
		}

		/// <summary>
		/// Returns a solid red PNG of the given pixel size as base64; the tests put it after ".png"
		/// inside a data tag, which is how an image field's data is written here.
		/// </summary>
		static string PngBase64(int width, int height)
		{
			using (Bitmap b = new Bitmap(width, height))
			using (MemoryStream m = new MemoryStream())
			{
				using (Graphics g = Graphics.FromImage(b)) g.Clear(Color.Red);
				b.Save(m, ImageFormat.Png);
				return Convert.ToBase64String(m.ToArray());
			}
		}

		[Fact]
		public void HeadersAndFootersAreTypedSavedReopenedAndRemoved()
		{
			using (FormDriver d = new FormDriver())
			{
				d.Menu("newToolStripMenuItem_Click");
				d.Text.Selection.Text = "Body";
				// Turning headers and footers on creates four parts and leaves the footer active:
				// the form's field named header holds it, and the text typed next goes into it.
				d.Menu("headersAndFootersToolStripMenuItem_Click");
				HeaderFooterCollection parts = d.Text.HeadersAndFooters;
				Assert.Equal(4, parts.Count);
				Assert.Same(parts.GetItem(HeaderFooterType.Footer), d.Get<HeaderFooter>("header"));
				d.Text.Selection.Text = "Foot {x}";
				// Activating the header moves typing and Find into it, so "Head" is found at 0
				// even though the body holds "Body".
				parts.GetItem(HeaderFooterType.Header).Activate();
				d.Text.Selection.Text = "Head";
				Assert.Equal(0, d.Text.Find("Head", 0, FindOptions.MatchCase));
				parts.GetItem(HeaderFooterType.Header).Deactivate();
				Assert.Null(d.Get<HeaderFooter>("header"));
				d.Menu("viewToolStripMenuItem_DropDownOpening");
				Assert.True(d.Get<ToolStripMenuItem>("headersAndFootersToolStripMenuItem").Checked);

				string path = Path.Combine(d.Dir, "doc.rtf");
				Assert.True((bool)d.Call("SaveFile", path));
				string rtf = File.ReadAllText(path);
				// The saved header carries the default run formatting, and the braces of the
				// footer text are escaped as \{ and \} in RTF.
				Assert.Contains(@"{\header \pard\plain\fs20\b0\i0\ulnone Head}", rtf);
				Assert.Contains(@"Foot \{x\}}", rtf);
				d.Menu("newToolStripMenuItem_Click");
				// The same collection object is checked across New and FileOpen: New empties it,
				// and reopening the saved file brings all four parts back.
				Assert.Equal(0, parts.Count);
				d.Call("FileOpen", path);
				Assert.Equal(4, parts.Count);
				Assert.Equal("Body", d.BodyText);
				HeaderFooter footer = parts.GetItem(HeaderFooterType.Footer);
				footer.Selection.Start = 0;
				footer.Selection.Length = 100;
				Assert.Equal("Foot {x}", footer.Selection.Text);

				// The Remove button of the header settings dialog deletes every part, so the RTF
				// saved next has no header group at all.
				d.WithDialog("frmHeaderSettings", f => Button(f, "Remove Header/Footer").PerformClick(), () => d.Menu("headerFooterToolStripMenuItem_Click"));
				Assert.Equal(0, parts.Count);
				Assert.True((bool)d.Call("SaveFile", path));
				Assert.DoesNotContain(@"\header", File.ReadAllText(path));

				d.WithDialog("frmHeaderSettings", f =>
				{
					// The radio buttons sit inside group boxes, so they are searched among the
					// boxes' children; checking Header alone and pressing OK adds one header on
					// all pages.
					f.Controls.OfType<GroupBox>().SelectMany(g => g.Controls.OfType<RadioButton>()).First(r => r.Text == "Header").Checked = true;
					Button(f, "OK").PerformClick();
				}, () => d.Menu("headerFooterToolStripMenuItem_Click"));
				Assert.Equal(HeaderFooterType.Header, parts.GetItem(HeaderFooterType.AllPages).Type);
				Assert.Equal(1, parts.Count);

				// A footer on right pages, then on all pages: the odd-page footer gives way, the header stays. The dialog
				// opens on the right-page footer that is there.
				foreach (string pages in new[] { "Right Pages", "All Pages" })
					d.WithDialog("frmHeaderSettings", f =>
					{
						RadioButton[] radios = f.Controls.OfType<GroupBox>().SelectMany(g => g.Controls.OfType<RadioButton>()).ToArray();
						if (pages == "All Pages") Assert.True(radios.First(r => r.Text == "Right Pages").Checked && radios.First(r => r.Text == "Footer").Checked);
						radios.First(r => r.Text == pages).Checked = true;
						radios.First(r => r.Text == "Footer").Checked = true;
						Button(f, "OK").PerformClick();
					}, () => d.Menu("headerFooterToolStripMenuItem_Click"));
				Assert.NotNull(parts.GetItem(HeaderFooterType.AllPages | HeaderFooterType.Header));
				Assert.NotNull(parts.GetItem(HeaderFooterType.AllPages | HeaderFooterType.Footer));
				Assert.Null(parts.GetItem(HeaderFooterType.OddPage | HeaderFooterType.Footer));
			}
		}

		[Fact]
		public void ReportPutsPageNumbersInTheHeaderAndThePageCountInTheText()
		{
			using (FormDriver d = new FormDriver())
			{
				// An image field in a header stays as it is; a << without >> stays as text.
				string data = FormDriver.Data.Replace("</Report>", "<Logo>.png" + PngBase64(20, 10) + "</Logo></Report>");
				string result = Report(d, data, @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\header \pard\qc <<Logo,40,20>> <<Customer.Name>> page <<PAGENR>> of <<PAGES>>\par}\pard Pages: <<PAGES>>, a << b\par}");
				string rtf = File.ReadAllText(result);
				// In the header, PAGENR becomes an RTF PAGE field whose shown result is 1, PAGES
				// is replaced by the count 1, and the image field is left as typed.
				Assert.Contains(@"\qc\fs20\b0\i0\ulnone <<Logo,40,20>> ACME Ltd. page {\field{\*\fldinst PAGE }{\fldrslt 1}} of 1}", rtf);
				Assert.Contains("Pages: 1, a << b", rtf);
				HeaderFooter header = d.Text.HeadersAndFooters.GetItem(HeaderFooterType.Header);
				header.Selection.Start = 0;
				header.Selection.Length = 100;
				Assert.Equal("<<Logo,40,20>> ACME Ltd. page 1 of 1", header.Selection.Text);
			}
		}

		[Fact]
		public void ImageFieldComesAtTheAskedSize()
		{
			using (FormDriver d = new FormDriver())
			{
				string data = "<Report><Logo>.png" + PngBase64(20, 10) + "</Logo></Report>";
				string result = Report(d, data, @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\pard Logo: <<Logo,40,20>>.\par}");
				string rtf = File.ReadAllText(result);
				// 20 x 10 pixels at 96 dpi are 300 x 150 twips; 40 mm wide (20 mm high) is 755 %.
				Assert.Contains(@"{\pict\pngblip\picw20\pich10\picwgoal300\pichgoal150\picscalex755\picscaley755", rtf);
				// In the control's text the picture counts as the single character U+25A3; TrimEnd
				// drops the line end left by \par.
				Assert.Equal("Logo: \u25A3.", d.BodyText.TrimEnd('\n'));
			}
		}

		[Fact]
		public void InsertImageAsksForTheFileAndFormatImageScalesIt()
		{
			using (FormDriver d = new FormDriver())
			{
				d.Menu("newToolStripMenuItem_Click");
				d.Text.Selection.Text = "A";
				string png = Path.Combine(d.Dir, "pic.png");
				File.WriteAllBytes(png, Convert.FromBase64String(PngBase64(40, 30)));
				d.WithDialog("DialogForm", f =>
				{
					// The exact type check skips controls derived from ComboBox, and the DropDown
					// style picks the editable file name box of the open dialog.
					f.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = png;
					Button(f, "Open").PerformClick();
				}, () => d.Menu("imageToolStripMenuItem_Click"));
				Assert.Equal("A\u25A3", d.BodyText);
				d.Menu("formatToolStripMenuItem_DropDownOpening");
				Assert.True(d.Get<ToolStripMenuItem>("imageToolStripMenuItem1").Enabled);
				d.WithDialog("ImageAttributesForm", f =>
				{
					((NumericUpDown)f.Controls["scaleX"]).Value = 50;
					// Setting the horizontal scale to 50 also sets the vertical one, and the width
					// follows: 40 pixels at 96 dpi are 10.58 mm, and half of that rounds to 5.3.
					Assert.Equal(50, ((NumericUpDown)f.Controls["scaleY"]).Value);
					Assert.Equal(5.3m, ((NumericUpDown)f.Controls["width"]).Value);
					Button(f, "OK").PerformClick();
				}, () => d.Menu("imageToolStripMenuItem1_Click"));
				string path = Path.Combine(d.Dir, "doc.rtf");
				Assert.True((bool)d.Call("SaveFile", path));
				// 40 x 30 pixels at 96 dpi are 600 x 450 twips (40 / 96 x 1440), kept as the goal
				// size, with the 50 % scale written beside it.
				Assert.Contains(@"\picwgoal600\pichgoal450\picscalex50\picscaley50", File.ReadAllText(path));
				d.Menu("newToolStripMenuItem_Click");
				d.Call("FileOpen", path);
				Assert.Equal("A\u25A3", d.BodyText);
				d.Text.Selection.Start = 2;
				Assert.Equal(50, d.Text.Images.GetItem().HorizontalScaling);
			}
		}

		[Fact]
		public void PageSetupToLandscapeSwapsThePageSize()
		{
			using (FormDriver d = new FormDriver())
			{
				d.Menu("newToolStripMenuItem_Click");
				// The new page is A4 in hundredths of an inch, 8.27 x 11.69.
				Assert.Equal(new Size(827, 1169), d.Text.PageSize);
				d.WithDialog("DialogForm", f =>
				{
					((RadioButton)f.Controls.Find("radio_landscape", true)[0]).Checked = true;
					((IButtonControl)f.AcceptButton).PerformClick();
				}, () => d.Menu("pageSetupToolStripMenuItem_Click"));
				// Mono's dialog gives A4 as 826 x 1169 (210 x 297 mm).
				Assert.Equal(1169, d.Text.PageSize.Width);
				Assert.InRange(d.Text.PageSize.Height, 826, 827);
				string path = Path.Combine(d.Dir, "doc.rtf");
				Assert.True((bool)d.Call("SaveFile", path));
				// 11.69 inches x 1440 is 16834 twips after rounding; the height's last digit is
				// left open because 826 or 827 hundredths give 11894 or 11909 twips.
				Assert.Matches(@"\\paperw16834\\paperh1189\d\\.*\\landscape", File.ReadAllText(path));
			}
		}

		/// <summary>
		/// The trailing "-" in the arguments sends pdftotext's text to standard output, which is
		/// read to its end before WaitForExit so that a full pipe cannot hold the tool up.
		/// </summary>
		static string PdfToText(string args)
		{
			Process p = Process.Start(new ProcessStartInfo("pdftotext", args) { UseShellExecute = false, RedirectStandardOutput = true });
			string text = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return text;
		}

		[Fact]
		public void PrintWritesTheTextIndentsTabStopsTablesAndPageNumbersToThePrinter()
		{
			// The printer of the test machine is CUPS' PDF printer; cups-pdf writes to ~/PDF.
			string pdfs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
			// The start time is set one second back so that a PDF stamped within the same second
			// as the print is still accepted.
			DateTime start = DateTime.Now.AddSeconds(-1);
			string status;
			using (FormDriver d = new FormDriver())
			{
				// Landscape, two images and a table of 90 rows 0.3 inch high: several pages.
				string rows = string.Concat(Enumerable.Range(1, 90).Select(i => "<Row><No>" + i + "</No><Name>Item " + i + "</Name></Row>"));
				string data = FormDriver.Data.Replace("</Report>", "<Logo>.png" + PngBase64(20, 10) + "</Logo>" + rows + "</Report>");
				// As at the program's start: the window exists (Pages is kept while a message is handled), the status bar is set.
				Assert.NotEqual(IntPtr.Zero, d.Text.Handle);
				d.Call("Form1_Load", d.Form, EventArgs.Empty);
				// Landscape A4 in twips is 16838 x 11906; the footer counts pages, the first row
				// is 600 twips high and each of the 90 data rows 432 twips (0.3 inch), with cell
				// edges at 1500 and 6000.
				Report(d, data, @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\paperw16838\paperh11906\landscape{\footer \pard Page <<PAGENR>> of <<PAGES>>\par}\pard Customer: <<Customer.Name>> <<Logo,80,40>>\par\pard\li1440\tx2880 Indented\tab Tabbed\par
\trowd\trrh600\cellx1500\cellx6000\pard\intbl No\cell Name\cell\row
\trowd\trrh432\cellx1500\cellx6000\pard\intbl <<Row.No>>\cell <<Row.Name>>\cell\row
\pard <<Logo,100,50>>\par}");
				status = d.Get<TXTextControl.StatusBar>("statusBar1").Text;
				// A selection over several lines comes back as it was after the layout read the alignments.
				d.Text.Selection.Start = 5;
				d.Text.Selection.Length = 60;
				int length = d.Text.Selection.Length;
				d.WithDialog("DialogForm", f => ((IButtonControl)f.AcceptButton).PerformClick(), () => d.Menu("printToolStripMenuItem1_Click"));
				Assert.Equal(5, d.Text.Selection.Start);
				Assert.Equal(length, d.Text.Selection.Length);
			}
			string pdf = null;
			// Polls up to 60 times at 500 ms, about 30 seconds, for the PDF written by the print
			// queue.
			for (int i = 0; i < 60 && pdf == null; i++)
			{
				Thread.Sleep(500);
				// Only a file written after the start and no longer empty counts, so older PDFs in
				// the folder are ignored.
				if (Directory.Exists(pdfs)) pdf = new DirectoryInfo(pdfs).GetFiles("*.pdf").Where(f => f.LastWriteTime > start && f.Length > 0).Select(f => f.FullName).FirstOrDefault();
			}
			Assert.True(pdf != null, "no PDF printed into " + pdfs);
			Thread.Sleep(500);
			string text = PdfToText("\"" + pdf + "\" -");
			string bbox = PdfToText("-bbox \"" + pdf + "\" -");
			Assert.Contains("Customer: ACME Ltd.", text);
			int pages = Regex.Matches(bbox, "<page ").Count;
			// Each page's footer must appear once and in page order: with 3 pages, the texts found
			// must be Page 1 of 3, Page 2 of 3 and Page 3 of 3, and no others.
			Assert.Equal(Enumerable.Range(1, pages).Select(i => "Page " + i + " of " + pages), Regex.Matches(text, @"Page \d+ of \d+").Cast<Match>().Select(m => m.Value));
			// The status bar had the total of the reopened report's own page size and margins.
			Assert.StartsWith("Page 1 of " + pages + " ", status);
			// Cells stand at their column (1500 twips = 75 pt from the first); the first row is 600 twips high.
			ILookup<string, PointF> at = Regex.Matches(bbox, @"xMin=""([\d.]+)"" yMin=""([\d.]+)""[^>]*>([^<]*)<").Cast<Match>()
				.ToLookup(m => m.Groups[3].Value, m => new PointF(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)));
			// Words are keyed by their text and hold their top-left points in PDF points; Single
			// fails if the header row's No or Name is missing or repeated.
			PointF no = at["No"].Single(), name = at["Name"].Single();
			// 1500 twips / 20 = 75 points, with one point of slack either way.
			Assert.InRange(name.X - no.X, 74, 76);
			Assert.Equal(90, at["Item"].Count());
			Assert.All(at["Item"], p => Assert.InRange(p.X, name.X - 0.5, name.X + 0.5));
			// The first data row lies one header row lower: 600 twips / 20 = 30 points.
			Assert.InRange(at["Item"].First().Y - no.Y, 29, 31);
			// 1 inch (72 points) indent, the tab stop at 2 inches.
			PointF customer = at["Customer:"].Single();
			// \li1440 is 72 points right of the unindented Customer line, and \tx2880 is 144
			// points.
			Assert.InRange(at["Indented"].Single().X - customer.X, 71, 73);
			Assert.InRange(at["Tabbed"].Single().X - customer.X, 143, 145);
		}
	}
}
