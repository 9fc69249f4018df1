/*
 * Formats a table by layering optional TableAutoFormat parts, each pass overwriting what earlier
 * passes set on the same cells. The order is all cells, then banded columns, banded rows, the
 * first column, the header row and finally the top-left cell, so the narrower parts win.
 */
using System;
using TXTextControl;

namespace NordeLio {
    public class TableStyle {
        public TableAutoFormat All;
        public TableAutoFormat TopLeft;
        public TableAutoFormat Header;
        public TableAutoFormat Rows;
        public TableAutoFormat AlternateRows;
        public TableAutoFormat Columns;
        public TableAutoFormat AlternateColumns;
        public TableAutoFormat FirstColumn;

        public void Apply(TXTextControl.TextControl tx, Table t) {
            // A table with no rows or no columns is left untouched.
            if (t.Rows.Count < 1) { return; }
            if (t.Columns.Count < 1) { return; }

            // Indices are 1-based; when Header or FirstColumn is set, banding starts at 2, leaving
            // row 1 or column 1 to those formats.
            int RowStart = 1, ColStart = 1;
            if (Header != null) { RowStart++; }
            if (FirstColumn != null) { ColStart++; }

            if (All != null) {
                for (int i = 1; i <= t.Rows.Count; i++) {
                    for (int j = 1; j <= t.Columns.Count; j++) {
                        All.ApplyCell(tx, t.Cells.GetItem(i, j));
                    }
                }
            }
            bool AlternateControl = false;
            // The flag flips on every column, so with ColStart 2, columns 2 and 4 get Columns and
            // column 3 gets AlternateColumns; if AlternateColumns is null, every column falls back
            // to Columns.
            for (int i = ColStart; i <= t.Columns.Count; i++, AlternateControl = !AlternateControl) {
                if (AlternateControl && AlternateColumns != null) {
                    AlternateColumns.ApplyColumn(tx, t, i);
                    continue;
                }
                if (Columns != null) {
                    Columns.ApplyColumn(tx, t, i);
                }
            }
            AlternateControl = false;
            for (int i = RowStart; i <= t.Rows.Count; i++, AlternateControl = !AlternateControl) {
                if (AlternateControl && AlternateRows != null) {
                    AlternateRows.ApplyRow(tx, t, i);
                    continue;
                }
                if (Rows != null) {
                    Rows.ApplyRow(tx, t, i);
                }
            }
            if (FirstColumn != null) {
                FirstColumn.ApplyColumn(tx, t, 1);
            }
            if (Header != null) {
                Header.ApplyRow(tx, t, 1);
            }
            if (TopLeft != null) {
                TopLeft.ApplyCell(tx, t.Cells.GetItem(1,1));
            }
        }
    }
}
