// Part of the TX Text Control stand-in (own code): lays the document out on pages and draws them,
// for TextControl.Print and PrintPreview.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// Lays out the main text in the page's text area (page size and margins of the control, in
	/// 1/100 inch): paragraphs with their alignment and indents, runs of font and colour, words
	/// wrapped at spaces, tabs at the paragraph's tab stops and then every half inch, images at
	/// their scaled size. The header and footer of a page (the first page's, else the even or
	/// odd pages', else the one for all pages) stand in the
	/// top and bottom margins (HeaderFooterStyles.UseTopBottomMargins) or push the text inwards,
	/// their page number fields showing the page's number. The layout is in 1/100 inch; text is
	/// measured in points. A printer page is drawn in points, with fonts sized in world units
	/// (Mono's printer graphics place text in points whatever the page unit, and draw a font
	/// sized in points 4/3 too large); a preview page (a bitmap of 1/100 inch pixels) as it is.
	/// </summary>
	internal class PagePainter
	{
		class Piece
		{
			internal float X, Width, Ascent, Descent;
			internal string Text;
			internal Font Font;
			internal Color Color;
			internal Image Image;
		}

		class Line
		{
			internal readonly List<Piece> Pieces = new List<Piece>();
			internal float Ascent, Height;
		}

		const float Gap = 8;
		const float TabWidth = 50;
		/// <summary>
		/// Between a cell's edge and its text (\trgaph108: 108 twips), in 1/100 inch.
		/// </summary>
		const float CellGap = 7.5f;

		/// <summary>
		/// Measuring is shared by all painters (TextControl.Pages makes one on each change).
		/// </summary>
		static readonly Graphics g = Graphics.FromImage(new Bitmap(1, 1));
		static readonly StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
		static readonly Dictionary<Font, Font> worldFonts = new Dictionary<Font, Font>();
		static readonly Dictionary<string, Font> readFonts = new Dictionary<string, Font>();
		static readonly Dictionary<Font, Dictionary<string, float>> widths = new Dictionary<Font, Dictionary<string, float>>();

		readonly TextControl tx;
		readonly bool aligned;
		readonly RectangleF area;
		readonly List<Line> body;
		readonly List<int> pageStarts = new List<int>();

		static PagePainter()
		{
			g.PageUnit = GraphicsUnit.Point;
			format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
		}

		/// <summary>
		/// Lays the pages out; aligned reads each paragraph's alignment too (for drawing: the
		/// page count does not need it, and reading it moves the selection, slow under Mono).
		/// </summary>
		internal PagePainter(TextControl tx, bool aligned)
		{
			this.tx = tx;
			this.aligned = aligned;
			PageMargins m = tx.PageMargins;
			area = new RectangleF(m.Left, m.Top, Math.Max(50, tx.PageSize.Width - m.Left - m.Right), tx.PageSize.Height - m.Top - m.Bottom);
			body = Layout(tx.BodyBox, null, 1);
			float used = 0;
			float top, bottom;
			Frame(1, out top, out bottom);
			for (int i = 0; i < body.Count; i++)
			{
				if (i == 0 || used + body[i].Height > bottom - top && pageStarts[pageStarts.Count - 1] < i)
				{
					pageStarts.Add(i);
					Frame(pageStarts.Count, out top, out bottom);
					used = 0;
				}
				used += body[i].Height;
			}
			if (pageStarts.Count == 0) pageStarts.Add(0);
		}

		internal int PageCount
		{
			get { return pageStarts.Count; }
		}

		/// <summary>
		/// Draws a page (1-based); offset is where the graphics' origin lies on the paper.
		/// </summary>
		internal void Paint(Graphics target, int page, PointF offset, bool preview)
		{
			if (!preview)
			{
				target.PageUnit = GraphicsUnit.Point;
				target.PageScale = 1;
			}
			float unit = preview ? 1 : 0.72f;
			float top, bottom;
			List<Line> header, footer;
			float headerTop, footerTop;
			Frame(page, out top, out bottom, out header, out footer, out headerTop, out footerTop);
			Draw(target, header, 0, header.Count, headerTop, offset, unit);
			int end = page < pageStarts.Count ? pageStarts[page] : body.Count;
			Draw(target, body, pageStarts[page - 1], end, top, offset, unit);
			Draw(target, footer, 0, footer.Count, footerTop, offset, unit);
		}

		/// <summary>
		/// Draws lines from y down (1/100 inch on the paper) on the graphics, whose origin lies
		/// at offset on the paper and whose unit is point (0.72) or 1/100 inch (1).
		/// </summary>
		void Draw(Graphics g, List<Line> lines, int from, int to, float y, PointF offset, float point)
		{
			for (int i = from; i < to; i++)
			{
				Line line = lines[i];
				foreach (Piece p in line.Pieces)
				{
					float x = (area.Left + p.X - offset.X) * point, top = (y + line.Ascent - p.Ascent - offset.Y) * point;
					if (p.Image != null)
					{
						g.DrawImage(p.Image.Picture, new RectangleF(x, top, p.Width * point, p.Ascent * point));
					}
					else
					{
						using (Brush brush = new SolidBrush(p.Color)) g.DrawString(p.Text, point == 1 ? p.Font : WorldFont(p.Font), brush, x, top);
					}
				}
				y += line.Height;
			}
		}

		/// <summary>
		/// The width of text in 1/100 inch, measured in points at ten times the size (Mono gives
		/// whole units), and kept (measuring is slow under Mono).
		/// </summary>
		float Measure(string text, Font font)
		{
			Dictionary<string, float> known;
			if (!widths.TryGetValue(font, out known)) widths[font] = known = new Dictionary<string, float>();
			float width;
			if (known.TryGetValue(text, out width)) return width;
			Font world = WorldFont(font);
			Font large;
			if (!worldFonts.TryGetValue(world, out large))
			{
				large = new Font(world.FontFamily, world.Size * 10, world.Style, GraphicsUnit.World);
				worldFonts[world] = large;
			}
			return known[text] = g.MeasureString(text, large, PointF.Empty, format).Width / 7.2f;
		}

		Font WorldFont(Font font)
		{
			Font world;
			if (!worldFonts.TryGetValue(font, out world))
			{
				world = new Font(font.FontFamily, font.SizeInPoints, font.Style, GraphicsUnit.World);
				worldFonts[font] = world;
			}
			return world;
		}

		void Frame(int page, out float top, out float bottom)
		{
			List<Line> header, footer;
			float headerTop, footerTop;
			Frame(page, out top, out bottom, out header, out footer, out headerTop, out footerTop);
		}

		/// <summary>
		/// Where the text, header and footer of a page go.
		/// </summary>
		void Frame(int page, out float top, out float bottom, out List<Line> header, out List<Line> footer, out float headerTop, out float footerTop)
		{
			HeaderFooter h = PartFor(HeaderFooterType.Header, page), f = PartFor(HeaderFooterType.Footer, page);
			header = h == null ? new List<Line>() : Layout(h.Box, h, page);
			footer = f == null ? new List<Line>() : Layout(f.Box, f, page);
			float headerHeight = Height(header), footerHeight = Height(footer);
			float paper = tx.PageSize.Height;
			top = area.Top;
			bottom = area.Bottom;
			if ((tx.HeadersAndFooters.Styles & HeaderFooterStyles.UseTopBottomMargins) != 0)
			{
				headerTop = Math.Max(Math.Min(25, top), top - headerHeight - Gap);
				footerTop = Math.Min(Math.Max(paper - 25, bottom) - footerHeight, bottom + Gap);
				if (headerHeight > 0) top = Math.Max(top, headerTop + headerHeight + Gap);
				if (footerHeight > 0) bottom = Math.Min(bottom, footerTop - Gap);
			}
			else
			{
				headerTop = top;
				footerTop = bottom - footerHeight;
				if (headerHeight > 0) top += headerHeight + Gap;
				if (footerHeight > 0) bottom -= footerHeight + Gap;
			}
		}

		HeaderFooter PartFor(HeaderFooterType part, int page)
		{
			HeaderFooterCollection parts = tx.HeadersAndFooters;
			HeaderFooter h = page == 1 ? parts.GetItem(part | HeaderFooterType.FirstPage) : null;
			if (h == null) h = parts.GetItem(part | (page % 2 == 0 ? HeaderFooterType.EvenPage : HeaderFooterType.OddPage));
			return h ?? parts.GetItem(part | HeaderFooterType.AllPages);
		}

		static float Height(List<Line> lines)
		{
			float height = 0;
			foreach (Line l in lines) height += l.Height;
			return height;
		}

		/// <summary>
		/// The lines of a text box; page number fields of the header or footer part show page.
		/// </summary>
		List<Line> Layout(RichTextBox box, HeaderFooter part, int page)
		{
			Dictionary<int, PageNumberField> fields = new Dictionary<int, PageNumberField>();
			if (part != null)
			{
				foreach (PageNumberField f in part.PageNumberFields.Items) fields[f.Anchor.Start] = f;
			}
			Dictionary<int, Image> images = new Dictionary<int, Image>();
			foreach (Image image in tx.Images.In(box)) images[image.Anchor.Start] = image;
			Dictionary<int, TableRow> rows = new Dictionary<int, TableRow>();
			if (part == null)
			{
				foreach (Table t in tx.Tables)
				{
					int[] b = t.Bounds(box.Text);
					for (int k = 0; k < t.Rows.Count; k++) rows[b[k]] = t.Rows.GetItem(k + 1);
				}
			}
			List<Line> lines = new List<Line>();
			string text = box.Text;
			Font[] fonts;
			Color[] colors;
			ReadRuns(box, text, out fonts, out colors);
			int selStart = box.SelectionStart, selLength = box.SelectedText.Length;
			List<ParagraphIndents> paragraphs = tx.IndentsOf(box);
			tx.WithoutStatus(() =>
			{
				int at = 0, k = 0;
				foreach (string paragraph in text.Split('\n'))
				{
					System.Windows.Forms.HorizontalAlignment alignment = System.Windows.Forms.HorizontalAlignment.Left;
					if (aligned)
					{
						box.Select(at, 0);
						alignment = box.SelectionAlignment;
					}
					Font first = fonts[at];
					List<Piece> runs = new List<Piece>();
					for (int i = at; i < at + paragraph.Length; i++)
					{
						Font font = fonts[i];
						Color color = colors[i];
						PageNumberField field;
						Image image;
						if (fields.TryGetValue(i, out field))
						{
							runs.Add(new Piece { Text = field.TextOn(page), Font = font, Color = color });
							i += field.Anchor.Length - 1;
						}
						else if (images.TryGetValue(i, out image))
						{
							SizeF size = image.ShownSize;
							runs.Add(new Piece { Image = image, Width = size.Width, Ascent = size.Height });
						}
						else if (text[i] != ImageCollection.Placeholder)
						{
							Piece last = runs.Count > 0 ? runs[runs.Count - 1] : null;
							if (last != null && last.Text != null && last.Font == font && last.Color == color) last.Text += text[i];
							else runs.Add(new Piece { Text = text[i].ToString(), Font = font, Color = color });
						}
					}
					TableRow row;
					if (rows.TryGetValue(at, out row)) WrapRow(runs, first, row, lines);
					else Wrap(runs, first, alignment, paragraphs[k], lines);
					k++;
					at += paragraph.Length + 1;
				}
			});
			if (aligned) box.Select(selStart, selLength);
			return lines;
		}

		/// <summary>
		/// The font and colour of each character of a box's text (and of its end), read from the
		/// RTF that the box writes rather than by selecting each character (slow under Mono). With
		/// its text written anew (RtfText.WriteText) it gives each character once, in the order of
		/// the text (\par for a line break, \'xx or \uN? for one beyond ASCII), the font and size
		/// words, \b \i \ul \strike (0: off) and \cf, the colour table starting with the
		/// colour of the first character.
		/// </summary>
		static void ReadRuns(RichTextBox box, string text, out Font[] fonts, out Color[] colors)
		{
			fonts = new Font[text.Length + 1];
			colors = new Color[text.Length + 1];
			string rtf = RtfText.WriteText(box.Rtf, text);
			List<string> names = new List<string>();
			foreach (Match m in Regex.Matches(TextControl.Group(rtf, @"{\fonttbl"), @"\\fcharset\d+ ([^;]*);")) names.Add(m.Groups[1].Value);
			List<Color> table = new List<Color>();
			foreach (Match m in Regex.Matches(TextControl.Group(rtf, @"{\colortbl"), @"\\red(\d+)\\green(\d+)\\blue(\d+);"))
			{
				table.Add(Color.FromArgb(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value)));
			}
			string name = box.Font.Name;
			float size = box.Font.SizeInPoints;
			FontStyle style = box.Font.Style;
			Color color = table.Count > 0 ? table[0] : box.ForeColor;
			Font font = null;
			int i = rtf.IndexOf(RtfText.Generator, StringComparison.Ordinal), at = 0;
			for (i = i < 0 ? rtf.Length : i + RtfText.Generator.Length; i < rtf.Length && at <= text.Length; i++)
			{
				char c = rtf[i];
				if (c == '\r' || c == '\n' || c == '{' || c == '}') continue;
				if (c == '\\' && i + 1 < rtf.Length && char.IsLetter(rtf[i + 1]))
				{
					Match m = TextControl.ControlWord.Match(rtf, i);
					int value = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 1;
					i += m.Length - 1;
					if (m.Groups[1].Value != "par") font = null;
					switch (m.Groups[1].Value)
					{
						case "f": if (value < names.Count) name = names[value]; continue;
						case "fs": size = value / 2f; continue;
						case "b": style = value != 0 ? style | FontStyle.Bold : style & ~FontStyle.Bold; continue;
						case "i": style = value != 0 ? style | FontStyle.Italic : style & ~FontStyle.Italic; continue;
						case "ul": style = value != 0 ? style | FontStyle.Underline : style & ~FontStyle.Underline; continue;
						case "ulnone": style &= ~FontStyle.Underline; continue;
						case "strike": style = value != 0 ? style | FontStyle.Strikeout : style & ~FontStyle.Strikeout; continue;
						case "cf": if (value < table.Count) color = table[value]; continue;
						case "par": break;
						default: continue;
					}
				}
				else if (c == '\\' && i + 1 < rtf.Length)
				{
					i += rtf[i + 1] == '\'' ? 3 : 1;
				}
				if (font == null)
				{
					string key = name + "|" + size + "|" + style;
					if (!readFonts.TryGetValue(key, out font)) readFonts[key] = font = new Font(name, size, style);
				}
				fonts[at] = font;
				colors[at++] = color;
			}
			for (; at <= text.Length; at++)
			{
				fonts[at] = at > 0 ? fonts[at - 1] : box.Font;
				colors[at] = at > 0 ? colors[at - 1] : color;
			}
		}

		/// <summary>
		/// Breaks a paragraph's runs into lines of the text area's width less the indents.
		/// </summary>
		void Wrap(List<Piece> runs, Font first, System.Windows.Forms.HorizontalAlignment alignment, ParagraphIndents indents, List<Line> lines)
		{
			Line line = new Line();
			float left = indents.Left / 14.4f, right = area.Width - indents.Right / 14.4f;
			float x = left + indents.FirstLine / 14.4f, filled = x;
			foreach (Piece run in runs)
			{
				if (run.Image != null)
				{
					if (x + run.Width > right && line.Pieces.Count > 0)
					{
						Finish(line, right - filled, alignment, first, lines);
						line = new Line();
						x = left;
					}
					run.X = x;
					line.Pieces.Add(run);
					x += run.Width;
					filled = x;
					continue;
				}
				foreach (string word in Words(run.Text))
				{
					if (word == "\t")
					{
						float stop = (float)Math.Floor(x / TabWidth + 1) * TabWidth;
						foreach (int t in indents.Tabs)
						{
							if (t / 14.4f > x) { stop = t / 14.4f; break; }
						}
						x = stop;
						continue;
					}
					float width = Measure(word, run.Font);
					float fit = Measure(word.TrimEnd(' '), run.Font);
					if (x + fit > right && line.Pieces.Count > 0)
					{
						Finish(line, right - filled, alignment, first, lines);
						line = new Line();
						x = left;
						if (word.Trim() == "") continue;
					}
					line.Pieces.Add(new Piece { X = x, Width = width, Text = word, Font = run.Font, Color = run.Color });
					filled = x + fit;
					x += width;
				}
			}
			Finish(line, right - filled, alignment, first, lines);
		}

		/// <summary>
		/// Breaks a table row's runs into lines: the cells (parted by tabs) stand in their columns,
		/// their text CellGap in from the column's edges and wrapped there; line k of the row holds
		/// line k of each cell. The cells' text distances go above and below, and the row is at least
		/// its minimum height.
		/// </summary>
		void WrapRow(List<Piece> runs, Font first, TableRow row, List<Line> lines)
		{
			Table t = row.Table;
			List<Line> rowLines = new List<Line> { new Line() };
			int c = 0, k = 0;
			float left = 0, x = 0, top = 0, bottom = 0;
			foreach (Piece run in runs)
			{
				foreach (string word in Words(run.Text ?? " "))
				{
					if (word == "\t")
					{
						if (c + 1 == t.Widths.Count) continue;
						left += t.Widths[c++] / 14.4f;
						k = 0;
						x = 0;
						continue;
					}
					float width = run.Image != null ? run.Width : Measure(word, run.Font);
					float fit = run.Image != null ? width : Measure(word.TrimEnd(' '), run.Font);
					if (x + fit > t.Widths[c] / 14.4f - 2 * CellGap && x > 0)
					{
						k++;
						x = 0;
						if (word.Trim() == "" && run.Image == null) continue;
					}
					if (k == rowLines.Count) rowLines.Add(new Line());
					Piece p = run.Image != null ? run : new Piece { Text = word, Font = run.Font, Color = run.Color };
					p.X = left + CellGap + x;
					p.Width = width;
					rowLines[k].Pieces.Add(p);
					x += width;
				}
			}
			foreach (TableCellFormat f in row.Formats)
			{
				top = Math.Max(top, f.TopTextDistance / 14.4f);
				bottom = Math.Max(bottom, f.BottomTextDistance / 14.4f);
			}
			foreach (Line line in rowLines) Finish(line, 0, System.Windows.Forms.HorizontalAlignment.Left, first, lines);
			Line last = rowLines[rowLines.Count - 1];
			rowLines[0].Ascent += top;
			rowLines[0].Height += top;
			last.Height += bottom + Math.Max(0, row.MinimumHeight / 14.4f - Height(rowLines) - bottom);
		}

		/// <summary>
		/// A run's text in words: a tab, a word with the spaces behind it, or spaces.
		/// </summary>
		static IEnumerable<string> Words(string text)
		{
			for (int i = 0; i < text.Length;)
			{
				int end = i + 1;
				if (text[i] != '\t')
				{
					while (end < text.Length && text[i] != ' ' && text[end] != ' ' && text[end] != '\t') end++;
					while (end < text.Length && text[end] == ' ') end++;
				}
				yield return text.Substring(i, end - i);
				i = end;
			}
		}

		/// <summary>
		/// Sets a line's height from its pieces (a common baseline) and aligns it in the room
		/// left free at its end.
		/// </summary>
		void Finish(Line line, float free, System.Windows.Forms.HorizontalAlignment alignment, Font first, List<Line> lines)
		{
			float descent = 0;
			if (line.Pieces.Count == 0) line.Pieces.Add(new Piece { Text = "", Font = first, Color = Color.Black });
			foreach (Piece p in line.Pieces)
			{
				if (p.Image == null)
				{
					float height = p.Font.GetHeight(100);
					FontFamily family = p.Font.FontFamily;
					p.Ascent = height * family.GetCellAscent(p.Font.Style) / family.GetLineSpacing(p.Font.Style);
					p.Descent = height - p.Ascent;
				}
				line.Ascent = Math.Max(line.Ascent, p.Ascent);
				descent = Math.Max(descent, p.Descent);
			}
			line.Height = line.Ascent + descent;
			float shift = alignment == System.Windows.Forms.HorizontalAlignment.Center ? free / 2 : alignment == System.Windows.Forms.HorizontalAlignment.Right ? free : 0;
			if (shift > 0)
			{
				foreach (Piece p in line.Pieces) p.X += shift;
			}
			lines.Add(line);
		}
	}
}
