/*
 * Serves as a table cell format that also carries font and row-height settings, and copies them
 * onto a row, a column or a single cell of a TX Text Control table. Each Apply method first
 * assigns this object as the cell format. Then, when ApplyFont is set, it moves the control's text
 * selection over the target cells and sets font, colour, underline and paragraph alignment on that
 * selection. Afterwards the selection is left over the last formatted text.
 */
using System;
using System.Linq;
using System.Drawing;
using TXTextControl;

namespace NordeLio
{
    public class TableAutoFormat : TXTextControl.TableCellFormat
    {
        /// <summary>
        /// When false, only the cell format is applied, plus the minimum height for rows, and the
        /// control's selection is not touched.
        /// </summary>
        public Boolean ApplyFont = true;
        public String FontName = "Arial";
        public int FontSize = 200;
        public Color FontColor = Color.Black;
        public TXTextControl.HorizontalAlignment HorizontalAlignment = TXTextControl.HorizontalAlignment.Right;
        public TXTextControl.FontUnderlineStyle UnderlineStyle = TXTextControl.FontUnderlineStyle.None;
        public int Height = 100; 
        public Boolean Bold;
        public Boolean Italic;

        /// <summary>
        /// Row is one-based, matching the cell lookup that uses column 1 for the first cell.
        /// </summary>
        public void ApplyRow(TextControl tx, TXTextControl.Table t, int row)
        {
            t.Rows.GetItem(row).CellFormat = this;
            t.Rows.GetItem(row).MinimumHeight = this.Height;
            if (ApplyFont)
            {
                tx.Selection.Start = (int)t.Cells.GetItem(row, 1).Start - 1;
                // The selection runs from the first cell's start to the end of the last cell. For
                // example, first cell Start 11 and last cell Start 30 with Length 5 gives Start 10
                // and Length 30-1-10+5=24, ending at offset 33.
                tx.Selection.Length = (int)t.Cells.GetItem(row, t.Columns.Count).Start - 1 - tx.Selection.Start + t.Cells.GetItem(row, t.Columns.Count).Length;
                tx.Selection.Bold = this.Bold;
                tx.Selection.Italic = this.Italic;
                tx.Selection.FontName = this.FontName;
                tx.Selection.FontSize = this.FontSize;
                tx.Selection.ForeColor = this.FontColor;
                tx.Selection.Underline = this.UnderlineStyle;
                tx.Selection.ParagraphFormat.Alignment = this.HorizontalAlignment;

            }
        }
        public void ApplyColumn(TextControl tx, TXTextControl.Table t, int col)
        {
            // Visits rows 1 to Count inclusive and selects each cell separately; unlike ApplyRow,
            // it sets no minimum height.
            for (int r = 1; r <= t.Rows.Count; r++)
            {
                TableCell tablecell = t.Cells.GetItem(r, col);
                tablecell.CellFormat = this;
                if (ApplyFont)
                {
                    tx.Selection.Start = (int)tablecell.Start - 1;
                    tx.Selection.Length = tablecell.Length;
                    tx.Selection.Bold = this.Bold;
                    tx.Selection.Italic = this.Italic;
                    tx.Selection.FontName = this.FontName;
                    tx.Selection.FontSize = this.FontSize;
                    tx.Selection.ForeColor = this.FontColor;
                    tx.Selection.Underline = this.UnderlineStyle;
                    tx.Selection.ParagraphFormat.Alignment = this.HorizontalAlignment;
                }

            }
        }

        public void ApplyCell(TextControl tx, TXTextControl.TableCell c)
        {

            c.CellFormat = this;
            if (ApplyFont)
            {
                tx.Selection.Start = (int)c.Start - 1;
                tx.Selection.Length = c.Length;
                tx.Selection.Bold = this.Bold;
                tx.Selection.Italic = this.Italic;
                tx.Selection.FontName = this.FontName;
                tx.Selection.FontSize = this.FontSize;
                tx.Selection.ForeColor = this.FontColor;
                tx.Selection.Underline = this.UnderlineStyle;
                tx.Selection.ParagraphFormat.Alignment = this.HorizontalAlignment;
            }
        }
    }
}
