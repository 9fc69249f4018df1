// Part of the TX Text Control stand-in for TextControl (own code, written from what NordeLio's
// files call): printing and print preview through System.Drawing.Printing.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace TXTextControl
{
	public partial class TextControl
	{
		/// <summary>
		/// Asks for the printer (print dialog) and prints the document on the control's page size
		/// and margins, with headers, footers, page numbers and images.
		/// </summary>
		public void Print(string docName)
		{
			try
			{
				using (PrintDocument document = CreatePrintDocument(docName))
				using (PrintDialog dialog = new PrintDialog())
				{
					dialog.Document = document;
					dialog.UseEXDialog = true;
					if (dialog.ShowDialog(FindForm()) == DialogResult.OK) document.Print();
				}
			}
			catch (InvalidPrinterException ex)
			{
				MessageBox.Show(FindForm(), ex.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Shows the pages as they will be printed.
		/// </summary>
		public void PrintPreview(string docName)
		{
			try
			{
				using (PrintDocument document = CreatePrintDocument(docName))
				using (PrintPreviewDialog dialog = new PrintPreviewDialog())
				{
					dialog.Document = document;
					dialog.Text = "Print Preview" + (docName == "" ? "" : " - " + docName);
					dialog.WindowState = FormWindowState.Maximized;
					dialog.ShowDialog(FindForm());
				}
			}
			catch (InvalidPrinterException ex)
			{
				MessageBox.Show(FindForm(), ex.Message, "Print Preview", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// A print document of the control's pages; the paper is the control's page size (a
		/// landscape page as a paper wider than high).
		/// </summary>
		PrintDocument CreatePrintDocument(string docName)
		{
			PrintDocument document = new PrintDocument();
			document.DocumentName = docName;
			PageSettings settings = document.DefaultPageSettings;
			settings.PaperSize = new PaperSize("Custom", pageSize.Width, pageSize.Height);
			settings.Landscape = false;
			settings.Margins = new Margins(margins.Left, margins.Right, margins.Top, margins.Bottom);
			PagePainter painter = null;
			int page = 0;
			document.BeginPrint += (s, e) => { painter = null; page = 0; };
			document.PrintPage += (s, e) =>
			{
				if (painter == null) painter = new PagePainter(this, true);
				page++;
				painter.Paint(e.Graphics, page, new PointF(e.PageSettings.HardMarginX, e.PageSettings.HardMarginY), document.PrintController.IsPreview);
				e.HasMorePages = page < painter.PageCount;
			};
			return document;
		}

		/// <summary>
		/// Runs work that moves the selection around without updating the status bar each time.
		/// </summary>
		internal void WithoutStatus(Action work)
		{
			StatusBar shown = statusBar;
			statusBar = null;
			try
			{
				work();
			}
			finally
			{
				statusBar = shown;
			}
		}
	}
}
