/*
 * Opens the Windows Forms page setup dialog filled from a TextControl's page size and margins, and
 * writes the user's choices back when the dialog returns OK. The orientation comes from the page
 * shape, and GetTxPaperSize supplies the printer paper size that matches the page exactly. Any
 * exception is caught and shown in a message box.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;
using TXTextControl;

namespace NordeLio {
    public class PageSetup {
        public void ShowDialog(TextControl tx) {
            // Orientation is inferred from shape alone: a page wider than tall is landscape, and a
            // square page counts as portrait.
            bool Landscape = (tx.PageSize.Width > tx.PageSize.Height);

            PageSetupDialog dialog = new PageSetupDialog();
            try {
                dialog.PageSettings = new PageSettings();
                dialog.PageSettings.PaperSize = GetTxPaperSize(tx.PageSize, Landscape);
                dialog.PageSettings.Landscape = Landscape;
                // In metric regions each margin is multiplied by 2.54 and truncated to an int; the
                // values written back after OK are not scaled back.
                if (RegionInfo.CurrentRegion.IsMetric) {
                    dialog.PageSettings.Margins = new System.Drawing.Printing.Margins(
                        (int)(tx.PageMargins.Left * 2.54),
                        (int)(tx.PageMargins.Right * 2.54),
                        (int)(tx.PageMargins.Top * 2.54),
                        (int)(tx.PageMargins.Bottom * 2.54)); 
                } else {
                    dialog.PageSettings.Margins = new System.Drawing.Printing.Margins(
                        tx.PageMargins.Left,
                        tx.PageMargins.Right,
                        tx.PageMargins.Top,
                        tx.PageMargins.Bottom);
                }

                dialog.PageSettings.Landscape = Landscape;
                if (dialog.ShowDialog() == DialogResult.OK) {
                    Landscape = dialog.PageSettings.Landscape;
                    if (Landscape) {
                        // Paper sizes are held in portrait, so landscape swaps them: paper 850
                        // wide by 1100 high becomes a page 1100 wide by 850 high.
                        tx.PageSize = new Size(dialog.PageSettings.PaperSize.Height, dialog.PageSettings.PaperSize.Width);
                    } else {
                        tx.PageSize = new Size(dialog.PageSettings.PaperSize.Width, dialog.PageSettings.PaperSize.Height);
                    }
                    tx.PageMargins = new PageMargins(
                        dialog.PageSettings.Margins.Left,
                        dialog.PageSettings.Margins.Top,
                        dialog.PageSettings.Margins.Right,
                        dialog.PageSettings.Margins.Bottom);
                }
            } catch (Exception ex) {
                System.Windows.Forms.MessageBox.Show("Error setting page size or margins.\r\n\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Returns the installed printer's paper size whose width and height equal the document
        /// size exactly, or null if none matches; landscape sizes are swapped first, so 1100 by 850
        /// is looked up as 850 by 1100.
        /// </summary>
        private PaperSize GetTxPaperSize(Size DocSize, bool Landscape) {
            PrintDocument printDocument = new PrintDocument();
            if (Landscape) {
                DocSize = new Size(DocSize.Height, DocSize.Width);
            }
            foreach (PaperSize s in printDocument.PrinterSettings.PaperSizes) {
                if (Math.Abs(s.Height - DocSize.Height) == 0 && Math.Abs(s.Width - DocSize.Width) == 0) {
                    return s;
                }
            }

            return null;
        }

    }
}
