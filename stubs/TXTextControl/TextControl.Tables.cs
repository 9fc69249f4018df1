// Part of the TX Text Control stand-in (own code): the table model's hooks on TextControl.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// Tables. Mono's RichTextBox flattens RTF tables, so a table stands in the main text as one
	/// paragraph per row, its cells parted by tabs, and the TableCollection knows which
	/// paragraphs are table rows.
	/// <para>
	/// RTF: loading turns each \trowd...\cell...\row into a row paragraph (cells parted by \tab)
	/// and marks the start of each table with a private-use character, found and taken out once
	/// the text is in the box; saving turns the row paragraphs back into \trowd...\row.
	/// Keys: Tab goes to the next cell (the program's KeyPress handler sees it first), Enter and
	/// deleting a cell border do nothing. Copying whole rows and pasting them in a table inserts
	/// them before the row at the caret. Gridlines are thin lines laid over the text.
	/// </para>
	/// </summary>
	public partial class TextControl
	{
		/// <summary>
		/// Marks where a table starts while RTF is read.
		/// </summary>
		const char TableMark = '\uE000';

		readonly List<Label> gridLines = new List<Label>();
		string copiedRows;
		string copiedRowsRtf;
		string copiedClipboard;
		List<TableRow> copiedRowFormats;
		List<Table> readTables = new List<Table>();
		static readonly Regex RowWords = new Regex(@"\\(cell|row|pard|q[lcrj])(?![a-z])");

		internal RichTextBox MainBox
		{
			get { return body; }
		}

		/// <summary>
		/// Table properties of the selected cells, or of the cell at the caret.
		/// </summary>
		public void TableFormatDialog()
		{
			Table t = Tables.GetItem();
			if (t == null) return;
			List<TableCell> cells = new List<TableCell>();
			string text = body.Text;
			int[] b = t.Bounds(text);
			int start = body.SelectionStart, end = start + body.SelectedText.Length;
			for (int k = 0; k < t.Rows.Count; k++)
			{
				for (int c = 0; c < t.Columns.Count; c++)
				{
					int cs, cl;
					t.CellRange(text, b, k, c, out cs, out cl);
					if (cs + cl >= start && cs <= end) cells.Add(t.Cells.GetItem(k + 1, c + 1));
				}
			}
			if (cells.Count == 0) cells.Add(t.Cells.GetItem());
			using (TableForm f = new TableForm(this, cells)) f.ShowDialog(FindForm());
		}

		/// <summary>
		/// Called by LoadRtf once the main text is loaded from the RTF that ReadTables gave:
		/// takes out the table marks and sets up the tables where they were.
		/// </summary>
		void PlaceTables()
		{
			List<Table> read = readTables;
			readTables = new List<Table>();
			Tables.Edit(0, () =>
			{
				List<int> marks = new List<int>();
				string text = body.Text;
				for (int i = text.IndexOf(TableMark); i >= 0; i = text.IndexOf(TableMark, i + 1)) marks.Add(i);
				for (int m = marks.Count - 1; m >= 0; m--) Tables.Replace(marks[m], 1, "");
				text = body.Text;
				for (int m = 0; m < marks.Count && m < read.Count; m++)
				{
					Table t = read[m];
					t.Start = marks[m] - m;
					int lines = 0;
					for (int i = t.Start; i < text.Length && lines < t.Rows.Count; i++)
					{
						if (text[i] == '\n') lines++;
					}
					if (lines < t.Rows.Count) t.Rows.rows.RemoveRange(lines, t.Rows.Count - lines);
					if (lines > 0) Tables.Insert(t);
				}
			});
			ShowGridLines();
		}

		/// <summary>
		/// Called by LoadRtf on the RTF to load: the RTF with each table row made a paragraph
		/// whose cells are parted by \tab, and a table mark in front of each table. The tables
		/// read (rows, widths, formats) wait for PlaceTables.
		/// </summary>
		string ReadTables(string rtf)
		{
			List<Table> read = readTables;
			read.Clear();
			StringBuilder sb = new StringBuilder(rtf.Length);
			Table table = null;
			TableRow row = null;
			List<int> cellx = new List<int>();
			List<int> cellTabs = new List<int>();
			int padTop = 0, padBottom = 0;
			bool textSinceRow = true;
			// Groups are counted to pass tables in headers and footers over (the main text's only).
			int depth = 0, partDepth = -1;
			int i = 0;
			while (i < rtf.Length)
			{
				char c = rtf[i];
				if (c == '{') depth++;
				if (c == '}' && depth-- == partDepth) partDepth = -1;
				if (c != '\\')
				{
					if (row == null && c != '{' && c != '}' && c != '\r' && c != '\n') textSinceRow = true;
					sb.Append(c);
					i++;
					continue;
				}
				int j = i + 1;
				if (j >= rtf.Length || !char.IsLetter(rtf[j]))
				{
					int length = Math.Min(j < rtf.Length && rtf[j] == '\'' ? 4 : 2, rtf.Length - i);
					if (row == null) textSinceRow = true;
					sb.Append(rtf, i, length);
					i += length;
					continue;
				}
				while (j < rtf.Length && char.IsLetter(rtf[j])) j++;
				string word = rtf.Substring(i + 1, j - i - 1);
				int from = j;
				if (j < rtf.Length && (rtf[j] == '-' || char.IsDigit(rtf[j]))) j++;
				while (j < rtf.Length && char.IsDigit(rtf[j])) j++;
				int param;
				int.TryParse(rtf.Substring(from, j - from), out param);
				if (j < rtf.Length && rtf[j] == ' ') j++;
				string token = rtf.Substring(i, j - i);
				i = j;
				if (partDepth < 0 && Array.IndexOf(PartWords, word) >= 0) partDepth = depth;
				if (partDepth >= 0)
				{
					sb.Append(token);
					continue;
				}
				if (word == "trowd" || (word == "intbl" && row == null))
				{
					if (row == null)
					{
						if (table == null || textSinceRow)
						{
							table = new Table(Tables, 0, 0, new int[0]);
							read.Add(table);
							// RichTextBox gives a line the alignment in force at its first character, the
							// mark: the mark takes the alignment of the row's first paragraph.
							string alignment = "";
							for (Match m = RowWords.Match(rtf, i); m.Success && m.Groups[1].Value != "cell" && m.Groups[1].Value != "row"; m = m.NextMatch())
							{
								alignment = m.Groups[1].Value == "pard" ? @"\ql" : m.Value;
							}
							sb.Append("{" + alignment + @"\uc1\u57344?}");
						}
						row = new TableRow(table, 0);
						table.Rows.rows.Add(row);
						cellTabs.Clear();
					}
					if (word == "trowd")
					{
						// Writers may repeat the row's definition before \row.
						cellx.Clear();
						row.Formats.Clear();
					}
					continue;
				}
				// A word keeps a space behind it, so that it does not run into what follows a word dropped.
				if (!token.EndsWith(" ", StringComparison.Ordinal)) token += " ";
				if (row == null)
				{
					if (word == "par" || word == "tab" || word == "line" || word == "u" || word == "page" || word == "sect") textSinceRow = true;
					sb.Append(token);
					continue;
				}
				switch (word)
				{
					case "cellx":
						row.Formats.Add(new TableCellFormat { TopTextDistance = padTop, BottomTextDistance = padBottom });
						padTop = padBottom = 0;
						cellx.Add(param);
						continue;
					case "clpadt":
						padTop = param;
						continue;
					case "clpadb":
						padBottom = param;
						continue;
					case "trrh":
						row.MinimumHeight = Math.Abs(param);
						continue;
					case "cell":
						cellTabs.Add(sb.Length);
						sb.Append(@"\tab ");
						continue;
					case "row":
						if (cellTabs.Count > 0) sb.Remove(cellTabs[cellTabs.Count - 1], 5);
						if (table.Widths.Count == 0)
						{
							for (int x = 0; x < cellx.Count; x++) table.Widths.Add(Math.Max(1, cellx[x] - (x == 0 ? 0 : cellx[x - 1])));
						}
						while (table.Widths.Count < cellTabs.Count) table.Widths.Add(table.Widths.Count == 0 ? 1440 : table.Widths[table.Widths.Count - 1]);
						sb.Append(@"\par ");
						row = null;
						textSinceRow = false;
						continue;
					case "par":
					case "nestcell":
					case "nestrow":
						// One paragraph per row: paragraphs in a cell are joined.
						sb.Append(' ');
						continue;
				}
				if (!IsTableWord(word)) sb.Append(token);
			}
			foreach (Table t in read)
			{
				if (t.Widths.Count == 0) t.Widths.Add(1440);
				foreach (TableRow r in t.Rows.rows)
				{
					while (r.Formats.Count < t.Widths.Count) r.Formats.Add(new TableCellFormat());
					if (r.Formats.Count > t.Widths.Count) r.Formats.RemoveRange(t.Widths.Count, r.Formats.Count - t.Widths.Count);
				}
			}
			return sb.ToString();
		}

		static bool IsTableWord(string word)
		{
			return word.StartsWith("tr", StringComparison.Ordinal) || word.StartsWith("cl", StringComparison.Ordinal) || word.StartsWith("brdr", StringComparison.Ordinal)
				|| word.StartsWith("tbl", StringComparison.Ordinal) || word == "intbl" || word == "brsp" || word == "irow" || word == "irowband" || word == "lastrow"
				|| word == "ltrrow" || word == "rtlrow" || word == "itap";
		}

		/// <summary>
		/// Called by GetRtf: turns the row paragraphs of the RTF that the main text's writer gave (one \par per
		/// paragraph, the last one's dropped) into \trowd...\cell...\row.
		/// </summary>
		string WriteTables(string rtf)
		{
			if (Tables.Count == 0) return rtf;
			string text = body.Text;
			List<int> pars = RtfText.Pars(rtf);
			int lineCount = text.Split('\n').Length;
			if (pars.Count < lineCount - 1) return rtf;
			int firstPard = rtf.IndexOf(@"\pard", StringComparison.Ordinal);
			StringBuilder sb = new StringBuilder(rtf);
			List<Table> tables = new List<Table>();
			foreach (Table t in Tables) tables.Add(t);
			for (int n = tables.Count - 1; n >= 0; n--)
			{
				Table t = tables[n];
				if (t.Start > 0 && text[t.Start - 1] != '\n') continue;
				int line0 = 0;
				for (int i = 0; i < t.Start; i++)
				{
					if (text[i] == '\n') line0++;
				}
				if (line0 + t.Rows.Count > pars.Count) continue;
				for (int k = t.Rows.Count - 1; k >= 0; k--)
				{
					int line = line0 + k;
					int begin = line == 0 ? firstPard : pars[line - 1] + 4;
					string row = WriteRow(t, t.Rows.rows[k], rtf.Substring(begin, pars[line] - begin));
					sb.Remove(begin, pars[line] + 4 - begin).Insert(begin, row + (k == t.Rows.Count - 1 ? @"\pard " : ""));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// One row paragraph's RTF as a table row: the definition, \intbl, the tabs that part the
		/// cells made \cell, \row.
		/// </summary>
		static string WriteRow(Table t, TableRow row, string paragraph)
		{
			StringBuilder sb = new StringBuilder(@"\trowd\trgaph108");
			if (row.MinimumHeight > 0) sb.Append(@"\trrh").Append(row.MinimumHeight);
			int x = 0;
			for (int c = 0; c < t.Widths.Count; c++)
			{
				TableCellFormat f = row.Formats[c];
				if (f.TopTextDistance > 0) sb.Append(@"\clpadt").Append(f.TopTextDistance).Append(@"\clpadft3");
				if (f.BottomTextDistance > 0) sb.Append(@"\clpadb").Append(f.BottomTextDistance).Append(@"\clpadfb3");
				x += t.Widths[c];
				sb.Append(@"\cellx").Append(x);
			}
			sb.Append(@"\intbl ");
			int cells = 1;
			for (int i = 0; i < paragraph.Length; i++)
			{
				char ch = paragraph[i];
				if (ch == '\t' && cells < t.Widths.Count)
				{
					sb.Append(@"\cell ");
					cells++;
					continue;
				}
				if (ch != '\\' || i + 1 >= paragraph.Length)
				{
					sb.Append(ch);
					continue;
				}
				if (!char.IsLetter(paragraph[i + 1]))
				{
					sb.Append(paragraph, i, 2);
					i++;
					continue;
				}
				int j = i + 1;
				while (j < paragraph.Length && char.IsLetter(paragraph[j])) j++;
				string word = paragraph.Substring(i + 1, j - i - 1);
				if (word == "tab" && cells < t.Widths.Count && (j >= paragraph.Length || !char.IsDigit(paragraph[j]) && paragraph[j] != '-'))
				{
					if (j < paragraph.Length && paragraph[j] == ' ') j++;
					sb.Append(@"\cell ");
					cells++;
				}
				else
				{
					sb.Append(paragraph, i, j - i);
					if (word == "pard") sb.Append(@"\intbl");
				}
				i = j - 1;
			}
			for (; cells < t.Widths.Count; cells++) sb.Append(@"\cell ");
			return sb.Append(@"\cell\row").ToString();
		}

		/// <summary>
		/// Runs copy (Copy or Cut of the active part); whole table rows that it puts on the
		/// clipboard are kept, to paste them as rows.
		/// </summary>
		void CopyTableRows(Action copy)
		{
			copiedRows = null;
			Table t = Tables.GetItem();
			if (t == null || body.SelectedText.Length == 0)
			{
				copy();
				return;
			}
			string text = body.Text;
			int[] b = t.Bounds(text);
			int start = body.SelectionStart, end = start + body.SelectedText.Length;
			int first = Array.IndexOf(b, start);
			int last = Array.IndexOf(b, end) - 1;
			if (last < 0 && end < text.Length && text[end] == '\n') last = Array.IndexOf(b, end + 1) - 1;
			if (first < 0 || first >= t.Rows.Count || last < first || last >= t.Rows.Count)
			{
				copy();
				return;
			}
			copiedRows = text.Substring(b[first], Math.Min(b[last + 1], text.Length) - b[first]);
			if (!copiedRows.EndsWith("\n", StringComparison.Ordinal)) copiedRows += "\n";
			copiedRowsRtf = RtfText.WriteText(body.SelectedRtf, body.SelectedText);
			copiedRowFormats = t.Rows.rows.GetRange(first, last - first + 1).ConvertAll(r => r.Copy(t));
			copy();
			copiedClipboard = ClipboardText();
		}

		static string ClipboardText()
		{
			try
			{
				return Clipboard.GetText();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Pastes rows copied by CopyTableRows before the row at the caret, when the clipboard
		/// still holds them; false if it is no such paste.
		/// </summary>
		bool PasteTableRows()
		{
			if (copiedRows == null || body.SelectedText.Length != 0 || ClipboardText() != copiedClipboard) return false;
			Table t = Tables.GetItem();
			if (t == null || copiedRowFormats[0].Formats.Count != t.Columns.Count) return false;
			int row, column, offset;
			t.Caret(out row, out column, out offset);
			string text = body.Text;
			int at = t.Bounds(text)[row];
			Tables.Edit(at, () =>
			{
				Tables.Replace(at, 0, "");
				body.SelectedRtf = copiedRowsRtf;
				int added = body.TextLength - text.Length;
				string pasted = body.Text.Substring(at, added);
				// The RichTextBox drops the line break that ends the copied RTF.
				if (pasted + "\n" == copiedRows) Tables.Replace(at + added, 0, "\n");
				else if (pasted != copiedRows) Tables.Replace(at, added, copiedRows);
			});
			t.Rows.rows.InsertRange(row, copiedRowFormats.ConvertAll(r => r.Copy(t)));
			body.Select(at + copiedRows.Length, 0);
			ShowGridLines();
			return true;
		}

		/// <summary>
		/// Keys in a table, after the program had them: Tab (raised to the program as KeyPress)
		/// goes to the next cell, Shift+Tab to the one before; Enter does nothing; Backspace and
		/// Delete keep the cell borders, and on a selection across cells clear the cells.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled || active != body || Tables.Count == 0) return;
			string text = body.Text;
			int start = body.SelectionStart, length = body.SelectedText.Length;
			Table t = Tables.At(text, start);
			if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
			{
				int p = e.KeyCode == Keys.Back ? start - 1 : start;
				string selected = text.Substring(start, length);
				if (length > 0 && t != null && (selected.IndexOf('\t') >= 0 || selected.IndexOf('\n') >= 0))
				{
					Suppress(e);
					StringBuilder borders = new StringBuilder();
					foreach (char c in selected)
					{
						if (c == '\t' || c == '\n') borders.Append(c);
					}
					Tables.Replace(start, length, borders.ToString());
					body.Select(start, 0);
				}
				else if (length == 0 && p >= 0 && p < text.Length && (text[p] == '\n' || text[p] == '\t') && (Tables.At(text, p) != null || Tables.At(text, p + 1) != null))
				{
					Suppress(e);
				}
				return;
			}
			if (t == null || e.Alt || e.Control) return;
			if (e.KeyCode == Keys.Enter)
			{
				Suppress(e);
			}
			else if (e.KeyCode == Keys.Tab)
			{
				Suppress(e);
				int row, column, offset;
				t.Caret(out row, out column, out offset);
				if (e.Shift)
				{
					if (row > 0 || column > 0) t.PutCaret(column > 0 ? row : row - 1, column > 0 ? column - 1 : t.Columns.Count - 1, 0);
					return;
				}
				OnKeyPress(new KeyPressEventArgs('\t'));
				if (t.Rows.Count == 0 || Tables.At(body.Text, body.SelectionStart) != t) return;
				t.Caret(out row, out column, out offset);
				if (column + 1 < t.Columns.Count) t.PutCaret(row, column + 1, 0);
				else if (row + 1 < t.Rows.Count) t.PutCaret(row + 1, 0, 0);
			}
		}

		static void Suppress(KeyEventArgs e)
		{
			e.Handled = true;
			e.SuppressKeyPress = true;
		}

		/// <summary>
		/// Lays thin lines over the main text along the rows and cells of each table while
		/// GridLines is on.
		/// </summary>
		internal void ShowGridLines()
		{
			int used = 0;
			if (Tables != null && Tables.GridLines && Tables.Count > 0 && body.IsHandleCreated)
			{
				string text = body.Text;
				int lineHeight = body.Font.Height;
				foreach (Table t in Tables)
				{
					int[] b = t.Bounds(text);
					int width = 0;
					foreach (int w in t.Widths) width += w;
					width = width / 15;
					for (int k = 0; k < t.Rows.Count; k++)
					{
						Point top = body.GetPositionFromCharIndex(Math.Min(b[k], text.Length));
						int bottom = b[k + 1] < text.Length ? body.GetPositionFromCharIndex(b[k + 1]).Y : top.Y + lineHeight;
						int left = top.X - 3, right = Math.Min(left + width, body.ClientSize.Width - 1);
						GridLine(ref used, left, top.Y, right - left, 1);
						GridLine(ref used, left, bottom, right - left, 1);
						GridLine(ref used, left, top.Y, 1, bottom - top.Y);
						GridLine(ref used, right, top.Y, 1, bottom - top.Y);
						for (int c = 1; c < t.Columns.Count; c++)
						{
							int cs, cl;
							t.CellRange(text, b, k, c, out cs, out cl);
							if (cs > 0 && cs <= text.Length && text[cs - 1] == '\t') GridLine(ref used, body.GetPositionFromCharIndex(cs).X - 3, top.Y, 1, bottom - top.Y);
						}
					}
				}
			}
			for (int i = used; i < gridLines.Count; i++) gridLines[i].Visible = false;
		}

		void GridLine(ref int used, int x, int y, int width, int height)
		{
			if (used == gridLines.Count)
			{
				Label line = new Label { BackColor = Color.Silver, Cursor = Cursors.IBeam };
				gridLines.Add(line);
				body.Controls.Add(line);
			}
			gridLines[used].SetBounds(x, y, Math.Max(1, width), Math.Max(1, height));
			gridLines[used].Visible = true;
			used++;
		}
	}
}
