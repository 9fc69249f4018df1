using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;
using TXTextControl;

namespace NordeLio {
    public class PageSetup {
        public void ShowDialog(TextControl tx) {
            // Orientation is inferred from the page shape alone; a square page counts as portrait.
            bool Landscape = (tx.PageSize.Width > tx.PageSize.Height);

            PageSetupDialog T = new PageSetupDialog();
            try {
                T.PageSettings = new PageSettings();
                T.PageSettings.PaperSize = GetTxPaperSize(tx.PageSize, Landscape);
                T.PageSettings.Landscape = Landscape;
                // On metric systems the dialog's margins are multiplied by 2.54 on the way in, but
                // the dialog's values are copied back unconverted.
                if (RegionInfo.CurrentRegion.IsMetric) {
                    T.PageSettings.Margins = new System.Drawing.Printing.Margins(
                        (int)(tx.PageMargins.Left * 2.54),
                        (int)(tx.PageMargins.Right * 2.54),
                        (int)(tx.PageMargins.Top * 2.54),
                        (int)(tx.PageMargins.Bottom * 2.54)); 
                } else {
                    T.PageSettings.Margins = new System.Drawing.Printing.Margins(
                        tx.PageMargins.Left,
                        tx.PageMargins.Right,
                        tx.PageMargins.Top,
                        tx.PageMargins.Bottom);
                }

                T.PageSettings.Landscape = Landscape;
                if (T.ShowDialog() == DialogResult.OK) {
                    Landscape = T.PageSettings.Landscape;
                    // The dialog reports portrait paper dimensions, so landscape swaps width and
                    // height for the document.
                    if (Landscape) {
                        tx.PageSize = new Size(T.PageSettings.PaperSize.Height, T.PageSettings.PaperSize.Width);
                    } else {
                        tx.PageSize = new Size(T.PageSettings.PaperSize.Width, T.PageSettings.PaperSize.Height);
                    }
                    // The order here differs from Margins, which takes left, right, top, bottom.
                    tx.PageMargins = new PageMargins(
                        T.PageSettings.Margins.Left,
                        T.PageSettings.Margins.Top,
                        T.PageSettings.Margins.Right,
                        T.PageSettings.Margins.Bottom);
                }
            } catch (Exception ex) {
                System.Windows.Forms.MessageBox.Show("Error setting page size or margins.\r\n\r\n" + ex.ToString());
            }
        }

        private PaperSize GetTxPaperSize(Size DocSize, bool Landscape) {
            PrintDocument T = new PrintDocument();
            if (Landscape) {
                // Printer paper sizes are listed portrait, so a landscape document is swapped back
                // before comparing.
                DocSize = new Size(DocSize.Height, DocSize.Width);
            }
            foreach (PaperSize s in T.PrinterSettings.PaperSizes) {
                // Only an exact match is taken; a size differing by one unit gives null and leaves
                // the dialog's paper unset.
                if (Math.Abs(s.Height - DocSize.Height) == 0 && Math.Abs(s.Width - DocSize.Width) == 0) {
                    return s;
                }
            }

            return null;
        }

    }
}
